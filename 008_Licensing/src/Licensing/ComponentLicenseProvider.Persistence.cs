// Own code joined from 009 (missing from 008): InstallPersistence is 009's PersistLicense
// (ActivationLicenseProvider.2.cs:14-295) under 008's names. It writes the encrypted record to every
// place the 008 readers look (LoadRegistryLicenses, ReadAssemblyLicense, LoadFileLicenses): the four
// registry hives, the file beside the assembly, the first matching folder of the documents folder and
// of matching drives, and the common application data folder. 009's DefaultFileName is 008's ActiveKey
// and its RegistryValueNameAlt is 008's Fingerprint (the readers read them in the same order); its
// bgg(folder, name, text) is 008's TryWriteTextFile.
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using Helpers;
using Microsoft.Win32;

namespace Licensing
{
	internal partial class ComponentLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Writes the record to every store in turn; each store has its own try, so one failing store
		/// does not stop the others. With includeFingerprint the record is also written under the
		/// fingerprint name in the registry.
		/// </summary>
		internal static void InstallPersistence(ref LicenseRecord record, Type type, bool includeFingerprint, string name)
		{
			string fileName = ActiveKey;
			if (name != null && name.Length > 0)
			{
				fileName = name;
			}
			if (includeFingerprint)
			{
				WriteRegistryRecord(record, ConfigKeys.SettingKey01 + Fingerprint + CryptoResources.GetString(290));
			}
			WriteRegistryRecord(record, ConfigKeys.SettingKey01 + fileName + CryptoResources.GetString(290));
			try
			{
				string assemblyPath = CryptoResources.GetAssemblyPath(type.Assembly);
				if (assemblyPath.Length > 0 && File.Exists(assemblyPath))
				{
					TryWriteTextFile(Path.GetDirectoryName(assemblyPath), fileName, record.Encrypt(KeyMaterial, Salt));
				}
			}
			catch
			{
			}
			try
			{
				// The start letter of the folder search, as ReadAssemblyLicense derives it.
				int letter = Encoding.UTF8.GetBytes(fileName)[0];
				letter &= 255;
				if (letter > 26)
				{
					letter &= 15;
				}
				letter += 64;
				string encrypted = record.Encrypt(KeyMaterial, Salt);
				WriteToMatchingFolder(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName, encrypted, letter);
				foreach (DriveInfo drive in DriveInfo.GetDrives())
				{
					try
					{
						if (drive.IsReady && drive.DriveFormat == CryptoResources.GetString(302) && drive.DriveType.ToString().ToUpper() == CryptoResources.GetString(314))
						{
							WriteToMatchingFolder(drive.Name, fileName, encrypted, letter);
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
				// Joined with no separator, as ReadCommonFileLicense reads it.
				string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + ConfigKeys.SettingKey04 + fileName;
				SaveFileBytes(path, Encoding.Unicode.GetBytes(record.Encrypt(KeyMaterial, Salt)));
			}
			catch
			{
			}
		}

		private static void WriteRegistryRecord(LicenseRecord record, string subKey)
		{
			for (int hive = 0; hive < 4; hive++)
			{
				try
				{
					RegistryKey root;
					switch (hive)
					{
						case 1:
							root = Registry.ClassesRoot;
							break;
						case 2:
							root = Registry.Users;
							break;
						case 3:
							root = Registry.LocalMachine;
							break;
						default:
							root = Registry.CurrentUser;
							break;
					}
					RegistryKey key = root.OpenSubKey(subKey, true);
					if (key == null)
					{
						key = root.CreateSubKey(subKey);
					}
					// A hive without write rights gives no key and is skipped.
					if (key != null)
					{
						key.SetValue(CryptoResources.GetString(296), record.Encrypt(KeyMaterial, Salt));
						key.Close();
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Writes into the first folder under root whose name is a letter plus the hidden pattern,
		/// starting after the given letter, as ScanDriveForLicense reads it.
		/// </summary>
		private static void WriteToMatchingFolder(string root, string fileName, string text, int startLetter)
		{
			try
			{
				byte letter = (byte)startLetter;
				for (int i = 0; i < 26; i++)
				{
					letter++;
					if (letter > 90)
					{
						letter = 65;
					}
					string[] folders = Directory.GetDirectories(root, Encoding.ASCII.GetString(new byte[] { letter }) + CryptoResources.GetString(328));
					if (folders != null && folders.Length > 0)
					{
						if (TryWriteTextFile(folders[0], fileName, text) > 0)
						{
							break;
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
