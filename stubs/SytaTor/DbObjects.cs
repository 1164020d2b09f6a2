// Stand-in for the maker's MySQL script objects and parsers (Devart.SytaTor.DbObjects(.MySql),
// Devart.SytaTor.ScriptSupport.MySql) and its language-service entry points (ILanguageService,
// IDatabaseProviderService): parses CREATE VIEW texts, routine parameter lists and table options.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.DbObjects.MySql;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.DbObjects
{
	/// <summary>
	/// A routine parameter parsed from a parameter list.
	/// </summary>
	public class DbParameter
	{
		public string Name { get; set; }

		/// <summary>
		/// The type as written: "decimal(10,2)".
		/// </summary>
		public string DataType { get; set; }

		/// <summary>
		/// IN, OUT or INOUT.
		/// </summary>
		public string Direction { get; set; }
	}

	public abstract class DbObject : IDbObject
	{
		public string Name { get; set; }

		public string Schema { get; set; }

		public string FullName
		{
			get { return string.IsNullOrEmpty(Schema) ? Name : Schema + "." + Name; }
		}

		public abstract DbObjectType ObjectType { get; }

		string IDbObject.ObjectType
		{
			get { return DbObjectType.ToString(ObjectType, true); }
		}
	}
}

namespace Devart.SytaTor.DbObjects.MySql
{
	/// <summary>
	/// A view parsed from CREATE [ALGORITHM=..] [DEFINER=..] [SQL SECURITY ..] VIEW name AS select
	/// [WITH [CASCADED|LOCAL] CHECK OPTION].
	/// </summary>
	public class MySqlView : DbObject
	{
		public override DbObjectType ObjectType
		{
			get { return DbObjectType.View; }
		}

		public ViewAlgorithm Algorithm { get; set; }

		public string Definer { get; set; }

		public SqlSecurityMode Security { get; set; }

		public ViewCheckOption CheckOption { get; set; }

		/// <summary>
		/// The SELECT statement (without the check option clause).
		/// </summary>
		public string Sql { get; set; }
	}

	public static class MySqlProcedure
	{
		/// <summary>
		/// Parses a parameter list ("IN a INT, OUT b decimal(10,2)") into DbParameter items added to
		/// parameters. The other arguments (connection, owner, options) are not used.
		/// </summary>
		public static void ParseParamList(object connection, object owner, string paramList, IList parameters, object options)
		{
			if (string.IsNullOrWhiteSpace(paramList))
			{
				return;
			}
			foreach (string item in SplitTopLevel(paramList))
			{
				string text = item.Trim();
				if (text.Length == 0)
				{
					continue;
				}
				string direction = "IN";
				Match mode = Regex.Match(text, @"^(INOUT|IN|OUT)\s+", RegexOptions.IgnoreCase);
				if (mode.Success)
				{
					direction = mode.Groups[1].Value.ToUpperInvariant();
					text = text.Substring(mode.Length);
				}
				string name;
				if (text.StartsWith("`", StringComparison.Ordinal))
				{
					int close = text.IndexOf('`', 1);
					while (close >= 0 && close + 1 < text.Length && text[close + 1] == '`')
					{
						close = text.IndexOf('`', close + 2);
					}
					if (close < 0)
					{
						close = text.Length - 1;
					}
					name = text.Substring(1, close - 1).Replace("``", "`");
					text = text.Substring(close + 1);
				}
				else
				{
					Match word = Regex.Match(text, @"^\S+");
					name = word.Value;
					text = text.Substring(word.Length);
				}
				parameters.Add(new DbParameter { Name = name, DataType = text.Trim(), Direction = direction });
			}
		}

		internal static IEnumerable<string> SplitTopLevel(string text)
		{
			int depth = 0;
			char quote = '\0';
			StringBuilder current = new StringBuilder();
			foreach (char c in text)
			{
				if (quote != '\0')
				{
					if (c == quote)
					{
						quote = '\0';
					}
				}
				else if (c == '\'' || c == '"' || c == '`')
				{
					quote = c;
				}
				else if (c == '(')
				{
					depth++;
				}
				else if (c == ')')
				{
					depth--;
				}
				else if (c == ',' && depth == 0)
				{
					yield return current.ToString();
					current.Clear();
					continue;
				}
				current.Append(c);
			}
			yield return current.ToString();
		}
	}

