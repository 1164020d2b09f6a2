/*
 * Reads materialized view columns: ReadColumn from the base class builds each column model, and
 * the row's TABLE_NAME names the materialized view that the column is attached to.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class MaterializedViewColumnFetcher : ColumnSourceBase
	{
		public MaterializedViewColumnFetcher() : base(DbObjectType.MaterializedView, "Columns of Materialized View")
		{
		}

		public override string GetQuery(string safeUser)
		{
			return BuildQuery("Columns of Materialized View", safeUser);
		}

		public override void Read(IDataReader reader)
		{
			OracleColumnModel oracleColumnModel = ReadColumn(reader);
			string parentName = reader.GetString(reader.GetOrdinal("TABLE_NAME"));
			AttachModel(oracleColumnModel, parentName);
		}
	}
}
