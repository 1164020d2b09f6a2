/*
 * Adapts the generic Restore flow to Oracle. It attaches its own handler to the OracleScript's
 * SqlStatementExecute event so that each statement still reaches BeforeStatementExecution. When a
 * target Database is set, it skips ALTER SESSION SET CURRENT_SCHEMA statements. It also turns on
 * parameter checking for every SQL executor it creates.
 */
using System;
using Devart.Common;
using Devart.Data.Oracle;
using Devart.SytaTor.Data;
using Devart.SytaTor.SchemaTools;

namespace Devart.SytaTor.Oracle
{
  /// <include file='Doc.xml' path="OracleRestore/OracleRestore[@name='Class']/member[@name='Class']/*"/>
  internal class OracleRestore : Restore
  {
    #region protected

    protected override IDbScript CreateScript(IDbConnectionExtension connection)
    {
      // Cleared before base.CreateScript runs so the base class sees it while building the script;
      // the handler attached below then routes statement events to BeforeStatementExecution.
      subscribeForExecutionEvent = false;
      // The cast assumes the base returns an OracleScript; any other script type throws here.
      OracleScript script = (OracleScript)base.CreateScript(connection);
      script.SqlStatementExecute += new SqlStatementExecuteEventHandler(script_SqlStatementExecute);
      return script;
    }

    protected override bool HaveToIgnoreStatement(DbStatementExecuteEventArgs args)
    {
      // With a null or empty Database, no statement is ignored.
      if (!String.IsNullOrEmpty(Database))
      {
        if (args.StatementType == SqlStatementType.AlterSession)
        {
          // The first token is discarded, then the next three must read SESSION, SET and
          // CURRENT_SCHEMA in any letter case, so "ALTER SESSION SET CURRENT_SCHEMA = HR" is
          // skipped but "ALTER SESSION SET NLS_DATE_FORMAT = 'YYYY'" is not.
          Lexer lexer = GetLexer(args.Text);
          lexer.GetNextToken();
          // The && chain stops reading tokens at the first mismatch.
          if ((string.Compare(lexer.GetNextToken().ToString(), "session", StringComparison.OrdinalIgnoreCase) == 0) &&
            (string.Compare(lexer.GetNextToken().ToString(), "set", StringComparison.OrdinalIgnoreCase) == 0) &&
            (string.Compare(lexer.GetNextToken().ToString(), "current_schema", StringComparison.OrdinalIgnoreCase) == 0))
          {
            return true;
          }
        }
      }

      return false;
    }

    protected override ISqlExecutor CreateSqlExecutor(IDbConnectionExtension connection)
    {
      ISqlExecutor script = base.CreateSqlExecutor(connection);
      script.ParameterCheck = true;
      return script;
    }

    #endregion

    #region private

    private void script_SqlStatementExecute(object sender, SqlStatementExecuteEventArgs e)
    {
      // Passes sender and arguments unchanged to the base hook.
      base.BeforeStatementExecution(sender, e);
    }

    #endregion
  }
}
