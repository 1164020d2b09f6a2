// Stand-in for the maker's object dependency analyser (Devart.SytaTor.Compare, the IDependencyBuilder
// registered as "Database"), for MySQL and MariaDB: a view, routine, trigger or event depends on the
// tables, views and routines whose names its SQL text names (found by scanning the text's tokens), a
// trigger on its table, a table on the tables its foreign keys refer to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.DbObjects.MySql;

namespace Devart.SytaTor.Compare
{
	public class MySqlDependencyBuilder : IDependencyBuilder
	{
		private static readonly DbObjectType ReferableTypes = DbObjectType.Table | DbObjectType.View | DbObjectType.Procedure | DbObjectType.Function;

		private string[] databases = new string[0];
		private List<IDbObject> objects = new List<IDbObject>();

		public bool UpdateStatusBar { get; set; }

		public void Initialize(string[] databases, IDictionary<string, IList<IDbObject>> describedObjects, IDataConnectionSupport connectionSupport, IServerInformation serverInformation, IDataConnectionSupport targetConnection, object options)
		{
			this.databases = databases ?? new string[0];
			objects = describedObjects == null ? new List<IDbObject>() : describedObjects.Values.SelectMany(list => list).Where(o => o != null).ToList();
		}

		public IDictionary<IDbObject, IList<DependencyInfo>> BuildDependencies()
		{
			// Objects that can be named in a text, by lower-case "schema.name".
			Dictionary<string, List<IDbObject>> byName = new Dictionary<string, List<IDbObject>>(StringComparer.Ordinal);
			foreach (IDbObject item in objects.Where(o => o.ObjectType != null && ReferableTypes.Contains(DbObjectType.FromString(o.ObjectType))))
			{
				string key = Key(Schema(item), item.Name);
				List<IDbObject> list;
				if (!byName.TryGetValue(key, out list))
				{
					list = new List<IDbObject>();
					byName.Add(key, list);
				}
				list.Add(item);
			}

			Dictionary<IDbObject, IList<DependencyInfo>> result = new Dictionary<IDbObject, IList<DependencyInfo>>();
			foreach (IDbObject item in objects)
			{
				List<DependencyInfo> dependencies = new List<DependencyInfo>();
				string schema = Schema(item);
				MySqlScriptObject script = item as MySqlScriptObject;
				if (script != null)
				{
					foreach (ScriptObjectReference reference in script.References)
					{
						Add(dependencies, item, Find(byName, reference.Schema ?? schema, reference.Name, reference.Type), reference.Reason);
					}
					if (!string.IsNullOrEmpty(script.SourceText))
					{
						foreach (IList<string> chain in SqlNameScanner.GetNames(script.SourceText, script.AnsiQuotes))
						{
							if (chain.Count >= 2)
							{
								// db.object, or table.column (the first part then names a table of the
								// object's own database).
								Add(dependencies, item, Find(byName, chain[chain.Count - 2], chain[chain.Count - 1], null), "Source");
								Add(dependencies, item, Find(byName, schema, chain[0], DbObjectType.Table | DbObjectType.View), "Source");
							}
							else
							{
								Add(dependencies, item, Find(byName, schema, chain[0], null), "Source");
							}
						}
					}
				}
				result[item] = dependencies;
			}
			return result;
		}

		private string Schema(IDbObject item)
		{
			DbObject dbObject = item as DbObject;
			if (dbObject != null && !string.IsNullOrEmpty(dbObject.Schema))
			{
				return dbObject.Schema;
			}
			return databases.Length > 0 ? databases[0] : string.Empty;
		}

		private static string Key(string schema, string name)
		{
			return (schema ?? string.Empty).ToLowerInvariant() + "." + (name ?? string.Empty).ToLowerInvariant();
		}

		private static IEnumerable<IDbObject> Find(Dictionary<string, List<IDbObject>> byName, string schema, string name, DbObjectType type)
		{
			List<IDbObject> list;
			if (string.IsNullOrEmpty(name) || !byName.TryGetValue(Key(schema, name), out list))
			{
				return Enumerable.Empty<IDbObject>();
			}
			return type == null ? list : list.Where(o => type.Contains(DbObjectType.FromString(o.ObjectType)));
		}

		private static void Add(List<DependencyInfo> dependencies, IDbObject item, IEnumerable<IDbObject> targets, string reason)
		{
			foreach (IDbObject target in targets)
			{
				if (!ReferenceEquals(target, item) && !dependencies.Any(d => ReferenceEquals(d.DependsOn, target)))
				{
					dependencies.Add(new DependencyInfo(target, reason));
				}
			}
		}
	}

