/*
 * Adds column pairs to foreign key models that already sit in the foreign key collection. Each row
 * names a table, a constraint and two columns, and the matching model gets one reference to its
 * own column and one to the referenced column. BeforeFetch must run before Read, because it loads
 * the collection that Read searches. Rows whose constraint is not found are skipped.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.Repository;

namespace App.Oracle.Metadata
{
	internal class ForeignKeyColumnReader : CollectionReaderBase
	{
		public ForeignKeyColumnReader(DbObjectType type) : base(type, "Foreign Key Columns")
		{
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			// OR-ing ForeignKey into the owner type asks for the foreign keys of tables or of
			// materialized views, whichever the constructor received.
			foreignKeyCollection = Context.GetCollection(this, objectType | DbObjectType.ForeignKey);
		}

		public override string GetQuery(string roleName)
		{
			if (objectType == DbObjectType.Table)
				return BuildQuery("ForeignKeyColumns/Table", roleName);

			if (objectType == DbObjectType.MaterializedView)
				return BuildQuery("ForeignKeyColumns/MView", roleName);

			// Only Table and MaterializedView have a query, so any other constructor type fails
			// here when the query is requested.
			throw new System.InvalidOperationException();
		}

		public override void Read(IDataReader reader)
		{
			string tableName = reader.GetString(reader.GetOrdinal("table_name"));
			string constraintName = reader.GetString(reader.GetOrdinal("constraint_name"));
			OracleForeignKeyModel oracleFkModel =
				ModelLookupHelper.FindChildModel(foreignKeyCollection, tableName, constraintName, ref foreignKeyIndex) as OracleForeignKeyModel;

			if (oracleFkModel != null)
			{
				string columnName = reader.GetString(reader.GetOrdinal("column_name"));
				string refColumnName = reader.GetString(reader.GetOrdinal("ref_column"));
				IDbObjectReference reference = GetParent(columnName, DbObjectType.Column, "FK_OwnColumn");
				// The own column resolves against the owning table, the referenced column
				// against the referenced table.
				reference.Parent = oracleFkModel.Parent;
				oracleFkModel.AddReference(reference);
				reference = GetParent(refColumnName, DbObjectType.Column, "FK_ReferencesColumn");
				reference.Parent = oracleFkModel.TargetTable;
				oracleFkModel.AddReference(reference);
			}
		}

		private IDescribeModelCollection foreignKeyCollection;

		/// <summary>
		/// Passed by ref to FindChildModel, so any position the helper stores carries over from one
		/// row to the next.
		/// </summary>
		private int foreignKeyIndex;
	}
}
