/*
 * Renders SQL text as HTML by tokenizing it with the token source obtained for the given doc model
 * and writing each token in a font element colored through SyntaxColorResolver. A change in the
 * row where tokens end becomes <br>, and a token's leading spaces become &nbsp;. A string token
 * whose unquoted content starts with "<schema" and ends with "</schema>" is wrapped in xmp instead
 * of being HTML-encoded.
 */
using System;
using System.Web.UI;
using Devart.SytaTor;
using System.IO;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Documenter;
using Devart.Shell;

namespace Documenter.Html {
	/// <summary>
	/// Generates script with sintax highlighting
	/// </summary>
	class SqlScriptBuilder: IScriptElementBuilder {
		private const int EndOfFileToken = -1;
		private const int StringToken = 16;

		private SyntaxColorResolver colorers;
		private ISchemaObjectNameConverter objectNameConverter;

		private ITokenSourceProvider tokenProvider;
		
		private string textDocumentText;

		public SqlScriptBuilder(IIocContainer container, IDocModel data) {
			colorers = new SyntaxColorResolver(container);
			objectNameConverter = container.Resolve<ISchemaObjectNameConverter>();
			this.tokenProvider = container.Resolve<DocModelUtils>().GetTokenSourceProvider(data);
		}

		#region IElementBuilder Members
		/// <summary>
		/// Gets or sets text for SqlScriptBuilder
		/// </summary>
		public string Text {
			get { return textDocumentText; }
			set { textDocumentText = value; }
		}

		/// <summary>
		/// Builds script element
		/// </summary>
		/// <param name="writer">Output stream</param>
		public void Build(TextWriter writer) {
			// Build casts its argument, so it must be an HtmlTextWriter; any other TextWriter
			// throws InvalidCastException.
			HtmlTextWriter outWriter = (HtmlTextWriter)writer;
			ISqlTokenSource tokenSource = tokenProvider.ParseTokens(Text, false);
			int lastEndTokenLine = 0;
			while (tokenSource.NextToken()) {
				int symbol = tokenSource.CurrentToken.Type;
				string tokenText = tokenSource.CurrentToken.Text;
				if (symbol == EndOfFileToken) 
					break;

				// lastEndTokenLine starts at 0, so a token ending on row 0 writes no break. Any
				// later change of end row writes one <br> before the token.
				if (lastEndTokenLine != tokenSource.CurrentToken.End.Y) {
					lastEndTokenLine = tokenSource.CurrentToken.End.Y;
					outWriter.Write("<br>");
				}

				int acc = 0;
				//main space write loop
				while (tokenText.IndexOf(" ", acc) == acc) {
					acc++;
					outWriter.Write("&nbsp;");
				}
				
				if (acc > 0)
					tokenText = tokenText.Substring(acc);

				if (!string.IsNullOrEmpty(tokenText)) {
					outWriter.AddAttribute("color", colorers.GetTokenColor(symbol));
					outWriter.RenderBeginTag("font");
					// Tokens containing "</xmp" are always encoded, because inside xmp that text
					// would end the element early.
					if (IsPublishableObject(symbol, tokenText) && tokenText.IndexOf("</xmp", StringComparison.OrdinalIgnoreCase) < 0)
						outWriter.Write("<xmp>" + tokenText + "</xmp>");
					else
						outWriter.WriteEncodedText(tokenText);
					outWriter.RenderEndTag();
				}
			}
		}

		bool IsPublishableObject(int token, string tokenText) {
			if (token == StringToken) {
				string content = objectNameConverter.ClearStringQuotes(tokenText).Trim();
				if (content.StartsWith("<schema") && content.EndsWith("</schema>"))
					return true;
			}
			return false;
		}
		#endregion
	}
}
