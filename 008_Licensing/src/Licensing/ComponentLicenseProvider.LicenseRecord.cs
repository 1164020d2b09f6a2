// Own code joined from 009 (missing from 008): ComponentLicenseProvider.LicenseRecord is 009's
// ActivationLicenseProvider.LicenseRecord (ActivationLicenseProvider.4.cs:105-318) under 008's names:
// the stored record (registry, files) that keeps the machine codes and the usage state of the trial
// checks, encrypted with the component's key.
// Names proven by identical use in both copies: Serial -> Code, EmailAddress -> Note,
// CompanyName -> Contact, DecryptAndParse -> LoadEncrypted. 008's FirstRunTime, LastRunTime, Version and
// SecondCount have no proven counterpart; they take the 009 fields of the same type whose defaults fit
// their use: FirstRunTime (the latest time seen, only moves forward) = ReferenceDate (starts at a fixed
// early date), LastRunTime (the base of the days count) = LastVerified (starts now), Version (days used)
// = Tier and SecondCount (launches) = MaxUsers (both start at 0).
// The hidden keys, markers and formats stay lookups by number (ConfigKeys, CryptoResources).
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Helpers;

namespace Licensing
{
	internal partial class ComponentLicenseProvider : LicenseProvider
	{
		internal class LicenseRecord
		{
			internal DateTime IssuedAt;
			internal DateTime LastRunTime;
			internal DateTime FirstRunTime;
			internal int Version;
			internal int MajorVersion;
			internal int GraceDays;
			internal ulong Code;
			internal int SecondCount;
			internal string OwnerName;
			internal bool IsActive;
			internal string Note;
			internal string Contact;
			private string serializedBuffer;

			public LicenseRecord()
			{
				IssuedAt = DateTime.Now;
				LastRunTime = DateTime.Now;
				FirstRunTime = new DateTime(1700, 1, 1);
				GraceDays = 1;
				OwnerName = CryptoResources.GetString(4048);
				IsActive = true;
				Note = CryptoResources.GetString(4048);
				Contact = CryptoResources.GetString(4048);
				serializedBuffer = CryptoResources.GetString(4048);
			}

			/// <summary>
			/// Decodes Base64, decrypts (CBC) and reads name/value pairs split on '|'. A bad Base64
			/// text or a wrong key throws to the caller; errors in the pairs give false.
			/// </summary>
			internal bool LoadEncrypted(string encoded, byte[] key, byte[] iv)
			{
				byte[] cipherBytes = Convert.FromBase64String(encoded);
				SymmetricAlgorithm algorithm = CryptoResources.CreateCipher();
				algorithm.Mode = CipherMode.CBC;
				ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
				MemoryStream buffer = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(buffer, decryptor, CryptoStreamMode.Write);
				cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
				cryptoStream.FlushFinalBlock();
				byte[] plainBytes = buffer.ToArray();
				buffer.Close();
				cryptoStream.Close();
				encoded = Encoding.Unicode.GetString(plainBytes, 0, plainBytes.Length);
				try
				{
					string[] parts = encoded.Split(new char[] { '|' });
					for (int index = 0; index < parts.Length / 2; index++)
					{
						string name = parts[index * 2];
						string value = parts[index * 2 + 1];
						if (name == ConfigKeys.SettingKey27)
						{
							Version = ParseInt(value);
						}
						else if (name == ConfigKeys.SettingKey28)
						{
							MajorVersion = ParseInt(value);
						}
						else if (name == ConfigKeys.SettingKey29)
						{
							GraceDays = ParseInt(value);
						}
						else if (name == ConfigKeys.SettingKey30)
						{
							SecondCount = ParseInt(value);
						}
						else if (name == ConfigKeys.SettingKey31)
						{
							Code = ParseULong(value);
						}
						else if (name == ConfigKeys.SettingKey32)
						{
							IssuedAt = ParseDate(value);
						}
						else if (name == ConfigKeys.SettingKey33)
						{
							LastRunTime = ParseDate(value);
						}
						else if (name == ConfigKeys.SettingKey35)
						{
							FirstRunTime = ParseDate(value);
						}
						else if (name == ConfigKeys.SettingKey36)
						{
							IsActive = ParseBool(value);
						}
						else if (name == ConfigKeys.SettingKey34)
						{
							OwnerName = value;
						}
						else if (name == ConfigKeys.SettingKey37)
						{
							Note = value;
						}
						else if (name == ConfigKeys.SettingKey38)
						{
							Contact = value;
						}
					}
				}
				catch
				{
					return false;
				}
				return true;
			}

