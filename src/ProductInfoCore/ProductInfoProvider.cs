/*
 * Supplies product name, titles, links, version, icon and images to the shell through
 * IProductInfo. The constructor reads a ProductInfoAttribute from the executing assembly, builds
 * the edition, build, vendor and about-box titles from it, and sets default resource names and a
 * support email. Subclasses can then change URLs, texts, version and resource names through
 * protected setters. GetString routes each ProductInfoString value through one switch and turns
 * null into an empty string. The icon is loaded on first access and cached, and images are loaded
 * on each request.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.IO;
using System.Text;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace ProductInfoCore
{
	/// <summary>
	/// Supplies base functionality for implementation <see cref="IProductInfo"/> interface.
	/// </summary>
	internal class ProductInfoProvider : IProductInfo
	{
        /// <summary>
        /// Protected so subclasses can assign them directly; both start empty and are returned by
        /// GetString for Edition and ProductSubtitle, and Edition also drives EditionLower.
        /// </summary>
        protected string Edition;
        protected string ProductSubtitle;
        private string releaseNotesLayoutFileName;
        private string homePageUrl;
		private string contactEmail;
		private string contactEmailLink;
        private string onlineStoreUrl;
        private string supportUrl;
        private string purchaseUrl;
        private string tagline;
        private string summary;
        private string licenseUrl;
        private string updateUrl;
        private string documentationUrl;
        private string tutorialUrl;
        private string communityUrl;
        private string licenseMessage;
        private string blogUrl;
        private string configFolderName;
		/// <summary>
		/// Taken from the executing assembly's name in the constructor; SetProductVersion can
		/// replace it.
		/// </summary>
		private Version version;
		/// <summary>
		/// Filled by the Icon getter; if no resource matches, it stays null and the lookup is
		/// repeated on each access.
		/// </summary>
		private Icon icon;
        private string legalNotice;
        private string eula;
        private string privacyUrl;
        private string lockedFeaturesMessage;
        private string aboutBoxTitle;
        private string editionTitle;
        private string productName;
        private string buildTitle;
        private string vendorTitle;
        private string appImageResource;
        private string appIconResource;
        private string aboutImageResource;

		/// <summary>
		/// Initializes <see cref="ProductInfoProvider"/> instance.
		/// </summary>
		public ProductInfoProvider()
		{
            // Defaults are set here, and a subclass constructor, which runs after this one, can
            // replace them before any image or icon is loaded.
            SetAppImageResource("App.png");
            SetAppIconResource("App.ico");
            SetAboutImageResource("About.jpg");
			Assembly asmblly = System.Reflection.Assembly.GetExecutingAssembly();
			// pia is dereferenced without a null check, so the executing assembly must carry a
			// ProductInfoAttribute.
			ProductInfoAttribute pia = Attribute.GetCustomAttribute(asmblly, typeof(ProductInfoAttribute)) as ProductInfoAttribute;
			SetProductName(pia.ProductName);
			// Edition title is the product name followed by the edition and the prefix, each added
			// with a space only if non-empty; e.g. name "X", edition "Pro" and an empty prefix
			// give "X Pro".
			StringBuilder prodCaption = new StringBuilder(GetProductName());
			if (!string.IsNullOrEmpty(pia.ProductEdition))
				prodCaption.Append(" ").Append(pia.ProductEdition);
			if (!string.IsNullOrEmpty(pia.ProductPrefix))
				prodCaption.Append(" ").Append(pia.ProductPrefix);
			SetEditionTitle(prodCaption.ToString());
			// Setting Length to 0 empties the builder so it can be reused for the next title.
			prodCaption.Length = 0;
			// Build title uses the build type in place of the edition, e.g. "X Beta" for build
			// type "Beta" and an empty prefix.
			prodCaption.Append(GetProductName());
			if (!string.IsNullOrEmpty(pia.BuildType))
				prodCaption.Append(" ").Append(pia.BuildType);
			if (!string.IsNullOrEmpty(pia.ProductPrefix))
				prodCaption.Append(" ").Append(pia.ProductPrefix);
			SetBuildTitle(prodCaption.ToString());
            prodCaption.Length = 0;
            // Vendor title is the build title with the company name in front; the company name and
            // its space are always added, even when CompanyName is empty.
            prodCaption.Append(pia.CompanyName).Append(" ").Append(GetProductName());
			if (!string.IsNullOrEmpty(pia.BuildType))
				prodCaption.Append(" ").Append(pia.BuildType);
			if (!string.IsNullOrEmpty(pia.ProductPrefix))
				prodCaption.Append(" ").Append(pia.ProductPrefix);
			SetVendorTitle(prodCaption.ToString());
            prodCaption.Length = 0;
            // About-box title joins the company name and the config folder name, not the product
            // name.
            prodCaption.Append(pia.CompanyName).Append(" ").Append(pia.ConfigFolderName);
            this.aboutBoxTitle = prodCaption.ToString();
			this.configFolderName = pia.ConfigFolderName;
			this.version = asmblly.GetName().Version;
			this.releaseNotesLayoutFileName = String.Empty;
            this.Edition = String.Empty;
            this.ProductSubtitle = String.Empty;
            SetSupportEmail("support@vendor.example");
        }

        /// <summary>
        /// Takes the first manifest resource whose name ends with the icon resource name, ignoring
        /// case, so "Some.Namespace.App.ico" matches "App.ico"; returns null when no name matches
        /// or the stream cannot be opened.
        /// </summary>
        protected virtual Icon LoadIcon()
        {
            foreach (string name in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                if (name.EndsWith(GetAppIconResource(), StringComparison.InvariantCultureIgnoreCase))
                {
                    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
                    if (stream != null)
                    {
                        return new Icon(stream);
                    }
                }
            }

            return null;
        }

        #region Properties

        protected string GetEditionTitle()
        {
            return this.editionTitle;
        }

        private void SetEditionTitle(string value)
        {
            this.editionTitle = value;
        }

        protected string GetProductName()
        {
            return this.productName;
        }

        private void SetProductName(string value)
        {
            this.productName = value;
        }

        protected string GetBuildTitle()
        {
            return this.buildTitle;
        }

        private void SetBuildTitle(string value)
        {
            this.buildTitle = value;
        }

        protected string GetVendorTitle()
        {
            return this.vendorTitle;
        }

        private void SetVendorTitle(string value)
        {
            this.vendorTitle = value;
        }

        protected string GetAppImageResource()
        {
            return this.appImageResource;
        }

        protected void SetAppImageResource(string value)
        {
            this.appImageResource = value;
        }

        protected string GetAppIconResource()
        {
            return this.appIconResource;
        }

        protected void SetAppIconResource(string value)
        {
            this.appIconResource = value;
        }

        protected string GetAboutImageResource()
        {
            return this.aboutImageResource;
        }

        protected void SetAboutImageResource(string value)
        {
            this.aboutImageResource = value;
        }

        #endregion

        #region Setters

        protected void SetProductVersion(Version value)
        {
            this.version = value;
        }

        protected void SetHomePageUrl(string url)
        {
            if (url.StartsWith("http://"))
            {
                this.homePageUrl = url;
                return;
            }
            this.homePageUrl = "http://" + url;
        }

        /// <summary>
        /// Keeps the address and a mailto: link built from it, which GetString returns for
        /// ContactMail and ContactMailLink.
        /// </summary>
        protected void SetSupportEmail(string email)
        {
            this.contactEmail = email;
            this.contactEmailLink = "mailto:" + email;
        }

        protected void SetOnlineStoreUrl(string url)
        {
            if (url.StartsWith("http://"))
            {
                this.onlineStoreUrl = url;
                return;
            }
            this.onlineStoreUrl = "http://" + url;
        }

        protected void SetSupportUrl(string url)
        {
            if (url.StartsWith("http://"))
            {
                this.supportUrl = url;
                return;
            }
            this.supportUrl = "http://" + url;
        }

        protected void SetPurchaseUrl(string url)
        {
            this.purchaseUrl = url;
        }

        protected void SetTagline(string value)
        {
            this.tagline = value;
        }

        protected void SetSummary(string value)
        {
            this.summary = value;
        }

        protected void SetLicenseUrl(string url)
        {
            this.licenseUrl = url;
        }

        protected void SetUpdateUrl(string url)
        {
            this.updateUrl = url;
        }

        protected void SetDocumentationUrl(string url)
        {
            this.documentationUrl = url;
        }

        protected void SetTutorialUrl(string url)
        {
            this.tutorialUrl = url;
        }

        protected void SetCommunityUrl(string url)
        {
            this.communityUrl = url;
        }

        protected void SetBlogUrl(string url)
        {
            this.blogUrl = url;
        }

        protected void SetLegalNotice(string value)
        {
            this.legalNotice = value;
        }

        protected void SetEula(string value)
        {
            this.eula = value;
        }

        protected void SetPrivacyUrl(string url)
        {
            this.privacyUrl = url;
        }

        [Obsolete("Use SetLockedFeaturesRestrictionMessage")]
        protected void SetLockedFeaturesRestriction(string lockedFeaturesRestriction)
        {
            // Forwards to SetLockedFeaturesRestrictionMessage, so both setters write the same
            // field.
            this.SetLockedFeaturesRestrictionMessage(lockedFeaturesRestriction);
        }

        protected void SetLockedFeaturesRestrictionMessage(string lockedFeaturesMessage)
        {
            this.lockedFeaturesMessage = lockedFeaturesMessage;
        }

        protected void SetLicenseMessage(string value)
        {
            this.licenseMessage = value;
        }

        #endregion

        #region Common

        /// <summary>
        /// Maps each ProductInfoString to a stored field or a fixed or derived value; values with
        /// no case return an empty string, while unset fields return null, which GetString turns
        /// into an empty string.
        /// </summary>
        private string RetriveProductString(ProductInfoString pis)
        {
            switch (pis)
            {
                case ProductInfoString.CompanyName:
                    return "Devart";
                case ProductInfoString.CompanyWebSite:
                    return "www.vendor.example";
                case ProductInfoString.ProductCaption:
                    return GetEditionTitle();
                case ProductInfoString.Copyright:
                    // The year is read from the clock on every call and formatted with the shell's
                    // locale.
                    return String.Format(ServiceManager.Shell.LocaleInfo, StringsRes.DevartCopyrightFormat, DateTime.Now.Year.ToString());
                case ProductInfoString.ProductName:
                    return GetProductName();
                case ProductInfoString.ProductBuildCaption:
                    return GetBuildTitle();
                case ProductInfoString.ProductFullCaption:
                    return GetVendorTitle();
                case ProductInfoString.Edition:
                    return Edition;
                case ProductInfoString.ProductSubtitle:
                    return ProductSubtitle;
                case ProductInfoString.ProductWebSiteLink:
                    return homePageUrl;
                case ProductInfoString.ContactMail:
                    return contactEmail;
                case ProductInfoString.ContactMailLink:
                    return contactEmailLink;
                case ProductInfoString.OnlineStoreLink:
                    return onlineStoreUrl;
                case ProductInfoString.SupportLink:
                    return supportUrl;
                case ProductInfoString.PurchaseLink:
                    return purchaseUrl;
                case ProductInfoString.Tagline:
                    return tagline;
                case ProductInfoString.Summary:
                    return summary;
                case ProductInfoString.LicenseLink:
                    return licenseUrl;
                case ProductInfoString.DocumentationLink:
                    return documentationUrl;
                case ProductInfoString.TutorialLink:
                    return tutorialUrl;
                case ProductInfoString.CommunityLink:
                    return communityUrl;
                case ProductInfoString.UpdateLink:
                    return updateUrl;
                case ProductInfoString.BlogLink:
                    return blogUrl;
                case ProductInfoString.ProfileFolder:
                    return configFolderName;
                case ProductInfoString.LegalNotice:
                    return legalNotice;
                case ProductInfoString.AboutBoxTitle:
                    return aboutBoxTitle;
                case ProductInfoString.ProductWebSiteLinkWeb:
                    return (this.homePageUrl + "/revision_history.html").Replace(@"/ru", String.Empty);
                case ProductInfoString.EditionLower:
                    // The four edition names listed here are returned unchanged.
                    switch (this.Edition)
                    {
                        case "Express":
                            return "Express";
                        case "Professional":
                            return "Professional";
                        case "Standard":
                            return "Standard";
                        case "Enterprise":
                            return "Enterprise";
                        default:
                            return "Russian";
                    }
                case ProductInfoString.Eula:
                    return eula;
                case ProductInfoString.PrivacyLink:
                    return privacyUrl;
                case ProductInfoString.LockedFeaturesMessage:
                    return lockedFeaturesMessage;
                case ProductInfoString.ReleaseNotesLayoutResourceName:
                    return this.releaseNotesLayoutFileName;
                case ProductInfoString.LicenseMessage:
                    return licenseMessage;
                case ProductInfoString.EulaLink:
                    return "http://www.vendor.example/product/eula.html";
                case ProductInfoString.AppFullPath:
                    return this.AppFullPath;
            }
            return string.Empty;
        }

        /// <summary>
        /// Path to a ".com" file beside the assembly of the runtime type, with the same base name;
        /// e.g. "C:\App\Tool.dll" gives "C:\App\Tool.com", so a subclass in another assembly points
        /// to that assembly's folder.
        /// </summary>
        private string AppFullPath
        {
            get
            {
                string appName = Path.GetFileNameWithoutExtension(GetType().Assembly.Location);
                appName += ".com";
                return Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), appName);
            }
        }

        #endregion

        #region IProductInfo Members

        /// <summary>
        /// Fixed value, so BuildTypeSuffix gives an empty string for it.
        /// </summary>
        public BuildType BuildType { get { return BuildType.Commercial; } }

        public Icon Icon
        {
            get
            {
                // Loads on first access and then returns the cached instance; a null result leads
                // to another load on the next access.
                if (this.icon == null)
                {
                    this.icon = LoadIcon();
                }
                return this.icon;
            }
        }

        public Version Version
        {
            get { return this.version; }
        }

        private Image LoadBitmap(string bitmapName)
        {
            // A null or empty name gives null without touching any assembly; the bitmap comes from
            // the runtime type's assembly, unlike LoadIcon, which scans the executing assembly.
            return !string.IsNullOrEmpty(bitmapName) ? MiscUtils.GetBitmap(this.GetType().Assembly, bitmapName) : null;
        }
        
        public virtual Image GetImage(ProductImage image)
        {
            switch (image)
            {
                case ProductImage.AppIcon:
                    return LoadBitmap(GetAppImageResource());
                case ProductImage.About:
                    return LoadBitmap(GetAboutImageResource());
            }
            // Any other image kind gives null.
            return null;
        }
        
        public virtual string GetString(ProductInfoString str)
        {
            // The ?? keeps null out of results that come from RetriveProductString.
            return RetriveProductString(str) ?? string.Empty;
        }

		#endregion
        #region Static functions

	    /// <summary>
	    /// Only Alpha and Beta give text; e.g. Beta with space true gives " Beta", and any other
	    /// build type gives an empty string with no leading space.
	    /// </summary>
	    public static string BuildTypeSuffix(BuildType buildType, bool space)
        {
            var result = String.Empty;
            switch (buildType)
            {
                case BuildType.Alpha:
                    result = "Alpha";
                    break;
                case BuildType.Beta:
                    result = "Beta";
                    break;
            }

            if (space && result.Length > 0)
                result = " " + result;

            return result;
        }

        public static string PathSeparatorIfNotEmpty(bool withSpaces)
        {
            var result = String.Empty;
            if (withSpaces && result.Length > 0)
                result = result + @"/";

            return result;
        }
        #endregion
    }
}
