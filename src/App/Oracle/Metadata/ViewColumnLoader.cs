/*
 * Builds an OracleColumnModel for each row of the "Columns of View" query and attaches it through
 * AttachModel to the view named in TABLE_NAME.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class ViewColumnLoader : CollectionReaderBase
	{
		public ViewColumnLoader()
			: base(DbObjectType.View, "Columns of View")
		{
		}

		public override string GetQuery(string header)
		{
			return BuildQuery("Columns of View", header);
		}

		public override void Read(IDataReader reader)
		{
			// The name object starts without parts; the column name is set on the model
			// afterwards.
			OracleColumnModel columnModel = new OracleColumnModel(new ObjectModelName(Context.NameConverter), GetLocation());
			string viewName = reader.GetString(reader.GetOrdinal("TABLE_NAME"));
			columnModel.Name = reader.GetString(reader.GetOrdinal("COLUMN_NAME"));
			columnModel.Description = reader.GetString(reader.GetOrdinal("COMMENTS"));
			// The DATA_TYPE text goes through StripParentheses and becomes a Type reference by
			// name only.
			string dataType = StripParentheses(reader.GetString(reader.GetOrdinal("DATA_TYPE")));
			columnModel.DataType = new DbObjectReference() { Name = dataType, Type = DbObjectType.Type, Description = "DataType" };
			AttachModel(columnModel, viewName);
		}
	}
}
