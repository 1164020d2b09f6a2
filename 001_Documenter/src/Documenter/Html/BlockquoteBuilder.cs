using System;
using System.Web.UI;
using System.IO;
using System.Xml.Serialization;
using Devart.SytaTor.Documenter;

namespace Documenter.Html {
	/// <summary>
	/// Represents element with quoted plain text
	/// </summary>
	class BlockquoteBuilder: IElementBuilder {
		private string text;

		/// <summary>
		/// Gets or sets text for plain text element
		/// </summary>
		public string Text {
			get { return text; }
			set { text = value; }
		}

		/// <summary>
		/// Generates plain text element
		/// </summary>
		/// <param name="outWriter">Output stream</param>
		public void Build(TextWriter outWriter) {
			// Only '\n' is split on, so a '\r' stays at the end of each piece. No newline is
			// written between the quoted pieces.
			foreach (string line in Text.Split(new char[] {'\n'}))  {
				outWriter.Write("> ");
				outWriter.Write(line);
			}
		}
	}
}
