/*
 * Gathers a product's display names, version, icon, images and web links, and serves them to the
 * shell by enum key, while passing license and evaluation queries through to the static
 * ProductLicense. The constructor builds the name strings from a ProductInfoAttribute on the
 * executing assembly and sets the default logo resource names. Most link fields are filled later
 * through the protected setters. GetString turns any unset value into an empty string.
 * ValidateLicense must run before the edition is known, since it copies the license's edition into
 * SetEdition, which picks the edition image and suffix.
 */
using System;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using System.Drawing;
using System.Configuration;
using System.Runtime.CompilerServices;
using Devart.SytaTor.Trial;
using System.Reflection;

namespace Documenter
{
	/// <summary>
	/// Implements both the product-description and license-query contracts. The license members
	/// hold no state here and read ProductLicense on every call.
	/// </summary>
	internal class DocumenterProductInfo : IProductInfo, ILicenseInfo
	{
		private string edition;

		/// <summary>
		/// Starts empty in the constructor. Only the NET branch of UpdateEditionImage writes it,
		/// setting it to "net".
		/// </summary>
		private string editionSuffix;

		private string helpDiscussionsUrl;

		private string siteDomain;

		/// <summary>
		/// Derived in SetSiteDomain and never set on its own, so it always matches siteDomain.
		/// </summary>
		private string siteUrl;

		private string helpOnlineUrl;

		private string newsUrl;

		private string overviewUrl;

		private string featureHighlightsUrl;

		private string videoTutorialsUrl;

		private string pricingUrl;

		private string purchaseUrl;

		private string renewalUrl;

		private string upgradeUrl;

		private string technicalSupportUrl;

		private string productSupportAddress;

		private string onlineDocumentationUrl;

		/// <summary>
		/// Used both as a path segment in GetDownloadLinkPattern and in the About text built by the
		/// constructor.
		/// </summary>
		private string configFolderName;

		private Version version;

		/// <summary>
		/// Lazily filled by the Icon getter; null until first read.
		/// </summary>
		private Icon icon;

		private string companyUrl;

		private string companyContactUrl;

		private string companyBlogUrl;

		private string productSpamAddress;

		private string aboutText;

		private string downloadLinksBaseUrl;

		private string editionImageName;

		private string productFullName;

		private string productName;

		private string productBuildName;

		private string productLongName;

		private string productImageName;

		private string logo24ResourceName;

		private string iconResourceName;

