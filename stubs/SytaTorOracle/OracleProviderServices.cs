// Stand-in for the maker's Oracle provider services (Devart.SytaTor.Oracle and the shared contracts
// they implement): the Oracle name converter ("QUOTED" names, upper case when unquoted), the data
// type helper that gives readers OracleDataTypeModel objects, the SQL tokenizer for Oracle text
// (trigger descriptions), the code formatter the view reader and DDL writer pass text through, and
// the generator of model UIDs for references that did not resolve.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Repository;

namespace Devart.SytaTor
{
	/// <summary>
	/// Oracle names: "double quotes", 'strings', unquoted names stored in upper case.
	/// </summary>
	public class OracleNameConverter : SchemaObjectNameConverter
	{
		private static readonly string[] Reserved =
		{
			"ACCESS", "ADD", "ALL", "ALTER", "AND", "ANY", "AS", "ASC", "AUDIT", "BETWEEN", "BY", "CHAR", "CHECK", "CLUSTER",
			"COLUMN", "COMMENT", "COMPRESS", "CONNECT", "CREATE", "CURRENT", "DATE", "DECIMAL", "DEFAULT", "DELETE", "DESC",
			"DISTINCT", "DROP", "ELSE", "EXCLUSIVE", "EXISTS", "FILE", "FLOAT", "FOR", "FROM", "GRANT", "GROUP", "HAVING",
			"IDENTIFIED", "IMMEDIATE", "IN", "INCREMENT", "INDEX", "INITIAL", "INSERT", "INTEGER", "INTERSECT", "INTO", "IS",
			"LEVEL", "LIKE", "LOCK", "LONG", "MAXEXTENTS", "MINUS", "MLSLABEL", "MODE", "MODIFY", "NOAUDIT", "NOCOMPRESS",
			"NOT", "NOWAIT", "NULL", "NUMBER", "OF", "OFFLINE", "ON", "ONLINE", "OPTION", "OR", "ORDER", "PCTFREE", "PRIOR",
			"PRIVILEGES", "PUBLIC", "RAW", "RENAME", "RESOURCE", "REVOKE", "ROW", "ROWID", "ROWNUM", "ROWS", "SELECT",
			"SESSION", "SET", "SHARE", "SIZE", "SMALLINT", "START", "SUCCESSFUL", "SYNONYM", "SYSDATE", "TABLE", "THEN", "TO",
			"TRIGGER", "UID", "UNION", "UNIQUE", "UPDATE", "USER", "VALIDATE", "VALUES", "VARCHAR", "VARCHAR2", "VIEW",
			"WHENEVER", "WHERE", "WITH"
		};

		public OracleNameConverter()
			: base('"', '\'', true, Reserved)
		{
		}
	}

	/// <summary>
	/// Passes program text through before it is shown or written in a script.
	/// </summary>
	public interface ICodeFormatter
	{
		string FormatText(string text);
	}

	/// <summary>
	/// Oracle text as the documenter shows it: CR LF line breaks, no trailing blanks on a line, no
	/// blank lines at the start or the end. The statement itself is kept as written.
	/// </summary>
	public class OracleCodeFormatter : ICodeFormatter
	{
		public string FormatText(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text ?? string.Empty;
			}
			string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
			int first = 0;
			while (first < lines.Length && lines[first].Trim().Length == 0)
			{
				first++;
			}
			int last = lines.Length - 1;
			while (last >= first && lines[last].Trim().Length == 0)
			{
				last--;
			}
			StringBuilder result = new StringBuilder(text.Length);
			for (int i = first; i <= last; i++)
			{
				if (result.Length > 0)
				{
					result.Append("\r\n");
				}
				result.Append(lines[i].TrimEnd());
			}
			return result.ToString();
		}
	}

	/// <summary>
	/// Gives a reference the UID its model has (or would have) in the repository.
	/// </summary>
	public interface IDbObjectUIDGenerator
	{
		string Generate(IDbObjectReference reference);
	}

	/// <summary>
	/// The UID of the model a reference resolves to; for a reference that does not resolve, a UID
	/// built like the repository's ("Database:HR/Table:EMP") that no model has.
	/// </summary>
	public class DbObjectUIDGenerator : IDbObjectUIDGenerator
	{
		public string Generate(IDbObjectReference reference)
		{
			if (reference == null)
			{
				return string.Empty;
			}
			IDbObjectModel model = reference.Object;
			if (model != null && !string.IsNullOrEmpty(model.UID))
			{
				return model.UID;
			}
			// A reference written without its schema (SEQ.NEXTVAL as a column default) has a
			// nameless schema parent: it is looked up by its own kind and name.
			IReferenceResolver resolver = reference.Location as IReferenceResolver;
			if (resolver != null && reference.Parent != null && string.IsNullOrEmpty(reference.Parent.Name))
			{
				model = resolver.Resolve(new DbObjectReference { Name = reference.Name, Type = reference.Type, Location = reference.Location });
				if (model != null && !string.IsNullOrEmpty(model.UID))
				{
					return model.UID;
				}
			}
			List<string> parts = new List<string>();
			for (IDbObjectReference current = reference; current != null; current = current.Parent)
			{
				parts.Insert(0, DbObjectType.ToString(current.Type, true) + ":" + (current.Name ?? string.Empty));
			}
			return string.Join("/", parts);
		}
	}
}

namespace Devart.SytaTor.Oracle
{
	/// <summary>
	/// Oracle data types: the reference's Object is an OracleDataTypeModel named after the type
	/// (sizes are set by the reader from the dictionary row).
	/// </summary>
	public class OracleTypeHelper : ITypeHelper
	{
		public IDbObjectReference CreateTypeReference(IList<string> names, IList<string> args, IList<string> modifiers, ReferenceCreator creator)
		{
			string name = names == null || names.Count == 0 ? string.Empty : names[names.Count - 1];
			IDbObjectReference reference = creator != null
				? creator(names ?? new List<string>(), TextSpan.Empty, DbObjectType.DataType, "DataType")
				: new DbObjectReference { Name = name, Type = DbObjectType.DataType, Description = "DataType" };
			if (reference == null)
			{
				return null;
			}
			OracleDataTypeModel model = new OracleDataTypeModel(new ObjectModelName(null) { Name = reference.Name ?? name }, null);
			if (args != null && args.Count > 0)
			{
				int first;
				if (int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out first))
				{
					if (model.IsString || model.IsNonDimentional)
					{
						model.Length = first;
					}
					else
					{
						model.Precision = first;
					}
				}
				int second;
				if (args.Count > 1 && int.TryParse(args[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out second))
				{
					model.Scale = second;
				}
			}
			reference.Object = model;
			return reference;
		}
	}

	/// <summary>
	/// Oracle text: "names", 'strings', -- and /* */ comments.
	/// </summary>
	public class OracleTokenSourceProvider : SqlTokenSourceProvider
	{
		public static readonly SqlDialect OracleDialect = new SqlDialect { IdentifierQuotes = "\"", StringQuotes = "'", HashComments = false };

		public OracleTokenSourceProvider()
			: base(OracleDialect)
		{
		}
	}
}
