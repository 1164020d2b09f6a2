// Stand-in for the maker's schema-object name converter (Devart.SytaTor.ISchemaObjectNameConverter):
// quoting, unquoting, splitting and joining object names; the MySQL one quotes with backticks and
// writes string literals with single quotes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Devart.SytaTor
{
	[Flags]
	public enum ValidateOptions
	{
		/// <summary>
		/// Quote the name when it needs quotes.
		/// </summary>
		Default = 0,
		/// <summary>
		/// The same, with the fewest quotes.
		/// </summary>
		Optimal = 1,
		/// <summary>
		/// The name as the server's information schema stores it: unquoted.
		/// </summary>
		InformationSchemaCase = 2,
		/// <summary>
		/// Always quote.
		/// </summary>
		Protective = 4
	}

	public enum SchemaObjectNameFormat
	{
		/// <summary>
		/// Parts quoted when they need it.
		/// </summary>
		Default,
		/// <summary>
		/// Every part quoted.
		/// </summary>
		Protective
	}

	public interface ISchemaObjectNameConverter
	{
		/// <summary>
		/// Doubles the string quote character, for text put between string quotes.
		/// </summary>
		string DoubleStringQuote(string text);

		/// <summary>
		/// A string literal without its quotes ('it''s' gives it's); other text is returned as is.
		/// </summary>
		string ClearStringQuotes(string text);

		/// <summary>
		/// An identifier without its quotes (`a``b` gives a`b); other text is returned as is.
		/// </summary>
		string ClearQuotes(string text);

		bool IsQuoted(string text);

		/// <summary>
		/// A name that can be written in SQL (quoted when needed); a name already made of quoted
		/// parts is kept.
		/// </summary>
		string Validate(string name);

		string Validate(string name, ValidateOptions options);

		/// <summary>
		/// Joins parts into a qualified name ("db.table"); null or empty parts are left out.
		/// </summary>
		string Build(params string[] parts);

		string Build(SchemaObjectNameFormat format, params string[] parts);

		/// <summary>
		/// Splits a qualified name at dots outside quotes; clearQuotes removes the parts' quotes,
		/// removeEmpty drops empty parts.
		/// </summary>
		string[] Split(string name, bool clearQuotes, bool removeEmpty);
	}

	/// <summary>
	/// Name converter for a dialect with one identifier quote and one string quote.
	/// </summary>
	public class SchemaObjectNameConverter : ISchemaObjectNameConverter
	{
		private readonly char identifierQuote;
		private readonly char stringQuote;
		private readonly bool upperCaseUnquoted;
		private readonly HashSet<string> reservedWords;

		public SchemaObjectNameConverter(char identifierQuote, char stringQuote, bool upperCaseUnquoted, IEnumerable<string> reservedWords)
		{
			this.identifierQuote = identifierQuote;
			this.stringQuote = stringQuote;
			this.upperCaseUnquoted = upperCaseUnquoted;
			this.reservedWords = new HashSet<string>(reservedWords ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
		}

		public string DoubleStringQuote(string text)
		{
			if (text == null)
			{
				return null;
			}
			return text.Replace(stringQuote.ToString(), new string(stringQuote, 2));
		}

		public string ClearStringQuotes(string text)
		{
			if (text == null || text.Length < 2 || text[0] != stringQuote || text[text.Length - 1] != stringQuote)
			{
				return text;
			}
			return text.Substring(1, text.Length - 2).Replace(new string(stringQuote, 2), stringQuote.ToString());
		}

		public bool IsQuoted(string text)
		{
			return text != null && text.Length >= 2 && text[0] == identifierQuote && text[text.Length - 1] == identifierQuote;
		}

		public string ClearQuotes(string text)
		{
			if (!IsQuoted(text))
			{
				return text;
			}
			return text.Substring(1, text.Length - 2).Replace(new string(identifierQuote, 2), identifierQuote.ToString());
		}

		public string Quote(string name)
		{
			if (name == null)
			{
				return null;
			}
			return identifierQuote + name.Replace(identifierQuote.ToString(), new string(identifierQuote, 2)) + identifierQuote;
		}

		/// <summary>
		/// A plain identifier: letters, digits, _ and $, not all digits, not a reserved word, and (for
		/// dialects that fold case) already in upper case.
		/// </summary>
		protected virtual bool NeedsQuotes(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return true;
			}
			bool allDigits = true;
			foreach (char c in name)
			{
				if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$'))
				{
					return true;
				}
				if (!char.IsDigit(c))
				{
					allDigits = false;
				}
			}
			if (allDigits || char.IsDigit(name[0]) && upperCaseUnquoted)
			{
				return true;
			}
			if (upperCaseUnquoted && name != name.ToUpperInvariant())
			{
				return true;
			}
			return reservedWords.Contains(name);
		}

		public string Validate(string name)
		{
			return Validate(name, ValidateOptions.Default);
		}

		public string Validate(string name, ValidateOptions options)
		{
			if (name == null)
			{
				return null;
			}
			if ((options & ValidateOptions.InformationSchemaCase) != 0)
			{
				// Stored form: a quoted name loses its quotes; an unquoted one is folded as the
				// server folds it.
				if (IsQuoted(name))
				{
					return ClearQuotes(name);
				}
				return upperCaseUnquoted ? name.ToUpperInvariant() : name;
			}
			if (name.IndexOf(identifierQuote) >= 0)
			{
				// Already made of quoted parts: each part is checked again.
				string[] parts = Split(name, true, false);
				return string.Join(".", parts.Select(p => ValidatePart(p, options)));
			}
			return ValidatePart(name, options);
		}

		private string ValidatePart(string part, ValidateOptions options)
		{
			if ((options & ValidateOptions.Protective) != 0 || NeedsQuotes(part))
			{
				return Quote(part);
			}
			return part;
		}

		public string Build(params string[] parts)
		{
			return Build(SchemaObjectNameFormat.Protective, parts);
		}

		public string Build(SchemaObjectNameFormat format, params string[] parts)
		{
			if (parts == null)
			{
				return string.Empty;
			}
			ValidateOptions options = format == SchemaObjectNameFormat.Protective ? ValidateOptions.Protective : ValidateOptions.Default;
			return string.Join(".", parts.Where(p => !string.IsNullOrEmpty(p)).Select(p => ValidatePart(p, options)));
		}

		public string[] Split(string name, bool clearQuotes, bool removeEmpty)
		{
			List<string> parts = new List<string>();
			if (name == null)
			{
				return parts.ToArray();
			}
			StringBuilder current = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if (c == identifierQuote)
				{
					if (quoted && i + 1 < name.Length && name[i + 1] == identifierQuote)
					{
						current.Append(c).Append(c);
						i++;
						continue;
					}
					quoted = !quoted;
					current.Append(c);
				}
				else if (c == '.' && !quoted)
				{
					parts.Add(current.ToString());
					current.Clear();
				}
				else
				{
					current.Append(c);
				}
			}
			parts.Add(current.ToString());
			IEnumerable<string> result = parts.Select(p => p.Trim());
			if (clearQuotes)
			{
				result = result.Select(ClearQuotes);
			}
			if (removeEmpty)
			{
				result = result.Where(p => p.Length > 0);
			}
			return result.ToArray();
		}
	}

	/// <summary>
	/// MySQL and MariaDB names: `backticks`, 'strings', case kept as written.
	/// </summary>
	public class MySqlNameConverter : SchemaObjectNameConverter
	{
		private static readonly string[] Reserved =
		{
			"ACCESSIBLE", "ADD", "ALL", "ALTER", "ANALYZE", "AND", "AS", "ASC", "ASENSITIVE", "BEFORE", "BETWEEN", "BIGINT",
			"BINARY", "BLOB", "BOTH", "BY", "CALL", "CASCADE", "CASE", "CHANGE", "CHAR", "CHARACTER", "CHECK", "COLLATE",
			"COLUMN", "CONDITION", "CONSTRAINT", "CONTINUE", "CONVERT", "CREATE", "CROSS", "CURRENT_DATE", "CURRENT_ROLE",
			"CURRENT_TIME", "CURRENT_TIMESTAMP", "CURRENT_USER", "CURSOR", "DATABASE", "DATABASES", "DAY_HOUR",
			"DAY_MICROSECOND", "DAY_MINUTE", "DAY_SECOND", "DEC", "DECIMAL", "DECLARE", "DEFAULT", "DELAYED", "DELETE",
			"DESC", "DESCRIBE", "DETERMINISTIC", "DISTINCT", "DISTINCTROW", "DIV", "DOUBLE", "DROP", "DUAL", "EACH", "ELSE",
			"ELSEIF", "ENCLOSED", "ESCAPED", "EXCEPT", "EXISTS", "EXIT", "EXPLAIN", "FALSE", "FETCH", "FLOAT", "FOR", "FORCE",
			"FOREIGN", "FROM", "FULLTEXT", "GENERATED", "GET", "GRANT", "GROUP", "HAVING", "HIGH_PRIORITY",
			"HOUR_MICROSECOND", "HOUR_MINUTE", "HOUR_SECOND", "IF", "IGNORE", "IN", "INDEX", "INFILE", "INNER", "INOUT",
			"INSENSITIVE", "INSERT", "INT", "INTEGER", "INTERSECT", "INTERVAL", "INTO", "IS", "ITERATE", "JOIN", "KEY", "KEYS",
			"KILL", "LEADING", "LEAVE", "LEFT", "LIKE", "LIMIT", "LINEAR", "LINES", "LOAD", "LOCALTIME", "LOCALTIMESTAMP",
			"LOCK", "LONG", "LONGBLOB", "LONGTEXT", "LOOP", "LOW_PRIORITY", "MATCH", "MEDIUMBLOB", "MEDIUMINT", "MEDIUMTEXT",
			"MINUTE_MICROSECOND", "MINUTE_SECOND", "MOD", "MODIFIES", "NATURAL", "NOT", "NO_WRITE_TO_BINLOG", "NULL",
			"NUMERIC", "OFFSET", "ON", "OPTIMIZE", "OPTION", "OPTIONALLY", "OR", "ORDER", "OUT", "OUTER", "OUTFILE", "OVER",
			"PARTITION", "PRECISION", "PRIMARY", "PROCEDURE", "PURGE", "RANGE", "READ", "READS", "REAL", "RECURSIVE",
			"REFERENCES", "REGEXP", "RELEASE", "RENAME", "REPEAT", "REPLACE", "REQUIRE", "RESIGNAL", "RESTRICT", "RETURN",
			"RETURNING", "REVOKE", "RIGHT", "RLIKE", "ROWS", "SCHEMA", "SCHEMAS", "SECOND_MICROSECOND", "SELECT", "SENSITIVE",
			"SEPARATOR", "SET", "SHOW", "SIGNAL", "SMALLINT", "SPATIAL", "SPECIFIC", "SQL", "SQLEXCEPTION", "SQLSTATE",
			"SQLWARNING", "SQL_BIG_RESULT", "SQL_CALC_FOUND_ROWS", "SQL_SMALL_RESULT", "SSL", "STARTING", "STRAIGHT_JOIN",
			"TABLE", "TERMINATED", "THEN", "TINYBLOB", "TINYINT", "TINYTEXT", "TO", "TRAILING", "TRIGGER", "TRUE", "UNDO",
			"UNION", "UNIQUE", "UNLOCK", "UNSIGNED", "UPDATE", "USAGE", "USE", "USING", "UTC_DATE", "UTC_TIME",
			"UTC_TIMESTAMP", "VALUES", "VARBINARY", "VARCHAR", "VARCHARACTER", "VARYING", "WHEN", "WHERE", "WHILE", "WINDOW",
			"WITH", "WRITE", "XOR", "YEAR_MONTH", "ZEROFILL"
		};

		public MySqlNameConverter()
			: base('`', '\'', false, Reserved)
		{
		}
	}
}
