using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.Documenter.ModelBuilder
{
	/// <summary>
	/// Builds the rows of a SQL Server table's or view's Statistics grid: each statistic with the
	/// columns it covers.
	/// </summary>
	public class StatisticsDocumenter
	{
		public IncludableList<DocModel> BuildModel(IList<IDbObjectModel> statistics, DocModel owner)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(statistics == null ? 0 : statistics.Count);
			if (statistics == null)
			{
				return rows;
			}
			foreach (SqlStatisticModel statistic in statistics.OfType<SqlStatisticModel>())
			{
				DocModel row = new DocModel("Statistic");
				row.Id = statistic.UID;
				row.Name = statistic.Name;
				row.Owner = owner;
				((Property)row.GetProperty("Name")).Visible = true;
				row.AddProperty(new IncludableProperty("Columns", string.Join(", ", statistic.Columns), PresentationType.Property, SqlDocumenterSR.ColumnColumns));
				rows.Add(row);
			}
			return rows;
		}
	}
}
