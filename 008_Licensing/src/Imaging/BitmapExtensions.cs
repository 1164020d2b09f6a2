using System;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Interop;
using Devart.Common;

namespace Imaging
{
  internal static class BitmapExtensions
  {
    internal static BitmapSource ToBitmapSource(this System.Drawing.Bitmap bitmap)
    {
      // GetHbitmap allocates a GDI handle; it is released with DeleteObject once the pixels have
      // been copied.
      IntPtr hBitmap = bitmap.GetHbitmap();
      BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
      // Copies the pixels into a managed buffer so the result no longer depends on the GDI handle.
      // The stride is the row size in bytes, for example (32 × 32 + 7) / 8 = 128 for a
      // 32-pixel-wide 32bpp image.
      int stride = (bitmapSource.PixelWidth*bitmapSource.Format.BitsPerPixel + 7) / 8;
      byte[] data = new byte[stride * bitmapSource.PixelHeight];
      bitmapSource.CopyPixels(data, stride, 0);
      bitmapSource = BitmapSource.Create(bitmap.Width, bitmap.Height, bitmap.HorizontalResolution, bitmap.VerticalResolution, bitmapSource.Format, bitmapSource.Palette, data, stride);
      
      UnsafeNativeMethods.DeleteObject(hBitmap);
      return bitmapSource;
    }
    
    internal static System.Windows.Media.Color ToMediaColor(this System.Drawing.Color clr)
    {
      return System.Windows.Media.Color.FromArgb(clr.A, clr.R, clr.G, clr.B);
    }
  }
}
