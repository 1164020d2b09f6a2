// Part of the stand-in for the maker's provider connections (Devart.SytaTor data connections and
// their connection support): what the MySQL and Oracle stand-ins share. A provider gives its
// driver connection, what it reads on open, its defaults and its fatal errors.
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace Devart.SytaTor
{
	/// <summary>
	/// The provider side of a connection: one driver connection, used by one caller at a time
	/// (LockIDbConnection), and the server information the provider reads from it.
	/// </summary>
	public abstract class DataConnectionSupportBase<TConnection> : IDataConnectionSupport, IDisposable
		where TConnection : DbConnection
	{
		private readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);
		private TConnection connection;

		protected DataConnectionSupportBase(IDataConnection dataConnection)
		{
			DataConnection = dataConnection;
		}

		public IDataConnection DataConnection { get; private set; }

		public abstract Guid Provider { get; }

		public string ConnectionString
		{
			get { return DataConnection.ConnectionString; }
		}

		public abstract string Database { get; }

		public abstract string ServerVersion { get; }

		public SchemaType SchemaType
		{
			get { return SchemaType.None; }
		}

		public bool IsOpen
		{
			get { return IsOpenConnection(connection); }
		}

		/// <summary>
		/// Read from the server when the connection opens (null before).
		/// </summary>
		public abstract IServerInformation ServerInformation { get; }

		public event AsyncCompletedEventHandler OpenAsyncCompleted;

		/// <summary>
		/// The driver connection, open while the connection is (null when closed).
		/// </summary>
		protected TConnection Connection
		{
			get { return connection; }
		}

		protected static bool IsOpenConnection(TConnection current)
		{
			return current != null && current.State == ConnectionState.Open;
		}

		/// <summary>
		/// A new driver connection for ConnectionString.
		/// </summary>
		protected abstract TConnection CreateConnection();

		/// <summary>
		/// Reads what the provider keeps from a connection that has just opened.
		/// </summary>
		protected abstract void OnOpened(TConnection opened);

		public abstract bool IsFatalError(Exception exception);

		public void Open()
		{
			gate.Wait();
			try
			{
				OpenCore();
			}
			finally
			{
				gate.Release();
			}
		}

		private void OpenCore()
		{
			if (IsOpen)
			{
				return;
			}
			if (connection != null)
			{
				connection.Dispose();
			}
			connection = CreateConnection();
			connection.Open();
			OnOpened(connection);
		}

		public void OpenAsync()
		{
			Task.Factory.StartNew(() =>
			{
				Exception error = null;
				try
				{
					Open();
				}
				catch (Exception e)
				{
					error = e;
				}
				AsyncCompletedEventHandler handler = OpenAsyncCompleted;
				if (handler != null)
				{
					handler(this, new AsyncCompletedEventArgs(error, false, null));
				}
			});
		}

		public void Close()
		{
			gate.Wait();
			try
			{
				if (connection != null)
				{
					connection.Dispose();
					connection = null;
				}
			}
			finally
			{
				gate.Release();
			}
		}

		public void Dispose()
		{
			Close();
		}

		public Devart.SytaTor.Data.IDbConnectionExtension LockIDbConnection()
		{
			gate.Wait();
			try
			{
				OpenCore();
			}
			catch
			{
				gate.Release();
				throw;
			}
			return new Devart.SytaTor.Data.DbConnectionExtension(connection);
		}

		public void UnlockIDbConnection(IDbConnection lockedConnection, bool closeReader, bool keepOpen)
		{
			try
			{
				if (!keepOpen && connection != null)
				{
					connection.Dispose();
					connection = null;
				}
			}
			finally
			{
				gate.Release();
			}
		}

		/// <summary>
		/// A command on the connection; the caller runs it while holding LockIDbConnection.
		/// </summary>
		public Devart.SytaTor.Data.IDbCommandExtension CreateCommand()
		{
			TConnection current = connection;
			if (current == null)
			{
				Open();
				current = connection;
			}
			return new Devart.SytaTor.Data.DbCommandExtension(current.CreateCommand());
		}

		/// <summary>
		/// Makes database the session's current database (an Oracle schema).
		/// </summary>
		public void ChangeDatabase(IDbConnection dbConnection, string database)
		{
			if (!string.IsNullOrEmpty(database))
			{
				dbConnection.ChangeDatabase(database);
			}
		}

		public void CreateDatabaseObject()
		{
			throw new NotSupportedException("Creating database objects is not part of the documenter.");
		}
	}

	/// <summary>
	/// A connection as the user sees it; the provider gives its connection support, its default
	/// name and how its connection string is shown without the password.
	/// </summary>
	public abstract class DataConnectionBase : IDataConnection
	{
		private string connectionString;

		protected DataConnectionBase(string connectionString, string name, Guid categoryId)
		{
			Id = Guid.NewGuid();
			this.connectionString = connectionString ?? string.Empty;
			CategoryId = categoryId;
			Name = string.IsNullOrEmpty(name) ? DefaultName(this.connectionString) : name;
		}

		protected abstract string DefaultName(string connectionString);

		/// <summary>
		/// Lets the connection support forget what it read for the old connection string.
		/// </summary>
		protected abstract void OnConnectionStringChanged();

		public Guid Id { get; private set; }

		public string Name { get; set; }

		public abstract Guid Provider { get; }

		public Guid CategoryId { get; set; }

		public string ConnectionString
		{
			get { return connectionString; }
			set
			{
				connectionString = value ?? string.Empty;
				OnConnectionStringChanged();
			}
		}

		/// <summary>
		/// The connection string without the password.
		/// </summary>
		public abstract string DisplayConnectionString { get; }

		public bool IsOpen
		{
			get { return ConnectionSupport.IsOpen; }
		}

		public bool SuppressConnectForm { get; set; }

		public Image Image
		{
			get { return null; }
		}

		public int IconIndex
		{
			get { return 0; }
		}

		public IDataConnectionSupport ConnectionSupport { get; protected set; }

		public void Open()
		{
			ConnectionSupport.Open();
		}

		public void Close()
		{
			ConnectionSupport.Close();
		}

		public void Dispose()
		{
			Close();
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
