/*
 * Turns each row of the materialized view metadata query into an OracleMaterializedViewModel filed
 * under the current database root model. BeforeFetch caches that root model, GetQuery builds the
 * query under the key "MaterializedView", and Read then runs once per row, copying columns onto
 * model properties before adding the model. Several columns are read only when the server reports
 * the matching property as supported, or only when FindColumnOrdinal finds them, so the query text
 * and these checks must agree, because GetOrdinal on a missing column fails the row.
 */
using System;

namespace App.Oracle.Metadata
{
	using System.Data;
	using Devart.SytaTor;
	using Devart.SytaTor.DbObjects.Oracle;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.Oracle;
	using Devart.SytaTor.Repository;
	using Devart.Shell;

	internal class MaterializedViewReader : MetadataReaderBase
	{
		/// <summary>
		/// Root Database model, set in BeforeFetch; Read relies on it for the schema name part, the
		/// UIDs and the Parent reference, so BeforeFetch must run first.
		/// </summary>
		private IDbObjectModel databaseModel;

		public MaterializedViewReader()
			: base("Materialized Views")
		{

		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			// Fetched once per pass instead of per row; every model read here hangs under this
			// single database model.
			this.databaseModel = Context.GetRootModel(DbObjectType.Database);
		}

		public override string GetQuery(string filter)
		{
			return this.BuildQuery("MaterializedView", filter);
		}

