// Stand-in for the maker's XAML image loader (Devart.Shell.Common.XamlImage), as 008's ProductBranding
// and SkinBackgroundProvider call it: it renders a XAML drawing (an element, a drawing or an image
// source) into a bitmap through WPF (XamlReader and RenderTargetBitmap). WPF does not run on Mono;
// this is the WPF class built as it is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Devart.Shell.Common
{
	public static class XamlImage
	{
		private static readonly Dictionary<string, System.Drawing.Image> cache = new Dictionary<string, System.Drawing.Image>();

		/// <summary>
		/// The XAML drawn at its own size; with cache set, the same text gives the same image.
		/// </summary>
		public static System.Drawing.Image Load(string xaml, bool cache)
		{
			return Load(xaml, 0, 0, cache);
		}

		/// <summary>
		/// The XAML drawn into a bitmap of the given size (0: the drawing's own size); with cache
		/// set, the same text and size give the same image.
		/// </summary>
		public static System.Drawing.Image Load(string xaml, int width, int height, bool cache)
		{
			if (string.IsNullOrEmpty(xaml))
			{
				throw new ArgumentNullException("xaml");
			}
			string key = width + "x" + height + ":" + xaml;
			System.Drawing.Image image;
			lock (XamlImage.cache)
			{
				if (cache && XamlImage.cache.TryGetValue(key, out image))
				{
					return image;
				}
			}
			image = Render(ToElement(XamlReader.Parse(xaml)), width, height);
			if (cache)
			{
				lock (XamlImage.cache)
				{
					XamlImage.cache[key] = image;
				}
			}
			return image;
		}

		private static FrameworkElement ToElement(object content)
		{
			var element = content as FrameworkElement;
			if (element != null)
			{
				return element;
			}
			var drawing = content as Drawing;
			var source = drawing != null ? new DrawingImage(drawing) : content as ImageSource;
			if (source == null)
			{
				throw new ArgumentException("The XAML is not an element, a drawing or an image.", "xaml");
			}
			return new System.Windows.Controls.Image { Source = source, Stretch = Stretch.Uniform };
		}

		private static System.Drawing.Image Render(FrameworkElement element, int width, int height)
		{
			element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			double naturalWidth = !double.IsNaN(element.Width) ? element.Width : element.DesiredSize.Width;
			double naturalHeight = !double.IsNaN(element.Height) ? element.Height : element.DesiredSize.Height;
			int pixelWidth = width > 0 ? width : Math.Max(1, (int)Math.Ceiling(naturalWidth));
			int pixelHeight = height > 0 ? height : Math.Max(1, (int)Math.Ceiling(naturalHeight));
			var viewbox = new Viewbox { Child = element, Stretch = Stretch.Uniform, Width = pixelWidth, Height = pixelHeight };
			viewbox.Measure(new Size(pixelWidth, pixelHeight));
			viewbox.Arrange(new Rect(0, 0, pixelWidth, pixelHeight));
			viewbox.UpdateLayout();
			var bitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Pbgra32);
			bitmap.Render(viewbox);
			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(bitmap));
			using (var stream = new MemoryStream())
			{
				encoder.Save(stream);
				stream.Position = 0;
				using (var decoded = new System.Drawing.Bitmap(stream))
				{
					return new System.Drawing.Bitmap(decoded);
				}
			}
		}
	}
}
