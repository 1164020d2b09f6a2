/*
 * Builds one index model per row and attaches it to its owning table or cluster by name. The
 * INDEX_TYPE text drives several properties: ApplyIndexType maps it to the enum, a "/REV" suffix
 * marks a reverse index, and the type decides whether compression and domain-index fields are
 * read. Columns that some servers lack are read only when FindColumnOrdinal finds them or when the
 * server reports the matching property.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.Shell;

namespace App.Oracle.Metadata
{
	internal class IndexReader : CollectionReaderBase
	{
		public IndexReader(DbObjectType type) : base(type, (type == DbObjectType.Table) ? "Table Indexes" : "Cluster Indexes")
		{
			this.innerType = type;
		}

		public override string GetQuery(string roleName)
		{
			if (innerType == DbObjectType.Cluster)
			{
				return BuildQuery("Cluster Indexes", roleName);
			}

			return BuildQuery("Table Indexes", roleName);
		}

		public override void Read(IDataReader reader)
		{
			OracleIndexModel oracleIndexModel = new OracleIndexModel(new Devart.SytaTor.DbObjectModels.ObjectModelName(Context.NameConverter), GetExecutionState());
			string tableName = reader.GetString(reader.GetOrdinal("TABLE_NAME"));
			oracleIndexModel.Name = reader.GetString(reader.GetOrdinal("INDEX_NAME"));
			string stringValue = reader.GetString(reader.GetOrdinal("INDEX_TYPE"));
			// ApplyIndexType gets the raw text with the suffix and strips it itself, while
			// stringValue is stripped separately below for the bitmap test. For example,
			// "BITMAP/REV" maps to Bitmap and sets both IsReverse and IsBitmap.
			oracleIndexModel.IndexType = ApplyIndexType(stringValue);

			if (stringValue.EndsWith("/REV"))
			{
				stringValue = stringValue.Substring(0, stringValue.IndexOf("/REV"));
				oracleIndexModel.IsReverse = true;
			}

			// This is an exact match, so "FUNCTION-BASED BITMAP" leaves IsBitmap false even though
			// its IndexType is FunctionBasedBitmap.
			if (stringValue.ToUpperInvariant() == "BITMAP")
			{
				oracleIndexModel.IsBitmap = true;
			}

			oracleIndexModel.IsUnique = reader.GetString(reader.GetOrdinal("UNIQUENESS")) == "UNIQUE";
			oracleIndexModel.IsGenerated = reader.GetString(reader.GetOrdinal("GENERATED")) == "Y";

			if (Context.ServerInfo.IsPropertySupported("SupportsIndexVisibility"))
			{
				oracleIndexModel.IsVisible = new System.Nullable<bool>(string.Equals(reader.GetString(reader.GetOrdinal("VISIBILITY")), "VISIBLE",  System.StringComparison.InvariantCultureIgnoreCase));
			}
			
			oracleIndexModel.TablespaceName = reader.GetString(reader.GetOrdinal("TABLESPACE_NAME"));
			// A negative ordinal means the result has no LOGGING column; that case and a database
			// null both give an empty string.
			int ordinalExisted = FindColumnOrdinal(reader, "LOGGING");

			if (ordinalExisted >= 0)
			{
				object value = reader.GetValue(ordinalExisted);
				oracleIndexModel.Logging = (value == System.DBNull.Value) ? string.Empty : value.ToString();
			}
			else
			{
				oracleIndexModel.Logging = string.Empty;
			}

			stringValue = reader.GetString(reader.GetOrdinal("DEGREE"));

			// An empty DEGREE or INSTANCES leaves the model's value untouched; " 4" is stored as
			// "4".
			if (!string.IsNullOrEmpty(stringValue))
			{
				oracleIndexModel.Degree = stringValue.Trim();
			}

			stringValue = reader.GetString(reader.GetOrdinal("INSTANCES"));

			if (!string.IsNullOrEmpty(stringValue))
			{
				oracleIndexModel.Instances = stringValue.Trim();
			}

			ordinalExisted = FindColumnOrdinal(reader, "PARTITIONED");

			if (ordinalExisted > -1)
			{
				oracleIndexModel.IsPartitioned = string.Equals(reader.GetString(ordinalExisted), "YES", System.StringComparison.OrdinalIgnoreCase);
			}

			oracleIndexModel.Status = reader.GetString(reader.GetOrdinal("STATUS"));

			// Bitmap and function-based bitmap indexes skip COMPRESSION entirely, and
			// PREFIX_LENGTH is read only when compression is "ENABLED".
			if (oracleIndexModel.IndexType != IndexTypes.FunctionBasedBitmap
				&& oracleIndexModel.IndexType != IndexTypes.Bitmap)
			{
				oracleIndexModel.CompressionState = reader.GetString(reader.GetOrdinal("COMPRESSION"));

				if (oracleIndexModel.CompressionState == "ENABLED")
				{
					oracleIndexModel.Compress = reader.GetInt32(reader.GetOrdinal("PREFIX_LENGTH"));
				}
			}

			if (oracleIndexModel.IndexType == IndexTypes.Domain)
			{
				oracleIndexModel.IndexTypeOwner = reader.GetString(reader.GetOrdinal("ITYP_OWNER"));
				oracleIndexModel.IndexTypeName = reader.GetString(reader.GetOrdinal("ITYP_NAME"));
				// Trimming and upper-casing let the two JSON markers below match whatever the case
				// or surrounding spaces, and the upper-cased text is what Parameters keeps.
				string parameters = reader.GetString(reader.GetOrdinal("PARAMETERS")).Trim().ToUpper();

				oracleIndexModel.IsJsonSearch = parameters.Contains("SECTION GROUP CTXSYS.JSON_SECTION_GROUP SYNC (ON COMMIT)") || parameters.Contains("SIMPLIFIED_JSON");

				oracleIndexModel.Parameters = parameters;
			}

			PhysicalOptions physicalOptions = new PhysicalOptions(true);
			physicalOptions.Initialize(reader, oracleIndexModel, GetServerInfo().ServerVersionNumber);
			oracleIndexModel.PhysicalOptions = physicalOptions;

			// A non-null CONSTRAINT_TYPE links the index to a unique key that has the same name as
			// the index.
			if (reader.GetValue(reader.GetOrdinal("CONSTRAINT_TYPE")) != System.DBNull.Value)
			{
				AddTargetReference(oracleIndexModel, oracleIndexModel.Name, DbObjectType.UniqueKey, "Index_RelatedKey");
			}

			AttachModel(oracleIndexModel, tableName);
		}

		private static IndexTypes ApplyIndexType(string indexType)
		{
			if (indexType.EndsWith("/REV"))
			{
				indexType = indexType.Substring(0, indexType.IndexOf("/REV"));
			}

			if (string.IsNullOrEmpty(indexType))
			{
				return IndexTypes.Normal;
			}

			// This must come before the plain "NORMAL" test, because "FUNCTION-BASED NORMAL"
			// contains "NORMAL" and would otherwise map to Normal.
			if (indexType.IndexOf("FUNCTION-BASED NORMAL", System.StringComparison.InvariantCultureIgnoreCase) > -1)
			{
				return IndexTypes.FunctionBasedNormal;
			}

			if (indexType.IndexOf("NORMAL", System.StringComparison.InvariantCultureIgnoreCase) > -1)
			{
				return IndexTypes.Normal;
			}

			// Empty text and unlisted values fall back to Normal; for example, "IOT - TOP" gives
			// IotTop and "CLUSTER" gives Normal.
			switch (indexType.ToUpperInvariant())
			{
				case "BITMAP":
					return IndexTypes.Bitmap;
				case "FUNCTION-BASED BITMAP":
					return IndexTypes.FunctionBasedBitmap;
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

		private readonly DbObjectType innerType;
	}
}
