/*
 * Holds the helper types and static hardware queries nested in ActivationLicenseProvider.
 * LicenseConstants loads its key names once from StringTable. LicenseRecord writes its fields as
 * alternating key and value text, encrypts that text with a CBC symmetric algorithm and
 * Base64-encodes it; DecryptAndParse reverses the steps. LicenseSettings holds many defaulted
 * options and checks a signed byte blob against a public key. The static methods read WMI data for
 * system, disk, adapter and board identifiers, and most of them cache the result in shared static
 * fields behind a flag that is set before the query, so a failed query is not retried.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Licensing {
	partial class ActivationLicenseProvider : LicenseProvider {
		/// <summary>
		/// The static fields are filled by the static constructor, and the instance constructor
		/// only runs the bootstrap. DecryptAndParse compares these keys with ==, which for strings
		/// is an exact ordinal match.
		/// </summary>
		internal class LicenseConstants {
			internal static String ExpiryKey;
			internal static String TrialKey;
			internal static String ActivationKey;
			internal static String ProductKey;
			internal static String CustomerKey;
			internal static String MachineKey;
			internal static String VersionKey;
			internal static String EditionKey;
			internal static String SeatsKey;
			internal static String RenewalKey;
			internal static String TimestampKey;
			internal static String SignatureKey;
			internal static String NoteKey;
			internal static String LicenseFileKey;
			internal static String RegistrationKey;
			internal static String StatusKey;
			internal static String OwnerKey;
			internal static String EmailKey;
			internal static String CompanyKey;
			internal static String CountryKey;
			internal static String HardwareKey;
			internal static String CheckKey;
			internal static String StartKey;
			internal static String EndKey;
			internal static String CountKey;
			internal static String LevelKey;
			internal static String TierKey;
			internal static String MajorKey;
			internal static String GraceKey;
			internal static String MaxUsersKey;
			internal static String SerialKey;
			internal static String IssuedKey;
			internal static String VerifiedKey;
			internal static String OwnerNameKey;
			internal static String ReferenceDateKey;
			internal static String ActiveKey;
			internal static String EmailAddressKey;
			internal static String CompanyNameKey;
			internal static String ChecksumKey;
			internal static String PayloadKey;
			public LicenseConstants() {
				RuntimeBootstrap.Initialize();
			}
			/// <summary>
			/// The runtime runs this before the first access to any of the static fields, so
			/// Encrypt, DecryptAndParse and LicenseSettings always see the keys loaded.
			/// RuntimeBootstrap.Initialize is called before any StringTable entry is read.
			/// </summary>
			static LicenseConstants() {
				RuntimeBootstrap.Initialize();
				ExpiryKey = StringTable.GetString(3004);
				TrialKey = StringTable.GetString(3050);
				ActivationKey = StringTable.GetString(3066);
				ProductKey = StringTable.GetString(3116);
				CustomerKey = StringTable.GetString(3156);
				MachineKey = StringTable.GetString(3194);
				VersionKey = StringTable.GetString(3226);
				EditionKey = StringTable.GetString(3264);
				SeatsKey = StringTable.GetString(3306);
				RenewalKey = StringTable.GetString(3348);
				TimestampKey = StringTable.GetString(3386);
				SignatureKey = StringTable.GetString(3424);
				NoteKey = StringTable.GetString(3470);
				LicenseFileKey = StringTable.GetString(3504);
				RegistrationKey = StringTable.GetString(3566);
				StatusKey = StringTable.GetString(3598);
				OwnerKey = StringTable.GetString(3624);
				EmailKey = StringTable.GetString(3654);
				CompanyKey = StringTable.GetString(3678);
				CountryKey = StringTable.GetString(3716);
				HardwareKey = StringTable.GetString(3748);
				CheckKey = StringTable.GetString(3790);
				StartKey = StringTable.GetString(3826);
				EndKey = StringTable.GetString(3864);
				CountKey = StringTable.GetString(3898);
				LevelKey = StringTable.GetString(3934);
				TierKey = StringTable.GetString(3962);
				MajorKey = StringTable.GetString(3968);
				GraceKey = StringTable.GetString(3974);
				MaxUsersKey = StringTable.GetString(3980);
				SerialKey = StringTable.GetString(3986);
				IssuedKey = StringTable.GetString(3992);
				VerifiedKey = StringTable.GetString(3998);
				OwnerNameKey = StringTable.GetString(4004);
				ReferenceDateKey = StringTable.GetString(4010);
				ActiveKey = StringTable.GetString(4016);
				EmailAddressKey = StringTable.GetString(4022);
				CompanyNameKey = StringTable.GetString(4028);
				ChecksumKey = StringTable.GetString(4034);
				PayloadKey = StringTable.GetString(4042);
			}
		}
		/// <summary>
		/// The public fields round-trip through Encrypt and DecryptAndParse. serializedBuffer is
		/// scratch space while Encrypt builds the text, and afterwards it holds the Base64 result.
		/// </summary>
		internal class LicenseRecord {
			internal DateTime IssuedAt;
			internal DateTime LastVerified;
			internal DateTime ReferenceDate;
			internal int Tier;
			internal int MajorVersion;
			internal int GraceDays;
			internal ulong Serial;
			internal int MaxUsers;
			internal String OwnerName;
			internal bool IsActive;
			internal String EmailAddress;
			internal String CompanyName;
			private String serializedBuffer;
			/// <summary>
			/// DecryptAndParse overwrites only the fields whose keys it finds, so any field missing
			/// from the decrypted text keeps the default set here. Those defaults include a
			/// ReferenceDate of 1 January 1700 and a GraceDays of 1.
			/// </summary>
			public LicenseRecord() {
				RuntimeBootstrap.Initialize();
				IssuedAt = System.DateTime.Now;
				LastVerified = System.DateTime.Now;
				ReferenceDate = new System.DateTime(1700, 1, 1);
				GraceDays = 1;
				OwnerName = StringTable.GetString(4048);
				IsActive = true;
				EmailAddress = StringTable.GetString(4048);
				CompanyName = StringTable.GetString(4048);
				serializedBuffer = StringTable.GetString(4048);
			}
			/// <summary>
			/// Base64 decoding and decryption run outside the try block, so a malformed string or a
			/// bad padding exception goes to the caller. Only failures while parsing the pairs lead
			/// to a false return.
			/// </summary>
			internal bool DecryptAndParse(String encoded, byte[] key, byte[] iv) {
				byte[] cipherBytes = System.Convert.FromBase64String(encoded);
				// The key and iv must suit the algorithm that StringTable.CreateAlgorithm returns,
				// and they must be the same pair Encrypt used. The mode is forced to CBC on both
				// sides.
				System.Security.Cryptography.SymmetricAlgorithm algorithm = StringTable.CreateAlgorithm();
				algorithm.Mode = System.Security.Cryptography.CipherMode.CBC;
				System.Security.Cryptography.ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
				System.IO.MemoryStream buffer = new System.IO.MemoryStream();
				System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(buffer, decryptor, System.Security.Cryptography.CryptoStreamMode.Write);
				cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
				// FlushFinalBlock processes the last block and removes the padding. It has to run
				// before buffer.ToArray, or the final block would be missing from plainBytes.
				cryptoStream.FlushFinalBlock();
				byte[] plainBytes = buffer.ToArray();
				buffer.Close();
				cryptoStream.Close();
				// The bytes are decoded as UTF-16 with Encoding.Unicode, the same encoding Encrypt
				// uses to produce them.
				encoded = System.Text.Encoding.Unicode.GetString(plainBytes, 0, plainBytes.Length);
				String[] parts;
				int index;
				try {
					// The text is read as pairs: an even index holds a key and the next index
					// holds its value. For k1|v1|k2|v2 the split gives four parts, and the loop
					// makes 4 / 2 = 2 passes.
					parts = encoded.Split(new Char[] {'|'});
					// Integer division drops an unpaired last element. Keys that match no branch
					// are skipped, and when a key repeats, the last value wins.
					for(index = 0; index < parts.Length / 2; index ++) {
						if(parts[index * 2] == ActivationLicenseProvider.LicenseConstants.TierKey) {
							Tier = ParseInt(parts[index * 2 + 1]);
						} else if(parts[index * 2] == ActivationLicenseProvider.LicenseConstants.MajorKey) {
							MajorVersion = ParseInt(parts[index * 2 + 1]);
						} else if(parts[index * 2] == ActivationLicenseProvider.LicenseConstants.GraceKey) {
							GraceDays = ParseInt(parts[index * 2 + 1]);
						} else if(parts[index * 2] == ActivationLicenseProvider.LicenseConstants.MaxUsersKey) {
							MaxUsers = ParseInt(parts[index * 2 + 1]);
						} else if(parts[index * 2] == ActivationLicenseProvider.LicenseConstants.SerialKey) {
							Serial = ParseULong(parts[index * 2 + 1]);
						} else if(parts[index * 2] == ActivationLicenseProvider.LicenseConstants.IssuedKey) {
							IssuedAt = ParseDate(parts[index * 2 + 1]);
						} else if(parts[index * 2] == ActivationLicenseProvider.LicenseConstants.VerifiedKey) {
							LastVerified = ParseDate(parts[index * 2 + 1]);
						} else if(parts[index * 2] == ActivationLicenseProvider.LicenseConstants.ReferenceDateKey) {
							ReferenceDate = ParseDate(parts[index * 2 + 1]);
						} else if(parts[index * 2] == ActivationLicenseProvider.LicenseConstants.ActiveKey) {
							IsActive = ParseBool(parts[index * 2 + 1]);
						} else if(parts[index * 2] == ActivationLicenseProvider.LicenseConstants.OwnerNameKey) {
							OwnerName = parts[index * 2 + 1];
						} else if(parts[index * 2] == ActivationLicenseProvider.LicenseConstants.EmailAddressKey) {
							EmailAddress = parts[index * 2 + 1];
						} else if(parts[index * 2] == ActivationLicenseProvider.LicenseConstants.CompanyNameKey) {
							CompanyName = parts[index * 2 + 1];
						}
					}
				} catch {
					return false;
				}
				return true;
			}
			/// <summary>
			/// Only an exact match with StringTable entry 296 counts as true; any other text,
			/// including an empty one, gives false. AppendValue writes that same entry for true.
			/// </summary>
			internal bool ParseBool(String value) {
				if(value == StringTable.GetString(296)) {
					return true;
				}
				return false;
			}
			/// <summary>
			/// Convert.ToInt32 throws FormatException for non-numeric text and OverflowException
			/// outside the Int32 range. DecryptAndParse catches both.
			/// </summary>
			internal int ParseInt(String value) {
				return System.Convert.ToInt32(value);
			}
			internal ulong ParseULong(String value) {
				return System.Convert.ToUInt64(value);
			}
			/// <summary>
			/// Uses a fixed layout: year in characters 0 to 3, month in 4 to 5, day in 6 to 7, and
			/// when the value is longer than 8, hour in 8 to 9 and minute in 10 to 11. Seconds are
			/// always 0. A value shorter than 8 characters, or one between 9 and 11 characters
			/// long, makes Substring throw.
			/// </summary>
			internal DateTime ParseDate(String value) {
				String year = value.Substring(0, 4);
				String month = value.Substring(4, 2);
				String day = value.Substring(6, 2);
				// These hour and minute defaults are used only for an 8-character value, and they
				// still go through Convert.ToInt32.
				String hour = StringTable.GetString(4048);
				String minute = StringTable.GetString(296);
				if(value.Length > 8) {
					hour = value.Substring(8, 2);
					minute = value.Substring(10, 2);
				}
				// A value ending in StringTable entry 4054 is built as UTC and converted to local
				// time. Any other value gets DateTimeKind.Unspecified with its numbers unchanged.
				bool isUtc = value.EndsWith(StringTable.GetString(4054));
				if(isUtc) {
					return (new System.DateTime(System.Convert.ToInt32(year), System.Convert.ToInt32(month), System.Convert.ToInt32(day), System.Convert.ToInt32(hour), System.Convert.ToInt32(minute), 0, System.DateTimeKind.Utc)).ToLocalTime();
				} else {
					return new System.DateTime(System.Convert.ToInt32(year), System.Convert.ToInt32(month), System.Convert.ToInt32(day), System.Convert.ToInt32(hour), System.Convert.ToInt32(minute), 0);
				}
			}
			/// <summary>
			/// Rebuilds the text from scratch in a fixed key order, converts it to UTF-16 bytes,
			/// encrypts it with the given key and iv in CBC mode, and returns the Base64 result.
			/// The result is also left in serializedBuffer.
			/// </summary>
			internal String Encrypt(byte[] key, byte[] iv) {
				// Resetting the buffer keeps earlier output out of the result, and it lets
				// AppendField see an empty buffer so the first key gets no leading separator.
				serializedBuffer = StringTable.GetString(4048);
				AppendField(ActivationLicenseProvider.LicenseConstants.TierKey);
				AppendValue((object)Tier);
				AppendField(ActivationLicenseProvider.LicenseConstants.MajorKey);
				AppendValue((object)MajorVersion);
				AppendField(ActivationLicenseProvider.LicenseConstants.GraceKey);
				AppendValue((object)GraceDays);
				AppendField(ActivationLicenseProvider.LicenseConstants.MaxUsersKey);
				AppendValue((object)MaxUsers);
				AppendField(ActivationLicenseProvider.LicenseConstants.SerialKey);
				AppendValue((object)Serial);
				AppendField(ActivationLicenseProvider.LicenseConstants.IssuedKey);
				AppendValue((object)IssuedAt);
				AppendField(ActivationLicenseProvider.LicenseConstants.VerifiedKey);
				AppendValue((object)LastVerified);
				AppendField(ActivationLicenseProvider.LicenseConstants.ReferenceDateKey);
				AppendValue((object)ReferenceDate);
				AppendField(ActivationLicenseProvider.LicenseConstants.ActiveKey);
				AppendValue((object)IsActive);
				AppendField(ActivationLicenseProvider.LicenseConstants.OwnerNameKey);
				AppendValue((object)OwnerName);
				AppendField(ActivationLicenseProvider.LicenseConstants.EmailAddressKey);
				AppendValue((object)EmailAddress);
				AppendField(ActivationLicenseProvider.LicenseConstants.CompanyNameKey);
				AppendValue((object)CompanyName);
				// Must match the Encoding.Unicode decoding in DecryptAndParse, or the keys read
				// back would not compare equal.
				byte[] plainBytes = System.Text.Encoding.Unicode.GetBytes(serializedBuffer);
				System.Security.Cryptography.SymmetricAlgorithm algorithm = StringTable.CreateAlgorithm();
				algorithm.Mode = System.Security.Cryptography.CipherMode.CBC;
				System.Security.Cryptography.ICryptoTransform encryptor = algorithm.CreateEncryptor(key, iv);
				System.IO.MemoryStream buffer = new System.IO.MemoryStream();
				System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(buffer, encryptor, System.Security.Cryptography.CryptoStreamMode.Write);
				cryptoStream.Write(plainBytes, 0, plainBytes.Length);
				// Writes the final padded block. Without it, the last block would be missing from
				// buffer.ToArray.
				cryptoStream.FlushFinalBlock();
				byte[] cipherBytes = buffer.ToArray();
				buffer.Close();
				cryptoStream.Close();
				serializedBuffer = System.Convert.ToBase64String(cipherBytes);
				return serializedBuffer;
			}
			/// <summary>
			/// Adds the separator from entry 4064 only when the buffer already holds text. Together
			/// with AppendValue, which always adds the separator first, this gives key, sep, value,
			/// sep, key and so on.
			/// </summary>
			internal void AppendField(String field) {
				if(serializedBuffer.Length > 0) {
					serializedBuffer = serializedBuffer + StringTable.GetString(4064);
				}
				serializedBuffer = serializedBuffer + field;
			}
			/// <summary>
			/// Chooses the format from the runtime type of the boxed value. A null string is not
			/// matched by the String test, so it reaches the exception branch.
			/// </summary>
			internal void AppendValue(object value) {
				serializedBuffer = serializedBuffer + StringTable.GetString(4064);
				if(value is int) {
					serializedBuffer = serializedBuffer + ((int)value).ToString();
				} else if(value is System.DateTime) {
					// ParseDate reads the value back at fixed offsets 0, 4, 6, 8 and 10, so these
					// five parts must come out at those widths. Seconds and smaller units are not
					// written, so they are lost on a round trip.
					serializedBuffer = serializedBuffer + ((System.DateTime)value).Year.ToString(StringTable.GetString(4070)) + ((System.DateTime)value).Month.ToString(StringTable.GetString(4078)) + ((System.DateTime)value).Day.ToString(StringTable.GetString(4078)) + ((System.DateTime)value).Hour.ToString(StringTable.GetString(4078)) + ((System.DateTime)value).Minute.ToString(StringTable.GetString(4078));
				} else if(value is ulong) {
					serializedBuffer = serializedBuffer + ((ulong)value).ToString();
				} else if(value is String) {
					serializedBuffer = serializedBuffer + value.ToString();
				} else if(value is bool) {
					// Writes entry 296 for true and entry 4048 for false. ParseBool accepts only
					// entry 296 as true.
					if((bool)value) {
						serializedBuffer = serializedBuffer + StringTable.GetString(296);
					} else {
						serializedBuffer = serializedBuffer + StringTable.GetString(4048);
					}
				} else {
					// This is reached for any type not listed above, for example a long, a float
					// or a null.
					throw new System.Exception(StringTable.GetString(4086));
				}
			}
		}
		internal partial class LicenseSettings {
			/// <summary>
			/// Fields below are option values that the LicenseSettings constructor defaults. Cipher
			/// is the only static member, so all instances share it, and it is not assigned in this
			/// code.
			/// </summary>
			internal String Prefix;
			internal System.Collections.ArrayList Entries;
			internal bool AllowOffline;
			internal bool CheckOnStartup;
			internal bool IsOffline;
			internal bool AllowRenewal;
			internal bool EnableLogging;
			internal String ContactName;
			internal String ContactEmail;
			internal bool IsTrusted;
			internal bool AllowVirtualMachines;
			internal bool EnforceExpiry;
			internal bool IsUnlimited;
			internal bool AllowClockRollback;
			internal bool IsNetworkAllowed;
			internal bool IsSilent;
			internal bool AllowTrial;
			internal bool AllowCopies;
			internal String ProductCode;
			internal bool IsDebug;
			internal bool CompressData;
			internal bool EncryptData;
			internal String Channel;
			internal bool IsRevoked;
			internal int MaxUsers;
			internal String LicenseFileName;
			internal int GraceDays;
			internal int RetryDelaySeconds;
			internal bool IsPro;
			internal bool IsEnterprise;
			internal int Priority;
			internal bool CheckNetworkTime;
			internal System.DateTime ExpiresOn;
			internal bool IsFloating;
			internal int MaxInstallations;
			internal bool AllowMultiple;
			internal int Quota;
			internal bool IsHidden;
			internal int Limit;
			internal bool IsLoggedOnly;
			internal int MinimumLevel;
			internal bool IsNotified;
			internal bool IsFlagP;
			internal bool AllowDowngrade;
			internal bool AllowUpgrade;
			internal bool IsInteractive;
			internal bool CheckUpdates;
			internal bool ForceRegister;
			internal bool AutoActivate;
			internal bool IsFlagW;
			internal bool IsFlagX;
			internal bool IsFlagY;
			internal bool IsFlagZ;
			internal bool IsFlagMa;
			internal bool AllowRemote;
			internal bool CacheResults;
			internal bool PersistState;
			internal bool IsFlagMe;
			internal String ProductName;
			internal String ActivationMessage;
			internal String ExpiredMessage;
			internal String CompanyName;
			internal String SupportUrl;
			internal String ActivationUrl;
			internal String LicenseNote;
			internal String CustomerName;
			internal String CustomerId;
			internal String Message;
			internal String Footer;
			internal bool IsEnabled;
			internal int RenewalWindowDays;
			internal String ExtraInfo;
			internal String ExtraData;
			internal System.Collections.Hashtable Attributes;
			internal static ActivationLicenseProvider.LicenseCipher Cipher;
			/// <summary>
			/// ExpiresOn is computed when the object is built, one day after the current local
			/// time. Reading LicenseConstants.LicenseFileKey runs that class's static constructor
			/// first if it has not run yet.
			/// </summary>
			public LicenseSettings() {
				RuntimeBootstrap.Initialize();
				Prefix = StringTable.GetString(4048);
				Entries = new System.Collections.ArrayList();
				AllowOffline = true;
				CheckOnStartup = true;
				ContactName = StringTable.GetString(4048);
				ContactEmail = StringTable.GetString(4048);
				EnforceExpiry = true;
				IsNetworkAllowed = true;
				ProductCode = StringTable.GetString(4048);
				IsDebug = true;
				Channel = StringTable.GetString(4122);
				MaxUsers = 28;
				LicenseFileName = ActivationLicenseProvider.LicenseConstants.LicenseFileKey;
				GraceDays = 5;
				Priority = 31;
				ExpiresOn = System.DateTime.Now.AddDays(1);
				MaxInstallations = 20;
				Quota = 10;
				Limit = 60;
				MinimumLevel = 1;
				IsFlagP = true;
				AllowDowngrade = true;
				AllowUpgrade = true;
				IsInteractive = true;
				CheckUpdates = true;
				ForceRegister = true;
				AutoActivate = true;
				IsFlagW = true;
				IsFlagX = true;
				IsFlagY = true;
				IsFlagZ = true;
				IsFlagMa = true;
				CacheResults = true;
				PersistState = true;
				IsFlagMe = true;
				ProductName = StringTable.GetString(4140);
				ActivationMessage = StringTable.GetString(4452);
				ExpiredMessage = StringTable.GetString(4674);
				CompanyName = StringTable.GetString(5102);
				SupportUrl = StringTable.GetString(5372);
				ActivationUrl = StringTable.GetString(5546);
				LicenseNote = StringTable.GetString(5880);
				CustomerName = StringTable.GetString(5934);
				CustomerId = StringTable.GetString(6096);
				Message = StringTable.GetString(6288);
				Footer = StringTable.GetString(6474);
				IsEnabled = true;
				RenewalWindowDays = 90;
				ExtraInfo = StringTable.GetString(4048);
				ExtraData = StringTable.GetString(6584);
				Attributes = new System.Collections.Hashtable();
			}
			/// <summary>
			/// Expects a 4-byte little-endian Int32 giving the signature length, then the
			/// signature, then the payload filling the rest. For 300 bytes with a prefix of 256,
			/// the signature is 256 bytes and the payload is 300 - 4 - 256 = 40 bytes. Short data
			/// or a negative length throws and returns false.
			/// </summary>
			internal bool IsLicenseValid(byte[] data) {
				try {
					System.IO.MemoryStream stream = new System.IO.MemoryStream(data);
					System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
					stream.Position = 0;
					byte[] signature = reader.ReadBytes(reader.ReadInt32());
					byte[] payload = reader.ReadBytes((int)(stream.Length - 4 - signature.Length));
					reader.Close();
					// Checks the payload against a public key loaded from StringTable entry 334
					// with a size argument of 2048. The branches simply pass the verification
					// result through.
					if(ActivationLicenseProvider.VerifySignature(ActivationLicenseProvider.LoadPublicKey(StringTable.GetString(334), 2048), payload, signature)) {
						return true;
					} else {
						return false;
					}
				} catch {
					return false;
				}
			}
			/// <summary>
			/// Reads a one-byte length from 0 to 255, copies that many bytes after it, and moves
			/// offset past both. With offset 0 and data[0] = 3, bytes 1 to 3 are copied and offset
			/// becomes 4. Data that is too short makes the copy or the index throw.
			/// </summary>
			static byte[] ReadLengthPrefixed(ref int offset, byte[] data) {
				byte[] result = new byte[(int)data[offset]];
				System.Array.Copy(data, offset + 1, result, 0, result.Length);
				offset = offset + 1 + result.Length;
				return result;
			}
		}
		/// <summary>
		/// The six predicates here each return a constant: the Enabled ones return true and the
		/// Disabled ones return false.
		/// </summary>
		internal static bool IsPrimaryEnabled() {
			return true;
		}
		internal static bool IsPrimaryDisabled() {
			return false;
		}
		internal static bool IsSecondaryEnabled() {
			return true;
		}
		internal static bool IsSecondaryDisabled() {
			return false;
		}
		internal static bool IsTertiaryEnabled() {
			return true;
		}
		internal static bool IsTertiaryDisabled() {
			return false;
		}
		UInt32 bitMask = 1;
		/// <summary>
		/// WMI errors from this call are not caught here; GetSystemFingerprint, which calls it,
		/// catches them.
		/// </summary>
		internal static System.Management.ManagementObjectCollection GetManagementInstances(String className) {
			System.Management.ManagementClass managementClass = new System.Management.ManagementClass(className);
			System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
			return instances;
		}
		/// <summary>
		/// Concatenates four properties read by GetPropertyValue from one instance collection. The
		/// flag is set before the query, so after a failure the fallback from entry 4048 is
		/// returned on every later call.
		/// </summary>
		static String GetSystemFingerprint() {
			if(systemIdQueried == false) {
				try {
					systemIdQueried = true;
					System.Management.ManagementObjectCollection instances = GetManagementInstances(StringTable.GetString(2458));
					cachedSystemId = GetPropertyValue(instances, StringTable.GetString(1996)) + GetPropertyValue(instances, StringTable.GetString(2482)) + GetPropertyValue(instances, StringTable.GetString(2520)) + GetPropertyValue(instances, StringTable.GetString(2546));
				} catch {
					cachedSystemId = StringTable.GetString(4048);
				}
			}
			return cachedSystemId;
		}
		/// <summary>
		/// Uses the same cache-once pattern as GetSystemFingerprint, reading one property through
		/// QueryPropertyValue.
		/// </summary>
		static String GetDiskSerial() {
			if(diskSerialQueried == false) {
				try {
					diskSerialQueried = true;
					cachedDiskSerial = QueryPropertyValue(StringTable.GetString(2564), StringTable.GetString(2024));
				} catch {
					cachedDiskSerial = StringTable.GetString(4048);
				}
			}
			return cachedDiskSerial;
		}
		/// <summary>
		/// The first query collects the IDs of adapters whose property from entry 2672 is set and
		/// whose property from entry 2692 is set and differs from entries 2722 and 2732. The second
		/// query then finds the configuration for each ID in turn and returns the first usable
		/// address.
		/// </summary>
		static String GetMacAddress() {
			if(macAddressQueried == true) {
				return cachedMacAddress;
			}
			// Cached before the queries run, so later calls return cachedMacAddress without
			// querying again, even when the first call found nothing.
			macAddressQueried = true;
			cachedMacAddress = StringTable.GetString(4048);
			try {
				System.Collections.ArrayList adapterIds = new System.Collections.ArrayList();
				System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(StringTable.GetString(2610));
				foreach(System.Management.ManagementObject adapter in searcher.Get()) {
					if(adapter[StringTable.GetString(2672)] != null && adapter[StringTable.GetString(2692)] != null && adapter[StringTable.GetString(2692)].ToString() != StringTable.GetString(2722) && adapter[StringTable.GetString(2692)].ToString() != StringTable.GetString(2732)) {
						adapterIds.Add(adapter[StringTable.GetString(2672)].ToString());
					}
				}
				searcher = new System.Management.ManagementObjectSearcher(StringTable.GetString(2744));
				System.Management.ManagementObjectCollection configurations = searcher.Get();
				foreach(String adapterId in adapterIds) {
					foreach(System.Management.ManagementObject configuration in configurations) {
						if(configuration[StringTable.GetString(2814)] != null) {
							String configId = configuration[StringTable.GetString(2814)].ToString();
							if(configId == adapterId && configuration[StringTable.GetString(2024)] != null) {
								object address = configuration[StringTable.GetString(2024)];
								// An empty address, or one starting with the character of code 31,
								// ends the search for that adapter ID, and the outer loop moves to
								// the next ID.
								if(address == null || address.ToString() == String.Empty || address.ToString()[0] == System.Convert.ToChar(31)) {
									break;
								}
								cachedMacAddress = address.ToString().Trim();
								String result = cachedMacAddress;
								return result;
							}
						}
					}
				}
			} catch {
				cachedMacAddress = StringTable.GetString(4048);
			}
			return StringTable.GetString(4048);
		}
		/// <summary>
		/// GetPrimaryDeviceId adds a key to RegisteredKeys for each adapter it matches. This method
		/// only tests whether a key is in that collection.
		/// </summary>
		internal static Boolean IsKeyRegistered(String key) {
			if(RegisteredKeys.Contains(key)) {
				return true;
			} else {
				return false;
			}
		}
		/// <summary>
		/// The first pass filters adapters like GetMacAddress does, records each one's trimmed
		/// address and marks some adapters as excluded by their description. The second pass
		/// registers a hash-derived key for every matched adapter, and returns the address of the
		/// first matched adapter that is not excluded.
		/// </summary>
		static String GetPrimaryDeviceId() {
			if(primaryDeviceQueried == true) {
				return cachedPrimaryDeviceId;
			}
			primaryDeviceQueried = true;
			cachedPrimaryDeviceId = StringTable.GetString(4048);
			Boolean found = false;
			try {
				System.Collections.ArrayList adapterIds = new System.Collections.ArrayList();
				System.Collections.Generic.Dictionary<String,String> addresses = new System.Collections.Generic.Dictionary<String,String>();
				System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(StringTable.GetString(2610));
				System.Collections.Hashtable excluded = new System.Collections.Hashtable();
				foreach(System.Management.ManagementObject adapter in searcher.Get()) {
					if(adapter[StringTable.GetString(2672)] != null && adapter[StringTable.GetString(2692)] != null && adapter[StringTable.GetString(2692)].ToString() != StringTable.GetString(2722) && adapter[StringTable.GetString(2692)].ToString() != StringTable.GetString(2732)) {
						bool include = true;
						// An adapter is excluded when its description equals entry 2846 or, in
						// upper case, contains entry 2880 or 2904.
						if(adapter[StringTable.GetString(2824)] != null && adapter[StringTable.GetString(2824)].ToString() == StringTable.GetString(2846)) {
							include = false;
						}
						if(include == true && adapter[StringTable.GetString(2824)] != null) {
							String description = adapter[StringTable.GetString(2824)].ToString().ToUpper();
							if(description.IndexOf(StringTable.GetString(2880)) >= 0 || description.IndexOf(StringTable.GetString(2904)) >= 0) {
								include = false;
							}
						}
						// Excluded adapters are still added here, so they get registered keys too;
						// the exclusion only keeps them from becoming the returned ID.
						adapterIds.Add(adapter[StringTable.GetString(2672)].ToString());
						if(adapter[StringTable.GetString(2024)] != null && adapter[StringTable.GetString(2024)].ToString().Trim().Length > 0) {
							addresses[adapter[StringTable.GetString(2672)].ToString()] = adapter[StringTable.GetString(2024)].ToString().Trim();
							if(include == false) {
								excluded.Add(adapter[StringTable.GetString(2672)].ToString(), adapter[StringTable.GetString(2672)].ToString());
							}
						}
					}
				}
				searcher = new System.Management.ManagementObjectSearcher(StringTable.GetString(2744));
				System.Management.ManagementObjectCollection configurations = searcher.Get();
				foreach(String adapterId in adapterIds) {
					foreach(System.Management.ManagementObject configuration in configurations) {
						if(configuration[StringTable.GetString(2814)] != null) {
							String configId = configuration[StringTable.GetString(2814)].ToString();
							if(configId == adapterId && addresses.ContainsKey(configId)) {
								// The key is made from bytes 3 and 11 of the hash of the UTF-16
								// address, each formatted with entry 1578, so ComputeHash must
								// return at least 12 bytes.
								byte[] hash = StringTable.ComputeHash(System.Text.Encoding.Unicode.GetBytes(addresses[configId]));
								String keyText = hash[3].ToString(StringTable.GetString(1578));
								keyText = keyText + hash[11].ToString(StringTable.GetString(1578));
								RegisteredKeys.Add(keyText, keyText);
								if(found == false && !excluded.ContainsKey(configId)) {
									found = true;
									cachedPrimaryDeviceId = addresses[configId];
								}
							}
						}
					}
				}
			} catch {
			}
			// When no non-excluded adapter matched, or the scan threw, the fallback from entry
			// 4048 is returned and cachedPrimaryDeviceId stays at that value.
			if(found == true) {
				return cachedPrimaryDeviceId;
			}
			return StringTable.GetString(4048);
		}
		/// <summary>
		/// Takes the first usable value of the property from entry 2960 across the instances of the
		/// class from entry 2926, then keeps only the text after the last backslash. The result is
		/// cached after the first call.
		/// </summary>
		static String GetBoardSerial() {
			if(boardSerialQueried == false) {
				boardSerialQueried = true;
				try {
					String serial = String.Empty;
					System.Management.ManagementClass managementClass = new System.Management.ManagementClass(StringTable.GetString(2926));
					System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
					foreach(System.Management.ManagementObject instance in instances) {
						// The inner try lets one bad instance be skipped without ending the scan.
						try {
							if(serial == String.Empty && instance.Properties[StringTable.GetString(2960)] != null && instance.Properties[StringTable.GetString(2960)].Value != null) {
								serial = instance.Properties[StringTable.GetString(2960)].Value.ToString();
								// A value containing entry 2986 is replaced. So is one whose
								// property from entry 2692 equals entry 2722 or 2732.
								if(serial.Length > 0 && serial.IndexOf(StringTable.GetString(2986)) >= 0) {
									serial = StringTable.GetString(4048);
								}
								if(instance.Properties[StringTable.GetString(2692)] != null && instance.Properties[StringTable.GetString(2692)].Value != null) {
									if(instance.Properties[StringTable.GetString(2692)].Value.ToString() == StringTable.GetString(2722)) {
										serial = StringTable.GetString(4048);
									}
									if(instance.Properties[StringTable.GetString(2692)].Value.ToString() == StringTable.GetString(2732)) {
										serial = StringTable.GetString(4048);
									}
								}
								// A value left at length 0 is reset to String.Empty, so the next
								// instance is examined; any non-empty value ends the loop.
								if(serial.Length == 0) {
									serial = String.Empty;
								} else {
									break;
								}
							}
						} catch {
						}
					}
					if(serial == String.Empty) {
						serial = StringTable.GetString(4048);
					}
					cachedBoardSerial = serial;
					// Splitting on backslash and taking the last part turns A\B\C into C. A value
					// with no backslash stays as it is.
					if(cachedBoardSerial.Length > 0) {
						String[] parts;
						parts = cachedBoardSerial.Split(new char[] {'\\'});
						cachedBoardSerial = parts[parts.Length - 1];
					}
				} catch {
					cachedBoardSerial = StringTable.GetString(4048);
				}
			}
			return cachedBoardSerial;
		}
		/// <summary>
		/// Sizes an unmanaged buffer from the marshalled struct type that ResourceLocator resolves,
		/// and calls GetAdaptersInfo with that size by reference. The bytes are returned as
		/// formatted text. Nothing is cached, so each call repeats the native call.
		/// </summary>
		internal static String GetSmbiosSerial() {
			string result = string.Empty;
			try {
				long size = Marshal.SizeOf(Type.GetTypeFromHandle(ResourceLocator.ResolveTypeHandle(33554603)));
				IntPtr buffer = Marshal.AllocHGlobal(new IntPtr(size));
				int status = GetAdaptersInfo(buffer, ref size);
				// On status 111, the buffer is resized to the size the first call wrote back and
				// the call is retried once.
				if(status == 111) {
					buffer = Marshal.ReAllocHGlobal(buffer, new IntPtr(size));
					status = GetAdaptersInfo(buffer, ref size);
				}
				if(status == 0) {
					IntPtr pointer = buffer;
					SmbiosRawData data = (SmbiosRawData)Marshal.PtrToStructure(pointer, Type.GetTypeFromHandle(ResourceLocator.ResolveTypeHandle(33554603)));
					// Appends the first DataLength bytes of Data, each formatted with entry 1578.
					// An empty result is replaced by the fallback from entry 4048 below.
					for(int index = 0; index < unchecked((long)data.DataLength); index ++) {
						result = result + data.Data[index].ToString(StringTable.GetString(1578));
					}
					Marshal.FreeHGlobal(buffer);
				} else {
					Marshal.FreeHGlobal(buffer);
				}
			} catch {
			}
			if(result == string.Empty) {
				result = StringTable.GetString(4048);
			}
			return result;
		}
	}
}
