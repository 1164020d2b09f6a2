/*
 * Builds one materialized view log model per row of the "MaterializedViewLog" query and adds it
 * under the database root model that BeforeFetch caches, so BeforeFetch must run before Read. Most
 * yes/no columns are compared to "Yes" ignoring case. Several groups of columns are read only when
 * the server reports the matching property as supported. When unsupported, the object id,
 * new-values and sequence flags are set to false, while the purge fields keep their prior values.
 * ParsePurgeIntervalType splits PURGE_INTERVAL into a kind and, for repeating intervals, the
 * interval text.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class MaterializedViewLogFetcher : MetadataReaderBase
	{
		private IDbObjectModel databaseModel;

		public MaterializedViewLogFetcher() : base("Materialized View Logs")
		{
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			databaseModel = base.Context.GetRootModel(DbObjectType.Database);
		}

		public override string GetQuery(string safeUser)
		{
			return BuildQuery("MaterializedViewLog", safeUser);
		}

		public override void Read(IDataReader reader)
		{
			OracleMaterializedViewLogModel oracleMaterializedViewLogModel = new OracleMaterializedViewLogModel(new ObjectModelName(base.Context.NameConverter), GetModelContext());
			oracleMaterializedViewLogModel.Name = reader.GetString(reader.GetOrdinal("object_name"));
			oracleMaterializedViewLogModel.IsCache = reader.GetString(reader.GetOrdinal("CACHE")).Trim() == "Y";
			oracleMaterializedViewLogModel.IsFilterColumns = string.Equals(reader.GetString(reader.GetOrdinal("FILTER_COLUMNS")), "Yes", StringComparison.OrdinalIgnoreCase);
			if (base.Context.ServerInfo.IsPropertySupported("SupportsMViewLogAdvancedOptions"))
			{
				oracleMaterializedViewLogModel.IsIncludeNewValues = string.Equals(reader.GetString(reader.GetOrdinal("INCLUDE_NEW_VALUES")), "Yes", StringComparison.OrdinalIgnoreCase);
				oracleMaterializedViewLogModel.IsWithObjectId = string.Equals(reader.GetString(reader.GetOrdinal("OBJECT_ID")), "Yes", StringComparison.OrdinalIgnoreCase);
			}
			else
			{
				oracleMaterializedViewLogModel.IsWithObjectId = false;
				oracleMaterializedViewLogModel.IsIncludeNewValues = false;
			}
			oracleMaterializedViewLogModel.Logging = reader.GetString(reader.GetOrdinal("LOGGING"));
			// Master first gets only the MASTER name as a Table reference; its Parent is filled in
			// at the end of Read.
			oracleMaterializedViewLogModel.Master = CreateReference(reader.GetString(reader.GetOrdinal("MASTER")), DbObjectType.Table);
			oracleMaterializedViewLogModel.IsPartitioned = string.Equals(reader.GetString(reader.GetOrdinal("PARTITIONED")), "Yes", StringComparison.OrdinalIgnoreCase);
			oracleMaterializedViewLogModel.TablespaceName = reader.GetString(reader.GetOrdinal("TABLESPACE_NAME"));
			string stringValue = reader.GetString(reader.GetOrdinal("DEGREE"));
			if (!string.IsNullOrEmpty(stringValue))
			{
				oracleMaterializedViewLogModel.Degree = stringValue.Trim();
			}
			stringValue = reader.GetString(reader.GetOrdinal("INSTANCES"));
			if (!string.IsNullOrEmpty(stringValue))
			{
				oracleMaterializedViewLogModel.Instances = stringValue.Trim();
			}
			if (base.Context.ServerInfo.IsPropertySupported("SupportsMViewLogPurge"))
			{
				oracleMaterializedViewLogModel.IsPurgeAsynchronous = string.Equals(reader.GetString(reader.GetOrdinal("PURGE_ASYNCHRONOUS")), "Yes", StringComparison.OrdinalIgnoreCase);
				int purgeStartOrdinal = FindColumnOrdinal(reader, "PURGE_START");
				// PURGE_START is assigned only when it is not DBNull, so a null start leaves
				// PurgeStart unchanged.
				if (!reader.IsDBNull(purgeStartOrdinal))
				{
					oracleMaterializedViewLogModel.PurgeStart = reader.GetDateTime(purgeStartOrdinal);
				}
				string purgeInterval = reader.GetString(reader.GetOrdinal("PURGE_INTERVAL"));
				// purgeInterval is passed by reference because ParsePurgeIntervalType may cut it
				// down to the interval text before it is stored.
				oracleMaterializedViewLogModel.PurgeIntervalType = ParsePurgeIntervalType(ref purgeInterval);
				oracleMaterializedViewLogModel.PurgeInterval = purgeInterval;
				oracleMaterializedViewLogModel.IsCommitScn = string.Equals(reader.GetString(reader.GetOrdinal("COMMIT_SCN_BASED")), "Yes", StringComparison.OrdinalIgnoreCase);
			}
			oracleMaterializedViewLogModel.IsWithRowId = string.Equals(reader.GetString(reader.GetOrdinal("ROWIDS")), "Yes", StringComparison.OrdinalIgnoreCase);
			oracleMaterializedViewLogModel.IsWithPrimaryKey = string.Equals(reader.GetString(reader.GetOrdinal("PRIMARY_KEY")), "Yes", StringComparison.OrdinalIgnoreCase);
			if (base.Context.ServerInfo.IsPropertySupported("SupportsMViewLogCreateSequence"))
			{
				oracleMaterializedViewLogModel.IsWithSequence = string.Equals(reader.GetString(reader.GetOrdinal("sequence")), "Yes", StringComparison.OrdinalIgnoreCase);
			}
			else
			{
				oracleMaterializedViewLogModel.IsWithSequence = false;
			}
			// STAGING_LOG must equal "YES" exactly, unlike the case-insensitive checks above; when
			// it does, LOG_TABLE becomes the staging log name.
			if (base.Context.ServerInfo.IsPropertySupported("SupportsMViewLogForRefresh") && reader.GetString(reader.GetOrdinal("STAGING_LOG")) == "YES")
			{
				oracleMaterializedViewLogModel.StagingLogName = reader.GetString(reader.GetOrdinal("LOG_TABLE"));
			}
			PhysicalOptions physicalOptions = new PhysicalOptions(false);
			physicalOptions.Initialize(reader, oracleMaterializedViewLogModel, GetServerInfo().ServerVersionNumber);
			oracleMaterializedViewLogModel.PhysicalOptions = physicalOptions;
			oracleMaterializedViewLogModel.Status = reader.GetString(reader.GetOrdinal("STATUS"));
			oracleMaterializedViewLogModel.CreateDate = ModelLookupHelper.GetValueOrDefault(reader, "CREATED", DateTime.MinValue);
			oracleMaterializedViewLogModel.ModifyDate = ModelLookupHelper.GetValueOrDefault(reader, "LAST_DDL_TIME", DateTime.MinValue);
			// ParentUID and RootUID both take the database model's UID.
			oracleMaterializedViewLogModel.RootUID = (oracleMaterializedViewLogModel.ParentUID = databaseModel.UID);
			oracleMaterializedViewLogModel.Parent = CreateReference(databaseModel.Name, DbObjectType.Database);
			// Must follow the Parent assignment: the master table reference gets the same database
			// reference object as the log's parent.
			oracleMaterializedViewLogModel.Master.Parent = oracleMaterializedViewLogModel.Parent;
			AddModel(oracleMaterializedViewLogModel);
		}

		/// <summary>
		/// Returns "None" for null or empty text, and "Next" when "SYSDATE + INTERVAL" does not
		/// appear, leaving the text unchanged. Otherwise it returns "Repeat" and cuts the text down
		/// to the interval.
		/// </summary>
		private string ParsePurgeIntervalType(ref string query)
		{
			if (string.IsNullOrEmpty(query))
			{
				return "None";
			}
			int prefixIndex = query.IndexOf("SYSDATE + INTERVAL", StringComparison.InvariantCultureIgnoreCase);
			if (prefixIndex < 0)
			{
				return "Next";
			}
			// Adding 19 skips the 18-character prefix and the character after it, so "SYSDATE +
			// INTERVAL '1' DAY" becomes "'1' DAY".
			query = query.Substring(prefixIndex + 19);
			return "Repeat";
		}
	}
}