	/// <summary>
	/// Parses CREATE statements of MySQL objects into script objects (views).
	/// </summary>
	public static class MySqlScriptParser
	{
		public static MySqlView ParseView(string text, bool ansiQuotes)
		{
			ISqlTokenSource tokens = new SqlTokenSource(text, ansiQuotes ? SqlDialect.MySqlAnsiQuotes : SqlDialect.MySql, true);
			List<IToken> list = new List<IToken>();
			while (tokens.NextToken() && !tokens.CurrentToken.IsEof)
			{
				list.Add(tokens.CurrentToken);
			}
			int viewIndex = list.FindIndex(t => IsWord(t, "VIEW"));
			if (list.Count == 0 || !IsWord(list[0], "CREATE") || viewIndex < 0)
			{
				return null;
			}
			MySqlView view = new MySqlView { Algorithm = ViewAlgorithm.Undefined, Security = SqlSecurityMode.Definer, CheckOption = ViewCheckOption.None };
			for (int i = 1; i < viewIndex; i++)
			{
				if (IsWord(list[i], "ALGORITHM") && i + 2 < viewIndex)
				{
					string value = list[i + 2].Text.ToUpperInvariant();
					view.Algorithm = value == "MERGE" ? ViewAlgorithm.Merge : value == "TEMPTABLE" ? ViewAlgorithm.TempTable : ViewAlgorithm.Undefined;
				}
				else if (IsWord(list[i], "DEFINER") && i + 2 < viewIndex)
				{
					// DEFINER=`user`@`host` or DEFINER=CURRENT_USER.
					StringBuilder definer = new StringBuilder();
					int j = i + 2;
					definer.Append(Unquote(list[j].Text));
					if (j + 1 < viewIndex && list[j + 1].Type == (int)SqlTokenType.Variable)
					{
						definer.Append('@').Append(Unquote(list[j + 1].Text.TrimStart('@')));
					}
					view.Definer = definer.ToString();
				}
				else if (IsWord(list[i], "SECURITY") && i + 1 < viewIndex)
				{
					view.Security = list[i + 1].Text.Equals("INVOKER", StringComparison.OrdinalIgnoreCase) ? SqlSecurityMode.Invoker : SqlSecurityMode.Definer;
				}
			}
			// Name: tokens after VIEW up to AS (possibly db.view or a column list).
			int asIndex = list.FindIndex(viewIndex + 1, t => IsWord(t, "AS"));
			if (asIndex < 0)
			{
				return null;
			}
			List<string> nameParts = new List<string>();
			for (int i = viewIndex + 1; i < asIndex; i++)
			{
				if (list[i].Type == (int)SqlTokenType.OpenParenthesis)
				{
					break;
				}
				if (list[i].Type != (int)SqlTokenType.Dot)
				{
					nameParts.Add(Unquote(list[i].Text));
				}
			}
			view.Name = nameParts.LastOrDefault();
			view.Schema = nameParts.Count > 1 ? nameParts[nameParts.Count - 2] : null;
			// Body: the text after AS, without a trailing WITH ... CHECK OPTION.
			IToken asToken = list[asIndex];
			int bodyStart = PositionOf(text, asToken.End);
			string body = bodyStart >= 0 && bodyStart <= text.Length ? text.Substring(bodyStart).Trim() : string.Empty;
			Match check = Regex.Match(body, @"\s+WITH\s+(CASCADED\s+|LOCAL\s+)?CHECK\s+OPTION\s*;?\s*$", RegexOptions.IgnoreCase);
			if (check.Success)
			{
				view.CheckOption = check.Groups[1].Value.Trim().Equals("LOCAL", StringComparison.OrdinalIgnoreCase) ? ViewCheckOption.Local : ViewCheckOption.Cascaded;
				body = body.Substring(0, check.Index).TrimEnd();
			}
			view.Sql = body.TrimEnd(';').TrimEnd();
			return view;
		}

