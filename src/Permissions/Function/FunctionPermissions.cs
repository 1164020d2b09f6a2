/*
 * Converts mysql.procs_priv rows for FUNCTION routines into permission models, one for each entry
 * in the comma-separated Proc_priv value. Each model targets the function, with its database as
 * the target's parent, and is owned by a role or by user@host. GetQuery chooses one of three
 * SELECTs by server capability. BeforeFetch must run before Read so the server UID is available.
 */
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Metadata.Readers;
using System.Data;

namespace Permissions.Function
{
	internal class FunctionPermissions : ReaderBase
	{
		private IDbObjectModel serverModel;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public FunctionPermissions()
			: base("Function Object Permissions")
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetQuery(string c)
		{
			// No query text is produced when HasModelPropertyValue() is false.
			if (!HasModelPropertyValue())
			{
				return string.Empty;
			}
			// If both capability checks hold, this is-role variant is used. The other two variants
			// differ only in which mysql.user columns are added.
			if (SupportsRoles())
			{
				return string.Format("SELECT pp.Host,\r\n  pp.User,\r\n  pp.Proc_priv,\r\n  pp.Db,\r\n  pp.Routine_name,\r\n  u.is_role\r\n  FROM mysql.procs_priv pp \r\n  JOIN mysql.user u ON u.user = pp.user AND u.host = pp.host\r\n  WHERE pp.Routine_type = 'FUNCTION'\r\nORDER BY pp.user, pp.Host;");
			}
			if (SupportsRolesForServerTypeZero())
			{
				return string.Format("SELECT pp.Host,\r\n  pp.User,\r\n  pp.Proc_priv,\r\n  pp.Db,\r\n  pp.Routine_name,\r\n  u.account_locked,\r\n  u.password_expired,\r\n  u.authentication_string\r\n  FROM mysql.procs_priv pp \r\n  JOIN mysql.user u ON u.user = pp.user AND u.host = pp.host\r\n  WHERE pp.Routine_type = 'FUNCTION'\r\nORDER BY pp.user, pp.Host;");
			}
			return string.Format("SELECT pp.Host,\r\n  pp.User,\r\n  pp.Proc_priv,\r\n  pp.Db,\r\n  pp.Routine_name\r\n  FROM mysql.procs_priv pp \r\n  JOIN mysql.user u ON u.user = pp.user AND u.host = pp.host\r\n  WHERE pp.Routine_type = 'FUNCTION'\r\nORDER BY pp.user, pp.Host;");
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
			// For example, "Execute,Alter Routine" becomes two models. An empty Proc_priv splits
			// into one empty entry, which still produces one model.
			string[] privileges = c.GetString(c.GetOrdinal("Proc_priv")).Split(new char[1]
			{
				','
			});
			foreach (string privilege in privileges)
			{
				MySqlPermissionModel permission = new MySqlPermissionModel(new ObjectModelName(Context.NameConverter), GetServerLocation());
				// Upper-casing with the invariant culture turns "Alter Routine" into "ALTER
				// ROUTINE" whatever the current culture is.
				permission.PermissionType = privilege.ToUpperInvariant();
				string routineName = c.GetString(c.GetOrdinal("Routine_name"));
				permission.Target = CreateReference(routineName, DbObjectType.Function, null);
				string databaseName = c.GetString(c.GetOrdinal("Db"));
				// The function's reference is scoped to its database, so same-named functions in
				// different databases stay apart.
				permission.Target.Parent = CreateReference(databaseName, DbObjectType.Database, null);
				string userName = c.GetString(c.GetOrdinal("User"));
				string hostName = c.GetString(c.GetOrdinal("Host"));
				if (IsRoleOrLockedAccount(c))
				{
					// The role name is host-qualified only when SupportsRolesForServerTypeZero()
					// holds; ordinary users are always user@host.
					string roleName = SupportsRolesForServerTypeZero() ? (userName + "@" + hostName) : userName;
					permission.Owner = CreateReference(roleName, DbObjectType.DatabaseRole, "Parent");
				}
				else
				{
					permission.Owner = CreateReference(string.Format("{0}@{1}", userName, hostName), DbObjectType.User, "Parent");
				}
				// Both UIDs point at the cached server root model.
				permission.RootUID = (permission.ParentUID = serverModel.UID);
				permission.Parent = new DbObjectReference
				{
					Type = DbObjectType.Server
				};
				AddModel(permission, null);
			}
		}
	}
}
