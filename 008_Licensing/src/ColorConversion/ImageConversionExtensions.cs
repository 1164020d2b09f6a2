/*
 * Converts GDI+ drawing objects to their WPF counterparts. A Bitmap becomes a BitmapSource by way
 * of a GDI bitmap handle and a pixel copy, and a drawing Color becomes a media Color one channel
 * at a time.
 */
#region Imports

using System;
using System.Drawing;
using System.IO;
using System.Resources;
using Microsoft.Win32;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Devart.Common;

#endregion

namespace ColorConversion
{
    internal static class ImageConversionExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static BitmapSource ToBitmapSource(this Bitmap bitmap)
        {
            // GetHbitmap creates a new GDI handle that this method owns, and the DeleteObject call
            // below releases it.
            IntPtr hBitmap = bitmap.GetHbitmap();

            BitmapSource bms = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            // Stride is the byte length of one pixel row, with bits rounded up to whole bytes; for
            // example, a width of 3 at 24 bits per pixel gives (72 + 7) / 8 = 9 bytes.
            int stride = (bms.PixelWidth * bms.Format.BitsPerPixel + 7) / 8;
            byte[] bits = new byte[stride * bms.PixelHeight];
            bms.CopyPixels(bits, stride, 0);

            // The result is built from the copied byte array, using the Bitmap's own size and DPI
            // with the interop source's format and palette.
            BitmapSource bmapSource = BitmapSource.Create(bitmap.Width, bitmap.Height,
                bitmap.HorizontalResolution, bitmap.VerticalResolution, bms.Format, bms.Palette, bits, stride);

            UnsafeNativeMethods.DeleteObject(hBitmap);

            return bmapSource;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Windows.Media.Color ToMediaColor(this System.Drawing.Color mdColor)
        {
            // Alpha, red, green and blue are each carried over unchanged as bytes.
            return System.Windows.Media.Color.FromArgb(mdColor.A, mdColor.R, mdColor.G, mdColor.B);
        }
    }
}
