/*
 * Turns each row of mysql.db joined to mysql.user into database permission models, one for every
 * privilege column set to 'Y'. The database is the target and the owner is a user or a role.
 * GetQuery picks one of three SELECTs by server capability and returns an empty string when
 * HasModelPropertyValue() is false. BeforeFetch must run before Read, because every model takes
 * its root and parent UID from the cached server model. GetPrivilegeColumns lazily builds the map
 * from mysql.db column names to privilege keywords, with some columns present only when the server
 * reports them.
 */
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.Shell;
using Metadata.Readers;

namespace Permissions.Database
{
	internal class DatabasePermissions : ReaderBase
	{
		private IDbObjectModel serverModel;
		/// <summary>
		/// Maps mysql.db flag column names to privilege keywords. The map is filled on first use
		/// and kept for the life of this reader.
		/// </summary>
		private Dictionary<string, string> privilegeColumns;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DatabasePermissions()
			: base("Database Object Permissions")
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Dictionary<string, string> GetPrivilegeColumns()
		{
			// The capability checks run only on the first call and their result is reused for
			// every later row. The capacity of 20 covers the 14 base entries plus up to 5 optional
			// ones.
			if (privilegeColumns == null)
			{
				privilegeColumns = new Dictionary<string, string>(20);
				privilegeColumns.Add("Select_priv", "SELECT");
				privilegeColumns.Add("Insert_priv", "INSERT");
				privilegeColumns.Add("Update_priv", "UPDATE");
				privilegeColumns.Add("Delete_priv", "DELETE");
				privilegeColumns.Add("Create_priv", "CREATE");
				privilegeColumns.Add("Drop_priv", "DROP");
				privilegeColumns.Add("Grant_priv", "GRANT");
				privilegeColumns.Add("References_priv", "REFERENCES");
				privilegeColumns.Add("Index_priv", "INDEX");
				privilegeColumns.Add("Alter_priv", "ALTER");
				privilegeColumns.Add("Create_tmp_table_priv", "CREATE TEMPORARY TABLES");
				privilegeColumns.Add("Lock_tables_priv", "LOCK TABLES");
				privilegeColumns.Add("Show_view_priv", "SHOW VIEW");
				privilegeColumns.Add("Create_routine_priv", "CREATE ROUTINE");
				// Each column added here must also exist in the query result, because
				// GetGrantedPrivileges reads every key by ordinal.
				if (Context.ServerInfo.IsPropertySupported("SupportsGrantOptionsMaxUserConnections"))
				{
					privilegeColumns.Add("Create_view_priv", "CREATE VIEW");
					privilegeColumns.Add("Alter_routine_priv", "ALTER ROUTINE");
					privilegeColumns.Add("Execute_priv", "EXECUTE");
				}
				if (Context.ServerInfo.IsPropertySupported("Trigger"))
				{
					privilegeColumns.Add("Trigger_priv", "TRIGGER");
				}
				if (Context.ServerInfo.IsPropertySupported("Event"))
				{
					privilegeColumns.Add("Event_priv", "EVENT");
				}
			}
			return privilegeColumns;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetQuery(string c)
		{
			// An empty string stands for "no query" for this reader.
			if (!HasModelPropertyValue())
			{
				return string.Empty;
			}
			// SupportsRoles() is tested first, so its query wins when both checks hold. The three
			// variants differ only in the extra mysql.user columns they join, and all three sort
			// by user and then host.
			if (SupportsRoles())
			{
				return string.Format("SELECT db.*,\r\n  u.is_role\r\n  FROM mysql.db db \r\n  JOIN mysql.user u ON u.user = db.user AND u.host = db.host \r\nORDER BY db.user, db.Host;");
			}
			if (SupportsRolesForServerTypeZero())
			{
				return string.Format("SELECT db.*,\r\n  u.account_locked,\r\n  u.password_expired,\r\n  u.authentication_string\r\n  FROM mysql.db db \r\n  JOIN mysql.user u ON u.user = db.user AND u.host = db.host \r\nORDER BY db.user, db.Host;");
			}
			return string.Format("SELECT db.*\r\n  FROM mysql.db db \r\n  JOIN mysql.user u ON u.user = db.user AND u.host = db.host \r\nORDER BY db.user, db.Host;");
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
			// One model per granted privilege: a row with Select_priv and Insert_priv set to 'Y'
			// yields SELECT and INSERT models, and a row with no 'Y' flags yields none.
			foreach (string privilege in GetGrantedPrivileges(c))
			{
				MySqlPermissionModel permission = new MySqlPermissionModel(new ObjectModelName(Context.NameConverter), GetServerLocation());
				permission.PermissionType = privilege;
				string databaseName = c.GetString(c.GetOrdinal("Db"));
				// The database target gets a Server-typed reference as its parent, carrying only
				// the type.
				permission.Target = CreateReference(databaseName, DbObjectType.Database, null);
				permission.Target.Parent = new DbObjectReference
				{
					Type = DbObjectType.Server
				};
				string userName = c.GetString(c.GetOrdinal("User"));
				string hostName = c.GetString(c.GetOrdinal("Host"));
				if (IsRoleOrLockedAccount(c))
				{
					// For User "app" and Host "%", the role owner is "app@%" when
					// SupportsRolesForServerTypeZero() holds and plain "app" otherwise.
					string roleName = SupportsRolesForServerTypeZero() ? userName + "@" + hostName : userName;
					permission.Owner = CreateReference(roleName, DbObjectType.DatabaseRole, "Parent");
				}
				else
				{
					permission.Owner = CreateReference(string.Format("{0}@{1}", userName, hostName), DbObjectType.User, "Parent");
				}
				// Both UIDs point at the server root model cached by BeforeFetch.
				permission.RootUID = (permission.ParentUID = serverModel.UID);
				permission.Parent = new DbObjectReference
				{
					Type = DbObjectType.Server
				};
				AddModel(permission, null);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private IEnumerable<string> GetGrantedPrivileges(IDataReader c)
		{
			List<string> privileges = new List<string>(GetPrivilegeColumns().Count);
			foreach (KeyValuePair<string, string> item in GetPrivilegeColumns())
			{
				int ordinal = c.GetOrdinal(item.Key);
				// Only the exact character 'Y' counts as granted. 'N' or any other value leaves
				// the privilege out.
				if (c.GetChar(ordinal) == 'Y')
				{
					privileges.Add(item.Value);
				}
			}
			return privileges;
		}
	}
}
