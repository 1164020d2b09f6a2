/*
 * Links each column of a materialized view's unique or check constraint to the constraint model
 * already loaded under that view. The constraint is found by its name inside the table_name model,
 * and the column is appended to it as a TargetColumns reference.
 */
using System.Data;
using Devart.SytaTor;

namespace App.Oracle.Metadata
{
	internal class MaterializedViewConstraintColumnsReader : CollectionReaderBase
	{
		/// <summary>
		/// Any type other than UniqueKey selects the check-constraint name. The reader's object
		/// type combines MaterializedView with the given type.
		/// </summary>
		public MaterializedViewConstraintColumnsReader(DbObjectType type)
			: base(DbObjectType.MaterializedView | type, type == DbObjectType.UniqueKey ? "Materialized View Unique Contstraint Columns" : "Materialized View Check Contstraint Columns")
		{
		}

		public override string GetQuery(string objectName)
		{
			return BuildQuery(Name, objectName);
		}

		public override void Read(IDataReader dr)
		{
			string tableName = dr.GetString(dr.GetOrdinal("table_name"));
			string constraintName = dr.GetString(dr.GetOrdinal("constraint_name"));
			string columnName = dr.GetString(dr.GetOrdinal("column_name"));

			IDbObjectModel parent = FindModelByName(constraintName, tableName);
			AppendConstraintColumn(parent, columnName, DbObjectType.Column, "TargetColumns");
		}
	}
}
