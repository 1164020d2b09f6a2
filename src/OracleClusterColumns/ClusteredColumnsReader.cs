/*
 * Adds clustered column names to table models, one column per result row. A row is applied only
 * when its table is already loaded as a base table model, and its owner and cluster name both
 * equal those of the table's cluster. All other rows are ignored.
 */
namespace OracleClusterColumns
{
	using System.Data;
	using System.Runtime.CompilerServices;
	using Devart.SytaTor;
	using Devart.SytaTor.Common.Oracle;
	using Devart.SytaTor.Data.Interfaces;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.Oracle;
	using Devart.SytaTor.Documenter;
	using Devart.SytaTor.Resources;
	using Devart.SytaTor.Resources.Oracle;
	using Devart.SytaTor.Utils;

	internal class ClusteredColumnsReader : ObjectReaderBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ClusteredColumnsReader(DbObjectType _objectType) : base(_objectType, "Table Clustered Columns")
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string locationID)
		{
			return base.BuildQuery(Name, locationID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader dataReader)
		{
			string key = dataReader.GetString(dataReader.GetOrdinal("TABLE_NAME"));
			OracleBaseTableModel oracleBaseTableModel = base.FindModelOf(key) as OracleBaseTableModel;
			if (oracleBaseTableModel != null)
			{
				string text = null;
				// The owner column is optional. Without it, the context parent's name stands in as
				// the owner for the comparison below.
				if (dataReader.HasColumn("owner"))
				{
					text = dataReader.GetString(dataReader.GetOrdinal("owner"));
				}
				else
				{
					text = base.Context.Parent.Name;
				}
				// The owner and cluster name comparisons are ordinal and case-sensitive.
				if (text != oracleBaseTableModel.Cluster.Parent.Name)
				{
					return;
				}
				string @string = dataReader.GetString(dataReader.GetOrdinal("cluster_name"));
				if (@string != oracleBaseTableModel.Cluster.Name)
				{
					return;
				}
				string string2 = dataReader.GetString(dataReader.GetOrdinal("tab_column_name"));
				// Matching rows are appended in the order they arrive, so repeated rows add
				// repeated names.
				oracleBaseTableModel.ClusteredColumnsOfTable.Add(string2);
			}
		}
	}
}
