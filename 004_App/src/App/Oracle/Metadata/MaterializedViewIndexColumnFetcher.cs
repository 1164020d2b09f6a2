using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	/// <summary>
	/// Adds sort order and target column references to index models created earlier, so it must run
	/// after the index fetch.
	/// </summary>
	internal class MaterializedViewIndexColumnFetcher : CollectionReaderBase
	{
		private readonly DbObjectType objectType;

		/// <summary>
		/// The parent type is combined with Index so lookups resolve indexes belonging to that
		/// type.
		/// </summary>
		public MaterializedViewIndexColumnFetcher(DbObjectType type) : base(type | DbObjectType.Index, "Index Columns of Materialized View")
		{
			objectType = type;
		}

		public override string GetQuery(string safeUser)
		{
			return BuildQuery("Index Columns of Materialized View", safeUser);
		}

		public override void Read(IDataReader reader)
		{
			string name = reader.GetString(reader.GetOrdinal("table_name"));
			string name2 = reader.GetString(reader.GetOrdinal("index_name"));
			string name3 = reader.GetString(reader.GetOrdinal("column_name"));
			// The cast assumes the index was found; a row for an unknown index fails here.
			OracleIndexModel oracleIndexModel = (OracleIndexModel)FindModelByName(name2, name);
			string text = reader.GetString(reader.GetOrdinal("descend"));
			// Only an exact ASC in any case gives ascending; every other value counts as
			// descending.
			oracleIndexModel.SortOrders.Add(name3, text.ToUpperInvariant() == "ASC" ? SortDirection.Asc : SortDirection.Desc);
			AddReference(oracleIndexModel, name3, DbObjectType.Column, "TargetColumns");
		}
	}
}
