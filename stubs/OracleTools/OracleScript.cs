// Stand-in for the script runner of the maker's ADO.NET provider for Oracle (Devart.Data.Oracle:
// OracleScript) and the script contracts shipped with the maker's providers (Devart.Common:
// IDbScript, ISqlExecutor, SqlStatementType, the statement events): splits an Oracle script into
// statements, tells each statement's kind, lets handlers skip a statement and hands the others to
// an executor that runs them on the connection.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Devart.Common;

namespace Devart.Common
{
	public enum SqlStatementType
	{
		Unknown,
		AlterSession,
		/// <summary>
		/// A command of the SQL*Plus client (SET DEFINE OFF, PROMPT, CONNECT ...), not for the server.
		/// </summary>
		ClientCommand
	}

	/// <summary>
	/// A statement of a script about to run; a handler sets Ignore to skip it.
	/// </summary>
	public class DbStatementExecuteEventArgs : EventArgs
	{
		public DbStatementExecuteEventArgs(string text, SqlStatementType statementType)
		{
			Text = text;
			StatementType = statementType;
		}

		public string Text { get; private set; }

		public SqlStatementType StatementType { get; private set; }

		public bool Ignore { get; set; }
	}

	public class SqlStatementExecuteEventArgs : DbStatementExecuteEventArgs
	{
		public SqlStatementExecuteEventArgs(string text, SqlStatementType statementType)
			: base(text, statementType)
		{
		}
	}

	public delegate void SqlStatementExecuteEventHandler(object sender, SqlStatementExecuteEventArgs e);

	/// <summary>
	/// Runs one statement.
	/// </summary>
	public interface ISqlExecutor
	{
		/// <summary>
		/// When set, :name placeholders that no parameter fills (as :NEW and :OLD in trigger
		/// bodies) stay text; when not set, each placeholder must be bound.
		/// </summary>
		bool ParameterCheck { get; set; }

		void Execute(string statement);
	}

	/// <summary>
	/// A script of statements; StatementExecute is raised before each statement runs.
	/// </summary>
	public interface IDbScript
	{
		string ScriptText { get; set; }

		event EventHandler<DbStatementExecuteEventArgs> StatementExecute;

		void Execute(ISqlExecutor executor);
	}
}

namespace Devart.Data.Oracle
{
	/// <summary>
	/// An Oracle script: ';' ends a statement, and a line holding only '/' ends a PL/SQL block or a
	/// CREATE of stored code (whose text holds ';'); SQL*Plus commands end with their line and are
	/// not sent to the server.
	/// </summary>
	public class OracleScript : IDbScript
	{
		private static readonly Regex LeadingComments = new Regex(@"^(\s+|--[^\n]*(\n|$)|/\*.*?\*/)*", RegexOptions.Singleline);
		private static readonly Regex CodeStart = new Regex(@"^(DECLARE|BEGIN|CREATE\s+(OR\s+REPLACE\s+)?((NON)?EDITIONABLE\s+)?(PROCEDURE|FUNCTION|PACKAGE|TRIGGER|TYPE))\b", RegexOptions.IgnoreCase);
		private static readonly Regex ClientCommand = new Regex(@"^(SET\s+(?!(TRANSACTION|ROLE|CONSTRAINTS?)\b)|PROMPT\b|CONNECT\b|CONN\b|DEFINE\b|SPOOL\b|WHENEVER\b|REM\b|EXIT\b)", RegexOptions.IgnoreCase);
		private static readonly Regex AlterSession = new Regex(@"^ALTER\s+SESSION\b", RegexOptions.IgnoreCase);

		public OracleScript()
		{
		}

		public OracleScript(OracleConnection connection)
		{
			Connection = connection;
		}

		public OracleConnection Connection { get; set; }

		public string ScriptText { get; set; }

		public event SqlStatementExecuteEventHandler SqlStatementExecute;

		public event EventHandler<DbStatementExecuteEventArgs> StatementExecute;

		/// <summary>
		/// Runs the statements in order; a statement a handler ignores is skipped.
		/// </summary>
		public void Execute(ISqlExecutor executor)
		{
			if (executor == null)
			{
				throw new ArgumentNullException("executor");
			}
			foreach (string statement in GetStatements(ScriptText))
			{
				SqlStatementType type = GetStatementType(statement);
				if (type == SqlStatementType.ClientCommand)
				{
					continue;
				}
				var args = new SqlStatementExecuteEventArgs(statement, type);
				SqlStatementExecute?.Invoke(this, args);
				StatementExecute?.Invoke(this, args);
				if (!args.Ignore)
				{
					executor.Execute(statement);
				}
			}
		}

		public static SqlStatementType GetStatementType(string statement)
		{
			string text = WithoutLeadingComments(statement);
			if (AlterSession.IsMatch(text))
			{
				return SqlStatementType.AlterSession;
			}
			return ClientCommand.IsMatch(text) ? SqlStatementType.ClientCommand : SqlStatementType.Unknown;
		}

		/// <summary>
		/// The statements of a script, without the ';' or '/' that ends them (a PL/SQL block keeps
		/// its last "END;").
		/// </summary>
		public static IList<string> GetStatements(string script)
		{
			string text = (script ?? string.Empty).Replace("\r\n", "\n");
			var statements = new List<string>();
			int start = 0;
			int i = 0;
			while (i < text.Length)
			{
				bool lineStart = i == 0 || text[i - 1] == '\n';
				int lineEnd = text.IndexOf('\n', i);
				lineEnd = lineEnd < 0 ? text.Length : lineEnd;
				if (lineStart)
				{
					string line = text.Substring(i, lineEnd - i);
					if (line.Trim() == "/")
					{
						Add(statements, text.Substring(start, i - start));
						start = i = Math.Min(lineEnd + 1, text.Length);
						continue;
					}
					if (ClientCommand.IsMatch(line.TrimStart()) && WithoutLeadingComments(text.Substring(start, i - start)).Length == 0)
					{
						Add(statements, line.TrimEnd().TrimEnd(';'));
						start = i = Math.Min(lineEnd + 1, text.Length);
						continue;
					}
				}
				char c = text[i];
				char next = i + 1 < text.Length ? text[i + 1] : '\0';
				if (c == '-' && next == '-')
				{
					i = lineEnd;
				}
				else if (c == '/' && next == '*')
				{
					int close = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
					i = close < 0 ? text.Length : close + 2;
				}
				else if (c == '\'' || c == '"')
				{
					int close = text.IndexOf(c, i + 1);
					i = close < 0 ? text.Length : close + 1;
				}
				else if (c == ';' && !CodeStart.IsMatch(WithoutLeadingComments(text.Substring(start, i - start))))
				{
					Add(statements, text.Substring(start, i - start));
					start = i = i + 1;
				}
				else
				{
					i++;
				}
			}
			Add(statements, text.Substring(start));
			return statements;
		}

		private static void Add(List<string> statements, string statement)
		{
			if (WithoutLeadingComments(statement).Trim().Length > 0)
			{
				statements.Add(statement.Trim());
			}
		}

		private static string WithoutLeadingComments(string text)
		{
			return LeadingComments.Replace(text ?? string.Empty, string.Empty, 1);
		}
	}
}
