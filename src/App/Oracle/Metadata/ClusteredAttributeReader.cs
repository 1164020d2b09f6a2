/*
 * Reads the attribute-clustering settings of tables, choosing the row shape by the reader's Name.
 * The three shapes are the clause itself, its ordering columns and its join columns. Each branch
 * loops with do/while over dr.Read(), so one call consumes the current row and every remaining
 * row. Every row is matched to an already loaded table model by table_name, and the data is stored
 * on that table's AttributeClusteredClause. A Name other than the three cases reads nothing and
 * does not advance the reader.
 */
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class ClusteredAttributeReader : CollectionReaderBase
	{
		public ClusteredAttributeReader(string name)
			: base(DbObjectType.Table, name)
		{
		}

		public override string GetQuery(string objectName)
		{
			return BuildQuery(Name, objectName);
		}

		public override void Read(IDataReader dr)
		{
			switch (Name)
			{
				// The on_load, on_datamovement and with_zonemap flags are true only for the exact
				// upper-case text YES. Any other value, including "yes", gives false.
				case "AttributeClustered":
					{
						do
						{
							OracleTableModel tm = (OracleTableModel)FindModel(dr.GetString(dr.GetOrdinal("table_name")));
							tm.AttributeClusteredClause.AttributeClusteredType = dr.GetString(dr.GetOrdinal("clustering_type"));
							tm.AttributeClusteredClause.IsLoad = dr.GetString(dr.GetOrdinal("on_load")) == "YES";
							tm.AttributeClusteredClause.IsDatamovement= dr.GetString(dr.GetOrdinal("on_datamovement")) == "YES";
							tm.AttributeClusteredClause.IsWithZonemap = dr.GetString(dr.GetOrdinal("with_zonemap")) == "YES";
						}
						while (dr.Read());
						break;
					}
				case "AttributeClusteredOrders":
					{
						do
						{
							OracleTableModel tm = (OracleTableModel)FindModel(dr.GetString(dr.GetOrdinal("table_name")));
							// The dictionary is created on a table's first order row and reused
							// for its later rows, so groups from many rows accumulate.
							if (tm.AttributeClusteredClause.AttributeClusteredOrders == null)
							{
								tm.AttributeClusteredClause.AttributeClusteredOrders = new Dictionary<int, List<OracleAttributeClusteredOrderOptions>>();
							}
							Dictionary<int, List<OracleAttributeClusteredOrderOptions>> orderDictionary = tm.AttributeClusteredClause.AttributeClusteredOrders;
							// Rows that share a groupid land in one list in row order. For
							// example, two rows with groupid 1 and positions 1 and 2 become a
							// two-item list under key 1.
							int groupId = dr.GetInt32(dr.GetOrdinal("groupid"));
							if (!orderDictionary.ContainsKey(groupId))
							{
								orderDictionary.Add(groupId, new List<OracleAttributeClusteredOrderOptions>());
							}
							var attributeClusteredOrders = new OracleAttributeClusteredOrderOptions
							{
								Position = dr.GetInt32(dr.GetOrdinal("position")),
								DetailColumn = GetServerObject(dr.GetString(dr.GetOrdinal("detail_column")), DbObjectType.Column)
							};
							// The detail column gets a parent chain of column, then table, then
							// owner, with the owner modelled as a Database object.
							attributeClusteredOrders.DetailColumn.Parent = GetServerObject(dr.GetString(dr.GetOrdinal("detail_name")), DbObjectType.Table);
							attributeClusteredOrders.DetailColumn.Parent.Parent = GetServerObject(dr.GetString(dr.GetOrdinal("detail_owner")), DbObjectType.Database);

							orderDictionary[groupId].Add(attributeClusteredOrders);
						}
						while (dr.Read());
						break;
					}
				case "AttributeClusteredJoins":
					{
						do
						{
							OracleTableModel tm = (OracleTableModel)FindModel(dr.GetString(dr.GetOrdinal("table_name")));
							if (tm.AttributeClusteredClause.AttributeClusteredJoins == null)
							{
								tm.AttributeClusteredClause.AttributeClusteredJoins = new Dictionary<int, List<OracleAttributeClusteredJoinOptions>>();
							}
							Dictionary<int, List<OracleAttributeClusteredJoinOptions>> joinDictionary = tm.AttributeClusteredClause.AttributeClusteredJoins;
							string dimensionSchema = dr.GetString(dr.GetOrdinal("dimension_owner"));
							string dimensionName = dr.GetString(dr.GetOrdinal("dimension_name"));
							// Join groups are keyed by the string hash of "owner.name". All rows
							// for the same dimension, for example owner S and name D, share the
							// key of "S.D" and fall into one list.
							int joinId = (dimensionSchema + "." + dimensionName).GetHashCode();
							if (!joinDictionary.ContainsKey(joinId))
							{
								joinDictionary.Add(joinId, new List<OracleAttributeClusteredJoinOptions>());
							}
							var attrsClustJoins = new OracleAttributeClusteredJoinOptions
							{
								Dimension = GetServerObject(dimensionName, DbObjectType.Table),
								RightColumn = GetServerObject(dr.GetString(dr.GetOrdinal("tab2_column")), DbObjectType.Column),
								LeftColumn = GetServerObject(dr.GetString(dr.GetOrdinal("tab1_column")), DbObjectType.Column)
							};
							// Each side of the join gets the same column, table, owner chain. The
							// tab1 values form the left column and the tab2 values the right.
							attrsClustJoins.Dimension.Parent = GetServerObject(dimensionSchema, DbObjectType.Database);
							attrsClustJoins.RightColumn.Parent = GetServerObject(dr.GetString(dr.GetOrdinal("tab2_name")), DbObjectType.Table);
							attrsClustJoins.RightColumn.Parent.Parent = GetServerObject(dr.GetString(dr.GetOrdinal("tab2_owner")), DbObjectType.Database);
							attrsClustJoins.LeftColumn.Parent = GetServerObject(dr.GetString(dr.GetOrdinal("tab1_name")), DbObjectType.Table);
							attrsClustJoins.LeftColumn.Parent.Parent = GetServerObject(dr.GetString(dr.GetOrdinal("tab1_owner")), DbObjectType.Database);

							joinDictionary[joinId].Add(attrsClustJoins);
						}
						while (dr.Read());
						break;
					}
			}
		}
	}
}
