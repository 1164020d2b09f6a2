/*
 * Gathers product identity and license state in one object. The constructor reads a
 * ProductInfoAttribute from the executing assembly and builds several name variants from it, and
 * protected setters let subclasses fill in links and texts. GetString sends each ProductInfoString
 * value through ResolveString to one of those fields or to a derived string. License data is not
 * stored here: the evaluation and owner properties read the static ProductLicense, and
 * ValidateLicense copies its edition back through SetEdition, which sets the product name and may
 * set the help file format.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Drawing;
using System.IO;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.Trial;
using System.Configuration;

namespace Licensing
{
  /// <summary>
  /// Implements both IProductInfo and ILicenseInfo, so one instance answers name lookups and
  /// license queries.
  /// </summary>
  internal class ProductLicenseInfo : IProductInfo, ILicenseInfo
  {
    /// <summary>
    /// Changed only through SetEdition and null until an edition is set, which in this class
    /// happens only in ValidateLicense.
    /// </summary>
    private string edition;
    /// <summary>
    /// Empty after construction; OnEditionChanged replaces it only for the edition equal to entry
    /// 242 and never resets it afterwards.
    /// </summary>
    private string helpFileFormat;
    private string websiteUrl;
    private string configKey;
    /// <summary>
    /// Kept in step with configKey by SetConfigKey, which stores the value with the entry 214 text
    /// in front.
    /// </summary>
    private string configKeyFull;
    private string helpUrl;
    private string purchaseUrl;
    private string contactUrl;
    private string legalNotice;
    private string privacyNotice;
    private string supportEmail;
    private string salesEmail;
    private string forumUrl;
    private string documentationUrl;
    private string releaseNotesUrl;
    private string changelogUrl;
    private string logoCaption;
    private string faqUrl;
    private string configFolderName;
    /// <summary>
    /// Taken from the assembly name in the constructor; SetAssemblyVersion can replace it later.
    /// </summary>
    private Version version;
    /// <summary>
    /// Cache for the Icon property; it stays null until first read, and LoadIcon runs again on
    /// every read while it returns null.
    /// </summary>
    private Icon icon;
    private string downloadBase;
    private string productCategory;
    private string productSubtitle;
    private string buildNumber;
    /// <summary>
    /// Built once in the constructor from company name and config folder name, and has no setter.
    /// </summary>
    private string registryKeyName;
    private string downloadFileName;
    /// <summary>
    /// Derived from the edition through MapEditionName, so it is null until an edition has been
    /// set.
    /// </summary>
    private string productName;
    private string productTitle;
    private string productNameWithYear;
    private string productNameWithBuild;
    private string fullProductName;
    private string productIdentifier;
    private string aboutImagePath;
    private string iconResourceSuffix;
    private string logoImagePath;
    /// <summary>
    /// The executing assembly must carry a ProductInfoAttribute; otherwise attrs is null and the
    /// first member access throws.
    /// </summary>
    public ProductLicenseInfo()
    {
      this.SetAboutImagePath(StringTable.Lookup.Get(92));
      this.SetIconResourceSuffix(StringTable.Lookup.Get(110));
      this.SetLogoImagePath(StringTable.Lookup.Get(128));
      var assem = Assembly.GetExecutingAssembly();
      var attrs = (ProductInfoAttribute)Attribute.GetCustomAttribute(assem, typeof(ProductInfoAttribute));
      // The name with year is computed first because the title, the build name and the full name
      // all start from it; with no year the plain product name is used.
      this.SetProductNameWithYear(String.IsNullOrEmpty(attrs.ProductYear) ? attrs.ProductName : String.Format(attrs.ProductName + StringTable.Lookup.Get(150) + attrs.ProductYear));
      // Edition and prefix are each added, after the entry 150 text, only when they are not empty.
      StringBuilder sb = new StringBuilder(this.GetProductNameWithYear());
      if (!String.IsNullOrEmpty(attrs.ProductEdition))
        sb.Append(StringTable.Lookup.Get(150)).Append(attrs.ProductEdition);
      if (!String.IsNullOrEmpty(attrs.ProductPrefix))
        sb.Append(StringTable.Lookup.Get(150)).Append(attrs.ProductPrefix);
      this.SetProductTitle(sb.ToString());
      // Setting Length to zero reuses the builder; without it the build name would start with the
      // whole title.
      sb.Length = 0;
      sb.Append(this.GetProductNameWithYear());
      if (!String.IsNullOrEmpty(attrs.BuildType))
        sb.Append(StringTable.Lookup.Get(150)).Append(attrs.BuildType);
      if (!String.IsNullOrEmpty(attrs.ProductPrefix))
        sb.Append(StringTable.Lookup.Get(150)).Append(attrs.ProductPrefix);
      this.SetProductNameWithBuild(sb.ToString());
      sb.Length = 0;
      // The full name differs from the build name only by the company name and entry 150 text in
      // front.
      sb.Append(attrs.CompanyName).Append(StringTable.Lookup.Get(150)).Append(this.GetProductNameWithYear());
      if (!String.IsNullOrEmpty(attrs.BuildType))
        sb.Append(StringTable.Lookup.Get(150)).Append(attrs.BuildType);
      if (!String.IsNullOrEmpty(attrs.ProductPrefix))
        sb.Append(StringTable.Lookup.Get(150)).Append(attrs.ProductPrefix);
      this.SetFullProductName(sb.ToString());
      sb.Length = 0;
      sb.Append(attrs.CompanyName).Append(StringTable.Lookup.Get(150)).Append(attrs.ConfigFolderName);
      this.registryKeyName = sb.ToString();
      this.configFolderName = attrs.ConfigFolderName;
      this.version = assem.GetName().Version;
      this.helpFileFormat = string.Empty;
      // Called last and through the setter, so configKeyFull is filled in at the same time.
      this.SetConfigKey(StringTable.Lookup.Get(156));
    }
    
    protected String GetProductName()
    {
      return this.productName;
    }
    
    private void SetProductName(String value)
    {
      this.productName = value;
    }
    
    protected String GetEdition()
    {
      return this.edition;
    }
    
    protected void SetEdition(String value)
    {
      // The inequality check keeps OnEditionChanged from running again when ValidateLicense
      // reports the same edition.
      if (this.edition != value)
      {
        this.edition = value;
        this.OnEditionChanged(this.edition);
      }
    }
    
    /// <summary>
    /// Returns an icon from the first manifest resource whose name ends with the suffix, ignoring
    /// case. A match with a null stream moves on to the next name, and no match gives null.
    /// </summary>
    protected virtual System.Drawing.Icon LoadIcon()
    {
      foreach (var name in Assembly.GetExecutingAssembly().GetManifestResourceNames())
      {
        if (name.EndsWith(this.GetIconResourceSuffix(), StringComparison.InvariantCultureIgnoreCase))
        {
          System.IO.Stream resStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
          if (resStream != null)
            return new Icon(resStream);
        }
      }
      return null;
    }
    
    protected String GetProductTitle()
    {
      return this.productTitle;
    }
    
    private void SetProductTitle(String value)
    {
      this.productTitle = value;
    }
    
    protected String GetProductNameWithYear()
    {
      return this.productNameWithYear;
    }
    
    private void SetProductNameWithYear(String value)
    {
      this.productNameWithYear = value;
    }
    
    protected String GetProductNameWithBuild()
    {
      return this.productNameWithBuild;
    }
    
    private void SetProductNameWithBuild(String value)
    {
      this.productNameWithBuild = value;
    }
    
    protected String GetFullProductName()
    {
      return this.fullProductName;
    }
    
    private void SetFullProductName(String value)
    {
      this.fullProductName = value;
    }
    
    protected String GetProductIdentifier()
    {
      return this.productIdentifier;
    }
    
    protected void SetProductIdentifier(String value)
    {
      this.productIdentifier = value;
    }
    
    protected String GetAboutImagePath()
    {
      return this.aboutImagePath;
    }
    
    protected void SetAboutImagePath(String value)
    {
      this.aboutImagePath = value;
    }
    
    protected String GetIconResourceSuffix()
    {
      return this.iconResourceSuffix;
    }
    
    protected void SetIconResourceSuffix(String value)
    {
      this.iconResourceSuffix = value;
    }
    
    protected String GetLogoImagePath()
    {
      return this.logoImagePath;
    }
    
    protected void SetLogoImagePath(String value)
    {
      this.logoImagePath = value;
    }
    
    protected void SetAssemblyVersion(Version value)
    {
      this.version = value;
    }
    
    /// <summary>
    /// Adds the entry 196 prefix only when the value does not already start with it, so calling it
    /// twice does not double the prefix. The value must not be null. The help, purchase and contact
    /// setters follow the same rule.
    /// </summary>
    protected void SetWebsiteUrl(String value)
    {
      if (value.StartsWith(StringTable.Lookup.Get(196)))
        this.websiteUrl = value;
      else
        this.websiteUrl = StringTable.Lookup.Get(196) + value;
    }
    
    protected void SetConfigKey(String value)
    {
      this.configKey = value;
      this.configKeyFull = StringTable.Lookup.Get(214) + value;
    }
    
    protected void SetHelpUrl(String value)
    {
      if (value.StartsWith(StringTable.Lookup.Get(196)))
        this.helpUrl = value;
      else
        this.helpUrl = StringTable.Lookup.Get(196) + value;
    }
    
    protected void SetPurchaseUrl(String value)
    {
      if (value.StartsWith(StringTable.Lookup.Get(196)))
        this.purchaseUrl = value;
      else
        this.purchaseUrl = StringTable.Lookup.Get(196) + value;
    }
    
    protected void SetContactUrl(String value)
    {
      if (value.StartsWith(StringTable.Lookup.Get(196)))
        this.contactUrl = value;
      else
        this.contactUrl = StringTable.Lookup.Get(196) + value;
    }
    
    protected void SetLegalNotice(String value)
    {
      this.legalNotice = value;
    }
    
    protected void SetPrivacyNotice(String value)
    {
      this.privacyNotice = value;
    }
    
    protected void SetSupportEmail(String value)
    {
      this.supportEmail = value;
    }
    
    protected void SetSalesEmail(String value)
    {
      this.salesEmail = value;
    }
    
    protected void SetForumUrl(String value)
    {
      this.forumUrl = value;
    }
    
    protected void SetDocumentationUrl(String value)
    {
      this.documentationUrl = value;
    }
    
    protected void SetReleaseNotesUrl(String value)
    {
      this.releaseNotesUrl = value;
    }
    
    protected void SetChangelogUrl(String value)
    {
      this.changelogUrl = value;
    }
    
    protected void SetFaqUrl(String value)
    {
      this.faqUrl = value;
    }
    
    protected void SetDownloadBase(String value)
    {
      this.downloadBase = value;
    }
    
    protected void SetProductCategory(String value)
    {
      this.productCategory = value;
    }
    
    protected void SetProductSubtitle(String value)
    {
      this.productSubtitle = value;
    }
    
    protected void SetBuildNumber(String value)
    {
      this.buildNumber = value;
    }
    
    protected void SetLogoCaption(String value)
    {
      this.logoCaption = value;
    }
    
    protected void SetDownloadFileName(String value)
    {
      this.downloadFileName = value;
    }
    
    /// <summary>
    /// Builds the link from fixed string table pieces around downloadBase and downloadFileName. The
    /// architecture text is added only on an x86 edition, and the lower-cased edition text only
    /// when the edition equals entry 242; in all other cases both are empty. An unset base or file
    /// name adds nothing, because concatenating null gives an empty string.
    /// </summary>
    protected virtual String GetDownloadLinkPattern()
    {
      String osArchitecture = MiscUtils.IsX86Edition ? StringTable.Lookup.Get(232) : string.Empty;
      String lowerVersion = (this.edition == StringTable.Lookup.Get(242)) ? StringTable.Lookup.Get(242).ToLowerInvariant() : string.Empty;
      return (StringTable.Lookup.Get(250) + this.downloadBase + StringTable.Lookup.Get(280) +
        this.downloadFileName + StringTable.Lookup.Get(286) + lowerVersion + osArchitecture + StringTable.Lookup.Get(322));
    }
    
    /// <summary>
    /// Always Release, whatever build type the ProductInfoAttribute names.
    /// </summary>
    public BuildType BuildType
    {
      get
      {
        return BuildType.Release;
      }
    }
    
    public Icon Icon
    {
      get
      {
        if (this.icon == null)
          this.icon = this.LoadIcon();
        return this.icon;
      }
    }
    
    public Version Version
    {
      get
      {
        return this.version;
      }
    }
    
    /// <summary>
    /// A null or empty name gives null without reading any assembly resource.
    /// </summary>
    private Image LoadImage(String fileName)
    {
      if (String.IsNullOrEmpty(fileName))
        return null;
      return (MiscUtils.GetBitmap(this.GetType().Assembly, fileName));
    }
    
    /// <summary>
    /// Only Logo and LogoFull produce an image, from the about image path and the logo image path;
    /// every other value gives null.
    /// </summary>
    public virtual Image GetImage(ProductImage image)
    {
      switch (image)
      {
        case ProductImage.Logo:
          return this.LoadImage(this.GetAboutImagePath());
        case ProductImage.LogoFull:
          return this.LoadImage(this.GetLogoImagePath());
        default:
          return null;
      }
    }
    
    /// <summary>
    /// Turns a null from ResolveString, such as an unset field, into an empty string, so callers
    /// never receive null.
    /// </summary>
    public virtual string GetString(ProductInfoString productInfoString)
    {
      return this.ResolveString(productInfoString) ?? String.Empty;
    }
    
    /// <summary>
    /// Only Alpha and Beta have labels. With addPrefix the entry 150 text goes in front, but an
    /// empty label stays empty so no prefix appears on its own.
    /// </summary>
    public string GetBuildTypeLabel(BuildType buildType, bool addPrefix)
    {
      string str = String.Empty;
      
      switch (buildType)
      {
        case BuildType.Alpha:
          str = StringTable.Lookup.Get(348);
          break;
        case BuildType.Beta:
          str = StringTable.Lookup.Get(362);
          break;
      }
      if (addPrefix && str.Length > 0)
        str = StringTable.Lookup.Get(150) + str;
      return str;
    }
    
    /// <summary>
    /// Opens the configuration file of this type's assembly on every call and reads one appSettings
    /// key. It returns entry 406 only when the value equals entry 392, with entry 280 added after
    /// it if addPrefix is set. A missing key or any other value gives an empty string.
    /// </summary>
    public String GetEditionSetting(bool addPrefix)
    {
      Configuration config = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);
      string str1 = string.Empty;
      if (config.AppSettings.Settings[StringTable.Lookup.Get(374)] != null)
        str1 = config.AppSettings.Settings[StringTable.Lookup.Get(374)].Value;
      string str2 = string.Empty;
      
      if ((str1 == StringTable.Lookup.Get(392)))
        str2 = StringTable.Lookup.Get(406);
      if (addPrefix && str2.Length > 0)
        str2 = str2 + StringTable.Lookup.Get(280);
      return str2;
    }
    
    /// <summary>
    /// Maps each enum value to a field or a derived string. A field no setter has filled returns
    /// null here, and GetString turns that into an empty string; values not listed give an empty
    /// string.
    /// </summary>
    private string ResolveString(ProductInfoString productInfoString)
    {
      switch (productInfoString)
      {
        case ProductInfoString.WikiUrl:
          return StringTable.Lookup.Get(414);
        case ProductInfoString.WikiInWhatsNewUrl:
          // The edition setting comes with its suffix, so nothing is appended when the setting
          // does not match.
          return StringTable.Lookup.Get(430) + this.GetEditionSetting(true);
        case ProductInfoString.ProductYear:
          return this.GetProductTitle();
        case ProductInfoString.DevartCopyright:
          // Formats with the shell culture and the current year at the time of the call.
          return string.Format(ServiceManager.Shell.Culture, StringsRes.DevartCopyrightFormat, DateTime.Now.Year.ToString());
        case ProductInfoString.ProductName:
          return this.GetProductNameWithYear();
        case ProductInfoString.PureProductName:
          return this.GetProductNameWithBuild();
        case ProductInfoString.ProductNameFull:
          return this.GetFullProductName();
        case ProductInfoString.ProductNameVersion:
          return this.GetProductName();
        case ProductInfoString.ProductEdition:
          return this.edition;
        case ProductInfoString.ProductVersion:
          return this.websiteUrl;
        case ProductInfoString.VersionMajorMinor:
          return this.configKey;
        case ProductInfoString.CurrentVersion:
          return this.configKeyFull;
        case ProductInfoString.NewVersion:
          return this.helpUrl;
        case ProductInfoString.BetaVersion:
          return this.purchaseUrl;
        case ProductInfoString.TrialVersion:
          return this.contactUrl;
        case ProductInfoString.ChangeLogUrl:
          return this.legalNotice;
        case ProductInfoString.UpdateUrl:
          return this.privacyNotice;
        case ProductInfoString.ProductUrl:
          return this.supportEmail;
        case ProductInfoString.SalesUrl:
          return this.salesEmail;
        case ProductInfoString.DownloadUrlBeta:
          return this.documentationUrl;
        case ProductInfoString.DownloadUrlVersion:
          return this.releaseNotesUrl;
        case ProductInfoString.DownloadUrlTrial:
          return this.changelogUrl;
        case ProductInfoString.SupportUrl:
          return this.forumUrl;
        case ProductInfoString.ChangeLogUrlVersion:
          return this.faqUrl;
        case ProductInfoString.ProductUpdateName:
          return this.configFolderName;
        case ProductInfoString.ProductShortName:
          return this.downloadBase;
        case ProductInfoString.ProductRegistryKeyName:
          return this.registryKeyName;
        case ProductInfoString.SupportBetaUrl:
          // Appends a fixed path and then removes every occurrence of the entry 510 text from the
          // whole result, including any inside websiteUrl itself.
          return (this.websiteUrl + StringTable.Lookup.Get(462)).Replace(StringTable.Lookup.Get(510), string.Empty);
        case ProductInfoString.SupportTrialUrl:
          return (this.websiteUrl + StringTable.Lookup.Get(520)).Replace(StringTable.Lookup.Get(510), string.Empty);
        case ProductInfoString.ProductIniFilePrefix:
          return this.productCategory;
        case ProductInfoString.ProductContactInfo:
          return this.productSubtitle;
        case ProductInfoString.ProductSpecifcLinkMark:
          return this.buildNumber;
        case ProductInfoString.HelpFileFormatString:
          return this.helpFileFormat;
        case ProductInfoString.UpDateDownloadUrl:
          return this.logoCaption;
        case ProductInfoString.UpTrialVersion:
          return StringTable.Lookup.Get(552);
        case ProductInfoString.DownloadLinkPattern:
          return this.GetDownloadLinkPattern();
        case ProductInfoString.GeneralSettingsFileName:
          return this.GetSettingsFilePath();
        case ProductInfoString.GeneralSettingsFolderName:
          return this.GetProductIdentifier();
        case ProductInfoString.ManualUrl:
          // Appended directly to supportEmail; when that field is unset, the result is just the
          // entry 646 text.
          return this.supportEmail + StringTable.Lookup.Get(646);
        default:
          return String.Empty;
      }
    }
    
    /// <summary>
    /// MapEditionName throws for an unknown edition. The edition field has already changed by then,
    /// but the product name and help format stay as they were and the exception reaches the caller
    /// of ValidateLicense.
    /// </summary>
    private void OnEditionChanged(String value)
    {
      this.SetProductName(ProductLicenseInfo.MapEditionName(value));
      if (value == StringTable.Lookup.Get(242))
        this.helpFileFormat = StringTable.Lookup.Get(712);
    }
    
    /// <summary>
    /// Compares the value, ignoring case, with five fixed edition texts and returns the matching
    /// display name. Any other value, null included, throws InvalidOperationException with the
    /// edition added to the message.
    /// </summary>
    public static String MapEditionName(String edition)
    {
      if (String.Equals(edition, StringTable.Lookup.Get(806), StringComparison.InvariantCultureIgnoreCase))
        return StringTable.Lookup.Get(816);
      if (String.Equals(edition, StringTable.Lookup.Get(834), StringComparison.InvariantCultureIgnoreCase))
        return StringTable.Lookup.Get(844);
      if (String.Equals(edition, StringTable.Lookup.Get(864), StringComparison.InvariantCultureIgnoreCase))
        return StringTable.Lookup.Get(874);
      if (String.Equals(edition, StringTable.Lookup.Get(902), StringComparison.InvariantCultureIgnoreCase))
        return StringTable.Lookup.Get(912);
      if (String.Equals(edition, StringTable.Lookup.Get(242), StringComparison.InvariantCultureIgnoreCase))
        return StringTable.Lookup.Get(936);
      throw new System.InvalidOperationException(StringTable.Lookup.Get(972) + edition);
    }
    
    /// <summary>
    /// This and the following license properties read the static ProductLicense on each access, so
    /// they show its current state rather than a stored copy.
    /// </summary>
    public String HardwareId
    {
      get
      {
        return ProductLicense.HardwareId;
      }
    }
    
    public int EvaluationCurrent
    {
      get
      {
        return ProductLicense.EvaluationCurrent;
      }
    }
    
    public int EvaluationDaysLeft
    {
      get
      {
        return ProductLicense.EvaluationDaysLeft;
      }
    }
    
    public int EvaluationDays
    {
      get
      {
        return ProductLicense.EvaluationDays;
      }
    }
    
    public bool EvaluationEnabled
    {
      get
      {
        return ProductLicense.EvaluationEnabled;
      }
    }
    
    public bool EvaluationExpired
    {
      get
      {
        return ProductLicense.EvaluationExpired;
      }
    }
    
    public ILicenseOwner Owner
    {
      get
      {
        return ProductLicense.Owner;
      }
    }
    
    public bool Licensed
    {
      get
      {
        return ProductLicense.Licensed;
      }
    }
    
    /// <summary>
    /// Must run before edition-dependent strings are read, because this is the only call in this
    /// class that sets the edition from ProductLicense. The flag is passed through unchanged.
    /// </summary>
    public void ValidateLicense(bool checkTrialComponents=true)
    {
      ProductLicense.ValidateLicense(this, checkTrialComponents);
      this.SetEdition(ProductLicense.Edition);
    }
    
    /// <summary>
    /// Places the file beside this type's assembly. For example, Tool.dll in folder X gives folder
    /// X combined with Tool followed by the entry 1020 text.
    /// </summary>
    private String GetSettingsFilePath()
    {
      String fileName = Path.GetFileNameWithoutExtension(GetType().Assembly.Location);
      fileName += StringTable.Lookup.Get(1020);
      return Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), fileName);
    }
  }
}
