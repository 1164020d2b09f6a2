/*
 * Turns each row of the materialized view index query into an OracleIndexModel and attaches it to
 * its materialized view by TABLE_NAME. ParseIndexType maps the INDEX_TYPE text to an IndexTypes
 * value, while Read separately detects the "/REV" suffix. Optional columns are either looked up
 * with FindColumnOrdinal or read only when the server reports the matching property as supported.
 * Physical options are built and assigned after AttachModel.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class MaterializedViewIndexFetcher : CollectionReaderBase
	{
		public MaterializedViewIndexFetcher() : base(DbObjectType.MaterializedView, "Materialized View Indexes")
		{
		}

		public override string GetQuery(string safeUser)
		{
			return BuildQuery("Materialized View Indexes", safeUser);
		}

		public override void Read(IDataReader reader)
		{
			OracleIndexModel oracleIndexModel = new OracleIndexModel(new Devart.SytaTor.DbObjectModels.ObjectModelName(base.Context.NameConverter), GetModelContext());
			string safeName = reader.GetString(reader.GetOrdinal("TABLE_NAME"));
			oracleIndexModel.Name = reader.GetString(reader.GetOrdinal("INDEX_NAME"));
			// Uniqueness needs exactly "UNIQUE"; any other text, including a different case, gives
			// false.
			oracleIndexModel.IsUnique = reader.GetString(reader.GetOrdinal("UNIQUENESS")) == "UNIQUE";
			string indexType = reader.GetString(reader.GetOrdinal("INDEX_TYPE"));
			oracleIndexModel.IndexType = ParseIndexType(indexType);
			// A "/REV" suffix marks a reverse index, so "NORMAL/REV" gives type Normal with
			// IsReverse true.
			if (indexType.EndsWith("/REV"))
			{
				indexType = indexType.Substring(0, indexType.IndexOf("/REV"));
				oracleIndexModel.IsReverse = true;
			}
			// IsBitmap is true only for Bitmap, not for FunctionBitmap.
			oracleIndexModel.IsBitmap = oracleIndexModel.IndexType == IndexTypes.Bitmap;
			if (base.Context.ServerInfo.IsPropertySupported("SupportsIndexVisibility"))
			{
				oracleIndexModel.IsVisible = string.Equals(reader.GetString(reader.GetOrdinal("VISIBILITY")), "VISIBLE", StringComparison.InvariantCultureIgnoreCase);
			}
			oracleIndexModel.TablespaceName = reader.GetString(reader.GetOrdinal("TABLESPACE_NAME"));
			// LOGGING may be absent from the result; both an absent column and DBNull give an
			// empty string.
			int loggingOrdinal = FindColumnOrdinal(reader, "LOGGING");
			if (loggingOrdinal >= 0)
			{
				object value = reader.GetValue(loggingOrdinal);
				oracleIndexModel.Logging = ((value == DBNull.Value) ? string.Empty : value.ToString());
			}
			else
			{
				oracleIndexModel.Logging = string.Empty;
			}
			// DEGREE and INSTANCES are trimmed and stored only when non-empty; otherwise the model
			// keeps whatever value it already had.
			string stringValue = reader.GetString(reader.GetOrdinal("DEGREE"));
			if (!string.IsNullOrEmpty(stringValue))
			{
				oracleIndexModel.Degree = stringValue.Trim();
			}
			stringValue = reader.GetString(reader.GetOrdinal("INSTANCES"));
			if (!string.IsNullOrEmpty(stringValue))
			{
				oracleIndexModel.Instances = stringValue.Trim();
			}
			int partitionedOrdinal = FindColumnOrdinal(reader, "PARTITIONED");
			if (partitionedOrdinal > -1)
			{
				oracleIndexModel.IsPartitioned = string.Equals(reader.GetString(partitionedOrdinal), "YES", StringComparison.OrdinalIgnoreCase);
			}
			oracleIndexModel.Status = reader.GetString(reader.GetOrdinal("STATUS"));
			oracleIndexModel.CompressionState = reader.GetString(reader.GetOrdinal("COMPRESSION"));
			// PREFIX_LENGTH is read only when COMPRESSION is exactly "ENABLED".
			if (oracleIndexModel.CompressionState == "ENABLED")
			{
				oracleIndexModel.Compress = reader.GetInt32(reader.GetOrdinal("PREFIX_LENGTH"));
			}
			if (oracleIndexModel.IndexType == IndexTypes.Domain)
			{
				oracleIndexModel.IndexTypeOwner = reader.GetString(reader.GetOrdinal("ITYP_OWNER"));
				oracleIndexModel.IndexTypeName = reader.GetString(reader.GetOrdinal("ITYP_NAME"));
				// Parameters are trimmed and upper-cased before the JSON substring checks, so the
				// match ignores case, and they are stored upper-cased.
				string parameters = reader.GetString(reader.GetOrdinal("PARAMETERS")).Trim().ToUpper();
				oracleIndexModel.IsJsonSearch = parameters.Contains("SECTION GROUP CTXSYS.JSON_SECTION_GROUP SYNC (ON COMMIT)") || parameters.Contains("SIMPLIFIED_JSON");
				oracleIndexModel.Parameters = parameters;
			}
			// A non-null CONSTRAINT_TYPE links the index to a unique key with the same name as the
			// index.
			if (reader.GetValue(reader.GetOrdinal("CONSTRAINT_TYPE")) != DBNull.Value)
			{
				AddReference(oracleIndexModel, oracleIndexModel.Name, DbObjectType.UniqueKey, "Index_RelatedKey");
			}
			AttachModel(oracleIndexModel, safeName);
			PhysicalOptions physicalOptions = new PhysicalOptions(true);
			physicalOptions.Initialize(reader, oracleIndexModel, GetServerInfo().ServerVersionNumber);
			oracleIndexModel.PhysicalOptions = physicalOptions;
		}

		/// <summary>
		/// Maps the INDEX_TYPE text to IndexTypes after dropping any "/REV" suffix; empty or
		/// unrecognized text gives Normal.
		/// </summary>
		private static IndexTypes ParseIndexType(string indexType)
		{
			if (indexType.EndsWith("/REV"))
			{
				indexType = indexType.Substring(0, indexType.IndexOf("/REV"));
			}
			if (string.IsNullOrEmpty(indexType))
			{
				return IndexTypes.Normal;
			}
			// This test must come before the plain "NORMAL" one, since "FUNCTION-BASED NORMAL"
			// also contains "NORMAL" and would otherwise map to Normal.
			if (indexType.IndexOf("FUNCTION-BASED NORMAL", StringComparison.InvariantCultureIgnoreCase) > -1)
			{
				return IndexTypes.FunctionNormal;
			}
			if (indexType.IndexOf("NORMAL", StringComparison.InvariantCultureIgnoreCase) > -1)
			{
				return IndexTypes.Normal;
			}
			switch (indexType.ToUpperInvariant())
			{
			case "BITMAP":
				return IndexTypes.Bitmap;
			case "FUNCTION-BASED BITMAP":
				return IndexTypes.FunctionBitmap;
			case "DOMAIN":
				return IndexTypes.Domain;
			case "IOT - TOP":
				return IndexTypes.IotTop;
			case "LOB":
				return IndexTypes.Lob;
			default:
				return IndexTypes.Normal;
			}
		}
	}
}
