using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.MySql.ModelBuilder;
using Devart.SytaTor.MySql;
using TriggerDocumenter;
using ColumnDocumentation;

namespace TableDocumentation
{
	/// <summary>
	/// Builds the documentation page of a MySQL table: its description and properties, and the
	/// grids of its columns (with their keys), indexes, keys, foreign keys, check constraints,
	/// partitions, triggers and permissions, and its CREATE TABLE script.
	/// </summary>
	internal class TableModelBuilder : IModelBuilder, IEmptyModelBuilder
	{
		private readonly ITextCache textCache;

		public TableModelBuilder(ITextCache textCache)
		{
			this.textCache = textCache;
		}

		/// <summary>
		/// The template: the same keys as a built table, with no values.
		/// </summary>
		public IDocModel Build(IDocModel ownerModel)
		{
			// Each member key gets a null value here, so the template lists the keys a built table
			// may carry. Keep any key added to the filled Build below in step with this list.
			DocModel model = new DocModel("Table");
			model.Owner = ownerModel;
			model.AddMember(new IncludableProperty("Description", null, PresentationType.Memo, DocumenterSR.PropertyNameDescription));
			// A null table takes the template branch of AddProperties, which adds every property,
			// including those a real table adds only when it has a value.
			AddProperties(model, null);
			model.AddMember(new IncludableProperty("Columns", null, PresentationType.Table, true, DocumenterSR.PropertyNameColumns));
			model.AddMember(new IncludableProperty("Indexes", null, PresentationType.Table, true, DocumenterSR.PropertyNameIndexes));
			model.AddMember(new IncludableProperty("Keys", null, PresentationType.Table, true, MySqlDocumenterSR.MemberNameKeys));
			model.AddMember(new IncludableProperty("ForeignKeys", null, PresentationType.Table, true, MySqlDocumenterSR.MemberNameForeignKeys));
			model.AddMember(new IncludableProperty("CheckConstraints", null, PresentationType.Table, true, MySqlDocumenterSR.MemberNameCheckConstraints));
			model.AddMember(new IncludableProperty("Partitions", null, PresentationType.Table, true, MySqlDocumenterSR.MemberNamePartitions));
			model.AddMember(new IncludableProperty("Triggers", null, PresentationType.Table, true, DocumenterSR.PropertyNameTriggers));
			model.AddMember(new IncludableProperty("Permissions", null, PresentationType.Table, true, DocumenterSR.PropertyNamePermissions));
			model.AddMember(new IncludableProperty("SqlScript", null, PresentationType.Script, true, DocumenterSR.PropertyNameSqlScript));
			model.AddMember(new IncludableProperty("DependsOn", null, PresentationType.List, true, DocumenterSR.PropertyNameDependsOn));
			model.AddMember(new IncludableProperty("UsedBy", null, PresentationType.List, true, DocumenterSR.PropertyNameUsedBy));
			return model;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			MySqlTableModel table = (MySqlTableModel)objectModel;
			DocModel model = new DocModel("Table");
			model.Id = table.UID;
			model.Name = table.ModelName.Name;
			model.ImageId = 1018;
			model.Owner = ownerModel;

			// A null table comment becomes an empty string, so a built table's Description is
			// never null; only the template's is.
			model.AddMember(new IncludableProperty("Description", table.Comment ?? string.Empty, PresentationType.Memo, DocumenterSR.PropertyNameDescription));
			AddProperties(model, table);

			model.AddMember(new IncludableProperty("Columns", new ColumnsBuilder().BuildByObjectCollection(table.Columns, model, table), PresentationType.Table, true, DocumenterSR.PropertyNameColumns));
			model.AddMember(new IncludableProperty("Indexes", BuildIndexes(table, model), PresentationType.Table, true, DocumenterSR.PropertyNameIndexes));
			model.AddMember(new IncludableProperty("Keys", BuildKeys(table, model), PresentationType.Table, true, MySqlDocumenterSR.MemberNameKeys));
			model.AddMember(new IncludableProperty("ForeignKeys", BuildForeignKeys(table, model), PresentationType.Table, true, MySqlDocumenterSR.MemberNameForeignKeys));
			model.AddMember(new IncludableProperty("CheckConstraints", BuildChecks(table, model), PresentationType.Table, true, MySqlDocumenterSR.MemberNameCheckConstraints));
			model.AddMember(new IncludableProperty("Partitions", BuildPartitions(table, model), PresentationType.Table, true, MySqlDocumenterSR.MemberNamePartitions));
			// Triggers are not members of the table. They are found among the database's members,
			// so a table with no parent database gets an empty Triggers grid.
			model.AddMember(new IncludableProperty("Triggers", new MySqlTriggerModelBuilder().BuildTriggerModels(GetTriggers(table), model), PresentationType.Table, true, DocumenterSR.PropertyNameTriggers));

			// Walks table to database to server. If any parent is missing, server stays null and
			// no Permissions member is added at all.
			IDbObjectModel database = table.Parent == null ? null : table.Parent.Object;
			IDbObjectModel server = database == null || database.Parent == null ? null : database.Parent.Object;
			if (server != null)
			{
				MySqlModelBuilderUtils.AddPermissionProperties(table, server, model);
			}
			// A null builderContext passes a null container and null connection support rather
			// than failing here.
			MySqlModelBuilderUtils.AddSqlScriptProperty(builderContext == null ? null : builderContext.Container, builderContext == null ? null : builderContext.ConnectionSupport, textCache, table, model);
			return model;
		}

