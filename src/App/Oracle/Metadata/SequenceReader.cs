/*
 * Reads sequences into models under the root database model, which BeforeFetch stores and Read
 * uses for the name UIDs and the parent reference. Minimum and maximum values near or beyond the
 * two decimal limits are snapped to those limits. The rest of the row is copied as read, with Y/N
 * flags turned into booleans.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace App.Oracle.Metadata
{
	internal class SequenceReader : MetadataReaderBase
	{
		private const decimal SmallestNumber = -100000000000000000000000000m;

		private const decimal LargestNumber = 1000000000000000000000000000m;

		public SequenceReader() : base("Sequences")
		{
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			serverModel = Context.GetRootModel(DbObjectType.Database);
		}

		public override string GetQuery(string roleName)
		{
			return BuildQuery("Sequence", roleName);
		}

		public override void Read(IDataReader reader)
		{
			ObjectModelName objectModelName = new ObjectModelName(Context.NameConverter)
			{
				Parts = { { "Name", reader.GetString(reader.GetOrdinal("sequence_name")) } }
			};
			objectModelName.RootUID = objectModelName.ParentUID = serverModel.UID;

			OracleSequenceModel oracleSequenceModel = new OracleSequenceModel(objectModelName, GetExecutionState());
			oracleSequenceModel.Status = reader.GetString(reader.GetOrdinal("status"));
			oracleSequenceModel.CreateDate = reader.GetDateTime(reader.GetOrdinal("created"));
			oracleSequenceModel.ModifyDate = reader.GetDateTime(reader.GetOrdinal("last_ddl_time"));
			oracleSequenceModel.SequenceBaseInfo.IncrementBy = reader.GetDecimal(reader.GetOrdinal("increment_by"));
			oracleSequenceModel.SequenceBaseInfo.MinValue = reader.GetDecimal(reader.GetOrdinal("min_value"));

			if (oracleSequenceModel.SequenceBaseInfo.IncrementBy < decimal.Zero &&
				oracleSequenceModel.SequenceBaseInfo.MinValue < decimal.Zero)
			{
				// rate is the limit divided by the minimum, rounded to the nearest integer with
				// midpoints to even, so any minimum below about -6.7e25 ends up as SmallestNumber.
				// For example, -9e25 gives 1.11, which rounds to 1, while -1000 gives 1e23 and is
				// kept.
				decimal rate = Math.Round((SmallestNumber / oracleSequenceModel.SequenceBaseInfo.MinValue));

				if (rate == decimal.One ||
					oracleSequenceModel.SequenceBaseInfo.MinValue < SmallestNumber)
				{
					oracleSequenceModel.SequenceBaseInfo.MinValue = SmallestNumber;
				}
			}

			oracleSequenceModel.SequenceBaseInfo.MaxValue = reader.GetDecimal(reader.GetOrdinal("max_value"));

			if (oracleSequenceModel.SequenceBaseInfo.IncrementBy > decimal.Zero &&
				oracleSequenceModel.SequenceBaseInfo.MaxValue > decimal.Zero)
			{
				// The same applies for ascending sequences: 8e26 gives 1.25, which rounds to 1 and
				// is replaced, while 1000 gives 1e24 and stays.
				decimal rate = Math.Round((LargestNumber / oracleSequenceModel.SequenceBaseInfo.MaxValue));

				if (rate == decimal.One ||
					oracleSequenceModel.SequenceBaseInfo.MaxValue > LargestNumber)
				{
					oracleSequenceModel.SequenceBaseInfo.MaxValue = LargestNumber;
				}
			}

			oracleSequenceModel.SequenceBaseInfo.IsCycle = reader.GetChar(reader.GetOrdinal("cycle_flag")) == 'Y';
			oracleSequenceModel.SequenceBaseInfo.IsOrder = reader.GetChar(reader.GetOrdinal("order_flag")) == 'Y';
			oracleSequenceModel.SequenceBaseInfo.CacheSize = reader.GetDecimal(reader.GetOrdinal("cache_size"));
			oracleSequenceModel.SequenceBaseInfo.Initial = reader.GetDecimal(reader.GetOrdinal("last_number"));

			// On servers without the property, the session and keep columns are never read and
			// both flags stay unset.
			if (Context.ServerInfo.IsPropertySupported("SupportsSequenceKeepAndSession"))
			{
				oracleSequenceModel.IsSession = new bool?(reader.GetChar(reader.GetOrdinal("session_flag")) == 'Y');
				oracleSequenceModel.IsKeepValues = new bool?(reader.GetChar(reader.GetOrdinal("keep_value")) == 'Y');
			}

			oracleSequenceModel.Parent = GetParent(serverModel.Name, DbObjectType.Database, null);
			oracleSequenceModel.Parent.Object = serverModel;
			SetTarget(oracleSequenceModel, null);
		}

		private IDbObjectModel serverModel;
	}
}
