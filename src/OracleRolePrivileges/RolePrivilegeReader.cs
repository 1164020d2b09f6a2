/*
 * Links roles to users. For each row it looks up the role named by GRANTED_ROLE and adds a
 * reference from that role to the User named by GRANTEE, described as TargetObject.
 */
using System.Runtime.CompilerServices;
using System.Data;
using Devart.SytaTor.Repository;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace OracleRolePrivileges
{
    internal class RolePrivilegeReader : SourceReaderBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RolePrivilegeReader()
            : base(Devart.SytaTor.DbObjectType.DatabaseRole, "Role User Privileges")
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string schemaName)
        {
            return RGetQuery("Role User Privileges", schemaName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            string name = reader.GetString(reader.GetOrdinal("GRANTED_ROLE"));
            // Rows whose role was not found are skipped silently.
            OraclePrincipalModel model = (OraclePrincipalModel)FindModel(name);
            if (model != null)
            {
                var target = reader.GetString(reader.GetOrdinal("GRANTEE"));
                // AddReference places the reference at the role's own location, not at the
                // context's location.
                this.AddReference(model, target, Devart.SytaTor.DbObjectType.User, "TargetObject");
            }
        }
    }
}
