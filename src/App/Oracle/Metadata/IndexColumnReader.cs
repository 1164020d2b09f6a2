/*
 * Records one indexed column per row on an index model read earlier: the column's sort direction
 * and a TargetColumns reference. Read finds the index by index and table name in the collection of
 * index models of the table or cluster.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.Shell;

namespace App.Oracle.Metadata
{
	internal class IndexColumnReader : CollectionReaderBase
	{
		/// <summary>
		/// OR-ing in Index makes objectType, and so the collection that FindModelByName searches,
		/// the indexes of the owner. innerType keeps the bare type for choosing the query.
		/// </summary>
		public IndexColumnReader(DbObjectType type) : base(type | DbObjectType.Index, (type == DbObjectType.Table) ?
			"Index Columns of Table" : "Index Columns of Cluster")
		{
			this.innerType = type;
		}

		public override string GetQuery(string roleName)
		{
			if (innerType == DbObjectType.Cluster)
			{
				return BuildQuery("Index Columns of Cluster", roleName);
			}

			return BuildQuery("Index Columns of Table", roleName);
		}

		public override void Read(IDataReader reader)
		{
			ISchemaObjectNameConverter objectNameConverter = ServiceManager.GetContainer(Constants.OracleProviderId).Resolve<ISchemaObjectNameConverter>();
			string tableName = reader.GetString(reader.GetOrdinal("table_name"));
			string indexName = reader.GetString(reader.GetOrdinal("index_name"));
			string columnName = objectNameConverter.Validate(reader.GetString(reader.GetOrdinal("column_name")));
			OracleIndexModel oracleIndexModel = (OracleIndexModel)FindModelByName(indexName, tableName);
			string descend = reader.GetString(reader.GetOrdinal("descend"));
			// Only "ASC", in any case, counts as ascending; every other value, "DESC" included,
			// becomes Descending.
			oracleIndexModel.SortOrders.Add(columnName, (descend.ToUpperInvariant() == "ASC") ?
				SortDirection.Ascending : SortDirection.Descending);
			AddTargetReference(oracleIndexModel, columnName, DbObjectType.Column, "TargetColumns");
		}

		private readonly DbObjectType innerType;
	}
}
