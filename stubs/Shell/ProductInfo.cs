// Stand-in for the maker's product information contract (Devart.Shell.IProductInfo, ILicenseInfo,
// ProductInfoString, ProductImage, BuildType, ProductInfoAttribute, LicenseInfoEvent), which the
// program's product-info classes implement and its assembly attribute fills.
using System;
using System.Drawing;

namespace Devart.Shell
{
	public enum BuildType
	{
		Release,
		Commercial,
		Alpha,
		Beta,
	}

	public enum ProductImage
	{
		AppIcon,
		About,
		Logo,
		LogoFull,
		Logo24,
		Logo32,
		Logo32x32,
	}

	/// <summary>
	/// The strings a product info gives (names, links, folders); the union of what the program's
	/// product-info classes answer.
	/// </summary>
	public enum ProductInfoString
	{
		About,
		AboutBoxTitle,
		AppFullPath,
		BetaVersion,
		BlogLink,
		ChangeLogUrl,
		ChangeLogUrlVersion,
		ColorScheme,
		CommunityLink,
		Company,
		CompanyBlog,
		CompanyContact,
		CompanyName,
		CompanyNews,
		CompanyWebSite,
		ConfigFolderName,
		ContactMail,
		ContactMailLink,
		Copyright,
		CurrentVersion,
		DevartCopyright,
		DocumentationLink,
		DownloadLinkPattern,
		DownloadUrlBeta,
		DownloadUrlTrial,
		DownloadUrlVersion,
		Edition,
		EditionImage,
		EditionLower,
		EditionSuffix,
		Eula,
		EulaLink,
		FeatureHighlights,
		FeatureRequest,
		GeneralSettingsFileName,
		GeneralSettingsFolderName,
		HelpDiscussions,
		HelpFileFormatString,
		HelpOnline,
		LegalNotice,
		LicenseCompletionDescription,
		LicenseCompletionDescriptionRange,
		LicenseLink,
		LicenseMessage,
		LockedFeaturesMessage,
		ManualUrl,
		NewVersion,
		News,
		OnlineDocumentation,
		OnlineStoreLink,
		Overview,
		Pricing,
		PrivacyLink,
		Product,
		ProductBuildCaption,
		ProductBuildName,
		ProductCaption,
		ProductContactInfo,
		ProductEdition,
		ProductFullCaption,
		ProductFullName,
		ProductImage,
		ProductIniFilePrefix,
		ProductLongName,
		ProductName,
		ProductNameFull,
		ProductNameVersion,
		ProductRegistryKeyName,
		ProductShortName,
		ProductSpamAddress,
		ProductSpecifcLinkMark,
		ProductSubtitle,
		ProductSupportAddress,
		ProductUpdateName,
		ProductUrl,
		ProductVersion,
		ProductWebSiteLink,
		ProductWebSiteLinkWeb,
		ProductYear,
		ProfileFolder,
		Purchase,
		PurchaseLink,
		PureProductName,
		ReleaseNotesLayoutResourceName,
		RenewLink,
		Renewal,
		SalesUrl,
		ShortName,
		Site,
		SiteDomain,
		Summary,
		SupportBetaUrl,
		SupportForum,
		SupportLink,
		SupportTrialUrl,
		SupportUrl,
		Tagline,
		TechnicalSupport,
		Title,
		TrialVersion,
		TutorialLink,
		UpDateDownloadUrl,
		UpTrialVersion,
		UpdateLink,
		UpdateUrl,
		Upgrade,
		UserDefinedProductFolder,
		VersionMajorMinor,
		VideoTutorials,
		WikiInWhatsNewUrl,
		WikiUrl,
	}

	public interface IProductInfo
	{
		BuildType BuildType { get; }

		Icon Icon { get; }

		Version Version { get; }

		Image GetImage(ProductImage image);

		string GetString(ProductInfoString value);
	}

	/// <summary>
	/// The owner a licence is issued to.
	/// </summary>
	public interface ILicenseOwner
	{
	}

	/// <summary>
	/// The licence state a product info reports (the program's product-info classes answer it from
	/// their licence component).
	/// </summary>
	public interface ILicenseInfo
	{
		string HardwareId { get; }

		int EvaluationCurrent { get; }

		int EvaluationDaysLeft { get; }

		int EvaluationDays { get; }

		bool EvaluationEnabled { get; }

		bool EvaluationExpired { get; }

		ILicenseOwner Owner { get; }

		bool Licensed { get; }

		void ValidateLicense(bool checkLicense);
	}

	/// <summary>
	/// The product's names and kind, applied to the program's assembly and read by the
	/// product-info classes.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
	public sealed class ProductInfoAttribute : Attribute
	{
		public ProductInfoAttribute()
		{
		}

		public ProductInfoAttribute(string productName)
		{
			ProductName = productName;
		}

		public string ProductName { get; set; }

		public string ProductEdition { get; set; }

		public string ProductPrefix { get; set; }

		/// <summary>
		/// The build kind as text (for example "Beta"), empty for a release.
		/// </summary>
		public string BuildType { get; set; }

		public string CompanyName { get; set; }

		public string ConfigFolderName { get; set; }

		public string ProductYear { get; set; }
	}

	public class LicenseInfoEventArgs : EventArgs
	{
		public LicenseInfoEventArgs(IProductInfo productInfo, bool isLicensed)
		{
			ProductInfo = productInfo;
			IsLicensed = isLicensed;
		}

		public IProductInfo ProductInfo { get; }

		public bool IsLicensed { get; }
	}

	/// <summary>
	/// Published (through ServiceManager.Events) when the licence state of the product is known or
	/// changes.
	/// </summary>
	public class LicenseInfoEvent : CompositePresentationEvent<LicenseInfoEventArgs>
	{
	}

	public static class ProductInfoExtensions
	{
		/// <summary>
		/// A product runs as a trial when its product info reports licence state and that state is
		/// not licensed. A product info without licence state does not say it is a trial.
		/// </summary>
		public static bool IsTrial(this IProductInfo productInfo)
		{
			var licenseInfo = productInfo as ILicenseInfo;
			return licenseInfo != null && !licenseInfo.Licensed;
		}
	}
}
