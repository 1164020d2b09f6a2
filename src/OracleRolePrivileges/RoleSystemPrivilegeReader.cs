/*
 * Attaches system privilege grants to role models, one grant per row. Rows whose ROLE does not
 * resolve to a loaded model are skipped. Each accepted row adds a GRANT permission with the
 * privilege name and an admin option flag.
 */
namespace OracleRolePrivileges
{
	using System;
	using System.Data;
	using System.Runtime.CompilerServices;
	using Devart.SytaTor;
	using Devart.SytaTor.Common.Oracle;
	using Devart.SytaTor.Data.Interfaces;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.Oracle;
	using Devart.SytaTor.Documenter;
	using Devart.SytaTor.Resources;
	using Devart.SytaTor.Resources.Oracle;
	using Devart.SytaTor.Utils;

	internal class RoleSystemPrivilegeReader : ObjectReaderBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RoleSystemPrivilegeReader() : base(DbObjectType.DatabaseRole, "Roles System Privileges")
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string locationID)
		{
			return base.BuildQuery("Roles System Privileges", locationID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader dataReader)
		{
			string key = dataReader.GetString(dataReader.GetOrdinal("ROLE"));
			// Several rows for the same role add one permission each, and nothing here merges
			// duplicates.
			OraclePrincipalModel oraclePrincipalModel = (OraclePrincipalModel)base.FindModelOf(key);
			if (oraclePrincipalModel != null)
			{
				OraclePermissionModel oraclePermissionModel = new OraclePermissionModel(new ObjectModelName(base.Context.NameConverter), base.GetCurrentLocation());
				oraclePermissionModel.PermissionType = "GRANT";
				oraclePermissionModel.Action = dataReader.GetString(dataReader.GetOrdinal("PRIVILEGE"));
				// AdminOption is true only for YES in any letter case, so any other text, such as
				// NO, gives false.
				oraclePermissionModel.AdminOption = dataReader.GetString(dataReader.GetOrdinal("ADMIN_OPTION")).Equals("YES", StringComparison.OrdinalIgnoreCase);
				oraclePrincipalModel.AddSystemPermission(oraclePermissionModel);
			}
		}
	}
}
