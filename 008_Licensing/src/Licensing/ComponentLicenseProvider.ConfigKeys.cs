// Own code joined from 009 (missing from 008): ComponentLicenseProvider.ConfigKeys is 009's
// ActivationLicenseProvider.LicenseConstants (ActivationLicenseProvider.4.cs:7-99) under 008's name:
// the same 40 hidden keys, looked up by the same numbers in the same order (SettingKey01 = 009's first
// key, ExpiryKey; SettingKey03 = ActivationKey; SettingKey04 = ProductKey, as the record readers of both
// copies show). The keys are not decoded: each is the placeholder key of its number.
using System.ComponentModel;
using Helpers;

namespace Licensing
{
	internal partial class ComponentLicenseProvider : LicenseProvider
	{
		internal static class ConfigKeys
		{
			/// <summary>009: LicenseConstants.ExpiryKey.</summary>
			internal static readonly string SettingKey01 = CryptoResources.GetString(3004);
			/// <summary>009: LicenseConstants.TrialKey.</summary>
			internal static readonly string SettingKey02 = CryptoResources.GetString(3050);
			/// <summary>009: LicenseConstants.ActivationKey.</summary>
			internal static readonly string SettingKey03 = CryptoResources.GetString(3066);
			/// <summary>009: LicenseConstants.ProductKey.</summary>
			internal static readonly string SettingKey04 = CryptoResources.GetString(3116);
			/// <summary>009: LicenseConstants.CustomerKey.</summary>
			internal static readonly string SettingKey05 = CryptoResources.GetString(3156);
			/// <summary>009: LicenseConstants.MachineKey.</summary>
			internal static readonly string SettingKey06 = CryptoResources.GetString(3194);
			/// <summary>009: LicenseConstants.VersionKey.</summary>
			internal static readonly string SettingKey07 = CryptoResources.GetString(3226);
			/// <summary>009: LicenseConstants.EditionKey.</summary>
			internal static readonly string SettingKey08 = CryptoResources.GetString(3264);
			/// <summary>009: LicenseConstants.SeatsKey.</summary>
			internal static readonly string SettingKey09 = CryptoResources.GetString(3306);
			/// <summary>009: LicenseConstants.RenewalKey.</summary>
			internal static readonly string SettingKey10 = CryptoResources.GetString(3348);
			/// <summary>009: LicenseConstants.TimestampKey.</summary>
			internal static readonly string SettingKey11 = CryptoResources.GetString(3386);
			/// <summary>009: LicenseConstants.SignatureKey.</summary>
			internal static readonly string SettingKey12 = CryptoResources.GetString(3424);
			/// <summary>009: LicenseConstants.NoteKey.</summary>
			internal static readonly string SettingKey13 = CryptoResources.GetString(3470);
			/// <summary>009: LicenseConstants.LicenseFileKey.</summary>
			internal static readonly string SettingKey14 = CryptoResources.GetString(3504);
			/// <summary>009: LicenseConstants.RegistrationKey.</summary>
			internal static readonly string SettingKey15 = CryptoResources.GetString(3566);
			/// <summary>009: LicenseConstants.StatusKey.</summary>
			internal static readonly string SettingKey16 = CryptoResources.GetString(3598);
			/// <summary>009: LicenseConstants.OwnerKey.</summary>
			internal static readonly string SettingKey17 = CryptoResources.GetString(3624);
			/// <summary>009: LicenseConstants.EmailKey.</summary>
			internal static readonly string SettingKey18 = CryptoResources.GetString(3654);
			/// <summary>009: LicenseConstants.CompanyKey.</summary>
			internal static readonly string SettingKey19 = CryptoResources.GetString(3678);
			/// <summary>009: LicenseConstants.CountryKey.</summary>
			internal static readonly string SettingKey20 = CryptoResources.GetString(3716);
			/// <summary>009: LicenseConstants.HardwareKey.</summary>
			internal static readonly string SettingKey21 = CryptoResources.GetString(3748);
			/// <summary>009: LicenseConstants.CheckKey.</summary>
			internal static readonly string SettingKey22 = CryptoResources.GetString(3790);
			/// <summary>009: LicenseConstants.StartKey.</summary>
			internal static readonly string SettingKey23 = CryptoResources.GetString(3826);
			/// <summary>009: LicenseConstants.EndKey.</summary>
			internal static readonly string SettingKey24 = CryptoResources.GetString(3864);
			/// <summary>009: LicenseConstants.CountKey.</summary>
			internal static readonly string SettingKey25 = CryptoResources.GetString(3898);
			/// <summary>009: LicenseConstants.LevelKey.</summary>
			internal static readonly string SettingKey26 = CryptoResources.GetString(3934);
			/// <summary>009: LicenseConstants.TierKey.</summary>
			internal static readonly string SettingKey27 = CryptoResources.GetString(3962);
			/// <summary>009: LicenseConstants.MajorKey.</summary>
			internal static readonly string SettingKey28 = CryptoResources.GetString(3968);
			/// <summary>009: LicenseConstants.GraceKey.</summary>
			internal static readonly string SettingKey29 = CryptoResources.GetString(3974);
			/// <summary>009: LicenseConstants.MaxUsersKey.</summary>
			internal static readonly string SettingKey30 = CryptoResources.GetString(3980);
			/// <summary>009: LicenseConstants.SerialKey.</summary>
			internal static readonly string SettingKey31 = CryptoResources.GetString(3986);
			/// <summary>009: LicenseConstants.IssuedKey.</summary>
			internal static readonly string SettingKey32 = CryptoResources.GetString(3992);
			/// <summary>009: LicenseConstants.VerifiedKey.</summary>
			internal static readonly string SettingKey33 = CryptoResources.GetString(3998);
			/// <summary>009: LicenseConstants.OwnerNameKey.</summary>
			internal static readonly string SettingKey34 = CryptoResources.GetString(4004);
			/// <summary>009: LicenseConstants.ReferenceDateKey.</summary>
			internal static readonly string SettingKey35 = CryptoResources.GetString(4010);
			/// <summary>009: LicenseConstants.ActiveKey.</summary>
			internal static readonly string SettingKey36 = CryptoResources.GetString(4016);
			/// <summary>009: LicenseConstants.EmailAddressKey.</summary>
			internal static readonly string SettingKey37 = CryptoResources.GetString(4022);
			/// <summary>009: LicenseConstants.CompanyNameKey.</summary>
			internal static readonly string SettingKey38 = CryptoResources.GetString(4028);
			/// <summary>009: LicenseConstants.ChecksumKey.</summary>
			internal static readonly string SettingKey39 = CryptoResources.GetString(4034);
			/// <summary>009: LicenseConstants.PayloadKey.</summary>
			internal static readonly string SettingKey40 = CryptoResources.GetString(4042);
		}
	}
}
