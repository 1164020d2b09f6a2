// Stand-in for the Oracle server behind Devart.Data.Oracle (Devart's ADO.NET provider for Oracle):
// no Oracle server can run here, so the connection answers each query from a JSON catalog file that a
// test or a try writes (README-catalog.md describes it). This file loads and saves the catalog, picks
// the catalog entry for a command's SQL text, filters its rows and applies COMMENT ON statements.
// No SQL engine and no answers are held here: every row comes from the file. Uses Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Oracle
{
  /// <summary>One catalog file, shared by every connection that names the same path.</summary>
  internal sealed class OracleCatalog
  {
    private static readonly Dictionary<string, OracleCatalog> loaded = new Dictionary<string, OracleCatalog>(StringComparer.OrdinalIgnoreCase);

    private readonly string path;
    private JObject root;

    private OracleCatalog(string path)
    {
      this.path = path;
    }

    public object SyncRoot { get { return this; } }

    /// <summary>Returns the catalog of the file, read again from the file (which holds every change made through it).</summary>
    public static OracleCatalog Get(string path)
    {
      string full = System.IO.Path.GetFullPath(path);
      OracleCatalog catalog;
      lock (loaded)
      {
        if (!loaded.TryGetValue(full, out catalog))
        {
          catalog = new OracleCatalog(full);
          loaded.Add(full, catalog);
        }
      }
      lock (catalog.SyncRoot)
      {
        catalog.Refresh();
      }
      return catalog;
    }

    private void Refresh()
    {
      if (!File.Exists(path))
      {
        throw new OracleException(12154, "ORA-12154: TNS:could not resolve the connect identifier specified (no catalog file " + path + ")");
      }
      try
      {
        using (JsonTextReader reader = new JsonTextReader(new StreamReader(path, Encoding.UTF8)))
        {
          reader.DateParseHandling = DateParseHandling.None;
          reader.FloatParseHandling = FloatParseHandling.Decimal;
          root = JObject.Load(reader);
        }
      }
      catch (JsonException ex)
      {
        throw new OracleException(0, "Catalog file " + path + " is not valid JSON: " + ex.Message);
      }
    }

    private void Save()
    {
      File.WriteAllText(path, root.ToString(Formatting.Indented), new UTF8Encoding(false));
    }

    public string ServerVersion
    {
      get
      {
        lock (SyncRoot)
        {
          JToken version = root["serverVersion"];
          return version == null || version.Type == JTokenType.Null ? string.Empty : (string)version;
        }
      }
    }

    private IEnumerable<JObject> Entries()
    {
      JArray views = root["views"] as JArray;
      if (views == null)
      {
        yield break;
      }
      foreach (JToken entry in views)
      {
        JObject obj = entry as JObject;
        if (obj != null)
        {
          yield return obj;
        }
      }
    }

    #region query

    /// <summary>
    /// Answers a query: the entry whose "view" matches the main dictionary view of the text and whose
    /// "where" fragments all occur in it (the one with most fragments, then the first in the file);
    /// rows in file order, kept by the owner literals of the text and the bound parameters.
    /// Returns a result with no columns and no rows when no entry matches.
    /// </summary>
    public OracleResult Query(string sql, IEnumerable<KeyValuePair<string, object>> parameters)
    {
      string normalized = Normalize(sql);
      string view = MainView(normalized);
      lock (SyncRoot)
      {
        JObject best = null;
        int bestScore = -1;
        foreach (JObject entry in Entries())
        {
          string glob = (string)entry["view"];
          if (glob == null || view == null || !GlobMatch(glob, view))
          {
            continue;
          }
          int score = 0;
          bool all = true;
          JToken where = entry["where"];
          IEnumerable<JToken> fragments = where is JArray ? (IEnumerable<JToken>)where : where != null && where.Type == JTokenType.String ? new JToken[] { where } : new JToken[0];
          foreach (JToken fragment in fragments)
          {
            if (normalized.IndexOf(Normalize((string)fragment), StringComparison.Ordinal) < 0)
            {
              all = false;
              break;
            }
            score++;
          }
          if (all && score > bestScore)
          {
            best = entry;
            bestScore = score;
          }
        }

        OracleResult result = new OracleResult();
        if (best == null)
        {
          System.Diagnostics.Trace.WriteLine("Oracle stand-in: no catalog entry for view '" + view + "': " + sql);
          return result;
        }
        JToken error = best["error"];
        if (error != null && error.Type != JTokenType.Null)
        {
          string message = (string)error;
          Match code = Regex.Match(message, @"ORA-(\d+)");
          throw new OracleException(code.Success ? int.Parse(code.Groups[1].Value, CultureInfo.InvariantCulture) : 0, message);
        }

        foreach (string column in EntryColumns(best))
        {
          result.Columns.Add(column);
        }
        List<KeyValuePair<string, string>> owners = OwnerLiterals(sql);
        JArray rows = best["rows"] as JArray;
        if (rows != null)
        {
          foreach (JToken token in rows)
          {
            JObject row = token as JObject;
            if (row == null || !KeepByOwner(row, owners, result.Columns) || !KeepByParameters(row, parameters))
            {
              continue;
            }
            object[] values = new object[result.Columns.Count];
            for (int i = 0; i < values.Length; i++)
            {
              values[i] = ToValue(Property(row, result.Columns[i]));
            }
            result.Rows.Add(values);
          }
        }
        return result;
      }
    }

    /// <summary>The entry's "columns", then every key of its rows, in first-seen order.</summary>
    private static List<string> EntryColumns(JObject entry)
    {
      List<string> columns = new List<string>();
      HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      JArray declared = entry["columns"] as JArray;
      if (declared != null)
      {
        foreach (JToken name in declared)
        {
          if (seen.Add((string)name))
          {
            columns.Add((string)name);
          }
        }
      }
      JArray rows = entry["rows"] as JArray;
      if (rows != null)
      {
        foreach (JToken row in rows)
        {
          JObject obj = row as JObject;
          if (obj == null)
          {
            continue;
          }
          foreach (JProperty property in obj.Properties())
          {
            if (seen.Add(property.Name))
            {
              columns.Add(property.Name);
            }
          }
        }
      }
      return columns;
    }

    private static JToken Property(JObject row, string name)
    {
      JProperty property = row.Property(name, StringComparison.OrdinalIgnoreCase);
      return property == null ? null : property.Value;
    }

    private static readonly Regex IsoDate = new Regex(@"^\d{4}-\d{2}-\d{2}([T ]\d{2}:\d{2}(:\d{2}(\.\d+)?)?)?$", RegexOptions.CultureInvariant);

    /// <summary>JSON value to the value a reader hands out: null as DBNull, numbers as decimal, ISO dates as DateTime.</summary>
    private static object ToValue(JToken token)
    {
      if (token == null)
      {
        return DBNull.Value;
      }
      switch (token.Type)
      {
        case JTokenType.Null:
        case JTokenType.Undefined:
          return DBNull.Value;
        case JTokenType.Integer:
        case JTokenType.Float:
          return decimal.Parse(token.ToString(Formatting.None), NumberStyles.Float, CultureInfo.InvariantCulture);
        case JTokenType.Boolean:
          return (bool)token;
        case JTokenType.Date:
          return (DateTime)token;
        case JTokenType.String:
          string text = (string)token;
          if (IsoDate.IsMatch(text))
          {
            return DateTime.Parse(text.Replace(' ', 'T'), CultureInfo.InvariantCulture, DateTimeStyles.None);
          }
          return text;
        default:
          return token.ToString(Formatting.None);
      }
    }

    private static bool KeepByOwner(JObject row, List<KeyValuePair<string, string>> owners, List<string> columns)
    {
      bool filtered = false;
      foreach (KeyValuePair<string, string> owner in owners)
      {
        if (!columns.Exists(c => string.Equals(c, owner.Key, StringComparison.OrdinalIgnoreCase)))
        {
          continue;
        }
        filtered = true;
        JToken value = Property(row, owner.Key);
        if (value != null && value.Type == JTokenType.String && (string)value == owner.Value)
        {
          return true;
        }
      }
      return !filtered;
    }

    private static bool KeepByParameters(JObject row, IEnumerable<KeyValuePair<string, object>> parameters)
    {
      if (parameters == null)
      {
        return true;
      }
      foreach (KeyValuePair<string, object> parameter in parameters)
      {
        JProperty property = row.Property(parameter.Key, StringComparison.OrdinalIgnoreCase);
        if (property == null)
        {
          continue;
        }
        object value = ToValue(property.Value);
        object wanted = parameter.Value == null ? DBNull.Value : parameter.Value;
        if (!string.Equals(Convert.ToString(value, CultureInfo.InvariantCulture), Convert.ToString(wanted, CultureInfo.InvariantCulture), StringComparison.Ordinal))
        {
          return false;
        }
      }
      return true;
    }

    private static readonly Regex OwnerLiteral = new Regex(@"(?<![\w$#""])(?:""?[\w$#]+""?\.)?""?([\w$#]*owner)""?\s*=\s*'((?:[^']|'')*)'", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    /// <summary>Every <c>[alias.]xxx_owner = 'VALUE'</c> of the text, as (column, value).</summary>
    private static List<KeyValuePair<string, string>> OwnerLiterals(string sql)
    {
      List<KeyValuePair<string, string>> owners = new List<KeyValuePair<string, string>>();
      foreach (Match match in OwnerLiteral.Matches(sql ?? string.Empty))
      {
        owners.Add(new KeyValuePair<string, string>(match.Groups[1].Value, match.Groups[2].Value.Replace("''", "'")));
      }
      return owners;
    }

    #endregion

    #region text matching

    private const string Punctuation = "=<>!(),;.+*/|";

    /// <summary>Lower case, no double quotes, runs of white space as one space, none beside punctuation.</summary>
    internal static string Normalize(string text)
    {
      StringBuilder sb = new StringBuilder();
      bool space = false;
      foreach (char c in text ?? string.Empty)
      {
        if (char.IsWhiteSpace(c))
        {
          space = sb.Length > 0;
          continue;
        }
        if (c == '"')
        {
          continue;
        }
        bool punct = Punctuation.IndexOf(c) >= 0;
        if (space && !punct && Punctuation.IndexOf(sb[sb.Length - 1]) < 0)
        {
          sb.Append(' ');
        }
        space = false;
        sb.Append(char.ToLowerInvariant(c));
      }
      return sb.ToString();
    }

    private static readonly Regex DictionaryView = new Regex(@"(?<![\w$#.])(?:(?:sys|public)\.)?((?:user|all|dba|cdb|session)_[\w$#]+|g?v\$[\w$#]+|dual)(?![\w$#])", RegexOptions.CultureInvariant);
    private static readonly Regex AnyTable = new Regex(@"^ ?(?:[\w$#]+\.)?([\w$#]+)", RegexOptions.CultureInvariant);

    /// <summary>
    /// The first dictionary view named after the FROM of the outermost query (outside parentheses and
    /// string literals); failing that, the first name right after that FROM; for a text with no such
    /// FROM, the first dictionary view anywhere in it.
    /// </summary>
    internal static string MainView(string normalized)
    {
      int from = -1;
      int depth = 0;
      bool literal = false;
      for (int i = 0; i < normalized.Length && from < 0; i++)
      {
        char c = normalized[i];
        if (literal)
        {
          literal = c != '\'';
          continue;
        }
        switch (c)
        {
          case '\'': literal = true; break;
          case '(': depth++; break;
          case ')': depth--; break;
          default:
            if (depth == 0 && string.CompareOrdinal(normalized, i, "from", 0, 4) == 0
              && (i == 0 || !IsNameChar(normalized[i - 1]))
              && (i + 4 == normalized.Length || !IsNameChar(normalized[i + 4])))
            {
              from = i + 4;
            }
            break;
        }
      }
      Match view = DictionaryView.Match(normalized, from < 0 ? 0 : from);
      if (view.Success)
      {
        return view.Groups[1].Value;
      }
      if (from >= 0)
      {
        Match table = AnyTable.Match(normalized.Substring(from));
        if (table.Success)
        {
          return table.Groups[1].Value;
        }
      }
      return null;
    }

    private static bool IsNameChar(char c)
    {
      return char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#';
    }

    internal static bool GlobMatch(string glob, string name)
    {
      string pattern = "^" + Regex.Escape(glob.Trim()).Replace("\\*", ".*") + "$";
      return Regex.IsMatch(name, pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    }

    #endregion

    #region statements

    private static readonly Regex Comment = new Regex(@"^\s*comment\s+on\s+(table|materialized\s+view|column)\s+(.+?)\s+is\s+'((?:[^']|'')*)'\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
    private static readonly Regex CurrentSchema = new Regex(@"^\s*alter\s+session\s+set\s+current_schema\s*=\s*(""(?:[^""]|"""")+""|[\w$#]+)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    /// <summary>
    /// A statement that is not a query. ALTER SESSION SET CURRENT_SCHEMA returns the schema to switch
    /// to. COMMENT ON TABLE / MATERIALIZED VIEW / COLUMN sets COMMENTS in the rows it names. Every
    /// statement but the schema switch is added to the catalog's "executed" list, and the file saved.
    /// </summary>
    public string Execute(string sql, string currentSchema)
    {
      Match schema = CurrentSchema.Match(sql ?? string.Empty);
      if (schema.Success)
      {
        return Unquote(schema.Groups[1].Value);
      }
      lock (SyncRoot)
      {
        Match comment = Comment.Match(sql ?? string.Empty);
        if (comment.Success)
        {
          List<string> parts = SplitName(comment.Groups[2].Value);
          bool column = comment.Groups[1].Value.StartsWith("c", StringComparison.OrdinalIgnoreCase);
          int needed = column ? 3 : 2;
          if (parts.Count == needed - 1)
          {
            parts.Insert(0, currentSchema);
          }
          if (parts.Count != needed)
          {
            throw new OracleException(904, "ORA-00904: invalid identifier in: " + sql);
          }
          string text = comment.Groups[3].Value.Replace("''", "'");
          ApplyComment(parts[0], parts[1], column ? parts[2] : null, text.Length == 0 ? null : text);
        }
        JArray executed = root["executed"] as JArray;
        if (executed == null)
        {
          executed = new JArray();
          root["executed"] = executed;
        }
        executed.Add(sql);
        Save();
      }
      return null;
    }

    private void ApplyComment(string owner, string name, string column, string text)
    {
      string[] nameColumns = { "TABLE_NAME", "OBJECT_NAME", "VIEW_NAME", "MVIEW_NAME" };
      foreach (JObject entry in Entries())
      {
        if (!EntryColumns(entry).Exists(c => string.Equals(c, "COMMENTS", StringComparison.OrdinalIgnoreCase)))
        {
          continue;
        }
        JArray rows = entry["rows"] as JArray;
        if (rows == null)
        {
          continue;
        }
        foreach (JToken token in rows)
        {
          JObject row = token as JObject;
          if (row == null)
          {
            continue;
          }
          JToken rowName = null;
          foreach (string nameColumn in nameColumns)
          {
            rowName = Property(row, nameColumn);
            if (rowName != null)
            {
              break;
            }
          }
          JToken rowOwner = Property(row, "OWNER");
          JToken rowColumn = Property(row, "COLUMN_NAME");
          if (rowName == null || (string)rowName != name
            || (rowOwner != null && rowOwner.Type == JTokenType.String && owner != null && (string)rowOwner != owner)
            || (column == null ? rowColumn != null : rowColumn == null || (string)rowColumn != column))
          {
            continue;
          }
          JProperty comments = row.Property("COMMENTS", StringComparison.OrdinalIgnoreCase);
          if (comments != null)
          {
            comments.Value = text == null ? JValue.CreateNull() : new JValue(text);
          }
          else
          {
            row["COMMENTS"] = text == null ? JValue.CreateNull() : new JValue(text);
          }
        }
      }
    }

    /// <summary>Splits SCHEMA.NAME.COLUMN; quoted parts keep their case, the others go upper case.</summary>
    private static List<string> SplitName(string text)
    {
      List<string> parts = new List<string>();
      foreach (Match part in Regex.Matches(text.Trim(), @"\G\s*(""(?:[^""]|"""")+""|[^.""\s]+)\s*(?:\.|$)"))
      {
        parts.Add(Unquote(part.Groups[1].Value));
      }
      return parts;
    }

    private static string Unquote(string part)
    {
      if (part.Length > 1 && part[0] == '"' && part[part.Length - 1] == '"')
      {
        return part.Substring(1, part.Length - 2).Replace("\"\"", "\"");
      }
      return part.ToUpperInvariant();
    }

    #endregion
  }

  /// <summary>The answer to one query: column names and the rows' values (DBNull for NULL).</summary>
  internal sealed class OracleResult
  {
    public readonly List<string> Columns = new List<string>();
    public readonly List<object[]> Rows = new List<object[]>();
  }
}
