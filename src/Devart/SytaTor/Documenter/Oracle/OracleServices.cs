using Devart.Shell;
using Devart.SytaTor.Documenter.CommadLineSettingsEditor;
using Devart.SytaTor.Documenter.ConsoleMode;

namespace Devart.SytaTor.Documenter.Oracle
{
	/// <summary>
	/// The Oracle documenter's view-model factory: the factory written out as the global
	/// ViewModelFactory (src/ViewModelFactory.cs), under the name the registration uses.
	/// </summary>
	internal class OracleViewModelFactory : ViewModelFactory
	{
	}

	/// <summary>
	/// Tells whether the documenter can document the server of an Oracle connection: the
	/// dictionary queries are written for Oracle 9i Release 2 (9.2.0.6) and later.
	/// </summary>
	internal class OracleConnectionController : IConnectionController
	{
		public const int MinimalServerVersion = 92060;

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

	/// <summary>
	/// Fills the selection-tree node of a described schema as for any database: one folder per
	/// object group (Tables, Views, Packages, Sequences ...) with a node per object.
	/// </summary>
	internal class OracleDatabaseTreeBuilder : DatabaseTreeBuilding.DatabaseTreeBuilder
	{
	}

	/// <summary>
	/// The editor of the documenter's command line for Oracle projects: the documenter's own
	/// ("document" with its attributes).
	/// </summary>
	internal class OracleDocumenterCmdEditorBuilder : DocumenterCmdEditorBuilder
	{
		public OracleDocumenterCmdEditorBuilder(IIocContainer container, DocumenterCommandLineParameters parameters)
			: base(container, parameters)
		{
		}
	}
}
