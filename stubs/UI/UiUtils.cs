// Stand-in for the maker's UI helpers (Devart.SytaTor.UI.UiUtils): the animated "loading" image
// (drawn here as an 8-frame GIF, since no artwork ships with the program).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Devart.SytaTor.UI
{
	public static class UiUtils
	{
		private const int Size = 16;
		private const int Frames = 8;
		private static byte[] loadingCircleGif;

		/// <summary>
		/// A 16x16 animated spinner (a GIF with 8 frames, 100 ms each, looping). Each call returns
		/// a new Image, so callers may select frames on it without disturbing one another.
		/// </summary>
		public static Image LoadingCircle
		{
			get
			{
				if (loadingCircleGif == null)
				{
					loadingCircleGif = BuildLoadingCircleGif();
				}
				// GDI+ reads the frames from the stream while the image lives, so the stream stays
				// open with it.
				return Image.FromStream(new MemoryStream(loadingCircleGif, false));
			}
		}

		/// <summary>
		/// Eight dots on a circle; the lit dot moves one step per frame with a fading tail.
		/// Palette: 0 transparent, 1 light, 2 middle, 3 dark.
		/// </summary>
		private static byte[] BuildLoadingCircleGif()
		{
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream))
			{
				writer.Write(new[] { (byte)'G', (byte)'I', (byte)'F', (byte)'8', (byte)'9', (byte)'a' });
				writer.Write((ushort)Size);
				writer.Write((ushort)Size);
				writer.Write((byte)0x81); // global colour table of 4 entries (2 bits)
				writer.Write((byte)0);    // background colour index
				writer.Write((byte)0);    // pixel aspect ratio
				writer.Write(new byte[]
				{
					0xFF, 0xFF, 0xFF,
					0xC8, 0xC8, 0xC8,
					0x8C, 0x8C, 0x8C,
					0x30, 0x30, 0x30
				});
				// NETSCAPE2.0 extension: loop for ever.
				writer.Write(new byte[] { 0x21, 0xFF, 0x0B });
				writer.Write(System.Text.Encoding.ASCII.GetBytes("NETSCAPE2.0"));
				writer.Write(new byte[] { 0x03, 0x01, 0x00, 0x00, 0x00 });

				for (int frame = 0; frame < Frames; frame++)
				{
					// Graphic control: restore to background, 10/100 s delay, index 0 transparent.
					writer.Write(new byte[] { 0x21, 0xF9, 0x04, 0x09 });
					writer.Write((ushort)10);
					writer.Write(new byte[] { 0x00, 0x00 });
					// Image descriptor: the whole canvas, no local colour table.
					writer.Write((byte)0x2C);
					writer.Write((ushort)0);
					writer.Write((ushort)0);
					writer.Write((ushort)Size);
					writer.Write((ushort)Size);
					writer.Write((byte)0);
					writer.Write((byte)2); // LZW minimum code size
					byte[] data = Encode(DrawFrame(frame));
					for (int offset = 0; offset < data.Length; offset += 255)
					{
						int count = Math.Min(255, data.Length - offset);
						writer.Write((byte)count);
						writer.Write(data, offset, count);
					}
					writer.Write((byte)0);
				}
				writer.Write((byte)0x3B);
				writer.Flush();
				return stream.ToArray();
			}
		}

		private static byte[] DrawFrame(int frame)
		{
			var pixels = new byte[Size * Size];
			const double center = 7.5;
			const double radius = 5.5;
			const double dot = 1.7;
			for (int i = 0; i < Frames; i++)
			{
				double angle = Math.PI * 2 * i / Frames - Math.PI / 2;
				double cx = center + radius * Math.Cos(angle);
				double cy = center + radius * Math.Sin(angle);
				int age = (frame - i + Frames) % Frames;
				byte colour = age == 0 ? (byte)3 : age == 1 ? (byte)2 : (byte)1;
				for (int y = 0; y < Size; y++)
				{
					for (int x = 0; x < Size; x++)
					{
						double dx = x + 0.5 - cx;
						double dy = y + 0.5 - cy;
						if (dx * dx + dy * dy <= dot * dot)
						{
							pixels[y * Size + x] = colour;
						}
					}
				}
			}
			return pixels;
		}

		/// <summary>
		/// LZW with a clear code before every two pixels, so the code table never grows past
		/// 3-bit codes (clear 4, end 5).
		/// </summary>
		private static byte[] Encode(byte[] pixels)
		{
			const int clear = 4;
			const int end = 5;
			const int width = 3;
			var output = new List<byte>();
			int buffer = 0;
			int bits = 0;
			Action<int> emit = code =>
			{
				buffer |= code << bits;
				bits += width;
				while (bits >= 8)
				{
					output.Add((byte)(buffer & 0xFF));
					buffer >>= 8;
					bits -= 8;
				}
			};
			for (int i = 0; i < pixels.Length; i++)
			{
				if (i % 2 == 0)
				{
					emit(clear);
				}
				emit(pixels[i]);
			}
			emit(end);
			if (bits > 0)
			{
				output.Add((byte)(buffer & 0xFF));
			}
			return output.ToArray();
		}
	}
}
