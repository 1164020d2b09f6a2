/*
 * Turns MySQL column-level grants into permission models attached to the server. GetQuery picks
 * one of three SELECTs over mysql.columns_priv joined to mysql.user, adding is_role or account
 * columns depending on ServerSupportsRoles and SupportsRolesForServerTypeZero. It returns an empty
 * string instead when HasModelPropertyValue is false. BeforeFetch caches the root server model,
 * and Read then expands each row into one model per privilege, chaining column, table-or-view and
 * database references and choosing a role or user owner. BeforeFetch has to run first, since Read
 * takes its UIDs from the cached server.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Metadata.Readers;

namespace MySqlColumnPermissionMetadata
{
    using Devart.SytaTor.DbObjectModels.MySql;

    internal class MySqlColumnPermissionLoader : ReaderBase
    {
        /// <summary>
        /// Root server model cached by BeforeFetch; it stays null until then, so Read would fail on
        /// Server.UID.
        /// </summary>
        private IDbObjectModel Server;

        public MySqlColumnPermissionLoader()
            : base("Column Object Permissions")
        {
            ;
        }

        public override string GetQuery(string serverName)
        {
            if (!HasModelPropertyValue())
                return string.Empty;
            // The checks run in order and the first match wins; this variant adds u.is_role to
            // each row.
            if (ServerSupportsRoles())
                return string.Format(@"SELECT cp.Host,
  cp.User,
  cp.Column_priv,
  cp.Db,
  cp.Table_name,
  cp.Column_name,
  u.is_role
  FROM mysql.columns_priv cp
  JOIN mysql.user u ON u.user = cp.user AND u.host = cp.host
ORDER BY cp.user, cp.Host;");
            // Instead of is_role, this variant returns the account lock, password expiry and
            // authentication columns.
            if (SupportsRolesForServerTypeZero())
                return string.Format(@"SELECT cp.Host,
  cp.User,
  cp.Column_priv,
  cp.Db,
  cp.Table_name,
  cp.Column_name,
  u.account_locked,
  u.password_expired,
  u.authentication_string
  FROM mysql.columns_priv cp
  JOIN mysql.user u ON u.user = cp.user AND u.host = cp.host
ORDER BY cp.user, cp.Host;");
            return string.Format(@"SELECT cp.Host,
  cp.User,
  cp.Column_priv,
  cp.Db,
  cp.Table_name,
  cp.Column_name
  FROM mysql.columns_priv cp
  JOIN mysql.user u ON u.user = cp.user AND u.host = cp.host
ORDER BY cp.user, cp.Host;");
        }

        public override void BeforeFetch()
        {
            base.BeforeFetch();

            Server = Context.GetRootModel(DbObjectType.Server);
        }

        public override void Read(IDataReader reader)
        {
            // Column_priv holds a comma-separated set, so "Select,Update" yields two models with
            // PermissionType SELECT and UPDATE that share the same target and owner.
            string[] allows = reader.GetString(reader.GetOrdinal("Column_priv")).Split(',');
            foreach (string allow in allows) {
                var tablePermission = new MySqlPermissionModel(new ObjectModelName(Context.NameConverter), GetServer());
                tablePermission.PermissionType = allow.ToUpperInvariant();
                string column = reader.GetString(reader.GetOrdinal("Column_name"));
                tablePermission.Target = CreateReference(column, DbObjectType.Column);
                string table = reader.GetString(reader.GetOrdinal("Table_name"));
                // The combined flags let the column's parent resolve to either a table or a view.
                tablePermission.Target.Parent = CreateReference(table, DbObjectType.Table | DbObjectType.View);
                string database = reader.GetString(reader.GetOrdinal("Db"));
                tablePermission.Target.Parent.Parent = CreateReference(database, DbObjectType.Database);
                string user = reader.GetString(reader.GetOrdinal("User"));
                string host = reader.GetString(reader.GetOrdinal("Host"));
                if(IsRoleOrLockedAccount(reader)) {
                    // With SupportsRolesForServerTypeZero the role keeps its host, so user r and
                    // host % give "r@%"; otherwise only the user name is used. Non-role accounts
                    // always get user@host.
                    string roleName = SupportsRolesForServerTypeZero() ? user + "@" + host : user;
                    tablePermission.Owner = CreateReference(roleName, DbObjectType.DatabaseRole, "Parent");
                } else {
                    tablePermission.Owner = CreateReference(string.Format("{0}@{1}", user, host), DbObjectType.User, "Parent");
                }
                // Permissions hang off the server, so root and parent UIDs both come from the
                // cached server model.
                tablePermission.RootUID = tablePermission.ParentUID = Server.UID;
                tablePermission.Parent = new DbObjectReference { Type = DbObjectType.Server };
                AddModel(tablePermission);
            }
        }
    }
}