		/// <summary>
		/// Links the owners of the permissions to the server's user and role pages.
		/// </summary>
		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
			// The Permissions member is absent when no server was found, and has a null value in
			// the template. Both cases skip linking.
			if (model.GetMember("Permissions") != null && model.GetMember("Permissions").Value != null)
			{
				MySqlModelBuilderUtils.BuildPermissionDependencies(model);
			}
		}

		private static void AddProperties(DocModel model, MySqlTableModel table)
		{
			bool template = table == null;
			model.AddProperty(new IncludableProperty("Engine", template ? null : table.Engine, PresentationType.Plain, MySqlDocumenterSR.PropertyNameEngine));
			model.AddProperty(new IncludableProperty("RowFormat", template ? null : (object)table.RowFormat, PresentationType.Plain, MySqlDocumenterSR.PropertyNameRowFormat));
			model.AddProperty(new IncludableProperty("Collation", template ? null : table.Collation, PresentationType.Plain, DocumenterSR.PropertyNameCollationName));
			model.AddProperty(new IncludableProperty("CharacterSet", template ? null : table.Charset, PresentationType.Plain, MySqlDocumenterSR.PropertyNameCharacterSet));
			// An AutoIncrement of 0 keeps the key but shows it empty. MinRows and MaxRows below
			// drop the key instead.
			model.AddProperty(new IncludableProperty("AutoIncrement", template || table.AutoIncrement == 0 ? null : (object)table.AutoIncrement, PresentationType.Plain, MySqlDocumenterSR.PropertyNameAutoIncrement));
			model.AddProperty(new IncludableProperty("AverageRowLength", template ? null : (object)table.AverageRowLength, PresentationType.Plain, MySqlDocumenterSR.PropertyNameAverageRowLength));
			model.AddProperty(new IncludableProperty("Partitioned", template ? null : (object)table.IsPartitioned, PresentationType.Plain, MySqlDocumenterSR.PropertyNamePartitioned));
			// MinRows, MaxRows, Connection and TableType are added only when set. The template
			// always adds them, so it holds every key a table can have.
			if (template || table.MinRows != 0)
			{
				model.AddProperty(new IncludableProperty("MinRows", template ? null : (object)table.MinRows, PresentationType.Plain, MySqlDocumenterSR.PropertyNameMinRows));
			}
			if (template || table.MaxRows != 0)
			{
				model.AddProperty(new IncludableProperty("MaxRows", template ? null : (object)table.MaxRows, PresentationType.Plain, MySqlDocumenterSR.PropertyNameMaxRows));
			}
			if (template || !string.IsNullOrEmpty(table.Connection))
			{
				model.AddProperty(new IncludableProperty("Connection", template ? null : table.Connection, PresentationType.Plain, MySqlDocumenterSR.PropertyNameConnection));
			}
			if (template || !string.IsNullOrEmpty(table.TableType))
			{
				model.AddProperty(new IncludableProperty("TableType", template ? null : table.TableType, PresentationType.Plain, MySqlDocumenterSR.PropertyNameTableType));
			}
			// Dates go through Date so an unset value shows empty instead of DateTime.MinValue.
			model.AddProperty(new IncludableProperty("Created", template ? null : Date(table.CreateDate), PresentationType.Plain, DocumenterSR.PropertyNameCreated));
			model.AddProperty(new IncludableProperty("LastModified", template ? null : Date(table.ModifyDate), PresentationType.Plain, DocumenterSR.PropertyNameLastModified));
		}

