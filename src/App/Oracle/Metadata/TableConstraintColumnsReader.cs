/*
 * Links each column of a table's unique or check constraint to the constraint model loaded under
 * that table. The column name first passes through the Oracle name converter from the service
 * container. The result is appended as a TargetColumns reference.
 */
using System.Data;
using Devart.SytaTor;
using Devart.Shell;

namespace App.Oracle.Metadata
{
	internal class TableConstraintColumnsReader : CollectionReaderBase
	{
		public TableConstraintColumnsReader(DbObjectType type)
			: base(DbObjectType.Table | type, type == DbObjectType.UniqueKey ? "Table Unique Contstraint Columns" : "Table Check Contstraint Columns")
		{
		}

		public override string GetQuery(string objectName)
		{
			return BuildQuery(Name, objectName);
		}

		public override void Read(IDataReader dr)
		{
			// The converter is resolved from the container again on every row.
			ISchemaObjectNameConverter nameConverter = ServiceManager.GetContainer(Constants.OracleProviderId).Resolve<ISchemaObjectNameConverter>();
			string tableName = dr.GetString(dr.GetOrdinal("table_name"));
			string constraintName = dr.GetString(dr.GetOrdinal("constraint_name"));
			string columnName = nameConverter.Validate(dr.GetString(dr.GetOrdinal("column_name")));

			IDbObjectModel parent = FindModelByName(constraintName, tableName);
			AppendConstraintColumn(parent, columnName, DbObjectType.Column, "TargetColumns");
		}
	}
}
