using Devart.SytaTor;
using Devart.SytaTor.Documenter;

namespace ConnectionControlling
{
	/// <summary>
	/// Tells whether the documenter can document the server of a MySQL connection: it reads the
	/// metadata from INFORMATION_SCHEMA, which MySQL and MariaDB have from version 5.0.
	/// </summary>
	internal class MySqlConnectionController : IConnectionController
	{
		public const int MinimalServerVersion = 50000;

		/// <summary>
		/// An open connection is judged by the version its server reports; a connection not open
		/// yet cannot be judged and counts as supported.
		/// </summary>
		public bool IsSupported(IDataConnection connection)
		{
			IDataConnectionSupport support = connection == null ? null : connection.ConnectionSupport;
			return IsSupportedServer(support == null ? null : support.ServerInformation);
		}

		public static bool IsSupportedServer(IServerInformation serverInformation)
		{
			return serverInformation == null || serverInformation.ServerVersionNumber >= MinimalServerVersion;
		}
	}
}
