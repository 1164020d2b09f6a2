/*
 * Writes a complete HTML page that splits the window into two frames: a left frame 280 pixels
 * wide, loaded from TreeSource and named TREE, and a frame filling the rest, loaded from
 * DataSource and named DataFrameName. Build reads the four properties and writes the doctype, a
 * head with the charset meta tag and the encoded title, then the frameset. All of it goes through
 * one HtmlTextWriter created over the caller's writer.
 */
using System.Web.UI;
using System.IO;
using Documenter.Html;

namespace Devart.SytaTor.Documenter.Html {
	/// <summary>
	/// Builds header for html output
	/// </summary>
	public class ContainerPageTemplate: IElementBuilder {
		
		/// <summary>
		/// Gets or sets header Title property
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Gets or sets source for content(right without tree control)
		/// </summary>
		public string DataSource { get; set; }

		/// <summary>
		/// Written as the name attribute of the right-hand frame.
		/// </summary>
		public string DataFrameName { get; set; }

		public string TreeSource { get; set; }

		/// <summary>
		/// Build container page
		/// </summary>
		/// <param name="writer">Output stream</param>
		public void Build(TextWriter writer) {
			using (HtmlTextWriter outWriter = HtmlWriterExtensions.CreateHtmlWriter(writer)) {

				outWriter.WriteLineNoTabs("<!DOCTYPE HTML>");

				outWriter.WriteBeginTag("html");
				outWriter.WriteAttribute("lang", "en");
				outWriter.WriteAttribute("style", "background-color: #f0f0f0");
				outWriter.Write('>');
				outWriter.WriteLine();

				outWriter.WriteFullBeginTag("head");
				outWriter.WriteLine();

				outWriter.WriteBeginTag("meta");
				outWriter.WriteAttribute("http-equiv", "content-type");
				outWriter.WriteAttribute("content", "text/html;charset=utf-8");
				outWriter.WriteLine(" />");

				outWriter.WriteFullBeginTag("title");
				outWriter.WriteEncodedText(Title);
				outWriter.WriteEndTag("title");

				outWriter.WriteEndTag("head");
				outWriter.WriteLine();

				// Frameset
				HtmlWriterExtensions.WriteOpenTagWithAttribute(outWriter, "frameset", "cols", "280,*");
				// Indent only changes how the frame tags are indented in the output, and it is
				// restored before the closing frameset tag.
				outWriter.Indent++;
				
				// tree frame
				AddFrame(outWriter, TreeSource, 5, @"TREE");
				// content frame
				AddFrame(outWriter, DataSource, 10, DataFrameName);

				outWriter.Indent--;
				outWriter.WriteEndTag("frameset");
				outWriter.WriteEndTag("html");
			}
		}

		private void AddFrame(HtmlTextWriter writer, string source, int margin, string name) {
			writer.WriteBeginTag("frame");
			writer.WriteAttribute("src", source);
			// One value is used for both width and height: 5 for the tree frame and 10 for the
			// content frame.
			writer.WriteAttribute("marginwidth", margin.ToString());
			writer.WriteAttribute("marginheight", margin.ToString());
			writer.WriteAttribute("frameborder", "0");
			writer.WriteAttribute("name", name);
			// WriteBeginTag leaves the tag open for attributes, so the '>' is written here, and
			// each frame then gets an explicit end tag instead of being self-closed.
			writer.Write(HtmlTextWriter.TagRightChar);
			writer.WriteEndTag("frame");
			writer.WriteLine();
		}
	}
}
