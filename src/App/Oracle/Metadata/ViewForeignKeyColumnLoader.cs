/*
 * Fills in the column pairs of view foreign keys already held in the context. For each row it
 * finds the key by view and constraint name. It then adds one reference for the view's own column
 * and one for the referenced column.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.Repository;

namespace App.Oracle.Metadata
{
	internal class ViewForeignKeyColumnLoader : CollectionReaderBase
	{
		private IDescribeModelCollection keys;
		/// <summary>
		/// Kept across Read calls and passed by reference to FindModel, together with the key
		/// collection loaded in BeforeFetch.
		/// </summary>
		private int cursor;

		public ViewForeignKeyColumnLoader()
			: base(DbObjectType.View, "View Foreign Key Columns")
		{
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			keys = Context.GetCollection(this, DbObjectType.View | DbObjectType.ForeignKey); 
		}

		public override string GetQuery(string header)
		{
			return BuildQuery("View Foreign Key Columns", header);
		}

		public override void Read(IDataReader reader)
		{
			string nameModel = reader.GetString(reader.GetOrdinal("view_name"));
			string nameCnst = reader.GetString(reader.GetOrdinal("constraint_name"));
			OracleForeignKeyModel key = ModelLookupHelper.FindModel(keys, nameModel, nameCnst, ref cursor) as OracleForeignKeyModel;
			// A row whose key is not found, or is not a foreign key model, adds nothing.
			if (key != null)
			{
				string columnName = reader.GetString(reader.GetOrdinal("column_name"));
				string refColumn = reader.GetString(reader.GetOrdinal("ref_column"));
				IDbObjectReference reference = RegisterReferenceHelper(columnName, DbObjectType.Column, "FK_OwnColumn");
				// The own column resolves against the owning view, the referenced column against
				// the referenced object.
				reference.Parent = key.Parent;
				key.AddReference(reference);
				reference = RegisterReferenceHelper(refColumn, DbObjectType.Column, "FK_ReferencesColumn");
				reference.Parent = key.TargetTable;
				key.AddReference(reference);
			}
		}
	}
}
