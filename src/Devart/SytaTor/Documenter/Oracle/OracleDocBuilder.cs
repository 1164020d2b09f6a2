using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.Documenter.ModelBuilder;
using Devart.SytaTor.Documenter.Oracle.ModelBuilder;
using Devart.SytaTor.Oracle;

namespace Devart.SytaTor.Documenter.Oracle
{
	/// <summary>
	/// What the Oracle model builders share: the page of an object (Id = the model's UID), its
	/// description, the grids of columns, keys, indexes and triggers, the permission list and the
	/// SQL script, and the image ids of the Oracle object kinds.
	/// </summary>
	internal static class OracleDocBuilder
	{
		/// <summary>
		/// These ids are only copied into DocModel.ImageId, so they must match what the image
		/// provider expects.
		/// </summary>
		public const int ImageServer = 1001;
		public const int ImageSchema = 1006;
		public const int ImageTable = 1018;
		public const int ImageView = 1019;
		public const int ImageTrigger = 1021;
		public const int ImageProcedure = 1024;
		public const int ImageFunction = 1025;
		public const int ImagePackage = 1026;
		public const int ImageSequence = 1027;
		public const int ImageSynonym = 1028;
		public const int ImageCluster = 1029;
		public const int ImageDatabaseLink = 1031;
		public const int ImageXmlSchema = 1032;
		public const int ImageObjectType = 1033;
		public const int ImageCollectionType = 1034;
		public const int ImageUserTableType = 1035;
		public const int ImageMaterializedView = 1036;
		public const int ImageMaterializedViewLog = 1037;
		public const int ImageUser = 1400;
		public const int ImageRole = 1403;
		public const int ImageProfile = 1408;
		public const int ImageFolder = 828;

		/// <summary>
		/// The page of an object: its kind, UID, name, image and owner.
		/// </summary>
		public static DocModel CreateModel(string objectType, IDbObjectModel objectModel, IDocModel owner, int imageId)
		{
			DocModel model = new DocModel(objectType);
			// The page Id is the model's UID, the same value CreateRow gives to grid rows.
			model.Id = objectModel.UID;
			model.Name = objectModel.Name;
			model.ImageId = imageId;
			model.Owner = owner;
			return model;
		}

		/// <summary>
		/// A row of a grid (column, key, index ...) with its name shown.
		/// </summary>
		public static DocModel CreateRow(string objectType, IDbObjectModel objectModel, DocModel owner)
		{
			DocModel row = new DocModel(objectType);
			row.Id = objectModel.UID;
			row.Name = objectModel.Name;
			// The next line expects DocModel to hold a "Name" member of type Property, and it
			// throws if that member is missing or of another type.
			row.Owner = owner;
			((Property)row.GetProperty("Name")).Visible = true;
			return row;
		}

		public static void AddDescription(DocModel model, string description)
		{
			// A null description becomes an empty string, so the memo is always present.
			model.AddMember(new IncludableProperty("Description", description ?? string.Empty, PresentationType.Memo, DocumenterSR.PropertyNameDescription));
		}

		public static void AddProperty(DocModel model, string name, object value, string displayName)
		{
			model.AddProperty(new IncludableProperty(name, value, PresentationType.Plain, displayName));
		}

		/// <summary>
		/// Adds the property only when it has a value (a text that is not empty).
		/// </summary>
		public static void AddOptionalProperty(DocModel model, string name, object value, string displayName)
		{
			// Only null and whitespace-only strings are skipped. Values such as false or 0 are
			// still added.
			if (value == null || value is string && ((string)value).Trim().Length == 0)
			{
				return;
			}
			// Strings are stored trimmed, so "  VALID " becomes "VALID".
			AddProperty(model, name, value is string ? ((string)value).Trim() : value, displayName);
		}

		/// <summary>
		/// A date the server did not give is shown empty.
		/// </summary>
		public static object Date(DateTime date)
		{
			// DateTime.MinValue, the default of DateTime, stands for "not given".
			return date == DateTime.MinValue ? null : (object)date;
		}

		public static void AddDates(DocModel model, DateTime created, DateTime modified)
		{
			AddProperty(model, "Created", Date(created), DocumenterSR.PropertyNameCreated);
			AddProperty(model, "LastModified", Date(modified), DocumenterSR.PropertyNameLastModified);
		}

