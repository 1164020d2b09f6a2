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
			// Only '\n' is split on, and a trailing '\r' is removed from each piece. Each
			// quoted piece is written on its own line.
			foreach (string line in Text.Split(new char[] {'\n'}))  {
				outWriter.Write("> ");
				outWriter.WriteLine(line.TrimEnd('\r'));
			}
		}
	}
}
