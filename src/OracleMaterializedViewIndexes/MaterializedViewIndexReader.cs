/*
 * Builds an index model for each materialized view index row. It fills in uniqueness, index type,
 * the reverse and bitmap flags, visibility, storage and parallel settings, status, compression and
 * physical options. Optional columns are probed with FindColumnIndex so that results without them
 * still read, and VISIBILITY is read only when the server reports support for it. The finished
 * index is handed to AddConnectionToObjectModel with the row's TABLE_NAME rather than added to the
 * context here.
 */
namespace OracleMaterializedViewIndexes
{
	using System;
	using System.Data;
	using System.Text;
	using Devart.SytaTor;
	using Devart.SytaTor.Common.Oracle;
	using Devart.SytaTor.Data.Interfaces;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.Oracle;
	using Devart.SytaTor.Documenter;
	using Devart.SytaTor.Resources;
	using Devart.SytaTor.Resources.Oracle;
	using Devart.SytaTor.Utils;
	using System.Runtime.CompilerServices;

	internal class MaterializedViewIndexReader : ObjectReaderBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MaterializedViewIndexReader() : base(DbObjectType.MaterializedView, "Materialized View Indexes")
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string locationID)
		{
			return base.BuildQuery("Materialized View Indexes", locationID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader dataReader)
		{
			OracleIndexModel oracleIndexModel = new OracleIndexModel(new ObjectModelName(base.Context.NameConverter), base.GetCurrentLocation());
			string @string = dataReader.GetString(dataReader.GetOrdinal("TABLE_NAME"));
			oracleIndexModel.Name = dataReader.GetString(dataReader.GetOrdinal("INDEX_NAME"));
			// Uniqueness is true only for the exact, case-sensitive value UNIQUE.
			oracleIndexModel.IsUnique = (dataReader.GetString(dataReader.GetOrdinal("UNIQUENESS")) == "UNIQUE");
			string text = dataReader.GetString(dataReader.GetOrdinal("INDEX_TYPE"));
			oracleIndexModel.IndexType = MaterializedViewIndexReader.ConvertIndexType(text);
			// A /REV suffix marks a reverse index. ConvertIndexType strips the suffix on its own,
			// so the type above comes from the unstripped text. Example: NORMAL/REV gives Normal
			// with IsReverse true.
			if (text.EndsWith("/REV"))
			{
				text = text.Substring(0, text.IndexOf("/REV"));
				oracleIndexModel.IsReverse = true;
			}
			// IsBitmap is set only for the plain BitmapIndex type, so FunctionBasedBitmap leaves
			// it false.
			oracleIndexModel.IsBitmap = (oracleIndexModel.IndexType == IndexTypes.BitmapIndex);
			if (base.Context.ServerInfo.IsPropertySupported("SupportsIndexVisibility"))
			{
				oracleIndexModel.IsVisible = new bool?(string.Equals(dataReader.GetString(dataReader.GetOrdinal("VISIBILITY")), "VISIBLE", StringComparison.InvariantCultureIgnoreCase));
			}
			oracleIndexModel.TablespaceName = dataReader.GetString(dataReader.GetOrdinal("TABLESPACE_NAME"));
			// A missing LOGGING column and a DBNull value both give an empty string.
			int ordinal = this.FindColumnIndex(dataReader, "LOGGING");
			if (ordinal >= 0)
			{
				object value = dataReader.GetValue(ordinal);
				oracleIndexModel.Logging = ((value == DBNull.Value) ? string.Empty : value.ToString());
			}
			else
			{
				oracleIndexModel.Logging = string.Empty;
			}
			string text2 = dataReader.GetString(dataReader.GetOrdinal("DEGREE"));
			// An empty DEGREE or INSTANCES value leaves the model's existing value in place.
			// Non-empty values are stored trimmed, so "   4" becomes "4".
			if (!string.IsNullOrEmpty(text2))
			{
				oracleIndexModel.Degree = text2.Trim();
			}
			text2 = dataReader.GetString(dataReader.GetOrdinal("INSTANCES"));
			if (!string.IsNullOrEmpty(text2))
			{
				oracleIndexModel.Instances = text2.Trim();
			}
			int ordinal2 = this.FindColumnIndex(dataReader, "PARTITIONED");
			// IsPartitioned changes only when the PARTITIONED column exists, and the comparison
			// with YES ignores case.
			if (ordinal2 > -1)
			{
				oracleIndexModel.IsPartitioned = string.Equals(dataReader.GetString(ordinal2), "YES", StringComparison.OrdinalIgnoreCase);
			}
			oracleIndexModel.Status = dataReader.GetString(dataReader.GetOrdinal("STATUS"));
			oracleIndexModel.CompressionState = dataReader.GetString(dataReader.GetOrdinal("COMPRESSION"));
			// PREFIX_LENGTH is read only when the compression state is exactly ENABLED; otherwise
			// Compress keeps its default.
			if (oracleIndexModel.CompressionState == "ENABLED")
			{
				oracleIndexModel.Compress = dataReader.GetInt32(dataReader.GetOrdinal("PREFIX_LENGTH"));
			}
			// When CONSTRAINT_TYPE is not null, a connection to a UniqueKey with the index's own
			// name is added under the Index_RelatedKey label.
			if (dataReader.GetValue(dataReader.GetOrdinal("CONSTRAINT_TYPE")) != DBNull.Value)
			{
				base.AddConnectionToObjectModel(oracleIndexModel, oracleIndexModel.Name, DbObjectType.UniqueKey, "Index_RelatedKey");
			}
			base.AddConnectionToObjectModel(oracleIndexModel, @string);
			// Physical options are read from the same row after all other properties and are given
			// the server version number.
			PhysicalOptions physicalOptions = new PhysicalOptions(true);
			physicalOptions.Initialize(dataReader, oracleIndexModel, (long)base.GetCurrentProvider().ServerVersionNumber);
			oracleIndexModel.PhysicalOptions = physicalOptions;
		}

		/// <summary>
		/// Maps INDEX_TYPE text to IndexTypes. The input must not be null, because EndsWith is
		/// called first. Empty text and any unrecognized value map to Normal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IndexTypes ConvertIndexType(string indexType)
		{
			if (indexType.EndsWith("/REV"))
			{
				indexType = indexType.Substring(0, indexType.IndexOf("/REV"));
			}
			if (string.IsNullOrEmpty(indexType))
			{
				return IndexTypes.Normal;
			}
			// FUNCTION-BASED NORMAL must be tested before NORMAL, since the NORMAL substring test
			// would also match it and return Normal.
			if (indexType.IndexOf("FUNCTION-BASED NORMAL", StringComparison.InvariantCultureIgnoreCase) > -1)
			{
				return IndexTypes.FunctionBasedNormal;
			}
			if (indexType.IndexOf("NORMAL", StringComparison.InvariantCultureIgnoreCase) > -1)
			{
				return IndexTypes.Normal;
			}
			// The remaining types need an exact match after upper-casing. So "bitmap" gives
			// BitmapIndex, but "bitmap x" falls through to Normal.
			string upperType;
			if ((upperType = indexType.ToUpperInvariant()) != null)
			{
				if (upperType == "BITMAP")
				{
					return IndexTypes.BitmapIndex;
				}
				if (upperType == "FUNCTION-BASED BITMAP")
				{
					return IndexTypes.FunctionBasedBitmap;
				}
				if (upperType == "DOMAIN")
				{
					return IndexTypes.DomainIndex;
				}
				if (upperType == "IOT - TOP")
				{
					return IndexTypes.IOT_TOP;
				}
				if (upperType == "LOB")
				{
					return IndexTypes.LobIndex;
				}
			}
			return IndexTypes.Normal;
		}
	}
}
