/*
 * Loads role grants, meaning pairs of grantee and granted role with their admin option, under the
 * server root. GetQuery uses mysql.roles_mapping when SupportsRoles is true; otherwise it uses
 * mysql.role_edges and treats as roles only accounts that are both locked and password-expired.
 * Read fills one permission model per row, with the role as Target and the grantee as Owner.
 * BeforeFetch must store the server root before Read runs.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Metadata.Readers;

namespace MySql.RolePermissions
{
    internal class MySqlRolePermissionsLoader : ReaderBase
    {
        /// <summary>
        /// Server root model set in BeforeFetch; Read uses its UID as both root and parent UID.
        /// </summary>
        private IDbObjectModel documenter;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public MySqlRolePermissionsLoader() 
            : base("Role Object Permissions")
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override string GetQuery(string tableSchema)
        {
            // Without a model property value no query is built, and the version checks are never
            // reached.
            if (!HasModelPropertyValue()) return string.Empty;

            if (SupportsRoles())
            {
                // Only mappings with an empty host are taken here; the role user privileges query
                // reads the mappings whose host is not empty.
                return string.Format(
                    @"SELECT User, Role, Admin_option
  FROM mysql.roles_mapping t 
  WHERE t.host = '' 
ORDER BY t.User");
            }

            // The account_locked and password_expired test separates role accounts from login
            // users; rows are ordered by grantee user and host.
            return string.Format(
                @"SELECT FROM_HOST, FROM_USER, TO_HOST, TO_USER, WITH_ADMIN_OPTION as Admin_option
  FROM mysql.role_edges re 
INNER JOIN mysql.user u ON u.Host = re.FROM_HOST AND u.User = re.FROM_USER
WHERE account_locked = 'Y' AND password_expired = 'Y' 
  ORDER BY re.TO_USER, re.TO_HOST");

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override void BeforeFetch()
        {
            base.BeforeFetch();
            documenter = Context.GetRootModel(DbObjectType.Server);
        }

        /// <summary>
        /// The first branch reads the role_edges column set and the second the roles_mapping column
        /// set. Admin_option has that name in both queries, so it is read once after the branch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override void Read(IDataReader reader)
        {
            MySqlPermissionModel roleModel = new MySqlPermissionModel(new ObjectModelName(Context.NameConverter), GetServerLocation());
            if (SupportsRolesForServerTypeZero())
            {
                // Names are joined as user@host, so FROM_USER r1 and FROM_HOST % give r1@%. The
                // grantee name is built the same way with string.Format.
                roleModel.Target = GetReference(reader.GetString(reader.GetOrdinal("FROM_USER"))+"@"+ reader.GetString(reader.GetOrdinal("FROM_HOST")), DbObjectType.DatabaseRole);

                roleModel.Owner = GetReference(string.Format("{0}@{1}", reader.GetString(reader.GetOrdinal("TO_USER")),
                                                             reader.GetString(reader.GetOrdinal("TO_HOST"))), DbObjectType.DatabaseRole, "Parent");                
            }
            else
            {
                roleModel.Target = GetReference(reader.GetString(reader.GetOrdinal("Role")), DbObjectType.DatabaseRole);
                roleModel.Owner = GetReference(reader.GetString(reader.GetOrdinal("User")), DbObjectType.DatabaseRole, "Parent");
            }
            
            roleModel.WithAdminOption = reader.GetBoolean(reader.GetOrdinal("Admin_option"));
            
            roleModel.RootUID = roleModel.ParentUID = documenter.UID;
            // The parent reference carries only the Server type and no name.
            roleModel.Parent = new DbObjectReference { Type = DbObjectType.Server };
            IntegrateModel(roleModel);
        }
    }
}
