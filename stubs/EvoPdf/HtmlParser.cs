// Stand-in for EvoPdf (third-party HTML-to-PDF renderer that no registry serves): a small forgiving HTML
// reader that turns the pages PdfDocumentationGenerator hands over into an element tree for the text
// renderer. It knows void elements, raw-text elements (script, style, xmp, textarea, title), comments,
// entities and the usual implied end tags (p, li, dt/dd, tr, td/th, option).
namespace EvoPdf
{
	using System;
	using System.Collections.Generic;
	using System.Net;

	/// <summary>An element (Tag set) or a text node (Tag null) of a parsed HTML page.</summary>
	internal sealed class HtmlNode
	{
		public HtmlNode(string tag)
		{
			this.Tag = tag;
		}

		public string Tag { get; }

		public string Text { get; set; }

		public HtmlNode Parent { get; set; }

		public List<HtmlNode> Children { get; } = new List<HtmlNode>();

		public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public bool IsText => this.Tag == null;

		public string GetAttribute(string name)
		{
			string value;
			return this.Attributes.TryGetValue(name, out value) ? value : null;
		}

		public void Append(HtmlNode child)
		{
			child.Parent = this;
			this.Children.Add(child);
		}
	}

	internal static class HtmlParser
	{
		private static readonly HashSet<string> VoidElements = new HashSet<string>(StringComparer.Ordinal)
		{
			"area", "base", "br", "col", "embed", "hr", "img", "input", "keygen", "link", "meta", "param", "source", "track", "wbr",
		};

		// Raw text: everything up to the end tag is text. Entities are decoded only in textarea and title.
		private static readonly HashSet<string> RawTextElements = new HashSet<string>(StringComparer.Ordinal)
		{
			"script", "style", "xmp", "textarea", "title", "noscript", "iframe",
		};

		// Start tags that end an open paragraph.
		private static readonly HashSet<string> ClosesParagraph = new HashSet<string>(StringComparer.Ordinal)
		{
			"address", "article", "aside", "blockquote", "div", "dl", "fieldset", "footer", "form", "h1", "h2", "h3", "h4", "h5", "h6",
			"header", "hr", "main", "nav", "ol", "p", "pre", "section", "table", "ul", "xmp", "li", "dd", "dt",
		};

		public static HtmlNode Parse(string html)
		{
			var root = new HtmlNode("#document");
			var stack = new List<HtmlNode> { root };
			html = html ?? string.Empty;
			int length = html.Length;
			int i = 0;

			while (i < length)
			{
				int lt = html.IndexOf('<', i);
				if (lt < 0)
				{
					AddText(stack, html.Substring(i), true);
					break;
				}

				if (lt > i)
				{
					AddText(stack, html.Substring(i, lt - i), true);
				}

				if (string.CompareOrdinal(html, lt, "<!--", 0, 4) == 0)
				{
					int end = html.IndexOf("-->", lt + 4, StringComparison.Ordinal);
					i = end < 0 ? length : end + 3;
					continue;
				}

				char next = lt + 1 < length ? html[lt + 1] : '\0';
				if (next == '!' || next == '?')
				{
					int end = html.IndexOf('>', lt);
					i = end < 0 ? length : end + 1;
					continue;
				}

				if (next == '/')
				{
					int pos = lt + 2;
					string name = ReadName(html, ref pos);
					int end = html.IndexOf('>', pos);
					i = end < 0 ? length : end + 1;
					if (name.Length == 0)
					{
						continue;
					}

					if (name == "br")
					{
						Current(stack).Append(new HtmlNode("br"));
						continue;
					}

					CloseElement(stack, name);
					continue;
				}

				if (!char.IsLetter(next))
				{
					AddText(stack, "<", false);
					i = lt + 1;
					continue;
				}

				int p = lt + 1;
				string tag = ReadName(html, ref p);
				var element = new HtmlNode(tag);
				bool selfClosing = ReadAttributes(html, ref p, element);
				i = p;

				ImplyEndTags(stack, tag);
				Current(stack).Append(element);
				// A "/>" ends any element here, so "<div/>" stays empty. HTML parsers ignore that
				// slash on non-void elements and leave the div open, so following content would
				// nest inside it.
				if (VoidElements.Contains(tag) || selfClosing)
				{
					continue;
				}

				if (RawTextElements.Contains(tag))
				{
					int end = IndexOfEndTag(html, i, tag);
					string raw = html.Substring(i, (end < 0 ? length : end) - i);
					if (raw.Length > 0)
					{
						element.Append(new HtmlNode(null) { Text = tag == "textarea" || tag == "title" ? WebUtility.HtmlDecode(raw) : raw });
					}

					if (end < 0)
					{
						i = length;
					}
					else
					{
						int gt = html.IndexOf('>', end);
						i = gt < 0 ? length : gt + 1;
					}

					continue;
				}

				stack.Add(element);
			}

			return root;
		}

