/*
 * Helpers that write HTML tags, their attributes and stylesheet and script references through an
 * HtmlTextWriter, for the page builders in this namespace. CreateHtmlWriter gives each builder a
 * writer. The tag helpers all follow one pattern: WriteBeginTag writes the unfinished "<tag", each
 * attribute is appended, and then the tag is closed.
 */
using System;
using System.IO;
using System.Web.UI;
using Tuple = System.Tuple<string, string>;

namespace Documenter.Html {

	internal static class HtmlWriterExtensions {
		#region HtmlTextWriter

		/// <summary>
		/// Returns the writer itself when it already is an HtmlTextWriter; otherwise wraps it
		/// in a new HtmlTextWriter that indents with two spaces.
		/// </summary>
		public static HtmlTextWriter CreateHtmlWriter (TextWriter writer) {
			// Returning the caller's own HtmlTextWriter lets nested builders, such as a panel that
			// builds a table, share one writer and its current Indent level.
			var htmlWriter = (writer as HtmlTextWriter)
					?? new HtmlTextWriter(writer, "  ") { NewLine = Environment.NewLine };       // 2 space

			return htmlWriter;
		}

		public static void WriteOpenTagWithClass (this HtmlTextWriter writer, string tag, string classAttr) {
			WriteOpenTagWithAttributes(writer, tag, new Tuple("class", classAttr));
		}

		public static void WriteOpenTagWithAttribute (this HtmlTextWriter writer, string tag, string attrKey, string attrValue) {
			WriteOpenTagWithAttributes(writer, tag, new Tuple(attrKey, attrValue));
		}

		/// <summary>
		/// The null check covers callers that pass an explicit null instead of an empty params
		/// array. The closing WriteLine puts the element's content on a new, indented line.
		/// </summary>
		public static void WriteOpenTagWithAttributes (this HtmlTextWriter writer, string tag, params Tuple[] attributes) {
			writer.WriteBeginTag(tag);
			if(attributes != null) {
				foreach(var a in attributes) {
					writer.WriteAttribute(a.Item1, a.Item2);
				}
			}
			writer.WriteLine('>');
		}

		public static void WriteSelfClosingTag (this HtmlTextWriter writer, string tag, params Tuple[] attributes) {
			writer.WriteBeginTag(tag);
			if(attributes != null) {
				foreach(var a in attributes) {
					writer.WriteAttribute(a.Item1, a.Item2);
				}
			}
			// Gives "<tag a="1" />" followed by a line break.
			writer.WriteLine(" />");
		}

		public static void WriteOpenTagWithIdAndClass (this HtmlTextWriter writer, string tag, string id, string classAttr) {
			writer.WriteBeginTag(tag);
			writer.WriteAttribute("id", id);
			writer.WriteAttribute("class", classAttr);
			writer.WriteLine('>');
		}

		public static void WriteScriptReference (this HtmlTextWriter writer, string scriptRef) {
			writer.WriteBeginTag("script");
			writer.WriteAttribute("src", scriptRef);
			writer.WriteAttribute("type", "text/javascript");
			writer.Write('>');
			// Writes an empty element with a separate end tag, "<script ...></script>". HTML
			// parsers do not treat a self-closing script tag as closed.
			writer.WriteEndTag("script");
			writer.WriteLine();
		}

		public static void WriteStylesheetReference (this HtmlTextWriter writer, string hrefAttr) {
			writer.WriteBeginTag("link");
			writer.WriteAttribute("rel", "stylesheet");
			writer.WriteAttribute("href", hrefAttr);
			writer.WriteAttribute("type", "text/css");
			writer.Write('>');
			writer.WriteLine();
		}

		#endregion HtmlTextWriter

	}
}
