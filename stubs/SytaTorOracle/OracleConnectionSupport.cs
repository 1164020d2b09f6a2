// Stand-in for the maker's Oracle provider connection (Devart.SytaTor.Oracle data connection and
// connection support), over the Oracle server stand-in Devart.Data.Oracle.OracleConnection in
// stubs/Oracle (which answers from a catalog file: "Data Source=/path/catalog.json;User Id=SCOTT").
// On open it reads the server version, the session's user, whether the session has the DBA role
// (SELECT ROLE FROM SESSION_ROLES WHERE ROLE = :role, role = DBA) and the container id.
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Devart.Data.Oracle;
using Devart.SytaTor.Common.Oracle;

namespace Devart.SytaTor.Oracle
{
	/// <summary>
	/// Reads the keys of an Oracle connection string (Data Source or Server, User Id, Password).
	/// </summary>
	internal static class OracleConnectionStrings
	{
		public static string Get(string connectionString, params string[] keys)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			try
			{
				builder.ConnectionString = connectionString ?? string.Empty;
			}
			catch (ArgumentException)
			{
				return null;
			}
			foreach (string key in keys)
			{
				object value;
				if (builder.TryGetValue(key, out value) && value != null && value.ToString().Length > 0)
				{
					return value.ToString();
				}
			}
			return null;
		}

		public static string DataSource(string connectionString)
		{
			return Get(connectionString, "Data Source", "Server", "DataSource") ?? string.Empty;
		}

		public static string UserId(string connectionString)
		{
			return Get(connectionString, "User Id", "UserId", "UID", "User") ?? string.Empty;
		}