		private string logo32ResourceName;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DocumenterProductInfo()
		{
			// All three logo resources start with the same glyph name; the protected setters let a
			// caller swap them later.
			SetLogo24ResourceName("VisualStudioGlyph24_DataEditor");
			SetIconResourceName("VisualStudioGlyph24_DataEditor");
			SetLogo32ResourceName("VisualStudioGlyph24_DataEditor");
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			// The assembly must carry a ProductInfoAttribute; otherwise the cast yields null and
			// the next line throws a NullReferenceException.
			ProductInfoAttribute productInfoAttribute = Attribute.GetCustomAttribute(executingAssembly, typeof(ProductInfoAttribute)) as ProductInfoAttribute;
			SetProductName(productInfoAttribute.ProductName);
			// With name "Doc", edition "Std" and prefix "X", the full name becomes "Doc Std X".
			// Empty parts are skipped along with their separating space.
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(GetProductName());
			if (!string.IsNullOrEmpty(productInfoAttribute.ProductEdition))
			{
				stringBuilder.Append(" ").Append(productInfoAttribute.ProductEdition);
			}
			if (!string.IsNullOrEmpty(productInfoAttribute.ProductPrefix))
			{
				stringBuilder.Append(" ").Append(productInfoAttribute.ProductPrefix);
			}
			SetProductFullName(stringBuilder.ToString());
			// Clears the builder so it can be reused for the next composed name.
			stringBuilder.Length = 0;
			stringBuilder.Append(GetProductName());
			if (!string.IsNullOrEmpty(productInfoAttribute.BuildType))
			{
				stringBuilder.Append(" ").Append(productInfoAttribute.BuildType);
			}
			if (!string.IsNullOrEmpty(productInfoAttribute.ProductPrefix))
			{
				stringBuilder.Append(" ").Append(productInfoAttribute.ProductPrefix);
			}
			SetProductBuildName(stringBuilder.ToString());
			stringBuilder.Length = 0;
			// The company name is added with no emptiness check, so a null or empty company still
			// leaves a leading space before the product name.
			stringBuilder.Append(productInfoAttribute.CompanyName).Append(" ").Append(GetProductName());
			if (!string.IsNullOrEmpty(productInfoAttribute.BuildType))
			{
				stringBuilder.Append(" ").Append(productInfoAttribute.BuildType);
			}
			if (!string.IsNullOrEmpty(productInfoAttribute.ProductPrefix))
			{
				stringBuilder.Append(" ").Append(productInfoAttribute.ProductPrefix);
			}
			SetProductLongName(stringBuilder.ToString());
			stringBuilder.Length = 0;
			// The About text is the company name and the config folder name joined by one space.
			stringBuilder.Append(productInfoAttribute.CompanyName).Append(" ").Append(productInfoAttribute.ConfigFolderName);
			aboutText = stringBuilder.ToString();
			configFolderName = productInfoAttribute.ConfigFolderName;
			// The version defaults to the assembly's own version; SetVersion can override it.
			version = executingAssembly.GetName().Version;
			editionSuffix = string.Empty;
			SetSiteDomain("vendor.example");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetEditionImageName()
		{
			return editionImageName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetEditionImageName(string value)
		{
			editionImageName = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetEdition()
		{
			return edition;
		}

		/// <summary>
		/// Does work only when the value changes, so repeated calls with the same edition skip the
		/// image lookup.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetEdition(string value)
		{
			if (edition != value)
			{
				// The field is assigned before UpdateEditionImage runs, so it keeps the new value
				// even when that method throws for an unknown edition.
				edition = value;
				UpdateEditionImage(edition);
			}
		}

		/// <summary>
		/// Scans manifest resource names for one ending with the icon resource name, ignoring case,
		/// so namespace prefixes on resource names still match. The first such resource with a
		/// non-null stream becomes the icon; with no match the result is null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual Icon LoadIcon()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			string[] manifestResourceNames = assembly.GetManifestResourceNames();
			System.IO.Stream manifestResourceStream;
			foreach (string text in manifestResourceNames)
			{
				if (text.EndsWith(GetIconResourceName(), StringComparison.InvariantCultureIgnoreCase) && (manifestResourceStream = assembly.GetManifestResourceStream(text)) != null)
				{
					return new Icon(manifestResourceStream);
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetProductFullName()
		{
			return productFullName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetProductFullName(string value)
		{
			productFullName = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetProductName()
		{
			return productName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetProductName(string value)
		{
			productName = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetProductBuildName()
		{
			return productBuildName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetProductBuildName(string value)
		{
			productBuildName = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetProductLongName()
		{
			return productLongName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetProductLongName(string value)
		{
			productLongName = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetProductImageName()
		{
			return productImageName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetProductImageName(string value)
		{
			productImageName = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetLogo24ResourceName()
		{
			return logo24ResourceName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetLogo24ResourceName(string value)
		{
			logo24ResourceName = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetIconResourceName()
		{
			return iconResourceName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetIconResourceName(string value)
		{
			iconResourceName = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetLogo32ResourceName()
		{
			return logo32ResourceName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetLogo32ResourceName(string value)
		{
			logo32ResourceName = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetVersion(Version version)
		{
			this.version = version;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetHelpDiscussionsUrl(string helpDiscussionsUrl)
		{
			// The value must not be null. Any value not already starting with the plain http
			// scheme gets that scheme prepended; otherwise it is stored unchanged.
			if (helpDiscussionsUrl.StartsWith("http://"))
			{
				this.helpDiscussionsUrl = helpDiscussionsUrl;
				return;
			}
			this.helpDiscussionsUrl = "http://" + helpDiscussionsUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetSiteDomain(string value)
		{
			siteDomain = value;
			siteUrl = "http://www." + value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetHelpOnlineUrl(string helpOnlineUrl)
		{
			if (helpOnlineUrl.StartsWith("http://"))
			{
				this.helpOnlineUrl = helpOnlineUrl;
				return;
			}
			this.helpOnlineUrl = "http://" + helpOnlineUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetNewsUrl(string newsUrl)
		{
			if (newsUrl.StartsWith("http://"))
			{
				this.newsUrl = newsUrl;
				return;
			}
			this.newsUrl = "http://" + newsUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetOverviewUrl(string overviewUrl)
		{
			this.overviewUrl = overviewUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetFeatureHighlightsUrl(string featureHighlightsUrl)
		{
			this.featureHighlightsUrl = featureHighlightsUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetVideoTutorialsUrl(string videoTutorialsUrl)
		{
			this.videoTutorialsUrl = videoTutorialsUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetPricingUrl(string pricingUrl)
		{
			this.pricingUrl = pricingUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetPurchaseUrl(string purchaseUrl)
		{
			this.purchaseUrl = purchaseUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetRenewalUrl(string renewalUrl)
		{
			this.renewalUrl = renewalUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetUpgradeUrl(string upgradeUrl)
		{
			this.upgradeUrl = upgradeUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetTechnicalSupportUrl(string technicalSupportUrl)
		{
			this.technicalSupportUrl = technicalSupportUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetOnlineDocumentationUrl(string onlineDocumentationUrl)
		{
			this.onlineDocumentationUrl = onlineDocumentationUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetCompanyUrl(string companyUrl)
		{
			this.companyUrl = companyUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetCompanyContactUrl(string companyContactUrl)
		{
			this.companyContactUrl = companyContactUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetCompanyBlogUrl(string companyBlogUrl)
		{
			this.companyBlogUrl = companyBlogUrl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetProductSpamAddress(string productSpamAddress)
		{
			this.productSpamAddress = productSpamAddress;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetProductSupportAddress(string productSupportAddress)
		{
			this.productSupportAddress = productSupportAddress;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetDownloadLinksBaseUrl(string downloadLinksBaseUrl)
		{
			this.downloadLinksBaseUrl = downloadLinksBaseUrl;
		}

		/// <summary>
		/// Builds a format string for download links. With companyUrl "C", base "B", a non-NET
		/// edition and config folder "F", it gives "C/download/B//F/{0}" followed by the
		/// architecture part. The doubled braces keep a literal {0} for the caller to fill. A NET
		/// edition adds "net" in the empty segment.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual string GetDownloadLinkPattern()
		{
			string arg = (!MiscUtils.IsX86Edition) ? string.Empty : "/x64";
			string text = (!(edition == "NET")) ? string.Empty : "net";
			return string.Format("{0}/download/{1}/{2}/{3}/{{0}}/{4}", companyUrl, downloadLinksBaseUrl, text, configFolderName, arg);
		}

		public BuildType BuildType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Always reports a release build, whatever the attribute's BuildType text says.
				return BuildType.Release;
			}
		}

		public Icon Icon
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The cache is set only by a successful load. When LoadIcon returns null, the
				// resources are scanned again on every read.
				if (icon == null)
				{
					icon = LoadIcon();
				}
				return icon;
			}
		}

		public Version Version
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return version;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private System.Drawing.Image LoadBitmap(string bitmapResourceName)
		{
			// A null or empty resource name yields no image, so an unset logo name is not passed
			// to MiscUtils.
			if (string.IsNullOrEmpty(bitmapResourceName))
			{
				return null;
			}
			return MiscUtils.GetBitmap(GetType().Assembly, bitmapResourceName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual System.Drawing.Image GetImage(ProductImage pi)
		{
			// Only the two logo sizes map to resources; every other ProductImage value gives null.
			switch (pi)
			{
			case ProductImage.Logo24:
				return LoadBitmap(GetLogo24ResourceName());
			case ProductImage.Logo32:
				return LoadBitmap(GetLogo32ResourceName());
			default:
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual string GetString(ProductInfoString pis)
		{
			// Many fields stay null until their setters are called, and the coalesce makes every
			// such key return an empty string instead.
			return GetStringCore(pis) ?? string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetBuildTypeSuffix(BuildType buildType, bool addLeadingSpace)
		{
			string text = string.Empty;
			// Only Alpha and Beta produce text. Every other build type gives an empty suffix, and
			// then no space is added either.
			switch (buildType)
			{
			case BuildType.Alpha:
				text = "Release";
				break;
			case BuildType.Beta:
				text = "(Beta)";
				break;
			}
			if (addLeadingSpace && text.Length > 0)
			{
				text = " " + text;
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTrialKindPrefix(bool appendSpace)
		{
			// Opens the configuration file that belongs to this assembly's location on every call,
			// so no value is cached between calls.
			System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);
			string text = string.Empty;
			if (configuration.AppSettings.Settings["ProductTrialKind"] != null)
			{
				text = configuration.AppSettings.Settings["ProductTrialKind"].Value;
			}
			string text2 = string.Empty;
			// Only the exact, case-sensitive value "Pro" maps to a prefix. A missing key or any
			// other value gives an empty string, and then appendSpace adds nothing.
			if (text == "Pro")
			{
				text2 = "PRO";
			}
			if (appendSpace && text2.Length > 0)
			{
				text2 += " ";
			}
			return text2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetStringCore(ProductInfoString pis)
		{
			switch (pis)
			{
			case ProductInfoString.LicenseCompletionDescriptionRange:
				return string.Empty;
			case ProductInfoString.LicenseCompletionDescription:
				// The completion description consists of just the trial-kind prefix, which carries
				// a trailing space when it is not empty.
				return string.Empty + GetTrialKindPrefix(appendSpace: true);
			case ProductInfoString.ProductFullName:
				return GetProductFullName();
			case ProductInfoString.Copyright:
				return string.Format(ServiceManager.Shell.Culture, StringsRes.DevartCopyrightFormat, DateTime.Now.Year);
			case ProductInfoString.ProductName:
				return GetProductName();
			case ProductInfoString.ProductBuildName:
				return GetProductBuildName();
			case ProductInfoString.ProductLongName:
				return GetProductLongName();
			case ProductInfoString.EditionImage:
				return GetEditionImageName();
			case ProductInfoString.Edition:
				return edition;
			case ProductInfoString.HelpDiscussions:
				return helpDiscussionsUrl;
			case ProductInfoString.SiteDomain:
				return siteDomain;
			case ProductInfoString.Site:
				return siteUrl;
			case ProductInfoString.HelpOnline:
				return helpOnlineUrl;
			case ProductInfoString.News:
				return newsUrl;
			case ProductInfoString.Overview:
				return overviewUrl;
			case ProductInfoString.FeatureHighlights:
				return featureHighlightsUrl;
			case ProductInfoString.VideoTutorials:
				return videoTutorialsUrl;
			case ProductInfoString.Pricing:
				return pricingUrl;
			case ProductInfoString.Renewal:
				return renewalUrl;
			case ProductInfoString.Upgrade:
				return upgradeUrl;
			case ProductInfoString.TechnicalSupport:
				return technicalSupportUrl;
			case ProductInfoString.Purchase:
				return purchaseUrl;
			case ProductInfoString.OnlineDocumentation:
				return onlineDocumentationUrl;
			case ProductInfoString.ConfigFolderName:
				return configFolderName;
			case ProductInfoString.Company:
				return companyUrl;
			case ProductInfoString.About:
				return aboutText;
			case ProductInfoString.SupportForum:
				// Concatenating with an empty string turns a null URL into "" so Replace cannot
				// throw. Every '@' is then stripped from the discussions URL.
				return (helpDiscussionsUrl + string.Empty).Replace("@", string.Empty);
			case ProductInfoString.FeatureRequest:
				return (helpDiscussionsUrl + string.Empty).Replace("@", string.Empty);
			case ProductInfoString.CompanyContact:
				return companyContactUrl;
			case ProductInfoString.CompanyBlog:
				return companyBlogUrl;
			case ProductInfoString.ProductSpamAddress:
				return productSpamAddress;
			case ProductInfoString.EditionSuffix:
				return editionSuffix;
			case ProductInfoString.ProductSupportAddress:
				return productSupportAddress;
			case ProductInfoString.CompanyNews:
				// These keys have no backing data, so they always come back empty.
				return string.Empty;
			case ProductInfoString.DownloadLinkPattern:
				return GetDownloadLinkPattern();
			case ProductInfoString.UserDefinedProductFolder:
				return GetUserDefinedProductFolder();
			case ProductInfoString.ProductImage:
				return GetProductImageName();
			default:
				return string.Empty;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateEditionImage(string runtimeOption)
		{
			// The edition names are matched exactly and are case-sensitive. Each known value
			// selects an image resource name.
			if (runtimeOption == "VS")
			{
				SetEditionImageName("VisualStudioGlyph24_DataEditor");
			}
			else if (runtimeOption == "SSMS")
			{
				SetEditionImageName("SQLServerManagementStudioGlyph24_DataEditor");
			}
			else if (runtimeOption == "VSC")
			{
				SetEditionImageName("NewVisualStudioLogo_DataEditor");
			}
			else if (runtimeOption == "Shell")
			{
				SetEditionImageName("ShellGlyph24_DataEditor");
			}
			else
			{
				// Any value other than the five listed ones, null included, throws an
				// InvalidOperationException.
				if (!(runtimeOption == "NET"))
				{
					throw new InvalidOperationException("Unexpected RuntimeOptions value " + runtimeOption);
				}
				// Only the NET edition sets the suffix. No branch resets it, so it keeps "net"
				// after a later change to another edition.
				editionSuffix = "net";
				SetEditionImageName("VisualStudioGlyph24_DataEditor");
			}
		}

		public string HardwareId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ProductLicense.HardwareId;
			}
		}

		public int EvaluationCurrent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ProductLicense.EvaluationCurrent;
			}
		}

		public int EvaluationDaysLeft
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ProductLicense.EvaluationDaysLeft;
			}
		}

		public int EvaluationDays
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ProductLicense.EvaluationDays;
			}
		}

		public bool EvaluationEnabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ProductLicense.EvaluationEnabled;
			}
		}

		public bool EvaluationExpired
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ProductLicense.EvaluationExpired;
			}
		}

		public ILicenseOwner Owner
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ProductLicense.Owner;
			}
		}

		public bool Licensed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ProductLicense.Licensed;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ValidateLicense(bool checkLicense = true)
		{
			// Validation runs first, and the edition is read only afterward from ProductLicense.
			// Until this method runs, edition, edition image and suffix stay at their initial
			// values.
			ProductLicense.ValidateLicense(this, checkLicense);
			SetEdition(ProductLicense.Edition);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetUserDefinedProductFolder()
		{
			// For an assembly at dir/App.dll this yields dir/AppProductFolderName. The suffix is
			// appended to the file name without its extension.
			string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(GetType().Assembly.Location);
			fileNameWithoutExtension += "ProductFolderName";
			return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(GetType().Assembly.Location), fileNameWithoutExtension);
		}
	}
}
