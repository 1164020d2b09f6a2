// Stand-in for the maker's SQL language service (Devart.SytaTor.LanguageService): a plain SQL
// tokenizer (keywords, identifiers, quoted names, strings, numbers, comments, operators) with token
// numbers, token categories and colours for syntax highlighting, and script-option values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace Devart.SytaTor.LanguageService
{
	/// <summary>
	/// Token numbers. Values below 100 are token classes (also indexes into the colour list);
	/// keywords have numbers from 100 up. The seven keywords that the MySQL column reader (ColumnsLoader) compares
	/// tokens with keep fixed numbers: AUTO_INCREMENT 126, CURRENT_TIMESTAMP 293, ON 948, PERSISTENT 998,
	/// STORED 1329, UPDATE 1435, VIRTUAL 1471.
	/// </summary>
	public enum SqlTokenType
	{
		EndOfFile = -1,
		Unknown = 0,
		Whitespace = 1,
		Comment = 2,
		Identifier = 3,
		Variable = 4,
		Assign = 5,
		Comma = 6,
		Dot = 7,
		OpenParenthesis = 8,
		CloseParenthesis = 9,
		Semicolon = 10,
		Operator = 11,
		String = 16,
		Number = 17,

		AutoIncrement = 126,
		CurrentTimestamp = 293,
		On = 948,
		Persistent = 998,
		Stored = 1329,
		Update = 1435,
		Virtual = 1471,

		// Table options (create_options of information_schema.TABLES).
		MinRows = 2001,
		MaxRows,
		AvgRowLength,
		RowFormat,
		PackKeys,
		Checksum,
		TableChecksum,
		DelayKeyWrite,
		PageChecksum,
		Transactional,
		PageCompressed,
		Encrypted,
		TableEncrypted,
		EncryptionKeyId,
		StatsPersistent,
		StatsAutoRecalc,
		StatsSamplePages,
		TableType,
		TableName,
		Json,
		BlockSize,
		IetfQuotes,
		Compressed,
		Multiple,
		Header,
		SepChar,
		QCHAR,
		Quoted,
		ReadOnly,
		OPT_LIST,

		/// <summary>
		/// First number given to the other keywords of the keyword table.
		/// </summary>
		FirstGeneralKeyword = 3000
	}

	[Flags]
	public enum TokenCategory
	{
		Unknown = 0,
		Symbol = 1,
		Identifier = 2,
		Operator = 4,
		DataType = 8,
		Aggregate = 16,
		NumericFunction = 32,
		StringFunction = 64,
		DateFunction = 128,
		DDL = 256,
		Literal = 512,
		Comment = 1024
	}

	public struct TokenPosition
	{
		public TokenPosition(int x, int y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// Column (0-based).
		/// </summary>
		public int X;

		/// <summary>
		/// Line (0-based).
		/// </summary>
		public int Y;
	}

	public interface IToken
	{
		/// <summary>
		/// A SqlTokenType number (keywords: their keyword number).
		/// </summary>
		int Type { get; }

		/// <summary>
		/// The text as written; when whitespace is kept, it starts with the spaces before the token on
		/// its line.
		/// </summary>
		string Text { get; }

		bool IsEof { get; }

		TokenPosition Start { get; }

		TokenPosition End { get; }
	}

	public interface ISqlTokenSource
	{
		/// <summary>
		/// Moves to the next token; the end of the text gives one token with IsEof, then false.
		/// </summary>
		bool NextToken();

		IToken CurrentToken { get; }
	}

	public interface ITokenSourceProvider
	{
		/// <summary>
		/// Tokens of text; skipWhitespace leaves out comments and whitespace, otherwise the
		/// whitespace before a token on its line is kept in front of the token's text.
		/// </summary>
		ISqlTokenSource GetTokens(string text, bool skipWhitespace);

		ISqlTokenSource ParseTokens(string text, bool skipWhitespace);
	}

	public interface ISyntaxSchema
	{
		bool IsKeyword(int token);

		bool IsFunction(int token, bool includeKeywordFunctions);

		TokenCategory GetTokenCategories(int token);

		/// <summary>
		/// The number of a keyword or symbol ("UPDATE", ","); -1 when unknown.
		/// </summary>
		int GetTokenNumber(string text, int context);
	}

	/// <summary>
	/// Colours by colour index (the colorer is also the list of its colours).
	/// </summary>
	public interface ISqlLexerStyleColorer
	{
		Color GetColorByToken(int token);
	}

	/// <summary>
	/// What differs between SQL dialects in tokenizing.
	/// </summary>
	public sealed class SqlDialect
	{
		public string IdentifierQuotes { get; set; }

		public string StringQuotes { get; set; }

		public bool HashComments { get; set; }

		/// <summary>
		/// MySQL and MariaDB: `names`, 'strings' and "strings", # comments.
		/// </summary>
		public static readonly SqlDialect MySql = new SqlDialect { IdentifierQuotes = "`", StringQuotes = "'\"", HashComments = true };

		/// <summary>
		/// MySQL with ANSI_QUOTES: "names" too.
		/// </summary>
		public static readonly SqlDialect MySqlAnsiQuotes = new SqlDialect { IdentifierQuotes = "`\"", StringQuotes = "'", HashComments = true };

		/// <summary>
		/// Standard SQL (Oracle, SQL Server): "names", 'strings'; SQL Server's [names] too.
		/// </summary>
		public static readonly SqlDialect Ansi = new SqlDialect { IdentifierQuotes = "\"[", StringQuotes = "'", HashComments = false };
	}

	/// <summary>
	/// The keyword table shared by the tokenizer, the syntax schema and the column-type lexer.
	/// </summary>
	public static class SqlKeywords
	{
		private static readonly Dictionary<string, int> numbers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		private static readonly Dictionary<int, string> texts = new Dictionary<int, string>();
		private static readonly Dictionary<int, TokenCategory> categories = new Dictionary<int, TokenCategory>();
		private static readonly HashSet<int> functions = new HashSet<int>();

		private static readonly string[] DataTypes =
		{
			"BIT", "TINYINT", "SMALLINT", "MEDIUMINT", "INT", "INTEGER", "BIGINT", "DECIMAL", "DEC", "NUMERIC", "FIXED", "FLOAT",
			"DOUBLE", "REAL", "BOOL", "BOOLEAN", "DATE", "DATETIME", "TIMESTAMP", "TIME", "YEAR", "CHAR", "VARCHAR", "NCHAR",
			"NVARCHAR", "BINARY", "VARBINARY", "TINYBLOB", "BLOB", "MEDIUMBLOB", "LONGBLOB", "TINYTEXT", "TEXT", "MEDIUMTEXT",
			"LONGTEXT", "ENUM", "SET", "JSON", "GEOMETRY", "POINT", "LINESTRING", "POLYGON", "MULTIPOINT", "MULTILINESTRING",
			"MULTIPOLYGON", "GEOMETRYCOLLECTION", "UUID", "INET4", "INET6", "SERIAL", "NUMBER", "VARCHAR2", "NVARCHAR2", "CLOB",
			"NCLOB", "RAW", "LONG", "ROWID", "UNSIGNED", "ZEROFILL", "SIGNED", "PRECISION", "VARYING", "CHARACTER"
		};

		private static readonly string[] Aggregates = { "AVG", "COUNT", "GROUP_CONCAT", "MAX", "MIN", "SUM", "STD", "STDDEV", "VARIANCE", "BIT_AND", "BIT_OR", "BIT_XOR", "JSON_ARRAYAGG", "JSON_OBJECTAGG", "LISTAGG" };

		private static readonly string[] NumericFunctions = { "ABS", "CEIL", "CEILING", "FLOOR", "ROUND", "TRUNCATE", "MOD", "POW", "POWER", "SQRT", "RAND", "SIGN", "EXP", "LN", "LOG", "LOG10", "GREATEST", "LEAST", "CAST", "CONVERT", "COALESCE", "IFNULL", "NULLIF", "NVL", "IF" };

		private static readonly string[] StringFunctions = { "CONCAT", "CONCAT_WS", "SUBSTRING", "SUBSTR", "LENGTH", "CHAR_LENGTH", "UPPER", "LOWER", "UCASE", "LCASE", "TRIM", "LTRIM", "RTRIM", "REPLACE", "LEFT", "RIGHT", "LPAD", "RPAD", "INSTR", "LOCATE", "FORMAT", "REVERSE", "HEX", "UNHEX", "MD5", "SHA1", "SHA2" };

		private static readonly string[] DateFunctions = { "NOW", "CURDATE", "CURTIME", "SYSDATE", "DATE_ADD", "DATE_SUB", "DATEDIFF", "DATE_FORMAT", "STR_TO_DATE", "UNIX_TIMESTAMP", "FROM_UNIXTIME", "UTC_TIMESTAMP", "EXTRACT", "CURRENT_DATE", "CURRENT_TIME" };

		private static readonly string[] Ddl = { "CREATE", "ALTER", "DROP", "TRUNCATE", "RENAME", "TABLE", "VIEW", "PROCEDURE", "FUNCTION", "TRIGGER", "EVENT", "INDEX", "DATABASE", "SCHEMA", "SEQUENCE", "GRANT", "REVOKE", "COMMENT" };

		private static readonly string[] General =
		{
			"ACTION", "ADD", "AFTER", "ALGORITHM", "ALL", "AND", "ANY", "AS", "ASC", "AT", "BEFORE", "BEGIN", "BETWEEN", "BODY", "BOTH",
			"BY", "CALL", "CASCADE", "CASCADED", "CASE", "CHECK", "CLOSE", "COLLATE", "COLUMN", "COLUMNS", "COMMIT", "COMPLETION",
			"CONDITION", "CONSTRAINT", "CONTAINS", "CONTINUE", "CROSS", "CURRENT_USER", "CURSOR", "DATA", "DECLARE", "DEFAULT",
			"DEFINER", "DELETE", "DESC", "DETERMINISTIC", "DISABLE", "DISTINCT", "DO", "EACH", "ELSE", "ELSEIF", "ENABLE", "END",
			"ENDS", "ENGINE", "ESCAPE", "EVERY", "EXISTS", "EXIT", "FALSE", "FETCH", "FOLLOWS", "FOR", "FOREIGN", "FROM", "FULL",
			"GENERATED", "GROUP", "HANDLER", "HAVING", "IN", "INNER", "INOUT", "INSERT", "INTERVAL", "INTO", "INVOKER", "IS",
			"ITERATE", "JOIN", "KEY", "LANGUAGE", "LEAVE", "LIKE", "LIMIT", "LOCAL", "LOOP", "MERGE", "MODIFIES", "NATURAL", "NO",
			"NOT", "NULL", "OF", "OFFSET", "OPEN", "OPTION", "OR", "ORDER", "OUT", "OUTER", "PARTITION", "PRECEDES", "PRESERVE",
			"PRIMARY", "READS", "REFERENCES", "REPEAT", "RESIGNAL", "RETURN", "RETURNS", "ROLLBACK", "ROW", "SCHEDULE",
			"SECURITY", "SELECT", "SIGNAL", "SQL", "SQLEXCEPTION", "SQLSTATE", "SQLWARNING", "START", "STARTS", "TEMPTABLE",
			"THEN", "TO", "TRUE", "UNDEFINED", "UNION", "UNIQUE", "UNTIL", "USING", "VALUES", "WHEN", "WHERE", "WHILE", "WITH",
			"COLLATION", "CHARSET", "CHARACTER_SET", "COMPRESSION", "LOCK", "FORCE", "USE", "IGNORE", "DUPLICATE", "ROWS",
			"BTREE", "HASH", "FULLTEXT", "SPATIAL", "INVISIBLE", "VISIBLE", "AUTHID", "PACKAGE", "TYPE", "IMMEDIATE", "EXECUTE",
			"PRAGMA", "RAISE", "EXCEPTION", "OTHERS", "NOCOPY", "EXTERNAL"
		};

		private static readonly Dictionary<string, SqlTokenType> Fixed = new Dictionary<string, SqlTokenType>(StringComparer.OrdinalIgnoreCase)
		{
			{ "AUTO_INCREMENT", SqlTokenType.AutoIncrement },
			{ "CURRENT_TIMESTAMP", SqlTokenType.CurrentTimestamp },
			{ "ON", SqlTokenType.On },
			{ "PERSISTENT", SqlTokenType.Persistent },
			{ "STORED", SqlTokenType.Stored },
			{ "UPDATE", SqlTokenType.Update },
			{ "VIRTUAL", SqlTokenType.Virtual },
			{ "MIN_ROWS", SqlTokenType.MinRows },
			{ "MAX_ROWS", SqlTokenType.MaxRows },
			{ "AVG_ROW_LENGTH", SqlTokenType.AvgRowLength },
			{ "ROW_FORMAT", SqlTokenType.RowFormat },
			{ "PACK_KEYS", SqlTokenType.PackKeys },
			{ "CHECKSUM", SqlTokenType.Checksum },
			{ "TABLE_CHECKSUM", SqlTokenType.TableChecksum },
			{ "DELAY_KEY_WRITE", SqlTokenType.DelayKeyWrite },
			{ "PAGE_CHECKSUM", SqlTokenType.PageChecksum },
			{ "TRANSACTIONAL", SqlTokenType.Transactional },
			{ "PAGE_COMPRESSED", SqlTokenType.PageCompressed },
			{ "ENCRYPTED", SqlTokenType.Encrypted },
			{ "TABLE_ENCRYPTED", SqlTokenType.TableEncrypted },
			{ "ENCRYPTION_KEY_ID", SqlTokenType.EncryptionKeyId },
			{ "STATS_PERSISTENT", SqlTokenType.StatsPersistent },
			{ "STATS_AUTO_RECALC", SqlTokenType.StatsAutoRecalc },
			{ "STATS_SAMPLE_PAGES", SqlTokenType.StatsSamplePages },
			{ "TABLE_TYPE", SqlTokenType.TableType },
			{ "TABNAME", SqlTokenType.TableName },
			{ "FILE_NAME", SqlTokenType.Json },
			{ "BLOCK_SIZE", SqlTokenType.BlockSize },
			{ "IETF_QUOTES", SqlTokenType.IetfQuotes },
			{ "COMPRESSED", SqlTokenType.Compressed },
			{ "COMPRESS", SqlTokenType.Compressed },
			{ "MULTIPLE", SqlTokenType.Multiple },
			{ "HEADER", SqlTokenType.Header },
			{ "SEP_CHAR", SqlTokenType.SepChar },
			{ "QCHAR", SqlTokenType.QCHAR },
			{ "QUOTED", SqlTokenType.Quoted },
			{ "READONLY", SqlTokenType.ReadOnly },
			{ "OPTION_LIST", SqlTokenType.OPT_LIST }
		};

		static SqlKeywords()
		{
			foreach (var pair in Fixed)
			{
				Add(pair.Key, (int)pair.Value, TokenCategory.Unknown);
			}
			int next = (int)SqlTokenType.FirstGeneralKeyword;
			Func<string, TokenCategory, int> add = (text, category) =>
			{
				int number;
				if (!numbers.TryGetValue(text, out number))
				{
					number = next++;
					Add(text, number, category);
				}
				else
				{
					categories[number] |= category;
				}
				return number;
			};
			foreach (string text in DataTypes)
			{
				add(text, TokenCategory.DataType);
			}
			foreach (string text in Aggregates)
			{
				functions.Add(add(text, TokenCategory.Aggregate));
			}
			foreach (string text in NumericFunctions)
			{
				functions.Add(add(text, TokenCategory.NumericFunction));
			}
			foreach (string text in StringFunctions)
			{
				functions.Add(add(text, TokenCategory.StringFunction));
			}
			foreach (string text in DateFunctions)
			{
				functions.Add(add(text, TokenCategory.DateFunction));
			}
			foreach (string text in Ddl)
			{
				add(text, TokenCategory.DDL);
			}
			foreach (string text in General)
			{
				add(text, TokenCategory.Unknown);
			}
			// CURRENT_TIMESTAMP is also a date function.
			functions.Add((int)SqlTokenType.CurrentTimestamp);
			categories[(int)SqlTokenType.CurrentTimestamp] |= TokenCategory.DateFunction;
		}

		private static void Add(string text, int number, TokenCategory category)
		{
			numbers[text] = number;
			if (!texts.ContainsKey(number))
			{
				texts[number] = text.ToUpperInvariant();
			}
			TokenCategory existing;
			categories[number] = categories.TryGetValue(number, out existing) ? existing | category : category;
		}

		/// <summary>
		/// The keyword number of a word; -1 when it is no keyword.
		/// </summary>
		public static int GetNumber(string word)
		{
			int number;
			return word != null && numbers.TryGetValue(word, out number) ? number : -1;
		}

		public static bool IsKeyword(int number)
		{
			return texts.ContainsKey(number);
		}

		public static TokenCategory GetCategories(int number)
		{
			TokenCategory category;
			return categories.TryGetValue(number, out category) ? category : TokenCategory.Unknown;
		}

		public static bool IsFunction(int number)
		{
			return functions.Contains(number);
		}

		public static IEnumerable<KeyValuePair<string, int>> All
		{
			get { return numbers; }
		}
	}

	public sealed class SqlToken : IToken
	{
		public SqlToken(int type, string text, TokenPosition start, TokenPosition end)
		{
			Type = type;
			Text = text;
			Start = start;
			End = end;
		}

		public int Type { get; private set; }

		public string Text { get; private set; }

		public bool IsEof
		{
			get { return Type == (int)SqlTokenType.EndOfFile; }
		}

		public TokenPosition Start { get; private set; }

		public TokenPosition End { get; private set; }

		public override string ToString()
		{
			return Text;
		}
	}

	/// <summary>
	/// Reads the tokens of a text one at a time.
	/// </summary>
	public sealed class SqlTokenSource : ISqlTokenSource
	{
		private readonly string text;
		private readonly SqlDialect dialect;
		private readonly bool skipWhitespace;
		private int position;
		private int line;
		private int column;
		private bool eofGiven;

		public SqlTokenSource(string text, SqlDialect dialect, bool skipWhitespace)
		{
			this.text = text ?? string.Empty;
			this.dialect = dialect ?? SqlDialect.MySql;
			this.skipWhitespace = skipWhitespace;
		}

		public IToken CurrentToken { get; private set; }

		public bool NextToken()
		{
			if (eofGiven)
			{
				return false;
			}
			StringBuilder leading = new StringBuilder();
			while (true)
			{
				if (position >= text.Length)
				{
					TokenPosition here = new TokenPosition(column, line);
					CurrentToken = new SqlToken((int)SqlTokenType.EndOfFile, string.Empty, here, here);
					eofGiven = true;
					return true;
				}
				char c = text[position];
				if (c == '\n' || c == '\r')
				{
					Advance(1);
					leading.Clear();
					continue;
				}
				if (char.IsWhiteSpace(c))
				{
					leading.Append(c);
					Advance(1);
					continue;
				}
				TokenPosition start = new TokenPosition(column, line);
				int begin = position;
				int type = ReadToken();
				string tokenText = text.Substring(begin, position - begin);
				TokenPosition end = new TokenPosition(column, line);
				if (type == (int)SqlTokenType.Comment && skipWhitespace)
				{
					leading.Clear();
					continue;
				}
				if (!skipWhitespace && leading.Length > 0)
				{
					tokenText = leading + tokenText;
					start = new TokenPosition(Math.Max(0, start.X - leading.Length), start.Y);
				}
				CurrentToken = new SqlToken(type, tokenText, start, end);
				return true;
			}
		}

		private void Advance(int count)
		{
			for (int i = 0; i < count && position < text.Length; i++)
			{
				char c = text[position++];
				if (c == '\n')
				{
					line++;
					column = 0;
				}
				else if (c == '\r')
				{
					if (position < text.Length && text[position] == '\n')
					{
						continue;
					}
					line++;
					column = 0;
				}
				else
				{
					column++;
				}
			}
		}

		private char Peek(int offset)
		{
			int index = position + offset;
			return index < text.Length ? text[index] : '\0';
		}

		private int ReadToken()
		{
			char c = text[position];
			// Comments.
			if ((c == '-' && Peek(1) == '-' && (Peek(2) == ' ' || Peek(2) == '\t' || Peek(2) == '\0' || Peek(2) == '\n' || Peek(2) == '\r' || !dialect.HashComments)) || (c == '#' && dialect.HashComments))
			{
				while (position < text.Length && text[position] != '\n' && text[position] != '\r')
				{
					Advance(1);
				}
				return (int)SqlTokenType.Comment;
			}
			if (c == '/' && Peek(1) == '*')
			{
				Advance(2);
				while (position < text.Length && !(text[position] == '*' && Peek(1) == '/'))
				{
					Advance(1);
				}
				Advance(2);
				return (int)SqlTokenType.Comment;
			}
			// Quoted names and strings.
			if (dialect.IdentifierQuotes.IndexOf(c) >= 0)
			{
				ReadQuoted(c == '[' ? ']' : c);
				return (int)SqlTokenType.Identifier;
			}
			if (dialect.StringQuotes.IndexOf(c) >= 0)
			{
				ReadQuoted(c);
				return (int)SqlTokenType.String;
			}
			if ((c == 'N' || c == 'n' || c == 'X' || c == 'x' || c == 'B' || c == 'b') && Peek(1) == '\'')
			{
				Advance(1);
				ReadQuoted('\'');
				return (int)SqlTokenType.String;
			}
			// Numbers.
			if (char.IsDigit(c) || (c == '.' && char.IsDigit(Peek(1))))
			{
				if (c == '0' && (Peek(1) == 'x' || Peek(1) == 'X'))
				{
					Advance(2);
					while (position < text.Length && Uri.IsHexDigit(text[position]))
					{
						Advance(1);
					}
					return (int)SqlTokenType.Number;
				}
				while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
				{
					Advance(1);
				}
				if (position < text.Length && (text[position] == 'e' || text[position] == 'E') && (char.IsDigit(Peek(1)) || ((Peek(1) == '+' || Peek(1) == '-') && char.IsDigit(Peek(2)))))
				{
					Advance(2);
					while (position < text.Length && char.IsDigit(text[position]))
					{
						Advance(1);
					}
				}
				if (position < text.Length && IsWordChar(text[position]))
				{
					// A name that starts with digits (1abc).
					while (position < text.Length && IsWordChar(text[position]))
					{
						Advance(1);
					}
					return (int)SqlTokenType.Identifier;
				}
				return (int)SqlTokenType.Number;
			}
			// Variables.
			if (c == '@' || (c == ':' && IsWordChar(Peek(1))))
			{
				Advance(1);
				if (Peek(0) == '@')
				{
					Advance(1);
				}
				if (position < text.Length && dialect.IdentifierQuotes.IndexOf(text[position]) >= 0)
				{
					ReadQuoted(text[position]);
				}
				else if (position < text.Length && dialect.StringQuotes.IndexOf(text[position]) >= 0)
				{
					ReadQuoted(text[position]);
				}
				else
				{
					while (position < text.Length && (IsWordChar(text[position]) || text[position] == '.'))
					{
						Advance(1);
					}
				}
				return (int)SqlTokenType.Variable;
			}
			// Words.
			if (IsWordChar(c))
			{
				int begin = position;
				while (position < text.Length && IsWordChar(text[position]))
				{
					Advance(1);
				}
				int number = SqlKeywords.GetNumber(text.Substring(begin, position - begin));
				return number >= 0 ? number : (int)SqlTokenType.Identifier;
			}
			// Symbols and operators.
			switch (c)
			{
				case ',':
					Advance(1);
					return (int)SqlTokenType.Comma;
				case '.':
					Advance(1);
					return (int)SqlTokenType.Dot;
				case '(':
					Advance(1);
					return (int)SqlTokenType.OpenParenthesis;
				case ')':
					Advance(1);
					return (int)SqlTokenType.CloseParenthesis;
				case ';':
					Advance(1);
					return (int)SqlTokenType.Semicolon;
				case '=':
					Advance(1);
					return (int)SqlTokenType.Assign;
			}
			string[] operators = { "<=>", ":=", "<=", ">=", "<>", "!=", "||", "&&", "<<", ">>", "->>", "->" };
			foreach (string op in operators)
			{
				if (string.CompareOrdinal(text, position, op, 0, op.Length) == 0)
				{
					Advance(op.Length);
					return op == ":=" ? (int)SqlTokenType.Assign : (int)SqlTokenType.Operator;
				}
			}
			Advance(1);
			return "+-*/%<>!~^&|?:".IndexOf(c) >= 0 ? (int)SqlTokenType.Operator : (int)SqlTokenType.Unknown;
		}

		private void ReadQuoted(char quote)
		{
			char close = quote;
			Advance(1);
			while (position < text.Length)
			{
				char c = text[position];
				if (c == '\\' && quote != '`' && quote != '"' && quote != ']' && dialect.HashComments)
				{
					Advance(2);
					continue;
				}
				if (c == close)
				{
					if (Peek(1) == close)
					{
						Advance(2);
						continue;
					}
					Advance(1);
					return;
				}
				Advance(1);
			}
		}

		private static bool IsWordChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_' || c == '$';
		}
	}

	public class SqlTokenSourceProvider : ITokenSourceProvider
	{
		private readonly SqlDialect dialect;

		public SqlTokenSourceProvider()
			: this(SqlDialect.MySql)
		{
		}

		public SqlTokenSourceProvider(SqlDialect dialect)
		{
			this.dialect = dialect;
		}

		public ISqlTokenSource GetTokens(string text, bool skipWhitespace)
		{
			return new SqlTokenSource(text, dialect, skipWhitespace);
		}

		public ISqlTokenSource ParseTokens(string text, bool skipWhitespace)
		{
			return new SqlTokenSource(text, dialect, skipWhitespace);
		}
	}

	public class SqlSyntaxSchema : ISyntaxSchema
	{
		public bool IsKeyword(int token)
		{
			return SqlKeywords.IsKeyword(token);
		}

		public bool IsFunction(int token, bool includeKeywordFunctions)
		{
			return SqlKeywords.IsFunction(token);
		}

		public TokenCategory GetTokenCategories(int token)
		{
			switch ((SqlTokenType)token)
			{
				case SqlTokenType.Identifier:
				case SqlTokenType.Variable:
					return TokenCategory.Identifier;
				case SqlTokenType.Comma:
				case SqlTokenType.Dot:
				case SqlTokenType.OpenParenthesis:
				case SqlTokenType.CloseParenthesis:
				case SqlTokenType.Semicolon:
					return TokenCategory.Symbol;
				case SqlTokenType.Assign:
				case SqlTokenType.Operator:
					return TokenCategory.Operator;
				case SqlTokenType.String:
				case SqlTokenType.Number:
					return TokenCategory.Literal;
				case SqlTokenType.Comment:
					return TokenCategory.Comment;
			}
			return SqlKeywords.GetCategories(token);
		}

		public int GetTokenNumber(string text, int context)
		{
			switch (text)
			{
				case ",":
					return (int)SqlTokenType.Comma;
				case ".":
					return (int)SqlTokenType.Dot;
				case "(":
					return (int)SqlTokenType.OpenParenthesis;
				case ")":
					return (int)SqlTokenType.CloseParenthesis;
				case ";":
					return (int)SqlTokenType.Semicolon;
				case "=":
				case ":=":
					return (int)SqlTokenType.Assign;
			}
			return SqlKeywords.GetNumber(text);
		}
	}

	/// <summary>
	/// Colours of the token classes by index: 0 plain, 2 comment, 14 keyword, 15 name, 16 string,
	/// 17 number, 45 built-in function keyword, 46 function, 50 data type.
	/// </summary>
	public class SqlLexerStyleColorer : List<Color>, ISqlLexerStyleColorer
	{
		public SqlLexerStyleColorer()
		{
			for (int i = 0; i < 60; i++)
			{
				Add(Color.Black);
			}
			this[2] = Color.Green;
			this[14] = Color.Blue;
			this[15] = Color.Black;
			this[16] = Color.Red;
			this[17] = Color.DarkCyan;
			this[45] = Color.Magenta;
			this[46] = Color.DarkMagenta;
			this[50] = Color.Blue;
		}

		public Color GetColorByToken(int token)
		{
			return token >= 0 && token < Count ? this[token] : Color.Black;
		}
	}
}

