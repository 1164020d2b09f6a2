/*
 * Adds to each role principal a reference to every user account the role is granted to. GetQuery
 * lists role and grantee pairs from mysql.roles_mapping or from mysql.role_edges, and both
 * versions alias the grantee columns as TO_USER and TO_HOST so Read handles either result the same
 * way. Read finds the role principal with FindPrincipal and skips rows where no principal is
 * found.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using PrincipalModels;

namespace MySql.RoleUserPrivileges
{
    internal class MySqlRoleUserPrivilegesLoader : PrincipalReaderBase
    {
        private IDbObjectModel documenter;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public MySqlRoleUserPrivilegesLoader()
            : base(DbObjectType.DatabaseRole, "Role User Privileges")
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override string GetQuery(string tableSchema)
        {
            // Only mappings with a non-empty host are read here; mappings with an empty host are
            // loaded as role permissions.
            if (SupportsRoles())
            {
                return string.Format(
                    @"SELECT
  rm.User as TO_USER,
  rm.Host as TO_HOST,
  rm.Role as PrincipalName
FROM mysql.roles_mapping rm
WHERE rm.Host <> ''
ORDER BY PrincipalName, Host;");
            }
            // Role accounts are those that are locked, password-expired and have an empty
            // authentication_string. Each one is joined to the role edges it grants.
            return @"SELECT
  u.USER as PrincipalName,
  u.HOST,
  re.TO_USER,
  re.TO_HOST
FROM mysql.user u
  JOIN mysql.role_edges re ON u.USER = re.FROM_USER AND u.HOST = re.FROM_HOST
WHERE account_locked = 'Y' AND password_expired = 'Y' AND authentication_string = ''
ORDER BY PrincipalName;";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override void Read(IDataReader reader)
        {
            MySqlPrincipalModel principalModel = FindPrincipal(reader);
            if (principalModel != null)
            {
                // The user reference name is user@host, so TO_USER app and TO_HOST localhost give
                // app@localhost, added under the TargetUser label.
                AddReference(principalModel, reader.GetString(reader.GetOrdinal("TO_USER")) + "@" + reader.GetString(reader.GetOrdinal("TO_HOST")), DbObjectType.User, "TargetUser");
            }
        }
    }
}
