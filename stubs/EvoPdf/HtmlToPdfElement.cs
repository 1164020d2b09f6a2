// Stand-in for EvoPdf (third-party HTML-to-PDF renderer that no registry serves): the HTML element and its
// options as PdfDocumentationGenerator (src/Documenter/Html/Devart.SytaTor.Documenter.cs)
// uses them. There is no browser engine: the HTML is rendered as text (tags stripped, entities decoded,
// line and paragraph breaks kept, simple tables laid out in columns, lines wrapped to the page width),
// scaled from the HTML viewer width to the drawable width as EvoPdf scales a rendered page, and flowed
// onto extra pages inserted after the page when it does not fit. Elements marked with
// data-mapping-enabled="true" (the links the documenter's page builders write) are reported in
// HtmlElementsMappingOptions.HtmlElementsMappingResult with the page and rectangle where their text
// was drawn.
namespace EvoPdf
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;

	/// <summary>Options for bookmarks made from the HTML headings.</summary>
	public class PdfBookmarkOptions
	{
		/// <summary>
		/// Whether headings become bookmarks automatically. The text renderer makes no automatic bookmarks;
		/// the documenter turns this off and builds its bookmark tree itself.
		/// </summary>
		public bool AutoBookmarksEnabled { get; set; }
	}

	/// <summary>The mapping of HTML elements to the places in the PDF where they were rendered.</summary>
	public class HtmlElementsMappingOptions
	{
		/// <summary>
		/// The mapped elements of the last conversion, in document order. An element is mapped when it carries
		/// the attribute data-mapping-enabled="true" and some of its text was drawn.
		/// </summary>
		public List<HtmlElementMapping> HtmlElementsMappingResult { get; } = new List<HtmlElementMapping>();
	}

	/// <summary>One mapped HTML element.</summary>
	public class HtmlElementMapping
	{
		internal HtmlElementMapping(string tagName, IDictionary<string, string> attributes)
		{
			this.HtmlElementTagName = tagName;
			foreach (KeyValuePair<string, string> pair in attributes)
			{
				this.HtmlElementAttributes[pair.Key] = pair.Value;
			}
		}

		public string HtmlElementTagName { get; }

		/// <summary>The element's attributes (names are case-insensitive, values are entity-decoded).</summary>
		public Dictionary<string, string> HtmlElementAttributes { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The rectangles where the element was drawn: one per line (and page) it covers.</summary>
		public List<HtmlElementPdfRectangle> PdfRectangles { get; } = new List<HtmlElementPdfRectangle>();
	}

	/// <summary>A rectangle on a PDF page, in points relative to the page's drawable area.</summary>
	public class HtmlElementPdfRectangle
	{
		internal HtmlElementPdfRectangle(PdfPage pdfPage, RectangleF rectangle)
		{
			this.PdfPage = pdfPage;
			this.Rectangle = rectangle;
		}

		public PdfPage PdfPage { get; }

		public RectangleF Rectangle { get; internal set; }
	}

	/// <summary>An HTML page (a string or a local file) rendered onto PDF pages.</summary>
	public class HtmlToPdfElement : PageElement
	{
		private const int DefaultViewerWidth = 1024;

		private readonly string url;
		private string html;
		private Uri baseUri;
		private double? baseFontSizePx;
		private readonly Dictionary<float, HtmlLayout.Result> templateLayouts = new Dictionary<float, HtmlLayout.Result>();

		/// <summary>Renders the HTML page at a URL. Only local files (a path or a file: URL) can be read.</summary>
		public HtmlToPdfElement(string urlToConvert)
		{
			this.url = urlToConvert ?? throw new ArgumentNullException(nameof(urlToConvert));
		}

		/// <summary>
		/// Renders an HTML string at (x, y) of the drawable area. A width of 0 takes the rest of the drawable
		/// width; the content always flows down and onto further pages, so the height is not used.
		/// </summary>
		public HtmlToPdfElement(float x, float y, float width, float height, string htmlStringToConvert, string htmlStringBaseUrl)
		{
			this.X = x;
			this.Y = y;
			this.Width = width;
			this.Height = height;
			this.html = htmlStringToConvert ?? string.Empty;
			this.baseUri = MakeBaseUri(htmlStringBaseUrl);
		}

		public float X { get; }

		public float Y { get; }

		public float Width { get; }

		public float Height { get; }

		/// <summary>In a template: shrink the content so that it fits the template height.</summary>
		public bool FitHeight { get; set; }

		/// <summary>The width in pixels at which the HTML is laid out; it is scaled to the drawable width.</summary>
		public int HtmlViewerWidth { get; set; } = DefaultViewerWidth;

		/// <summary>The viewer height in pixels. The text renderer has no viewport, so it does not change the output.</summary>
		public int HtmlViewerHeight { get; set; }

		/// <summary>Seconds to wait for scripts before rendering. Scripts are not run, so there is nothing to wait for.</summary>
		public int ConversionDelay { get; set; }

		/// <summary>Space in points below the content. Nothing follows the element on its last page, so it is not drawn.</summary>
		public float BottomSpacing { get; set; }

		/// <summary>
		/// Elements that are not split across pages. Tag-name selectors (such as "tr") are honoured: such an
		/// element moves to the next page whole when it does not fit and is not taller than a page.
		/// </summary>
		public string[] AvoidHtmlElementsBreakSelectors { get; set; }

		public PdfBookmarkOptions PdfBookmarkOptions { get; } = new PdfBookmarkOptions();

		public HtmlElementsMappingOptions HtmlElementsMappingOptions { get; } = new HtmlElementsMappingOptions();

		/// <summary>Reads the HTML of a URL element (once).</summary>
		internal void LoadHtml()
		{
			if (this.html != null)
			{
				return;
			}

			string path;
			Uri uri;
			if (Uri.TryCreate(this.url, UriKind.Absolute, out uri) && !uri.IsFile)
			{
				throw new PdfDocumentException("Only local files can be converted: " + this.url);
			}

			path = uri != null && uri.IsFile ? uri.LocalPath : Path.GetFullPath(this.url);
			string found = HtmlLayout.FindFile(path);
			if (found == null)
			{
				throw new PdfDocumentException("The HTML file was not found: " + this.url);
			}

			try
			{
				this.html = File.ReadAllText(found);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException("The HTML file could not be read: " + this.url, ex);
			}

			this.baseUri = new Uri(Path.GetDirectoryName(Path.GetFullPath(found)) + Path.DirectorySeparatorChar);
		}

		internal override void AddTo(PdfPage page)
		{
			this.LoadHtml();
			float areaWidth = this.Width > 0 ? this.Width : page.DrawableWidth - this.X;
			areaWidth = Math.Max(1f, areaWidth);

			HtmlLayout.Result result = this.Layout(areaWidth, areaWidth / this.ViewerWidth, true);
			this.Flow(page, result);
		}

		/// <summary>Lays the element out for a template of the given size (the footer), shrinking it if FitHeight is set.</summary>
		internal HtmlLayout.Result LayoutTemplate(float width, float height)
		{
			HtmlLayout.Result result;
			if (this.templateLayouts.TryGetValue(width, out result))
			{
				return result;
			}

			float areaWidth = Math.Max(1f, this.Width > 0 ? this.Width : width - this.X);
			double scale = areaWidth / this.ViewerWidth;
			result = this.Layout(areaWidth, scale, false);
			for (int attempt = 0; attempt < 5 && this.FitHeight && height > 0 && result.Height > height - this.Y; attempt++)
			{
				scale *= (height - this.Y) / result.Height * 0.98;
				result = this.Layout(areaWidth, scale, false);
			}

			this.templateLayouts[width] = result;
			return result;
		}

		private int ViewerWidth => this.HtmlViewerWidth > 0 ? this.HtmlViewerWidth : DefaultViewerWidth;

		private HtmlLayout.Result Layout(float width, double scale, bool collectMappings)
		{
			HtmlNode root = HtmlParser.Parse(this.html);
			if (this.baseFontSizePx == null)
			{
				this.baseFontSizePx = HtmlLayout.ReadBaseFontSize(root, this.baseUri);
			}

			var layout = new HtmlLayout(scale, this.baseFontSizePx.Value, this.AvoidHtmlElementsBreakSelectors, collectMappings);
			return layout.Run(root, width);
		}

		/// <summary>Places the laid-out lines on the page and on new pages after it.</summary>
		private void Flow(PdfPage page, HtmlLayout.Result result)
		{
			PdfPage current = page;
			double y = this.Y;
			bool fresh = this.Y <= 0;
			var lastLine = new Dictionary<HtmlElementMapping, KeyValuePair<PdfPage, double>>();
			List<HtmlLayout.Line> lines = result.Lines;

			for (int i = 0; i < lines.Count; i++)
			{
				HtmlLayout.Line line = lines[i];
				double bottom = current.ContentHeight;
				if (line.IsGap && fresh)
				{
					continue;
				}

				if (line.Group != 0 && (i == 0 || lines[i - 1].Group != line.Group))
				{
					double groupHeight = 0;
					for (int j = i; j < lines.Count && lines[j].Group == line.Group; j++)
					{
						groupHeight += lines[j].Height;
					}

					if (!fresh && y + groupHeight > bottom && groupHeight <= bottom)
					{
						current = current.Document.InsertPageAfter(current);
						y = 0;
						fresh = true;
					}
				}

				if (!fresh && y + line.Height > current.ContentHeight)
				{
					current = current.Document.InsertPageAfter(current);
					y = 0;
					fresh = true;
					if (line.IsGap)
					{
						continue;
					}
				}

				HtmlLayout.Place(line, this.X, y, current.Items);
				foreach (HtmlLayout.LineItem item in line.Items)
				{
					if (item.Anchor == null)
					{
						continue;
					}

					var rect = new RectangleF((float)(this.X + item.X), (float)y, (float)item.Width, (float)line.Height);
					KeyValuePair<PdfPage, double> last;
					List<HtmlElementPdfRectangle> rects = item.Anchor.PdfRectangles;
					if (lastLine.TryGetValue(item.Anchor, out last) && last.Key == current && last.Value == y && rects.Count > 0)
					{
						rects[rects.Count - 1].Rectangle = RectangleF.Union(rects[rects.Count - 1].Rectangle, rect);
					}
					else
					{
						rects.Add(new HtmlElementPdfRectangle(current, rect));
						lastLine[item.Anchor] = new KeyValuePair<PdfPage, double>(current, y);
					}
				}

				y += line.Height;
				fresh = false;
			}

			foreach (HtmlElementMapping mapping in result.Mappings)
			{
				if (mapping.PdfRectangles.Count > 0)
				{
					this.HtmlElementsMappingOptions.HtmlElementsMappingResult.Add(mapping);
				}
			}
		}

		private static Uri MakeBaseUri(string baseUrl)
		{
			if (string.IsNullOrEmpty(baseUrl))
			{
				return null;
			}

			Uri uri;
			if (!Uri.TryCreate(baseUrl, UriKind.Absolute, out uri))
			{
				return null;
			}

			// A base that names a folder is read as the folder itself, not as a file in its parent.
			if (uri.IsFile && Directory.Exists(uri.LocalPath) && !uri.AbsoluteUri.EndsWith("/", StringComparison.Ordinal))
			{
				uri = new Uri(uri.AbsoluteUri + "/");
			}

			return uri;
		}
	}
}
