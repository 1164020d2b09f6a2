/*
 * Records on each loaded table model the name of its nested table, one row per call. A row is
 * skipped by the as-cast and null check when PARENT_TABLE_NAME matches no model or a model that is
 * not an Oracle table.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class NestedTablesReader : CollectionReaderBase
	{
		public NestedTablesReader()
			: base(DbObjectType.Table, "Nested Tables")
		{
		}

		public override string GetQuery(string objectName)
		{
			return BuildQuery("NestedTables", objectName);
		}

		public override void Read(IDataReader dr)
		{
			string parentTableName = dr.GetString(dr.GetOrdinal("PARENT_TABLE_NAME"));
			var parentTableModel = FindModel(parentTableName) as OracleTableModel;

			if (parentTableModel != null)
				parentTableModel.NestedTableName = dr.GetString(dr.GetOrdinal("TABLE_NAME"));
		}
	}
}
