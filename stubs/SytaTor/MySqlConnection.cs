// Stand-in for the maker's MySQL provider connection (Devart.SytaTor.MySql data connection and
// Devart.Data.MySql.MySqlConnectionStringBuilder), handed on to MySqlConnector (NuGet, MIT).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.Common.MySql;
using Devart.SytaTor.Utils;

namespace Devart.Data.MySql
{
	/// <summary>
	/// Connection-string builder with the Devart key names (Host, Port, User Id, Password, Database),
	/// kept in MySqlConnector's form.
	/// </summary>
	public class MySqlConnectionStringBuilder : DbConnectionStringBuilder
	{
		public MySqlConnectionStringBuilder()
		{
		}

		public MySqlConnectionStringBuilder(string connectionString)
		{
			ConnectionString = connectionString ?? string.Empty;
		}

		private string Get(params string[] keys)
		{
			foreach (string key in keys)
			{
				object value;
				if (TryGetValue(key, out value) && value != null)
				{
					return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			return null;
		}

		private void Set(string value, params string[] keys)
		{
			foreach (string key in keys)
			{
				Remove(key);
			}
			if (value != null)
			{
				this[keys[0]] = value;
			}
		}

		public string Host
		{
			get { return Get("Host", "Server", "Data Source", "DataSource", "Address", "Addr", "Network Address") ?? "localhost"; }
			set { Set(value, "Host", "Server", "Data Source", "DataSource", "Address", "Addr", "Network Address"); }
		}

		public int Port
		{
			get
			{
				string text = Get("Port");
				int port;
				return text != null && int.TryParse(text, out port) ? port : 3306;
			}
			set { this["Port"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		}

		public string UserId
		{
			get { return Get("User Id", "UserId", "User", "Uid", "Username", "User name") ?? string.Empty; }
			set { Set(value, "User Id", "UserId", "User", "Uid", "Username", "User name"); }
		}

		public string Password
		{
			get { return Get("Password", "Pwd") ?? string.Empty; }
			set { Set(value, "Password", "Pwd"); }
		}

		public string Database
		{
			get { return Get("Database", "Initial Catalog") ?? string.Empty; }
			set { Set(value, "Database", "Initial Catalog"); }
		}

		/// <summary>
		/// The connection string for MySqlConnector: the keys it knows, others (Devart-only such as
		/// Unicode) left out; zero dates read as DateTime.MinValue.
		/// </summary>
		public string ToDriverConnectionString()
		{
			var driver = new MySqlConnector.MySqlConnectionStringBuilder();
			foreach (string key in Keys)
			{
				try
				{
					driver[key] = this[key];
				}
				catch (ArgumentException)
				{
				}
				catch (FormatException)
				{
				}
				catch (NotSupportedException)
				{
				}
			}
			driver.ConvertZeroDateTime = true;
			return driver.ConnectionString;
		}
	}
}

namespace Devart.SytaTor.MySql
{
	using Devart.Data.MySql;

	/// <summary>
	/// The provider side of a MySQL/MariaDB connection: one MySqlConnector connection, used by one
	/// caller at a time (LockIDbConnection), and the server information read from it.
	/// </summary>
	public class MySqlConnectionSupport : IDataConnectionSupport, IDisposable
	{
		private readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);
		private MySqlConnector.MySqlConnection connection;
		private MySqlServerInformation serverInformation;

		public MySqlConnectionSupport(IDataConnection dataConnection)
		{
			DataConnection = dataConnection;
		}

		public IDataConnection DataConnection { get; private set; }

		public Guid Provider
		{
			get { return Constants.MySqlProviderId; }
		}

		public string ConnectionString
		{
			get { return DataConnection.ConnectionString; }
		}

		public string Database
		{
			get
			{
				var current = connection;
				if (current != null && current.State == ConnectionState.Open && !string.IsNullOrEmpty(current.Database))
				{
					return current.Database;
				}
				return new MySqlConnectionStringBuilder(ConnectionString).Database;
			}
		}

		public string ServerVersion
		{
			get { return serverInformation == null ? null : serverInformation.VersionText; }
		}

		public SchemaType SchemaType
		{
			get { return SchemaType.None; }
		}

		public bool IsOpen
		{
			get { return connection != null && connection.State == ConnectionState.Open; }
		}

		/// <summary>
		/// Read from the server when the connection opens (null before).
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
			var builder = new MySqlConnectionStringBuilder(ConnectionString);
			connection = new MySqlConnector.MySqlConnection(builder.ToDriverConnectionString());
			connection.Open();
			using (var command = connection.CreateCommand())
			{
				command.CommandText = "SELECT VERSION(), CURRENT_USER()";
				using (var reader = command.ExecuteReader())
				{
					reader.Read();
					serverInformation = new MySqlServerInformation(reader.GetString(0));
					serverInformation.CurrentUser = reader.IsDBNull(1) ? builder.UserId : reader.GetString(1);
				}
			}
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

		/// <summary>
		/// Errors after which the connection cannot be used: a broken or closed connection.
		/// </summary>
		public bool IsFatalError(Exception exception)
		{
			if (exception == null)
			{
				return false;
			}
			var mySqlException = exception as MySqlConnector.MySqlException ?? exception.InnerException as MySqlConnector.MySqlException;
			if (mySqlException != null)
			{
				return !IsOpen || mySqlException.ErrorCode == MySqlConnector.MySqlErrorCode.UnableToConnectToHost;
			}
			return exception is System.IO.IOException || exception is ObjectDisposedException;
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
			if (connection == null)
			{
				Open();
			}
			return new Devart.SytaTor.Data.DbCommandExtension(connection.CreateCommand());
		}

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
	/// A MySQL/MariaDB connection as the user sees it.
	/// </summary>
	public class MySqlDataConnection : IDataConnection
	{
		private string connectionString;

		public MySqlDataConnection(string connectionString, string name, Guid categoryId)
		{
			Id = Guid.NewGuid();
			this.connectionString = connectionString ?? string.Empty;
			CategoryId = categoryId;
			Name = string.IsNullOrEmpty(name) ? DefaultName(this.connectionString) : name;
			ConnectionSupport = new MySqlConnectionSupport(this);
		}

		private static string DefaultName(string connectionString)
		{
			var builder = new MySqlConnectionStringBuilder(connectionString);
			return builder.Host + (builder.Port != 3306 ? "," + builder.Port : string.Empty);
		}

		public Guid Id { get; private set; }

		public string Name { get; set; }

		public Guid Provider
		{
			get { return Constants.MySqlProviderId; }
		}

		public Guid CategoryId { get; set; }

		public string ConnectionString
		{
			get { return connectionString; }
			set
			{
				connectionString = value ?? string.Empty;
				ConnectionSupport.Close();
			}
		}

		/// <summary>
		/// The connection string without the password.
		/// </summary>
		public string DisplayConnectionString
		{
			get
			{
				var builder = new MySqlConnectionStringBuilder(connectionString);
				builder.Remove("Password");
				builder.Remove("Pwd");
				return builder.ConnectionString;
			}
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