	/// <summary>
	/// Reads the names in a MySQL text: each name or dotted chain of names (a.b.c) outside strings
	/// and comments, unquoted. Numbers, variables (@x, @@x) and punctuation are passed over.
	/// </summary>
	public static class SqlNameScanner
	{
		public static IList<IList<string>> GetNames(string sql, bool ansiQuotes)
		{
			// Tokens: a name, "." or null (anything else); white space and comments give none.
			List<string> tokens = new List<string>();
			int i = 0;
			int length = sql.Length;
			while (i < length)
			{
				char c = sql[i];
				if (char.IsWhiteSpace(c))
				{
					i++;
				}
				else if (c == '-' && i + 1 < length && sql[i + 1] == '-' && (i + 2 >= length || char.IsWhiteSpace(sql[i + 2])) || c == '#')
				{
					i = SkipToLineEnd(sql, i);
				}
				else if (c == '/' && i + 1 < length && sql[i + 1] == '*')
				{
					if (i + 2 < length && sql[i + 2] == '!')
					{
						// Versioned comment: its text is code. Skip the marker and the version.
						i += 3;
						while (i < length && char.IsDigit(sql[i]))
						{
							i++;
						}
					}
					else
					{
						int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
						i = end < 0 ? length : end + 2;
					}
				}
				else if (c == '*' && i + 1 < length && sql[i + 1] == '/')
				{
					// The end of a versioned comment.
					i += 2;
				}
				else if (c == '\'' || c == '"' && !ansiQuotes)
				{
					i = SkipString(sql, i, c);
					tokens.Add(null);
				}
				else if (c == '`' || c == '"' && ansiQuotes)
				{
					int end;
					tokens.Add(ReadQuoted(sql, i, c, out end));
					i = end;
				}
				else if (c == '@')
				{
					i++;
					while (i < length && (IsNameChar(sql[i]) || sql[i] == '@' || sql[i] == '.'))
					{
						i++;
					}
					tokens.Add(null);
				}
				else if (IsNameChar(c))
				{
					int start = i;
					while (i < length && IsNameChar(sql[i]))
					{
						i++;
					}
					string word = sql.Substring(start, i - start);
					bool afterDot = tokens.Count > 0 && tokens[tokens.Count - 1] == ".";
					tokens.Add(!IsNumber(word) || afterDot ? word : null);
				}
				else
				{
					tokens.Add(c == '.' ? "." : null);
					i++;
				}
			}

			// Chains: name (. name)*.
			List<IList<string>> result = new List<IList<string>>();
			List<string> chain = null;
			for (int t = 0; t < tokens.Count; t++)
			{
				string token = tokens[t];
				if (token == null)
				{
					chain = null;
				}
				else if (token == ".")
				{
					if (chain == null || t + 1 >= tokens.Count || tokens[t + 1] == null || tokens[t + 1] == ".")
					{
						chain = null;
					}
				}
				else if (chain != null && t > 0 && tokens[t - 1] == ".")
				{
					chain.Add(token);
				}
				else
				{
					chain = new List<string> { token };
					result.Add(chain);
				}
			}
			return result;
		}

		private static bool IsNameChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_' || c == '$' || c > 127 && !char.IsWhiteSpace(c);
		}

		private static bool IsNumber(string word)
		{
			return word.Length > 0 && char.IsDigit(word[0]) && word.All(ch => char.IsDigit(ch) || ch == 'e' || ch == 'E' || ch == 'x' || ch == 'X' || ch >= 'a' && ch <= 'f' || ch >= 'A' && ch <= 'F');
		}

		private static int SkipToLineEnd(string sql, int i)
		{
			int end = sql.IndexOf('\n', i);
			return end < 0 ? sql.Length : end + 1;
		}

		private static int SkipString(string sql, int i, char quote)
		{
			i++;
			while (i < sql.Length)
			{
				char c = sql[i];
				if (c == '\\')
				{
					i += 2;
					continue;
				}
				if (c == quote)
				{
					if (i + 1 < sql.Length && sql[i + 1] == quote)
					{
						i += 2;
						continue;
					}
					return i + 1;
				}
				i++;
			}
			return sql.Length;
		}

		private static string ReadQuoted(string sql, int i, char quote, out int end)
		{
			StringBuilder name = new StringBuilder();
			i++;
			while (i < sql.Length)
			{
				char c = sql[i];
				if (c == quote)
				{
					if (i + 1 < sql.Length && sql[i + 1] == quote)
					{
						name.Append(quote);
						i += 2;
						continue;
					}
					end = i + 1;
					return name.ToString();
				}
				name.Append(c);
				i++;
			}
			end = sql.Length;
			return name.ToString();
		}
	}
}
