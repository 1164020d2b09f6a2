/*
 * Adds a system privilege to a role for each row. The role is looked up by ROLE and gets a GRANT
 * permission carrying the privilege and the admin option; rows for unknown roles are skipped.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	
	internal class SystemPrivilegeReader : CollectionReaderBase
	{
	
		public SystemPrivilegeReader() : base(DbObjectType.DatabaseRole, "Roles System Privileges")
		{
		}
		
		public override string GetQuery(string NameSpace)
		{
			return this.BuildQuery("Roles System Privileges", NameSpace);
		}
		
		public override void Read(IDataReader reader)
		{
			string name = reader.GetString(reader.GetOrdinal("ROLE"));
			OraclePrincipalModel oraclePrincipalModel = (OraclePrincipalModel)this.FindModel(name);
			if (oraclePrincipalModel != null)
			{
				OraclePermissionModel oraclePermissionModel = new OraclePermissionModel(new ObjectModelName(this.Context.NameConverter), this.GetLocation());
				oraclePermissionModel.PermissionType = "GRANT";
				oraclePermissionModel.Action = reader.GetString(reader.GetOrdinal("PRIVILEGE"));
				// True only for YES, ignoring case.
				oraclePermissionModel.AdminOption = reader.GetString(reader.GetOrdinal("ADMIN_OPTION")).Equals("YES", StringComparison.OrdinalIgnoreCase);
				oraclePrincipalModel.AddSystemPermission(oraclePermissionModel);
			}
		}
	}
}