		/// <summary>
		/// The schema (database model) the object is in.
		/// </summary>
		public static IDbObjectModel GetSchema(IDbObjectModel model)
		{
			// The walk starts at the model itself and stops when a parent or its object is null. A
			// Database model returns itself.
			for (IDbObjectModel current = model; current != null; current = current.Parent == null ? null : current.Parent.Object)
			{
				if (current.Type == DbObjectType.Database)
				{
					return current;
				}
			}
			return null;
		}

		/// <summary>
		/// The server model the object is read from.
		/// </summary>
		public static IDbObjectModel GetServer(IDbObjectModel model)
		{
			for (IDbObjectModel current = model; current != null; current = current.Parent == null ? null : current.Parent.Object)
			{
				if (current.Type == DbObjectType.Server)
				{
					return current;
				}
			}
			return null;
		}

		/// <summary>
		/// The "Permissions" list: the object grants of the server on this object.
		/// </summary>
		public static void AddPermissions(IDbObjectModel objectModel, DocModel model)
		{
			IDbObjectModel server = GetServer(objectModel);
			// AddPermissionProperties reads model.Owner.Owner, so a page with no owner, or an
			// object with no server above it, gets an empty list instead.
			if (server != null && model.Owner != null)
			{
				OracleModelBuilderUtils.AddPermissionProperties(objectModel, server, model);
			}
			else
			{
				// The member always exists, so BuildPermissionDependencies and the templates can
				// find "Permissions".
				model.AddMember(new IncludableProperty("Permissions", new IncludableList<IDocModel>(0), PresentationType.List, true, DocumenterSR.PropertyNamePermissions));
			}
		}

		public static void BuildPermissionDependencies(IDocModel model)
		{
			IProperty permissions = model.GetMember("Permissions");
			// OracleModelBuilderUtils casts the value without checks, so it is called only for a
			// non-empty sequence of IDocModel.
			if (permissions != null && permissions.Value is IEnumerable<IDocModel> && ((IEnumerable<IDocModel>)permissions.Value).Any())
			{
				OracleModelBuilderUtils.BuildPermissionDependencies(model);
			}
		}

		/// <summary>
		/// The "SqlScript" member: the object's DDL written by the provider's DDL generator.
		/// </summary>
		public static void AddSqlScript(BuilderContext context, ITextCache cache, IDbObjectModel objectModel, DocModel model)
		{
			// With no context or no container in it, the Oracle provider's shared container is
			// used.
			IIocContainer container = context != null && context.Container != null ? context.Container : ServiceManager.GetContainer(Constants.OracleProviderId);
			string script;
			try
			{
				// Any failure other than OutOfMemoryException is traced, and the page gets an
				// empty script so that the rest of the document is still built.
				script = OracleModelBuilderUtils.GetDdlGeneratorObjectScript(container, objectModel);
			}
			catch (Exception ex) when (!(ex is OutOfMemoryException))
			{
				ServiceManager.TraceException(typeof(OracleDocBuilder), ex);
				script = string.Empty;
			}
			ModelBuilderUtils.AddSqlScriptProperty(cache, model, script);
		}

		#region grids

		/// <summary>
		/// The rows of a Columns grid; with a table, each row starts with the keys the column is in.
		/// Rows are IDocModels, so the preview wraps each and saves its description on its own.
		/// </summary>
		public static IncludableList<IDocModel> BuildColumns(IEnumerable<IDbObjectModel> columns, DocModel owner, IDbObjectModel table)
		{
			// The list is built once. Its count sizes the rows, but only ColumnModel items become
			// rows.
			List<IDbObjectModel> list = columns.ToList();
			IncludableList<IDocModel> rows = new IncludableList<IDocModel>(list.Count);
			foreach (ColumnModel column in list.OfType<ColumnModel>())
			{
				OracleColumnModel oracleColumn = column as OracleColumnModel;
				DocModel row = CreateRow("Column", column, owner);
				if (table != null)
				{
					// "Key" is inserted at index 0 so that it comes before the name and type.
					row.InsertProperty(0, new IncludableProperty("Key", BuildKeys(table, column.Name), PresentationType.Property, OracleDocumenterSR.ColumnKey));
				}
				row.AddProperty(new IncludableProperty("DataType", GetTypeText(column), PresentationType.Property, OracleDocumenterSR.ColumnDataType));
				row.AddProperty(new IncludableProperty("Nullable", column.Nullable, PresentationType.Property, OracleDocumenterSR.ColumnNullable));
				row.AddProperty(new IncludableProperty("Default", GetDefault(column), PresentationType.Property, OracleDocumenterSR.ColumnDefault));
				// A column that is not an OracleColumnModel has an empty Extra.
				row.AddProperty(new IncludableProperty("Extra", oracleColumn == null ? string.Empty : GetExtra(oracleColumn), PresentationType.Property, OracleDocumenterSR.ColumnExtra));
				row.AddMember(new IncludableProperty("Description", column.Description ?? string.Empty, PresentationType.Text, DocumenterSR.PropertyNameDescription));
				rows.Add(row);
			}
			return rows;
		}

