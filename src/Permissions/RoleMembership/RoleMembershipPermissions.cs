/*
 * Records role grants to accounts: each role-mapping row becomes one permission model owned by
 * user@host, targeting a database role, with the admin-option flag attached. GetQuery reads
 * mysql.roles_mapping, or mysql.role_edges when SupportsRolesForServerTypeZero() holds. Read then
 * uses the same Host, User, Role and Admin_option names for both sources. BeforeFetch must cache
 * the server root model first.
 */
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Metadata.Readers;
using System.Data;

namespace Permissions.RoleMembership
{
	internal class RoleMembershipPermissions : ReaderBase
	{
		private IDbObjectModel serverModel;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public RoleMembershipPermissions()
			: base("Role Object Permissions for User")
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetQuery(string c)
		{
			if (!HasModelPropertyValue())
			{
				return string.Empty;
			}
			// SupportsRoles() is tested first, so roles_mapping is used whenever it holds.
			if (SupportsRoles())
			{
				return string.Format("SELECT Host, User, Role, Admin_option \r\n  FROM mysql.roles_mapping t\r\nORDER BY t.User");
			}
			if (SupportsRolesForServerTypeZero())
			{
				// role_edges columns are aliased to the roles_mapping names. FROM_HOST keeps its
				// own name because Read needs it to build the host-qualified role target.
				return string.Format("SELECT \r\n  TO_HOST as Host,\r\n  TO_USER as User,\r\n  FROM_USER as Role,\r\n  FROM_HOST,\r\n  WITH_ADMIN_OPTION as Admin_option \r\n  FROM mysql.role_edges t\r\nORDER BY t.TO_USER");
			}
			// The fallback is the same roles_mapping query as the SupportsRoles() branch.
			return string.Format("SELECT Host, User, Role, Admin_option \r\n  FROM mysql.roles_mapping t\r\nORDER BY t.User");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			serverModel = Context.GetRootModel(DbObjectType.Server);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Read(IDataReader c)
		{
			// Unlike the object permission readers, each row gives exactly one model.
			MySqlPermissionModel permission = new MySqlPermissionModel(new ObjectModelName(Context.NameConverter), GetServerLocation());
			string userName = c.GetString(c.GetOrdinal("User"));
			string hostName = c.GetString(c.GetOrdinal("Host"));
			// The grantee is always treated as a user account named user@host.
			permission.Owner = CreateReference(string.Format("{0}@{1}", userName, hostName), DbObjectType.User, "Parent");
			permission.WithAdminOption = c.GetBoolean(c.GetOrdinal("Admin_option"));
			// With SupportsRolesForServerTypeZero() the role target keeps its host, e.g.
			// "app_role@%". Under SupportsRoles() only the bare role name is used.
			if (SupportsRolesForServerTypeZero())
			{
				permission.Target = CreateReference(c.GetString(c.GetOrdinal("Role")) + "@" + c.GetString(c.GetOrdinal("FROM_HOST")), DbObjectType.DatabaseRole, null);
			}
			else if (SupportsRoles())
			{
				permission.Target = CreateReference(c.GetString(c.GetOrdinal("Role")), DbObjectType.DatabaseRole, null);
			}
			// When neither capability check holds, no target is assigned before the model is
			// added.
			permission.RootUID = (permission.ParentUID = serverModel.UID);
			permission.Parent = new DbObjectReference
			{
				Type = DbObjectType.Server
			};
			AddModel(permission, null);
		}
	}
}
