// Stand-in for the maker's ADO.NET connection wrappers (Devart.SytaTor.Data): the connection and
// command a provider connection hands out, usable as plain IDbConnection and IDbCommand.
using System;
using System.Data;

namespace Devart.SytaTor.Data
{
	/// <summary>
	/// A provider's ADO.NET connection, handed out by IDataConnectionSupport.LockIDbConnection.
	/// </summary>
	public interface IDbConnectionExtension : IDbConnection
	{
		/// <summary>
		/// The driver's own connection object.
		/// </summary>
		IDbConnection InnerConnection { get; }
	}

	/// <summary>
	/// A command made by IDataConnectionSupport.CreateCommand.
	/// </summary>
	public interface IDbCommandExtension : IDbCommand
	{
	}

	/// <summary>
	/// Wraps a driver connection.
	/// </summary>
	public sealed class DbConnectionExtension : IDbConnectionExtension
	{
		public DbConnectionExtension(IDbConnection inner)
		{
			if (inner == null)
			{
				throw new ArgumentNullException("inner");
			}
			InnerConnection = inner;
		}

		public IDbConnection InnerConnection { get; private set; }

		public string ConnectionString
		{
			get { return InnerConnection.ConnectionString; }
			set { InnerConnection.ConnectionString = value; }
		}

		public int ConnectionTimeout
		{
			get { return InnerConnection.ConnectionTimeout; }
		}

		public string Database
		{
			get { return InnerConnection.Database; }
		}

		public ConnectionState State
		{
			get { return InnerConnection.State; }
		}

		public IDbTransaction BeginTransaction()
		{
			return InnerConnection.BeginTransaction();
		}

		public IDbTransaction BeginTransaction(IsolationLevel il)
		{
			return InnerConnection.BeginTransaction(il);
		}

		public void ChangeDatabase(string databaseName)
		{
			InnerConnection.ChangeDatabase(databaseName);
		}

		public void Close()
		{
			InnerConnection.Close();
		}

		public IDbCommand CreateCommand()
		{
			return new DbCommandExtension(InnerConnection.CreateCommand());
		}

		public void Open()
		{
			InnerConnection.Open();
		}

		/// <summary>
		/// The driver connection stays open: its owner (the connection support) closes it.
		/// </summary>
		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Wraps a driver command; a wrapped connection given to Connection is unwrapped.
	/// </summary>
	public sealed class DbCommandExtension : IDbCommandExtension
	{
		public DbCommandExtension(IDbCommand inner)
		{
			if (inner == null)
			{
				throw new ArgumentNullException("inner");
			}
			InnerCommand = inner;
		}

		public IDbCommand InnerCommand { get; private set; }

		public string CommandText
		{
			get { return InnerCommand.CommandText; }
			set { InnerCommand.CommandText = value; }
		}

		public int CommandTimeout
		{
			get { return InnerCommand.CommandTimeout; }
			set { InnerCommand.CommandTimeout = value; }
		}

		public CommandType CommandType
		{
			get { return InnerCommand.CommandType; }
			set { InnerCommand.CommandType = value; }
		}

		public IDbConnection Connection
		{
			get { return InnerCommand.Connection; }
			set
			{
				IDbConnectionExtension extension = value as IDbConnectionExtension;
				InnerCommand.Connection = extension != null ? extension.InnerConnection : value;
			}
		}

		public IDataParameterCollection Parameters
		{
			get { return InnerCommand.Parameters; }
		}

		public IDbTransaction Transaction
		{
			get { return InnerCommand.Transaction; }
			set { InnerCommand.Transaction = value; }
		}

		public UpdateRowSource UpdatedRowSource
		{
			get { return InnerCommand.UpdatedRowSource; }
			set { InnerCommand.UpdatedRowSource = value; }
		}

		public void Cancel()
		{
			InnerCommand.Cancel();
		}

		public IDbDataParameter CreateParameter()
		{
			return InnerCommand.CreateParameter();
		}

		public int ExecuteNonQuery()
		{
			return InnerCommand.ExecuteNonQuery();
		}

		public IDataReader ExecuteReader()
		{
			return InnerCommand.ExecuteReader();
		}

		public IDataReader ExecuteReader(CommandBehavior behavior)
		{
			return InnerCommand.ExecuteReader(behavior);
		}

		public object ExecuteScalar()
		{
			return InnerCommand.ExecuteScalar();
		}

		public void Prepare()
		{
			InnerCommand.Prepare();
		}

		public void Dispose()
		{
			InnerCommand.Dispose();
		}
	}
}