		/// <summary>
		/// The connection string without its password.
		/// </summary>
		public static string WithoutPassword(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			try
			{
				builder.ConnectionString = connectionString ?? string.Empty;
			}
			catch (ArgumentException)
			{
				return string.Empty;
			}
			builder.Remove("Password");
			builder.Remove("Pwd");
			return builder.ConnectionString;
		}
	}

	/// <summary>
	/// The provider side of an Oracle connection: one Devart.Data.Oracle connection used by one
	/// caller at a time (LockIDbConnection), and the server information read from it.
	/// </summary>
	public class OracleConnectionSupport : IDataConnectionSupport, IDisposable
	{
		private readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);
		private OracleConnection connection;
		private OracleServerInformation serverInformation;

		public OracleConnectionSupport(IDataConnection dataConnection)
		{
			DataConnection = dataConnection;
		}

		public IDataConnection DataConnection { get; private set; }

		public Guid Provider
		{
			get { return Constants.OracleProviderId; }
		}

		public string ConnectionString
		{
			get { return DataConnection.ConnectionString; }
		}

		/// <summary>
		/// The current schema (the user's schema until changed).
		/// </summary>
		public string Database
		{
			get
			{
				OracleConnection current = connection;
				if (current != null && current.State == ConnectionState.Open)
				{
					return current.Database;
				}
				string user = OracleConnectionStrings.UserId(ConnectionString);
				return user.Length > 1 && user[0] == '"' && user[user.Length - 1] == '"' ? user.Substring(1, user.Length - 2) : user.ToUpperInvariant();
			}
		}

		public string ServerVersion
		{
			get { return serverInformation == null ? null : serverInformation.ServerVersion; }
		}

		/// <summary>
		/// Every schema the session can see is read (the all_* views, or dba_* with the DBA role).
		/// </summary>
		public SchemaType SchemaType
		{
			get { return SchemaType.None; }
		}

		public bool IsOpen
		{
			get { return connection != null && connection.State == ConnectionState.Open; }
		}

		/// <summary>
		/// Read when the connection opens (null before).
		/// </summary>
		public IServerInformation ServerInformation
		{
			get { return serverInformation; }
		}

		public event AsyncCompletedEventHandler OpenAsyncCompleted;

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
			connection = new OracleConnection(ConnectionString);
			connection.Open();
			if (serverInformation == null)
			{
				serverInformation = ReadServerInformation(connection);
				serverInformation.Name = DataConnection == null ? null : DataConnection.Name;
			}
		}

		private static OracleServerInformation ReadServerInformation(OracleConnection open)
		{
			OracleServerInformation information = new OracleServerInformation(open.ServerVersion);
			information.CurrentUser = open.Database;
			using (OracleCommand command = open.CreateCommand())
			{
				command.CommandText = "SELECT USER FROM \"PUBLIC\".dual";
				object user = command.ExecuteScalar();
				if (user != null && !(user is DBNull) && user.ToString().Length > 0)
				{
					information.CurrentUser = user.ToString();
				}
			}
			using (OracleCommand command = open.CreateCommand())
			{
				command.CommandText = "SELECT ROLE FROM SESSION_ROLES WHERE ROLE = :role";
				command.Parameters.Add("role", "DBA");
				object role = command.ExecuteScalar();
				information.HasDbaPrivileges = role != null && !(role is DBNull);
			}
			if (information.IsPropertySupported("ContainerId"))
			{
				using (OracleCommand command = open.CreateCommand())
				{
					command.CommandText = "SELECT SYS_CONTEXT('USERENV', 'CON_ID') AS CON_ID FROM \"PUBLIC\".dual";
					using (OracleDataReader reader = command.ExecuteReader())
					{
						int ordinal = reader.GetOrdinal("CON_ID");
						int id;
						if (ordinal >= 0 && reader.Read() && !reader.IsDBNull(ordinal) && int.TryParse(Convert.ToString(reader.GetValue(ordinal), System.Globalization.CultureInfo.InvariantCulture), out id))
						{
							information.ContainerId = id;
						}
					}
				}
			}
			return information;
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

		/// <summary>
		/// Forgets the server information, so the next open reads it again (the connection string
		/// changed).
		/// </summary>
		internal void Reset()
		{
			Close();
			serverInformation = null;
		}

		public void Dispose()
		{
			Close();
		}

		/// <summary>
		/// Errors after which the connection cannot be used: a missing catalog (ORA-12154) or a
		/// closed connection.
		/// </summary>
		public bool IsFatalError(Exception exception)
		{
			if (exception == null)
			{
				return false;
			}
			OracleException oracleException = exception as OracleException ?? exception.InnerException as OracleException;
			if (oracleException != null)
			{
				return !IsOpen || oracleException.Code == 12154;
			}
			return exception is IOException || exception is ObjectDisposedException;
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
			OracleConnection current = connection;
			if (current == null)
			{
				Open();
				current = connection;
			}
			return new Devart.SytaTor.Data.DbCommandExtension(current.CreateCommand());
		}

		/// <summary>
		/// Makes database (an Oracle schema) the session's current schema.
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
	/// An Oracle connection as the user sees it. Over the stand-in the connection string names the
	/// catalog file: "Data Source=/path/catalog.json;User Id=SCOTT;Password=x".
	/// </summary>
	public class OracleDataConnection : IDataConnection
	{
		private string connectionString;

		public OracleDataConnection(string connectionString, string name, Guid categoryId)
		{
			Id = Guid.NewGuid();
			this.connectionString = connectionString ?? string.Empty;
			CategoryId = categoryId;
			Name = string.IsNullOrEmpty(name) ? DefaultName(this.connectionString) : name;
			ConnectionSupport = new OracleConnectionSupport(this);
		}

		/// <summary>
		/// USER@server, the server being the data source (for the stand-in, the catalog file's name).
		/// </summary>
		private static string DefaultName(string connectionString)
		{
			string source = OracleConnectionStrings.DataSource(connectionString);
			string server = source;
			if (source.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
			{
				server = Path.GetFileNameWithoutExtension(source);
			}
			string user = OracleConnectionStrings.UserId(connectionString).ToUpperInvariant();
			return user.Length > 0 ? user + "@" + server : server;
		}

		public Guid Id { get; private set; }

		public string Name { get; set; }

		public Guid Provider
		{
			get { return Constants.OracleProviderId; }
		}

		public Guid CategoryId { get; set; }

		public string ConnectionString
		{
			get { return connectionString; }
			set
			{
				connectionString = value ?? string.Empty;
				((OracleConnectionSupport)ConnectionSupport).Reset();
			}
		}

		public string DisplayConnectionString
		{
			get { return OracleConnectionStrings.WithoutPassword(connectionString); }
		}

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

		public IDataConnectionSupport ConnectionSupport { get; private set; }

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
