/*
 * For each row, finds the role named by GRANTED_ROLE and adds a reference from it to the grantee
 * as a User; rows for roles that are not found are skipped.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	
	internal class RoleUserPrivilegeReader : CollectionReaderBase
	{
	
		public RoleUserPrivilegeReader() : base(DbObjectType.DatabaseRole, "Role User Privileges")
		{
		}
		
		public override string GetQuery(string NameSpace)
		{
			return this.BuildQuery("Role User Privileges", NameSpace);
		}
		
		public override void Read(IDataReader reader)
		{
			string name = reader.GetString(reader.GetOrdinal("GRANTED_ROLE"));
			OraclePrincipalModel oraclePrincipalModel = (OraclePrincipalModel)this.FindModel(name);
			if (oraclePrincipalModel != null)
			{
				this.AddReference(oraclePrincipalModel, reader.GetString(reader.GetOrdinal("GRANTEE")), DbObjectType.User, "TargetObject");
			}
		}
	}
}
