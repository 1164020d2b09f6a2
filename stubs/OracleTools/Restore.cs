// Stand-in for the maker's schema tools restore (Devart.SytaTor.SchemaTools: Restore and its SQL
// executor): runs a backup script (the statements a schema export wrote) on a connection, statement
// by statement, into the chosen schema; a provider's restore makes the script runner of its
// connections and decides which statements to skip.
using System;
using System.Data;
using Devart.Common;
using Devart.Data.Oracle;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.SchemaTools
{
	public class Restore
	{
		/// <summary>
		/// Set by Execute before CreateScript; while it stays set, the script's StatementExecute
		/// event is handled by BeforeStatementExecution.
		/// </summary>
		protected bool subscribeForExecutionEvent;

		/// <summary>
		/// The schema (database) to restore into; empty keeps the connection's.
		/// </summary>
		public string Database { get; set; }

		/// <summary>
		/// Runs the script on the connection, in the schema Database names when it is set.
		/// </summary>
		public void Execute(IDbConnectionExtension connection, string scriptText)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}
			if (connection.State != ConnectionState.Open)
			{
				connection.Open();
			}
			if (!string.IsNullOrEmpty(Database))
			{
				connection.ChangeDatabase(Database);
			}
			subscribeForExecutionEvent = true;
			IDbScript script = CreateScript(connection);
			if (subscribeForExecutionEvent)
			{
				script.StatementExecute += BeforeStatementExecution;
			}
			script.ScriptText = scriptText;
			script.Execute(CreateSqlExecutor(connection));
		}

		/// <summary>
		/// The script runner of the connection's provider.
		/// </summary>
		protected virtual IDbScript CreateScript(IDbConnectionExtension connection)
		{
			var oracle = connection.InnerConnection as OracleConnection;
			if (oracle == null)
			{
				throw new NotSupportedException("No script runner is known for connections of type " + connection.InnerConnection.GetType().FullName + ".");
			}
			return new OracleScript(oracle);
		}

		protected virtual ISqlExecutor CreateSqlExecutor(IDbConnectionExtension connection)
		{
			return new SqlExecutor(connection);
		}

		/// <summary>
		/// True to skip the statement.
		/// </summary>
		protected virtual bool HaveToIgnoreStatement(DbStatementExecuteEventArgs args)
		{
			return false;
		}

		protected void BeforeStatementExecution(object sender, DbStatementExecuteEventArgs e)
		{
			if (HaveToIgnoreStatement(e))
			{
				e.Ignore = true;
			}
		}

		/// <summary>
		/// A lexer over a statement's text (comments skipped).
		/// </summary>
		protected virtual Lexer GetLexer(string text)
		{
			return new Lexer(text, SqlLexem.Keywords, SqlLexem.Symbols, LexerBehavior.IgnoreComments);
		}
	}

	/// <summary>
	/// Runs statements on a connection as they are written.
	/// </summary>
	public class SqlExecutor : ISqlExecutor
	{
		private readonly IDbConnection connection;

		public SqlExecutor(IDbConnection connection)
		{
			this.connection = connection;
		}

		public bool ParameterCheck { get; set; }

		public void Execute(string statement)
		{
			string placeholder = ParameterCheck ? null : FindPlaceholder(statement);
			if (placeholder != null)
			{
				throw new InvalidOperationException("ORA-01008: not all variables bound (" + placeholder + ")");
			}
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = statement;
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The first :name placeholder outside strings and comments, or null.
		/// </summary>
		private static string FindPlaceholder(string statement)
		{
			var lexer = new Lexer(statement, SqlLexem.Keywords, SqlLexem.Symbols, LexerBehavior.IgnoreComments);
			Token previous = null;
			for (Token token = lexer.GetNextToken(); token.Type != TokenType.EOF; token = lexer.GetNextToken())
			{
				if (previous != null && previous.Text == ":" && token.StartPosition == previous.StartPosition + 1
					&& (token.Type == TokenType.Identifier || token.Type == TokenType.Keyword || token.Type == TokenType.Number))
				{
					return ":" + token.Text;
				}
				previous = token;
			}
			return null;
		}
	}
}
