// Stand-in for Devart.Data.Oracle.OracleCommand (Devart's ADO.NET provider for Oracle): a query is
// answered from the connection's JSON catalog file (OracleCatalog.cs); a statement that is not a query
// (COMMENT ON ..., ALTER SESSION SET CURRENT_SCHEMA ...) is applied to the catalog or the session.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace Devart.Data.Oracle
{
  public class OracleCommand : DbCommand
  {
    private static readonly Regex IsQuery = new Regex(@"^[\s(]*(select|with)\b", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    private readonly OracleParameterCollection parameters = new OracleParameterCollection();
    private OracleConnection connection;
    private string commandText = string.Empty;

    public OracleCommand()
    {
    }

    public OracleCommand(string commandText)
    {
      CommandText = commandText;
    }

    public OracleCommand(string commandText, OracleConnection connection)
    {
      CommandText = commandText;
      this.connection = connection;
    }

    public override string CommandText
    {
      get { return commandText; }
      set { commandText = value ?? string.Empty; }
    }

    public override int CommandTimeout { get; set; }

    public override CommandType CommandType { get; set; } = CommandType.Text;

    public override bool DesignTimeVisible { get; set; }

    public override UpdateRowSource UpdatedRowSource { get; set; }

    protected override DbConnection DbConnection
    {
      get { return connection; }
      set { connection = (OracleConnection)value; }
    }

    public new OracleParameterCollection Parameters
    {
      get { return parameters; }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get { return parameters; }
    }

    protected override DbTransaction DbTransaction { get; set; }

    /// <summary>
    /// Does nothing in this stub, unlike the Devart command, which tries to stop a command that is
    /// running.
    /// </summary>
    public override void Cancel()
    {
    }

    /// <summary>
    /// Does nothing in this stub, whereas the Devart command prepares the statement on the server.
    /// </summary>
    public override void Prepare()
    {
    }

    public new OracleParameter CreateParameter()
    {
      return new OracleParameter();
    }

    protected override DbParameter CreateDbParameter()
    {
      return CreateParameter();
    }

    public new OracleDataReader ExecuteReader()
    {
      return ExecuteReader(CommandBehavior.Default);
    }

    public new OracleDataReader ExecuteReader(CommandBehavior behavior)
    {
      OracleResult result = Query();
      if ((behavior & CommandBehavior.SchemaOnly) != 0)
      {
        result.Rows.Clear();
      }
      else if ((behavior & CommandBehavior.SingleRow) != 0 && result.Rows.Count > 1)
      {
        result.Rows.RemoveRange(1, result.Rows.Count - 1);
      }
      return new OracleDataReader(result, (behavior & CommandBehavior.CloseConnection) != 0 ? connection : null);
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return ExecuteReader(behavior);
    }

    /// <summary>The first column of the first row, or null when no row comes back.</summary>
    public override object ExecuteScalar()
    {
      OracleResult result = Query();
      return result.Rows.Count == 0 || result.Columns.Count == 0 ? null : result.Rows[0][0];
    }

    /// <summary>Applies a COMMENT ON or ALTER SESSION SET CURRENT_SCHEMA statement; others are only logged in the catalog. Returns -1.</summary>
    public override int ExecuteNonQuery()
    {
      OracleConnection open = RequireConnection();
      if (IsQuery.IsMatch(commandText))
      {
        Query();
        return -1;
      }
      string schema = open.Catalog.Execute(commandText, open.Database);
      if (schema != null)
      {
        open.SetSchema(schema);
      }
      return -1;
    }

    private OracleResult Query()
    {
      OracleConnection open = RequireConnection();
      List<KeyValuePair<string, object>> bound = new List<KeyValuePair<string, object>>();
      foreach (OracleParameter parameter in parameters)
      {
        if (parameter.Direction == ParameterDirection.Input || parameter.Direction == ParameterDirection.InputOutput)
        {
          bound.Add(new KeyValuePair<string, object>(parameter.ParameterName.TrimStart(':', '@'), parameter.Value));
        }
      }
      return open.Catalog.Query(commandText, bound);
    }

    private OracleConnection RequireConnection()
    {
      if (connection == null || connection.State != ConnectionState.Open)
      {
        throw new InvalidOperationException("The command needs an open OracleConnection.");
      }
      return connection;
    }
  }
}
