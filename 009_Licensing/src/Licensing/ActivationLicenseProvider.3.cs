/*
 * Builds machine-bound license key strings and gathers assembly and application-path details for
 * the provider. BuildKeyForEdition picks BuildStandardKey or BuildAlternateKey by comparing
 * GetEditionCode with a table entry; BuildLicenseKey is a third builder with the same shape. Each
 * builder first tries a cached key of at least 29 characters and, if one exists, hands it to
 * FormatCachedKey. Otherwise it builds six segments from hardware or system values, and where a
 * segment is switched off it derives filler from the text built so far. All three builders lock
 * the shared LockObject while they read the cache fields and the fingerprint sources.
 */
using System;
using System.Text;
using System.Reflection;
using System.ComponentModel;
using System.IO;
using cd;

namespace Licensing
{
    internal partial class ActivationLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Returns one piece of assembly metadata chosen by attType, or an empty string when
        /// attType matches none of the checks or any step throws.
        /// </summary>
        private string GetAssemblyInfo(Assembly arInfo, Type attType)
        {
            // Indexing [0] throws when the assembly lacks the attribute; the catch turns that into
            // an empty string instead of an error.
            try
            {
                if (attType == typeof(AssemblyCompanyAttribute))
                {
                    AssemblyCompanyAttribute attributeInfo = (AssemblyCompanyAttribute)arInfo.GetCustomAttributes(attType, false)[0];
                    return attributeInfo.Company.ToString();
                }

                if (attType == typeof(AssemblyCopyrightAttribute))
                {
                    AssemblyCopyrightAttribute attributeInfo = (AssemblyCopyrightAttribute)arInfo.GetCustomAttributes(attType, false)[0];
                    return attributeInfo.Copyright.ToString();
                }

                if (attType == typeof(AssemblyDescriptionAttribute))
                {
                    AssemblyDescriptionAttribute attributeInfo = (AssemblyDescriptionAttribute)arInfo.GetCustomAttributes(attType, false)[0];
                    return attributeInfo.Description.ToString();
                }

                if (attType == typeof(AssemblyProductAttribute))
                {
                    AssemblyProductAttribute attributeInfo = (AssemblyProductAttribute)arInfo.GetCustomAttributes(attType, false)[0];
                    return attributeInfo.Product.ToString();
                }

                if (attType == typeof(AssemblyTitleAttribute))
                {
                    AssemblyTitleAttribute attributeInfo = (AssemblyTitleAttribute)arInfo.GetCustomAttributes(attType, false)[0];
                    return attributeInfo.Title.ToString();
                }

                if (attType == typeof(AssemblyTrademarkAttribute))
                {
                    AssemblyTrademarkAttribute attributeInfo = (AssemblyTrademarkAttribute)arInfo.GetCustomAttributes(attType, false)[0];
                    return attributeInfo.Trademark.ToString();
                }

                // The Version type selects the assembly name's version rather than an attribute,
                // and it is handled differently from the attribute cases above.
                if (attType == typeof(System.Version))
                {
                    System.Version attributeInfo = arInfo.GetName().Version;
                    // Removes every occurrence of the two table strings from the dotted version
                    // text before returning it.
                    return attributeInfo.ToString().Replace(StringTable.bag(1552), "").Replace(StringTable.bag(1560), "");
                }

                // Passing typeof(string) selects the assembly's simple name, without version or
                // culture.
                if (attType == typeof(System.String))
                {
                    return arInfo.GetName().Name;
                }
            }
            catch
            {
                return "";
            }
            return "";
        }



        internal static void ShowMessage(string message) { }


        internal static void ReportMessage(string message) { }