		private static string GetTypeText(ColumnModel column)
		{
			OracleColumnModel oracleColumn = column as OracleColumnModel;
			string type;
			if (oracleColumn != null)
			{
				type = oracleColumn.GetFullTypeName();
			}
			else if (column.DataType == null)
			{
				type = string.Empty;
			}
			else
			{
				DataTypeModel model = column.DataType.Object as DataTypeModel;
				type = model != null ? model.GetFullTypeName() : column.DataType.Name;
			}
			// The owner prefix replaces the computed type when the column has a type owner and its
			// type is not an OracleDataTypeModel with IsNonDimentional false. For example, owner
			// "HR" and type "ADDR_T" give "HR.ADDR_T".
			if (oracleColumn != null && !string.IsNullOrEmpty(oracleColumn.DataTypeOwner) && column.DataType != null && !(column.DataType.Object is OracleDataTypeModel && !((OracleDataTypeModel)column.DataType.Object).IsNonDimentional))
			{
				type = oracleColumn.DataTypeOwner + "." + column.DataType.Name;
			}
			// A REF column gets a prefix, for example "REF HR.ADDR_T". A null type becomes an
			// empty string.
			return oracleColumn != null && oracleColumn.IsReference ? "REF " + type : type ?? string.Empty;
		}

		private static string GetDefault(ColumnModel column)
		{
			OracleColumnModel oracleColumn = column as OracleColumnModel;
			// A virtual column shows no default, because its expression goes to Extra.
			if (oracleColumn != null && oracleColumn.IsVirtual)
			{
				return string.Empty;
			}
			return (column.DefaultValue ?? string.Empty).Trim();
		}

		/// <summary>
		/// Identity, virtual, hidden and nested-table columns.
		/// </summary>
		private static string GetExtra(OracleColumnModel column)
		{
			// The parts are joined by single spaces in a fixed order. For example, a virtual
			// hidden column gives "GENERATED ALWAYS AS (A+B) VIRTUAL INVISIBLE".
			List<string> extra = new List<string>();
			if (column.IdentityOptions != null)
			{
				extra.Add(column.IdentityOptions.ToString());
			}
			if (column.IsVirtual)
			{
				extra.Add("GENERATED ALWAYS AS (" + column.ComputeExpression + ") VIRTUAL");
			}
			// IsDefaultOnNulls is compared with true, so a null value counts as false.
			if (column.IsDefaultOnNulls == true)
			{
				extra.Add("DEFAULT ON NULL");
			}
			if (column.IsHidden)
			{
				extra.Add("INVISIBLE");
			}
			if (column.IsNestedTable && !string.IsNullOrEmpty(column.NestedTableName))
			{
				extra.Add("NESTED TABLE STORE AS " + column.NestedTableName);
			}
			return string.Join(" ", extra);
		}

