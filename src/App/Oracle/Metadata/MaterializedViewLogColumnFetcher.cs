/*
 * Builds one column model per row of the materialized view log column query and attaches it to the
 * log named by the row's LOG_TABLE value.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class MaterializedViewLogColumnFetcher : CollectionReaderBase
	{
		public MaterializedViewLogColumnFetcher() : base(DbObjectType.MaterializedViewLog, "Columns of Materialized View Log")
		{
		}

		public override string GetQuery(string safeUser)
		{
			return BuildQuery("Columns of Materialized View Log", safeUser);
		}

		public override void Read(IDataReader reader)
		{
			OracleColumnModel oracleColumnModel = new OracleColumnModel(new ObjectModelName(base.Context.NameConverter), GetModelContext());
			string name = reader.GetString(reader.GetOrdinal("LOG_TABLE"));
			oracleColumnModel.Name = reader.GetString(reader.GetOrdinal("COLUMN_NAME"));
			// IsPrimary is true when the "primary" column equals "YES", ignoring case.
			oracleColumnModel.IsPrimary = string.Equals(reader.GetString(reader.GetOrdinal("primary")), "YES", StringComparison.OrdinalIgnoreCase);
			// The data type is kept only as a reference of type DbObjectType.Type, named by the
			// DATA_TYPE text after StripParentheses, with the description "DataType".
			string dataTypeName = CollectionReaderBase.StripParentheses(reader.GetString(reader.GetOrdinal("DATA_TYPE")));
			oracleColumnModel.DataType = new DbObjectReference
			{
				Name = dataTypeName,
				Type = DbObjectType.Type,
				Description = "DataType"
			};
			AttachModel(oracleColumnModel, name);
		}
	}
}
