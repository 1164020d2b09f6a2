/*
 * Reads each row of the query built under "Table" into an OracleTableModel and registers it in the
 * context. BeforeFetch caches the root database model. Read uses that model for the schema name
 * part, the root and parent UIDs and the parent reference of every table, so Read needs
 * BeforeFetch to have run first. Some columns are read only when the server reports the matching
 * feature. Others are looked up with FindColumnOrdinal, so the query may leave them out.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class OracleTableLoader : MetadataReaderBase
	{
		/// <summary>
		/// Root database model cached by BeforeFetch; it stays null until then.
		/// </summary>
		IDbObjectModel database;

		public OracleTableLoader() :
			base("Tables")
		{
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			database = Context.GetRootModel(DbObjectType.Database);
		}

		public override string GetQuery(string header)
		{
			return BuildQuery("Table", header);
		}

		public override void Read(IDataReader reader)
		{
			// The schema part is always the cached database's name, never a column of the row.
			ObjectModelName name = new ObjectModelName(Context.NameConverter)
			{
				Parts =
				{
					{"Schema", database.Name},
					{"Name", reader.GetString(reader.GetOrdinal("TABLE_NAME"))},
				},
			};

			name.RootUID = name.ParentUID = database.UID;

			OracleTableModel model = new OracleTableModel(name, GetLocation());

			model.TablespaceName = reader.GetString(reader.GetOrdinal("TABLESPACE_NAME"));

			// Only the exact value "IOT", in any case, marks the table as index-organized; any
			// other IOT_TYPE value sets false.
			if (Context.ServerInfo.IsPropertySupported("SupportsIot"))
			{
				string iotType = reader.GetString(reader.GetOrdinal("IOT_TYPE"));
				model.IsIndexOrganized = (iotType != null && string.Equals(iotType, "IOT", StringComparison.OrdinalIgnoreCase));
			}

			PhysicalOptions physicalOptions = new PhysicalOptions(false);
			physicalOptions.Initialize(reader, model, GetConnection().ServerVersionNumber);
			model.PhysicalOptions = physicalOptions;

			model.ObjectName = reader.GetString(reader.GetOrdinal("TABLE_TYPE"));
			// A non-empty TABLE_TYPE marks the table as built on an object type.
			if (!string.IsNullOrEmpty(model.ObjectName))
			{
				model.IsObjectBased = true;
			}

			model.ObjectOwnerName = reader.GetString(reader.GetOrdinal("TABLE_TYPE_OWNER"));
			model.ObjectIdentifierIsPrimaryKey =
				reader.GetString(reader.GetOrdinal("OBJECT_ID_TYPE")).ToUpper() == "USER-DEFINED";

			string cluster = reader.GetString(reader.GetOrdinal("CLUSTER_NAME"));

			// A cluster reference is made only when CLUSTER_NAME is non-empty; otherwise Cluster
			// keeps its default.
			if (!string.IsNullOrEmpty(cluster))
			{
				string clusterOwner = reader.GetString(reader.GetOrdinal("CLUSTER_OWNER"));
				model.Cluster = CreateReference(clusterOwner, cluster, DbObjectType.Cluster, "Cluster");
			}

			string value = reader.GetString(reader.GetOrdinal("TEMPORARY"));

			model.IsTemporary = string.Compare(value, "Y", true) == 0;

			// DURATION is read only for temporary tables. Any value containing "SESSION", in any
			// case, counts as session-scoped, and anything else sets false.
			if (model.IsTemporary)
			{
				value = reader.GetString(reader.GetOrdinal("DURATION"));
				model.IsTemporarySession = value.IndexOf("SESSION", StringComparison.InvariantCultureIgnoreCase) == -1 ? false : true;
			}

			object degreeObject = reader.GetValue(reader.GetOrdinal("degree"));

			// On a database null, Degree and Instances become null but Caching becomes an empty
			// string; all other values are trimmed.
			model.Degree = degreeObject == DBNull.Value ? null : degreeObject.ToString().Trim();

			object instancesObject = reader.GetValue(reader.GetOrdinal("instances"));

			model.Instances = instancesObject == DBNull.Value ? null : instancesObject.ToString().Trim();

			object cacheObject = reader.GetValue(reader.GetOrdinal("cache"));

			model.Caching = (cacheObject == DBNull.Value ? String.Empty : cacheObject.ToString().Trim());

			// LOGGING may be absent from the result set; a missing column and a null value both
			// give an empty string.
			int loggingOrdinal = FindColumnOrdinal(reader, "logging");

			if (loggingOrdinal >= 0)
			{
				object loggingObject = reader.GetValue(loggingOrdinal);
				model.Logging = (loggingObject == DBNull.Value ? String.Empty : loggingObject.ToString());
			}
			else
			{
				model.Logging = String.Empty;
			}

			value = reader.GetString(reader.GetOrdinal("PARTITIONED"));
			model.IsPartitioned = value.ToUpperInvariant() == "YES";

			if (Context.ServerInfo.IsPropertySupported("SupportsCompression"))
			{
				value = reader.GetString(reader.GetOrdinal("COMPRESSION"));

				// Only DISABLED or ENABLED change IsCompression; any other value leaves the
				// model's default in place.
				if (value.ToUpperInvariant() == "DISABLED")
				{
					model.IsCompression = false;
				}
				else if (value.ToUpperInvariant() == "ENABLED")
				{
					model.IsCompression = true;
				}
			}

			if (Context.ServerInfo.IsPropertySupported("SupportsReadonlyTableProperty"))
			{
				string roValue = reader.GetString(reader.GetOrdinal("READ_ONLY"));
				model.IsReadOnly = string.Compare(roValue, "YES", true) == 0;
			}

			model.Status = reader.GetString(reader.GetOrdinal("STATUS"));
			model.IsBackedUp = string.Compare(reader.GetString(reader.GetOrdinal("BACKED_UP")), "Y", true) == 0;

			if (Context.ServerInfo.IsPropertySupported("SupportsTableFlashbackArchive"))
			{
				int ordinal = reader.GetOrdinal("FLASHBACK_ARCHIVE_NAME");
				model.FlashbackArchiveName = ordinal == -1 ? String.Empty : reader.GetString(ordinal);
			}

			int rowMovementOrdinal = FindColumnOrdinal(reader, "ROW_MOVEMENT");

			// When ROW_MOVEMENT is present, every value except DISABLED, in any case, turns row
			// movement on.
			if (rowMovementOrdinal != -1)
			{
				value = reader.GetString(rowMovementOrdinal);

				if (value.ToUpperInvariant() == "DISABLED")
				{
					model.IsRowMovement = false;
				}
				else
				{
					model.IsRowMovement = true;
				}
			}

			if (Context.ServerInfo.IsPropertySupported("SupportsResultCacheTableProperty"))
			{
				int ordinal = reader.GetOrdinal("result_cache");
				model.ResultCache = ordinal == -1 ? String.Empty : reader.GetString(ordinal);
			}

			model.CreateDate = ModelLookupHelper.GetField<DateTime>(reader, "CREATED", DateTime.MinValue);
			model.ModifyDate = ModelLookupHelper.GetField<DateTime>(reader, "LAST_DDL_TIME", DateTime.MinValue);
			model.Description = reader.GetString(reader.GetOrdinal("COMMENTS"));

			// The parent reference is registered by the database name and then bound directly to
			// the cached model.
			model.Parent = RegisterReferenceHelper(database.Name, DbObjectType.Database, null);
			model.Parent.Object = database;

			if (Context.ServerInfo.IsPropertySupported("SupportsAttributeClustered"))
			{
				// Unlike most flags here, this comparison is case-sensitive, so only "YES" counts.
				model.IsAttributeClustered = reader.GetString(reader.GetOrdinal("CLUSTERING")) == "YES";
			}

			RegisterModel(model, null);
		}
	}
}