		private static KeyModelReference BuildKeys(IDbObjectModel table, string column)
		{
			KeyModelReference keys = new KeyModelReference();
			// The unique keys are filtered once and then split into the primary and unique lines.
			List<OracleUniqueKeyModel> uniqueKeys = table.Members.OfType<OracleUniqueKeyModel>().Where(k => Contains(k.ColumnNames, column)).ToList();
			AddKeys(keys, "Primary", "Keys", uniqueKeys.Where(k => k.IsPrimary).Select(k => string.Format(OracleDocumenterSR.KeyPrimary, k.Name)));
			AddKeys(keys, "UniqueKey", "Keys", uniqueKeys.Where(k => !k.IsPrimary).Select(k => string.Format(OracleDocumenterSR.KeyUnique, k.Name)));
			AddKeys(keys, "ForeignKey", "ForeignKeys", table.Members.OfType<OracleForeignKeyModel>().Where(k => Contains(k.ColumnNames, column))
				.Select(k => string.Format(OracleDocumenterSR.KeyForeign, k.Name, k.TargetTable == null ? string.Empty : k.TargetTable.Name)));
			// An index matches when the column is one of its sort-order keys.
			AddKeys(keys, "Index", "Indexes", table.Members.OfType<OracleIndexModel>().Where(i => Contains(i.SortOrders.Select(o => o.Key), column)).Select(i => string.Format(OracleDocumenterSR.KeyIndex, i.Name)));
			return keys;
		}

		private static void AddKeys(KeyModelReference keys, string objectType, string member, IEnumerable<string> descriptions)
		{
			List<string> list = descriptions.ToList();
			// A category with no lines is left out. KeyCount is the number of lines joined by
			// newlines, for example two indexes give KeyCount 2.
			if (list.Count > 0)
			{
				keys.Keys.Add(new KeyModelInfo { ObjectType = objectType, KeyMember = member, KeyCount = list.Count, Description = string.Join(Environment.NewLine, list) });
			}
		}

		/// <summary>
		/// Names compare as the server stores them; a quoted name ("Id") also matches.
		/// </summary>
		private static bool Contains(IEnumerable<string> columns, string column)
		{
			// Quotes are trimmed only from the key's side, so the key name "\"Id\"" matches the
			// column "Id", but the key name "Id" does not match the column "\"Id\"".
			return columns.Any(c => string.Equals(c, column, StringComparison.Ordinal) || string.Equals(c.Trim('"'), column, StringComparison.Ordinal));
		}

		public static IncludableList<DocModel> BuildIndexes(IDbObjectModel owner, DocModel model)
		{
			// The list capacities here are only hints, and the lists grow as needed.
			IncludableList<DocModel> rows = new IncludableList<DocModel>(4);
			foreach (OracleIndexModel index in owner.Members.OfType<OracleIndexModel>())
			{
				DocModel row = CreateRow("Index", index, model);
				// Descending columns carry a suffix, for example "A, B DESC".
				row.AddProperty(new IncludableProperty("Columns", string.Join(", ", index.SortOrders.Select(o => o.Key + (o.Value == SortDirection.Descending ? " DESC" : string.Empty))), PresentationType.Property, OracleDocumenterSR.ColumnColumns));
				row.AddProperty(new IncludableProperty("IndexType", GetIndexType(index), PresentationType.Property, OracleDocumenterSR.ColumnIndexType));
				row.AddProperty(new IncludableProperty("Unique", index.IsUnique, PresentationType.Property, OracleDocumenterSR.ColumnUnique));
				row.AddProperty(new IncludableProperty("Status", index.Status ?? string.Empty, PresentationType.Property, OracleDocumenterSR.ColumnStatus));
				rows.Add(row);
			}
			return rows;
		}

		private static string GetIndexType(OracleIndexModel index)
		{
			string indexType;
			switch (index.IndexType)
			{
				case IndexTypes.Bitmap:
					indexType = "BITMAP";
					break;
				case IndexTypes.FunctionBasedNormal:
					indexType = "FUNCTION-BASED NORMAL";
					break;
				case IndexTypes.FunctionBasedBitmap:
					indexType = "FUNCTION-BASED BITMAP";
					break;
				case IndexTypes.Domain:
					// A domain index with a type name shows the owner and name, for example
					// "DOMAIN (OWNER.NAME)". Without a type name it is plain "DOMAIN".
					indexType = "DOMAIN" + (string.IsNullOrEmpty(index.IndexTypeName) ? string.Empty : " (" + index.IndexTypeOwner + "." + index.IndexTypeName + ")");
					break;
				case IndexTypes.IotTop:
					indexType = "IOT - TOP";
					break;
				case IndexTypes.Lob:
					indexType = "LOB";
					break;
				// Any index type not listed here, including a plain B-tree, is shown as NORMAL.
				default:
					indexType = "NORMAL";
					break;
			}
			// REVERSE is appended to any type, for example "NORMAL REVERSE".
			return index.IsReverse ? indexType + " REVERSE" : indexType;
		}