		/// <summary>
		/// A date the server did not give (NULL) is shown empty.
		/// </summary>
		private static object Date(DateTime date)
		{
			// DateTime.MinValue is the marker for a date that has no value.
			return date == DateTime.MinValue ? null : (object)date;
		}

		/// <summary>
		/// Shared by every grid row. The row's Name property is fetched, not added, and made
		/// visible so the name shows as a column in the grid.
		/// </summary>
		private static DocModel CreateRow(string objectType, IDbObjectModel model, DocModel owner)
		{
			DocModel row = new DocModel(objectType);
			row.Id = model.UID;
			row.Name = model.Name;
			row.Owner = owner;
			((Property)row.GetProperty("Name")).Visible = true;
			return row;
		}

		private static IncludableList<DocModel> BuildIndexes(MySqlTableModel table, DocModel owner)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(4);
			foreach (MySqlIndexModel index in table.Members.OfType<MySqlIndexModel>())
			{
				DocModel row = CreateRow("Index", index, owner);
				// Column names are joined with ", ", e.g. a and b gives "a, b"; an empty list
				// gives "".
				row.AddProperty(new IncludableProperty("Columns", string.Join(", ", index.Columns), PresentationType.Property, MySqlDocumenterSR.ColumnColumns));
				row.AddProperty(new IncludableProperty("IndexType", index.IndexType, PresentationType.Property, MySqlDocumenterSR.ColumnIndexType));
				row.AddProperty(new IncludableProperty("Unique", index.IsUnique, PresentationType.Property, MySqlDocumenterSR.ColumnUnique));
				rows.Add(row);
			}
			return rows;
		}

		private static IncludableList<DocModel> BuildKeys(MySqlTableModel table, DocModel owner)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(2);
			// OrderBy is stable, so the primary key comes first and unique keys keep their member
			// order.
			foreach (MySqlUniqueKeyModel key in table.Members.OfType<MySqlUniqueKeyModel>().OrderBy(k => k.IsPrimary ? 0 : 1))
			{
				// The row object type tells primary keys from unique keys, and the Type column
				// shows the same split as text.
				DocModel row = CreateRow(key.IsPrimary ? "PrimaryKey" : "UniqueKey", key, owner);
				row.AddProperty(new IncludableProperty("Type", key.IsPrimary ? MySqlDocumenterSR.KeyTypePrimary : MySqlDocumenterSR.KeyTypeUnique, PresentationType.Property, DocumenterSR.PropertyNameType));
				row.AddProperty(new IncludableProperty("Columns", string.Join(", ", key.Columns), PresentationType.Property, MySqlDocumenterSR.ColumnColumns));
				rows.Add(row);
			}
			return rows;
		}

		private static IncludableList<DocModel> BuildForeignKeys(MySqlTableModel table, DocModel owner)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(2);
			foreach (MySqlForeignKeyModel key in table.Members.OfType<MySqlForeignKeyModel>())
			{
				DocModel row = CreateRow("ForeignKey", key, owner);
				row.AddProperty(new IncludableProperty("Columns", string.Join(", ", key.Columns), PresentationType.Property, MySqlDocumenterSR.ColumnColumns));
				row.AddProperty(new IncludableProperty("ReferencedTable", GetReferencedTable(table, key), PresentationType.Property, MySqlDocumenterSR.ColumnReferencedTable));
				row.AddProperty(new IncludableProperty("ReferencedColumns", string.Join(", ", key.ReferencedColumns), PresentationType.Property, MySqlDocumenterSR.ColumnReferencedColumns));
				row.AddProperty(new IncludableProperty("OnUpdate", key.UpdateRule, PresentationType.Property, MySqlDocumenterSR.ColumnOnUpdate));
				row.AddProperty(new IncludableProperty("OnDelete", key.DeleteRule, PresentationType.Property, MySqlDocumenterSR.ColumnOnDelete));
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>
		/// The referenced table's name, qualified when it is in another database.
		/// </summary>
		private static string GetReferencedTable(MySqlTableModel table, MySqlForeignKeyModel key)
		{
			// An unresolved reference shows an empty name.
			if (key.ReferencedTable == null)
			{
				return string.Empty;
			}
			string database = key.ReferencedTable.Parent == null ? null : key.ReferencedTable.Parent.Name;
			string ownDatabase = table.Parent == null ? null : table.Parent.Name;
			// With own database shop, a referenced table orders in shop gives "orders" and one in
			// archive gives "archive.orders". The comparison is ordinal, so "Shop" against "shop"
			// is qualified. A missing or empty database name is never qualified.
			return string.IsNullOrEmpty(database) || string.Equals(database, ownDatabase, StringComparison.Ordinal) ? key.ReferencedTable.Name : database + "." + key.ReferencedTable.Name;
		}

		private static IncludableList<DocModel> BuildChecks(MySqlTableModel table, DocModel owner)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(2);
			foreach (MySqlCheckConstraintModel check in table.Members.OfType<MySqlCheckConstraintModel>())
			{
				DocModel row = CreateRow("CheckConstraint", check, owner);
				row.AddProperty(new IncludableProperty("Condition", check.Expression, PresentationType.Property, MySqlDocumenterSR.ColumnCondition));
				rows.Add(row);
			}
			return rows;
		}

		private static IncludableList<IDocModel> BuildPartitions(MySqlTableModel table, DocModel owner)
		{
			IncludableList<IDocModel> rows = new IncludableList<IDocModel>(4);
			// Partitions and subpartitions go into one flat list, each subpartition right after
			// its partition.
			foreach (MySqlPartitionModel partition in table.Partitions.OfType<MySqlPartitionModel>())
			{
				AddPartition(rows, partition, owner, partition.Name);
				foreach (MySqlPartitionModel subpartition in partition.Subpartitions.OfType<MySqlPartitionModel>())
				{
					// A subpartition row is named after both levels, e.g. p0 and sp1 give "p0 /
					// sp1".
					AddPartition(rows, subpartition, owner, partition.Name + " / " + subpartition.Name);
				}
			}
			return rows;
		}

		private static void AddPartition(IncludableList<IDocModel> rows, MySqlPartitionModel partition, DocModel owner, string name)
		{
			DocModel row = CreateRow("Partition", partition, owner);
			// Replaces the name CreateRow set, so subpartition rows carry the combined name.
			row.Name = name;
			row.AddProperty(new IncludableProperty("Method", partition.PartitionType, PresentationType.Property, MySqlDocumenterSR.ColumnMethod));
			row.AddProperty(new IncludableProperty("Expression", partition.PartitionExpression, PresentationType.Property, MySqlDocumenterSR.ColumnExpression));
			row.AddProperty(new IncludableProperty("Value", partition.PartitionValue, PresentationType.Property, MySqlDocumenterSR.ColumnValue));
			// Description is added as a member, not a grid property; a null description becomes
			// "".
			row.AddMember(new IncludableProperty("Description", partition.Description ?? string.Empty, PresentationType.Text, DocumenterSR.PropertyNameDescription));
			rows.Add(row);
		}

		/// <summary>
		/// The triggers of the database that fire on this table.
		/// </summary>
		private static IList<IDbObjectModel> GetTriggers(MySqlTableModel table)
		{
			IDbObjectModel database = table.Parent == null ? null : table.Parent.Object;
			if (database == null)
			{
				return new List<IDbObjectModel>();
			}
			// A trigger matches by object reference. When its target is unresolved, it matches by
			// exact, case-sensitive name instead. Triggers with no target are skipped.
			return database.Members.GetMembersOfType(DbObjectType.Trigger).OfType<TriggerModel>()
				.Where(t => t.Target != null && (ReferenceEquals(t.Target.Object, table) || t.Target.Object == null && string.Equals(t.Target.Name, table.Name, StringComparison.Ordinal)))
				.Cast<IDbObjectModel>().ToList();
		}
	}
}
