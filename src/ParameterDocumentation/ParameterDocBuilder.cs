using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.MySql;

namespace ParameterDocumentation
{
	/// <summary>
	/// Builds the rows of a routine's Parameters grid: name, direction and data type, the return
	/// value of a function included.
	/// </summary>
	internal class ParameterDocBuilder
	{
		public IncludableList<DocModel> BuildByObjectCollection(IList<IDbObjectModel> parameters, DocModel owner)
		{
			// A null list yields an empty list, never null, with capacity 0.
			IncludableList<DocModel> rows = new IncludableList<DocModel>(parameters == null ? 0 : parameters.Count);
			if (parameters == null)
			{
				return rows;
			}
			// OfType skips entries that are not ParameterModel, so there can be fewer rows than
			// parameters.Count.
			foreach (ParameterModel parameter in parameters.OfType<ParameterModel>())
			{
				DocModel row = new DocModel("Parameter");
				row.Id = parameter.UID;
				row.Name = parameter.Name;
				row.Owner = owner;
				((Property)row.GetProperty("Name")).Visible = true;
				row.AddProperty(new IncludableProperty("Direction", GetDirection(parameter.Direction), PresentationType.Property, MySqlDocumenterSR.ColumnDirection));
				row.AddProperty(new IncludableProperty("DataType", GetTypeName(parameter.DataType), PresentationType.Property, MySqlDocumenterSR.ColumnDataType));
				rows.Add(row);
			}
			return rows;
		}

		private static string GetDirection(ParameterDirection direction)
		{
			switch (direction)
			{
				case ParameterDirection.Output:
					return "OUT";
				case ParameterDirection.InputOutput:
					return "INOUT";
				case ParameterDirection.ReturnValue:
					return "RETURNS";
				// Input and any other direction are shown as "IN".
				default:
					return "IN";
			}
		}

		private static string GetTypeName(IDbObjectReference dataType)
		{
			if (dataType == null)
			{
				return string.Empty;
			}
			DataTypeModel type = dataType.Object as DataTypeModel;
			// An unresolved reference falls back to its Name. A null reference gives an empty
			// string.
			return type != null ? type.GetFullTypeName() : dataType.Name;
		}
	}
}
