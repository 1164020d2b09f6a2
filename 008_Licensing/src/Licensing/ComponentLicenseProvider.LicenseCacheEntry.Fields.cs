// Own code joined from 009 (missing from 008): the fields, defaults and signature check of
// ComponentLicenseProvider.LicenseCacheEntry, the licence data that Deserialize fills. They are 009's
// ActivationLicenseProvider.LicenseSettings fields (ActivationLicenseProvider.4.cs:320-452) under 008's
// names: both copies read the same 72 hidden keys into the same positions (008
// .LicenseCacheEntry.cs:69-140, 009 LicenseSettings.cs:130-372), so key N's field here is key N's
// field there, with 009's constructor default. Entries -> Items, Attributes -> Properties,
// IsLicenseValid -> VerifyLicense, ReadLengthPrefixed -> ReadSegment, Cipher -> Store.
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using Helpers;

namespace Licensing
{
	internal partial class ComponentLicenseProvider : LicenseProvider
	{
		internal partial class LicenseCacheEntry
		{
			/// <summary>
			/// The public key that signs licence data, read once by Validate from the encrypted
			/// resource (shared by every entry).
			/// </summary>
			internal static LicenseTable Store;

			internal ArrayList Items;
			internal Hashtable Properties;

			/// <summary>Key 0; 009: LicenseSettings.AllowRenewal.</summary>
			internal bool CheckClock;
			/// <summary>Key 1; 009: LicenseSettings.EnableLogging.</summary>
			internal bool IsNetworkLicense;
			/// <summary>Key 2; 009: LicenseSettings.ContactName.</summary>
			internal string ContactName;
			/// <summary>Key 3; 009: LicenseSettings.ContactEmail.</summary>
			internal string ContactEmail;
			/// <summary>Key 4; 009: LicenseSettings.IsTrusted.</summary>
			internal bool IsEvaluation;
			/// <summary>Key 5; 009: LicenseSettings.AllowOffline.</summary>
			internal bool AllowOffline;
			/// <summary>Key 6; 009: LicenseSettings.CheckOnStartup.</summary>
			internal bool AllowRemote;
			/// <summary>Key 7; 009: LicenseSettings.IsOffline.</summary>
			internal bool IsSubscription;
			/// <summary>Key 8; 009: LicenseSettings.AllowVirtualMachines.</summary>
			internal bool AllowOffline2;
			/// <summary>Key 9; 009: LicenseSettings.EnforceExpiry.</summary>
			internal bool AllowExport;
			/// <summary>Key 10; 009: LicenseSettings.IsUnlimited.</summary>
			internal bool AllowImport;
			/// <summary>Key 11; 009: LicenseSettings.IsNetworkAllowed.</summary>
			internal bool CanPrint;
			/// <summary>Key 12; 009: LicenseSettings.IsSilent.</summary>
			internal bool AllowDebug;
			/// <summary>Key 13; 009: LicenseSettings.AllowTrial.</summary>
			internal bool AllowVirtualMachine;
			/// <summary>Key 14; 009: LicenseSettings.AllowCopies.</summary>
			internal bool AllowProxy;
			/// <summary>Key 15; 009: LicenseSettings.ProductCode.</summary>
			internal string LicenseText;
			/// <summary>Key 16; 009: LicenseSettings.AllowClockRollback.</summary>
			internal bool IsLimited;
			/// <summary>Key 17; 009: LicenseSettings.IsDebug.</summary>
			internal bool CanRead;
			/// <summary>Key 18; 009: LicenseSettings.CompressData.</summary>
			internal bool CanRun;
			/// <summary>Key 19; 009: LicenseSettings.EncryptData.</summary>
			internal bool CanPublish;
			/// <summary>Key 20; 009: LicenseSettings.Channel.</summary>
			internal string Endpoint;
			/// <summary>Key 21; 009: LicenseSettings.IsRevoked.</summary>
			internal bool IsUnlimited;
			/// <summary>Key 22; 009: LicenseSettings.MaxUsers.</summary>
			internal int GraceDays;
			/// <summary>Key 23; 009: LicenseSettings.LicenseFileName.</summary>
			internal string Edition;
			/// <summary>Key 24; 009: LicenseSettings.GraceDays.</summary>
			internal int MaxSeats;
			/// <summary>Key 25; 009: LicenseSettings.RetryDelaySeconds.</summary>
			internal int GracePeriodDays;
			/// <summary>Key 26; 009: LicenseSettings.IsPro.</summary>
			internal bool Expired;
			/// <summary>Key 27; 009: LicenseSettings.IsEnterprise.</summary>
			internal bool IsDisabled;
			/// <summary>Key 28; 009: LicenseSettings.Priority.</summary>
			internal int RetryCount;
			/// <summary>Key 29; 009: LicenseSettings.CheckNetworkTime.</summary>
			internal bool IsRevoked;
			/// <summary>Key 30; 009: LicenseSettings.ExpiresOn.</summary>
			internal DateTime ExpiresAt;
			/// <summary>Key 31; 009: LicenseSettings.IsFloating.</summary>
			internal bool IsFloating;
			/// <summary>Key 32; 009: LicenseSettings.MaxInstallations.</summary>
			internal int LicenseLevel;
			/// <summary>Key 33; 009: LicenseSettings.AllowMultiple.</summary>
			internal bool IsMetered;
			/// <summary>Key 34; 009: LicenseSettings.Quota.</summary>
			internal int RetryCount2;
			/// <summary>Key 35; 009: LicenseSettings.IsHidden.</summary>
			internal bool IsTimeLimited;
			/// <summary>Key 36; 009: LicenseSettings.Limit.</summary>
			internal int CacheMinutes;
			/// <summary>Key 37; 009: LicenseSettings.IsLoggedOnly.</summary>
			internal bool IsCounted;
			/// <summary>Key 38; 009: LicenseSettings.MinimumLevel.</summary>
			internal int Level;
			/// <summary>Key 39; 009: LicenseSettings.IsNotified.</summary>
			internal bool IsActivated;
			/// <summary>Key 40; 009: LicenseSettings.IsFlagP.</summary>
			internal bool FeatureFlag01;
			/// <summary>Key 41; 009: LicenseSettings.AllowDowngrade.</summary>
			internal bool FeatureFlag02;
			/// <summary>Key 42; 009: LicenseSettings.AllowUpgrade.</summary>
			internal bool AllowNetwork;
			/// <summary>Key 43; 009: LicenseSettings.IsInteractive.</summary>
			internal bool FeatureFlag04;
			/// <summary>Key 44; 009: LicenseSettings.CheckUpdates.</summary>
			internal bool AllowReporting;
			/// <summary>Key 45; 009: LicenseSettings.ForceRegister.</summary>
			internal bool AllowUpdates;
			/// <summary>Key 46; 009: LicenseSettings.AutoActivate.</summary>
			internal bool AllowBackup;
			/// <summary>Key 47; 009: LicenseSettings.IsFlagW.</summary>
			internal bool AllowSync;
			/// <summary>Key 48; 009: LicenseSettings.IsFlagY.</summary>
			internal bool AllowPlugins;
			/// <summary>Key 49; 009: LicenseSettings.IsFlagZ.</summary>
			internal bool AllowScripting;
			/// <summary>Key 50; 009: LicenseSettings.IsFlagMa.</summary>
			internal bool AllowThemes;
			/// <summary>Key 51; 009: LicenseSettings.AllowRemote.</summary>
			internal bool AllowLocalization;
			/// <summary>Key 52; 009: LicenseSettings.CacheResults.</summary>
			internal bool AllowTelemetry;
			/// <summary>Key 53; 009: LicenseSettings.IsFlagMe.</summary>
			internal bool AllowCloud;
			/// <summary>Key 54; 009: LicenseSettings.PersistState.</summary>
			internal bool FeatureFlag15;
			/// <summary>Key 55; 009: LicenseSettings.IsFlagX.</summary>
			internal bool FeatureFlag09;
			/// <summary>Key 56; 009: LicenseSettings.ProductName.</summary>
			internal string EndpointUrl;
			/// <summary>Key 57; 009: LicenseSettings.ActivationMessage.</summary>
			internal string ActivationUrl;
			/// <summary>Key 58; 009: LicenseSettings.ExpiredMessage.</summary>
			internal string Customer;
			/// <summary>Key 59; 009: LicenseSettings.CompanyName.</summary>
			internal string Address;
			/// <summary>Key 60; 009: LicenseSettings.SupportUrl.</summary>
			internal string Phone;
			/// <summary>Key 61; 009: LicenseSettings.ActivationUrl.</summary>
			internal string Region;
			/// <summary>Key 62; 009: LicenseSettings.CustomerName.</summary>
			internal string Country;
			/// <summary>Key 63; 009: LicenseSettings.CustomerId.</summary>
			internal string City;
			/// <summary>Key 64; 009: LicenseSettings.Message.</summary>
			internal string Message;
			/// <summary>Key 65; 009: LicenseSettings.Footer.</summary>
			internal string Checksum;
			/// <summary>Key 66; 009: LicenseSettings.LicenseNote.</summary>
			internal string Notes;
			/// <summary>Key 67; 009: LicenseSettings.IsEnabled.</summary>
			internal bool IsActive;
			/// <summary>Key 68; 009: LicenseSettings.RenewalWindowDays.</summary>
			internal int Timeout;
			/// <summary>Key 69; 009: LicenseSettings.ExtraInfo.</summary>
			internal string Notes2;
			/// <summary>Key 70; 009: LicenseSettings.ExtraData.</summary>
			internal string Fingerprint;

