using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using ColorConversion;
using cfjtn0wByyD661p0vuC;
using d9GdpAcbjsuEQ7PuOpl;
using Devart.Shell;
using IsGRpNTaL5uF1e7wmU;

namespace SplashModels
{
    internal class SplashViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created on the first GetInstance call and kept for the rest of the process.
        /// </summary>
        private static SplashViewModel instance;
        private string message;
        private ResourceDictionary resources;
        private PropertyChangedEventHandler propertyChanged;
        private Visibility editionVisible;
        private string productName1;
        private string productName2;
        private int productName1FontSize;
        private int productName2FontSize;
        private string edition;
        private string version;
        private Visibility betaVisibility;
        private object productLogo;

        /// <summary>
        /// Each add or remove builds a new delegate and stores it only if the field still holds the
        /// delegate read at the start. If another thread changed it meanwhile, the loop retries
        /// with the newer value, so concurrent subscriptions are not lost and no lock is taken.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler original;
                do
                {
                    original = current;
                    PropertyChangedEventHandler combined =
                        (PropertyChangedEventHandler) Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, original);
                } while (current != original);
            }
            remove
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler original;
                do
                {
                    original = current;
                    PropertyChangedEventHandler combined =
                        (PropertyChangedEventHandler) Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, original);
                } while (current != original);
            }
        }

        /// <summary>
        /// Protected, so code outside the class hierarchy obtains the object through GetInstance;
        /// texts stay null until Initialize runs.
        /// </summary>
        protected SplashViewModel()
        {
            resources = new ResourceDictionary();

            ProductName1FontSize = 32;
            ProductName2FontSize = 21;
            EditionVisible = Visibility.Collapsed;
        }

        public static SplashViewModel GetInstance()
        {
            // Builds the instance on the first call; later calls return that same object.
            if (instance == null)
            {
                instance = new SplashViewModel();
            }

            return instance;
        }

        public string Copyright
        {
            get
            {
                // The current year is placed into the table's format text, and the result is
                // passed again as a format string with no arguments.
                return string.Format(string.Format(CommandStrings.GetString(13680), DateTime.Now.Year));
            }
        }

        public void Initialize(IProductInfo info)
        {
            // The attribute is read with an as cast, so it must be present on the executing
            // assembly or reading ProductPrefix fails with a null reference.
            ProductInfoAttribute productInfoAttribute = (Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(),
                    typeof(ProductInfoAttribute)) as
                ProductInfoAttribute);

            ProductName1 = info.GetString(ProductInfoString.Product);
            ProductName2 = productInfoAttribute.ProductPrefix;
            // The logo is parsed from XAML text; a root that is not a FrameworkElement yields
            // null.
            FrameworkElement logo =
                XamlReader.Load(XmlReader.Create(new
                    StringReader(LogoXaml.GetXaml()))) as FrameworkElement;
            ProductLogo = logo;
            // Edition is upper-cased with the invariant culture before the color lookup, so the
            // map is queried with the upper-case form.
            Edition = info.GetString(ProductInfoString.Edition).ToString().ToUpperInvariant();
            System.Drawing.Color editionColor = EditionColorMap.GetColor(Edition);
            // Only R, G and B are copied, so the edition brush is fully opaque whatever alpha the
            // mapped color has.
            SolidColorBrush editionBrush = new SolidColorBrush(Color.FromRgb(editionColor.R, editionColor.G, editionColor.B));
            // The glossary label is followed by major, minor and build; for version 5.2.117 the
            // arguments are the label, 5, 2 and 117, and the format string decides the layout.
            Version = string.Format(CommandStrings.GetString(13752), GlossaryRes.Version, info.Version.Major, info.Version.Minor, info.Version.Build);
            // Only the Beta build type shows the marker; every other type collapses it.
            BetaVisibility = info.BuildType == BuildType.Beta ? Visibility.Visible : Visibility.Collapsed;
            IVisualStyleService visualStyleService = ServiceManager.GetService<IVisualStyleService>();

            // Resources are added with Add under fixed keys, so each key must be absent from the
            // dictionary when Initialize runs.
            resources.Add(CommandStrings.GetString(12970),

                visualStyleService.GetColor(SkinColors.MainWindowBg).ToMediaColor());

            resources.Add(CommandStrings.GetString(12996),
                visualStyleService.GetColor(SkinColors.Text).ToMediaColor()
            );

            // Alpha 50 of 255 keeps the text color's RGB at roughly 20% opacity.
            resources.Add(CommandStrings.GetString(13788),
                System.Drawing.Color.FromArgb(50, visualStyleService.GetColor(SkinColors.Text)).ToMediaColor()
            );

            resources.Add(CommandStrings.GetString(13350),
                new
                    SolidColorBrush(visualStyleService.GetColor(SkinColors.MainWindowCornerText).ToMediaColor()));

            resources.Add(CommandStrings.GetString(13278),
                new SolidColorBrush(visualStyleService.GetColor(SkinColors.Text).ToMediaColor()));

            resources.Add(CommandStrings.GetString(12942),
                editionBrush);
        }

        /// <summary>
        /// The state argument is not used; text is converted with ToString, so a null text throws.
        /// </summary>
        internal void SetMessage(Enum state, object text)
        {
            Message = text.ToString();
        }

        public string Message
        {
            get { return message; }
            set
            {
                // Strings compare by value, so setting an equal message raises no notification.
                if (message != value)
                {
                    message = value;
                    // The handler is copied to a local so that an unsubscribe between the null
                    // check and the call cannot make the call hit null.
                    PropertyChangedEventHandler handler = propertyChanged;
                    if (handler != null)
                    {
                        handler(this, new PropertyChangedEventArgs(CommandStrings.GetString(13824)));
                    }
                }
            }
        }

        /// <summary>
        /// These setters raise no PropertyChanged, so bindings pick up only values set before the
        /// view reads them.
        /// </summary>
        public Visibility EditionVisible
        {
            get { return editionVisible; }
            set { editionVisible = value; }
        }

        public string ProductName1
        {
            get { return productName1; }
            set { productName1 = value; }
        }

        public string ProductName2
        {
            get { return productName2; }
            set { productName2 = value; }
        }

        public int ProductName1FontSize
        {
            get { return productName1FontSize; }
            set { productName1FontSize = value; }
        }

        public int ProductName2FontSize
        {
            get { return productName2FontSize; }
            set { productName2FontSize = value; }
        }

        public string Edition
        {
            get { return edition; }
            set { edition = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public Visibility BetaVisibility
        {
            get { return betaVisibility; }
            set { betaVisibility = value; }
        }

        public object ProductLogo
        {
            get { return productLogo; }
            // Private setter: within this class, only Initialize assigns the logo.
            private set { productLogo = value; }
        }

        /// <summary>
        /// Returns the same dictionary object each time, so entries added by Initialize are visible
        /// through it.
        /// </summary>
        public ResourceDictionary GetResources()
        {
            return resources;
        }
    }
}