		private static int PositionOf(string text, TokenPosition position)
		{
			int line = 0;
			int index = 0;
			while (line < position.Y && index < text.Length)
			{
				char c = text[index++];
				if (c == '\n' || (c == '\r' && (index >= text.Length || text[index] != '\n')))
				{
					line++;
				}
			}
			return index + position.X;
		}

		private static bool IsWord(IToken token, string word)
		{
			return string.Equals(token.Text, word, StringComparison.OrdinalIgnoreCase);
		}

		private static string Unquote(string text)
		{
			if (text.Length >= 2 && (text[0] == '`' || text[0] == '"' || text[0] == '\'') && text[text.Length - 1] == text[0])
			{
				return text.Substring(1, text.Length - 2).Replace(new string(text[0], 2), text[0].ToString());
			}
			return text;
		}
	}
}

namespace Devart.SytaTor.ScriptSupport.MySql
{
	/// <summary>
	/// Table options of a CREATE TABLE statement.
	/// </summary>
	public class TableOptions
	{
		public TableOptions()
		{
			Options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Every option after the column list, by name (ENGINE, CONNECTION, COMMENT ...), unquoted.
		/// </summary>
		public Dictionary<string, string> Options { get; private set; }

		public string Engine
		{
			get { return Get("ENGINE"); }
		}

		/// <summary>
		/// CONNECTION of a FEDERATED or CONNECT table.
		/// </summary>
		public string Connection
		{
			get { return Get("CONNECTION"); }
		}

		public string Comment
		{
			get { return Get("COMMENT"); }
		}

		private string Get(string name)
		{
			string value;
			return Options.TryGetValue(name, out value) ? value : null;
		}
	}

	/// <summary>
	/// Reads the table options of a SHOW CREATE TABLE text.
	/// </summary>
	public class MySqlTableOptionParser
	{
		public MySqlTableOptionParser(IIocContainer container)
		{
		}

		public TableOptions ParseOptions(string createTable)
		{
			TableOptions options = new TableOptions();
			if (string.IsNullOrEmpty(createTable))
			{
				return options;
			}
			ISqlTokenSource tokens = new SqlTokenSource(createTable, SqlDialect.MySql, true);
			List<IToken> list = new List<IToken>();
			while (tokens.NextToken() && !tokens.CurrentToken.IsEof)
			{
				list.Add(tokens.CurrentToken);
			}
			// The options follow the parenthesis that closes the column list.
			int depth = 0;
			int start = -1;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Type == (int)SqlTokenType.OpenParenthesis)
				{
					depth++;
				}
				else if (list[i].Type == (int)SqlTokenType.CloseParenthesis)
				{
					depth--;
					if (depth == 0)
					{
						start = i + 1;
						break;
					}
				}
			}
			if (start < 0)
			{
				return options;
			}
			for (int i = start; i < list.Count; i++)
			{
				IToken token = list[i];
				if (token.Type == (int)SqlTokenType.String || token.Type == (int)SqlTokenType.Assign || token.Type == (int)SqlTokenType.Comma)
				{
					continue;
				}
				string name = token.Text.Trim('`').ToUpperInvariant();
				if (name == "DEFAULT" || name == "PARTITION")
				{
					if (name == "PARTITION")
					{
						break;
					}
					continue;
				}
				int value = i + 1;
				if (value < list.Count && list[value].Type == (int)SqlTokenType.Assign)
				{
					value++;
				}
				if (value < list.Count)
				{
					string text = list[value].Text;
					if (list[value].Type == (int)SqlTokenType.String && text.Length >= 2)
					{
						text = text.Substring(1, text.Length - 2).Replace("''", "'").Replace("\\'", "'");
					}
					options.Options[name] = text;
					i = value;
				}
			}
			return options;
		}
	}
}

namespace Devart.SytaTor
{
	/// <summary>
	/// What to parse a script with, and the objects found (by kind name: "View", ...).
	/// </summary>
	public class DbObjectsInfo
	{
		public IDataConnectionSupport ConnectionSupport { get; set; }

		public IServerInformation ServerInformation { get; set; }

		/// <summary>
		/// The database objects without a database name belong to.
		/// </summary>
		public string Owner { get; set; }

		public bool AnsiQuotes { get; set; }

		public Dictionary<string, List<IDbObject>> DbObjects { get; set; }
	}

