/*
 * Adds column sort orders and column references to materialized view indexes that already exist,
 * finding each index by its own name and its table's name.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class MaterializedViewIndexColumnFetcher : CollectionReaderBase
	{
		private readonly DbObjectType objectType;

		/// <summary>
		/// The base class receives the given type combined with Index as flags, while the field
		/// keeps the type alone.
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
			string tableName = reader.GetString(reader.GetOrdinal("table_name"));
			string indexName = reader.GetString(reader.GetOrdinal("index_name"));
			string columnName = reader.GetString(reader.GetOrdinal("column_name"));
			// The lookup result is cast and used with no null check, so the index for this row
			// must already be loaded.
			OracleIndexModel oracleIndexModel = (OracleIndexModel)FindModelByName(indexName, tableName);
			string descend = reader.GetString(reader.GetOrdinal("descend"));
			// Only "ASC", in any case, gives ascending; "DESC" or any other value gives
			// descending.
			oracleIndexModel.SortOrders.Add(columnName, descend.ToUpperInvariant() == "ASC" ? SortDirection.Asc : SortDirection.Desc);
			AddReference(oracleIndexModel, columnName, DbObjectType.Column, "TargetColumns");
		}
	}
}
