/*
 * Builds one constraint model for a materialized view from each row, choosing the model by the
 * one-letter CONSTRAINT_TYPE. C gives a check constraint, R gives a foreign key, and every other
 * letter gives a unique key. Each branch copies the shared status columns the same way and then
 * attaches the new model to the view named by TABLE_NAME. Unique keys also get their index linked
 * by name, and only type P marks the key as primary.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class MaterializedViewConstraintsReader : CollectionReaderBase
	{
		public MaterializedViewConstraintsReader()
			: base(DbObjectType.MaterializedView, "MaterializedView Contstraints")
		{
		}

		public override string GetQuery(string objectName)
		{
			return BuildQuery("MaterializedView Contstraints", objectName);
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

				// STATUS and VALIDATED must equal the exact upper-case texts. RELY is also
				// compared ordinally, so its case must match, while BAD accepts YES in any case.
				constraint.IsEnabled = dr.GetString(dr.GetOrdinal("STATUS")) == "ENABLED";
				constraint.IsValidate = dr.GetString(dr.GetOrdinal("VALIDATED")) == "VALIDATED";
				constraint.IsRely = string.Equals(dr.GetString(dr.GetOrdinal("RELY")), "RELY", StringComparison.Ordinal);
				// Deferrable, Deferred and Generated are kept as raw texts, not turned into flags.
				constraint.Deferrable = dr.GetString(dr.GetOrdinal("DEFERRABLE"));
				constraint.Deferred = dr.GetString(dr.GetOrdinal("DEFERRED"));
				constraint.IsBad = string.Equals(dr.GetString(dr.GetOrdinal("BAD")), "YES", StringComparison.OrdinalIgnoreCase);
				constraint.Generated = dr.GetString(dr.GetOrdinal("GENERATED"));
				constraint.Modified = (DateTime)dr.GetValue(dr.GetOrdinal("last_change"));

				AttachModel(constraint, tableName);
			}
			else if (constraintType.Equals('R'))
			{
				var constraint = new OracleForeignKeyModel(new ObjectModelName(Context.NameConverter), GetConstraintReferenceCreator());
				// The target table is referenced by the owner and name in R_OWNER and r_table, so
				// the foreign key can point into another schema.
				string rTableOwner = dr.GetString(dr.GetOrdinal("R_OWNER"));
				string rTableName = dr.GetString(dr.GetOrdinal("r_table"));
				constraint.TargetTable = CreateReference(rTableOwner, rTableName, DbObjectType.Table, "TargetObject");
				constraint.Name = dr.GetString(dr.GetOrdinal("CONSTRAINT_NAME"));

				constraint.DeleteRule = dr.GetString(dr.GetOrdinal("DELETE_RULE"));
				constraint.IsEnabled = dr.GetString(dr.GetOrdinal("STATUS")) == "ENABLED";
				constraint.IsValidate = dr.GetString(dr.GetOrdinal("VALIDATED")) == "VALIDATED";
				constraint.IsRely = string.Equals(dr.GetString(dr.GetOrdinal("RELY")), "RELY", StringComparison.Ordinal);
				constraint.Deferrable = dr.GetString(dr.GetOrdinal("DEFERRABLE"));
				constraint.Deferred = dr.GetString(dr.GetOrdinal("DEFERRED"));
				constraint.IsBad = string.Equals(dr.GetString(dr.GetOrdinal("BAD")), "YES", StringComparison.OrdinalIgnoreCase);
				constraint.Generated = dr.GetString(dr.GetOrdinal("GENERATED"));
				constraint.Modified = dr.GetDateTime(dr.GetOrdinal("last_change"));
				// Only the name of the referenced key is stored, not a reference to its model.
				constraint.ReferencedConstraintName = dr.GetString(dr.GetOrdinal("R_CONSTRAINT_NAME"));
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

				// Type P sets IsPrimary. Any other letter that reaches this branch stays a plain
				// unique key.
				if (Convert.ToChar(constraintType) == 'P')
				{
					constraint.IsPrimary = true;
				}

				string indexName = dr.GetString(dr.GetOrdinal("INDEX_NAME"));
				// The name from INDEX_NAME is appended as a Key_RelatedIndex reference before the
				// key is attached.
				AppendConstraintColumn(constraint, indexName, DbObjectType.Index, "Key_RelatedIndex");

				AttachModel(constraint, tableName);
			}
		}
	}
}
