// Stand-in for the maker's Oracle model-to-script-object transformer and DDL generator
// (Devart.SytaTor.DbObjects.Oracle): turns an Oracle object model read by the Oracle readers into a
// script object that writes the object's CREATE statement (and its comments or grants) from the
// model, as the documenter's "SQL Script" sections show it. No server is asked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace Devart.SytaTor.DbObjects.Oracle
{
	/// <summary>
	/// An Oracle object as a script object; its DDL is written from the model it was made from.
	/// </summary>
	public class OracleScriptObject : DbObject, IDdlSource
	{
		private readonly DbObjectType type;

		public OracleScriptObject(IDbObjectModel model, DbObjectType type)
		{
			Model = model;
			this.type = type;
		}

		public IDbObjectModel Model { get; private set; }

		public override DbObjectType ObjectType
		{
			get { return type; }
		}

		internal Func<IOptionGroup, string> DdlFactory { get; set; }

		/// <summary>
		/// The CREATE statement(s), following the script options by name (see OracleDdlWriter).
		/// </summary>
		public string GetDdlText(IOptionGroup options)
		{
			return DdlFactory == null ? string.Empty : DdlFactory(options) ?? string.Empty;
		}
	}

	/// <summary>
	/// Makes OracleScriptObjects from Oracle object models (registered in the Oracle provider
	/// container as IDbObjectTransformer).
	/// </summary>
	public class OracleDbObjectTransformer : IDbObjectTransformer
	{
		public IDbObject ToDbObjectFromModel(IIocContainer container, IDbObjectModel model, IServerInformation serverInformation)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}
			ISchemaObjectNameConverter converter = container != null && container.IsRegistered<ISchemaObjectNameConverter>() ? container.Resolve<ISchemaObjectNameConverter>() : new OracleNameConverter();
			IDbObjectModel schema = FindSchema(model);
			OracleScriptObject result = new OracleScriptObject(model, model.Type);
			result.Name = model.Name;
			result.Schema = schema == null ? null : schema.Name;
			result.DdlFactory = options => new OracleDdlWriter(converter, result.Schema, options).Write(model);
			return result;
		}

		/// <summary>
		/// The schema (database model) the model is in, found through the parent references.
		/// </summary>
		internal static IDbObjectModel FindSchema(IDbObjectModel model)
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
	}

	/// <summary>
	/// Writes Oracle DDL from object models. The script options it follows (by name; a missing
	/// option keeps the clause): UseSchemaNamePrefix, ExcludeComments, IncludeIndexes,
	/// IncludePhysicalAttributesClause, IncludeTablespaces, IgnoreColumnDefaultValues,
	/// IgnoreNotNullConstraints, IgnorePrimaryKeys, IgnoreUniqueConstraints,
	/// IgnoreCheckConstraints and IgnoreForeignKeys.
	/// </summary>
	internal sealed class OracleDdlWriter
	{
		private const string NewLine = "\r\n";
		private readonly ISchemaObjectNameConverter converter;
		private readonly string schema;
		private readonly IOptionGroup options;
		private readonly bool prefix;

		public OracleDdlWriter(ISchemaObjectNameConverter converter, string schema, IOptionGroup options)
		{
			this.converter = converter;
			this.schema = schema;
			this.options = options;
			prefix = Option("UseSchemaNamePrefix", true);
		}

		private bool Option(string name, bool byDefault)
		{
			object value = options != null && options.IsOptionSupported(name) ? options.GetValue(name) : null;
			return value is bool ? (bool)value : byDefault;
		}

		private bool Tablespaces
		{
			get { return Option("IncludePhysicalAttributesClause", true) && Option("IncludeTablespaces", true); }
		}

		public string Write(IDbObjectModel model)
		{
			StringBuilder text = new StringBuilder();
			if (model is OracleTableModel)
			{
				WriteTable(text, (OracleTableModel)model);
			}
			else if (model is OracleMaterializedViewModel)
			{
				WriteMaterializedView(text, (OracleMaterializedViewModel)model);
			}
			else if (model is OracleViewModel)
			{
				WriteView(text, (OracleViewModel)model);
			}
			else if (model is OracleMaterializedViewLogModel)
			{
				WriteMaterializedViewLog(text, (OracleMaterializedViewLogModel)model);
			}
			else if (model is OracleSourceModel)
			{
				OracleSourceModel source = (OracleSourceModel)model;
				WriteSource(text, source);
				if (source.SourceBody != null && !string.IsNullOrEmpty(source.SourceBody.DefinitionText))
				{
					text.Append(NewLine);
					WriteSource(text, source.SourceBody);
				}
			}
			else if (model is OracleSourceObjectModel)
			{
				WriteSource(text, (OracleSourceObjectModel)model);
			}
			else if (model is OracleTypeModel)
			{
				WriteCollectionType(text, (OracleTypeModel)model);
			}
			else if (model is OracleTriggerModel)
			{
				WriteTrigger(text, (OracleTriggerModel)model);
			}
			else if (model is OracleSequenceModel)
			{
				WriteSequence(text, (OracleSequenceModel)model);
			}
			else if (model is OracleSynonymModel)
			{
				WriteSynonym(text, (OracleSynonymModel)model);
			}
			else if (model is OracleClusterModel)
			{
				WriteCluster(text, (OracleClusterModel)model);
			}
			else if (model is OracleDatabaseLinkModel)
			{
				WriteDatabaseLink(text, (OracleDatabaseLinkModel)model);
			}
			else if (model is OracleXmlSchemaModel)
			{
				WriteXmlSchema(text, (OracleXmlSchemaModel)model);
			}
			else if (model is OracleUserModel)
			{
				WriteUser(text, (OracleUserModel)model);
			}
			else if (model is OracleRoleModel)
			{
				WriteRole(text, (OracleRoleModel)model);
			}
			else if (model is OracleProfileModel)
			{
				WriteProfile(text, (OracleProfileModel)model);
			}
			else if (model is OracleIndexModel)
			{
				WriteIndex(text, (OracleIndexModel)model, model.Parent == null ? null : model.Parent.Name);
			}
			return text.ToString().TrimEnd();
		}

		#region names and literals

		private string Name(string name)
		{
			return string.IsNullOrEmpty(name) ? string.Empty : converter.Validate(name);
		}

		private string Qualified(string owner, string name)
		{
			string ownerName = string.IsNullOrEmpty(owner) ? schema : owner;
			return prefix && !string.IsNullOrEmpty(ownerName) ? Name(ownerName) + "." + Name(name) : Name(name);
		}

		private string Qualified(string name)
		{
			return Qualified(null, name);
		}

		private string Qualified(IDbObjectReference reference)
		{
			if (reference == null)
			{
				return string.Empty;
			}
			string owner = reference.Parent != null && reference.Parent.Type == DbObjectType.Database ? reference.Parent.Name : null;
			return Qualified(owner, reference.Name);
		}

		private static string Literal(string text)
		{
			return "'" + (text ?? string.Empty).Replace("'", "''") + "'";
		}

		private static string Number(decimal value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		private static void Statement(StringBuilder text, string statement)
		{
			text.Append(statement.TrimEnd()).Append(';').Append(NewLine);
		}

		#endregion

		#region tables and their parts

		private void WriteTable(StringBuilder text, OracleTableModel table)
		{
			StringBuilder create = new StringBuilder("CREATE ");
			if (table.IsTemporary)
			{
				create.Append("GLOBAL TEMPORARY ");
			}
			create.Append("TABLE ").Append(Qualified(table.Name));
			if (table.IsObjectBased && !table.IsXmlTypeTable && !string.IsNullOrEmpty(table.ObjectName))
			{
				create.Append(" OF ").Append(Qualified(table.ObjectOwnerName, table.ObjectName));
			}
			else if (table.IsXmlTypeTable)
			{
				create.Append(" OF XMLTYPE");
			}
			List<string> items = new List<string>();
			if (!table.IsXmlTypeTable && !(table.IsObjectBased && !string.IsNullOrEmpty(table.ObjectName)))
			{
				foreach (OracleColumnModel column in table.Columns.OfType<OracleColumnModel>().Where(c => !c.IsHidden && !c.IsSystem))
				{
					items.Add(ColumnDefinition(column));
				}
			}
			foreach (IDbObjectModel constraint in table.Constraints)
			{
				string definition = ConstraintDefinition(constraint);
				if (definition != null)
				{
					items.Add(definition);
				}
			}
			if (items.Count > 0)
			{
				create.Append(" (").Append(NewLine).Append("  ").Append(string.Join("," + NewLine + "  ", items)).Append(NewLine).Append(')');
			}
			if (table.IsTemporary)
			{
				create.Append(NewLine).Append(table.IsTemporarySession ? "ON COMMIT PRESERVE ROWS" : "ON COMMIT DELETE ROWS");
			}
			if (table.IsIndexOrganized == true)
			{
				create.Append(NewLine).Append("ORGANIZATION INDEX");
			}
			if (table.Cluster != null && !string.IsNullOrEmpty(table.Cluster.Name))
			{
				create.Append(NewLine).Append("CLUSTER ").Append(Qualified(table.Cluster));
				if (table.ClusteredColumnsOfTable.Count > 0)
				{
					create.Append(" (").Append(string.Join(", ", table.ClusteredColumnsOfTable.Select(Name))).Append(')');
				}
			}
			else if (!table.IsTemporary && Tablespaces && !string.IsNullOrEmpty(table.TablespaceName))
			{
				create.Append(NewLine).Append("TABLESPACE ").Append(Name(table.TablespaceName));
			}
			if (Option("IncludePhysicalAttributesClause", true) && table.PhysicalOptions != null && table.PhysicalOptions.HasValues && (table.Cluster == null || string.IsNullOrEmpty(table.Cluster.Name)))
			{
				create.Append(NewLine).Append(table.PhysicalOptions);
			}
			if (string.Equals(table.Logging, "NO", StringComparison.OrdinalIgnoreCase))
			{
				create.Append(NewLine).Append("NOLOGGING");
			}
			if (table.IsCompression)
			{
				create.Append(NewLine).Append("COMPRESS");
			}
			if (table.IsRowMovement == true)
			{
				create.Append(NewLine).Append("ENABLE ROW MOVEMENT");
			}
			Statement(text, create.ToString());
			foreach (OracleIndexModel index in table.Indexes.OfType<OracleIndexModel>())
			{
				if (Option("IncludeIndexes", true) && !IsKeyIndex(index, table))
				{
					text.Append(NewLine);
					WriteIndex(text, index, table.Name);
				}
			}
			WriteComments(text, "TABLE", table.Name, table.Description, table.Columns);
		}

		private string ColumnDefinition(OracleColumnModel column)
		{
			StringBuilder definition = new StringBuilder(Name(column.Name));
			string type = column.GetFullTypeName();
			if (!string.IsNullOrEmpty(column.DataTypeOwner) && column.DataType != null && !(column.DataType.Object is OracleDataTypeModel && !((OracleDataTypeModel)column.DataType.Object).IsNonDimentional))
			{
				type = Qualified(column.DataTypeOwner, column.DataType.Name);
			}
			if (column.IsReference)
			{
				type = "REF " + type;
			}
			definition.Append(' ').Append(type);
			if (column.IsVirtual)
			{
				definition.Append(" GENERATED ALWAYS AS (").Append(column.ComputeExpression).Append(") VIRTUAL");
				return definition.ToString();
			}
			if (column.IdentityOptions != null)
			{
				definition.Append(' ').Append(column.IdentityOptions);
			}
			else if (!Option("IgnoreColumnDefaultValues", false) && !string.IsNullOrEmpty(column.DefaultValue))
			{
				definition.Append(" DEFAULT ");
				if (column.IsDefaultOnNulls == true)
				{
					definition.Append("ON NULL ");
				}
				definition.Append(column.DefaultValue.Trim());
			}
			if (!column.Nullable && !Option("IgnoreNotNullConstraints", false))
			{
				definition.Append(" NOT NULL");
			}
			return definition.ToString();
		}

		private static bool IsNotNullCheck(OracleCheckConstraintModel check)
		{
			return string.Equals(check.Generated, "GENERATED NAME", StringComparison.OrdinalIgnoreCase)
				&& check.LogicalExpression != null && check.LogicalExpression.TrimEnd().EndsWith("IS NOT NULL", StringComparison.OrdinalIgnoreCase)
				&& check.LogicalExpression.IndexOf(" AND ", StringComparison.OrdinalIgnoreCase) < 0 && check.LogicalExpression.IndexOf(" OR ", StringComparison.OrdinalIgnoreCase) < 0;
		}

		private string ConstraintName(IDbObjectModel constraint, string generated)
		{
			return string.Equals(generated, "GENERATED NAME", StringComparison.OrdinalIgnoreCase) ? string.Empty : "CONSTRAINT " + Name(constraint.Name) + " ";
		}

		private static string State(bool enabled, bool validated, string deferrable, string deferred)
		{
			List<string> words = new List<string>();
			if (string.Equals(deferrable, "DEFERRABLE", StringComparison.OrdinalIgnoreCase))
			{
				words.Add("DEFERRABLE");
				if (string.Equals(deferred, "DEFERRED", StringComparison.OrdinalIgnoreCase))
				{
					words.Add("INITIALLY DEFERRED");
				}
			}
			if (!enabled)
			{
				words.Add("DISABLE");
			}
			if (enabled && !validated)
			{
				words.Add("NOVALIDATE");
			}
			return words.Count == 0 ? string.Empty : " " + string.Join(" ", words);
		}

		private string ConstraintDefinition(IDbObjectModel constraint)
		{
			OracleUniqueKeyModel key = constraint as OracleUniqueKeyModel;
			if (key != null)
			{
				if (Option(key.IsPrimary ? "IgnorePrimaryKeys" : "IgnoreUniqueConstraints", false))
				{
					return null;
				}
				return ConstraintName(key, key.Generated) + (key.IsPrimary ? "PRIMARY KEY" : "UNIQUE") + " (" + string.Join(", ", key.ColumnNames.Select(Name)) + ")" + State(key.IsEnabled, key.IsValidate, key.Deferrable, key.Deferred);
			}
			OracleCheckConstraintModel check = constraint as OracleCheckConstraintModel;
			if (check != null)
			{
				if (IsNotNullCheck(check) || Option("IgnoreCheckConstraints", false))
				{
					return null;
				}
				return ConstraintName(check, check.Generated) + "CHECK (" + (check.LogicalExpression ?? string.Empty).Trim() + ")" + State(check.IsEnabled, check.IsValidate, check.Deferrable, check.Deferred);
			}
			OracleForeignKeyModel foreignKey = constraint as OracleForeignKeyModel;
			if (foreignKey != null && !Option("IgnoreForeignKeys", false))
			{
				StringBuilder definition = new StringBuilder(ConstraintName(foreignKey, foreignKey.Generated));
				definition.Append("FOREIGN KEY (").Append(string.Join(", ", foreignKey.ColumnNames.Select(Name))).Append(") REFERENCES ").Append(Qualified(foreignKey.TargetTable));
				List<string> referenced = foreignKey.ReferencedColumnNames.ToList();
				if (referenced.Count > 0)
				{
					definition.Append(" (").Append(string.Join(", ", referenced.Select(Name))).Append(')');
				}
				if (string.Equals(foreignKey.DeleteRule, "CASCADE", StringComparison.OrdinalIgnoreCase))
				{
					definition.Append(" ON DELETE CASCADE");
				}
				else if (string.Equals(foreignKey.DeleteRule, "SET NULL", StringComparison.OrdinalIgnoreCase))
				{
					definition.Append(" ON DELETE SET NULL");
				}
				definition.Append(State(foreignKey.IsEnabled, foreignKey.IsValidate, foreignKey.Deferrable, foreignKey.Deferred));
				return definition.ToString();
			}
			return null;
		}

		/// <summary>
		/// An index made by the server for a primary or unique key of the same name.
		/// </summary>
		private static bool IsKeyIndex(OracleIndexModel index, IDbObjectModel owner)
		{
			if (index.RelatedKeys.Any())
			{
				return true;
			}
			return owner.Members.OfType<UniqueKeyModel>().Any(k => k.References.Any(r => r.Type == DbObjectType.Index && string.Equals(r.Name, index.Name, StringComparison.Ordinal)));
		}

		private void WriteIndex(StringBuilder text, OracleIndexModel index, string tableName)
		{
			StringBuilder create = new StringBuilder("CREATE ");
			if (index.IsUnique)
			{
				create.Append("UNIQUE ");
			}
			if (index.IsBitmap || index.IndexType == IndexTypes.Bitmap || index.IndexType == IndexTypes.FunctionBasedBitmap)
			{
				create.Append("BITMAP ");
			}
			create.Append("INDEX ").Append(Qualified(index.Name)).Append(" ON ").Append(Qualified(tableName));
			create.Append(" (").Append(string.Join(", ", index.SortOrders.Select(o => o.Key + (o.Value == SortDirection.Descending ? " DESC" : string.Empty)))).Append(')');
			if (index.IndexType == IndexTypes.Domain && !string.IsNullOrEmpty(index.IndexTypeName))
			{
				create.Append(NewLine).Append("INDEXTYPE IS ").Append(Qualified(index.IndexTypeOwner, index.IndexTypeName));
				if (!string.IsNullOrEmpty(index.Parameters))
				{
					create.Append(" PARAMETERS (").Append(Literal(index.Parameters)).Append(')');
				}
			}
			if (index.IsReverse)
			{
				create.Append(NewLine).Append("REVERSE");
			}
			if (Tablespaces && !string.IsNullOrEmpty(index.TablespaceName))
			{
				create.Append(NewLine).Append("TABLESPACE ").Append(Name(index.TablespaceName));
			}
			if (Option("IncludePhysicalAttributesClause", true) && index.PhysicalOptions != null && index.PhysicalOptions.HasValues)
			{
				create.Append(NewLine).Append(index.PhysicalOptions);
			}
			if (string.Equals(index.CompressionState, "ENABLED", StringComparison.OrdinalIgnoreCase))
			{
				create.Append(NewLine).Append("COMPRESS ").Append(index.Compress.ToString(CultureInfo.InvariantCulture));
			}
			if (index.IsVisible == false)
			{
				create.Append(NewLine).Append("INVISIBLE");
			}
			Statement(text, create.ToString());
		}

		private void WriteComments(StringBuilder text, string kind, string name, string description, IEnumerable<IDbObjectModel> columns)
		{
			bool first = true;
			if (Option("ExcludeComments", false))
			{
				return;
			}
			if (!string.IsNullOrEmpty(description))
			{
				text.Append(NewLine);
				first = false;
				Statement(text, "COMMENT ON " + kind + " " + Qualified(name) + " IS " + Literal(description));
			}
			foreach (DbObjectModel column in columns.OfType<DbObjectModel>())
			{
				if (!string.IsNullOrEmpty(column.Description))
				{
					if (first)
					{
						text.Append(NewLine);
						first = false;
					}
					Statement(text, "COMMENT ON COLUMN " + Qualified(name) + "." + Name(column.Name) + " IS " + Literal(column.Description));
				}
			}
		}

		#endregion

		#region views

		private void WriteView(StringBuilder text, OracleViewModel view)
		{
			StringBuilder create = new StringBuilder("CREATE OR REPLACE ");
			if (view.IsEditioning)
			{
				create.Append("EDITIONING ");
			}
			create.Append("VIEW ").Append(Qualified(view.Name));
			List<string> columns = view.Columns.Select(c => Name(c.Name)).ToList();
			if (columns.Count > 0)
			{
				create.Append(" (").Append(string.Join(", ", columns)).Append(')');
			}
			if (!string.IsNullOrEmpty(view.ViewType))
			{
				create.Append(" OF ").Append(Qualified(view.ViewTypeOwner, view.ViewType));
				if (!string.IsNullOrEmpty(view.OidText))
				{
					create.Append(" WITH OBJECT IDENTIFIER (").Append(view.OidText).Append(')');
				}
			}
			create.Append(NewLine).Append("AS").Append(NewLine).Append((view.DefinitionText ?? string.Empty).TrimEnd().TrimEnd(';'));
			string restrictions = view.Restrictions ?? string.Empty;
			string constraint = view.Constraint != null && !string.IsNullOrEmpty(view.Constraint.Name) && !string.Equals(view.Constraint.Generated, "GENERATED NAME", StringComparison.OrdinalIgnoreCase) ? " CONSTRAINT " + Name(view.Constraint.Name) : string.Empty;
			if (restrictions.IndexOf("Read Only", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				create.Append(NewLine).Append("WITH READ ONLY").Append(constraint);
			}
			else if (restrictions.IndexOf("Check Option", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				create.Append(NewLine).Append("WITH CHECK OPTION").Append(constraint);
			}
			Statement(text, create.ToString());
			WriteComments(text, "TABLE", view.Name, view.Description, view.Columns);
		}

		private void WriteMaterializedView(StringBuilder text, OracleMaterializedViewModel view)
		{
			StringBuilder create = new StringBuilder("CREATE MATERIALIZED VIEW ").Append(Qualified(view.Name));
			if (string.Equals(view.BuildMode, "PREBUILT", StringComparison.OrdinalIgnoreCase))
			{
				create.Append(NewLine).Append("ON PREBUILT TABLE");
			}
			else
			{
				if (!string.IsNullOrEmpty(view.TablespaceName))
				{
					create.Append(NewLine).Append("TABLESPACE ").Append(Name(view.TablespaceName));
				}
				if (!string.IsNullOrEmpty(view.BuildMode))
				{
					create.Append(NewLine).Append("BUILD ").Append(view.BuildMode);
				}
			}
			if (!view.IsUseIndex)
			{
				create.Append(NewLine).Append("USING NO INDEX");
			}
			string method = string.IsNullOrEmpty(view.RefreshMethod) ? "FORCE" : view.RefreshMethod;
			if (string.Equals(method, "NEVER", StringComparison.OrdinalIgnoreCase))
			{
				create.Append(NewLine).Append("NEVER REFRESH");
			}
			else
			{
				create.Append(NewLine).Append("REFRESH ").Append(method);
				if (!string.IsNullOrEmpty(view.RefreshMode) && !string.Equals(view.RefreshMode, "NEVER", StringComparison.OrdinalIgnoreCase))
				{
					create.Append(" ON ").Append(view.RefreshMode);
				}
				if (view.StartWith != DateTime.MinValue)
				{
					create.Append(" START WITH TO_DATE(").Append(Literal(view.StartWith.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture))).Append(", 'YYYY-MM-DD HH24:MI:SS')");
				}
				if (!string.IsNullOrEmpty(view.Next))
				{
					create.Append(" NEXT ").Append(view.Next);
				}
			}
			if (view.RewriteEnabled)
			{
				create.Append(NewLine).Append("ENABLE QUERY REWRITE");
			}
			create.Append(NewLine).Append("AS").Append(NewLine).Append((view.DefinitionText ?? string.Empty).TrimEnd().TrimEnd(';'));
			Statement(text, create.ToString());
			WriteComments(text, "MATERIALIZED VIEW", view.Name, view.Description, view.Columns);
		}

		private void WriteMaterializedViewLog(StringBuilder text, OracleMaterializedViewLogModel log)
		{
			StringBuilder create = new StringBuilder("CREATE MATERIALIZED VIEW LOG ON ").Append(Qualified(log.Master));
			if (!string.IsNullOrEmpty(log.TablespaceName))
			{
				create.Append(NewLine).Append("TABLESPACE ").Append(Name(log.TablespaceName));
			}
			List<string> with = new List<string>();
			if (log.IsWithObjectId)
			{
				with.Add("OBJECT ID");
			}
			if (log.IsWithPrimaryKey)
			{
				with.Add("PRIMARY KEY");
			}
			if (log.IsWithRowId)
			{
				with.Add("ROWID");
			}
			if (log.IsWithSequence)
			{
				with.Add("SEQUENCE");
			}
			List<string> columns = log.Columns.Where(c => !((OracleColumnModel)c).IsPrimary).Select(c => Name(c.Name)).ToList();
			if (with.Count > 0 || columns.Count > 0)
			{
				create.Append(NewLine).Append("WITH ").Append(string.Join(", ", with));
				if (columns.Count > 0)
				{
					create.Append(with.Count > 0 ? " " : string.Empty).Append('(').Append(string.Join(", ", columns)).Append(')');
				}
			}
			if (log.IsIncludeNewValues)
			{
				create.Append(NewLine).Append("INCLUDING NEW VALUES");
			}
			Statement(text, create.ToString());
		}

		#endregion

		#region program units, types, triggers

		private void WriteSource(StringBuilder text, OracleSourceObjectModel source)
		{
			string definition = (source.DefinitionText ?? string.Empty).Trim();
			if (definition.Length == 0)
			{
				return;
			}
			if (!definition.StartsWith("CREATE", StringComparison.OrdinalIgnoreCase))
			{
				definition = "CREATE OR REPLACE " + definition;
			}
			text.Append(definition.TrimEnd()).Append(NewLine).Append('/').Append(NewLine);
		}

		private void WriteCollectionType(StringBuilder text, OracleTypeModel type)
		{
			string kind = type is OracleArrayTypeModel ? "VARRAY(" + type.ArraySize.ToString(CultureInfo.InvariantCulture) + ")" : "TABLE";
			string element = !string.IsNullOrEmpty(type.TypeOwner) && !string.IsNullOrEmpty(type.TypeName)
				? (string.IsNullOrEmpty(type.TypeModification) ? string.Empty : type.TypeModification + " ") + Qualified(type.TypeOwner, type.TypeName)
				: type.GetElementTypeName();
			text.Append("CREATE OR REPLACE TYPE ").Append(Qualified(type.Name)).Append(" AS ").Append(kind).Append(" OF ").Append(element).Append(NewLine).Append('/').Append(NewLine);
		}

		private void WriteTrigger(StringBuilder text, OracleTriggerModel trigger)
		{
			StringBuilder create = new StringBuilder("CREATE OR REPLACE TRIGGER ").Append(Qualified(trigger.Name)).Append(NewLine);
			create.Append("  ").Append(trigger.Timing).Append(' ');
			string events = trigger.Event ?? string.Empty;
			if (trigger.UpdateColumns != null && trigger.UpdateColumns.Count > 0)
			{
				events = events.Replace("UPDATE", "UPDATE OF " + string.Join(", ", trigger.UpdateColumns));
			}
			create.Append(events).Append(" ON ");
			if (trigger.Target == null || trigger.Target.Type == DbObjectType.Server)
			{
				create.Append("DATABASE");
			}
			else if (trigger.Target.Type == DbObjectType.Database)
			{
				create.Append(Name(trigger.Target.Name)).Append(".SCHEMA");
			}
			else
			{
				create.Append(Qualified(trigger.Target));
			}
			if (!string.IsNullOrEmpty(trigger.ReferencingName) && (trigger.TimingObject ?? string.Empty).IndexOf("ROW", StringComparison.OrdinalIgnoreCase) >= 0
				&& !string.Equals(trigger.ReferencingName.Trim(), "REFERENCING NEW AS NEW OLD AS OLD", StringComparison.OrdinalIgnoreCase))
			{
				create.Append(NewLine).Append("  ").Append(trigger.ReferencingName.Trim());
			}
			if ((trigger.TimingObject ?? string.Empty).IndexOf("EACH ROW", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				create.Append(NewLine).Append("  FOR EACH ROW");
			}
			if (trigger.FollowTriggers != null && trigger.FollowTriggers.Count > 0)
			{
				create.Append(NewLine).Append("  FOLLOWS ").Append(string.Join(", ", trigger.FollowTriggers));
			}
			if (!string.IsNullOrEmpty(trigger.WhenClause))
			{
				create.Append(NewLine).Append("  WHEN (").Append(trigger.WhenClause.Trim()).Append(')');
			}
			create.Append(NewLine).Append((trigger.DefinitionText ?? string.Empty).Trim());
			text.Append(create).Append(NewLine).Append('/').Append(NewLine);
			if (!trigger.Enabled && !string.IsNullOrEmpty(trigger.Status))
			{
				Statement(text, "ALTER TRIGGER " + Qualified(trigger.Name) + " DISABLE");
			}
		}

		#endregion

		#region other schema objects

		private void WriteSequence(StringBuilder text, OracleSequenceModel sequence)
		{
			OracleSequenceBaseInfo info = sequence.SequenceBaseInfo;
			StringBuilder create = new StringBuilder("CREATE SEQUENCE ").Append(Qualified(sequence.Name));
			create.Append(NewLine).Append("  START WITH ").Append(Number(info.Initial));
			create.Append(NewLine).Append("  INCREMENT BY ").Append(Number(info.IncrementBy));
			create.Append(NewLine).Append("  MINVALUE ").Append(Number(info.MinValue));
			create.Append(NewLine).Append(info.MaxValue >= 1000000000000000000000000000m ? "  NOMAXVALUE" : "  MAXVALUE " + Number(info.MaxValue));
			create.Append(NewLine).Append(info.IsCycle ? "  CYCLE" : "  NOCYCLE");
			create.Append(NewLine).Append(info.CacheSize > 0 ? "  CACHE " + Number(info.CacheSize) : "  NOCACHE");
			create.Append(NewLine).Append(info.IsOrder ? "  ORDER" : "  NOORDER");
			if (sequence.IsKeepValues == true)
			{
				create.Append(NewLine).Append("  KEEP");
			}
			if (sequence.IsSession == true)
			{
				create.Append(NewLine).Append("  SESSION");
			}
			Statement(text, create.ToString());
		}

		private void WriteSynonym(StringBuilder text, OracleSynonymModel synonym)
		{
			bool isPublic = string.Equals(schema, "PUBLIC", StringComparison.Ordinal);
			StringBuilder create = new StringBuilder("CREATE ");
			if (isPublic)
			{
				create.Append("PUBLIC SYNONYM ").Append(Name(synonym.Name));
			}
			else
			{
				create.Append("SYNONYM ").Append(Qualified(synonym.Name));
			}
			create.Append(" FOR ");
			if (synonym.BaseObject != null)
			{
				string owner = synonym.BaseObject.Parent != null ? synonym.BaseObject.Parent.Name : null;
				create.Append(string.IsNullOrEmpty(owner) ? Name(synonym.BaseObject.Name) : Name(owner) + "." + Name(synonym.BaseObject.Name));
			}
			if (!string.IsNullOrEmpty(synonym.DbLink))
			{
				create.Append('@').Append(synonym.DbLink);
			}
			Statement(text, create.ToString());
		}

		private void WriteCluster(StringBuilder text, OracleClusterModel cluster)
		{
			StringBuilder create = new StringBuilder("CREATE CLUSTER ").Append(Qualified(cluster.Name));
			create.Append(" (").Append(string.Join(", ", cluster.Columns.OfType<OracleColumnModel>().Select(c => Name(c.Name) + " " + c.GetFullTypeName()))).Append(')');
			if (cluster.Size > 0)
			{
				create.Append(NewLine).Append("SIZE ").Append(cluster.Size.ToString(CultureInfo.InvariantCulture));
			}
			if (cluster.HashKey > 0)
			{
				if (cluster.IsSingleTable)
				{
					create.Append(NewLine).Append("SINGLE TABLE");
				}
				create.Append(NewLine).Append("HASHKEYS ").Append(cluster.HashKey.ToString(CultureInfo.InvariantCulture));
				if (!string.IsNullOrEmpty(cluster.HashFunction) && !string.Equals(cluster.HashFunction, "DEFAULT2", StringComparison.OrdinalIgnoreCase))
				{
					create.Append(NewLine).Append("HASH IS ").Append(cluster.HashFunction);
				}
			}
			if (!string.IsNullOrEmpty(cluster.TablespaceName))
			{
				create.Append(NewLine).Append("TABLESPACE ").Append(Name(cluster.TablespaceName));
			}
			if (cluster.PhysicalOptions != null && cluster.PhysicalOptions.HasValues)
			{
				create.Append(NewLine).Append(cluster.PhysicalOptions);
			}
			Statement(text, create.ToString());
			foreach (OracleIndexModel index in cluster.Indexes.OfType<OracleIndexModel>())
			{
				text.Append(NewLine);
				Statement(text, "CREATE INDEX " + Qualified(index.Name) + " ON CLUSTER " + Qualified(cluster.Name) + (string.IsNullOrEmpty(index.TablespaceName) ? string.Empty : NewLine + "TABLESPACE " + Name(index.TablespaceName)));
			}
		}

		private void WriteDatabaseLink(StringBuilder text, OracleDatabaseLinkModel link)
		{
			StringBuilder create = new StringBuilder("CREATE ");
			if (string.Equals(schema, "PUBLIC", StringComparison.Ordinal))
			{
				create.Append("PUBLIC ");
			}
			create.Append("DATABASE LINK ").Append(link.Name);
			if (string.Equals(link.ConnectTo, "CURRENT_USER", StringComparison.Ordinal))
			{
				create.Append(NewLine).Append("CONNECT TO CURRENT_USER");
			}
			else if (!string.IsNullOrEmpty(link.ConnectTo) && !string.Equals(link.ConnectTo, "CONNECTED_USER", StringComparison.Ordinal))
			{
				create.Append(NewLine).Append("CONNECT TO ").Append(Name(link.ConnectTo)).Append(" IDENTIFIED BY <password>");
			}
			if (!string.IsNullOrEmpty(link.ServiceName))
			{
				create.Append(NewLine).Append("USING ").Append(Literal(link.ServiceName));
			}
			Statement(text, create.ToString());
		}

		private void WriteXmlSchema(StringBuilder text, OracleXmlSchemaModel xmlSchema)
		{
			text.Append("BEGIN").Append(NewLine);
			text.Append("  DBMS_XMLSCHEMA.REGISTERSCHEMA(").Append(NewLine);
			text.Append("    SCHEMAURL => ").Append(Literal(xmlSchema.Name)).Append(',').Append(NewLine);
			text.Append("    SCHEMADOC => ").Append(Literal(xmlSchema.SchemaText)).Append(',').Append(NewLine);
			text.Append("    LOCAL => ").Append(xmlSchema.IsLocal ? "TRUE" : "FALSE").Append(");").Append(NewLine);
			text.Append("END;").Append(NewLine).Append('/').Append(NewLine);
		}

		#endregion

		#region accounts

		private void WriteUser(StringBuilder text, OracleUserModel user)
		{
			StringBuilder create = new StringBuilder("CREATE USER ").Append(Name(user.Name));
			if (string.Equals(user.Authentication, Authentications.External.ToString(), StringComparison.Ordinal))
			{
				create.Append(NewLine).Append("  IDENTIFIED EXTERNALLY");
			}
			else if (string.Equals(user.Authentication, Authentications.Global.ToString(), StringComparison.Ordinal))
			{
				create.Append(NewLine).Append("  IDENTIFIED GLOBALLY AS ").Append(Literal(user.ExternalName));
			}
			else
			{
				create.Append(NewLine).Append("  IDENTIFIED BY <password>");
			}
			if (!string.IsNullOrEmpty(user.DefaultTablespace))
			{
				create.Append(NewLine).Append("  DEFAULT TABLESPACE ").Append(Name(user.DefaultTablespace));
			}
			if (!string.IsNullOrEmpty(user.TemporaryTablespace))
			{
				create.Append(NewLine).Append("  TEMPORARY TABLESPACE ").Append(Name(user.TemporaryTablespace));
			}
			if (!string.IsNullOrEmpty(user.Profile))
			{
				create.Append(NewLine).Append("  PROFILE ").Append(Name(user.Profile));
			}
			if (!string.IsNullOrEmpty(user.AccountStatus) && user.AccountStatus.IndexOf("LOCKED", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				create.Append(NewLine).Append("  ACCOUNT LOCK");
			}
			Statement(text, create.ToString());
			WriteGrants(text, user);
		}

		private void WriteRole(StringBuilder text, OracleRoleModel role)
		{
			string identified = string.Equals(role.Authentication, Authentications.Password.ToString(), StringComparison.Ordinal) ? " IDENTIFIED BY <password>"
				: string.Equals(role.Authentication, Authentications.External.ToString(), StringComparison.Ordinal) ? " IDENTIFIED EXTERNALLY"
				: string.Equals(role.Authentication, Authentications.Global.ToString(), StringComparison.Ordinal) ? " IDENTIFIED GLOBALLY"
				: " NOT IDENTIFIED";
			Statement(text, "CREATE ROLE " + Name(role.Name) + identified);
			WriteGrants(text, role);
		}

		private void WriteGrants(StringBuilder text, OraclePrincipalModel principal)
		{
			List<string> grants = new List<string>();
			foreach (OraclePermissionModel permission in principal.SystemPrivileges.Concat(principal.RolesPrivileges))
			{
				grants.Add("GRANT " + permission.Action + " TO " + Name(principal.Name) + (permission.AdminOption ? " WITH ADMIN OPTION" : string.Empty));
			}
			foreach (OraclePermissionModel permission in principal.ObjectPrivileges)
			{
				if (permission.Target == null)
				{
					continue;
				}
				string target;
				if (permission.Target.Type == DbObjectType.Column && permission.Target.Parent != null)
				{
					IDbObjectReference table = permission.Target.Parent;
					target = "(" + Name(permission.Target.Name) + ") ON " + Qualified(table.Parent == null ? null : table.Parent.Name, table.Name);
				}
				else
				{
					target = "ON " + Qualified(permission.Target.Parent == null ? null : permission.Target.Parent.Name, permission.Target.Name);
				}
				grants.Add("GRANT " + permission.Action + (permission.Target.Type == DbObjectType.Column ? " " : " ") + target + " TO " + Name(principal.Name) + (permission.AdminOption ? " WITH GRANT OPTION" : string.Empty));
			}
			if (grants.Count > 0)
			{
				text.Append(NewLine);
				foreach (string grant in grants)
				{
					Statement(text, grant);
				}
			}
		}

		private void WriteProfile(StringBuilder text, OracleProfileModel profile)
		{
			List<KeyValuePair<string, string>> limits = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>("SESSIONS_PER_USER", profile.SessionPerUser),
				new KeyValuePair<string, string>("CPU_PER_SESSION", profile.CpuPerSession),
				new KeyValuePair<string, string>("CPU_PER_CALL", profile.CpuPerCall),
				new KeyValuePair<string, string>("CONNECT_TIME", profile.ConnectTime),
				new KeyValuePair<string, string>("IDLE_TIME", profile.IdleTime),
				new KeyValuePair<string, string>("LOGICAL_READS_PER_SESSION", profile.LocalReadsPerSession),
				new KeyValuePair<string, string>("LOGICAL_READS_PER_CALL", profile.LocalReadsPerCall),
				new KeyValuePair<string, string>("COMPOSITE_LIMIT", profile.CompositeLimit),
				new KeyValuePair<string, string>("PRIVATE_SGA", profile.PrivateSga),
				new KeyValuePair<string, string>("FAILED_LOGIN_ATTEMPTS", profile.FailedLoginAttempts),
				new KeyValuePair<string, string>("PASSWORD_LIFE_TIME", profile.PasswordLifeTime),
				new KeyValuePair<string, string>("PASSWORD_REUSE_TIME", profile.PasswordReuseTime),
				new KeyValuePair<string, string>("PASSWORD_REUSE_MAX", profile.PasswordReuseMax),
				new KeyValuePair<string, string>("PASSWORD_LOCK_TIME", profile.PasswordLockTime),
				new KeyValuePair<string, string>("PASSWORD_GRACE_TIME", profile.PasswordGraceTime),
				new KeyValuePair<string, string>("PASSWORD_VERIFY_FUNCTION", profile.PasswordVerifyFunction)
			};
			StringBuilder create = new StringBuilder("CREATE PROFILE ").Append(Name(profile.Name)).Append(" LIMIT");
			foreach (KeyValuePair<string, string> limit in limits.Where(l => !string.IsNullOrEmpty(l.Value)))
			{
				create.Append(NewLine).Append("  ").Append(limit.Key).Append(' ').Append(limit.Value);
			}
			Statement(text, create.ToString());
		}

		#endregion
	}
}