        /// <summary>
        /// Resolves the running application's location once and keeps it in cachedAppPath. Any
        /// exception returns an empty string and leaves the cache unset, so the next call tries
        /// again.
        /// </summary>
        private static string GetApplicationPath()
        {
            try
            {
                if (cachedAppPath == null)
                {
                    Assembly apl = Assembly.GetEntryAssembly();
                    // The entry assembly can be null when the process did not start from a managed
                    // executable, so the module file name of the process is read instead.
                    if (apl == null) {
                        try
                        {
                            StringBuilder mg = new StringBuilder(260);
                            // A zero module handle asks for the file of the process's own
                            // executable, and 260 characters is the capacity passed as the buffer
                            // limit.
                            GetModuleFileName(IntPtr.Zero, mg, mg.Capacity);
                            
                            cachedAppPath = Path.GetFullPath(mg.ToString());
                        }
                        catch {
                            string path = apl.EscapedCodeBase;
                            Uri uri = new Uri(path);
                            if (uri.Scheme == StringTable.bag(1566))
                            {
                                cachedAppPath = UriToLocalPath(path);
                            }
                            else
                            {
                                cachedAppPath = uri.ToString();
                            }
                        }
                    }
                    else
                    {
                        // Goes through the escaped code base URI so that its scheme can decide
                        // whether to convert it to a file-system path.
                        string path = apl.EscapedCodeBase;
                        Uri uri = new Uri(path);
                        // Only a URI whose scheme equals table entry 1566 becomes a local path;
                        // any other scheme keeps the full URI text.
                        if (uri.Scheme == StringTable.bag(1566))
                        {
                            cachedAppPath = UriToLocalPath(path);
                        }
                        else
                        {
                            cachedAppPath = uri.ToString();
                        }
                    }
                       
                }

                return cachedAppPath;
            }
            catch
            {
                return "";
            }
        }




        /// <summary>
        /// Uri.LocalPath leaves out any fragment, so Fragment is appended to keep any text after
        /// '#' in the returned path.
        /// </summary>
        internal static string UriToLocalPath(string path)
        {
            Uri uri = new Uri(path);
            return uri.LocalPath + uri.Fragment;
        }


        /// <summary>
        /// Builds the key from six segments, where the fifth argument, part1, controls the first
        /// segment; callers must keep this parameter order. With useCache set and cachedKeyPrimary
        /// holding 29 or more characters, the cache is reformatted instead. That skips every
        /// fingerprint call.
        /// </summary>
        internal static string BuildLicenseKey(bool part2, bool part3, bool part4, bool part5, bool part1, bool part6, bool useCache)
        {
            // The lock serializes this builder with BuildStandardKey and BuildAlternateKey, which
            // read their own cache fields under the same LockObject.
            lock (LockObject)
            {
                // The 29-character minimum matches the highest read in FormatCachedKey,
                // Substring(25, 4), which needs 25 + 4 = 29 characters.
                if (useCache && cachedKeyPrimary != null && cachedKeyPrimary.Length >= 29)
                {
                    string hash = FormatCachedKey(cachedKeyPrimary, part2, part3, part4, part5, part1, part6);
                    return hash;
                }

                string result = "";

                // An enabled segment passes the source value's UTF-16 bytes through
                // StringTable.bae and formats bytes 3 and 11 with format entry 1578. A separator
                // from entry 60 follows each segment except the sixth.
                if (part1)
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(GetSystemFingerprint()));
                    result = bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    // When the first segment is off it is the fixed text from entry 1586, so later
                    // filler segments still have a known input to derive from.
                    result = StringTable.bag(1586);
                }

                if (part2)
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(bgu()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    // A disabled segment is derived from the key built so far, so its value
                    // depends on every earlier segment. Turning an earlier part on or off changes
                    // every later filler.
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += bytes[6].ToString(StringTable.bag(1578));
                    result = result + bytes[7].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }

                if (part3)
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(bgw()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    // This filler takes bytes 15 and 7, while the other disabled segments take
                    // 6/7, 2/14, 1/9 and 6/8, so each segment position uses its own index pair.
                    byte[] chars = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += chars[15].ToString(StringTable.bag(1578));
                    result = result + chars[7].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }

                if (part4)
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(bgv()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += bytes[2].ToString(StringTable.bag(1578));
                    result = result + bytes[14].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }

