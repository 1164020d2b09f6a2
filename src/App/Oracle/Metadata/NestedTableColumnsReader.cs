/*
 * Marks table columns that hold nested tables, using rows that give the parent table, the parent
 * column and the nested table's own name. The column model is looked up inside the parent table's
 * model. When it is found and the nested table name is non-empty, the column is flagged and gets
 * trimmed storage and return-type texts.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class NestedTableColumnsReader : CollectionReaderBase
	{
		public NestedTableColumnsReader()
			: base(DbObjectType.Table | DbObjectType.Column, "Nested Table Columns")
		{
		}

		public override string GetQuery(string objectName)
		{
			return BuildQuery(Name, objectName);
		}

		public override void Read(IDataReader dr)
		{
			string parentTableName = dr.GetString(dr.GetOrdinal("PARENT_TABLE_NAME"));
			string parentTableColumn = dr.GetString(dr.GetOrdinal("PARENT_TABLE_COLUMN"));
			// The cast throws if the found model is not an OracleColumnModel, and a null result
			// means the row is skipped.
			var parentTableColumnModel = (OracleColumnModel)FindModelByName(parentTableColumn, parentTableName);
			if (parentTableColumnModel == null)
				return;

			// NestedTableName is assigned even when it is empty. The flag and the two other values
			// are set only for a non-empty name.
			parentTableColumnModel.NestedTableName = dr.GetString(dr.GetOrdinal("TABLE_NAME"));
			if (!string.IsNullOrEmpty(parentTableColumnModel.NestedTableName))
			{
				parentTableColumnModel.IsNestedTable = true;
				parentTableColumnModel.NestedTableStorageSpec = dr.GetString(dr.GetOrdinal("STORAGE_SPEC")).Trim();
				parentTableColumnModel.NestedTableReturnAs = dr.GetString(dr.GetOrdinal("RETURN_TYPE")).Trim();
			}
		}
	}
}
