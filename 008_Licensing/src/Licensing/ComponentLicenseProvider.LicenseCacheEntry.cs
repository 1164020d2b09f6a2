/*
 * Turns a server response into license fields. Deserialize reads an Int32 length, that many
 * signature bytes, and then the rest as UTF-16 text made of '|'-separated key/value pairs. Each
 * key is looked up in a shared table built from KeyIds through Helpers.CryptoResources.buy, and
 * the key's position picks the field to set and the parser to use: ParseBool, ParseInt,
 * DecodeString or ParseDate. Position 71 holds a nested encoded block of name/value pairs that
 * goes into Properties. After all pairs are read, a few flags adjust IsActivated and ContactName,
 * and any exception makes the result false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace Licensing
{
    internal partial class ComponentLicenseProvider : LicenseProvider
    {
        internal partial class LicenseCacheEntry
        {
            /// <summary>
            /// Each entry is passed to Helpers.CryptoResources.buy to get one key string. The
            /// entry's position (0 to 71, 72 entries) is the case number used in Deserialize's
            /// switch, so reordering or inserting entries moves every field. For example, KeyIds[7]
            /// = 6894 maps to case 7, IsSubscription.
            /// </summary>
            private static readonly int[] KeyIds =
            {
                6682, 6726, 6760, 6802, 6830, 6850, 6872, 6894, 6920, 6948,
                6958, 6968, 6980, 6988, 7012, 7038, 7064, 7074, 7096, 7124,
                7144, 7174, 7208, 7242, 7266, 7310, 7342, 7380, 7412, 7456,
                7488, 7532, 7556, 7592, 7610, 7640, 7664, 7700, 7722, 7756,
                7772, 7820, 7874, 7900, 7934, 7982, 8008, 8034, 8072, 8118,
                8154, 8184, 8208, 8248, 8288, 8332, 8364, 8402, 8440, 8490,
                8548, 8596, 8638, 8674, 8726, 8782, 8834, 8878, 8908, 8952,
                8996, 9022
            };

            /// <summary>
            /// Shared by every entry and built once, on the first Deserialize, from the strings for
            /// KeyIds. It maps each string to its position.
            /// </summary>
            private static Dictionary<string, int> keyIndexes;

            internal bool Deserialize(byte[] response)
            {
                try
                {
                    MemoryStream retms = new MemoryStream(response);
                    BinaryReader br = new BinaryReader(retms);

                    retms.Position = 0;

                    // The first four bytes give the signature length. With a 300-byte response
                    // whose prefix is 128, the signature takes 128 bytes and 300 - 4 - 128 = 168
                    // bytes are left, which is 84 UTF-16 characters. A negative prefix makes
                    // ReadBytes throw, which the catch turns into false.
                    byte[] signature = br.ReadBytes(br.ReadInt32());
                    byte[] retch = br.ReadBytes((int)(retms.Length - 4 - signature.Length));
                    br.Close();

                    // For example, "A|x|B|y" splits into 4 parts, or 2 pairs. A trailing odd part
                    // is dropped by the arr.Length / 2 loop bound.
                    string[] arr = Encoding.Unicode.GetString(retch, 0, retch.Length).Split('|');

                    // Clearing first makes a second Deserialize replace the old content instead of
                    // adding to it. Fields set before a later exception keep their new values even
                    // though the method returns false.
                    Items.Clear();
                    Properties.Clear();

                    // The table is filled in a local variable and only then published, so another
                    // thread never sees a half-filled table. Dictionary.Add throws if two ids
                    // resolve to the same string, and then keyIndexes stays null.
                    if (keyIndexes == null)
                    {
                        Dictionary<string, int> indexes = new Dictionary<string, int>(KeyIds.Length);

                        for (int k = 0; k < KeyIds.Length; k++)
                        {
                            indexes.Add(Helpers.CryptoResources.buy(KeyIds[k]), k);
                        }

                        keyIndexes = indexes;
                    }

                    for (int i = 0; i < (arr.Length / 2); i++)
                    {
                        string sKey = arr[i * 2];
                        int index;

                        // Keys not in the table are skipped, so extra keys in a response are
                        // allowed. A repeated scalar key overwrites the earlier value.
                        if (!keyIndexes.TryGetValue(sKey, out index))
                        {
                            continue;
                        }

                        switch (index)
                        {
                            // Every case except 71 ends with continue and moves on to the next
                            // pair. Only case 71 leaves the switch and reaches the
                            // nested-properties code below.
                            case 0: CheckClock = ParseBool(arr[i * 2 + 1]); continue;
                            case 1: IsNetworkLicense = ParseBool(arr[i * 2 + 1]); continue;
                            case 2: ContactName = DecodeString(arr[i * 2 + 1]); continue;
                            case 3: ContactEmail = DecodeString(arr[i * 2 + 1]); continue;
                            case 4: IsEvaluation = ParseBool(arr[i * 2 + 1]); continue;
                            case 5: AllowOffline = ParseBool(arr[i * 2 + 1]); continue;
                            case 6: AllowRemote = ParseBool(arr[i * 2 + 1]); continue;
                            case 7: IsSubscription = ParseBool(arr[i * 2 + 1]); continue;
                            case 8: AllowOffline2 = ParseBool(arr[i * 2 + 1]); continue;
                            case 9: AllowExport = ParseBool(arr[i * 2 + 1]); continue;
                            case 10: AllowImport = ParseBool(arr[i * 2 + 1]); continue;
                            case 11: CanPrint = ParseBool(arr[i * 2 + 1]); continue;
                            case 12: AllowDebug = ParseBool(arr[i * 2 + 1]); continue;
                            case 13: AllowVirtualMachine = ParseBool(arr[i * 2 + 1]); continue;
                            case 14: AllowProxy = ParseBool(arr[i * 2 + 1]); continue;
                            case 15: LicenseText = DecodeString(arr[i * 2 + 1]); continue;
                            case 16: IsLimited = ParseBool(arr[i * 2 + 1]); continue;
                            case 17: CanRead = ParseBool(arr[i * 2 + 1]); continue;
                            case 18: CanRun = ParseBool(arr[i * 2 + 1]); continue;
                            case 19: CanPublish = ParseBool(arr[i * 2 + 1]); continue;
                            case 20: Endpoint = DecodeString(arr[i * 2 + 1]); continue;
                            case 21: IsUnlimited = ParseBool(arr[i * 2 + 1]); continue;
                            case 22: GraceDays = ParseInt(arr[i * 2 + 1]); continue;
                            case 23: Edition = DecodeString(arr[i * 2 + 1]); continue;
                            case 24: MaxSeats = ParseInt(arr[i * 2 + 1]); continue;
                            case 25: GracePeriodDays = ParseInt(arr[i * 2 + 1]); continue;
                            case 26: Expired = ParseBool(arr[i * 2 + 1]); continue;
                            case 27: IsDisabled = ParseBool(arr[i * 2 + 1]); continue;
                            case 28: RetryCount = ParseInt(arr[i * 2 + 1]); continue;
                            case 29: IsRevoked = ParseBool(arr[i * 2 + 1]); continue;
                            case 30: ExpiresAt = ParseDate(arr[i * 2 + 1]); continue;
                            case 31: IsFloating = ParseBool(arr[i * 2 + 1]); continue;
                            case 32: LicenseLevel = ParseInt(arr[i * 2 + 1]); continue;
                            case 33: IsMetered = ParseBool(arr[i * 2 + 1]); continue;
                            case 34: RetryCount2 = ParseInt(arr[i * 2 + 1]); continue;
                            case 35: IsTimeLimited = ParseBool(arr[i * 2 + 1]); continue;
                            case 36: CacheMinutes = ParseInt(arr[i * 2 + 1]); continue;
                            case 37: IsCounted = ParseBool(arr[i * 2 + 1]); continue;
                            case 38: Level = ParseInt(arr[i * 2 + 1]); continue;
                            case 39: IsActivated = ParseBool(arr[i * 2 + 1]); continue;
                            case 40: FeatureFlag01 = ParseBool(arr[i * 2 + 1]); continue;
                            case 41: FeatureFlag02 = ParseBool(arr[i * 2 + 1]); continue;
                            case 42: AllowNetwork = ParseBool(arr[i * 2 + 1]); continue;
                            case 43: FeatureFlag04 = ParseBool(arr[i * 2 + 1]); continue;
                            case 44: AllowReporting = ParseBool(arr[i * 2 + 1]); continue;
                            case 45: AllowUpdates = ParseBool(arr[i * 2 + 1]); continue;
                            case 46: AllowBackup = ParseBool(arr[i * 2 + 1]); continue;
                            case 47: AllowSync = ParseBool(arr[i * 2 + 1]); continue;
                            case 48: AllowPlugins = ParseBool(arr[i * 2 + 1]); continue;
                            case 49: AllowScripting = ParseBool(arr[i * 2 + 1]); continue;
                            case 50: AllowThemes = ParseBool(arr[i * 2 + 1]); continue;
                            case 51: AllowLocalization = ParseBool(arr[i * 2 + 1]); continue;
                            case 52: AllowTelemetry = ParseBool(arr[i * 2 + 1]); continue;
                            case 53: AllowCloud = ParseBool(arr[i * 2 + 1]); continue;
                            case 54: FeatureFlag15 = ParseBool(arr[i * 2 + 1]); continue;
                            case 55: FeatureFlag09 = ParseBool(arr[i * 2 + 1]); continue;
                            case 56: EndpointUrl = DecodeString(arr[i * 2 + 1]); continue;
                            case 57: ActivationUrl = DecodeString(arr[i * 2 + 1]); continue;
                            case 58: Customer = DecodeString(arr[i * 2 + 1]); continue;
                            case 59: Address = DecodeString(arr[i * 2 + 1]); continue;
                            case 60: Phone = DecodeString(arr[i * 2 + 1]); continue;
                            case 61: Region = DecodeString(arr[i * 2 + 1]); continue;
                            case 62: Country = DecodeString(arr[i * 2 + 1]); continue;
                            case 63: City = DecodeString(arr[i * 2 + 1]); continue;
                            case 64: Message = DecodeString(arr[i * 2 + 1]); continue;
                            case 65: Checksum = DecodeString(arr[i * 2 + 1]); continue;
                            case 66: Notes = DecodeString(arr[i * 2 + 1]); continue;
                            case 67: IsActive = ParseBool(arr[i * 2 + 1]); continue;
                            case 68: Timeout = ParseInt(arr[i * 2 + 1]); continue;
                            case 69: Notes2 = DecodeString(arr[i * 2 + 1]); continue;
                            case 70: Fingerprint = DecodeString(arr[i * 2 + 1]); continue;
                            case 71: break;
                            default: continue;
                        }

                        // The value is Base64 holding UTF-16 text, in the same '|'-separated
                        // name/value layout as the outer payload.
                        string[] att = DecodeString(arr[i * 2 + 1]).Split('|');

                        for (int at = 0; at < att.Length / 2; at++)
                        {
                            // In every name and value, each occurrence of buy(9052) is replaced by
                            // buy(4064) before the pair is stored. A trailing unpaired part is
                            // ignored.
                            Properties.Add(att[at * 2].Replace(Helpers.CryptoResources.buy(9052), Helpers.CryptoResources.buy(4064)), att[at * 2 + 1].Replace(Helpers.CryptoResources.buy(9052), Helpers.CryptoResources.buy(4064)));
                        }
                    }

                    // This runs after the loop, so any of these six flags forces IsActivated to
                    // false, whatever order the keys came in and whatever value IsActivated was
                    // given.
                    if (IsDisabled || IsRevoked || IsFloating || IsMetered || IsTimeLimited || IsCounted)
                    {
                        IsActivated = false;
                    }

                    // For evaluation entries, ContactName is overwritten with ContactEmail, which
                    // replaces any parsed ContactName.
                    if (IsEvaluation)
                    {
                        ContactName = ContactEmail;
                    }
                }
                catch
                {
                    // Covers every failure: bad Base64, a non-numeric int, a date string that is
                    // too short, or duplicate lookup keys. Nothing is rethrown.
                    return false;
                }

                return true;
            }

            internal static bool AlwaysTrue()
            {
                return true;
            }

            internal static bool AlwaysFalse()
            {
                return false;
            }

            internal bool ParseBool(string value)
            {
                // The comparison is ordinal and case-sensitive. Only an exact match with buy(296)
                // gives true; any other text, including "", gives false.
                if (value == Helpers.CryptoResources.buy(296))
                {
                    return true;
                }

                return false;
            }

            internal int ParseInt(string value)
            {
                // Convert.ToInt32 throws FormatException or OverflowException on bad text. Inside
                // Deserialize these are caught and make it return false.
                return Convert.ToInt32(value);
            }

            internal string DecodeString(string value)
            {
                // An empty value skips Base64 decoding and gives "". Otherwise the decoded UTF-16
                // text is trimmed of surrounding whitespace.
                if (value.Length != 0)
                {
                    byte[] bytes = Convert.FromBase64String(value);
                    return Encoding.Unicode.GetString(bytes, 0, bytes.Length).Trim();
                }

                return "";
            }

            internal DateTime ParseDate(string value)
            {
                // The layout is fixed: characters 0–3 are the year, 4–5 the month and 6–7 the day.
                // Fewer than 8 characters makes Substring throw.
                string year = value.Substring(0, 4);
                string month = value.Substring(4, 2);
                string day = value.Substring(6, 2);
                string hour = Helpers.CryptoResources.buy(4048);
                string minute = Helpers.CryptoResources.buy(296);

                // Any length over 8 reads characters 8–11 as hour and minute, so a value of 9 to
                // 11 characters throws. At 8 characters the defaults from buy(4048) and buy(296)
                // are used.
                if (value.Length > 8)
                {
                    hour = value.Substring(8, 2);
                    minute = value.Substring(10, 2);
                }

                // A value ending with buy(4054) is built as UTC and converted to local time.
                // Otherwise the kind is Unspecified. Seconds are always 0.
                bool isUtc = value.EndsWith(Helpers.CryptoResources.buy(4054));

                if (isUtc)
                {
                    return new DateTime((Convert.ToInt32(year)), (Convert.ToInt32(month)), (Convert.ToInt32(day)), Convert.ToInt32(hour), Convert.ToInt32(minute), 0, DateTimeKind.Utc).ToLocalTime();
                }

                return new DateTime((Convert.ToInt32(year)), (Convert.ToInt32(month)), (Convert.ToInt32(day)), Convert.ToInt32(hour), Convert.ToInt32(minute), 0, DateTimeKind.Unspecified);
            }
        }
    }
}