	/// <summary>
	/// A provider's language service: its tokenizer parts and its script parser.
	/// </summary>
	public interface ILanguageService
	{
		/// <summary>
		/// The tokenizer part T (ITokenSourceProvider, ISyntaxSchema, ISqlLexerStyleColorer) for a
		/// server.
		/// </summary>
		T Resolve<T>(IServerInformation serverInformation) where T : class;

		/// <summary>
		/// Parses the CREATE statements of reader into info.DbObjects.
		/// </summary>
		void GetDatabaseObjects(TextReader reader, DbObjectsInfo info);
	}

	public class MySqlLanguageService : ILanguageService
	{
		public T Resolve<T>(IServerInformation serverInformation) where T : class
		{
			if (typeof(T) == typeof(ITokenSourceProvider))
			{
				return (T)(object)new SqlTokenSourceProvider(SqlDialect.MySql);
			}
			if (typeof(T) == typeof(ISyntaxSchema))
			{
				return (T)(object)new SqlSyntaxSchema();
			}
			if (typeof(T) == typeof(ISqlLexerStyleColorer))
			{
				return (T)(object)new SqlLexerStyleColorer();
			}
			if (typeof(T) == typeof(ISchemaObjectNameConverter))
			{
				return (T)(object)new MySqlNameConverter();
			}
			return null;
		}

		public void GetDatabaseObjects(TextReader reader, DbObjectsInfo info)
		{
			string text = reader.ReadToEnd();
			info.DbObjects = info.DbObjects ?? new Dictionary<string, List<IDbObject>>();
			MySqlView view = MySqlScriptParser.ParseView(text, info.AnsiQuotes);
			if (view != null)
			{
				if (string.IsNullOrEmpty(view.Schema))
				{
					view.Schema = info.Owner;
				}
				List<IDbObject> views;
				if (!info.DbObjects.TryGetValue("View", out views))
				{
					views = new List<IDbObject>();
					info.DbObjects["View"] = views;
				}
				views.Add(view);
			}
		}
	}

	/// <summary>
	/// A database provider: its id and the objects it makes by name ("LanguageService").
	/// </summary>
	public interface IDatabaseProvider
	{
		Guid Guid { get; }

		string Name { get; }

		object CreateObject(string name);
	}

	/// <summary>
	/// The registered database providers, by position or id.
	/// </summary>
	public interface IDatabaseProviderService
	{
		int Count { get; }

		IDatabaseProvider this[int index] { get; }

		IDatabaseProvider this[Guid provider] { get; }
	}

	public class DatabaseProvider : IDatabaseProvider
	{
		private readonly Dictionary<string, Func<object>> factories = new Dictionary<string, Func<object>>(StringComparer.OrdinalIgnoreCase);

		public DatabaseProvider(Guid guid, string name)
		{
			Guid = guid;
			Name = name;
		}

		public Guid Guid { get; private set; }

		public string Name { get; private set; }

		public void Register(string name, Func<object> factory)
		{
			factories[name] = factory;
		}

		public object CreateObject(string name)
		{
			Func<object> factory;
			return name != null && factories.TryGetValue(name, out factory) ? factory() : null;
		}
	}

	/// <summary>
	/// The provider list; the MySQL provider (with its language service) is in it from the start.
	/// </summary>
	public class DatabaseProviderService : IDatabaseProviderService
	{
		private readonly List<IDatabaseProvider> providers = new List<IDatabaseProvider>();

		public DatabaseProviderService()
		{
			DatabaseProvider mySql = new DatabaseProvider(Constants.MySqlProviderId, "MySQL");
			mySql.Register("LanguageService", () => new MySqlLanguageService());
			providers.Add(mySql);
		}

		public int Count
		{
			get { return providers.Count; }
		}

		public IDatabaseProvider this[int index]
		{
			get { return index >= 0 && index < providers.Count ? providers[index] : null; }
		}

		public IDatabaseProvider this[Guid provider]
		{
			get { return providers.FirstOrDefault(p => p.Guid == provider); }
		}

		public void Add(IDatabaseProvider provider)
		{
			providers.RemoveAll(p => p.Guid == provider.Guid);
			providers.Add(provider);
		}
	}
}
