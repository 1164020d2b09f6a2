/*
 * Feeds the shared default-role reader the default_role column of mysql.user, keeping only rows
 * with is_role 'N', so roles themselves are skipped.
 */
using Fetchers.UserRole;

namespace Queries.UserDefaultRoles
{
	internal class UserDefaultRolesQuery : UserRolePrivilegesBase
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetQuery(string c)
		{
			return "SELECT\r\n  u.USER as PrincipalName,\r\n  u.default_role\r\nFROM mysql.user u\r\nWHERE u.is_role = 'N'\r\nORDER BY PrincipalName, HOST;";
		}
	}
}