namespace Devart.SytaTor.LanguageService.Lexer
{
	using Devart.SytaTor.LanguageService;

	/// <summary>
	/// Resolves the tokenizer parts for a server: MySQL text unless the server runs with
	/// ANSI_QUOTES (sql_mode given).
	/// </summary>
	public static class SqlLexerFactory
	{
		public static ITokenSourceProvider CreateTokenSourceProvider(string sqlMode)
		{
			bool ansi = !string.IsNullOrEmpty(sqlMode) && sqlMode.IndexOf("ANSI_QUOTES", StringComparison.OrdinalIgnoreCase) >= 0;
			return new SqlTokenSourceProvider(ansi ? SqlDialect.MySqlAnsiQuotes : SqlDialect.MySql);
		}
	}
}

namespace Devart.Shell
{
	using System.Collections.Generic;

	/// <summary>
	/// Options of script generation and comparison, by name.
	/// </summary>
	public interface ISchemaComparisonOptions
	{
		void SetValue(string name, object value);

		bool IsOptionSupported(string name);

		void RegisterOptionGroup(object optionGroup);
	}

	public class SchemaComparisonOptions : ISchemaComparisonOptions
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private readonly List<object> groups = new List<object>();

		public void SetValue(string name, object value)
		{
			values[name] = value;
		}

		public bool IsOptionSupported(string name)
		{
			return values.ContainsKey(name);
		}

		public void RegisterOptionGroup(object optionGroup)
		{
			groups.Add(optionGroup);
		}

		public IEnumerable<object> OptionGroups
		{
			get { return groups; }
		}
	}
}
