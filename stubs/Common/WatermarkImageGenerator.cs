// Stand-in for the maker's watermark helper (Devart.SytaTor.Utils.WatermarkImageGenerator): draws the
// trial watermark that trial builds put behind documentation pages.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Devart.SytaTor.Utils
{
	public static class WatermarkImageGenerator
	{
		public static Bitmap Generate(Color color)
		{
			var bitmap = new Bitmap(300, 200, PixelFormat.Format32bppArgb);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			using (var font = new Font(FontFamily.GenericSansSerif, 36, FontStyle.Bold))
			using (var brush = new SolidBrush(Color.FromArgb(96, color)))
			{
				graphics.Clear(Color.Transparent);
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				graphics.TranslateTransform(150, 100);
				graphics.RotateTransform(-30);
				var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
				graphics.DrawString("TRIAL", font, brush, 0, 0, format);
			}
			return bitmap;
		}
	}
}
