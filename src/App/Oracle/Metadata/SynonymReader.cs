/*
 * Reads synonyms into models under the root database model loaded in BeforeFetch, copying link,
 * status and dates and naming the database as parent.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.Repository;

namespace App.Oracle.Metadata
{
	internal class SynonymReader : MetadataReaderBase
	{
		public SynonymReader() : base("Synonyms")
		{
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			serverModel = Context.GetRootModel(DbObjectType.Database);
		}

		public override string GetQuery(string roleName)
		{
			return BuildQuery("Synonym", roleName);
		}

		public override void Read(IDataReader reader)
		{
			ObjectModelName objectModelName = new ObjectModelName(Context.NameConverter)
			{
				Parts = { { "Name", reader.GetString(reader.GetOrdinal("object_name")) } }
			};
			// The name holds only the synonym's name, and its root and parent UIDs both point at
			// the database model.
			objectModelName.RootUID = objectModelName.ParentUID = serverModel.UID;

			OracleSynonymModel oracleSynonymModel = new OracleSynonymModel(objectModelName, GetExecutionState());
			oracleSynonymModel.DbLink = reader.GetString(reader.GetOrdinal("db_link"));
			oracleSynonymModel.Status = reader.GetString(reader.GetOrdinal("STATUS"));
			// Dates go through ReadValue with DateTime.MinValue as the default argument, unlike
			// the sequence reader's direct GetDateTime calls.
			oracleSynonymModel.CreateDate = ModelLookupHelper.ReadValue<System.DateTime>(reader, "CREATED", System.DateTime.MinValue);
			oracleSynonymModel.ModifyDate = ModelLookupHelper.ReadValue<System.DateTime>(reader, "LAST_DDL_TIME", System.DateTime.MinValue);

			oracleSynonymModel.Parent = GetParent(serverModel.Name, DbObjectType.Database, null);
			oracleSynonymModel.Parent.Object = serverModel;
			SetTarget(oracleSynonymModel, null);
		}

		private IDbObjectModel serverModel;
	}
}
