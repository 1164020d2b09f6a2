// Stand-in for EvoPdf (third-party HTML-to-PDF renderer that no registry serves): the text renderer behind
// HtmlToPdfElement. It walks the parsed page and lays out its text: block elements start new lines,
// paragraphs and headings get a gap after them, <br> breaks lines, white space collapses (kept in
// pre/xmp/textarea), lines wrap at spaces (long words are cut), lists are indented with a bullet or
// number, and tables are laid out in columns sized from their contents with a rule above each row.
// Bold, italic, monospace, heading sizes and text colours (font color, style color, links) are kept.
// Sizes are CSS pixels times the scale from the HTML viewer width to the drawable width.
namespace EvoPdf
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using PdfSharp.Drawing;

	internal sealed class HtmlLayout
	{
		/// <summary>The body font size when no style sheet sets one (the documenter's styles use 14px).</summary>
		private const double DefaultFontSizePx = 14;

		/// <summary>
		/// Every line is this multiple of its font size whatever CSS line-height the page sets,
		/// while EvoPdf, rendering with a browser engine, follows the style sheets.
		/// </summary>
		private const double LineHeightFactor = 1.42857;

		// Widths that differ by less than this (points) count as equal, so a column sized to its widest word keeps it whole.
		private const double Tolerance = 0.01;

		private static readonly XColor TextColor = XColor.FromArgb(0x33, 0x33, 0x33);
		private static readonly XColor LinkColor = XColor.FromArgb(0x33, 0x7a, 0xb7);
		private static readonly XColor MutedColor = XColor.FromArgb(0x77, 0x77, 0x77);
		private static readonly XColor RuleColor = XColor.FromArgb(0xcc, 0xcc, 0xcc);

		/// <summary>
		/// Images, SVG, canvas and embedded objects produce nothing here, while EvoPdf draws images
		/// and SVG into the PDF.
		/// </summary>
		private static readonly HashSet<string> SkippedElements = new HashSet<string>(StringComparer.Ordinal)
		{
			"head", "script", "style", "title", "noscript", "template", "meta", "link", "img", "svg", "canvas", "iframe", "object",
			"embed", "select", "audio", "video", "map", "area", "base", "colgroup", "col",
		};

		private static readonly HashSet<string> BlockElements = new HashSet<string>(StringComparer.Ordinal)
		{
			"address", "article", "aside", "blockquote", "body", "center", "dd", "details", "dialog", "div", "dl", "dt", "fieldset",
			"figcaption", "figure", "footer", "form", "h1", "h2", "h3", "h4", "h5", "h6", "header", "hgroup", "html", "legend", "li",
			"main", "nav", "ol", "p", "pre", "section", "summary", "ul", "xmp", "textarea", "caption", "tr", "thead", "tbody", "tfoot",
		};

		// Blocks followed by a gap of half a line.
		private static readonly HashSet<string> SpacedElements = new HashSet<string>(StringComparer.Ordinal)
		{
			"p", "h1", "h2", "h3", "h4", "h5", "h6", "ul", "ol", "dl", "pre", "xmp", "blockquote", "table", "textarea",
		};

		private static readonly Dictionary<string, double> HeadingSizes = new Dictionary<string, double>(StringComparer.Ordinal)
		{
			{ "h1", 36.0 / 14 }, { "h2", 30.0 / 14 }, { "h3", 24.0 / 14 }, { "h4", 18.0 / 14 }, { "h5", 1.0 }, { "h6", 12.0 / 14 },
		};

		private readonly double scale;
		private readonly double baseSizePx;
		private readonly HashSet<string> keepTogether = new HashSet<string>(StringComparer.Ordinal);
		private readonly bool collectMappings;
		private readonly List<HtmlElementMapping> mappings = new List<HtmlElementMapping>();
		private int measuring;
		private int lastGroup;

		public HtmlLayout(double scale, double baseSizePx, string[] avoidBreakSelectors, bool collectMappings)
		{
			this.scale = scale > 0 ? scale : 1;
			this.baseSizePx = baseSizePx > 0 ? baseSizePx : DefaultFontSizePx;
			this.collectMappings = collectMappings;
			foreach (string selector in avoidBreakSelectors ?? new string[0])
			{
				foreach (string part in (selector ?? string.Empty).Split(','))
				{
					string name = part.Trim().ToLowerInvariant();
					// Only bare tag names are kept, so a selector with a class, id or combinator
					// is dropped here, whereas EvoPdf accepts CSS selectors.
					if (name.Length > 0 && name.All(char.IsLetterOrDigit))
					{
						this.keepTogether.Add(name);
					}
				}
			}
		}

		internal enum ItemKind
		{
			Text,
			Rule,
		}

		public Result Run(HtmlNode root, double width)
		{
			var flow = new BlockFlow(this, width);
			var style = new TextStyle { SizePx = this.baseSizePx, Color = TextColor };
			this.Walk(root, style, null, flow);
			flow.FlushInline();
			while (flow.Lines.Count > 0 && flow.Lines[flow.Lines.Count - 1].IsGap)
			{
				flow.Lines.RemoveAt(flow.Lines.Count - 1);
			}

			return new Result(flow.Lines, this.mappings);
		}

		/// <summary>Copies a line's items onto a page at (x, y) of its drawable area.</summary>
		public static void Place(Line line, double x, double y, List<PlacedItem> target)
		{
			foreach (LineItem item in line.Items)
			{
				target.Add(new PlacedItem
				{
					Kind = item.Kind,
					X = x + item.X,
					Y = y + (item.Kind == ItemKind.Text ? item.Baseline : item.Top),
					Width = item.Width,
					Text = item.Text,
					Font = item.Font,
					Color = item.Color,
					Thickness = item.Thickness,
				});
			}
		}

		/// <summary>The body font size in CSS pixels set by the page's style sheets (html or body font-size), or 14.</summary>
		public static double ReadBaseFontSize(HtmlNode root, Uri baseUri)
		{
			// Only html and body rules with a px or pt font-size count, and the last one read wins
			// whatever its specificity. No other style-sheet rule is applied anywhere in this
			// layout, unlike EvoPdf, which applies the whole cascade.
			double size = DefaultFontSizePx;
			var rule = new Regex(@"([^{}]+)\{([^{}]*)\}", RegexOptions.Singleline);
			var fontSize = new Regex(@"font-size\s*:\s*([0-9]*\.?[0-9]+)\s*(px|pt)", RegexOptions.IgnoreCase);
			foreach (string css in StyleSheets(root, baseUri))
			{
				string text = Regex.Replace(css, @"/\*.*?\*/", string.Empty, RegexOptions.Singleline);
				foreach (Match match in rule.Matches(text))
				{
					bool forBody = match.Groups[1].Value.Split(',').Select(s => s.Trim().ToLowerInvariant()).Any(s => s == "html" || s == "body");
					Match sizeMatch = fontSize.Match(match.Groups[2].Value);
					if (forBody && sizeMatch.Success)
					{
						double value = double.Parse(sizeMatch.Groups[1].Value, CultureInfo.InvariantCulture);
						size = sizeMatch.Groups[2].Value.ToLowerInvariant() == "pt" ? value * 96 / 72 : value;
					}
				}
			}

			return size;
		}

		/// <summary>Finds a file, matching each path segment without regard to letter case if the exact path is absent.</summary>
		public static string FindFile(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}

			if (File.Exists(path))
			{
				return path;
			}

			try
			{
				string full = Path.GetFullPath(path);
				string current = Path.GetPathRoot(full);
				string[] parts = full.Substring(current.Length).Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < parts.Length; i++)
				{
					bool last = i == parts.Length - 1;
					string exact = Path.Combine(current, parts[i]);
					if (last ? File.Exists(exact) : Directory.Exists(exact))
					{
						current = exact;
						continue;
					}

					if (!Directory.Exists(current))
					{
						return null;
					}

					IEnumerable<string> entries = last ? Directory.GetFiles(current) : Directory.GetDirectories(current);
					string match = entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
					if (match == null)
					{
						return null;
					}

					current = match;
				}

				return current;
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
			{
				return null;
			}
		}

		private static IEnumerable<string> StyleSheets(HtmlNode node, Uri baseUri)
		{
			foreach (HtmlNode child in node.Children)
			{
				if (child.IsText)
				{
					continue;
				}

				if (child.Tag == "style")
				{
					yield return string.Concat(child.Children.Where(c => c.IsText).Select(c => c.Text));
				}
				else if (child.Tag == "link" && (child.GetAttribute("rel") ?? string.Empty).IndexOf("stylesheet", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					string css = ReadLinked(child.GetAttribute("href"), baseUri);
					if (css != null)
					{
						yield return css;
					}
				}
				else
				{
					foreach (string css in StyleSheets(child, baseUri))
					{
						yield return css;
					}
				}
			}
		}

		private static string ReadLinked(string href, Uri baseUri)
		{
			if (string.IsNullOrEmpty(href))
			{
				return null;
			}

			Uri uri;
			if (!Uri.TryCreate(href, UriKind.Absolute, out uri) && (baseUri == null || !Uri.TryCreate(baseUri, href, out uri)))
			{
				return null;
			}

			// Only local files are read here, while EvoPdf also loads linked style sheets over
			// HTTP.
			if (!uri.IsFile)
			{
				return null;
			}

			string path = FindFile(uri.LocalPath);
			try
			{
				return path == null ? null : File.ReadAllText(path);
			}
			catch (IOException)
			{
				return null;
			}
		}

		private void Walk(HtmlNode node, TextStyle style, HtmlElementMapping anchor, BlockFlow flow)
		{
			foreach (HtmlNode child in node.Children)
			{
				if (child.IsText)
				{
					flow.AddText(child.Text, style, anchor);
				}
				else
				{
					this.WalkElement(child, style, anchor, flow);
				}
			}
		}

		private void WalkElement(HtmlNode element, TextStyle parentStyle, HtmlElementMapping anchor, BlockFlow flow)
		{
			string tag = element.Tag;
			if (SkippedElements.Contains(tag) || IsHidden(element))
			{
				return;
			}

			TextStyle style = this.StyleOf(element, parentStyle);
			if (this.collectMappings && this.measuring == 0 && string.Equals(element.GetAttribute("data-mapping-enabled"), "true", StringComparison.OrdinalIgnoreCase))
			{
				anchor = new HtmlElementMapping(tag, element.Attributes);
				this.mappings.Add(anchor);
			}

			switch (tag)
			{
				case "br":
					flow.AddBreak(style);
					return;
				case "hr":
					flow.FlushInline();
					flow.AddRule(style);
					return;
				case "input":
					string type = (element.GetAttribute("type") ?? "text").ToLowerInvariant();
					if (type == "checkbox" || type == "radio")
					{
						flow.AddWord(element.Attributes.ContainsKey("checked") ? "[x]" : "[ ]", style, anchor);
					}
					else if (type != "hidden" && type != "file" && type != "image")
					{
						flow.AddText(element.GetAttribute("value") ?? string.Empty, style, anchor);
					}

					return;
				case "table":
					flow.FlushInline();
					double minWidth;
					List<Line> tableLines = this.LayoutTable(element, style, anchor, flow.AvailableWidth, out minWidth);
					flow.AddLines(tableLines, minWidth);
					flow.AddGap(style);
					return;
			}

			if (!BlockElements.Contains(tag))
			{
				this.Walk(element, style, anchor, flow);
				return;
			}

			flow.FlushInline();
			int firstLine = flow.Lines.Count;
			double indent = flow.Indent;
			int align = flow.Align;
			flow.Align = AlignOf(element, flow.Align);
			if (this.LayoutGrid(element, style, anchor, flow))
			{
				flow.Align = align;
				return;
			}

			if ((tag == "ul" || tag == "ol") && HasClass(element, "breadcrumb"))
			{
				// Bootstrap draws a breadcrumb list on one line with a slash between the items.
				bool first = true;
				foreach (HtmlNode item in element.Children.Where(c => c.Tag == "li" && !IsHidden(c)))
				{
					if (!first)
					{
						flow.AddText(" / ", style.With(s => s.Color = MutedColor), null);
					}

					this.WalkElementInline(item, style, anchor, flow);
					first = false;
				}

				flow.FlushInline();
				flow.Align = align;
				return;
			}

			if (tag == "ul" || tag == "ol" || tag == "blockquote" || tag == "dd")
			{
				flow.Indent += 2 * style.SizePx * this.scale;
			}

			if (tag == "li")
			{
				flow.AddWord(ListMarker(element), style, null);
				flow.AddText(" ", style.With(s => s.Preserve = true), null);
			}

			this.Walk(element, style, anchor, flow);
			flow.FlushInline();
			flow.Indent = indent;
			flow.Align = align;

			if (this.keepTogether.Contains(tag) && this.measuring == 0)
			{
				int group = ++this.lastGroup;
				for (int i = firstLine; i < flow.Lines.Count; i++)
				{
					flow.Lines[i].Group = group;
				}
			}

			if (SpacedElements.Contains(tag) && !(tag == "ul" || tag == "ol") || ((tag == "ul" || tag == "ol") && !InsideList(element)))
			{
				flow.AddGap(style);
			}
		}

		/// <summary>Walks an element's content as inline text (for breadcrumb items).</summary>
		private void WalkElementInline(HtmlNode element, TextStyle parentStyle, HtmlElementMapping anchor, BlockFlow flow)
		{
			TextStyle style = this.StyleOf(element, parentStyle);
			this.Walk(element, style, anchor, flow);
		}

		/// <summary>
		/// Lays out a Bootstrap grid row (two or more child elements with col-xs-N classes, N adding up to at most
		/// 12) side by side, each N/12 of the width, as the documenter's page header and footer are styled.
		/// </summary>
		private bool LayoutGrid(HtmlNode element, TextStyle style, HtmlElementMapping anchor, BlockFlow flow)
		{
			if (this.measuring > 0 || element.Children.Any(c => c.IsText && !string.IsNullOrWhiteSpace(c.Text)))
			{
				return false;
			}

			List<HtmlNode> columns = element.Children.Where(c => !c.IsText && !IsHidden(c) && !SkippedElements.Contains(c.Tag)).ToList();
			List<int> spans = columns.Select(GridSpan).ToList();
			if (columns.Count < 2 || spans.Any(s => s == 0) || spans.Sum() > 12)
			{
				return false;
			}

			// Only col-xs-N classes are read. Other grid classes and CSS layout such as floats or
			// flex stay stacked blocks here, while EvoPdf lays them out as the styles say.
			double unit = flow.AvailableWidth / 12;
			double pad = 5 * this.scale;
			double x = 0;
			double minWidth = 0;
			var cells = new List<KeyValuePair<double, List<Line>>>();
			for (int i = 0; i < columns.Count; i++)
			{
				double width = spans[i] * unit;
				BlockFlow cell = this.LayoutCell(columns[i], this.StyleOf(columns[i], style), anchor, Math.Max(1, width - 2 * pad), AlignOf(columns[i], flow.Align));
				cells.Add(new KeyValuePair<double, List<Line>>(x + pad, cell.Lines.Where(l => !l.IsGap).ToList()));
				minWidth += cell.MaxUnitWidth + 2 * pad;
				x += width;
			}

			flow.AddLines(CombineColumns(cells, 0), minWidth);
			return true;
		}

		private static int GridSpan(HtmlNode element)
		{
			Match match = Regex.Match(element.GetAttribute("class") ?? string.Empty, @"(?:^|\s)col-xs-(\d{1,2})(?:\s|$)");
			int span;
			return match.Success && int.TryParse(match.Groups[1].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out span) && span <= 12 ? span : 0;
		}

		private static bool HasClass(HtmlNode element, string name)
		{
			string classes = element.GetAttribute("class");
			return classes != null && classes.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Contains(name);
		}

		/// <summary>0 left, 1 centre, 2 right: from align/style text-align, the align-*/text-* classes or center.</summary>
		private static int AlignOf(HtmlNode element, int inherited)
		{
			if (element.Tag == "center" || HasClass(element, "align-center") || HasClass(element, "text-center"))
			{
				return 1;
			}

			if (HasClass(element, "align-right") || HasClass(element, "text-right"))
			{
				return 2;
			}

			if (HasClass(element, "align-left") || HasClass(element, "text-left"))
			{
				return 0;
			}

			string value = element.GetAttribute("align");
			Match match = Regex.Match(element.GetAttribute("style") ?? string.Empty, @"text-align\s*:\s*(\w+)", RegexOptions.IgnoreCase);
			if (match.Success)
			{
				value = match.Groups[1].Value;
			}

			switch ((value ?? string.Empty).ToLowerInvariant())
			{
				case "center":
					return 1;
				case "right":
					return 2;
				case "left":
					return 0;
				default:
					return inherited;
			}
		}

		/// <summary>Puts cells side by side: band k holds line k of every cell, as tall as the tallest of them.</summary>
		private static List<Line> CombineColumns(List<KeyValuePair<double, List<Line>>> cells, int group)
		{
			var bands = new List<Line>();
			int count = cells.Count == 0 ? 0 : cells.Max(c => c.Value.Count);
			for (int b = 0; b < count; b++)
			{
				var band = new Line { Group = group };
				foreach (KeyValuePair<double, List<Line>> cell in cells)
				{
					if (b >= cell.Value.Count)
					{
						continue;
					}

					Line line = cell.Value[b];
					band.Height = Math.Max(band.Height, line.Height);
					foreach (LineItem item in line.Items)
					{
						LineItem copy = item.Clone();
						copy.X += cell.Key;
						band.Items.Add(copy);
					}
				}

				bands.Add(band);
			}

			return bands;
		}

		private static bool InsideList(HtmlNode element)
		{
			for (HtmlNode p = element.Parent; p != null; p = p.Parent)
			{
				if (p.Tag == "li")
				{
					return true;
				}
			}

			return false;
		}

		private static string ListMarker(HtmlNode li)
		{
			HtmlNode list = li.Parent;
			if (list == null || list.Tag != "ol")
			{
				return "\u2022";
			}

			int number = 0;
			foreach (HtmlNode sibling in list.Children)
			{
				if (sibling.Tag == "li")
				{
					number++;
				}

				if (sibling == li)
				{
					break;
				}
			}

			return number.ToString(CultureInfo.InvariantCulture) + ".";
		}

		/// <summary>
		/// Hiding is seen only from the hidden attribute or an inline display:none. An element
		/// hidden by a style-sheet class still shows here, where EvoPdf hides it.
		/// </summary>
		private static bool IsHidden(HtmlNode element)
		{
			if (element.Attributes.ContainsKey("hidden"))
			{
				return true;
			}

			string css = element.GetAttribute("style");
			return css != null && Regex.IsMatch(css, @"display\s*:\s*none", RegexOptions.IgnoreCase);
		}

		private TextStyle StyleOf(HtmlNode element, TextStyle parent)
		{
			TextStyle style = parent.With(null);
			string tag = element.Tag;
			double heading;
			if (HeadingSizes.TryGetValue(tag, out heading))
			{
				style.SizePx = this.baseSizePx * heading;
				style.Bold = true;
			}

			switch (tag)
			{
				case "b":
				case "strong":
				case "th":
				case "dt":
				case "caption":
				case "legend":
					style.Bold = true;
					break;
				case "i":
				case "em":
				case "cite":
				case "dfn":
				case "var":
				case "address":
					style.Italic = true;
					break;
				case "small":
				case "sub":
				case "sup":
					style.SizePx *= 0.85;
					break;
				case "code":
				case "kbd":
				case "samp":
				case "tt":
					style.Mono = true;
					break;
				case "pre":
				case "xmp":
				case "textarea":
					style.Mono = true;
					style.Preserve = true;
					break;
				case "a":
					if (element.Attributes.ContainsKey("href"))
					{
						style.Color = LinkColor;
					}

					break;
				case "font":
					XColor fontColor;
					if (TryParseColor(element.GetAttribute("color"), out fontColor))
					{
						style.Color = fontColor;
					}

					break;
			}

			if (HasClass(element, "text-muted"))
			{
				style.Color = MutedColor;
			}

			string css = element.GetAttribute("style");
			if (!string.IsNullOrEmpty(css))
			{
				// Only the inline style attribute is read. Font-size counts only in px, so em,
				// rem, % and pt keep the inherited size here, while EvoPdf resolves them.
				foreach (string declaration in css.Split(';'))
				{
					int colon = declaration.IndexOf(':');
					if (colon < 0)
					{
						continue;
					}

					string name = declaration.Substring(0, colon).Trim().ToLowerInvariant();
					string value = declaration.Substring(colon + 1).Trim().ToLowerInvariant();
					XColor color;
					double number;
					if (name == "color" && TryParseColor(value, out color))
					{
						style.Color = color;
					}
					else if (name == "font-weight")
					{
						style.Bold = value == "bold" || value == "bolder" || (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && number >= 600);
					}
					else if (name == "font-style")
					{
						style.Italic = value == "italic" || value == "oblique";
					}
					else if (name == "font-size" && value.EndsWith("px", StringComparison.Ordinal)
						&& double.TryParse(value.Substring(0, value.Length - 2), NumberStyles.Float, CultureInfo.InvariantCulture, out number) && number > 0)
					{
						style.SizePx = number;
					}
					else if (name == "white-space")
					{
						style.Preserve = value.StartsWith("pre", StringComparison.Ordinal);
					}
				}
			}

			return style;
		}

		private static bool TryParseColor(string value, out XColor color)
		{
			color = XColor.Empty;
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}

			value = value.Trim().ToLowerInvariant();
			try
			{
				if (value.StartsWith("#", StringComparison.Ordinal))
				{
					string hex = value.Substring(1);
					if (hex.Length == 3)
					{
						hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
					}

					if (hex.Length != 6)
					{
						return false;
					}

					int rgb = int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
					color = XColor.FromArgb((rgb >> 16) & 0xff, (rgb >> 8) & 0xff, rgb & 0xff);
					return true;
				}

				Match m = Regex.Match(value, @"^rgba?\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)");
				if (m.Success)
				{
					color = XColor.FromArgb(
						Math.Min(255, int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)),
						Math.Min(255, int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)),
						Math.Min(255, int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture)));
					return true;
				}

				System.Drawing.Color named = System.Drawing.Color.FromName(value);
				if (named.IsKnownColor && !named.IsSystemColor)
				{
					color = XColor.FromArgb(named.R, named.G, named.B);
					return true;
				}
			}
			catch (FormatException)
			{
			}
			catch (OverflowException)
			{
			}

			return false;
		}

		/// <summary>Lays out a table in columns. Returns its lines; <paramref name="minWidth"/> is the narrowest it can be without cutting words.</summary>
		private List<Line> LayoutTable(HtmlNode table, TextStyle style, HtmlElementMapping anchor, double width, out double minWidth)
		{
			var rows = new List<HtmlNode>();
			var captions = new List<HtmlNode>();
			foreach (HtmlNode child in table.Children.Where(c => !c.IsText && !IsHidden(c)))
			{
				if (child.Tag == "tr")
				{
					rows.Add(child);
				}
				else if (child.Tag == "thead" || child.Tag == "tbody" || child.Tag == "tfoot")
				{
					rows.AddRange(child.Children.Where(c => c.Tag == "tr" && !IsHidden(c)));
				}
				else if (child.Tag == "caption")
				{
					captions.Add(child);
				}
			}

			var cells = rows.Select(r => r.Children.Where(c => (c.Tag == "td" || c.Tag == "th") && !IsHidden(c)).ToList()).ToList();
			int columns = cells.Count == 0 ? 0 : cells.Max(r => r.Sum(c => Span(c)));
			var lines = new List<Line>();
			minWidth = 0;
			if (columns == 0)
			{
				return lines;
			}

			double pad = 5 * this.scale;
			double vpad = 3 * this.scale;
			var natural = new double[columns];
			var minimum = new double[columns];

			this.measuring++;
			try
			{
				for (int r = 0; r < rows.Count; r++)
				{
					int column = 0;
					foreach (HtmlNode cell in cells[r])
					{
						int span = Span(cell);
						if (span == 1 || columns == 1)
						{
							BlockFlow measured = this.LayoutCell(cell, this.StyleOf(cell, style), anchor, 1e7, 0);
							natural[column] = Math.Max(natural[column], measured.MaxLineWidth + 2 * pad);
							minimum[column] = Math.Max(minimum[column], measured.MaxUnitWidth + 2 * pad);
						}

						column += span;
					}
				}
			}
			finally
			{
				this.measuring--;
			}

			minWidth = minimum.Sum();
			double[] widths = ColumnWidths(natural, minimum, width);
			var left = new double[columns + 1];
			for (int c = 0; c < columns; c++)
			{
				left[c + 1] = left[c] + widths[c];
			}

			double tableWidth = left[columns];
			foreach (HtmlNode caption in captions)
			{
				lines.AddRange(this.LayoutCell(caption, this.StyleOf(caption, style), anchor, tableWidth, 1).Lines);
			}

			for (int r = 0; r < rows.Count; r++)
			{
				int group = this.keepTogether.Contains("tr") && this.measuring == 0 ? ++this.lastGroup : 0;
				TextStyle rowStyle = this.StyleOf(rows[r], style);
				var top = new Line { Height = vpad, Group = group };
				// A thin rule goes above every row whatever borders the styles set, where EvoPdf
				// draws only the borders the CSS defines.
				top.Items.Add(new LineItem { Kind = ItemKind.Rule, X = 0, Width = tableWidth, Top = 0, Thickness = 0.5, Color = RuleColor });
				lines.Add(top);

				var cellLines = new List<KeyValuePair<double, List<Line>>>();
				int column = 0;
				foreach (HtmlNode cell in cells[r])
				{
					int span = Math.Min(Span(cell), columns - column);
					if (span <= 0)
					{
						break;
					}

					double cellWidth = left[column + span] - left[column];
					BlockFlow flow = this.LayoutCell(cell, this.StyleOf(cell, rowStyle), anchor, Math.Max(1, cellWidth - 2 * pad), AlignOf(cell, AlignOf(rows[r], 0)));
					cellLines.Add(new KeyValuePair<double, List<Line>>(left[column] + pad, flow.Lines.Where(l => !l.IsGap).ToList()));
					column += span;
				}

				lines.AddRange(CombineColumns(cellLines, group));

				lines.Add(new Line { Height = vpad, Group = group });
			}

			var bottom = new Line { Height = 0.5 };
			bottom.Items.Add(new LineItem { Kind = ItemKind.Rule, X = 0, Width = tableWidth, Top = 0, Thickness = 0.5, Color = RuleColor });
			lines.Add(bottom);
			return lines;
		}

		private static int Span(HtmlNode cell)
		{
			int span;
			return int.TryParse(cell.GetAttribute("colspan"), NumberStyles.Integer, CultureInfo.InvariantCulture, out span) && span > 1 ? Math.Min(span, 1000) : 1;
		}

		/// <summary>Column widths: natural widths when they fit (spare room shared out), otherwise shrunk towards the minimum widths.</summary>
		private static double[] ColumnWidths(double[] natural, double[] minimum, double width)
		{
			int n = natural.Length;
			var widths = new double[n];
			double sumNatural = natural.Sum();
			double sumMinimum = minimum.Sum();
			for (int c = 0; c < n; c++)
			{
				if (sumNatural <= 0)
				{
					widths[c] = width / n;
				}
				else if (sumNatural <= width)
				{
					widths[c] = natural[c] + (width - sumNatural) * natural[c] / sumNatural;
				}
				else if (sumMinimum <= width && sumNatural > sumMinimum)
				{
					widths[c] = minimum[c] + (width - sumMinimum) * (natural[c] - minimum[c]) / (sumNatural - sumMinimum);
				}
				else
				{
					widths[c] = sumMinimum > 0 ? width * minimum[c] / sumMinimum : width / n;
				}
			}

			return widths;
		}

		private BlockFlow LayoutCell(HtmlNode cell, TextStyle style, HtmlElementMapping anchor, double width, int align)
		{
			var flow = new BlockFlow(this, width) { Align = align };
			this.Walk(cell, style, anchor, flow);
			flow.FlushInline();
			return flow;
		}

		internal sealed class Result
		{
			public Result(List<Line> lines, List<HtmlElementMapping> mappings)
			{
				this.Lines = lines;
				this.Mappings = mappings;
				this.Height = lines.Sum(l => l.Height);
			}

			public List<Line> Lines { get; }

			public List<HtmlElementMapping> Mappings { get; }

			public double Height { get; }
		}

		/// <summary>One line (or band of a table row), with its items relative to the line's top left corner.</summary>
		internal sealed class Line
		{
			public double Height { get; set; }

			/// <summary>Lines with the same non-zero group are kept on one page when possible.</summary>
			public int Group { get; set; }

			/// <summary>A vertical gap after a block; dropped at the top of a page.</summary>
			public bool IsGap { get; set; }

			public List<LineItem> Items { get; } = new List<LineItem>();
		}

		internal sealed class LineItem
		{
			public ItemKind Kind { get; set; }

			public double X { get; set; }

			public double Width { get; set; }

			/// <summary>For text, the baseline below the line top.</summary>
			public double Baseline { get; set; }

			/// <summary>For rules, the position below the line top.</summary>
			public double Top { get; set; }

			public string Text { get; set; }

			public FontInfo Font { get; set; }

			public XColor Color { get; set; }

			public double Thickness { get; set; }

			public HtmlElementMapping Anchor { get; set; }

			public LineItem Clone() => (LineItem)this.MemberwiseClone();
		}

		private sealed class TextStyle
		{
			public double SizePx { get; set; }

			public bool Bold { get; set; }

			public bool Italic { get; set; }

			public bool Mono { get; set; }

			public bool Preserve { get; set; }

			public XColor Color { get; set; }

			public TextStyle With(Action<TextStyle> change)
			{
				var copy = (TextStyle)this.MemberwiseClone();
				change?.Invoke(copy);
				return copy;
			}
		}

		private enum TokenKind
		{
			Word,
			Space,
			Break,
		}

		private sealed class Token
		{
			public TokenKind Kind;
			public string Text;
			public FontInfo Font;
			public XColor Color;
			public bool Preserve;
			public HtmlElementMapping Anchor;
		}

		/// <summary>Collects inline text of one block and breaks it into lines.</summary>
		private sealed class BlockFlow
		{
			private readonly HtmlLayout owner;
			private readonly double width;
			private readonly List<Token> tokens = new List<Token>();
			private bool lastWasSpace = true;

			// The line being built.
			private readonly List<LineItem> lineItems = new List<LineItem>();
			private double x;
			private double pendingSpace;
			private int pendingCount;

			public BlockFlow(HtmlLayout owner, double width)
			{
				this.owner = owner;
				this.width = width;
			}

			public List<Line> Lines { get; } = new List<Line>();

			public double Indent { get; set; }

			/// <summary>0 left, 1 centre, 2 right.</summary>
			public int Align { get; set; }

			public double AvailableWidth => Math.Max(1, this.width - this.Indent);

			/// <summary>The widest line laid out, from the left edge of the block.</summary>
			public double MaxLineWidth { get; private set; }

			/// <summary>The widest word (or unbreakable run), plus its indent.</summary>
			public double MaxUnitWidth { get; private set; }

			public void AddText(string text, TextStyle style, HtmlElementMapping anchor)
			{
				if (string.IsNullOrEmpty(text))
				{
					return;
				}

				FontInfo font = this.owner.FontOf(style);
				var word = new StringBuilder();
				foreach (char c in text)
				{
					bool space = c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == '\f';
					if (!space)
					{
						word.Append(c);
						continue;
					}

					this.FlushWord(word, font, style, anchor);
					if (style.Preserve)
					{
						if (c == '\n')
						{
							this.tokens.Add(new Token { Kind = TokenKind.Break, Font = font });
						}
						else if (c != '\r')
						{
							for (int k = c == '\t' ? 4 : 1; k > 0; k--)
							{
								this.tokens.Add(new Token { Kind = TokenKind.Space, Font = font, Color = style.Color, Preserve = true, Anchor = anchor });
							}
						}

						this.lastWasSpace = true;
					}
					else if (!this.lastWasSpace)
					{
						this.tokens.Add(new Token { Kind = TokenKind.Space, Font = font, Color = style.Color, Anchor = anchor });
						this.lastWasSpace = true;
					}
				}

				this.FlushWord(word, font, style, anchor);
			}

			public void AddWord(string text, TextStyle style, HtmlElementMapping anchor)
			{
				this.tokens.Add(new Token { Kind = TokenKind.Word, Text = text, Font = this.owner.FontOf(style), Color = style.Color, Anchor = anchor });
				this.lastWasSpace = false;
			}

			public void AddBreak(TextStyle style)
			{
				this.tokens.Add(new Token { Kind = TokenKind.Break, Font = this.owner.FontOf(style) });
				this.lastWasSpace = true;
			}

			public void AddRule(TextStyle style)
			{
				double h = style.SizePx * this.owner.scale;
				var line = new Line { Height = h };
				line.Items.Add(new LineItem { Kind = ItemKind.Rule, X = this.Indent, Width = this.AvailableWidth, Top = h / 2, Thickness = 0.75, Color = RuleColor });
				this.Lines.Add(line);
			}

			public void AddGap(TextStyle style)
			{
				if (this.Lines.Count == 0 || this.Lines[this.Lines.Count - 1].IsGap)
				{
					return;
				}

				this.Lines.Add(new Line { Height = style.SizePx * this.owner.scale * 0.5, IsGap = true });
			}

			public void AddLines(List<Line> lines, double minWidth)
			{
				foreach (Line line in lines)
				{
					foreach (LineItem item in line.Items)
					{
						item.X += this.Indent;
						this.MaxLineWidth = Math.Max(this.MaxLineWidth, item.X + item.Width);
					}

					this.Lines.Add(line);
				}

				this.MaxUnitWidth = Math.Max(this.MaxUnitWidth, this.Indent + minWidth);
			}

			public void FlushInline()
			{
				double maxWidth = this.AvailableWidth;
				int n = this.tokens.Count;
				int i = 0;
				while (i < n)
				{
					Token token = this.tokens[i];
					if (token.Kind == TokenKind.Break)
					{
						this.EndLine(token.Font, true);
						i++;
						continue;
					}

					if (token.Kind == TokenKind.Space)
					{
						if (token.Preserve)
						{
							this.pendingSpace += this.owner.Measure(token.Font, " ");
							this.pendingCount++;
						}
						else if (this.pendingCount == 0 && !this.AtLineStart)
						{
							this.pendingSpace = this.owner.Measure(token.Font, " ");
							this.pendingCount = 1;
						}

						i++;
						continue;
					}

					int j = i;
					double unitWidth = 0;
					while (j < n && this.tokens[j].Kind == TokenKind.Word)
					{
						unitWidth += this.owner.Measure(this.tokens[j].Font, this.tokens[j].Text);
						j++;
					}

					this.MaxUnitWidth = Math.Max(this.MaxUnitWidth, this.Indent + unitWidth);
					if (!this.AtLineStart && this.x + this.pendingSpace + unitWidth > maxWidth + Tolerance)
					{
						this.EndLine(null, false);
					}

					if (unitWidth > maxWidth - this.x - this.pendingSpace + Tolerance)
					{
						for (int k = i; k < j; k++)
						{
							this.PlaceCut(this.tokens[k], maxWidth);
						}
					}
					else
					{
						for (int k = i; k < j; k++)
						{
							this.PlaceWord(this.tokens[k], this.tokens[k].Text, this.owner.Measure(this.tokens[k].Font, this.tokens[k].Text));
						}
					}

					i = j;
				}

				if (this.lineItems.Count > 0)
				{
					this.EndLine(null, false);
				}

				this.x = 0;
				this.pendingSpace = 0;
				this.pendingCount = 0;
				this.tokens.Clear();
				this.lastWasSpace = true;
			}

			private bool AtLineStart => this.lineItems.Count == 0 && this.x == 0;

			private void FlushWord(StringBuilder word, FontInfo font, TextStyle style, HtmlElementMapping anchor)
			{
				if (word.Length == 0)
				{
					return;
				}

				this.tokens.Add(new Token { Kind = TokenKind.Word, Text = word.ToString(), Font = font, Color = style.Color, Anchor = anchor });
				word.Clear();
				this.lastWasSpace = false;
			}

			/// <summary>Places a word that is wider than the line, cut into pieces that fit.</summary>
			private void PlaceCut(Token token, double maxWidth)
			{
				string text = token.Text;
				while (text.Length > 0)
				{
					double room = maxWidth - this.x - this.pendingSpace + Tolerance;
					int fit = this.FitLength(token.Font, text, room);
					if (fit == 0)
					{
						if (!this.AtLineStart)
						{
							this.EndLine(null, false);
							continue;
						}

						fit = 1;
					}

					string piece = text.Substring(0, fit);
					this.PlaceWord(token, piece, this.owner.Measure(token.Font, piece));
					text = text.Substring(fit);
					if (text.Length > 0)
					{
						this.EndLine(null, false);
					}
				}
			}

			private int FitLength(FontInfo font, string text, double room)
			{
				int low = 0, high = text.Length;
				while (low < high)
				{
					int mid = (low + high + 1) / 2;
					if (this.owner.Measure(font, text.Substring(0, mid)) <= room)
					{
						low = mid;
					}
					else
					{
						high = mid - 1;
					}
				}

				return low;
			}

			private void PlaceWord(Token token, string text, double wordWidth)
			{
				LineItem last = this.lineItems.Count > 0 ? this.lineItems[this.lineItems.Count - 1] : null;
				bool merge = last != null && last.Font == token.Font && last.Color == token.Color && last.Anchor == token.Anchor;
				if (merge)
				{
					last.Text += new string(' ', this.pendingCount) + text;
					last.Width += this.pendingSpace + wordWidth;
				}
				else
				{
					this.lineItems.Add(new LineItem
					{
						Kind = ItemKind.Text,
						X = this.Indent + this.x + this.pendingSpace,
						Width = wordWidth,
						Text = text,
						Font = token.Font,
						Color = token.Color,
						Anchor = token.Anchor,
					});
				}

				this.x += this.pendingSpace + wordWidth;
				this.pendingSpace = 0;
				this.pendingCount = 0;
			}

			private void EndLine(FontInfo emptyFont, bool forced)
			{
				var line = new Line();
				if (this.lineItems.Count == 0)
				{
					if (!forced)
					{
						return;
					}

					line.Height = emptyFont.LineHeight;
				}
				else
				{
					double ascent = this.lineItems.Max(item => item.Font.Ascent);
					double descent = this.lineItems.Max(item => item.Font.Descent);
					line.Height = Math.Max(this.lineItems.Max(item => item.Font.LineHeight), ascent + descent);
					double baseline = (line.Height - (ascent + descent)) / 2 + ascent;
					double shift = 0;
					if (this.Align != 0 && this.owner.measuring == 0)
					{
						double room = this.AvailableWidth - this.x;
						shift = room > 0 ? (this.Align == 1 ? room / 2 : room) : 0;
					}

					foreach (LineItem item in this.lineItems)
					{
						item.Baseline = baseline;
						item.X += shift;
						line.Items.Add(item);
						this.MaxLineWidth = Math.Max(this.MaxLineWidth, item.X + item.Width);
					}
				}

				this.Lines.Add(line);
				this.lineItems.Clear();
				this.x = 0;
				this.pendingSpace = 0;
				this.pendingCount = 0;
			}
		}

		private FontInfo FontOf(TextStyle style)
		{
			return FontProvider.Get(style.Mono, style.Bold, style.Italic, style.SizePx * this.scale, LineHeightFactor);
		}

		private double Measure(FontInfo font, string text)
		{
			return FontProvider.Measure(font, text);
		}
	}

	/// <summary>Text or a rule placed on a page, in points relative to the drawable area (text Y is the baseline).</summary>
	internal sealed class PlacedItem
	{
		public HtmlLayout.ItemKind Kind { get; set; }

		public double X { get; set; }

		public double Y { get; set; }

		public double Width { get; set; }

		public string Text { get; set; }

		public FontInfo Font { get; set; }

		public XColor Color { get; set; }

		public double Thickness { get; set; }
	}
}
