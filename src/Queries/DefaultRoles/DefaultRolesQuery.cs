/*
 * Feeds the shared default-role reader rows from mysql.default_roles, with the user aliased to
 * PrincipalName and DEFAULT_ROLE_HOST returned for host-qualified role names.
 */
using Fetchers.UserRole;

namespace Queries.DefaultRoles
{
	internal class DefaultRolesQuery : UserRolePrivilegesBase
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetQuery(string c)
		{
			return "SELECT\r\n  r.USER as PrincipalName,\r\n  r.Host,\r\n  r.DEFAULT_ROLE_USER as default_role,\r\n  r.DEFAULT_ROLE_HOST\r\nFROM mysql.default_roles r\r\nORDER BY PrincipalName, HOST;";
		}
	}
}
