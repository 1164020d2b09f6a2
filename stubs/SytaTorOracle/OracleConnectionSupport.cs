// Stand-in for the maker's Oracle provider connection (Devart.SytaTor.Oracle data connection and
// connection support), over the Oracle server stand-in Devart.Data.Oracle.OracleConnection in
// stubs/Oracle (which answers from a catalog file: "Data Source=/path/catalog.json;User Id=SCOTT").
// On open it reads the server version, the session's user, whether the session has the DBA role
// (SELECT ROLE FROM SESSION_ROLES WHERE ROLE = :role, role = DBA) and the container id.
using System;
using System.Data.Common;
using System.IO;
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
	/// The provider side of an Oracle connection over one Devart.Data.Oracle connection; the server
	/// information is read on the first open.
	/// </summary>
	public class OracleConnectionSupport : DataConnectionSupportBase<OracleConnection>
	{
		private OracleServerInformation serverInformation;

		public OracleConnectionSupport(IDataConnection dataConnection) : base(dataConnection)
		{
		}

		public override Guid Provider
		{
			get { return Constants.OracleProviderId; }
		}

		/// <summary>
		/// The current schema (the user's schema until changed).
		/// </summary>
		public override string Database
		{
			get
			{
				OracleConnection current = Connection;
				if (IsOpenConnection(current))
				{
					return current.Database;
				}
				string user = OracleConnectionStrings.UserId(ConnectionString);
				return user.Length > 1 && user[0] == '"' && user[user.Length - 1] == '"' ? user.Substring(1, user.Length - 2) : user.ToUpperInvariant();
			}
		}

		public override string ServerVersion
		{
			get { return serverInformation == null ? null : serverInformation.ServerVersion; }
		}

		/// <summary>
		/// Read when the connection opens (null before).
		/// </summary>
		public override IServerInformation ServerInformation
		{
			get { return serverInformation; }
		}

		protected override OracleConnection CreateConnection()
		{
			return new OracleConnection(ConnectionString);
		}

		protected override void OnOpened(OracleConnection opened)
		{
			if (serverInformation == null)
			{
				serverInformation = ReadServerInformation(opened);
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

		/// <summary>
		/// Forgets the server information, so the next open reads it again (the connection string
		/// changed).
		/// </summary>
		internal void Reset()
		{
			Close();
			serverInformation = null;
		}

		/// <summary>
		/// Errors after which the connection cannot be used: a missing catalog (ORA-12154) or a
		/// closed connection.
		/// </summary>
		public override bool IsFatalError(Exception exception)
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
	}

	/// <summary>
	/// An Oracle connection as the user sees it. Over the stand-in the connection string names the
	/// catalog file: "Data Source=/path/catalog.json;User Id=SCOTT;Password=x".
	/// </summary>
	public class OracleDataConnection : DataConnectionBase
	{
		public OracleDataConnection(string connectionString, string name, Guid categoryId) : base(connectionString, name, categoryId)
		{
			ConnectionSupport = new OracleConnectionSupport(this);
		}

		/// <summary>
		/// USER@server, the server being the data source (for the stand-in, the catalog file's name).
		/// </summary>
		protected override string DefaultName(string connectionString)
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

		protected override void OnConnectionStringChanged()
		{
			((OracleConnectionSupport)ConnectionSupport).Reset();
		}

		public override Guid Provider
		{
			get { return Constants.OracleProviderId; }
		}

		public override string DisplayConnectionString
		{
			get { return OracleConnectionStrings.WithoutPassword(ConnectionString); }
		}
	}
}
