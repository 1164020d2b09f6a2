/*
 * Adds column references to view unique keys already held in the context. Each row names a view, a
 * constraint and a column, and the column becomes a target column of the matching key.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.Repository;

namespace App.Oracle.Metadata
{
	internal class ViewConstraintColumnLoader : CollectionReaderBase
	{
		private IDescribeModelCollection constraints;
		/// <summary>
		/// Kept across Read calls and passed by reference to FindModel, together with the
		/// collection loaded in BeforeFetch.
		/// </summary>
		private int cursor;

		public ViewConstraintColumnLoader()
			: base(DbObjectType.View, "View Constraint Columns")
		{
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			constraints = Context.GetCollection(this, DbObjectType.View | DbObjectType.UniqueKey); 
		}

		public override string GetQuery(string header)
		{
			return BuildQuery("View Constraint Columns", header);
		}

		public override void Read(IDataReader reader)
		{
			string nameModel = reader.GetString(reader.GetOrdinal("view_name"));
			string nameCnst = reader.GetString(reader.GetOrdinal("constraint_name"));
			OracleUniqueKeyModel constraint = ModelLookupHelper.FindModel(constraints, nameModel, nameCnst, ref cursor) as OracleUniqueKeyModel;
			// Rows whose constraint is not found, or is not a unique key model, are skipped.
			if (constraint != null)
			{
				string columnName = reader.GetString(reader.GetOrdinal("column_name"));
				AddTargetColumn(constraint, columnName, DbObjectType.Column, "TargetColumns");
			}
		}
	}
}
