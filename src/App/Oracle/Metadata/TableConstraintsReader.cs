/*
 * Builds one constraint model for a table from each row, choosing the model by CONSTRAINT_TYPE. C
 * yields a check constraint, and every other letter yields a unique key, which type P marks as
 * primary. Both branches copy the same status columns and attach the model to the table named by
 * TABLE_NAME. Unique keys also get their index linked by name.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class TableConstraintsReader : CollectionReaderBase
	{
		public TableConstraintsReader()
			: base(DbObjectType.Table, "Table Contstraints")
		{
		}

		public override string GetQuery(string objectName)
		{
			return BuildQuery("Table Contstraints", objectName);
		}

		public override void Read(IDataReader dr)
		{
			string tableName = dr.GetString(dr.GetOrdinal("TABLE_NAME"));
			char constraintType = dr.GetChar(dr.GetOrdinal("CONSTRAINT_TYPE"));
			if (constraintType.Equals('C'))
			{
				var constraint = new OracleCheckConstraintModel(new ObjectModelName(Context.NameConverter), GetConstraintReferenceCreator());
				constraint.Name = dr.GetString(dr.GetOrdinal("CONSTRAINT_NAME"));
				constraint.LogicalExpression = dr.GetString(dr.GetOrdinal("SEARCH_CONDITION"));

				// STATUS and VALIDATED must equal the exact texts. RELY is compared ordinally,
				// while BAD accepts YES in any case.
				constraint.IsEnabled = dr.GetString(dr.GetOrdinal("STATUS")) == "ENABLED";
				constraint.IsValidate = dr.GetString(dr.GetOrdinal("VALIDATED")) == "VALIDATED";
				constraint.IsRely = string.Equals(dr.GetString(dr.GetOrdinal("RELY")), "RELY", StringComparison.Ordinal);
				constraint.Deferrable = dr.GetString(dr.GetOrdinal("DEFERRABLE"));
				constraint.Deferred = dr.GetString(dr.GetOrdinal("DEFERRED"));
				constraint.IsBad = string.Equals(dr.GetString(dr.GetOrdinal("BAD")), "YES", StringComparison.OrdinalIgnoreCase);
				constraint.Generated = dr.GetString(dr.GetOrdinal("GENERATED"));
				// last_change is read as an object and cast, so the column must hold a date value.
				constraint.Modified = (DateTime)dr.GetValue(dr.GetOrdinal("last_change"));

				AttachModel(constraint, tableName);
			}
			else
			{
				var constraint = new OracleUniqueKeyModel(new ObjectModelName(Context.NameConverter), GetConstraintReferenceCreator());

				constraint.Name = dr.GetString(dr.GetOrdinal("CONSTRAINT_NAME"));
				constraint.IsEnabled = dr.GetString(dr.GetOrdinal("STATUS")) == "ENABLED";
				constraint.IsValidate = dr.GetString(dr.GetOrdinal("VALIDATED")) == "VALIDATED";
				constraint.IsRely = string.Equals(dr.GetString(dr.GetOrdinal("RELY")), "RELY", StringComparison.Ordinal);
				constraint.Deferrable = dr.GetString(dr.GetOrdinal("DEFERRABLE"));
				constraint.Deferred = dr.GetString(dr.GetOrdinal("DEFERRED"));
				constraint.IsBad = string.Equals(dr.GetString(dr.GetOrdinal("BAD")), "YES", StringComparison.OrdinalIgnoreCase);
				constraint.Generated = dr.GetString(dr.GetOrdinal("GENERATED"));
				constraint.Modified = (DateTime)dr.GetValue(dr.GetOrdinal("last_change"));

				// Only P sets IsPrimary. Any other letter besides C stays a plain unique key.
				if (Convert.ToChar(constraintType) == 'P')
				{
					constraint.IsPrimary = true;
				}

				string indexName = dr.GetString(dr.GetOrdinal("INDEX_NAME"));
				// The index named in INDEX_NAME is appended as a Key_RelatedIndex reference before
				// the key is attached to its table.
				AppendConstraintColumn(constraint, indexName, DbObjectType.Index, "Key_RelatedIndex");

				AttachModel(constraint, tableName);
			}
		}
	}
}
