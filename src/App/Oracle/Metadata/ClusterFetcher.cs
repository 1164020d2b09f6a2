/*
 * Builds one Oracle cluster model for each row of the "Cluster" query and registers it under the
 * database root model. BeforeFetch caches that root model, and Read uses it for the name's parent
 * and root UIDs and for the parent reference, so BeforeFetch has to run before any Read. Each row
 * is copied column by column into an OracleClusterModel, and the finished model goes to AddModel.
 * Some columns are read only when the server reports the matching property as supported.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class ClusterFetcher : MetadataReaderBase
	{
		/// <summary>
		/// Database root model looked up in BeforeFetch; it is null until then, and every Read
		/// dereferences it.
		/// </summary>
		private IDbObjectModel databaseModel;

		public ClusterFetcher() : base("Clusters")
		{
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			databaseModel = base.Context.GetRootModel(DbObjectType.Database);
		}

		public override string GetQuery(string safeUser)
		{
			return BuildQuery("Cluster", safeUser);
		}

		public override void Read(IDataReader reader)
		{
			// The name holds only a "Name" part; the next line sets both ParentUID and RootUID to
			// the database model's UID.
			ObjectModelName objectModelName = new ObjectModelName(base.Context.NameConverter)
			{
				Parts = 
				{
					{
						"Name",
						reader.GetString(reader.GetOrdinal("cluster_name"))
					}
				}
			};
			objectModelName.RootUID = (objectModelName.ParentUID = databaseModel.UID);
			OracleClusterModel oracleClusterModel = new OracleClusterModel(objectModelName, GetModelContext());
			oracleClusterModel.ClusterType = reader.GetString(reader.GetOrdinal("CLUSTER_TYPE"));
			oracleClusterModel.HashKey = reader.GetInt64(reader.GetOrdinal("HASHKEYS"));
			// A HASHKEYS value above zero marks a hash cluster and makes Read take FUNCTION and
			// SINGLE_TABLE from the row; with zero or less, the hash function is set to empty and
			// IsSingleTable to false.
			if (oracleClusterModel.HashKey > 0)
			{
				string hashFunction = reader.GetString(reader.GetOrdinal("FUNCTION"));
				// These three FUNCTION values are replaced by the hash_expression column, so
				// FUNCTION "DEFAULT2" stores the expression text, while any other FUNCTION value
				// is stored as read.
				if (hashFunction == "DEFAULT2" || hashFunction == "DEFAULT" || hashFunction == "HASH EXPRESSION")
				{
					hashFunction = reader.GetString(reader.GetOrdinal("hash_expression"));
				}
				oracleClusterModel.HashFunction = hashFunction;
				oracleClusterModel.IsSingleTable = reader.GetString(reader.GetOrdinal("SINGLE_TABLE")).Trim() == "Y";
			}
			else
			{
				oracleClusterModel.HashFunction = string.Empty;
				oracleClusterModel.IsSingleTable = false;
			}
			// A DBNull degree or instances becomes null, but a DBNull cache becomes an empty
			// string; other values are converted with ToString and trimmed.
			object value = reader.GetValue(reader.GetOrdinal("degree"));
			oracleClusterModel.Degree = ((value == DBNull.Value) ? null : value.ToString().Trim());
			value = reader.GetValue(reader.GetOrdinal("instances"));
			oracleClusterModel.Instances = ((value == DBNull.Value) ? null : value.ToString().Trim());
			value = reader.GetValue(reader.GetOrdinal("cache"));
			oracleClusterModel.Caching = ((value == DBNull.Value) ? string.Empty : value.ToString().Trim());
			oracleClusterModel.TablespaceName = reader.GetString(reader.GetOrdinal("TABLESPACE_NAME"));
			PhysicalOptions physicalOptions = new PhysicalOptions(false);
			physicalOptions.Initialize(reader, oracleClusterModel, GetServerInfo().ServerVersionNumber);
			oracleClusterModel.PhysicalOptions = physicalOptions;
			oracleClusterModel.RowDependencies = reader.GetString(reader.GetOrdinal("DEPENDENCIES"));
			string stringValue = reader.GetString(reader.GetOrdinal("KEY_SIZE"));
			// Size is set only for a non-empty KEY_SIZE; Convert.ToInt64 throws FormatException if
			// the text is not a whole number.
			if (stringValue != null && stringValue != string.Empty)
			{
				oracleClusterModel.Size = Convert.ToInt64(stringValue);
			}
			stringValue = reader.GetString(reader.GetOrdinal("TEMPORARY"));
			oracleClusterModel.IsTemporary = string.Compare(stringValue, "Y", ignoreCase: true) == 0;
			// DURATION is examined only for temporary clusters, where a value containing "SESSION"
			// in any case sets IsTemporarySession; otherwise that flag keeps its prior value.
			if (oracleClusterModel.IsTemporary)
			{
				stringValue = reader.GetString(reader.GetOrdinal("DURATION"));
				oracleClusterModel.IsTemporarySession = stringValue.IndexOf("SESSION", StringComparison.InvariantCultureIgnoreCase) != -1;
			}
			oracleClusterModel.RowMovement = reader.GetString(reader.GetOrdinal("ROW_MOVEMENT"));
			if (base.Context.ServerInfo.IsPropertySupported("SupportsReadonlyTableProperty"))
			{
				oracleClusterModel.ReadOnly = string.Compare(reader.GetString(reader.GetOrdinal("READ_ONLY")), "YES", ignoreCase: true) == 0;
			}
			oracleClusterModel.ObjectName = reader.GetString(reader.GetOrdinal("TABLE_TYPE"));
			// IsObjectBased is only ever set to true here, when TABLE_TYPE is non-empty; an empty
			// value leaves it unchanged.
			if (!string.IsNullOrEmpty(oracleClusterModel.ObjectName))
			{
				oracleClusterModel.IsObjectBased = true;
			}
			oracleClusterModel.ObjectOwner = reader.GetString(reader.GetOrdinal("TABLE_TYPE_OWNER"));
			oracleClusterModel.ObjectIdentifierIsPrimaryKey = reader.GetString(reader.GetOrdinal("OBJECT_ID_TYPE")).ToUpper() == "USER-DEFINED";
			if (base.Context.ServerInfo.IsPropertySupported("SupportsCompression"))
			{
				oracleClusterModel.Compression = reader.GetString(reader.GetOrdinal("COMPRESSION"));
			}
			oracleClusterModel.IndexName = reader.GetString(reader.GetOrdinal("INDEX_NAME"));
			oracleClusterModel.Status = reader.GetString(reader.GetOrdinal("STATUS"));
			// Both dates are read through GetValueOrDefault with DateTime.MinValue as the default.
			oracleClusterModel.CreateDate = ModelLookupHelper.GetValueOrDefault(reader, "CREATED", DateTime.MinValue);
			oracleClusterModel.ModifyDate = ModelLookupHelper.GetValueOrDefault(reader, "LAST_DDL_TIME", DateTime.MinValue);
			// The reference carries the database's name and is also given the database model
			// object directly.
			oracleClusterModel.Parent = CreateReference(databaseModel.Name, DbObjectType.Database);
			oracleClusterModel.Parent.Object = databaseModel;
			AddModel(oracleClusterModel);
		}
	}
}
