/*
 * Builds branded images from XAML and keeps each one in a static cache. DrawLogoOverlay draws a
 * rendered XAML image onto a copy of a splash bitmap. BuildBrandImage puts edition and version
 * text into the XAML before rendering it. Both caches last until the visual style service raises
 * StyleChanged, which clears them so that the next calls rebuild the images with the new skin
 * colours. Edition colours come from the current visual style or, when there is none, from fixed
 * RGB fallbacks.
 */
namespace App.Branding
{
	using System;
	using System.Drawing;
	using System.Text;
	using  Devart.Shell;
	using  Devart.Shell.Common;


	internal class ProductBranding
	{
		private static Image s_restoredSplashLogo;
		private static Image s_logoWithReplacedTokens;

		/// <summary>
		/// Attaches the cache-clearing handler once the IVisualStyleService exists; the second
		/// delegate passed to DoWhenServiceCreated detaches that handler.
		/// </summary>
		static ProductBranding ()
		{
			ServiceManager.DoWhenServiceCreated <IVisualStyleService> (
				service => service.StyleChanged += m_VisualStyleService_StyleChanged,
				service => service.StyleChanged -= m_VisualStyleService_StyleChanged);
		}

		/// <summary>
		/// After the first call, every call returns the cached bitmap and ignores both arguments.
		/// The first call copies splashLogo and sets the copy to 96 DPI. It then renders the XAML
		/// at 64 by 74 and draws it at offset 5,24.
		/// </summary>
		public static Image DrawLogoOverlay (Image splashLogo, string imageXaml)
		{
			if (s_restoredSplashLogo != null)
			{
				return s_restoredSplashLogo;
			}

			s_restoredSplashLogo = new Bitmap (splashLogo);
			( (Bitmap) s_restoredSplashLogo ).SetResolution (96f, 96f);
			Graphics graphics = Graphics.FromImage (s_restoredSplashLogo);
			graphics.DrawImage (XamlImage.Load (imageXaml, 64, 74, false), 5, 24);
			graphics.Dispose ();
			return s_restoredSplashLogo;
		}

		public static Image BuildBrandImage (IProductInfo productInfo, string imageXaml)
		{
			if (s_logoWithReplacedTokens != null)
			{
				return s_logoWithReplacedTokens;
			}

			// currentVersion is true when the XAML contains {EDT}, and currentEdt is true when it
			// contains {VERSION}; the code below keeps that pairing.
			bool currentVersion = imageXaml.IndexOf ("{EDT}", StringComparison.InvariantCulture) >= 0;
			bool currentEdt = imageXaml.IndexOf ("{VERSION}", StringComparison.InvariantCulture) >= 0;
			if (currentVersion || currentEdt)
			{
				string currentEdtName = productInfo.GetString (ProductInfoString.Edition).ToUpper ();
				var builder = new StringBuilder (imageXaml);
				if (currentVersion)
				{
					builder.Replace ("{EDT}", currentEdtName);

					Color currEdtColor = GetColorForEdition (currentEdtName);
					// Every "Red" substring in the XAML becomes the edition colour as #aarrggbb,
					// but only when {EDT} is present. For example, A=255, R=0, G=149, B=215 gives
					// "#ff0095d7".
					builder.Replace ("Red",
						string.Format ("#{0:x2}{1:x2}{2:x2}{3:x2}", currEdtColor.A, currEdtColor.R, currEdtColor.G,
							currEdtColor.B));
				}

				if (currentEdt)
				{
					// For version 5.2.104, this produces the GlossaryRes.Version text followed by
					// ": 5.2.104".
					builder.Replace ("{VERSION}", string.Format ("{0}: {1}.{2}.{3}", GlossaryRes.Version,
						productInfo.Version.Major, productInfo.Version.Minor, productInfo.Version.Build));
				}

				imageXaml = builder.ToString ();
			}

			// The result is cached, so later calls ignore any change in productInfo or imageXaml
			// until the style changes.
			s_logoWithReplacedTokens = XamlImage.Load (imageXaml, true);
			return s_logoWithReplacedTokens;
		}

		public static Color GetEditionColor (IProductInfo productInfo)
		{
			return GetColorForEdition (productInfo.GetString (ProductInfoString.Edition));
		}

		/// <summary>
		/// Edition names match without regard to case, so the upper-cased name from BuildBrandImage
		/// still matches. Null, empty and "Std" all give BaseColorDP, and any other unknown name
		/// gives BaseColorZC.
		/// </summary>
		public static Color GetColorForEdition (string productEdition)
		{
			if (string.IsNullOrEmpty (productEdition))
			{
				return GetTypicalColor (SkinColors.BaseColorDP);
			}

			if (productEdition.Equals ("Pro", StringComparison.InvariantCultureIgnoreCase))
			{
				return GetTypicalColor (SkinColors.BaseColorML);
			}

			if (productEdition.Equals ("Std", StringComparison.InvariantCultureIgnoreCase))
			{
				return GetTypicalColor (SkinColors.BaseColorDP);
			}

			if (productEdition.Equals ("Ent", StringComparison.InvariantCultureIgnoreCase))
			{
				return GetTypicalColor (SkinColors.BaseColorNQ);
			}

			return GetTypicalColor (SkinColors.BaseColorZC);
		}

		private static void m_VisualStyleService_StyleChanged (object sender, EventArgs e)
		{
			s_restoredSplashLogo = null;
			s_logoWithReplacedTokens = null;
		}

		/// <summary>
		/// With no visual style, only the four listed colour types have fallbacks; any other value
		/// throws NotSupportedException.
		/// </summary>
		private static Color GetTypicalColor (SkinColors colorType)
		{
			if (ServiceManager.VisualStyle != null)
			{
				return ServiceManager.VisualStyle.GetColor (colorType);
			}

			if (colorType == SkinColors.BaseColorDP)
			{
				return Color.FromArgb (0, 149, 215);
			}

			if (colorType == SkinColors.BaseColorML)
			{
				return Color.FromArgb (224, 76, 6);
			}

			if (colorType == SkinColors.BaseColorNQ)
			{
				return Color.FromArgb (189, 30, 45);
			}

			if (colorType == SkinColors.BaseColorZC)
			{
				return Color.FromArgb (56, 138, 52);
			}

			throw new NotSupportedException ("Unknown color: " + colorType);
		}
	}
}
