/*
 * Loads global privileges from mysql.global_grants and adds each granted PRIV as a system
 * privilege on the matching principal model. For the User object type the query keeps accounts
 * that are not locked, are not expired, or have a non-empty authentication string. For any other
 * type it keeps only accounts that are locked, expired and have an empty authentication string.
 * Rows are ordered by user and host.
 */
using System.Data;
using System.Runtime.CompilerServices;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.MySql;
using PrincipalModels;

namespace MySqlPrivileges
{
	internal class GlobalGrantsLoader : PrincipalReaderBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public GlobalGrantsLoader(DbObjectType c) : base(c, c.ToString())
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string c)
		{
			if (this.objectType != DbObjectType.User)
			{
				return "SELECT\r\n  gg.USER as PrincipalName,\r\n  gg.HOST,\r\n  gg.PRIV,\r\n  gg.WITH_GRANT_OPTION\r\nFROM mysql.global_grants gg\r\n  JOIN mysql.user u ON gg.user = u.user AND gg.host = u.host\r\n  WHERE u.account_locked='Y' AND u.password_expired='Y' AND u.authentication_string=''\r\nORDER BY gg.USER, gg.HOST;";
			}
			return "SELECT\r\n  gg.USER as PrincipalName,\r\n  gg.HOST,\r\n  gg.PRIV,\r\n  gg.WITH_GRANT_OPTION\r\nFROM mysql.global_grants gg\r\n  JOIN mysql.user u ON gg.user = u.user AND gg.host = u.host\r\n  WHERE account_locked <> 'Y' OR password_expired <> 'Y' OR authentication_string <> ''\r\nORDER BY gg.USER, gg.HOST;";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader c)
		{
			// FindPrincipal comes from PrincipalReaderBase and resolves the principal model for
			// this row.
			MySqlPrincipalModel mySqlPrincipalModel = this.FindPrincipal(c);
			// Every grant row is a privilege the account holds, with or without WITH GRANT OPTION.
			mySqlPrincipalModel.AddSystemPrivilege(c.GetString(c.GetOrdinal("PRIV")));
		}
	}
}
