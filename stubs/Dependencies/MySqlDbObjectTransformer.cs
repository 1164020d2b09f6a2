// Stand-in for the maker's MySQL model-to-script-object transformer (Devart.SytaTor.DbObjects): turns
// a MySQL/MariaDB object model into a script object that names the objects it refers to (for the
// dependency analysis) and writes its CREATE statement, which it asks of the server (SHOW CREATE ...,
// SHOW GRANTS) through the model's connection.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.DbObjects.MySql
{
	/// <summary>
	/// An object named Schema.Name referred to by a script object, and why.
	/// </summary>
	public sealed class ScriptObjectReference
	{
		public ScriptObjectReference(string schema, string name, DbObjectType type, string reason)
		{
			Schema = schema;
			Name = name;
			Type = type;
			Reason = reason;
		}

		public string Schema { get; private set; }

		public string Name { get; private set; }

		/// <summary>
		/// The kind the reference names, or null when any kind may match.
		/// </summary>
		public DbObjectType Type { get; private set; }

		public string Reason { get; private set; }
	}

	/// <summary>
	/// A MySQL object as a script object: its database (Schema), name, kind, source text, the objects
	/// it refers to outside its text, and its CREATE statement.
	/// </summary>
	public class MySqlScriptObject : DbObject, IDdlSource
	{
		private readonly DbObjectType type;
		private readonly List<ScriptObjectReference> references = new List<ScriptObjectReference>();
		private string ddlText;

		public MySqlScriptObject(IDbObjectModel model, DbObjectType type)
		{
			Model = model;
			this.type = type;
		}

		public override DbObjectType ObjectType
		{
			get { return type; }
		}

		public IDbObjectModel Model { get; private set; }

		/// <summary>
		/// The SQL text of a view, routine, trigger or event (the body the server keeps), or null.
		/// </summary>
		public string SourceText { get; set; }

		/// <summary>
		/// The server ran with ANSI_QUOTES: "x" in SourceText is a name, not a string.
		/// </summary>
		public bool AnsiQuotes { get; set; }

		/// <summary>
		/// Objects referred to by the model itself: the tables of foreign keys, a trigger's table.
		/// </summary>
		public IList<ScriptObjectReference> References
		{
			get { return references; }
		}

		/// <summary>
		/// Makes the CREATE statement (called once, on first use).
		/// </summary>
		public Func<string> DdlFactory { get; set; }

		public string GetDdlText(IOptionGroup options)
		{
			if (ddlText == null)
			{
				ddlText = DdlFactory == null ? string.Empty : DdlFactory() ?? string.Empty;
			}
			return ddlText;
		}

		public override string ToString()
		{
			return DbObjectType.ToString(ObjectType, true) + " " + FullName;
		}
	}

	/// <summary>
	/// Makes MySqlScriptObjects from MySQL object models (registered in the MySQL provider container
	/// as IDbObjectTransformer).
	/// </summary>
	public class MySqlDbObjectTransformer : IDbObjectTransformer
	{
		public IDbObject ToDbObjectFromModel(IIocContainer container, IDbObjectModel model, IServerInformation serverInformation)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}
			ISchemaObjectNameConverter converter = GetConverter(container);
			IDbObjectModel database = FindDatabase(model);
			string databaseName = database == null ? null : database.Name;
			MySqlScriptObject result = new MySqlScriptObject(model, model.Type);
			result.Name = model is MySqlPrincipalModel ? ((MySqlPrincipalModel)model).FullName : model.Name;
			result.Schema = databaseName == null ? null : converter.Validate(databaseName, ValidateOptions.InformationSchemaCase);
			result.AnsiQuotes = IsAnsiQuotes(model);

			SourceObjectModel source = model as SourceObjectModel;
			if (source != null)
			{
				result.SourceText = source.DefinitionText;
			}
			MySqlTriggerModel trigger = model as MySqlTriggerModel;
			if (trigger != null && trigger.Target != null)
			{
				result.References.Add(new ScriptObjectReference(ReferenceSchema(trigger.Target, databaseName), trigger.Target.Name, DbObjectType.Table, "Target"));
			}
			foreach (MySqlForeignKeyModel foreignKey in model.Members.OfType<MySqlForeignKeyModel>())
			{
				if (foreignKey.ReferencedTable != null)
				{
					result.References.Add(new ScriptObjectReference(ReferenceSchema(foreignKey.ReferencedTable, databaseName), foreignKey.ReferencedTable.Name, DbObjectType.Table, "ForeignKey"));
				}
			}

			IServerLocation location = model.Location as IServerLocation;
			IDataConnectionSupport connection = location == null ? null : location.Connection;
			result.DdlFactory = () => GetDdlText(connection, converter, model, databaseName);
			return result;
		}

		private static ISchemaObjectNameConverter GetConverter(IIocContainer container)
		{
			if (container != null && container.IsRegistered<ISchemaObjectNameConverter>())
			{
				return container.Resolve<ISchemaObjectNameConverter>();
			}
			return new MySqlNameConverter();
		}

		/// <summary>
		/// The database model the model is in, found through the parent references.
		/// </summary>
		private static IDbObjectModel FindDatabase(IDbObjectModel model)
		{
			for (IDbObjectModel current = model; current != null; current = current.Parent == null ? null : current.Parent.Object)
			{
				if (current.Type == DbObjectType.Database)
				{
					return current;
				}
			}
			return null;
		}

		private static string ReferenceSchema(IDbObjectReference reference, string databaseName)
		{
			return reference.Parent != null && !string.IsNullOrEmpty(reference.Parent.Name) ? reference.Parent.Name : databaseName;
		}

		private static bool IsAnsiQuotes(IDbObjectModel model)
		{
			MySqlViewModel view = model as MySqlViewModel;
			if (view != null)
			{
				return view.AnsiQuotes;
			}
			string sqlMode = model is MySqlRoutineModel ? ((MySqlRoutineModel)model).SqlMode : model is MySqlTriggerModel ? ((MySqlTriggerModel)model).SqlMode : model is MySqlEventModel ? ((MySqlEventModel)model).SqlMode : null;
			return sqlMode != null && sqlMode.IndexOf("ANSI_QUOTES", StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>
		/// The CREATE statement as the server writes it; for accounts the CREATE USER (or ROLE)
		/// statement and the GRANT statements. A statement the server refuses is written as a
		/// comment with the server's message.
		/// </summary>
		private static string GetDdlText(IDataConnectionSupport connection, ISchemaObjectNameConverter converter, IDbObjectModel model, string databaseName)
		{
			if (connection == null)
			{
				return string.Empty;
			}
			StringBuilder text = new StringBuilder();
			MySqlPrincipalModel principal = model as MySqlPrincipalModel;
			if (principal != null)
			{
				string account = "'" + converter.DoubleStringQuote(principal.Name) + "'" + (string.IsNullOrEmpty(principal.Host) && principal is MySqlRoleModel ? string.Empty : "@'" + converter.DoubleStringQuote(principal.Host ?? "%") + "'");
				if (principal is MySqlRoleModel && string.IsNullOrEmpty(principal.Host))
				{
					AppendStatement(text, "CREATE ROLE " + converter.Build(SchemaObjectNameFormat.Protective, principal.Name));
				}
				else
				{
					RunShow(connection, "SHOW CREATE USER " + account, 0, text);
				}
				RunShow(connection, "SHOW GRANTS FOR " + account, 0, text);
				return text.ToString();
			}
			string name = converter.Build(SchemaObjectNameFormat.Protective, databaseName, model.Name);
			if (model.Type == DbObjectType.Table)
			{
				RunShow(connection, "SHOW CREATE TABLE " + name, 1, text);
			}
			else if (model.Type == DbObjectType.View)
			{
				RunShow(connection, "SHOW CREATE VIEW " + name, 1, text);
			}
			else if (model.Type == DbObjectType.Procedure)
			{
				RunShow(connection, "SHOW CREATE PROCEDURE " + name, 2, text);
			}
			else if (model.Type == DbObjectType.Function)
			{
				RunShow(connection, "SHOW CREATE FUNCTION " + name, 2, text);
			}
			else if (model.Type == DbObjectType.Trigger)
			{
				RunShow(connection, "SHOW CREATE TRIGGER " + name, 2, text);
			}
			else if (model.Type == DbObjectType.Event)
			{
				RunShow(connection, "SHOW CREATE EVENT " + name, 3, text);
			}
			else if (model.Type == DbObjectType.Database)
			{
				RunShow(connection, "SHOW CREATE DATABASE " + converter.Build(SchemaObjectNameFormat.Protective, model.Name), 1, text);
			}
			return text.ToString();
		}

		/// <summary>
		/// Appends column `column` of every row (one statement per row).
		/// </summary>
		private static void RunShow(IDataConnectionSupport connection, string sql, int column, StringBuilder text)
		{
			try
			{
				QueryHelper.ExecuteReader(connection, sql, reader =>
				{
					while (reader.Read())
					{
						if (column < reader.FieldCount && !reader.IsDBNull(column))
						{
							AppendStatement(text, Convert.ToString(reader.GetValue(column)));
						}
					}
				});
			}
			catch (Exception exception)
			{
				if (text.Length > 0)
				{
					text.AppendLine();
				}
				text.Append("-- ").Append(sql).Append(": ").Append(exception.Message.Replace(Environment.NewLine, " "));
			}
		}

		private static void AppendStatement(StringBuilder text, string statement)
		{
			if (string.IsNullOrEmpty(statement))
			{
				return;
			}
			if (text.Length > 0)
			{
				text.AppendLine();
				text.AppendLine();
			}
			text.Append(statement.TrimEnd());
			if (!statement.TrimEnd().EndsWith(";", StringComparison.Ordinal))
			{
				text.Append(';');
			}
		}
	}
}
