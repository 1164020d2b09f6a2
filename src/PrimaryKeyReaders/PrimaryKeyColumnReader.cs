/*
 * Flags the primary-key columns of one schema on column models that are already loaded. The query
 * returns one row per key column, ordered by table and column position, and Read handles each row.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Metadata.CollectionReaders;

namespace PrimaryKeyReaders
{
	#region PrimaryKeyColumnReader
	class PrimaryKeyColumnReader: SingleCollectionReader
	{
		public PrimaryKeyColumnReader()
			: base(DbObjectType.Column | DbObjectType.Table, "Primary Key of columns")
		{
		}
		public override string GetQuery(string source)
		{
			// For a table t with key (a, b), the query yields rows (t, a) then (t, b).
			return string.Format(
	@"SELECT k.table_name
, k.column_name
FROM information_schema.table_constraints t
JOIN information_schema.key_column_usage k USING(constraint_name, table_schema, table_name)
JOIN information_schema.columns c USING(TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME)
WHERE t.constraint_type='PRIMARY KEY' AND t.table_schema='{0}'
ORDER BY  k.table_name, c.ORDINAL_POSITION;", QuoteSchemaName(source));
		}

		public override void Read(IDataReader reader)
		{
			string tableName = reader.GetString(reader.GetOrdinal("table_name"));
			string columnName = reader.GetString(reader.GetOrdinal("column_name"));

			IDbObjectModel columnModel = FindNamedModel(columnName, tableName);

			// A key column that is absent from the loaded models stops reading rather than being
			// skipped silently.
			if (columnModel == null)
				throw new InvalidOperationException("The [" + columnName + "] column of [" + tableName + "] table was not retrieved from the database.");

			((ColumnModel)columnModel).IsPrimary = true;
		}
	}
	#endregion // PrimaryKeyColumnReader
}