			public LicenseCacheEntry()
			{
				Items = new ArrayList();
				Properties = new Hashtable();
				ContactName = CryptoResources.GetString(4048);
				ContactEmail = CryptoResources.GetString(4048);
				AllowOffline = true;
				AllowRemote = true;
				AllowExport = true;
				CanPrint = true;
				LicenseText = CryptoResources.GetString(4048);
				CanRead = true;
				Endpoint = CryptoResources.GetString(4122);
				GraceDays = 28;
				Edition = ConfigKeys.SettingKey14;
				MaxSeats = 5;
				RetryCount = 31;
				ExpiresAt = DateTime.Now.AddDays(1);
				LicenseLevel = 20;
				RetryCount2 = 10;
				CacheMinutes = 60;
				Level = 1;
				FeatureFlag01 = true;
				FeatureFlag02 = true;
				AllowNetwork = true;
				FeatureFlag04 = true;
				AllowReporting = true;
				AllowUpdates = true;
				AllowBackup = true;
				AllowSync = true;
				AllowPlugins = true;
				AllowScripting = true;
				AllowThemes = true;
				AllowTelemetry = true;
				AllowCloud = true;
				FeatureFlag15 = true;
				FeatureFlag09 = true;
				EndpointUrl = CryptoResources.GetString(4140);
				ActivationUrl = CryptoResources.GetString(4452);
				Customer = CryptoResources.GetString(4674);
				Address = CryptoResources.GetString(5102);
				Phone = CryptoResources.GetString(5372);
				Region = CryptoResources.GetString(5546);
				Country = CryptoResources.GetString(5934);
				City = CryptoResources.GetString(6096);
				Message = CryptoResources.GetString(6288);
				Checksum = CryptoResources.GetString(6474);
				Notes = CryptoResources.GetString(5880);
				IsActive = true;
				Timeout = 90;
				Notes2 = CryptoResources.GetString(4048);
				Fingerprint = CryptoResources.GetString(6584);
			}

			/// <summary>
			/// Checks the signature of decrypted licence data: an Int32 signature length, the
			/// signature, then the signed body. The public key is the hidden key text 334; a key that
			/// cannot be loaded, short data or a bad signature give false.
			/// </summary>
			internal bool VerifyLicense(byte[] data)
			{
				try
				{
					MemoryStream stream = new MemoryStream(data);
					BinaryReader reader = new BinaryReader(stream);
					stream.Position = 0;
					byte[] signature = reader.ReadBytes(reader.ReadInt32());
					byte[] payload = reader.ReadBytes((int)(stream.Length - 4 - signature.Length));
					reader.Close();
					return VerifySignature(LoadKey(CryptoResources.GetString(334), 2048), payload, signature);
				}
				catch
				{
					return false;
				}
			}

			/// <summary>
			/// Reads one field of the key resource: a length byte, then that many bytes. The offset
			/// moves past both.
			/// </summary>
			internal static byte[] ReadSegment(ref int offset, byte[] data)
			{
				byte[] result = new byte[(int)data[offset]];
				Array.Copy(data, offset + 1, result, 0, result.Length);
				offset = offset + 1 + result.Length;
				return result;
			}
		}
	}
}
