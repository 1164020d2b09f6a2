/*
 * Loads MySQL user accounts from mysql.user and turns each row into a MySqlUserModel attached to
 * the server model. GetQuery picks one of nine column sets by testing server capabilities in a
 * fixed order, so the first supported capability decides which columns exist. BeforeFetch must run
 * before Read, because Read parents every user to the server model that BeforeFetch caches. Read
 * reads optional columns only when the matching server property is supported, so the query and
 * Read must agree on which columns a row carries. ssl_type is the only column whose absence Read
 * tolerates.
 */
#pragma warning disable

using System.Runtime.CompilerServices;
namespace MySqlUsers
{
    using System;
    using System.Data;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjectModels.MySql;
    using Devart.Shell;
    using Metadata.Privileges;

    internal class UserDataProvider: PrivilegeReaderBase
    {
        /// <summary>
        /// Set by BeforeFetch and read by every Read call; its UID becomes both RootUID and
        /// ParentUID of each user.
        /// </summary>
        private IDbObjectModel serverModel;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserDataProvider() : base(DefaultNodeName)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string schemaName)
        {
            // No SELECT is built in this case, and the empty string is returned in place of a
            // query.
            if (!HasModelPropertyValue())
            {
                return string.Empty;
            }

            // The checks go from the richest column set down to the poorest and the first match
            // wins, so a new branch must be placed by how many columns it needs. This set alone
            // adds default_role, which Read turns into a role reference, and it drops rows with
            // is_role = 'Y' so that roles are not listed as users.
            if (Context.ServerInfo.IsPropertySupported("SupportsDefaultRole"))
            {
                return @"SELECT
  u.USER,
  u.HOST,
  u.max_connections,
  u.max_questions,
  u.max_updates,
  u.max_user_connections,
  u.ssl_type,
  u.authentication_string,
  u.plugin,
  u.Select_priv,
  u.Insert_priv,
  u.Update_priv,
  u.Delete_priv,
  u.Create_priv,
  u.Drop_priv,
  u.Reload_priv,
  u.Shutdown_priv,
  u.Process_priv,
  u.File_priv,
  u.Grant_priv,
  u.References_priv,
  u.Index_priv,
  u.Alter_priv,
  u.Show_db_priv,
  u.Super_priv,
  u.Create_tmp_table_priv,
  u.Lock_tables_priv,
  u.Execute_priv,
  u.Repl_client_priv,
  u.Repl_slave_priv,
  u.Create_view_priv,
  u.Show_view_priv,
  u.Create_routine_priv,
  u.Alter_routine_priv,
  u.Create_user_priv,
  u.Event_priv,
  u.Trigger_priv,
  u.Create_tablespace_priv,
  u.default_role
FROM mysql.user u
WHERE u.is_role = 'N'
ORDER BY USER, HOST;";
            }

            // Same columns and role filter as the default-role set, without default_role.
            if (SupportsRoles())
            {
                return @"SELECT
  u.USER,
  u.HOST,
  u.max_connections,
  u.max_questions,
  u.max_updates,
  u.max_user_connections,
  u.ssl_type,
  u.authentication_string,
  u.plugin,
  u.Select_priv,
  u.Insert_priv,
  u.Update_priv,
  u.Delete_priv,
  u.Create_priv,
  u.Drop_priv,
  u.Reload_priv,
  u.Shutdown_priv,
  u.Process_priv,
  u.File_priv,
  u.Grant_priv,
  u.References_priv,
  u.Index_priv,
  u.Alter_priv,
  u.Show_db_priv,
  u.Super_priv,
  u.Create_tmp_table_priv,
  u.Lock_tables_priv,
  u.Execute_priv,
  u.Repl_client_priv,
  u.Repl_slave_priv,
  u.Create_view_priv,
  u.Show_view_priv,
  u.Create_routine_priv,
  u.Alter_routine_priv,
  u.Create_user_priv,
  u.Event_priv,
  u.Trigger_priv,
  u.Create_tablespace_priv
FROM mysql.user u
WHERE u.is_role = 'N'
ORDER BY USER, HOST;";
            }

            // The filter drops a row only when all three hold: locked, expired and an empty
            // authentication string. For example, an account locked and expired with
            // authentication_string '' is skipped, but the same account with a non-empty string is
            // kept. This set also adds the password and lock columns and Create_Role_priv and
            // Drop_Role_priv.
            if (SupportsRolesForServerTypeZero())
            {
                return @"SELECT
  u.USER,
  u.HOST,
  u.max_connections,
  u.max_questions,
  u.max_updates,
  u.max_user_connections,
  u.ssl_type,
  u.authentication_string,
  u.plugin,
  u.password_expired,
  u.password_lifetime,
  u.account_locked,
  u.Select_priv,
  u.Insert_priv,
  u.Update_priv,
  u.Delete_priv,
  u.Create_priv,
  u.Drop_priv,
  u.Reload_priv,
  u.Shutdown_priv,
  u.Process_priv,
  u.File_priv,
  u.Grant_priv,
  u.References_priv,
  u.Index_priv,
  u.Alter_priv,
  u.Show_db_priv,
  u.Super_priv,
  u.Create_tmp_table_priv,
  u.Lock_tables_priv,
  u.Execute_priv,
  u.Repl_client_priv,
  u.Repl_slave_priv,
  u.Create_view_priv,
  u.Show_view_priv,
  u.Create_routine_priv,
  u.Alter_routine_priv,
  u.Create_user_priv,
  u.Event_priv,
  u.Trigger_priv,
  u.Create_tablespace_priv,
  u.Create_Role_priv,
  u.Drop_Role_priv
FROM mysql.user u
WHERE account_locked <> 'Y' OR password_expired <> 'Y' OR authentication_string <> ''
ORDER BY USER, HOST;";
            }

            // Adds password_expired, password_lifetime and account_locked, which Read needs when
            // SupportsPasswordExpired holds, and applies no row filter.
            if (Context.ServerInfo.IsPropertySupported("SupportsPasswordExpired"))
            {
                return @"SELECT
  u.USER,
  u.HOST,
  u.max_connections,
  u.max_questions,
  u.max_updates,
  u.max_user_connections,
  u.ssl_type,
  u.authentication_string,
  u.plugin,
  u.password_expired,
  u.password_lifetime,
  u.account_locked,
  u.Select_priv,
  u.Insert_priv,
  u.Update_priv,
  u.Delete_priv,
  u.Create_priv,
  u.Drop_priv,
  u.Reload_priv,
  u.Shutdown_priv,
  u.Process_priv,
  u.File_priv,
  u.Grant_priv,
  u.References_priv,
  u.Index_priv,
  u.Alter_priv,
  u.Show_db_priv,
  u.Super_priv,
  u.Create_tmp_table_priv,
  u.Lock_tables_priv,
  u.Execute_priv,
  u.Repl_client_priv,
  u.Repl_slave_priv,
  u.Create_view_priv,
  u.Show_view_priv,
  u.Create_routine_priv,
  u.Alter_routine_priv,
  u.Create_user_priv,
  u.Event_priv,
  u.Trigger_priv,
  u.Create_tablespace_priv
FROM mysql.user u
ORDER BY USER, HOST;";
            }

            // Keeps authentication_string and plugin but has no password expiry or lock columns.
            if (Context.ServerInfo.IsPropertySupported("SupportsAuthenticationPlugins"))
            {
                return @"SELECT
  u.USER,
  u.HOST,
  u.max_connections,
  u.max_questions,
  u.max_updates,
  u.max_user_connections,
  u.ssl_type,
  u.authentication_string,
  u.plugin,
  u.Select_priv,
  u.Insert_priv,
  u.Update_priv,
  u.Delete_priv,
  u.Create_priv,
  u.Drop_priv,
  u.Reload_priv,
  u.Shutdown_priv,
  u.Process_priv,
  u.File_priv,
  u.Grant_priv,
  u.References_priv,
  u.Index_priv,
  u.Alter_priv,
  u.Show_db_priv,
  u.Super_priv,
  u.Create_tmp_table_priv,
  u.Lock_tables_priv,
  u.Execute_priv,
  u.Repl_client_priv,
  u.Repl_slave_priv,
  u.Create_view_priv,
  u.Show_view_priv,
  u.Create_routine_priv,
  u.Alter_routine_priv,
  u.Create_user_priv,
  u.Event_priv,
  u.Trigger_priv,
  u.Create_tablespace_priv
FROM mysql.user u
ORDER BY USER, HOST;";
            }

            // Has no authentication_string or plugin, and is the richest set to include both
            // Event_priv and Trigger_priv.
            if (Context.ServerInfo.IsPropertySupported("Event"))
            {
                return @"SELECT
  u.USER,
  u.HOST,
  u.max_connections,
  u.max_questions,
  u.max_updates,
  u.max_user_connections,
  u.ssl_type,
  u.Select_priv,
  u.Insert_priv,
  u.Update_priv,
  u.Delete_priv,
  u.Create_priv,
  u.Drop_priv,
  u.Reload_priv,
  u.Shutdown_priv,
  u.Process_priv,
  u.File_priv,
  u.Grant_priv,
  u.References_priv,
  u.Index_priv,
  u.Alter_priv,
  u.Show_db_priv,
  u.Super_priv,
  u.Create_tmp_table_priv,
  u.Lock_tables_priv,
  u.Execute_priv,
  u.Repl_client_priv,
  u.Repl_slave_priv,
  u.Create_view_priv,
  u.Show_view_priv,
  u.Create_routine_priv,
  u.Alter_routine_priv,
  u.Create_user_priv,
  u.Event_priv,
  u.Trigger_priv
FROM mysql.user u
ORDER BY USER, HOST;";
            }

            // Has Trigger_priv but no Event_priv.
            if (Context.ServerInfo.IsPropertySupported("Trigger"))
            {
                return @"SELECT
  u.USER,
  u.HOST,
  u.max_connections,
  u.max_questions,
  u.max_updates,
  u.max_user_connections,
  u.ssl_type,
  u.Select_priv,
  u.Insert_priv,
  u.Update_priv,
  u.Delete_priv,
  u.Create_priv,
  u.Drop_priv,
  u.Reload_priv,
  u.Shutdown_priv,
  u.Process_priv,
  u.File_priv,
  u.Grant_priv,
  u.References_priv,
  u.Index_priv,
  u.Alter_priv,
  u.Show_db_priv,
  u.Super_priv,
  u.Create_tmp_table_priv,
  u.Lock_tables_priv,
  u.Execute_priv,
  u.Repl_client_priv,
  u.Repl_slave_priv,
  u.Create_view_priv,
  u.Show_view_priv,
  u.Create_routine_priv,
  u.Alter_routine_priv,
  u.Create_user_priv,
  u.Trigger_priv
FROM mysql.user u
ORDER BY USER, HOST;";
            }

            // Still selects max_user_connections and stops the privilege list at Create_user_priv.
            if (Context.ServerInfo.IsPropertySupported("SupportsGrantOptionsMaxUserConnections"))
            {
                return @"SELECT
  u.USER,
  u.HOST,
  u.max_connections,
  u.max_questions,
  u.max_updates,
  u.max_user_connections,
  u.ssl_type,
  u.Select_priv,
  u.Insert_priv,
  u.Update_priv,
  u.Delete_priv,
  u.Create_priv,
  u.Drop_priv,
  u.Reload_priv,
  u.Shutdown_priv,
  u.Process_priv,
  u.File_priv,
  u.Grant_priv,
  u.References_priv,
  u.Index_priv,
  u.Alter_priv,
  u.Show_db_priv,
  u.Super_priv,
  u.Create_tmp_table_priv,
  u.Lock_tables_priv,
  u.Execute_priv,
  u.Repl_client_priv,
  u.Repl_slave_priv,
  u.Create_view_priv,
  u.Show_view_priv,
  u.Create_routine_priv,
  u.Alter_routine_priv,
  u.Create_user_priv
FROM mysql.user u
ORDER BY USER, HOST;";
            }

            // The fallback has no max_user_connections, so Read must only read it when
            // SupportsGrantOptionsMaxUserConnections holds. Its privilege list ends at
            // Repl_slave_priv.
            return @"SELECT
  u.USER,
  u.HOST,
  u.max_connections,
  u.max_questions,
  u.max_updates,
  u.ssl_type,
  u.Select_priv,
  u.Insert_priv,
  u.Update_priv,
  u.Delete_priv,
  u.Create_priv,
  u.Drop_priv,
  u.Reload_priv,
  u.Shutdown_priv,
  u.Process_priv,
  u.File_priv,
  u.Grant_priv,
  u.References_priv,
  u.Index_priv,
  u.Alter_priv,
  u.Show_db_priv,
  u.Super_priv,
  u.Create_tmp_table_priv,
  u.Lock_tables_priv,
  u.Execute_priv,
  u.Repl_client_priv,
  u.Repl_slave_priv
FROM mysql.user u
ORDER BY USER, HOST;";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BeforeFetch()
        {
            base.BeforeFetch();

            // Cached once per fetch so that Read need not look up the server root for every row.
            serverModel = Context.GetRootModel(DbObjectType.Server);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            // Name and Host together identify the account, and AddReference and the permission
            // owners elsewhere in this code use the same user@host form.
            var userModel =
                new MySqlUserModel(new ObjectModelName(Context.NameConverter), GetServerLocation())
                {
                    Name = reader.GetString(reader.GetOrdinal("User")),
                    Host = reader.GetString(reader.GetOrdinal("Host"))
                };

            // GetOrdinal throws IndexOutOfRangeException when the column is absent, and that case
            // is caught below.
            try
            {
                var ssltype = reader.GetString(reader.GetOrdinal("ssl_type"));
                // The comparison ignores case, so 'any' and 'ANY' both map to Any. An empty or
                // unknown value falls through to None.
                if (String.Compare(ssltype, "ANY", true) == 0)
                    userModel.Authentication = AuthenticationsMode.Any;
                else if (String.Compare(ssltype, "X509", true) == 0)
                    userModel.Authentication = AuthenticationsMode.X509;
                else if (String.Compare(ssltype, "SPECIFIED", true) == 0)
                    userModel.Authentication = AuthenticationsMode.Specified;
                else
                    userModel.Authentication = AuthenticationsMode.None;
            }
            catch (IndexOutOfRangeException)
            {
                // A result set with no ssl_type column gets the same mode as an empty value.
                userModel.Authentication = AuthenticationsMode.None;
            }

            // The plugin data is read only when the server supports it, because the older column
            // sets lack these columns and GetOrdinal would throw.
            if (Context.ServerInfo.IsPropertySupported("SupportsAuthenticationPlugins"))
            {
                userModel.AuthenticationString = reader.GetString(reader.GetOrdinal("authentication_string"));
                userModel.AuthenticationPlugin = reader.GetString(reader.GetOrdinal("plugin"));
            }

            // The three limits appear in every column set, so they are read unconditionally as
            // 64-bit integers.
            userModel.MaxConnections = reader.GetInt64(reader.GetOrdinal("max_connections"));
            userModel.MaxQueries = reader.GetInt64(reader.GetOrdinal("max_questions"));
            userModel.MaxUpdates = reader.GetInt64(reader.GetOrdinal("max_updates"));

            // Only the max_user_connections column depends on a capability flag, as the fallback
            // query does not select it.
            if (Context.ServerInfo.IsPropertySupported("SupportsGrantOptionsMaxUserConnections"))
            {
                userModel.MaxUserConnections = reader.GetInt64(reader.GetOrdinal("max_user_connections"));
            }

            // The password columns are read only under SupportsPasswordExpired, which must match
            // the query that selected them.
            if (Context.ServerInfo.IsPropertySupported("SupportsPasswordExpired"))
            {
                // Any value other than 'N' marks the password as expired, and then the lifetime is
                // not read at all.
                if (reader.GetChar(reader.GetOrdinal("password_expired")) == 'N')
                {
                    // A NULL or non-Int32 lifetime becomes -1, which means Default. For example,
                    // NULL gives Default (the server-wide policy), 0 gives Never and 90 gives a
                    // 90-day Interval.
                    var lifetime = reader[reader.GetOrdinal("password_lifetime")] as Int32?;
                    userModel.ExpireInterval = lifetime.HasValue ? lifetime.Value : -1;
                    if (userModel.ExpireInterval < 0)
                        userModel.ExpireMode = ExpireMode.Default;
                    else if (userModel.ExpireInterval == 0)
                        userModel.ExpireMode = ExpireMode.Never;
                    else
                        userModel.ExpireMode = ExpireMode.Interval;
                }
                else
                    userModel.ExpireMode = ExpireMode.Expire;
                // account_locked is read whether or not the password has expired.
                userModel.AccountLock = reader.GetBoolean(reader.GetOrdinal("account_locked"));
            }

            // The role is recorded as a reference to a DatabaseRole under "TargetObject" rather
            // than as an inline value.
            if (Context.ServerInfo.IsPropertySupported("SupportsDefaultRole"))
            {
                AddReference(
                    userModel,
                    reader.GetString(reader.GetOrdinal("default_role")),
                    DbObjectType.DatabaseRole,
                    "TargetObject");
            }

            // The same reader row goes to FetchGrantedPermission, which needs it to still be
            // positioned on this user.
            FetchGrantedPermission(reader, userModel);
            // Users hang directly under the server; a null serverModel here means BeforeFetch was
            // skipped.
            userModel.RootUID = userModel.ParentUID = serverModel.UID;
            userModel.Parent = new DbObjectReference() { Type = DbObjectType.Server };
            AddModel(userModel, null);
        }

        /// <summary>
        /// Passed to the base constructor by the parameterless constructor, so changing it renames
        /// the node this reader fills.
        /// </summary>
        public static string DefaultNodeName = "Users";
    }
}
