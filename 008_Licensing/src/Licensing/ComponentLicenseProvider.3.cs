/*
 * Builds machine-bound license codes and reads identifying strings about the running program for
 * the license provider. ComposeKeyA, ComposeKeyB and ComposeKeyC each make a six-segment code: a
 * segment whose flag is set comes from a hash of one hardware reading, and a segment whose flag is
 * clear comes from a hash of the code built so far. When a variant's cached field holds at least
 * 29 characters, SliceCode cuts the segments out of that string instead of reading hardware.
 * BuildLicenseCode chooses between ComposeKeyB and ComposeKeyC by the license mode.
 * GetEntryLocation resolves the entry executable's path once and keeps it in pendingKey. The three
 * composers share InitLock.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using Helpers;
using Metadata;


namespace Licensing
{
	partial class ComponentLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Maps a requested attribute type to one string about the given assembly. Each branch
		/// resolves a type from a metadata handle and compares it with attributeType, so the first
		/// match decides the result; a type that matches no branch returns an empty string.
		/// </summary>
		private	string GetAssemblyInfo(System.Reflection.Assembly assembly, System.Type attributeType)
		{
			try
			{
				if (attributeType == Type.GetTypeFromHandle(MetadataResolver.GetTypeHandle(16777229)))
				{
					// GetCustomAttributes with inherit false returns only attributes declared on
					// the assembly itself. If there are none, indexing [0] throws, and the catch
					// below turns that into an empty string, as it does for every branch.
					AssemblyCompanyAttribute company = (AssemblyCompanyAttribute) assembly.GetCustomAttributes(attributeType, false)[0];
					return company.Company.ToString();
				}
				else if (attributeType == Type.GetTypeFromHandle(MetadataResolver.GetTypeHandle(16777231)))
				{
					AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute) assembly.GetCustomAttributes(attributeType, false)[0];
					return copyright.Copyright.ToString();
				}
				else if (attributeType == Type.GetTypeFromHandle(MetadataResolver.GetTypeHandle(16777227)))
				{
					AssemblyDescriptionAttribute description = (AssemblyDescriptionAttribute) assembly.GetCustomAttributes(attributeType, false)[0];
					return description.Description.ToString();
				}
				else if (attributeType == Type.GetTypeFromHandle(MetadataResolver.GetTypeHandle(16777230)))
				{
					AssemblyProductAttribute product = (AssemblyProductAttribute) assembly.GetCustomAttributes(attributeType, false)[0];
					return product.Product.ToString();
				}
				else if (attributeType == Type.GetTypeFromHandle(MetadataResolver.GetTypeHandle(16777225)))
				{
					AssemblyTitleAttribute title = (AssemblyTitleAttribute) assembly.GetCustomAttributes(attributeType, false)[0];
					return title.Title.ToString();
				}
				else if (attributeType == Type.GetTypeFromHandle(MetadataResolver.GetTypeHandle(16777232)))
				{
					AssemblyTrademarkAttribute trademark = (AssemblyTrademarkAttribute) assembly.GetCustomAttributes(attributeType, false)[0];
					return trademark.Trademark.ToString();
				}
				else if (attributeType == Type.GetTypeFromHandle(MetadataResolver.GetTypeHandle(16777812)))
				{
					// This branch reads the version from the assembly name rather than from an
					// attribute, then removes two resource substrings from its text form. A null
					// Version would throw here and also yield an empty string.
					Version version = assembly.GetName().@Version;
					return version.ToString().Replace(CryptoResources.GetString(1552), "").Replace(CryptoResources.GetString(1560), "");
				}
				else if (attributeType == Type.GetTypeFromHandle(MetadataResolver.GetTypeHandle(16777298)))
				{
					// Returns the simple assembly name, again taken from GetName rather than from
					// an attribute.
					return assembly.GetName().@Name;
				}
			}
			catch
			{
				return "";
			}
			return "";
		}
		
		internal static void ShowMessage(string message)
		{
		}
		
		internal static void Notify(string message)
		{
		}
		
		/// <summary>
		/// Returns the entry program's location and computes it only on the first successful call,
		/// keeping it in pendingKey for later calls. Any exception that escapes the lookup returns
		/// an empty string. Because pendingKey is only written at the end of a successful path, a
		/// later call tries the lookup again.
		/// </summary>
		private static string GetEntryLocation()
		{
			try
			{
				if (ComponentLicenseProvider.pendingKey == null)
				{
					System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
					StringBuilder buffer;
					// GetEntryAssembly can return null, for example when the process was started
					// from unmanaged code, so the module file name is used as a fallback.
					if (entryAssembly == null)
					{
						try
						{
							buffer = new StringBuilder(260);
							// A zero module handle asks for the file of the current process,
							// written into a buffer whose capacity is 260 characters. GetFullPath
							// then normalizes the result.
							ComponentLicenseProvider.GetModuleFileName(IntPtr.Zero, buffer, buffer.Capacity);
							ComponentLicenseProvider.pendingKey = System.IO.Path.GetFullPath(buffer.ToString());
						}
						catch
						{
							string codeBase = entryAssembly.EscapedCodeBase;
							System.Uri uri = new System.Uri(codeBase);
							if (uri.Scheme == CryptoResources.GetString(1566))
							{
								ComponentLicenseProvider.pendingKey = ComponentLicenseProvider.UriToPath(codeBase);
							}
							else
							{
								ComponentLicenseProvider.pendingKey = uri.ToString();
							}
						}
					}
					else
					{
						// Given a code base that is a URI, a scheme equal to the resource string
						// is turned into a local path. Any other scheme is kept as the full URI
						// text.
						string codeBase = entryAssembly.EscapedCodeBase;
						System.Uri uri = new System.Uri(codeBase);
						if (uri.Scheme == CryptoResources.GetString(1566))
						{
							ComponentLicenseProvider.pendingKey = ComponentLicenseProvider.UriToPath(codeBase);
						}
						else
						{
							ComponentLicenseProvider.pendingKey = uri.ToString();
						}
					}
				}
				return ComponentLicenseProvider.pendingKey;
			}
			catch
			{
				return "";
			}
		}
		
		/// <summary>
		/// Uri.LocalPath leaves out the fragment, so the fragment is appended to keep any text
		/// after a '#' in the path.
		/// </summary>
		internal static string UriToPath(string uriString)
		{
			System.Uri uri = new System.Uri(uriString);
			return uri.LocalPath + uri.Fragment;
		}
		
		/// <summary>
		/// Builds a code of six segments in this order: first, second, third, fourth, fifth and
		/// sixth reading. Note that the parameter order puts useFirst fifth, so callers must pass
		/// flags by position with care. Hardware segments use bytes 3 and 11 of the hash. Derived
		/// segments use the byte pairs 6/7, 15/7, 2/14, 1/9 and 6/8, so ComputeHash must return at
		/// least 16 bytes.
		/// </summary>
		internal static string ComposeKeyA(bool useSecond, bool useThird, bool useFourth, bool useFifth, bool useFirst, bool useSixth, bool useCached)
		{
			// The lock keeps the cache check and the hardware reads from running at the same time
			// as the other composers.
			lock (ComponentLicenseProvider.InitLock)
			{
				// A cached value is used only with at least 29 characters, because SliceCode reads
				// up to index 28. A shorter or null value falls through to a fresh hardware read.
				// The cache is only read here and is never written by this method.
				if (useCached && ComponentLicenseProvider.currentUser != null && ComponentLicenseProvider.currentUser.Length >= 29)
				{
					return ComponentLicenseProvider.SliceCode(ComponentLicenseProvider.currentUser, useSecond, useThird, useFourth, useFifth, useFirst, useSixth);
				}
				string code = "";
				// The first segment never hashes the code so far; when its flag is clear it is a
				// fixed resource string, which gives the derived segments that follow a fixed
				// seed.
				if (useFirst)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadMotherboardId()));
					code = hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					code = CryptoResources.GetString(1586);
				}
				if (useSecond)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadBoardSerial()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					// With the flag clear, the segment depends only on the code built so far. For
					// example, if useFirst and useSecond are both false, the code so far is the
					// fixed string; its UTF-16 bytes are hashed and bytes 6 and 7 are formatted
					// and appended, followed by the separator.
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[6].ToString(CryptoResources.GetString(1578));
					code = code + hash[7].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				if (useThird)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadSystemUuid()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[15].ToString(CryptoResources.GetString(1578));
					code = code + hash[7].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				if (useFourth)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadCpuId()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[2].ToString(CryptoResources.GetString(1578));
					code = code + hash[14].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				// In this variant the fifth reading is the volume label; ComposeKeyB and
				// ComposeKeyC read different sources at this step.
				if (useFifth)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.GetVolumeLabel()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[1].ToString(CryptoResources.GetString(1578));
					code = code + hash[9].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				// The last segment is not followed by a separator, so six segments have five
				// separators between them.
				if (useSixth)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadChassisId()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code += hash[11].ToString(CryptoResources.GetString(1578));
				}
				else
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[6].ToString(CryptoResources.GetString(1578));
					code += hash[8].ToString(CryptoResources.GetString(1578));
				}
				return code;
			}
		}
		
		internal static string GetKeyPrefix()
		{
			return CryptoResources.GetString(230);
		}
		
		internal static string GetLicenseMode()
		{
			return CryptoResources.GetString(1600);
		}
		
		/// <summary>
		/// Passes useCached as true every time, so a long enough cached field for the chosen
		/// variant takes priority over fresh hardware reads. The mode string picks ComposeKeyB on a
		/// match and ComposeKeyC otherwise.
		/// </summary>
		internal static string BuildLicenseCode(bool useSecond, bool useThird, bool useFourth, bool useFifth, bool useFirst, bool useSixth)
		{
			if (ComponentLicenseProvider.GetLicenseMode() == CryptoResources.GetString(1608))
			{
				return ComponentLicenseProvider.ComposeKeyB(useSecond, useThird, useFourth, useFifth, useFirst, useSixth, true);
			}
			else
			{
				return ComponentLicenseProvider.ComposeKeyC(useSecond, useThird, useFourth, useFifth, useFirst, useSixth, true);
			}
		}
		
		/// <summary>
		/// This has the same segment layout and hash byte choices as ComposeKeyA. It differs only
		/// in using clientName as the cache and the MAC address reading for the fifth segment.
		/// </summary>
		internal static string ComposeKeyB(bool useSecond, bool useThird, bool useFourth, bool useFifth, bool useFirst, bool useSixth, bool useCached)
		{
			lock (ComponentLicenseProvider.InitLock)
			{
				if (useCached && ComponentLicenseProvider.clientName != null && ComponentLicenseProvider.clientName.Length >= 29)
				{
					return ComponentLicenseProvider.SliceCode(ComponentLicenseProvider.clientName, useSecond, useThird, useFourth, useFifth, useFirst, useSixth);
				}
				string code = "";
				if (useFirst)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadMotherboardId()));
					code = hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					code = CryptoResources.GetString(1586);
				}
				if (useSecond)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadBoardSerial()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[6].ToString(CryptoResources.GetString(1578));
					code = code + hash[7].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				if (useThird)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadSystemUuid()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[15].ToString(CryptoResources.GetString(1578));
					code = code + hash[7].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				if (useFourth)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadCpuId()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[2].ToString(CryptoResources.GetString(1578));
					code = code + hash[14].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				if (useFifth)
				{
					// In this variant the fifth segment comes from GetMacAddress instead of the
					// volume label.
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.GetMacAddress()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[1].ToString(CryptoResources.GetString(1578));
					code = code + hash[9].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				if (useSixth)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadChassisId()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code += hash[11].ToString(CryptoResources.GetString(1578));
				}
				else
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[6].ToString(CryptoResources.GetString(1578));
					code += hash[8].ToString(CryptoResources.GetString(1578));
				}
				return code;
			}
		}
		
		/// <summary>
		/// Rebuilds a code from an existing string instead of from hardware. Segment n, if its flag
		/// is set, copies four characters starting at 5×(n−1), so the windows start at 0, 5, 10,
		/// 15, 20 and 25. The characters at 4, 9, 14, 19 and 24 are skipped, and the separator is
		/// inserted in their place. With all flags set, the result is s[0..3], sep, s[5..8], and so
		/// on up to s[25..28].
		/// </summary>
		internal static string SliceCode(string source, bool useSecond, bool useThird, bool useFourth, bool useFifth, bool useFirst, bool useSixth)
		{
			string code = "";
			if (useFirst)
			{
				// The source must hold at least 29 characters, or Substring throws; the composers
				// check this before they call in.
				code = source.Substring(0, 4) + CryptoResources.GetString(60);
			}
			else
			{
				code = CryptoResources.GetString(1586);
			}
			if (useSecond)
			{
				code = code + source.Substring(5, 4) + CryptoResources.GetString(60);
			}
			else
			{
				// A cleared flag gives the same derived segment as in the composers, hashing the
				// code built so far with the same byte pair. A sliced code and a freshly computed
				// code therefore agree when the source came from the same flags.
				byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
				code += hash[6].ToString(CryptoResources.GetString(1578));
				code = code + hash[7].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
			}
			if (useThird)
			{
				code = code + source.Substring(10, 4) + CryptoResources.GetString(60);
			}
			else
			{
				byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
				code += hash[15].ToString(CryptoResources.GetString(1578));
				code = code + hash[7].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
			}
			if (useFourth)
			{
				code = code + source.Substring(15, 4) + CryptoResources.GetString(60);
			}
			else
			{
				byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
				code += hash[2].ToString(CryptoResources.GetString(1578));
				code = code + hash[14].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
			}
			if (useFifth)
			{
				code = code + source.Substring(20, 4) + CryptoResources.GetString(60);
			}
			else
			{
				byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
				code += hash[1].ToString(CryptoResources.GetString(1578));
				code = code + hash[9].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
			}
			if (useSixth)
			{
				// The final window (25, 4) needs index 28, which is where the minimum length of 29
				// comes from. No separator follows this segment.
				code += source.Substring(25, 4);
			}
			else
			{
				byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
				code += hash[6].ToString(CryptoResources.GetString(1578));
				code += hash[8].ToString(CryptoResources.GetString(1578));
			}
			return code;
		}
		
		/// <summary>
		/// This has the same layout as ComposeKeyA and ComposeKeyB, with organization as the cache.
		/// Its third segment comes from ReadMacAddress and its fifth from GetDiskSerial.
		/// </summary>
		internal static string ComposeKeyC(bool useSecond, bool useThird, bool useFourth, bool useFifth, bool useFirst, bool useSixth, bool useCached)
		{
			lock (ComponentLicenseProvider.InitLock)
			{
				if (useCached && ComponentLicenseProvider.organization != null && ComponentLicenseProvider.organization.Length >= 29)
				{
					return ComponentLicenseProvider.SliceCode(ComponentLicenseProvider.organization, useSecond, useThird, useFourth, useFifth, useFirst, useSixth);
				}
				string code = "";
				if (useFirst)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadMotherboardId()));
					code = hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					code = CryptoResources.GetString(1586);
				}
				if (useSecond)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadBoardSerial()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[6].ToString(CryptoResources.GetString(1578));
					code = code + hash[7].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				if (useThird)
				{
					// Unlike the other two composers, this variant puts a MAC address reading in
					// the third segment rather than the system UUID.
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadMacAddress()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[15].ToString(CryptoResources.GetString(1578));
					code = code + hash[7].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				if (useFourth)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadCpuId()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[2].ToString(CryptoResources.GetString(1578));
					code = code + hash[14].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				if (useFifth)
				{
					// The fifth segment here hashes the disk serial reading.
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.GetDiskSerial()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code = code + hash[11].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				else
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[1].ToString(CryptoResources.GetString(1578));
					code = code + hash[9].ToString(CryptoResources.GetString(1578)) + CryptoResources.GetString(60);
				}
				if (useSixth)
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(ComponentLicenseProvider.ReadChassisId()));
					code += hash[3].ToString(CryptoResources.GetString(1578));
					code += hash[11].ToString(CryptoResources.GetString(1578));
				}
				else
				{
					byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(code));
					code += hash[6].ToString(CryptoResources.GetString(1578));
					code += hash[8].ToString(CryptoResources.GetString(1578));
				}
				// Segment positions are fixed whatever the flags, so codes built with different
				// flag sets still have the same shape.
				return code;
			}
		}
	}
}
