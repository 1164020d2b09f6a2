using System;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace Licensing
{
	internal partial class ActivationLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Writes the encrypted record to every store in turn. Each store has its own try, so one
		/// failing store never stops the others and the caller gets no sign of which writes landed.
		/// </summary>
		internal static void PersistLicense(ref ActivationLicenseProvider.LicenseRecord e, Type o, bool s, string t)
		{
			// A null or empty t falls back to the default file name, so later paths and key names
			// always have a name part.
			string text = ActivationLicenseProvider.DefaultFileName;
			if (t != null && t.Length > 0)
			{
				text = t;
			}
			// Only the key set built from RegistryValueNameAlt depends on s; the set named after
			// the file is written regardless.
			if (s)
			{
				for (int i = 0; i < 4; i++)
				{
					try
					{
						string expiryKey = ActivationLicenseProvider.LicenseConstants.ExpiryKey;
						string registryValueNameAlt = ActivationLicenseProvider.RegistryValueNameAlt;
						string bag = cd.StringTable.bag(290);
						Microsoft.Win32.RegistryKey registryKey;
						switch (i)
						{
						case 0:
							// Opens read-only first and creates the key only if that returns null,
							// then reopens it writable below for SetValue.
							registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(expiryKey + registryValueNameAlt + bag, false);
							break;
						case 1:
							registryKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(expiryKey + registryValueNameAlt + bag, false);
							break;
						case 2:
							registryKey = Microsoft.Win32.Registry.Users.OpenSubKey(expiryKey + registryValueNameAlt + bag, false);
							break;
						case 3:
							registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(expiryKey + registryValueNameAlt + bag, false);
							break;
						default:
							registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(expiryKey + registryValueNameAlt + bag, false);
							break;
						}
						bool flag = registryKey == null;
						if (flag)
						{
							switch (i)
							{
							case 0:
								registryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(expiryKey + registryValueNameAlt + bag);
								break;
							case 1:
								registryKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(expiryKey + registryValueNameAlt + bag);
								break;
							case 2:
								registryKey = Microsoft.Win32.Registry.Users.CreateSubKey(expiryKey + registryValueNameAlt + bag);
								break;
							case 3:
								registryKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(expiryKey + registryValueNameAlt + bag);
								break;
							default:
								registryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(expiryKey + registryValueNameAlt + bag);
								break;
							}
						}
						switch (i)
						{
						case 0:
							registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(expiryKey + registryValueNameAlt + bag, true);
							break;
						case 1:
							registryKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(expiryKey + registryValueNameAlt + bag, true);
							break;
						case 2:
							registryKey = Microsoft.Win32.Registry.Users.OpenSubKey(expiryKey + registryValueNameAlt + bag, true);
							break;
						case 3:
							registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(expiryKey + registryValueNameAlt + bag, true);
							break;
						default:
							registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(expiryKey + registryValueNameAlt + bag, true);
							break;
						}
						bool flag2 = registryKey != null;
						if (flag2)
						{
							// A null writable key, for example a hive without write rights, skips
							// that hive silently.
							string encrypted = e.Encrypt(ActivationLicenseProvider.EncryptionKey, ActivationLicenseProvider.EncryptionIv);
							registryKey.SetValue(cd.StringTable.bag(296), encrypted);
							registryKey.Close();
						}
					}
					catch
					{
					}
				}
			}
			for (int j = 0; j < 4; j++)
			{
				try
				{
					string expiryKey2 = ActivationLicenseProvider.LicenseConstants.ExpiryKey;
					string fileName = text;
					string bag3 = cd.StringTable.bag(290);
					Microsoft.Win32.RegistryKey registryKey2;
					switch (j)
					{
					case 0:
						registryKey2 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(expiryKey2 + fileName + bag3, false);
						break;
					case 1:
						registryKey2 = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(expiryKey2 + fileName + bag3, false);
						break;
					case 2:
						registryKey2 = Microsoft.Win32.Registry.Users.OpenSubKey(expiryKey2 + fileName + bag3, false);
						break;
					case 3:
						registryKey2 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(expiryKey2 + fileName + bag3, false);
						break;
					default:
						registryKey2 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(expiryKey2 + fileName + bag3, false);
						break;
					}
					bool flag3 = registryKey2 == null;
					if (flag3)
					{
						switch (j)
						{
						case 0:
							registryKey2 = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(expiryKey2 + fileName + bag3);
							break;
						case 1:
							registryKey2 = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(expiryKey2 + fileName + bag3);
							break;
						case 2:
							registryKey2 = Microsoft.Win32.Registry.Users.CreateSubKey(expiryKey2 + fileName + bag3);
							break;
						case 3:
							registryKey2 = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(expiryKey2 + fileName + bag3);
							break;
						default:
							registryKey2 = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(expiryKey2 + fileName + bag3);
							break;
						}
					}
					switch (j)
					{
					case 0:
						registryKey2 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(expiryKey2 + fileName + bag3, true);
						break;
					case 1:
						registryKey2 = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(expiryKey2 + fileName + bag3, true);
						break;
					case 2:
						registryKey2 = Microsoft.Win32.Registry.Users.OpenSubKey(expiryKey2 + fileName + bag3, true);
						break;
					case 3:
						registryKey2 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(expiryKey2 + fileName + bag3, true);
						break;
					default:
						registryKey2 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(expiryKey2 + fileName + bag3, true);
						break;
					}
					bool flag4 = registryKey2 != null;
					if (flag4)
					{
						string encrypted2 = e.Encrypt(ActivationLicenseProvider.EncryptionKey, ActivationLicenseProvider.EncryptionIv);
						registryKey2.SetValue(cd.StringTable.bag(296), encrypted2);
						registryKey2.Close();
					}
				}
				catch
				{
				}
			}
			try
			{
				// The path from bak must be non-empty and point to an existing file; the record
				// goes into that file's directory.
				bool flag5 = cd.StringTable.bak(o.Assembly).ToString().Length > 0 && File.Exists(cd.StringTable.bak(o.Assembly).ToString());
				if (flag5)
				{
					ActivationLicenseProvider.bgg(Path.GetDirectoryName(cd.StringTable.bak(o.Assembly).ToString()), text, e.Encrypt(ActivationLicenseProvider.EncryptionKey, ActivationLicenseProvider.EncryptionIv));
				}
			}
			catch
			{
			}
			try
			{
				// Derives the letter the folder search starts after. An empty name throws here,
				// which skips the documents and drive writes.
				int num = Encoding.UTF8.GetBytes(text)[0];
				num &= 255;
				bool flag6 = num > 26;
				if (flag6)
				{
					// Example: 'a' is 97, which is over 26, so 97 & 15 = 1 and 1 + 64 = 65. The
					// search then tries 'B' first. The result always falls in 64..90.
					num &= 15;
				}
				num += 64;
				string encrypted3 = e.Encrypt(ActivationLicenseProvider.EncryptionKey, ActivationLicenseProvider.EncryptionIv);
				ActivationLicenseProvider.WriteToMatchingDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal), text, encrypted3, num);
				DriveInfo[] drives = DriveInfo.GetDrives();
				foreach (DriveInfo driveInfo in drives)
				{
					try
					{
						// Only ready drives whose format and type match are used. Each drive has
						// its own try, so one failing drive doesn't stop the rest.
						bool flag7 = driveInfo.IsReady && driveInfo.DriveFormat == cd.StringTable.bag(302) && driveInfo.DriveType.ToString().ToUpper() == cd.StringTable.bag(314);
						if (flag7)
						{
							ActivationLicenseProvider.WriteToMatchingDirectory(driveInfo.Name, text, encrypted3, num);
						}
					}
					catch
					{
					}
				}
			}
			catch
			{
			}
			try
			{
				// The parts are joined with no separator added, so any separators must come from
				// ProductKey and the file name.
				string text2 = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + ActivationLicenseProvider.LicenseConstants.ProductKey + text;
				// FileMode.Create replaces any existing file, so only the newest record is kept
				// there.
				FileStream fileStream = new FileStream(text2, FileMode.Create, FileAccess.ReadWrite);
				byte[] bytes = Encoding.Unicode.GetBytes(e.Encrypt(ActivationLicenseProvider.EncryptionKey, ActivationLicenseProvider.EncryptionIv));
				fileStream.Write(bytes, 0, bytes.Length);
				fileStream.Close();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Writes s as o into the first folder under e whose name starts with a letter and matches
		/// the pattern. The search starts at the letter after t.
		/// </summary>
		private static void WriteToMatchingDirectory(string e, string o, string s, int t)
		{
			try
			{
				byte b = (byte)t;
				for (int i = 0; i < 26; i++)
				{
					// The increment comes before the wrap, so starting at 90 gives 65. Across 26
					// passes each letter A..Z is tried once.
					b += 1;
					bool flag = b > 90;
					if (flag)
					{
						b = 65;
					}
					string pattern = Encoding.ASCII.GetString(new byte[] { b }) + cd.StringTable.bag(328);
					string[] directories = Directory.GetDirectories(e, pattern);
					bool flag2 = directories != null && directories.Length > 0;
					if (flag2)
					{
						try
						{
							ActivationLicenseProvider.bgg(directories[0], o, s);
							// The loop stops only after a successful write. If bgg throws, the
							// search moves on to the next letter.
							break;
						}
						catch
						{
						}
					}
				}
			}
			catch
			{
			}
		}
	}
}
