/*
 * Creates one foreign key model per row and attaches it to the owning table.
 * ForeignKeyColumnReader adds the column pairs later, resolving own columns against this model's
 * parent and referenced columns against the TargetTable set here.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class TableForeignKeyReader : CollectionReaderBase
	{
		public TableForeignKeyReader() : base(DbObjectType.Table, "Table Foreign Keys")
		{
		}

		public override string GetQuery(string roleName)
		{
			return BuildQuery("Table Foreign Keys", roleName);
		}

		public override void Read(IDataReader reader)
		{
			OracleForeignKeyModel oracleForeignKeyModel = new OracleForeignKeyModel(new ObjectModelName(Context.NameConverter), GetExecutionState());

			string refOwner = reader.GetString(reader.GetOrdinal("R_OWNER"));
			string refTable = reader.GetString(reader.GetOrdinal("r_table"));

			// The referenced table is recorded by owner as well as by name.
			oracleForeignKeyModel.TargetTable = CreateReference(refOwner, refTable, DbObjectType.Table, "TargetObject");
			oracleForeignKeyModel.Name = reader.GetString(reader.GetOrdinal("CONSTRAINT_NAME"));
			oracleForeignKeyModel.DeleteRule = reader.GetString(reader.GetOrdinal("DELETE_RULE"));
			// These flags come from exact text matches except BAD, which ignores case: STATUS
			// "ENABLED", VALIDATED "VALIDATED" and RELY "RELY" are true and anything else is
			// false. Deferrability stays as raw text.
			oracleForeignKeyModel.IsEnabled = reader.GetString(reader.GetOrdinal("STATUS")) == "ENABLED";
			oracleForeignKeyModel.IsValidate = reader.GetString(reader.GetOrdinal("VALIDATED")) == "VALIDATED";
			oracleForeignKeyModel.IsRely = string.Equals(reader.GetString(reader.GetOrdinal("RELY")), "RELY", System.StringComparison.Ordinal);
			oracleForeignKeyModel.Deferrable = reader.GetString(reader.GetOrdinal("DEFERRABLE"));
			oracleForeignKeyModel.Deferred = reader.GetString(reader.GetOrdinal("DEFERRED"));
			oracleForeignKeyModel.IsBad = string.Equals(reader.GetString(reader.GetOrdinal("BAD")),"YES", System.StringComparison.OrdinalIgnoreCase);
			oracleForeignKeyModel.Generated = reader.GetString(reader.GetOrdinal("GENERATED"));
			oracleForeignKeyModel.Modified = reader.GetDateTime(reader.GetOrdinal("last_change"));
			oracleForeignKeyModel.ReferencedConstraintName = reader.GetString(reader.GetOrdinal("R_CONSTRAINT_NAME"));

			string tableName = reader.GetString(reader.GetOrdinal("TABLE_NAME"));
			AttachModel(oracleForeignKeyModel, tableName);
		}
	}
}
