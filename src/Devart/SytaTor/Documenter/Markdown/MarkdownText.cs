using System;
using System.IO;
using System.Text;

namespace Devart.SytaTor.Documenter.Markdown
{
	/// <summary>
	/// Escaping and small pieces of Markdown shared by the page writers. Text is written as text:
	/// the characters Markdown would read as markup are escaped, as the HTML pages encode them.
	/// </summary>
	internal static class MarkdownText
	{
		private static readonly string[] s_lineBreaks = { "\r\n", "\n", "\r" };

		/// <summary>
		/// Escapes the characters that start emphasis, links, code, HTML or table cells; for
		/// example "a*b [c]" gives "a\*b \[c\]". Line breaks are kept.
		/// </summary>
		public static string Escape(string text)
		{
			if (string.IsNullOrEmpty(text))
				return string.Empty;

			StringBuilder sb = new StringBuilder(text.Length + 8);
			foreach (char ch in text)
			{
				switch (ch)
				{
					case '\\':
					case '`':
					case '*':
					case '[':
					case ']':
					case '<':
					case '>':
					case '|':
						sb.Append('\\').Append(ch);
						break;
					default:
						sb.Append(ch);
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Escapes text for one table cell: line breaks become &lt;br&gt; so the row stays on one
		/// line.
		/// </summary>
		public static string Cell(string text)
		{
			return string.Join("<br>", SplitLines(Escape(text)));
		}

		/// <summary>
		/// A link with escaped text, or the escaped text alone when there is no link.
		/// </summary>
		public static string Link(string text, string url)
		{
			if (string.IsNullOrEmpty(url))
				return Escape(text);
			return "[" + Escape(text) + "](" + url + ")";
		}

		/// <summary>
		/// An image, or an empty string when there is no image.
		/// </summary>
		public static string Image(string alt, string url)
		{
			if (string.IsNullOrEmpty(url))
				return string.Empty;
			return "![" + Escape(alt) + "](" + url + ")";
		}

		/// <summary>
		/// Writes text as paragraphs followed by a blank line; a single line break inside a
		/// paragraph is kept as a hard break.
		/// </summary>
		public static void WriteParagraph(TextWriter writer, string text)
		{
			if (string.IsNullOrEmpty(text))
				return;

			string[] lines = SplitLines(text.Trim('\r', '\n'));
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].TrimEnd();
				bool breakAfter = line.Length > 0 && i + 1 < lines.Length && lines[i + 1].Trim().Length > 0;
				writer.WriteLine(Escape(line) + (breakAfter ? "  " : string.Empty));
			}
			writer.WriteLine();
		}

		/// <summary>
		/// Writes text in a fenced code block followed by a blank line. The fence is longer than any
		/// run of backticks in the text, so the text cannot close it.
		/// </summary>
		public static void WriteCode(TextWriter writer, string text, string language)
		{
			int longest = 0;
			int run = 0;
			foreach (char ch in text ?? string.Empty)
			{
				run = ch == '`' ? run + 1 : 0;
				longest = Math.Max(longest, run);
			}
			string fence = new string('`', Math.Max(3, longest + 1));

			writer.WriteLine(fence + (language ?? string.Empty));
			foreach (string line in SplitLines((text ?? string.Empty).TrimEnd('\r', '\n')))
				writer.WriteLine(line);
			writer.WriteLine(fence);
			writer.WriteLine();
		}

		/// <summary>
		/// Writes a level-two heading followed by a blank line; a count, when given, follows the
		/// title in parentheses as the badge of the HTML panel does.
		/// </summary>
		public static void WriteHeading(TextWriter writer, string title, string count)
		{
			string heading = Escape(title);
			if (!string.IsNullOrEmpty(count))
				heading += " (" + count + ")";
			writer.WriteLine("## " + heading);
			writer.WriteLine();
		}

		private static string[] SplitLines(string text)
		{
			return text.Split(s_lineBreaks, StringSplitOptions.None);
		}
	}
}