			internal bool ParseBool(string value)
			{
				return value == CryptoResources.GetString(296);
			}

			internal int ParseInt(string value)
			{
				return Convert.ToInt32(value);
			}

			internal ulong ParseULong(string value)
			{
				return Convert.ToUInt64(value);
			}

			/// <summary>
			/// Fixed offsets: year 0-3, month 4-5, day 6-7, hour and minute 8-11 when present.
			/// </summary>
			internal DateTime ParseDate(string value)
			{
				string year = value.Substring(0, 4);
				string month = value.Substring(4, 2);
				string day = value.Substring(6, 2);
				string hour = CryptoResources.GetString(4048);
				string minute = CryptoResources.GetString(296);
				if (value.Length > 8)
				{
					hour = value.Substring(8, 2);
					minute = value.Substring(10, 2);
				}
				if (value.EndsWith(CryptoResources.GetString(4054)))
				{
					return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day), Convert.ToInt32(hour), Convert.ToInt32(minute), 0, DateTimeKind.Utc).ToLocalTime();
				}
				return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day), Convert.ToInt32(hour), Convert.ToInt32(minute), 0);
			}

			/// <summary>
			/// Serializes the fields as name, value pairs and encrypts them (CBC) to Base64.
			/// </summary>
			internal string Encrypt(byte[] key, byte[] iv)
			{
				serializedBuffer = CryptoResources.GetString(4048);
				AppendField(ConfigKeys.SettingKey27);
				AppendValue(Version);
				AppendField(ConfigKeys.SettingKey28);
				AppendValue(MajorVersion);
				AppendField(ConfigKeys.SettingKey29);
				AppendValue(GraceDays);
				AppendField(ConfigKeys.SettingKey30);
				AppendValue(SecondCount);
				AppendField(ConfigKeys.SettingKey31);
				AppendValue(Code);
				AppendField(ConfigKeys.SettingKey32);
				AppendValue(IssuedAt);
				AppendField(ConfigKeys.SettingKey33);
				AppendValue(LastRunTime);
				AppendField(ConfigKeys.SettingKey35);
				AppendValue(FirstRunTime);
				AppendField(ConfigKeys.SettingKey36);
				AppendValue(IsActive);
				AppendField(ConfigKeys.SettingKey34);
				AppendValue(OwnerName);
				AppendField(ConfigKeys.SettingKey37);
				AppendValue(Note);
				AppendField(ConfigKeys.SettingKey38);
				AppendValue(Contact);
				byte[] plainBytes = Encoding.Unicode.GetBytes(serializedBuffer);
				SymmetricAlgorithm algorithm = CryptoResources.CreateCipher();
				algorithm.Mode = CipherMode.CBC;
				ICryptoTransform encryptor = algorithm.CreateEncryptor(key, iv);
				MemoryStream buffer = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(buffer, encryptor, CryptoStreamMode.Write);
				cryptoStream.Write(plainBytes, 0, plainBytes.Length);
				cryptoStream.FlushFinalBlock();
				byte[] cipherBytes = buffer.ToArray();
				buffer.Close();
				cryptoStream.Close();
				serializedBuffer = Convert.ToBase64String(cipherBytes);
				return serializedBuffer;
			}

			internal void AppendField(string field)
			{
				if (serializedBuffer.Length > 0)
				{
					serializedBuffer = serializedBuffer + CryptoResources.GetString(4064);
				}
				serializedBuffer = serializedBuffer + field;
			}

			internal void AppendValue(object value)
			{
				serializedBuffer = serializedBuffer + CryptoResources.GetString(4064);
				if (value is int)
				{
					serializedBuffer = serializedBuffer + ((int)value).ToString();
				}
				else if (value is DateTime)
				{
					DateTime time = (DateTime)value;
					serializedBuffer = serializedBuffer + time.Year.ToString(CryptoResources.GetString(4070)) + time.Month.ToString(CryptoResources.GetString(4078)) + time.Day.ToString(CryptoResources.GetString(4078)) + time.Hour.ToString(CryptoResources.GetString(4078)) + time.Minute.ToString(CryptoResources.GetString(4078));
				}
				else if (value is ulong)
				{
					serializedBuffer = serializedBuffer + ((ulong)value).ToString();
				}
				else if (value is string)
				{
					serializedBuffer = serializedBuffer + value.ToString();
				}
				else if (value is bool)
				{
					serializedBuffer = serializedBuffer + ((bool)value ? CryptoResources.GetString(296) : CryptoResources.GetString(4048));
				}
				else
				{
					throw new Exception(CryptoResources.GetString(4086));
				}
			}
		}
	}
}
