/*
 * Creates one profile model per row directly under the server root model, which BeforeFetch loads
 * and Read uses for both the root and parent UIDs.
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
	internal class ProfileObjectReader : MetadataReaderBase
	{
		public ProfileObjectReader() : base(ProfileTypeName)
		{
		}

		public override string GetQuery(string roleName)
		{
			return BuildQuery("Profile", roleName);
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			serverModel = Context.GetRootModel(DbObjectType.Server);
		}

		public override void Read(IDataReader reader)
		{
			OracleProfileModel oracleProfileModel = new OracleProfileModel(new ObjectModelName(Context.NameConverter),
				GetExecutionState());
			oracleProfileModel.Name = reader.GetString(reader.GetOrdinal("profile"));

			oracleProfileModel.RootUID = oracleProfileModel.ParentUID = serverModel.UID;
			// The parent reference carries only the Server type and no name.
			oracleProfileModel.Parent = new DbObjectReference() {Type = DbObjectType.Server};
			// No object type is passed, unlike readers that go through AttachModel.
			SetTarget(oracleProfileModel, null);
		}

		public static string ProfileTypeName = "Profile";

		private IDbObjectModel serverModel;
	}
}
