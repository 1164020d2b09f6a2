/*
 * Turns each row into a GRANT system permission and attaches it to the principal named by
 * USERNAME. Each row yields one new permission object, so two rows for the same user add two
 * permissions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Data;

namespace OracleUserPrivileges
{
    using Devart.SytaTor;
    using Devart.SytaTor.Repository;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjectModels.Oracle;

    internal class UserPrivilegeReader : SourceReaderBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserPrivilegeReader()
            : base(DbObjectType.User, "Users System Privileges")
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string schemaName)
        {
            return RGetQuery("Users System Privileges", schemaName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            // The permission gets an empty name with no parts and takes its location from the
            // reader's context.
            OraclePermissionModel item = new OraclePermissionModel(new ObjectModelName(Context.NameConverter), GetLocation());
            item.PermissionType = "GRANT";
            item.Action = reader.GetString(reader.GetOrdinal("PRIVILEGE"));
            // Case-insensitive match: "YES" or "yes" gives true, and "NO" or any other value gives
            // false.
            item.AdminOption = reader.GetString(reader.GetOrdinal("ADMIN_OPTION")).Equals("YES", StringComparison.OrdinalIgnoreCase);
            string name = reader.GetString(reader.GetOrdinal("USERNAME"));
            OraclePrincipalModel principal = (OraclePrincipalModel)FindModel(name);
            principal.AddSystemPermission(item);
        }
    }
}
