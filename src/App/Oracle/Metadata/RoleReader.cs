/*
 * Creates one OracleRoleModel per row and places it directly under the server model fetched in
 * BeforeFetch. It maps the PASSWORD_REQUIRED text onto an authentication kind. BeforeFetch must
 * run before Read, since Read uses the server model's UID.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjects.Oracle;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	
	internal class RoleReader : MetadataReaderBase
	{
	
		/// <summary>
		/// The static DatabaseRoleName is passed to the base as the query name.
		/// </summary>
		public RoleReader() : base(RoleReader.DatabaseRoleName)
		{
		}
		
		public override string GetQuery(string nameSpace)
		{
			return this.BuildQuery("Role", nameSpace);
		}
		
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			this.serverModel = base.Context.GetRootModel(DbObjectType.Server);
		}
		
		public override void Read(IDataReader reader)
		{
			ObjectModelName objectModelName = new ObjectModelName(base.Context.NameConverter);
			objectModelName.Parts.Add("Name", reader.GetString(reader.GetOrdinal("ROLE")));
			ObjectModelName objectModelName2 = objectModelName;
			objectModelName2.RootUID = (objectModelName2.ParentUID = this.serverModel.UID);
			OracleRoleModel oracleRoleModel = new OracleRoleModel(objectModelName, this.GetLocation());
			oracleRoleModel.PasswordRequired = reader.GetString(reader.GetOrdinal("PASSWORD_REQUIRED"));
			// Comparisons ignore case. No, Yes and EXTERNAL map to None, Password and External,
			// and GLOBAL maps to Global only when the server supports user authentication. Any
			// other value leaves Authentication unset, while PasswordRequired keeps the raw text.
			if (oracleRoleModel.PasswordRequired.Equals("No", System.StringComparison.InvariantCultureIgnoreCase))
			{
				oracleRoleModel.Authentication = Authentications.None.ToString();
			}
			else if (oracleRoleModel.PasswordRequired.Equals("Yes", System.StringComparison.InvariantCultureIgnoreCase))
			{
				oracleRoleModel.Authentication = Authentications.Password.ToString();
			}
			else if (oracleRoleModel.PasswordRequired.Equals("EXTERNAL", System.StringComparison.InvariantCultureIgnoreCase))
			{
				oracleRoleModel.Authentication = Authentications.External.ToString();
			}
			else if (this.GetServerInfo().IsPropertySupported("SupportsUserAuthentication") && oracleRoleModel.PasswordRequired.Equals("GLOBAL", System.StringComparison.InvariantCultureIgnoreCase))
			{
				oracleRoleModel.Authentication = Authentications.Global.ToString();
			}
			// Both the role and its name carry the server UID as root and parent, and the parent
			// reference gives only the Server type.
			oracleRoleModel.RootUID = (oracleRoleModel.ParentUID = this.serverModel.UID);
			oracleRoleModel.Parent = new DbObjectReference
			{
Type = DbObjectType.Server
			};
			this.AddModel(oracleRoleModel, null);
		}
		
		public static string DatabaseRoleName = "DatabaseRole";
		
		private IDbObjectModel serverModel;
	}
}
