/*
 * Loads server roles with their global privilege flags from mysql.user and adds them under the
 * server root. When SupportsRoles is true, roles are the rows marked is_role. Otherwise roles are
 * accounts that are locked, password-expired and have an empty authentication_string, and the row
 * also carries HOST and the create and drop role privileges. Read fills one role model per row and
 * passes the row to FetchGrantedPermission for the privilege columns; BeforeFetch must run first
 * so the server root is known.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Metadata.Privileges;

namespace MySql.Roles
{
    internal class MySqlRolesLoader : PrivilegeReaderBase
    {
        public static string RolesTitle = "Roles";

        private IDbObjectModel documenter;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public MySqlRolesLoader() 
            : base(RolesTitle)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override string GetQuery(string tableSchema)
        {
            // This query selects no HOST, Create_Role_priv or Drop_Role_priv columns, so nothing
            // that reads its rows can ask for them.
            if (SupportsRoles())
            {
                return string.Format(@"SELECT
  u.USER,
  u.Select_priv,
  u.Insert_priv,
  u.Update_priv,
  u.Delete_priv,
  u.Create_priv,
  u.Drop_priv,
  u.Reload_priv,
  u.Shutdown_priv,
  u.Process_priv,
  u.File_priv,
  u.Grant_priv,
  u.References_priv,
  u.Index_priv,
  u.Alter_priv,
  u.Show_db_priv,
  u.Super_priv,
  u.Create_tmp_table_priv,
  u.Lock_tables_priv,
  u.Execute_priv,
  u.Repl_client_priv,
  u.Repl_slave_priv,
  u.Create_view_priv,
  u.Show_view_priv,
  u.Create_routine_priv,
  u.Alter_routine_priv,
  u.Create_user_priv,
  u.Event_priv,
  u.Trigger_priv,
  u.Create_tablespace_priv
FROM mysql.user u
WHERE u.is_role = 'Y'
ORDER BY USER;");
            }
            // This query adds the host and the two role privilege columns to the list above.
            return string.Format(@"SELECT
  u.USER,
  u.HOST,
  u.Select_priv,
  u.Insert_priv,
  u.Update_priv,
  u.Delete_priv,
  u.Create_priv,
  u.Drop_priv,
  u.Reload_priv,
  u.Shutdown_priv,
  u.Process_priv,
  u.File_priv,
  u.Grant_priv,
  u.References_priv,
  u.Index_priv,
  u.Alter_priv,
  u.Show_db_priv,
  u.Super_priv,
  u.Create_tmp_table_priv,
  u.Lock_tables_priv,
  u.Execute_priv,
  u.Repl_client_priv,
  u.Repl_slave_priv,
  u.Create_view_priv,
  u.Show_view_priv,
  u.Create_routine_priv,
  u.Alter_routine_priv,
  u.Create_user_priv,
  u.Event_priv,
  u.Trigger_priv,
  u.Create_tablespace_priv,
  u.Create_Role_priv,
  u.Drop_Role_priv
FROM mysql.user u
WHERE account_locked='Y' AND password_expired='Y' AND authentication_string=''
ORDER BY USER;");
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override void BeforeFetch()
        {
            base.BeforeFetch();
            documenter = Context.GetRootModel(DbObjectType.Server);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override void Read(IDataReader reader)
        {
            MySqlRoleModel model = new MySqlRoleModel(new ObjectModelName(Context.NameConverter), GetServerLocation());
            
            model.Name = reader.GetString(reader.GetOrdinal("User"));
            // Host is read only when SupportsRolesForServerTypeZero is true; of the two queries,
            // only the second selects HOST.
            if (SupportsRolesForServerTypeZero())
            {
                model.Host = reader.GetString(reader.GetOrdinal("Host"));
            }

            // FetchGrantedPermission receives the whole row together with the model, so the
            // privilege columns selected above are mapped there.
            FetchGrantedPermission(reader, model);
            
            // Root and parent are the server model from BeforeFetch; the parent reference has only
            // the Server type.
            model.RootUID = model.ParentUID = documenter.UID;
            model.Parent = new DbObjectReference { Type = DbObjectType.Server };
            IntegrateModel(model);
        }
    }
}
