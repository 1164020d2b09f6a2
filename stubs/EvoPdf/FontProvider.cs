// Stand-in for EvoPdf (third-party HTML-to-PDF renderer that no registry serves): fonts for the text
// renderer. PDFsharp 6 (Core build) finds no fonts by itself on Linux/Mono, so this installs an
// IFontResolver (GlobalFontSettings.FontResolver) that reads TrueType files from the system: DejaVu Sans and
// DejaVu Sans Mono (Debian package fonts-dejavu-core), else Liberation or the Windows Arial/Courier New files.
// Missing bold/italic faces are simulated from the regular face.
namespace EvoPdf
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using PdfSharp.Drawing;
	using PdfSharp.Fonts;
	using PdfSharp.Pdf;

	/// <summary>A font at a size with the metrics the layout needs (points).</summary>
	internal sealed class FontInfo
	{
		public int Id { get; set; }

		public XFont Font { get; set; }

		public double Ascent { get; set; }

		public double Descent { get; set; }

		public double LineHeight { get; set; }
	}

	internal static class FontProvider
	{
		internal const string SansFamily = "EvoPdf Sans";
		internal const string MonoFamily = "EvoPdf Mono";

		private static readonly object Sync = new object();
		private static readonly Dictionary<string, FontInfo> Fonts = new Dictionary<string, FontInfo>();
		private static readonly Dictionary<string, double> Widths = new Dictionary<string, double>();
		private static XGraphics measureContext;
		private static bool resolverChecked;

		public static FontInfo Get(bool mono, bool bold, bool italic, double sizePt, double lineHeightFactor)
		{
			sizePt = Math.Max(1.0, Math.Round(sizePt, 2));
			string key = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}|{3}|{4}", mono ? "m" : "s", bold ? "b" : "-", italic ? "i" : "-", sizePt, lineHeightFactor);
			lock (Sync)
			{
				FontInfo info;
				if (Fonts.TryGetValue(key, out info))
				{
					return info;
				}

				EnsureResolver();
				var style = (bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
				var font = new XFont(mono ? MonoFamily : SansFamily, sizePt, style, new XPdfFontOptions(PdfFontEncoding.Unicode));
				double ascent = sizePt * 0.8, descent = sizePt * 0.2;
				XFontMetrics metrics = font.Metrics;
				if (metrics != null && metrics.UnitsPerEm > 0)
				{
					ascent = sizePt * metrics.Ascent / metrics.UnitsPerEm;
					descent = sizePt * Math.Abs(metrics.Descent) / metrics.UnitsPerEm;
				}

				info = new FontInfo { Id = Fonts.Count + 1, Font = font, Ascent = ascent, Descent = descent, LineHeight = sizePt * lineHeightFactor };
				Fonts[key] = info;
				return info;
			}
		}

		public static double Measure(FontInfo font, string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return 0;
			}

			lock (Sync)
			{
				string key = font.Id.ToString(CultureInfo.InvariantCulture) + "\u0001" + text;
				double width;
				if (!Widths.TryGetValue(key, out width))
				{
					if (measureContext == null)
					{
						measureContext = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
					}

					width = measureContext.MeasureString(text, font.Font).Width;
					if (Widths.Count > 200000)
					{
						Widths.Clear();
					}

					Widths[key] = width;
				}

				return width;
			}
		}

		/// <summary>Installs the system font resolver unless the program has installed one already.</summary>
		public static void EnsureResolver()
		{
			lock (Sync)
			{
				if (resolverChecked)
				{
					return;
				}

				if (GlobalFontSettings.FontResolver == null)
				{
					GlobalFontSettings.FontResolver = new SystemFontResolver();
				}

				resolverChecked = true;
			}
		}

		/// <summary>Resolves the two families of the renderer (and any other name, as sans) to TrueType files on the system.</summary>
		private sealed class SystemFontResolver : IFontResolver
		{
			// Face name -> candidate file names, best first.
			private static readonly Dictionary<string, string[]> Candidates = new Dictionary<string, string[]>(StringComparer.Ordinal)
			{
				{ "sans", new[] { "DejaVuSans.ttf", "LiberationSans-Regular.ttf", "arial.ttf" } },
				{ "sans-b", new[] { "DejaVuSans-Bold.ttf", "LiberationSans-Bold.ttf", "arialbd.ttf" } },
				{ "sans-i", new[] { "DejaVuSans-Oblique.ttf", "LiberationSans-Italic.ttf", "ariali.ttf" } },
				{ "sans-bi", new[] { "DejaVuSans-BoldOblique.ttf", "LiberationSans-BoldItalic.ttf", "arialbi.ttf" } },
				{ "mono", new[] { "DejaVuSansMono.ttf", "LiberationMono-Regular.ttf", "cour.ttf" } },
				{ "mono-b", new[] { "DejaVuSansMono-Bold.ttf", "LiberationMono-Bold.ttf", "courbd.ttf" } },
				{ "mono-i", new[] { "DejaVuSansMono-Oblique.ttf", "LiberationMono-Italic.ttf", "couri.ttf" } },
				{ "mono-bi", new[] { "DejaVuSansMono-BoldOblique.ttf", "LiberationMono-BoldItalic.ttf", "courbi.ttf" } },
			};

			private readonly Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			private readonly Dictionary<string, byte[]> data = new Dictionary<string, byte[]>(StringComparer.Ordinal);

			public SystemFontResolver()
			{
				var folders = new List<string>
				{
					"/usr/share/fonts",
					"/usr/local/share/fonts",
					Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
					Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "fonts"),
				};
				string windowsFonts = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
				if (!string.IsNullOrEmpty(windowsFonts))
				{
					folders.Add(windowsFonts);
				}

				foreach (string folder in folders)
				{
					this.Index(folder);
				}
			}

			public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
			{
				string name = (familyName ?? string.Empty).ToLowerInvariant();
				string family = name == MonoFamily.ToLowerInvariant() || name.Contains("mono") || name.Contains("courier") ? "mono" : "sans";
				string suffix = isBold && isItalic ? "-bi" : isBold ? "-b" : isItalic ? "-i" : string.Empty;

				if (this.Has(family + suffix))
				{
					return new FontResolverInfo(family + suffix);
				}

				// Simulate what is missing from the closest face that exists.
				if (isBold && isItalic && this.Has(family + "-b"))
				{
					return new FontResolverInfo(family + "-b", false, true);
				}

				if (isBold && isItalic && this.Has(family + "-i"))
				{
					return new FontResolverInfo(family + "-i", true, false);
				}

				if (this.Has(family))
				{
					return new FontResolverInfo(family, isBold, isItalic);
				}

				if (family == "mono")
				{
					return this.ResolveTypeface(SansFamily, isBold, isItalic);
				}

				throw new PdfDocumentException("No TrueType font was found for the PDF (looked for DejaVu Sans, Liberation Sans and Arial under /usr/share/fonts); install the package fonts-dejavu-core.");
			}

			public byte[] GetFont(string faceName)
			{
				byte[] bytes;
				if (this.data.TryGetValue(faceName, out bytes))
				{
					return bytes;
				}

				string path = this.PathOf(faceName);
				if (path == null)
				{
					return null;
				}

				bytes = File.ReadAllBytes(path);
				this.data[faceName] = bytes;
				return bytes;
			}

			private bool Has(string faceName) => this.PathOf(faceName) != null;

			private string PathOf(string faceName)
			{
				string[] names;
				if (!Candidates.TryGetValue(faceName, out names))
				{
					return null;
				}

				foreach (string file in names)
				{
					string path;
					if (this.files.TryGetValue(file, out path))
					{
						return path;
					}
				}

				return null;
			}

			private void Index(string folder)
			{
				try
				{
					if (!Directory.Exists(folder))
					{
						return;
					}

					foreach (string file in Directory.GetFiles(folder, "*.ttf"))
					{
						string name = Path.GetFileName(file);
						if (!this.files.ContainsKey(name))
						{
							this.files[name] = file;
						}
					}

					foreach (string sub in Directory.GetDirectories(folder))
					{
						this.Index(sub);
					}
				}
				catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
				{
				}
			}
		}
	}
}
