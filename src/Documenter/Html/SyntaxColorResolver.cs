/*
 * Maps a lexer token type to an HTML color string. GetColorToken first reduces the type to an
 * index the colorer knows, then the colorer's color is formatted by ColorTranslator.ToHtml.
 * Keywords are classified by their schema categories, and types in the Symbol, Identifier or
 * Operator categories all get the identifier index. Any other type at or beyond the colorer's
 * count falls back to the default index.
 */
using System.Collections;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.Shell;

namespace Documenter.Html {
	/// <summary>
	/// Resolves html colors for sql tokens
	/// </summary>
	class SyntaxColorResolver {
		/// <summary>
		/// Indices into the colorer's color list.
		/// </summary>
		private const int DefaultToken = 0;
		private const int UnknownKeywordToken = 14;
		private const int IdentifierToken = 15;
		private const int FunctionKeywordToken = 45;
		private const int FunctionToken = 46;
		private const int DataTypeKeywordToken = 50;

		private ISqlLexerStyleColorer colorer;
		private ISyntaxSchema syntaxSchema;

		public SyntaxColorResolver(IIocContainer container) {
			colorer = container.Resolve<ISqlLexerStyleColorer>();
			syntaxSchema = container.Resolve<ISyntaxSchema>();
		}

		/// <summary>
		/// Returns html color for the token
		/// </summary>
		/// <param name="token">Token type</param>
		/// <returns></returns>
		public string GetTokenColor(int token) {
			return ColorTranslator.ToHtml(colorer.GetColorByToken(GetColorToken(token)));
		}

		private int GetColorToken(int token) {
			if (syntaxSchema.IsKeyword(token)) {
				token = KeywordTokenType(token);
			} else if (HasCategory(token, TokenCategory.Symbol) || HasCategory(token, TokenCategory.Identifier) || HasCategory(token, TokenCategory.Operator)) {
				token = IdentifierToken;
			} else if (token >= ((IList)colorer).Count) {
				token = DefaultToken;
			}
			return token;
		}

		/// <summary>
		/// Returns token index for keyword from the full list of tokens in the colorer collection
		/// </summary>
		/// <param name="token"></param>
		/// <returns></returns>
		private int KeywordTokenType(int token) {
			TokenCategory categories = syntaxSchema.GetTokenCategories(token);
			// Checked first, so a keyword with no categories gets the unknown-keyword index.
			if (categories == TokenCategory.Unknown)
				return UnknownKeywordToken;

			// Order matters: a keyword flagged both DataType and Aggregate gets 50, not 45.
			if (categories.HasFlag(TokenCategory.DataType)) {
				return DataTypeKeywordToken;
			} else if (syntaxSchema.IsFunction(token, true)) {
				return FunctionToken;
			} else if ((categories & (TokenCategory.Aggregate | TokenCategory.NumericFunction | TokenCategory.StringFunction)) != 0) {
				return FunctionKeywordToken;
			} else if (categories.HasFlag(TokenCategory.DDL)) {
				return FunctionKeywordToken;
			}

			return DefaultToken;
		}

		private bool HasCategory(int token, TokenCategory category) {
			TokenCategory categories = syntaxSchema.GetTokenCategories(token);
			return ((categories & category) == category);
		}
	}
}
