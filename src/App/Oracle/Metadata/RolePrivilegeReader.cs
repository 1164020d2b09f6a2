/*
 * Records roles granted to a principal. Each row's GRANTEE is looked up among the loaded models
 * and gets a reference to the granted role plus a GRANT permission carrying the admin and default
 * options.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	
	internal class RolePrivilegeReader : CollectionReaderBase
	{
	
		/// <summary>
		/// The query name depends on the target: User reads user role grants, and any other type
		/// reads role-to-role grants.
		/// </summary>
		public RolePrivilegeReader(DbObjectType targetTable) : base(targetTable, (targetTable == DbObjectType.User) ? "User Role Privileges" : "Role Roles Privileges")
		{
		}
		
		public override string GetQuery(string nameSpace)
		{
			return this.BuildQuery(Name, nameSpace);
		}
		
		public override void Read(IDataReader reader)
		{
			string name = reader.GetString(reader.GetOrdinal("GRANTEE"));
			// Rows whose grantee is not found are skipped.
			OraclePrincipalModel oraclePrincipalModel = (OraclePrincipalModel)this.FindModel(name);
			if (oraclePrincipalModel != null)
			{
				string grantedRole = reader.GetString(reader.GetOrdinal("GRANTED_ROLE"));
				this.AddReference(oraclePrincipalModel, grantedRole, DbObjectType.DatabaseRole, "TargetObject");
				OraclePermissionModel oraclePermissionModel = new OraclePermissionModel(new ObjectModelName(this.Context.NameConverter), this.GetLocation());
				oraclePermissionModel.PermissionType = "GRANT";
				oraclePermissionModel.Action = grantedRole;
				// Both flags are true only for YES, compared ignoring case.
				oraclePermissionModel.AdminOption = reader.GetString(reader.GetOrdinal("ADMIN_OPTION")).Equals("YES", StringComparison.OrdinalIgnoreCase);
				oraclePermissionModel.DefaultOption = reader.GetString(reader.GetOrdinal("DEFAULT_ROLE")).Equals("YES", StringComparison.OrdinalIgnoreCase);
				oraclePrincipalModel.AddRolesPermission(oraclePermissionModel);
			}
		}
	}
}