		public static IncludableList<DocModel> BuildKeys(IDbObjectModel owner, DocModel model)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(2);
			// Primary keys come first. OrderBy is stable, so the unique keys keep their member
			// order.
			foreach (OracleUniqueKeyModel key in owner.Members.OfType<OracleUniqueKeyModel>().OrderBy(k => k.IsPrimary ? 0 : 1))
			{
				DocModel row = CreateRow(key.IsPrimary ? "PrimaryKey" : "UniqueKey", key, model);
				row.AddProperty(new IncludableProperty("Type", key.IsPrimary ? OracleDocumenterSR.KeyTypePrimary : OracleDocumenterSR.KeyTypeUnique, PresentationType.Property, DocumenterSR.PropertyNameType));
				row.AddProperty(new IncludableProperty("Columns", string.Join(", ", key.ColumnNames), PresentationType.Property, OracleDocumenterSR.ColumnColumns));
				row.AddProperty(new IncludableProperty("Enabled", key.IsEnabled, PresentationType.Property, OracleDocumenterSR.ColumnEnabled));
				rows.Add(row);
			}
			return rows;
		}

		public static IncludableList<DocModel> BuildForeignKeys(IDbObjectModel owner, DocModel model)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(2);
			string ownSchema = owner.Parent == null ? null : owner.Parent.Name;
			foreach (OracleForeignKeyModel key in owner.Members.OfType<OracleForeignKeyModel>())
			{
				DocModel row = CreateRow("ForeignKey", key, model);
				string target = string.Empty;
				if (key.TargetTable != null)
				{
					string schema = key.TargetTable.Parent == null ? null : key.TargetTable.Parent.Name;
					// The schema is left off when it is unknown or equals the owner's own schema.
					// A table in another schema is shown as, for example, "SALES.ORDERS".
					target = string.IsNullOrEmpty(schema) || string.Equals(schema, ownSchema, StringComparison.Ordinal) ? key.TargetTable.Name : schema + "." + key.TargetTable.Name;
				}
				row.AddProperty(new IncludableProperty("Columns", string.Join(", ", key.ColumnNames), PresentationType.Property, OracleDocumenterSR.ColumnColumns));
				row.AddProperty(new IncludableProperty("ReferencedTable", target, PresentationType.Property, OracleDocumenterSR.ColumnReferencedTable));
				row.AddProperty(new IncludableProperty("ReferencedColumns", string.Join(", ", key.ReferencedColumnNames), PresentationType.Property, OracleDocumenterSR.ColumnReferencedColumns));
				row.AddProperty(new IncludableProperty("OnDelete", key.DeleteRule ?? string.Empty, PresentationType.Property, OracleDocumenterSR.ColumnOnDelete));
				row.AddProperty(new IncludableProperty("Enabled", key.IsEnabled, PresentationType.Property, OracleDocumenterSR.ColumnEnabled));
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>
		/// Check constraints, leaving out the NOT NULL checks the server names itself.
		/// </summary>
		public static IncludableList<DocModel> BuildChecks(IDbObjectModel owner, DocModel model)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(2);
			foreach (OracleCheckConstraintModel check in owner.Members.OfType<OracleCheckConstraintModel>())
			{
				// User-named NOT NULL checks are still listed. Only the server-named ones are
				// skipped.
				if (IsNotNullCheck(check))
				{
					continue;
				}
				DocModel row = CreateRow("CheckConstraint", check, model);
				row.AddProperty(new IncludableProperty("Condition", (check.LogicalExpression ?? string.Empty).Trim(), PresentationType.Property, OracleDocumenterSR.ColumnCondition));
				row.AddProperty(new IncludableProperty("Enabled", check.IsEnabled, PresentationType.Property, OracleDocumenterSR.ColumnEnabled));
				rows.Add(row);
			}
			return rows;
		}

		private static bool IsNotNullCheck(OracleCheckConstraintModel check)
		{
			string expression = (check.LogicalExpression ?? string.Empty).Trim();
			// Only a generated-name check that ends in IS NOT NULL and contains no AND or OR
			// counts, for example "ID" IS NOT NULL.
			return string.Equals(check.Generated, "GENERATED NAME", StringComparison.OrdinalIgnoreCase)
				&& expression.EndsWith("IS NOT NULL", StringComparison.OrdinalIgnoreCase)
				&& expression.IndexOf(" AND ", StringComparison.OrdinalIgnoreCase) < 0 && expression.IndexOf(" OR ", StringComparison.OrdinalIgnoreCase) < 0;
		}