                if (part5)
                {
                    // In this builder the fifth segment comes from GetBoardSerial, whereas
                    // BuildStandardKey uses GetMacAddress and BuildAlternateKey uses
                    // GetPrimaryDeviceId.
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(GetBoardSerial()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += bytes[1].ToString(StringTable.bag(1578));
                    result = result + bytes[9].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }

                if (part6)
                {
                    // The sixth segment gets no trailing separator, so the key ends on its last
                    // formatted byte.
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(GetDiskSerial()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result += bytes[11].ToString(StringTable.bag(1578));
                }
                else
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += bytes[6].ToString(StringTable.bag(1578));
                    result += bytes[8].ToString(StringTable.bag(1578));
                }

                return result;
            }
        }


        /// <summary>
        /// Returns the fixed key prefix held in table entry 230.
        /// </summary>
        internal static string GetKeyPrefix()
        {
            return StringTable.bag(230);
        }

        /// <summary>
        /// Returns the fixed edition code held in table entry 1600. BuildKeyForEdition compares it
        /// against entry 1608.
        /// </summary>
        internal static string GetEditionCode()
        {
            return StringTable.bag(1600);
        }

        /// <summary>
        /// Selects the key builder for the edition and always allows the cache, so a cached key of
        /// at least 29 characters is reused before any hardware value is read. BuildLicenseKey is
        /// never selected here.
        /// </summary>
        internal static string BuildKeyForEdition(bool part2, bool part3, bool part4, bool part5, bool part1, bool part6)
        {
            if (GetEditionCode() == StringTable.bag(1608))
            {
                return BuildStandardKey(part2, part3, part4, part5, part1, part6, true);
            }

            return BuildAlternateKey(part2, part3, part4, part5, part1, part6, true);
        }

        /// <summary>
        /// Uses the same segment layout and filler rules as BuildLicenseKey, but reads
        /// cachedKeySecondary and takes the fifth segment from GetMacAddress. Results differ from
        /// BuildLicenseKey only where that source or the cache differs.
        /// </summary>
        internal static string BuildStandardKey(bool part2, bool part3, bool part4, bool part5, bool part1, bool part6, bool useCache)
        {
            lock (LockObject)
            {
                // Only a cached key long enough for every FormatCachedKey substring is used; a
                // shorter one falls through to a full rebuild.
                if (useCache && cachedKeySecondary != null && cachedKeySecondary.Length >= 29)
                {
                    string hash = FormatCachedKey(cachedKeySecondary, part2, part3, part4, part5, part1, part6);
                    return hash;
                }

                string result = "";

                if (part1)
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(GetSystemFingerprint()));
                    result = bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    result = StringTable.bag(1586);
                }

                if (part2)
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(bgu()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += bytes[6].ToString(StringTable.bag(1578));
                    result = result + bytes[7].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }

                if (part3)
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(bgw()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    byte[] chars = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += chars[15].ToString(StringTable.bag(1578));
                    result = result + chars[7].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }

                if (part4)
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(bgv()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += bytes[2].ToString(StringTable.bag(1578));
                    result = result + bytes[14].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }

                if (part5)
                {
                    // This fifth segment draws on GetMacAddress instead of the board serial that
                    // BuildLicenseKey uses.
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(GetMacAddress()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += bytes[1].ToString(StringTable.bag(1578));
                    result = result + bytes[9].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }

                if (part6)
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(GetDiskSerial()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result += bytes[11].ToString(StringTable.bag(1578));
                }
                else
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += bytes[6].ToString(StringTable.bag(1578));
                    result += bytes[8].ToString(StringTable.bag(1578));
                }

                return result;
            }
        }

        /// <summary>
        /// Rebuilds a key from a cached one, copying an enabled segment from fixed offsets and
        /// recomputing a disabled one as filler. The caller must supply at least 29 characters,
        /// because part6 reads Substring(25, 4).
        /// </summary>
        internal static string FormatCachedKey(string key, bool part2, bool part3, bool part4, bool part5, bool part1, bool part6)
        {
            string result = "";

            // The cached layout is six four-character segments at offsets 0, 5, 10, 15, 20 and 25.
            // Offsets step by five, leaving one character between segments, which this method
            // skips and replaces with entry 60.
            if (part1)
            {
                result = key.Substring(0, 4) + StringTable.bag(60);
            }
            else
            {
                result = StringTable.bag(1586);
            }

            // Example: with part2 true, characters 5 to 8 of the cache are copied. With it false,
            // filler comes from bytes 6 and 7 of the transformed text built so far, as in the
            // builders.
            if (part2)
            {
                result = result + key.Substring(5, 4) + StringTable.bag(60);
            }
            else
            {
                // Filler is computed from this method's own result so far, not from the cached
                // text. A copied segment therefore still feeds the filler that follows it.
                byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                result += bytes[6].ToString(StringTable.bag(1578));
                result = result + bytes[7].ToString(StringTable.bag(1578)) + StringTable.bag(60);
            }

            if (part3)
            {
                result = result + key.Substring(10, 4) + StringTable.bag(60);
            }
            else
            {
                byte[] chars = StringTable.bae(Encoding.Unicode.GetBytes(result));
                result += chars[15].ToString(StringTable.bag(1578));
                result = result + chars[7].ToString(StringTable.bag(1578)) + StringTable.bag(60);
            }

            if (part4)
            {
                result = result + key.Substring(15, 4) + StringTable.bag(60);
            }
            else
            {
                byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                result += bytes[2].ToString(StringTable.bag(1578));
                result = result + bytes[14].ToString(StringTable.bag(1578)) + StringTable.bag(60);
            }

            if (part5)
            {
                result = result + key.Substring(20, 4) + StringTable.bag(60);
            }
            else
            {
                byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                result += bytes[1].ToString(StringTable.bag(1578));
                result = result + bytes[9].ToString(StringTable.bag(1578)) + StringTable.bag(60);
            }

            // The last segment, copied from offset 25 or built as filler, has no separator after
            // it, which keeps the output's ending consistent with the builders.
            if (part6)
            {
                result += key.Substring(25, 4);
            }
            else
            {
                byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                result += bytes[6].ToString(StringTable.bag(1578));
                result += bytes[8].ToString(StringTable.bag(1578));
            }

            return result;
        }


        /// <summary>
        /// Shares the six-segment layout with the other builders but reads cachedKeyTertiary, takes
        /// the third segment from bgy and the fifth from GetPrimaryDeviceId. BuildKeyForEdition
        /// uses this builder when the edition code does not match entry 1608.
        /// </summary>
        internal static string BuildAlternateKey(bool part2, bool part3, bool part4, bool part5, bool part1, bool part6, bool useCache)
        {
            lock (LockObject)
            {
                // The cache check comes before any hardware read, so once cachedKeyTertiary holds
                // 29 or more characters, changes to the machine values do not alter the result.
                if (useCache && cachedKeyTertiary != null && cachedKeyTertiary.Length >= 29)
                {
                    string hash = FormatCachedKey(cachedKeyTertiary, part2, part3, part4, part5, part1, part6);
                    return hash;
                }

                string result = "";

                if (part1)
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(GetSystemFingerprint()));
                    result = bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    result = StringTable.bag(1586);
                }

                if (part2)
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(bgu()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += bytes[6].ToString(StringTable.bag(1578));
                    result = result + bytes[7].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }

                if (part3)
                {
                    // The third segment source here is bgy, where the other two builders use bgw;
                    // segments 1, 2, 4 and 6 come from the same sources in all three.
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(bgy()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    byte[] chars = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += chars[15].ToString(StringTable.bag(1578));
                    result = result + chars[7].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }

                if (part4)
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(bgv()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += bytes[2].ToString(StringTable.bag(1578));
                    result = result + bytes[14].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }

                if (part5)
                {
                    // Segment five reads GetPrimaryDeviceId, the device value specific to this
                    // builder.
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(GetPrimaryDeviceId()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result = result + bytes[11].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }
                else
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += bytes[1].ToString(StringTable.bag(1578));
                    result = result + bytes[9].ToString(StringTable.bag(1578)) + StringTable.bag(60);
                }

                if (part6)
                {
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(GetDiskSerial()));
                    result += bytes[3].ToString(StringTable.bag(1578));
                    result += bytes[11].ToString(StringTable.bag(1578));
                }
                else
                {
                    // Filler for the sixth segment uses bytes 6 and 8 of the transformed key so
                    // far, the same pair the other builders and FormatCachedKey use.
                    byte[] bytes = StringTable.bae(Encoding.Unicode.GetBytes(result));
                    result += bytes[6].ToString(StringTable.bag(1578));
                    result += bytes[8].ToString(StringTable.bag(1578));
                }

                return result;
            }
        }
    }
}// namespace
