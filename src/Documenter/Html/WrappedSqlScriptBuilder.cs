/*
 * Tokenizes and colors SQL the same way as the unwrapped builder, but also wraps output at 115
 * visible characters. lineWidth counts the characters on the current output line, and
 * leadSpaceCount holds the leading spaces of the first token on each source line, so wrapped lines
 * repeat that indentation. A change of source line, detected from the token's end row, writes <br>
 * and resets both counters. Long tokens are split at whitespace when possible.
 */
using System;
using System.IO;
using System.Web.UI;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Documenter;
using Devart.Shell.LanguageService;
using Devart.Shell;

namespace Documenter.Html {
	/// <summary>
	/// Generates script with sintax highlighting
	/// </summary>
	class WrappedSqlScriptBuilder: IScriptElementBuilder {
		private const int EndOfFileToken = -1;
		private const int StringToken = 16;

		private SyntaxColorResolver colorer;
		private ITokenSourceProvider tokenProvider;
		private ISchemaObjectNameConverter nameConverter;

		private string text;

		public WrappedSqlScriptBuilder(IIocContainer container, IDocModel data) {
			nameConverter  = container.Resolve<ISchemaObjectNameConverter>();
			tokenProvider = container.Resolve<DocModelUtils>().GetTokenSourceProvider(data);
			colorer = new SyntaxColorResolver(container);
		}

		#region IElementBuilder Members

		/// <summary>
		/// Gets or sets text
		/// </summary>
		public string Text {
			get { return text; }
			set { text = value; }
		}

		/// <summary>
		/// Builds script element
		/// </summary>
		/// <param name="writer">Output stream</param>
		public void Build(TextWriter writer) {
			HtmlTextWriter outWriter = (HtmlTextWriter)writer;
			ISqlTokenSource tokenSource = tokenProvider.ParseTokens(Text, false);

			// Each &nbsp; and each token character counts as one unit of width.
			const int maxChars = 115;
			int lineWidth = 0;
			int leadSpaceCount = 0;
			int lastEndTokenLine = 0;

			while (tokenSource.NextToken()) {
				int symbol = tokenSource.CurrentToken.Type;
				string tokenText = tokenSource.CurrentToken.Text;
				if (symbol == EndOfFileToken)
					break;

				int spaceCount = 0;
				bool lineBreakAdded = false;
				// lineBreakAdded is set only for the first token of a new source line, so only
				// that token's spaces become indentation.
				if (lastEndTokenLine != tokenSource.CurrentToken.End.Y) {
					lastEndTokenLine = tokenSource.CurrentToken.End.Y;
					outWriter.Write("<br>");
					lineWidth = leadSpaceCount = 0;
					lineBreakAdded = true;
				}

				//main space inserting loop
				while (tokenText.IndexOf(" ", spaceCount) == spaceCount) {
					//skip space
					spaceCount++;

					//if the line is full we break it and repeat the lead spaces
					if (lineWidth == maxChars) {
						// The full line is broken before the space is written, and the remembered
						// indentation is written first.
						outWriter.Write("<br>");
						lineWidth = 0;
						//if there are lead spaces we need to write them out
						if (leadSpaceCount > 0) {
							for (int i = 0; i < leadSpaceCount; i++) {
								outWriter.Write("&nbsp;");
								lineWidth++;
							}
						}
					}
					outWriter.Write("&nbsp;");
					lineWidth++;

					//remember lead spaces
					if (lineBreakAdded)
						leadSpaceCount++;
				}

				if (spaceCount > 0)
					tokenText = tokenText.Substring(spaceCount);

				string style;
				if (!string.IsNullOrEmpty(tokenText)) {
					style = colorer.GetTokenColor(symbol);

					// endIndex is the room left on the line. For example, with lineWidth 108 and
					// token "ab cdefghij", endIndex is 7 and character 6 'f' is not whitespace.
					// The backward scan finds the space at index 2, so "ab " is written and
					// "cdefghij" continues after <br>. For "SELECT abc" at width 110, no space
					// lies before index 4, so nothing is written and the whole token moves down.
					while (lineWidth + tokenText.Length > maxChars) {
						int startIndex = 0;
						int endIndex = maxChars - lineWidth;
						bool success = false;

						// If the character just before the cut is whitespace, the cut stays where
						// it is.
						if (!char.IsWhiteSpace(tokenText[(endIndex > 0) ? (endIndex - 1) : 0])) {
							for (int i = endIndex - ((endIndex == 0) ? 1 : 2); i >= 0; i--) {
								if (char.IsWhiteSpace(tokenText[i])) {
									endIndex = i + 1;
									success = true;
									break;
								}
							}
						} else {
							success = true;
						}

						// Moving a line of only indentation down would not help, so the token is
						// cut at the limit. Math.Max keeps at least one character so the loop
						// advances.
						if (!success && lineWidth <= leadSpaceCount) {
							// The line holds only lead spaces, so the token is split at the line end.
							endIndex = Math.Max(endIndex, 1);
							success = true;
						}

						if (success) {
							outWriter.AddAttribute("color", style);
							outWriter.RenderBeginTag("font");
							outWriter.WriteEncodedText(tokenText.Substring(startIndex, endIndex));
							outWriter.RenderEndTag();
						} else {
							// Nothing is written; endIndex 0 keeps the whole token for the next
							// line.
							endIndex = 0;
						}

						outWriter.Write("<br>");
						lineWidth = 0;

						if (endIndex < tokenText.Length) {
							//if there are lead spaces we need to write them out
							if (leadSpaceCount > 0) {
								for (int i = 0; i < leadSpaceCount; i++) {
									outWriter.Write("&nbsp;");
									lineWidth++;
								}
							}
							if (endIndex > 0)
								tokenText = tokenText.Substring(endIndex);
						} else {
							// The split used up the whole token, so nothing remains to write.
							tokenText = string.Empty;
							break;
						}
					}

					// Only this final piece can be wrapped in xmp; pieces written inside the loop
					// are always encoded.
					if (tokenText != string.Empty) {
						lineWidth += tokenText.Length;

						style = colorer.GetTokenColor(symbol);
						outWriter.AddAttribute("color", style);
						outWriter.RenderBeginTag("font");
						if (IsPublishableObject(symbol, tokenText) && tokenText.IndexOf("</xmp", StringComparison.OrdinalIgnoreCase) < 0)
							outWriter.Write("<xmp>" + tokenText + "</xmp>");
						else
							outWriter.WriteEncodedText(tokenText);
						outWriter.RenderEndTag();
					}
				}
			}
		}

		bool IsPublishableObject(int token, string tokenText) {
			if (token == StringToken) {
				string content = nameConverter.ClearStringQuotes(tokenText).Trim();
				if (content.StartsWith("<schema") && content.EndsWith("</schema>"))
					return true;
			}
			return false;
		}
		#endregion
	}
}