		/// <summary>
		/// The triggers of the schema that fire on the table or view.
		/// </summary>
		public static IncludableList<DocModel> BuildTriggers(IDbObjectModel target, DocModel model)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(2);
			IDbObjectModel schema = GetSchema(target);
			// An object outside any schema gets an empty trigger grid.
			if (schema == null)
			{
				return rows;
			}
			foreach (OracleTriggerModel trigger in schema.Members.GetMembersOfType(DbObjectType.Trigger).OfType<OracleTriggerModel>())
			{
				// A trigger matches its target by reference, or, when the target object is not
				// resolved, by type and exact name.
				if (trigger.Target == null || !(ReferenceEquals(trigger.Target.Object, target) || trigger.Target.Object == null && trigger.Target.Type == target.Type && string.Equals(trigger.Target.Name, target.Name, StringComparison.Ordinal)))
				{
					continue;
				}
				DocModel row = CreateRow("Trigger", trigger, model);
				// Timing and level are joined and trimmed, for example "BEFORE" and "EACH ROW"
				// give "BEFORE EACH ROW". A missing part leaves no extra space.
				row.AddProperty(new IncludableProperty("Timing", ((trigger.Timing ?? string.Empty) + " " + (trigger.TimingObject ?? string.Empty)).Trim(), PresentationType.Property, OracleDocumenterSR.ColumnTiming));
				row.AddProperty(new IncludableProperty("Event", trigger.Event ?? string.Empty, PresentationType.Property, OracleDocumenterSR.ColumnEvent));
				row.AddProperty(new IncludableProperty("Status", trigger.Status ?? string.Empty, PresentationType.Property, OracleDocumenterSR.ColumnStatus));
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>
		/// The parameters of a routine (the RETURN value first).
		/// </summary>
		public static IncludableList<DocModel> BuildParameters(IDbObjectModel routine, DocModel model)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(4);
			// The RETURN value comes first, and the other parameters keep their member order
			// because OrderBy is stable.
			foreach (ParameterModel parameter in routine.Members.OfType<ParameterModel>().OrderBy(p => p.Direction == System.Data.ParameterDirection.ReturnValue ? 0 : 1))
			{
				DocModel row = CreateRow("Parameter", parameter, model);
				DataTypeModel type = parameter.DataType == null ? null : parameter.DataType.Object as DataTypeModel;
				// The full type name is used when the type object is a DataTypeModel. Otherwise
				// the reference name is used, or an empty string when there is no data type.
				row.AddProperty(new IncludableProperty("DataType", type != null ? type.GetFullTypeName() : parameter.DataType == null ? string.Empty : parameter.DataType.Name, PresentationType.Property, OracleDocumenterSR.ColumnDataType));
				row.AddProperty(new IncludableProperty("Direction", GetDirection(parameter.Direction), PresentationType.Property, OracleDocumenterSR.ColumnDirection));
				rows.Add(row);
			}
			return rows;
		}

		private static string GetDirection(System.Data.ParameterDirection direction)
		{
			switch (direction)
			{
				case System.Data.ParameterDirection.Output:
					return "OUT";
				case System.Data.ParameterDirection.InputOutput:
					return "IN OUT";
				case System.Data.ParameterDirection.ReturnValue:
					return "RETURN";
				// Input and any direction not listed here are shown as IN.
				default:
					return "IN";
			}
		}

		#endregion

		#region lists of a server or schema

		/// <summary>
		/// A list member (Databases, Users, Tables ...): owned by its page before its items are
		/// built, so that their builders find the page above them.
		/// </summary>
		public static DocModelCollection CreateCollection(DocModel owner, string name, string displayName)
		{
			DocModelCollection collection = new DocModelCollection();
			collection.Name = name;
			collection.DisplayName = displayName;
			// Every list shows the folder image, whatever it holds.
			collection.ImageId = ImageFolder;
			collection.Owner = owner;
			return collection;
		}

		#endregion
	}
}
