/*
 * Base for readers that turn the Y/N privilege columns of a MySQL user row into named system
 * privileges on a principal model. The column-to-privilege map is built once, on first use, from
 * the server's capabilities. ReadSystemPrivileges walks that map for each row, so the query a
 * subclass runs must return every column the map holds.
 */
using Devart.SytaTor.Common.MySql;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.MySql;
using Devart.SytaTor.Repository;
using Devart.Shell;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using Metadata.Readers;

namespace Metadata.Privileges
{
  internal abstract class PrivilegeReaderBase : ReaderBase
  {
    /// <summary>
    /// Cached map from privilege column name to privilege keyword. It is null until first use, then
    /// kept for the life of the reader.
    /// </summary>
    private Dictionary<string, string> privilegeColumns;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public PrivilegeReaderBase(string namespaceName)
      : base(namespaceName)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    private Dictionary<string, string> GetPrivilegeColumns()
    {
      if (privilegeColumns == null)
      {
        privilegeColumns = new Dictionary<string, string>(27);
        // These entries are added unconditionally, so every server is expected to return these
        // columns.
        privilegeColumns.Add("Select_priv", "SELECT");
        privilegeColumns.Add("Insert_priv", "INSERT");
        privilegeColumns.Add("Update_priv", "UPDATE");
        privilegeColumns.Add("Delete_priv", "DELETE");
        privilegeColumns.Add("Create_priv", "CREATE");
        privilegeColumns.Add("Drop_priv", "DROP");
        privilegeColumns.Add("Reload_priv", "RELOAD");
        privilegeColumns.Add("Shutdown_priv", "SHUTDOWN");
        privilegeColumns.Add("Process_priv", "PROCESS");
        privilegeColumns.Add("File_priv", "FILE");
        privilegeColumns.Add("Grant_priv", "GRANT");
        privilegeColumns.Add("References_priv", "REFERENCES");
        privilegeColumns.Add("Index_priv", "INDEX");
        privilegeColumns.Add("Alter_priv", "ALTER");
        privilegeColumns.Add("Show_db_priv", "SHOW DATABASES");
        privilegeColumns.Add("Super_priv", "SUPER");
        privilegeColumns.Add("Create_tmp_table_priv", "CREATE TEMPORARY TABLES");
        privilegeColumns.Add("Lock_tables_priv", "LOCK TABLES");
        privilegeColumns.Add("Execute_priv", "EXECUTE");
        privilegeColumns.Add("Repl_client_priv", "REPLICATION CLIENT");
        privilegeColumns.Add("Repl_slave_priv", "REPLICATION SLAVE");
        // Further columns are added only when the server reports the matching property.
        // ReadSystemPrivileges looks up each entry's column, so an entry for a column the result
        // lacks would fail there.
        if (Context.ServerInfo.IsPropertySupported("SupportsGrantOptionsMaxUserConnections"))
        {
          privilegeColumns.Add("Create_view_priv", "CREATE VIEW");
          privilegeColumns.Add("Show_view_priv", "SHOW VIEW");
          privilegeColumns.Add("Create_routine_priv", "CREATE ROUTINE");
          privilegeColumns.Add("Alter_routine_priv", "ALTER ROUTINE");
          privilegeColumns.Add("Create_user_priv", "CREATE USER");
        }
        if (Context.ServerInfo.IsPropertySupported("Trigger"))
          privilegeColumns.Add("Trigger_priv", "TRIGGER");
        if (Context.ServerInfo.IsPropertySupported("Event"))
          privilegeColumns.Add("Event_priv", "EVENT");
        if (Context.ServerInfo.IsPropertySupported("SupportsAuthenticationPlugins"))
          privilegeColumns.Add("Create_tablespace_priv", "CREATE TABLESPACE");
        // Role privilege columns are mapped only on servers of the MySql type that report
        // DatabaseRole.
        if (SupportsRolesForServerTypeZero())
        {
          privilegeColumns.Add("Create_Role_priv", "CREATE ROLE");
          privilegeColumns.Add("Drop_Role_priv", "DROP ROLE");
        }
      }
      return privilegeColumns;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void ReadSystemPrivileges(IDataReader reader, MySqlPrincipalModel principal)
    {
      foreach (KeyValuePair<string, string> keyValuePair in GetPrivilegeColumns())
      {
        // Only a column value of 'Y' grants the privilege. With Select_priv 'Y' and Insert_priv
        // 'N', the principal gets SELECT and nothing for INSERT.
        int ordinal = reader.GetOrdinal(keyValuePair.Key);
        if (reader.GetChar(ordinal) == 'Y')
          principal.AddSystemPrivilege(keyValuePair.Value);
      }
    }
  }
}
