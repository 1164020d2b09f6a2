using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.Documenter.ModelBuilder
{
	/// <summary>
	/// Builds the rows of the Indexes and the Spatial Indexes grids of a SQL Server table or view
	/// from the same index members: spatial indexes go to the second grid only.
	/// </summary>
	public class IndexDocumenter
	{
		public IncludableList<DocModel> BuildModel(IList<IDbObjectModel> indexes, DocModel owner)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(indexes == null ? 0 : indexes.Count);
			// Both grids filter the same members on IsSpatial, so each index lands in exactly one
			// of them. Null indexes give an empty list.
			foreach (SqlIndexModel index in Indexes(indexes).Where(i => !i.IsSpatial))
			{
				DocModel row = CreateRow("Index", index, owner);
				row.AddProperty(new IncludableProperty("Unique", index.IsUnique, PresentationType.Property, SqlDocumenterSR.ColumnUnique));
				row.AddProperty(new IncludableProperty("Clustered", index.IsClustered, PresentationType.Property, SqlDocumenterSR.ColumnClustered));
				rows.Add(row);
			}
			return rows;
		}

		public IncludableList<DocModel> BuildSpatialIndexesModel(IList<IDbObjectModel> indexes, DocModel owner)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(1);
			foreach (SqlIndexModel index in Indexes(indexes).Where(i => i.IsSpatial))
			{
				// Spatial rows carry only Name and Columns, with no Unique or Clustered.
				rows.Add(CreateRow("SpatialIndex", index, owner));
			}
			return rows;
		}

		private static IEnumerable<SqlIndexModel> Indexes(IList<IDbObjectModel> indexes)
		{
			return indexes == null ? Enumerable.Empty<SqlIndexModel>() : indexes.OfType<SqlIndexModel>();
		}

		private static DocModel CreateRow(string objectType, SqlIndexModel index, DocModel owner)
		{
			DocModel row = new DocModel(objectType);
			row.Id = index.UID;
			row.Name = index.Name;
			row.Owner = owner;
			((Property)row.GetProperty("Name")).Visible = true;
			// Columns are joined as, for example, "Id, Name"; an index without columns gives an
			// empty string.
			row.AddProperty(new IncludableProperty("Columns", string.Join(", ", index.Columns), PresentationType.Property, SqlDocumenterSR.ColumnColumns));
			return row;
		}
	}
}