		private static HtmlNode Current(List<HtmlNode> stack) => stack[stack.Count - 1];

		private static void AddText(List<HtmlNode> stack, string text, bool decode)
		{
			if (text.Length == 0)
			{
				return;
			}

			Current(stack).Append(new HtmlNode(null) { Text = decode ? WebUtility.HtmlDecode(text) : text });
		}

		private static string ReadName(string html, ref int pos)
		{
			int start = pos;
			while (pos < html.Length && !char.IsWhiteSpace(html[pos]) && html[pos] != '>' && html[pos] != '/' && html[pos] != '=')
			{
				pos++;
			}

			return html.Substring(start, pos - start).ToLowerInvariant();
		}

		/// <summary>Reads attributes up to and past the closing '>'. Returns true for "/>".</summary>
		private static bool ReadAttributes(string html, ref int pos, HtmlNode element)
		{
			int length = html.Length;
			bool selfClosing = false;
			while (pos < length)
			{
				char c = html[pos];
				if (c == '>')
				{
					pos++;
					return selfClosing;
				}

				if (char.IsWhiteSpace(c))
				{
					pos++;
					continue;
				}

				if (c == '/')
				{
					selfClosing = true;
					pos++;
					continue;
				}

				selfClosing = false;
				string name = ReadName(html, ref pos);
				if (name.Length == 0)
				{
					pos++;
					continue;
				}

				while (pos < length && char.IsWhiteSpace(html[pos]))
				{
					pos++;
				}

				string value = string.Empty;
				if (pos < length && html[pos] == '=')
				{
					pos++;
					while (pos < length && char.IsWhiteSpace(html[pos]))
					{
						pos++;
					}

					if (pos < length && (html[pos] == '"' || html[pos] == '\''))
					{
						char quote = html[pos];
						int end = html.IndexOf(quote, pos + 1);
						if (end < 0)
						{
							end = length;
						}

						value = html.Substring(pos + 1, end - pos - 1);
						pos = Math.Min(length, end + 1);
					}
					else
					{
						int start = pos;
						while (pos < length && !char.IsWhiteSpace(html[pos]) && html[pos] != '>')
						{
							pos++;
						}

						value = html.Substring(start, pos - start);
					}
				}

				if (!element.Attributes.ContainsKey(name))
				{
					element.Attributes[name] = WebUtility.HtmlDecode(value);
				}
			}

			return selfClosing;
		}

		private static int IndexOfEndTag(string html, int start, string tag)
		{
			string endTag = "</" + tag;
			int pos = start;
			while (true)
			{
				int found = html.IndexOf(endTag, pos, StringComparison.OrdinalIgnoreCase);
				if (found < 0)
				{
					return -1;
				}

				int after = found + endTag.Length;
				if (after >= html.Length || html[after] == '>' || char.IsWhiteSpace(html[after]) || html[after] == '/')
				{
					return found;
				}

				pos = after;
			}
		}

		private static void ImplyEndTags(List<HtmlNode> stack, string tag)
		{
			switch (tag)
			{
				case "li":
					PopTo(stack, new[] { "li" }, new[] { "ul", "ol", "table" });
					break;
				case "dt":
				case "dd":
					PopTo(stack, new[] { "dt", "dd" }, new[] { "dl", "table" });
					break;
				case "tr":
					PopTo(stack, new[] { "tr" }, new[] { "table" });
					break;
				case "td":
				case "th":
					PopTo(stack, new[] { "td", "th" }, new[] { "tr", "table" });
					break;
				case "thead":
				case "tbody":
				case "tfoot":
					PopTo(stack, new[] { "thead", "tbody", "tfoot" }, new[] { "table" });
					break;
				case "option":
					PopTo(stack, new[] { "option" }, new[] { "select" });
					break;
			}

			if (ClosesParagraph.Contains(tag) && Current(stack).Tag == "p")
			{
				stack.RemoveAt(stack.Count - 1);
			}
		}

		/// <summary>Closes the nearest open element named in <paramref name="targets"/>, unless a boundary comes first.</summary>
		private static void PopTo(List<HtmlNode> stack, string[] targets, string[] boundaries)
		{
			for (int k = stack.Count - 1; k > 0; k--)
			{
				string name = stack[k].Tag;
				if (Array.IndexOf(targets, name) >= 0)
				{
					stack.RemoveRange(k, stack.Count - k);
					return;
				}

				if (Array.IndexOf(boundaries, name) >= 0)
				{
					return;
				}
			}
		}

		private static void CloseElement(List<HtmlNode> stack, string name)
		{
			for (int k = stack.Count - 1; k > 0; k--)
			{
				if (stack[k].Tag == name)
				{
					stack.RemoveRange(k, stack.Count - k);
					return;
				}
			}
		}
	}
}
