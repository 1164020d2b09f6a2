using System.Collections.Generic;
using System.IO;
using Devart.SytaTor;
using Documenter.Html;

namespace Devart.SytaTor.Documenter.Markdown
{
	/// <summary>
	/// The footer of a Markdown page: author, copyright and creation date below a rule.
	/// </summary>
	internal class FooterTemplate : IElementBuilder
	{
		public string Author { get; set; }

		public string Copyright { get; set; }

		/// <summary>
		/// The creation date, already formatted.
		/// </summary>
		public string CreatedDate { get; set; }

		/// <summary>
		/// Writes the rule and one line with the parts that have a value, for example
		/// "Author John | (c) Acme | Created 31/01/2024". The caller has ended the text above with a
		/// blank line, so the rule is not read as a heading underline.
		/// </summary>
		/// <param name="writer">Output stream</param>
		public void Build(TextWriter writer)
		{
			List<string> parts = new List<string>(3);
			if (!string.IsNullOrEmpty(Author))
				parts.Add(DocumenterSR.Author + " " + MarkdownText.Escape(Author));
			if (!string.IsNullOrEmpty(Copyright))
				parts.Add(MarkdownText.Escape(Copyright));
			if (!string.IsNullOrEmpty(CreatedDate))
				parts.Add(DocumenterSR.Created + " " + MarkdownText.Escape(CreatedDate));

			writer.WriteLine("---");
			writer.WriteLine();
			if (parts.Count > 0)
				writer.WriteLine(string.Join(" | ", parts));
		}
	}
}
