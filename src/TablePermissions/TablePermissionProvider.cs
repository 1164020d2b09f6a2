/*
 * Reads table-level grants from mysql.tables_priv joined to mysql.user and emits one
 * MySqlPermissionModel per privilege, attached to the server model. GetQuery adds is_role or the
 * lock and password columns, depending on which role capability the server reports. Read splits
 * each row's privilege set and targets the named table inside its database. It decides whether the
 * owner is a role or a user@host account. BeforeFetch must run before Read so that the server
 * model is cached.
 */
#pragma warning disable

using System.Runtime.CompilerServices;
namespace TablePermissions
{
    using System.Data;
    using System.Data.Common;
    using System.Text;
    using System;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjectModels.MySql;
    using Devart.Shell;
    using Metadata.Readers;

    internal class TablePermissionProvider : ReaderBase
    {
        private IDbObjectModel serverModel;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TablePermissionProvider() : base("Table Object Permissions")
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string schemaName)
        {
            if (!HasModelPropertyValue())
            {
                return string.Empty;
            }

            // The join to mysql.user keeps only grants whose user and host match an account row.
            // This set adds is_role so that roles can be told apart from users.
            if (SupportsRoles())
            {
                return string.Format(@"SELECT tt.Host,
  tt.User,
  tt.Table_priv,
  tt.Db,
  tt.Table_name,
  u.is_role
  FROM mysql.tables_priv tt
  JOIN mysql.user u ON u.user = tt.user AND u.host = tt.host
ORDER BY tt.user, tt.Host;");
            }

            // Adds the lock, expiry and authentication columns in place of is_role.
            if (SupportsRolesForServerTypeZero())
            {
                return string.Format(@"SELECT tt.Host,
  tt.User,
  tt.Table_priv,
  tt.Db,
  tt.Table_name,
  u.account_locked,
  u.password_expired,
  u.authentication_string
  FROM mysql.tables_priv tt
  JOIN mysql.user u ON u.user = tt.user AND u.host = tt.host
ORDER BY tt.user, tt.Host;");
            }

            return string.Format(@"SELECT tt.Host,
  tt.User,
  tt.Table_priv,
  tt.Db,
  tt.Table_name
  FROM mysql.tables_priv tt
  JOIN mysql.user u ON u.user = tt.user AND u.host = tt.host
ORDER BY tt.user, tt.Host;");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BeforeFetch()
        {
            base.BeforeFetch();

            serverModel = Context.GetRootModel(DbObjectType.Server);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            // Table_priv holds a comma-separated set, so a row with "Select,Insert" yields two
            // permission models: SELECT and INSERT.
            var items = reader.GetString(reader.GetOrdinal("Table_priv")).Split(',');
            foreach (var item in items)
            {
                var permission =
                    new MySqlPermissionModel(new ObjectModelName(Context.NameConverter), GetServerLocation());

                // Upper-cased with the invariant culture so that the permission type does not vary
                // with the user's locale.
                permission.PermissionType = item.ToUpperInvariant();

                var tableName = reader.GetString(reader.GetOrdinal("Table_name"));
                permission.Target = CreateObjectReference(tableName, DbObjectType.Table, null);

                var dbName = reader.GetString(reader.GetOrdinal("Db"));
                // The table reference is placed under its database so that equal table names in
                // different databases stay distinct.
                permission.Target.Parent = CreateObjectReference(dbName, DbObjectType.Database, null);

                var user = reader.GetString(reader.GetOrdinal("User"));
                var host = reader.GetString(reader.GetOrdinal("Host"));
                if (IsRoleOrLockedAccount(reader))
                {
                    // For example, grantee r1 on host % becomes the role "r1@%" under
                    // SupportsRolesForServerTypeZero and the role "r1" otherwise.
                    var ownerName = SupportsRolesForServerTypeZero() ? user + "@" + host : user;
                    permission.Owner = CreateObjectReference(ownerName, DbObjectType.DatabaseRole, "Parent");
                }
                else
                {
                    // Ordinary accounts are always named user@host, the same form used for the
                    // user models.
                    permission.Owner = CreateObjectReference(string.Format("{0}@{1}", user, host), DbObjectType.User, "Parent");
                }

                // Every permission hangs directly under the server, even though its target is a
                // table in a database.
                permission.RootUID = permission.ParentUID = serverModel.UID;
                permission.Parent = new DbObjectReference() { Type = DbObjectType.Server };

                AddModel(permission, null);
            }
        }
    }
}
