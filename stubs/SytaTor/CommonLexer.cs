// Stand-in for the lexer shipped with the maker's ADO.NET providers (Devart.Common: Lexer, Token,
// TokenType, LexerBehavior) and the MySQL lexem tables (SqlLexem): splits SQL text into keywords,
// identifiers, numbers, strings and symbols with numbered keyword and symbol ids.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Devart.Common
{
	[Flags]
	public enum LexerBehavior
	{
		Default = 0,
		/// <summary>
		/// Return whitespace as tokens.
		/// </summary>
		LeaveWhitespaces = 1,
		RaiseExceptionOnErrors = 2,
		/// <summary>
		/// Line feeds count as whitespace.
		/// </summary>
		ProcessLineFeeders = 4,
		/// <summary>
		/// 0x1F and x'1F' are numbers.
		/// </summary>
		SupportsHexNumbers = 8,
		IgnoreComments = 16,
		IgnoreExtendedKeywordsCase = 32,
		/// <summary>
		/// Do not return whitespace.
		/// </summary>
		IgnoreSpaces = 64,
		IdentifyDefault = 128
	}

	public enum TokenType
	{
		EndOfStream = 0,
		EOF = 0,
		Keyword,
		Identifier,
		QuotedIdentifier,
		Number,
		String,
		Symbol,
		Whitespace,
		Comment,
		Unknown
	}

	/// <summary>
	/// Words or symbols with their ids.
	/// </summary>
	public abstract class LexemTable
	{
		private readonly Dictionary<string, int> ids;

		protected LexemTable(IDictionary<string, int> lexems, bool ignoreCase)
		{
			ids = new Dictionary<string, int>(lexems, ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
		}

		public int GetId(string text)
		{
			int id;
			return text != null && ids.TryGetValue(text, out id) ? id : -1;
		}

		public bool Contains(string text)
		{
			return text != null && ids.ContainsKey(text);
		}

		public IEnumerable<string> Texts
		{
			get { return ids.Keys; }
		}
	}

	public sealed class KeywordTable : LexemTable
	{
		public KeywordTable(IDictionary<string, int> keywords)
			: base(keywords, true)
		{
		}
	}

	public sealed class SymbolTable : LexemTable
	{
		public SymbolTable(IDictionary<string, int> symbols)
			: base(symbols, false)
		{
		}

		/// <summary>
		/// The longest symbol, to try the longest match first.
		/// </summary>
		public int MaxLength
		{
			get
			{
				int max = 1;
				foreach (string text in Texts)
				{
					max = Math.Max(max, text.Length);
				}
				return max;
			}
		}
	}

	public sealed class Token
	{
		public Token(TokenType type, int id, string text, object value, int start)
		{
			Type = type;
			Id = id;
			Text = text;
			Value = value;
			StartPosition = start;
		}

		public TokenType Type { get; private set; }

		/// <summary>
		/// The keyword or symbol id; -1 for other tokens.
		/// </summary>
		public int Id { get; private set; }

		/// <summary>
		/// Keywords: the keyword in upper case; strings: the text without quotes; numbers and others:
		/// the text.
		/// </summary>
		public object Value { get; private set; }

		public string Text { get; private set; }

		public int StartPosition { get; private set; }

		/// <summary>
		/// The token as written.
		/// </summary>
		public override string ToString()
		{
			return Text;
		}
	}

	public class Lexer
	{
		private readonly string text;
		private readonly KeywordTable keywords;
		private readonly SymbolTable symbols;
		private readonly LexerBehavior behavior;
		private int position;

		public Lexer(string text, SymbolTable symbols, KeywordTable keywords, LexerBehavior behavior)
		{
			this.text = text ?? string.Empty;
			this.symbols = symbols;
			this.keywords = keywords;
			this.behavior = behavior;
			DecimalSeparator = ".";
			IdentifierQuotes = "`\"";
			StringQuotes = "'";
		}

		public Lexer(string text, KeywordTable keywords, SymbolTable symbols, LexerBehavior behavior)
			: this(text, symbols, keywords, behavior)
		{
			IdentifierQuotes = "\"";
		}

		/// <summary>
		/// The decimal separator of numbers; empty means numbers have no fraction.
		/// </summary>
		public string DecimalSeparator { get; set; }

		public string IdentifierQuotes { get; set; }

		public string StringQuotes { get; set; }

		public Token GetNextToken()
		{
			while (position < text.Length)
			{
				int start = position;
				char c = text[position];
				if (char.IsWhiteSpace(c))
				{
					while (position < text.Length && char.IsWhiteSpace(text[position]))
					{
						position++;
					}
					if ((behavior & LexerBehavior.LeaveWhitespaces) != 0 && (behavior & LexerBehavior.IgnoreSpaces) == 0)
					{
						string space = text.Substring(start, position - start);
						return new Token(TokenType.Whitespace, -1, space, space, start);
					}
					continue;
				}
				if ((c == '-' && Peek(1) == '-') || c == '#')
				{
					while (position < text.Length && text[position] != '\n')
					{
						position++;
					}
					if ((behavior & LexerBehavior.IgnoreComments) == 0)
					{
						string comment = text.Substring(start, position - start);
						return new Token(TokenType.Comment, -1, comment, comment, start);
					}
					continue;
				}
				if (c == '/' && Peek(1) == '*')
				{
					int close = text.IndexOf("*/", position + 2, StringComparison.Ordinal);
					position = close < 0 ? text.Length : close + 2;
					if ((behavior & LexerBehavior.IgnoreComments) == 0)
					{
						string comment = text.Substring(start, position - start);
						return new Token(TokenType.Comment, -1, comment, comment, start);
					}
					continue;
				}
				if (StringQuotes.IndexOf(c) >= 0 || ((behavior & LexerBehavior.SupportsHexNumbers) != 0 && (c == 'x' || c == 'X') && Peek(1) == '\''))
				{
					if (c != '\'' && StringQuotes.IndexOf(c) < 0)
					{
						position++;
						string hex = ReadQuoted('\'');
						return new Token(TokenType.Number, -1, text.Substring(start, position - start), hex, start);
					}
					string value = ReadQuoted(c);
					return new Token(TokenType.String, -1, text.Substring(start, position - start), value, start);
				}
				if (IdentifierQuotes.IndexOf(c) >= 0)
				{
					string name = ReadQuoted(c);
					return new Token(TokenType.QuotedIdentifier, -1, text.Substring(start, position - start), name, start);
				}
				if (char.IsDigit(c))
				{
					if ((behavior & LexerBehavior.SupportsHexNumbers) != 0 && c == '0' && (Peek(1) == 'x' || Peek(1) == 'X'))
					{
						position += 2;
						while (position < text.Length && Uri.IsHexDigit(text[position]))
						{
							position++;
						}
					}
					else
					{
						while (position < text.Length && (char.IsDigit(text[position]) || (!string.IsNullOrEmpty(DecimalSeparator) && string.CompareOrdinal(text, position, DecimalSeparator, 0, DecimalSeparator.Length) == 0 && position + DecimalSeparator.Length < text.Length && char.IsDigit(text[position + DecimalSeparator.Length]))))
						{
							position++;
						}
					}
					string number = text.Substring(start, position - start);
					return new Token(TokenType.Number, -1, number, number, start);
				}
				if (char.IsLetter(c) || c == '_' || c == '$' || c == '@')
				{
					while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_' || text[position] == '$' || text[position] == '@'))
					{
						position++;
					}
					string word = text.Substring(start, position - start);
					int id = keywords == null ? -1 : keywords.GetId(word);
					if (id >= 0)
					{
						return new Token(TokenType.Keyword, id, word, word.ToUpperInvariant(), start);
					}
					return new Token(TokenType.Identifier, -1, word, word, start);
				}
				if (symbols != null)
				{
					for (int length = Math.Min(symbols.MaxLength, text.Length - position); length > 0; length--)
					{
						string candidate = text.Substring(position, length);
						int id = symbols.GetId(candidate);
						if (id >= 0)
						{
							position += length;
							return new Token(TokenType.Symbol, id, candidate, candidate, start);
						}
					}
				}
				position++;
				if ((behavior & LexerBehavior.RaiseExceptionOnErrors) != 0 && char.IsControl(c))
				{
					throw new FormatException("Unexpected character at " + start + ".");
				}
				string unknown = c.ToString();
				return new Token(TokenType.Unknown, -1, unknown, unknown, start);
			}
			return new Token(TokenType.EndOfStream, -1, string.Empty, null, position);
		}

		private char Peek(int offset)
		{
			int index = position + offset;
			return index < text.Length ? text[index] : '\0';
		}

		private string ReadQuoted(char quote)
		{
			StringBuilder value = new StringBuilder();
			position++;
			while (position < text.Length)
			{
				char c = text[position];
				if (c == '\\' && quote == '\'' && position + 1 < text.Length)
				{
					value.Append(text[position + 1]);
					position += 2;
					continue;
				}
				if (c == quote)
				{
					if (Peek(1) == quote)
					{
						value.Append(quote);
						position += 2;
						continue;
					}
					position++;
					return value.ToString();
				}
				value.Append(c);
				position++;
			}
			if ((behavior & LexerBehavior.RaiseExceptionOnErrors) != 0)
			{
				throw new FormatException("Unclosed quote.");
			}
			return value.ToString();
		}
	}

	/// <summary>
	/// MySQL keyword and symbol tables. Symbol ids: ")" 1007, "(" 1008.
	/// </summary>
	public static class SqlLexem
	{
		public static readonly SymbolTable Symbols = new SymbolTable(new Dictionary<string, int>
		{
			{ ",", 1001 }, { ".", 1002 }, { ";", 1003 }, { "=", 1004 }, { "*", 1005 }, { "+", 1006 }, { ")", 1007 }, { "(", 1008 },
			{ "-", 1009 }, { "/", 1010 }, { "<", 1011 }, { ">", 1012 }, { "<=", 1013 }, { ">=", 1014 }, { "<>", 1015 }, { "!=", 1016 },
			{ ":=", 1017 }, { "%", 1018 }, { "&", 1019 }, { "|", 1020 }, { "^", 1021 }, { "~", 1022 }, { "!", 1023 }, { "<=>", 1024 },
			{ "||", 1025 }, { "&&", 1026 }, { "<<", 1027 }, { ">>", 1028 }, { ":", 1029 }, { "?", 1030 }
		});

		public static readonly KeywordTable Keywords = CreateKeywords();

		private static KeywordTable CreateKeywords()
		{
			Dictionary<string, int> keywords = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			foreach (KeyValuePair<string, int> pair in Devart.SytaTor.LanguageService.SqlKeywords.All)
			{
				keywords[pair.Key] = pair.Value;
			}
			return new KeywordTable(keywords);
		}
	}
}
