/*
 * Builds an OracleUniqueKeyModel from each row of the "View Constraints" query and attaches it to
 * the view named in view_name.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class ViewConstraintLoader : CollectionReaderBase
	{
		public ViewConstraintLoader()
			: base(DbObjectType.View, "View Constraints")
		{
		}

		public override string GetQuery(string header)
		{
			return BuildQuery("View Constraints", header);
		}

		public override void Read(IDataReader reader)
		{
			OracleUniqueKeyModel model = new OracleUniqueKeyModel(new ObjectModelName(Context.NameConverter), GetLocation());
			string viewName = reader.GetString(reader.GetOrdinal("view_name"));
			model.Name = reader.GetString(reader.GetOrdinal("CONSTRAINT_NAME"));
			// Only constraint type 'P' sets IsPrimary; other types leave the model's default.
			if (Convert.ToChar(reader.GetValue(reader.GetOrdinal("CONSTRAINT_TYPE"))) == 'P') model.IsPrimary = true;
			// STATUS, VALIDATED and RELY are matched case-sensitively; BAD alone ignores case.
			model.IsEnabled = reader.GetString(reader.GetOrdinal("STATUS")) == "ENABLED";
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
