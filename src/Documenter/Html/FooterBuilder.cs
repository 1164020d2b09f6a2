using System.Web.UI;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using System.IO;

namespace Documenter.Html {
	/// <summary>
	/// Builds footer for markdown output
	/// </summary>
	class FooterBuilder: IElementBuilder {
		private string author;
		private string copyright;
		private string date;

		/// <summary>
		/// Gets or sets Author
		/// </summary>
		public string Autor {
			get { return author; }
			set { author = value; }
		}

		/// <summary>
		/// Gets or sets copyright
		/// </summary>
		public string Copyright {
			get { return copyright; }
			set { copyright = value; }
		}

		/// <summary>
		/// Gets documentation generation date
		/// </summary>
		public string GetCreated() {
			return date;
		}

		/// <summary>
		/// Sets documentation generation date
		/// </summary>
		public void SetCreated(string value) {
			date = value;
		}

		/// <summary>
		/// Generates footer
		/// </summary>
		/// <param name="outStream">Output stream</param>
		public void Build(TextWriter outStream) {
			// This writer is flushed but not disposed, so outStream stays open for the caller
			// after Build.
			HtmlTextWriter writer = HtmlWriterExtensions.CreateHtmlWriter(outStream);
			{
				HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "footer");
				writer.Indent++;

				// Author column
				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "col-xs-4");
				writer.Write('>');
				writer.WriteEncodedText(DocumenterSR.Author);
				writer.Write("&nbsp;");
				writer.WriteEncodedText(Autor);
				writer.WriteEndTag("div");
				writer.WriteLine();

				// Copyright column
				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "col-xs-4 align-center");
				writer.Write('>');
				writer.WriteEncodedText(Copyright);
				writer.WriteEndTag("div");
				writer.WriteLine();

				// Date column
				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "col-xs-4 align-right");
				writer.Write('>');
				writer.WriteEncodedText(DocumenterSR.Created);
				writer.Write("&nbsp;");
				writer.WriteEncodedText(GetCreated());
				writer.WriteEndTag("div");
				writer.WriteLine();

				writer.Indent--;
				writer.WriteEndTag("div");
				writer.WriteLine();
				writer.Flush();
			}
		}

		public void WritePage(TextWriter outStream, string title, ILinkResolver scope) {
			// The inner Build leaves the writer open, so the end of the document is written
			// after the footer.
			using (HtmlTextWriter writer = HtmlWriterExtensions.CreateHtmlWriter(outStream)) {
				string[] resultStyle = {"main.css"};
				PageBuilder.WriteDocumentStart(writer, "footer", title, scope, new string[0], resultStyle);
				Build(writer);
				PageBuilder.WriteDocumentEnd(writer);
			}
		}
	}
}
