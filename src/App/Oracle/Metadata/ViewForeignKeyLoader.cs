/*
 * Builds an OracleForeignKeyModel from each row of the "View Foreign Keys" query and attaches it
 * to the view named in view_name.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class ViewForeignKeyLoader : CollectionReaderBase
	{
		public ViewForeignKeyLoader()
			: base(DbObjectType.View, "View Foreign Keys")
		{
		}

		public override string GetQuery(string header)
		{
			return BuildQuery("View Foreign Keys", header);
		}

		public override void Read(IDataReader reader)
		{
			OracleForeignKeyModel model = new OracleForeignKeyModel(new ObjectModelName(Context.NameConverter), GetLocation());
			string viewName = reader.GetString(reader.GetOrdinal("view_name"));
			string owner = reader.GetString(reader.GetOrdinal("R_OWNER"));
			string rvcName = reader.GetString(reader.GetOrdinal("r_view"));
			// The referenced object is created as a Table reference from R_OWNER and r_view.
			// ViewForeignKeyColumnLoader sets this TargetTable as the parent of each referenced
			// column reference.
			model.TargetTable = CreateReference(owner, rvcName, DbObjectType.Table, "TargetObject");
			model.Name = reader.GetString(reader.GetOrdinal("CONSTRAINT_NAME"));
			model.DeleteRule = reader.GetString(reader.GetOrdinal("DELETE_RULE"));
			// STATUS, VALIDATED and RELY must match exactly, including case; BAD is compared
			// ignoring case.
			model.IsEnabled = (reader.GetString(reader.GetOrdinal("STATUS")) == "ENABLED");
			model.IsValidate = reader.GetString(reader.GetOrdinal("VALIDATED")) == "VALIDATED";
			model.IsRely = String.Equals(reader.GetString(reader.GetOrdinal("RELY")), "RELY", StringComparison.Ordinal);
			model.Deferrable = reader.GetString(reader.GetOrdinal("DEFERRABLE"));
			model.Deferred = reader.GetString(reader.GetOrdinal("DEFERRED"));
			model.IsBad = String.Equals(reader.GetString(reader.GetOrdinal("BAD")), "YES", StringComparison.OrdinalIgnoreCase);
			model.Generated = reader.GetString(reader.GetOrdinal("GENERATED"));
			// The value is cast straight to DateTime, so last_change must be a non-null date.
			model.Modified = (DateTime)reader.GetValue(reader.GetOrdinal("last_change"));
			AttachModel(model, viewName);
		}
	}
}
