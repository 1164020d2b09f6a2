/*
 * Links each principal row to its default database role as a "DefaultRole" reference, and leaves
 * subclasses to supply the query. BeforeFetch runs the base setup and then caches the server root
 * model. Read matches the row to a principal and skips rows with no match or with an empty
 * default_role.
 */
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.MySql;
using PrincipalModels;
using System.Data;

namespace Fetchers.UserRole
{
	internal abstract class UserRolePrivilegesBase : PrincipalReaderBase
	{
		private IDbObjectModel serverModel;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public UserRolePrivilegesBase()
			: base(DbObjectType.User, "UserRolePrivileges")
		{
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
			MySqlPrincipalModel principal = FindPrincipal(c);
			if (principal != null)
			{
				string defaultRole = c.GetString(c.GetOrdinal("default_role"));
				if (!string.IsNullOrEmpty(defaultRole))
				{
					if (SupportsRolesForServerTypeZero())
					{
						// Role names carry the host when SupportsRolesForServerTypeZero() holds,
						// so default_role "reporting" with DEFAULT_ROLE_HOST "%" becomes
						// "reporting@%". The query must then return a DEFAULT_ROLE_HOST column, or
						// GetOrdinal fails.
						defaultRole = defaultRole + "@" + c.GetString(c.GetOrdinal("DEFAULT_ROLE_HOST"));
					}
					AddReference(principal, defaultRole, DbObjectType.DatabaseRole, "DefaultRole");
				}
			}
		}
	}
}
