using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Metadata.CollectionReaders;

namespace MySqlRepositoryReaders
{
	/// <summary>
	/// Base of the readers that add to the tables read by MySqlTableLoader: finds a table by name
	/// (rows come sorted by table name, so the search goes on from the last table found) and a member
	/// of a table by kind and name.
	/// </summary>
	internal abstract class TableMemberReader : SingleCollectionReader
	{
		protected TableMemberReader(string name)
			: base(DbObjectType.Table, name)
		{
		}

		protected IDbObjectModel FindTable(string tableName)
		{
			IDbObjectModel table = FindParentModel(tableName);
			if (table == null && collectionCursor.Collection != null && collectionCursor.Position > 0)
			{
				// The rows may be sorted otherwise than the tables: search again from the start.
				collectionCursor.Position = 0;
				table = FindParentModel(tableName);
			}
			return table;
		}

		protected static T FindMember<T>(IDbObjectModel table, string name) where T : class, IDbObjectModel
		{
			return table == null ? null : table.Members.OfType<T>().FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.Ordinal));
		}

		protected static string ReadString(IDataReader reader, string column)
		{
			int ordinal = reader.GetOrdinal(column);
			return ordinal < 0 || reader.IsDBNull(ordinal) ? null : Convert.ToString(reader.GetValue(ordinal), System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// The columns of each index read by IndexReader (information_schema.STATISTICS), in index
	/// order; a prefix index column is written "name(length)". A column that is the only column of
	/// a unique index is marked unique.
	/// </summary>
	internal class TableObjectsReader : TableMemberReader
	{
		public TableObjectsReader(DbObjectType parentType)
			: base("Index Columns")
		{
		}

		public override string GetQuery(string schemaName)
		{
			return @"SELECT s.table_name
, s.index_name
, s.column_name
, s.sub_part
FROM information_schema.statistics s
WHERE s.table_schema = @schema
ORDER BY s.table_name, s.index_name, s.seq_in_index;";
		}

		public override void Read(IDataReader reader)
		{
			IDbObjectModel table = FindTable(ReadString(reader, "table_name"));
			MySqlIndexModel index = FindMember<MySqlIndexModel>(table, ReadString(reader, "index_name"));
			if (index == null)
			{
				return;
			}
			string column = ReadString(reader, "column_name");
			string prefix = ReadString(reader, "sub_part");
			index.Columns.Add(string.IsNullOrEmpty(prefix) ? column : column + "(" + prefix + ")");
		}

		public override void AfterFetch()
		{
			base.AfterFetch();
			if (collectionCursor.Collection == null)
			{
				return;
			}
			foreach (IDbObjectModel table in collectionCursor.Collection)
			{
				foreach (MySqlIndexModel index in table.Members.OfType<MySqlIndexModel>().Where(i => i.IsUnique && i.Columns.Count == 1))
				{
					ColumnModel column = FindMember<ColumnModel>(table, index.Columns[0]);
					if (column != null)
					{
						column.IsUnique = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// The UNIQUE, FOREIGN KEY and CHECK constraints of the tables (the primary key comes from
	/// IndexReader): information_schema.TABLE_CONSTRAINTS with the referential rules and the check
	/// clauses.
	/// </summary>
	internal class TableDetailsReader : TableMemberReader
	{
		public TableDetailsReader()
			: base("Table Constraints")
		{
		}

		public override string GetQuery(string schemaName)
		{
			if (!Context.ServerInfo.IsPropertySupported("SupportsCheckConstraints"))
			{
				return @"SELECT tc.table_name
, tc.constraint_name
, tc.constraint_type
, rc.unique_constraint_schema AS referenced_schema
, rc.referenced_table_name
, rc.update_rule
, rc.delete_rule
, NULL AS check_clause
FROM information_schema.table_constraints tc
LEFT JOIN information_schema.referential_constraints rc ON rc.constraint_schema = tc.constraint_schema
  AND rc.table_name = tc.table_name AND rc.constraint_name = tc.constraint_name
WHERE tc.table_schema = @schema AND tc.constraint_type IN ('UNIQUE', 'FOREIGN KEY')
ORDER BY tc.table_name, tc.constraint_name;";
			}
			// MariaDB names a check constraint per table; MySQL per schema (its CHECK_CONSTRAINTS has
			// no TABLE_NAME).
			string checkJoin = Context.ServerInfo.IsPropertySupported("SupportsMariaEngine") ? " AND cc.table_name = tc.table_name" : string.Empty;
			return string.Format(@"SELECT tc.table_name
, tc.constraint_name
, tc.constraint_type
, rc.unique_constraint_schema AS referenced_schema
, rc.referenced_table_name
, rc.update_rule
, rc.delete_rule
, cc.check_clause
FROM information_schema.table_constraints tc
LEFT JOIN information_schema.referential_constraints rc ON rc.constraint_schema = tc.constraint_schema
  AND rc.table_name = tc.table_name AND rc.constraint_name = tc.constraint_name
LEFT JOIN information_schema.check_constraints cc ON cc.constraint_schema = tc.constraint_schema
  AND cc.constraint_name = tc.constraint_name{0}
WHERE tc.table_schema = @schema AND tc.constraint_type IN ('UNIQUE', 'FOREIGN KEY', 'CHECK')
ORDER BY tc.table_name, tc.constraint_name;", checkJoin);
		}

		public override void Read(IDataReader reader)
		{
			string tableName = ReadString(reader, "table_name");
			string name = ReadString(reader, "constraint_name");
			switch ((ReadString(reader, "constraint_type") ?? string.Empty).ToUpperInvariant())
			{
				case "UNIQUE":
					MySqlUniqueKeyModel key = new MySqlUniqueKeyModel(new ObjectModelName(Context.NameConverter), GetServerLocation());
					key.Name = name;
					MySqlIndexModel index = FindMember<MySqlIndexModel>(FindTable(tableName), name);
					if (index != null)
					{
						AddReference(index, key.Name, key.Type, "Index_RelatedKey");
						AddReference(key, index.Name, index.Type, "Key_RelatedIndex");
					}
					LinkToParent(key, tableName);
					break;
				case "FOREIGN KEY":
					MySqlForeignKeyModel foreignKey = new MySqlForeignKeyModel(new ObjectModelName(Context.NameConverter), GetServerLocation());
					foreignKey.Name = name;
					foreignKey.UpdateRule = ReadString(reader, "update_rule");
					foreignKey.DeleteRule = ReadString(reader, "delete_rule");
					string referencedSchema = ReadString(reader, "referenced_schema");
					string referencedTable = ReadString(reader, "referenced_table_name");
					if (!string.IsNullOrEmpty(referencedTable))
					{
						foreignKey.ReferencedTable = CreateObjectReference(string.IsNullOrEmpty(referencedSchema) ? Context.GetDatabaseName() : referencedSchema, referencedTable, DbObjectType.Table, "ReferencedTable");
					}
					LinkToParent(foreignKey, tableName);
					break;
				case "CHECK":
					MySqlCheckConstraintModel check = new MySqlCheckConstraintModel(new ObjectModelName(Context.NameConverter), GetServerLocation());
					check.Name = name;
					check.Expression = ReadString(reader, "check_clause");
					LinkToParent(check, tableName);
					break;
			}
		}
	}

	/// <summary>
	/// The columns of the primary, unique and foreign keys (information_schema.KEY_COLUMN_USAGE), and
	/// the referenced columns of the foreign keys, in key order.
	/// </summary>
	internal class TableKeysReader : TableMemberReader
	{
		public TableKeysReader()
			: base("Key Columns")
		{
		}

		public override string GetQuery(string schemaName)
		{
			return @"SELECT k.table_name
, k.constraint_name
, k.column_name
, k.referenced_column_name
FROM information_schema.key_column_usage k
WHERE k.table_schema = @schema
ORDER BY k.table_name, k.constraint_name, k.ordinal_position;";
		}

		public override void Read(IDataReader reader)
		{
			IDbObjectModel table = FindTable(ReadString(reader, "table_name"));
			if (table == null)
			{
				return;
			}
			string name = ReadString(reader, "constraint_name");
			string column = ReadString(reader, "column_name");
			MySqlForeignKeyModel foreignKey = FindMember<MySqlForeignKeyModel>(table, name);
			if (foreignKey != null)
			{
				foreignKey.Columns.Add(column);
				foreignKey.ReferencedColumns.Add(ReadString(reader, "referenced_column_name"));
				return;
			}
			MySqlUniqueKeyModel key = FindMember<MySqlUniqueKeyModel>(table, name);
			if (key != null)
			{
				key.Columns.Add(column);
			}
		}
	}
}
