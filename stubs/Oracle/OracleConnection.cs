// Stand-in for Devart.Data.Oracle.OracleConnection (Devart's ADO.NET provider for Oracle): no Oracle
// server can run here, so the connection opens a JSON catalog file named by the connection string
// ("Data Source=/path/catalog.json", or "Server=..."; User Id gives the initial schema, other keys are ignored)
// and its commands are answered from that file (see OracleCatalog.cs and README-catalog.md).
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.Oracle
{
  public class OracleConnection : DbConnection
  {
    private string connectionString = string.Empty;
    private ConnectionState state = ConnectionState.Closed;
    private string schema = string.Empty;
    private OracleCatalog catalog;

    public OracleConnection()
    {
    }

    public OracleConnection(string connectionString)
    {
      ConnectionString = connectionString;
    }

    public override string ConnectionString
    {
      get { return connectionString; }
      set { connectionString = value ?? string.Empty; }
    }

    /// <summary>The catalog file path: the Data Source (or Server) of the connection string.</summary>
    public override string DataSource
    {
      get { return Setting("Data Source") ?? Setting("Server") ?? string.Empty; }
    }

    /// <summary>The current schema: the User Id until ChangeDatabase or ALTER SESSION SET CURRENT_SCHEMA.</summary>
    public override string Database
    {
      get { return state == ConnectionState.Open ? schema : UserSchema(); }
    }

    /// <summary>The catalog's "serverVersion", for example "12.1.0.2.0".</summary>
    public override string ServerVersion
    {
      get
      {
        RequireOpen();
        return catalog.ServerVersion;
      }
    }

    public override ConnectionState State
    {
      get { return state; }
    }

    public override void Open()
    {
      if (state == ConnectionState.Open)
      {
        return;
      }
      string path = DataSource;
      if (string.IsNullOrEmpty(path))
      {
        throw new OracleException(12154, "ORA-12154: TNS:could not resolve the connect identifier specified (the connection string names no Data Source catalog file)");
      }
      catalog = OracleCatalog.Get(path);
      schema = UserSchema();
      SetState(ConnectionState.Open);
    }

    public override void Close()
    {
      if (state == ConnectionState.Closed)
      {
        return;
      }
      catalog = null;
      SetState(ConnectionState.Closed);
    }

    public override void ChangeDatabase(string databaseName)
    {
      RequireOpen();
      schema = databaseName;
    }

    public new OracleCommand CreateCommand()
    {
      return new OracleCommand(string.Empty, this);
    }

    protected override DbCommand CreateDbCommand()
    {
      return CreateCommand();
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      throw new NotSupportedException("The Oracle stand-in has no transactions.");
    }

    internal OracleCatalog Catalog
    {
      get
      {
        RequireOpen();
        return catalog;
      }
    }

    internal void SetSchema(string name)
    {
      schema = name;
    }

    private void RequireOpen()
    {
      if (state != ConnectionState.Open)
      {
        throw new InvalidOperationException("Connection must be opened for this operation.");
      }
    }

    private void SetState(ConnectionState value)
    {
      ConnectionState old = state;
      state = value;
      OnStateChange(new StateChangeEventArgs(old, value));
    }

    private string UserSchema()
    {
      string user = Setting("User Id") ?? Setting("UID") ?? Setting("User") ?? string.Empty;
      return user.Length > 1 && user[0] == '"' && user[user.Length - 1] == '"' ? user.Substring(1, user.Length - 2) : user.ToUpperInvariant();
    }

    private string Setting(string key)
    {
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      builder.ConnectionString = connectionString;
      object value;
      return builder.TryGetValue(key, out value) && value != null && value.ToString().Length > 0 ? value.ToString() : null;
    }
  }
}
