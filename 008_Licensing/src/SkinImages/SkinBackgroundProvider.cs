/*
 * Builds and caches product-branded images and maps a color scheme string to a product color. Two
 * static caches hold a tip image and a logo image; each is built on first request and reused until
 * the visual style service raises StyleChanged, which clears both. Colors come from the visual
 * style service when one exists, else from fixed RGB values.
 */
using System;
using System.Drawing;
using System.Text;
using Devart.Shell;
using Devart.Shell.Common;

namespace SkinImages
{
	internal class SkinBackgroundProvider
	{
		private static Image _premiumImage;
		private static Image _entrepriseImage;

		#region Tips images methods

		/// <summary>
		/// The first delegate subscribes once the visual style service exists and the second
		/// unsubscribes; the handler empties both caches so the next call rebuilds them.
		/// </summary>
		static SkinBackgroundProvider()
		{
			ServiceManager.DoWhenServiceCreated<IVisualStyleService>(delegate(IVisualStyleService service)
																		 {
																			 service.StyleChanged += Service_StyleChanged;
																		 },
				delegate(IVisualStyleService service)
					{
						service.StyleChanged -= Service_StyleChanged;
					}
				);
		}

		/// <summary>
		/// Once cached, the bitmap is returned whatever sample and source are passed; on first
		/// build the copy is set to 96 dpi and the XAML image, loaded at 64 by 74, is drawn at (5,
		/// 24).
		/// </summary>
		public static Image CreateTipImage(Image sample, string source)
		{
			if (_premiumImage != null)
			{
				return _premiumImage;
			}

			_premiumImage = new Bitmap(sample);
			((Bitmap)_premiumImage).SetResolution(96f, 96f);
			Graphics gr = Graphics.FromImage(_premiumImage);
			gr.DrawImage(XamlImage.Load(source, 64, 74, false), 5, 24);
			gr.Dispose();

			return _premiumImage;
		}

		public static Image LoadLogoImage(IProductInfo productInfo, string source)
		{
			if (_entrepriseImage != null)
			{
				return _entrepriseImage;
			}

			// If source holds the marker string, it is replaced by the upper-cased ColorScheme
			// value, and a second token by the scheme color formatted from A, R, G and B.
			if (source.IndexOf(StringTable.Lookup.aJmUkwYbrL(17198), StringComparison.InvariantCulture) >= 0)
			{
				var alias = productInfo.GetString(ProductInfoString.ColorScheme).ToUpper();
				var sb = new StringBuilder(source);
				sb.Replace(StringTable.Lookup.aJmUkwYbrL(17198), alias);
				var color = ParseSkinColor(alias);
				sb.Replace(StringTable.Lookup.aJmUkwYbrL(17212), String.Format(StringTable.Lookup.aJmUkwYbrL(17222), color.A, color.R, color.G, color.B));
				source = sb.ToString();
			}
			_entrepriseImage = XamlImage.Load(source, true);
			return _entrepriseImage;
		}

		public static Color GetProductColor(IProductInfo productInfo)
		{
			return ParseSkinColor(productInfo.GetString(ProductInfoString.ColorScheme));
		}

		/// <summary>
		/// Null or empty gives blue; three named schemes, compared ignoring case, give orange, blue
		/// and red; any other text falls through to green.
		/// </summary>
		public static Color ParseSkinColor(string scheme)
		{
			if (String.IsNullOrEmpty(scheme))
			{
				return GetColorByScheme(SkinColors.ProductBlue);
			} 
			if (scheme.Equals(StringTable.Lookup.aJmUkwYbrL(864), StringComparison.InvariantCultureIgnoreCase))
			{
				return GetColorByScheme(SkinColors.ProductOrange);
			}
			if (scheme.Equals(StringTable.Lookup.aJmUkwYbrL(834), StringComparison.InvariantCultureIgnoreCase))
			{
				return GetColorByScheme(SkinColors.ProductBlue);
			}
			if (scheme.Equals(StringTable.Lookup.aJmUkwYbrL(902), StringComparison.InvariantCultureIgnoreCase))
			{
				return GetColorByScheme(SkinColors.ProductRed);
			}
			return GetColorByScheme(SkinColors.ProductGreen);
		}

		private static Color GetColorByScheme(SkinColors color)
		{
			// Without the service, the four product colors map to fixed RGB values and any other
			// SkinColors value throws NotSupportedException.
			if (ServiceManager.VisualStyle != null)
			{
				return ServiceManager.VisualStyle.GetColor(color);
			}

			if (color == SkinColors.ProductBlue)
			{
				return Color.FromArgb(0, 149, 215);
			}
			if (color == SkinColors.ProductOrange)
			{
				return Color.FromArgb(224, 76, 6);
			}
			if (color == SkinColors.ProductRed)
			{
				return Color.FromArgb(189, 30, 45);
			}
			if (color == SkinColors.ProductGreen)
			{
				return Color.FromArgb(56, 138, 52);
			}
			throw new NotSupportedException("Not supported Product Color: " + color);

		}

		private static void Service_StyleChanged(object sender, EventArgs e)
		{
			_premiumImage = null;
			_entrepriseImage = null;
		}
		#endregion
	}
}
