/*
 * Adds to each loaded table the names of the columns its cluster uses. Only rows whose owner and
 * cluster name match the cluster already recorded on the table model are taken. When the result
 * has no owner column, the context parent's name serves as the owner.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class TableClusteredColumnsReader : CollectionReaderBase
	{
		public TableClusteredColumnsReader(DbObjectType type)
			: base(type, "Table Clustered Columns")
		{
		}

		public override string GetQuery(string objectName)
		{
			return BuildQuery(Name, objectName);
		}

		public override void Read(IDataReader dr)
		{
			string tableName = dr.GetString(dr.GetOrdinal("TABLE_NAME"));
			var table = FindModel(tableName) as OracleBaseTableModel;

			if (table != null)
			{
				string tableOwner = null;
				if (dr.HasColumn("owner"))
				{
					tableOwner = dr.GetString(dr.GetOrdinal("owner"));
				}
				else
				{
					tableOwner = Context.Parent.Name;
				}

				// A row for a different owner or cluster ends the call without adding a column.
				if (tableOwner != table.Cluster.Parent.Name ||
					dr.GetString(dr.GetOrdinal("cluster_name")) != table.Cluster.Name)
					return;

				string columnName = dr.GetString(dr.GetOrdinal("tab_column_name"));
				table.ClusteredColumnsOfTable.Add(columnName);
			}
		}
	}
}
