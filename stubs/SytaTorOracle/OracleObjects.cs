// Stand-in for the maker's Oracle script-object helpers (Devart.SytaTor.DbObjects.Oracle): the
// source-text normaliser the source readers apply to dictionary text, the profile password-limit
// writer, and the Oracle keyword and symbol tables of the Devart.Common lexer (the view reader
// looks for WITH CHECK OPTION / WITH READ ONLY with them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Devart.Common;

namespace Devart.SytaTor.DbObjects.Oracle
{
	public static class OracleSourceObjectUtils
	{
		/// <summary>
		/// Dictionary source text as the documenter shows it: line breaks as CR LF, no NUL
		/// characters (LONG columns may end with one).
		/// </summary>
		public static string NormalizeSources(this string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text ?? string.Empty;
			}
			StringBuilder result = new StringBuilder(text.Length + 16);
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\0')
				{
					continue;
				}
				if (c == '\r')
				{
					result.Append("\r\n");
					if (i + 1 < text.Length && text[i + 1] == '\n')
					{
						i++;
					}
					continue;
				}
				if (c == '\n')
				{
					result.Append("\r\n");
					continue;
				}
				result.Append(c);
			}
			return result.ToString();
		}
	}

	public static class OracleProfile
	{
		private static readonly int[] DayFractions = { 24, 1440, 86400 };

		/// <summary>
		/// A password time limit (days) as CREATE PROFILE takes it: UNLIMITED and DEFAULT as they are,
		/// whole days as a number, a part of a day as a fraction of hours, minutes or seconds
		/// ("1/24" for .0416666667) when it is one, else the number with a leading zero.
		/// </summary>
		public static string GetCorrectPasswordValue(IServerInformation serverInformation, string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			string text = value.Trim();
			decimal days;
			if (!decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out days))
			{
				return text;
			}
			if (decimal.Truncate(days) == days)
			{
				return decimal.Truncate(days).ToString(CultureInfo.InvariantCulture);
			}
			foreach (int parts in DayFractions)
			{
				decimal count = days * parts;
				decimal rounded = Math.Round(count);
				if (rounded > 0 && Math.Abs(count - rounded) < 0.0001m)
				{
					return rounded.ToString(CultureInfo.InvariantCulture) + "/" + parts.ToString(CultureInfo.InvariantCulture);
				}
			}
			return days.ToString(CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Oracle SQL keywords and symbols for Devart.Common.Lexer. Keyword ids start at 3000 in the
	/// order below (WITH is 3010, the id the view reader looks for); symbol ids start at 1001.
	/// </summary>
	public static class OracleLexerTables
	{
		private static readonly string[] KeywordTexts =
		{
			"SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "AS", "ON", "JOIN", "UNION",
			"WITH", "CHECK", "READ", "ONLY", "OPTION", "CONSTRAINT", "ORDER", "BY", "GROUP", "HAVING",
			"DISTINCT", "ALL", "ANY", "SOME", "IN", "IS", "NULL", "LIKE", "BETWEEN", "EXISTS",
			"CASE", "WHEN", "THEN", "ELSE", "END", "INNER", "OUTER", "LEFT", "RIGHT", "FULL",
			"CROSS", "NATURAL", "USING", "INTERSECT", "MINUS", "CONNECT", "START", "PRIOR", "LEVEL", "ROWNUM",
			"CREATE", "OR", "REPLACE", "FORCE", "NOFORCE", "VIEW", "TABLE", "INDEX", "SEQUENCE", "SYNONYM",
			"PACKAGE", "BODY", "PROCEDURE", "FUNCTION", "TRIGGER", "TYPE", "OBJECT", "DEFAULT", "INSERT", "UPDATE",
			"DELETE", "INTO", "VALUES", "SET", "FOR", "OF", "EACH", "ROW", "BEFORE", "AFTER",
			"INSTEAD", "BEGIN", "DECLARE", "EXCEPTION", "RETURN", "RETURNING", "IF", "LOOP", "WHILE", "EXIT",
			"COMMENT", "GRANT", "REVOKE", "TO", "PUBLIC", "PRIMARY", "FOREIGN", "KEY", "REFERENCES", "UNIQUE",
			"ENABLE", "DISABLE", "VALIDATE", "NOVALIDATE", "RELY", "NORELY", "EDITIONING", "EDITIONABLE", "NONEDITIONABLE", "SHARING",
			"FETCH", "FIRST", "NEXT", "ROWS", "OFFSET", "PERCENT", "TIES", "PIVOT", "UNPIVOT", "MODEL",
			"DUAL", "SYSDATE", "SYSTIMESTAMP", "USER", "CURRENT_DATE", "CURRENT_TIMESTAMP", "ROWID", "NOCYCLE", "NULLS", "LAST",
			"ASC", "DESC", "MATERIALIZED", "LOG", "CLUSTER", "DATABASE", "LINK", "SCHEMA", "PARTITION", "SUBPARTITION"
		};

		private static readonly string[] SymbolTexts =
		{
			",", ".", ";", "=", "*", "+", ")", "(", "-", "/", "<", ">", "<=", ">=", "<>", "!=", ":=", "%", "||", ":", "@", "=>", "^=", "(+)"
		};

		public static readonly KeywordTable Keywords = CreateKeywords();

		public static readonly SymbolTable Symbols = CreateSymbols();

		private static KeywordTable CreateKeywords()
		{
			Dictionary<string, int> ids = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < KeywordTexts.Length; i++)
			{
				if (!ids.ContainsKey(KeywordTexts[i]))
				{
					ids.Add(KeywordTexts[i], 3000 + i);
				}
			}
			return new KeywordTable(ids);
		}

		private static SymbolTable CreateSymbols()
		{
			Dictionary<string, int> ids = new Dictionary<string, int>();
			for (int i = 0; i < SymbolTexts.Length; i++)
			{
				ids[SymbolTexts[i]] = 1001 + i;
			}
			return new SymbolTable(ids);
		}
	}
}
