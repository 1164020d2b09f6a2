using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.Documenter.ModelBuilder
{
	/// <summary>
	/// Builds the rows of a SQL Server table's or view's Columns grid: one documentation model per
	/// column with its data type, nullability, default, collation and description.
	/// </summary>
	public class ColumnDocumenter
	{
		/// <summary>
		/// Null columns give an empty list. Members that are not ColumnModel are skipped.
		/// </summary>
		public IncludableList<DocModel> BuildModel(IList<IDbObjectModel> columns, DocModel owner)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(columns == null ? 0 : columns.Count);
			if (columns == null)
			{
				return rows;
			}
			foreach (ColumnModel column in columns.OfType<ColumnModel>())
			{
				DocModel row = new DocModel("Column");
				row.Id = column.UID;
				row.Name = column.Name;
				row.Owner = owner;
				((Property)row.GetProperty("Name")).Visible = true;
				row.AddProperty(new IncludableProperty("DataType", GetTypeName(column.DataType), PresentationType.Property, SqlDocumenterSR.ColumnDataType));
				row.AddProperty(new IncludableProperty("Nullable", column.Nullable, PresentationType.Property, SqlDocumenterSR.ColumnNullable));
				// A missing default, collation or description becomes an empty string, never null.
				row.AddProperty(new IncludableProperty("Default", column.DefaultValue ?? string.Empty, PresentationType.Property, SqlDocumenterSR.ColumnDefault));
				// The collation comes only from columns that implement IColumnModel.
				row.AddProperty(new IncludableProperty("Collation", (column as IColumnModel)?.Collation ?? string.Empty, PresentationType.Property, SqlDocumenterSR.ColumnCollation));
				// The description is added as a text member, not a grid property like the values
				// above.
				row.AddMember(new IncludableProperty("Description", column.Description ?? string.Empty, PresentationType.Text, DocumenterSR.PropertyNameDescription));
				rows.Add(row);
			}
			return rows;
		}

		private static string GetTypeName(IDbObjectReference dataType)
		{
			if (dataType == null)
			{
				return string.Empty;
			}
			// A reference that resolves to a DataTypeModel shows its full type name; otherwise the
			// reference's own name is used.
			DataTypeModel type = dataType.Object as DataTypeModel;
			return type != null ? type.GetFullTypeName() : dataType.Name;
		}
	}
}