		public override void Read(IDataReader reader)
		{
			// The schema part comes from the database model's name, not from the row, so every
			// materialized view lands in the current schema.
			ObjectModelName modelName = new ObjectModelName(Context.NameConverter);
			modelName.Parts.Add("Schema", this.databaseModel.Name);
			modelName.Parts.Add("Name", reader.GetString(reader.GetOrdinal("object_name")));
			ObjectModelName nameRef = modelName;
			// Root and parent UID are both the database model's UID, the same value the Parent
			// reference below points at.
			nameRef.RootUID = nameRef.ParentUID = this.databaseModel.UID;
			OracleMaterializedViewModel model = new OracleMaterializedViewModel(modelName, this.GetLocation());
			string value = reader.GetString(reader.GetOrdinal("QUERY"));
			// The defining query is stored through the cache rather than assigned directly.
			model.SetCachedString(OracleMaterializedViewModel.BindingPropertyType.DefinitionText, value, Cache);
			value = reader.GetString(reader.GetOrdinal("IOT_TYPE"));
			// IOT_TYPE is read for every row, but IsIndexOrganized is set only on servers that
			// support it; elsewhere it is left untouched.
			if (Context.ServerInfo.IsPropertySupported("SupportsIot"))
			{
				model.IsIndexOrganized = new bool?(value != null && value == "IOT");
			}
			model.BuildMode = reader.GetString(reader.GetOrdinal("BUILD_MODE"));
			value = reader.GetString(reader.GetOrdinal("TEMPORARY"));
			// Case-insensitive: "Y" or "y" gives true, anything else, including null, gives false.
			model.IsTemporary = string.Compare(value, "Y", true) == 0;
			if (model.IsTemporary)
			{
				value = reader.GetString(reader.GetOrdinal("DURATION"));
				// DURATION is read only for temporary views; any value containing "session" in any
				// case sets IsTemporarySession.
				model.IsTemporarySession = value.IndexOf("SESSION", StringComparison.InvariantCultureIgnoreCase) != -1;
			}
			string clusterName = reader.GetString(reader.GetOrdinal("CLUSTER_NAME"));
			// A cluster reference is made only when a cluster name is present, pairing it with
			// CLUSTER_OWNER as the owning schema.
			if (!string.IsNullOrEmpty(clusterName))
			{
				string clusterOwner = reader.GetString(reader.GetOrdinal("CLUSTER_OWNER"));
				model.Cluster = this.CreateReference(clusterOwner, clusterName, DbObjectType.Cluster, "Cluster");
			}
			if (Context.ServerInfo.IsPropertySupported("SupportsCompression"))
			{
				model.Compression = reader.GetString(reader.GetOrdinal("COMPRESSION"));
			}
			object rawValue;
			rawValue = reader.GetValue(reader.GetOrdinal("degree"));
			// A NULL degree or instances value stays null, while a present value is converted to
			// text and trimmed.
			model.Degree = rawValue == DBNull.Value ? null : rawValue.ToString().Trim();
			rawValue = reader.GetValue(reader.GetOrdinal("instances"));
			model.Instances = rawValue == DBNull.Value ? null : rawValue.ToString().Trim();
			rawValue = reader.GetValue(reader.GetOrdinal("cache"));
			// Unlike Degree and Instances, a NULL cache value becomes an empty string.
			model.Caching = rawValue == DBNull.Value ? string.Empty : rawValue.ToString().Trim();
			int loggingOrdinal;
			// LOGGING is optional in the result set: a negative ordinal means the column is
			// absent, and Logging becomes empty, as it does for a NULL value.
			loggingOrdinal = this.FindColumnOrdinal(reader, "logging");
			if (loggingOrdinal >= 0)
			{
				rawValue = reader.GetValue(loggingOrdinal);
				model.Logging = rawValue == DBNull.Value ? string.Empty : rawValue.ToString();
			}
			else
			{
				model.Logging = string.Empty;
			}

			model.TablespaceName = reader.GetString(reader.GetOrdinal("TABLESPACE_NAME"));

			PhysicalOptions options = new PhysicalOptions(false);
			// Storage options are filled from the same row, with the server version number passed
			// along.
			options.Initialize(reader, model, this.GetServerInfo().ServerVersionNumber);
			model.PhysicalOptions = options;

			model.Error = reader.GetInt32(reader.GetOrdinal("ERROR"));
			model.FastRefreshable = reader.GetString(reader.GetOrdinal("FAST_REFRESHABLE"));
			if (Context.ServerInfo.IsPropertySupported("SupportsReadonlyTableProperty"))
			{
				string readOnly = reader.GetString(reader.GetOrdinal("READ_ONLY"));
				model.IsReadOnly = new bool?(string.Equals(readOnly, "YES", StringComparison.OrdinalIgnoreCase));
			}
			object dateValue = reader.GetValue(reader.GetOrdinal("LAST_REFRESH_DATE"));
			// LastRefreshDate is left as it is when the column is NULL.
			if (dateValue != DBNull.Value)
			{
				model.LastRefreshDate = Convert.ToDateTime(dateValue);
			}
			model.LastRefreshType = reader.GetString(reader.GetOrdinal("LAST_REFRESH_TYPE"));
			model.MasterRollbackSegment = reader.GetString(reader.GetOrdinal("MASTER_ROLLBACK_SEG"));
			model.Next = reader.GetString(reader.GetOrdinal("NEXT")).Trim();
			// A literal "null" text from the NEXT column is stored as an empty string; any other
			// value is kept after trimming.
			if (!string.IsNullOrEmpty(model.Next) && string.Equals(model.Next, "null", StringComparison.InvariantCulture))
			{
				model.Next = string.Empty;
			}
			value = reader.GetString(reader.GetOrdinal("PARTITIONED"));
			model.IsPartitioned = string.Equals(value, "YES", StringComparison.OrdinalIgnoreCase);
			// IsRebuilt is filled only when the server version number is at least 100000; below
			// that it stays as constructed.
			if (Context.ServerInfo.ServerVersionNumber >= 100000)
			{
				model.IsRebuilt = new bool?(reader.GetString(reader.GetOrdinal("UNKNOWN_PREBUILT")).ToUpperInvariant() == "Y");
			}
			model.RefreshMethod = reader.GetString(reader.GetOrdinal("REFRESH_METHOD"));
			model.RefreshMode = reader.GetString(reader.GetOrdinal("REFRESH_MODE"));
			model.RefreshType = reader.GetString(reader.GetOrdinal("refresh_type"));
			int startWithOrdinal;
			startWithOrdinal = reader.GetOrdinal("START_WITH");
			// DateTime.MinValue stands for a NULL START_WITH.
			if (reader.IsDBNull(startWithOrdinal))
			{
				model.StartWith = DateTime.MinValue;
			}
			else
			{
				model.StartWith = reader.GetDateTime(startWithOrdinal);
			}
			model.RewriteCapability = reader.GetString(reader.GetOrdinal("REWRITE_CAPABILITY"));
			model.RewriteEnabled = reader.GetString(reader.GetOrdinal("REWRITE_ENABLED")).ToUpperInvariant() == "Y";
			if (Context.ServerInfo.IsPropertySupported("SupportsOnQueryComputation"))
			{
				model.OnQueryComputation = reader.GetString(reader.GetOrdinal("ON_QUERY_COMPUTATION")).ToUpper() == "Y";
			}
			if (Context.ServerInfo.IsPropertySupported("SupportsMViewStaleSince"))
			{
				dateValue = reader.GetValue(reader.GetOrdinal("STALE_SINCE"));
				if (dateValue != DBNull.Value)
				{
					model.StaleSince = (DateTime)dateValue;
				}
			}
			int rowMovementOrdinal;
			rowMovementOrdinal = this.FindColumnOrdinal(reader, "ROW_MOVEMENT");
			// The row movement column is optional; when present, only "DISABLED" in any case gives
			// false, and any other value, such as "ENABLED", gives true.
			if (rowMovementOrdinal != -1)
			{
				value = reader.GetString(rowMovementOrdinal);
				if (value.ToUpperInvariant() == "DISABLED")
				{
					model.IsRowMovement = new bool?(false);
				}
				else
				{
					model.IsRowMovement = new bool?(true);
				}
			}
			model.Staleness = reader.GetString(reader.GetOrdinal("STALENESS"));
			model.IsUpdatable = reader.GetString(reader.GetOrdinal("UPDATABLE")).ToUpperInvariant() == "Y";
			model.UpdateLog = reader.GetString(reader.GetOrdinal("UPDATE_LOG"));
			if (Context.ServerInfo.IsPropertySupported("SupportsMViewIndex"))
			{
				// The column is inverted: "N" means the view uses an index, so IsUseIndex becomes
				// true; servers without the property always get true.
				model.IsUseIndex = reader.GetString(reader.GetOrdinal("USE_NO_INDEX")).ToUpperInvariant() == "N";
			}
			else
			{
				model.IsUseIndex = true;
			}
			model.Status = reader.GetString(reader.GetOrdinal("STATUS"));
			model.CreateDate = ModelLookupHelper.GetValueOrDefault<DateTime>(reader, "CREATED", DateTime.MinValue);
			model.ModifyDate = ModelLookupHelper.GetValueOrDefault<DateTime>(reader, "LAST_DDL_TIME", DateTime.MinValue);
			int commentsOrdinal;
			commentsOrdinal = this.FindColumnOrdinal(reader, "COMMENTS");
			if (commentsOrdinal != -1)
			{
				model.Description = reader.GetString(commentsOrdinal);
			}
			// The parent both names the database model and points at the same instance.
			model.Parent = this.MakeReference(this.databaseModel.Name, DbObjectType.Database, null);
			model.Parent.Object = this.databaseModel;
			this.AddModel(model, null);
		}
	}
}
