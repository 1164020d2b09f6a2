// Stand-in for the maker's MySQL provider connection (Devart.SytaTor.MySql data connection and
// Devart.Data.MySql.MySqlConnectionStringBuilder), handed on to MySqlConnector (NuGet, MIT).
using System;
using System.Collections.Generic;
using System.Data.Common;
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
	/// The provider side of a MySQL/MariaDB connection over one MySqlConnector connection; the
	/// server information is read on every open.
	/// </summary>
	public class MySqlConnectionSupport : DataConnectionSupportBase<MySqlConnector.MySqlConnection>
	{
		private MySqlServerInformation serverInformation;

		public MySqlConnectionSupport(IDataConnection dataConnection) : base(dataConnection)
		{
		}

		public override Guid Provider
		{
			get { return Constants.MySqlProviderId; }
		}

		public override string Database
		{
			get
			{
				var current = Connection;
				if (IsOpenConnection(current) && !string.IsNullOrEmpty(current.Database))
				{
					return current.Database;
				}
				return new MySqlConnectionStringBuilder(ConnectionString).Database;
			}
		}

		public override string ServerVersion
		{
			get { return serverInformation == null ? null : serverInformation.VersionText; }
		}

		public override IServerInformation ServerInformation
		{
			get { return serverInformation; }
		}

		protected override MySqlConnector.MySqlConnection CreateConnection()
		{
			return new MySqlConnector.MySqlConnection(new MySqlConnectionStringBuilder(ConnectionString).ToDriverConnectionString());
		}

		protected override void OnOpened(MySqlConnector.MySqlConnection opened)
		{
			using (var command = opened.CreateCommand())
			{
				command.CommandText = "SELECT VERSION(), CURRENT_USER()";
				using (var reader = command.ExecuteReader())
				{
					reader.Read();
					serverInformation = new MySqlServerInformation(reader.GetString(0));
					serverInformation.CurrentUser = reader.IsDBNull(1) ? new MySqlConnectionStringBuilder(ConnectionString).UserId : reader.GetString(1);
				}
			}
		}

		/// <summary>
		/// Errors after which the connection cannot be used: a broken or closed connection.
		/// </summary>
		public override bool IsFatalError(Exception exception)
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
	}

	/// <summary>
	/// A MySQL/MariaDB connection as the user sees it.
	/// </summary>
	public class MySqlDataConnection : DataConnectionBase
	{
		public MySqlDataConnection(string connectionString, string name, Guid categoryId) : base(connectionString, name, categoryId)
		{
			ConnectionSupport = new MySqlConnectionSupport(this);
		}

		protected override string DefaultName(string connectionString)
		{
			var builder = new MySqlConnectionStringBuilder(connectionString);
			return builder.Host + (builder.Port != 3306 ? "," + builder.Port : string.Empty);
		}

		protected override void OnConnectionStringChanged()
		{
			ConnectionSupport.Close();
		}

		public override Guid Provider
		{
			get { return Constants.MySqlProviderId; }
		}

		public override string DisplayConnectionString
		{
			get
			{
				var builder = new MySqlConnectionStringBuilder(ConnectionString);
				builder.Remove("Password");
				builder.Remove("Pwd");
				return builder.ConnectionString;
			}
		}
	}
}
