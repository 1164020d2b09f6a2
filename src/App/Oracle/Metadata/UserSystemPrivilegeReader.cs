/*
 * For each row, builds a GRANT permission with the privilege and admin option, then attaches it as
 * a system permission to the user found by USERNAME.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	
	internal class UserSystemPrivilegeReader : CollectionReaderBase
	{
	
		public UserSystemPrivilegeReader() : base(DbObjectType.User, "Users System Privileges")
		{
		}
		
		public override string GetQuery(string NameSpace)
		{
			return this.BuildQuery("Users System Privileges", NameSpace);
		}
		
		public override void Read(IDataReader reader)
		{
			OraclePermissionModel oraclePermissionModel = new OraclePermissionModel(new ObjectModelName(this.Context.NameConverter), this.GetLocation());
			oraclePermissionModel.PermissionType = "GRANT";
			oraclePermissionModel.Action = reader.GetString(reader.GetOrdinal("PRIVILEGE"));
			// The permission is complete before the user lookup; AdminOption is true only for YES,
			// ignoring case.
			oraclePermissionModel.AdminOption = reader.GetString(reader.GetOrdinal("ADMIN_OPTION")).Equals("YES", StringComparison.OrdinalIgnoreCase);
			string name = reader.GetString(reader.GetOrdinal("USERNAME"));
			((OraclePrincipalModel)this.FindModel(name)).AddSystemPermission(oraclePermissionModel);
		}
	}
}
