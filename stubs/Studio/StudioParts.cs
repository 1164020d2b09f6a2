// Stand-in for parts of the maker's Studio (Devart.SytaTor) that the Studio main window (008
// App.Studio.MainShell, StudioSettingsController) and its command registrar
// (StudioCommands.CommandRegistrar) name: the well-known tool windows, the module ids, the
// resource strings StudioSR and SR (plain English), the update helper and the SQL document contract.
using System;
using Devart.Shell;

namespace Devart.SytaTor
{
	/// <summary>
	/// The Studio's well-known tool windows; the same ids as the shell's own (ShellToolWindows), so
	/// that the Start Page the Studio shell registers is the one the Studio looks for.
	/// </summary>
	public static class ToolWindows
	{
		public static readonly Guid StartPage = ShellToolWindows.StartPage;

		/// <summary>
		/// The Database Explorer; no module of this program registers it.
		/// </summary>
		public static readonly Guid Explorer = ShellToolWindows.Explorer;
	}

	/// <summary>
	/// Ids of the Studio's common modules.
	/// </summary>
	public static class CommonModules
	{
		/// <summary>
		/// The projects module (project files and their recent list); no module of this program
		/// has this id, so ServiceManager.Modules.IsModuleRegistered tells that it is absent.
		/// </summary>
		public static readonly Guid ProjectsGuid = new Guid("4C1B2D7E-93A5-4F60-8E1D-0B6A5C3F2E71");
	}

	/// <summary>
	/// The Studio's resource strings.
	/// </summary>
	public static class StudioSR
	{
		public static string NewObjectCmdText
		{
			get { return "New Object..."; }
		}

		public static string NewObjectCmdToolTip
		{
			get { return "Create a new database object"; }
		}

		public static string ConnectionRequired
		{
			get { return "A database connection is required. Do you want to create one?"; }
		}

		public static string NewSqlEditorCmdText2
		{
			get { return "New SQL"; }
		}

		public static string NewSqlEditorCmdToolTip
		{
			get { return "Open a new SQL document for the current connection"; }
		}

		public static string NewQueryBuilderToolCmdTooltip
		{
			get { return "Open a new query in the Query Builder"; }
		}

		public static string Standard
		{
			get { return "Standard"; }
		}

		public static string DatabaseBar_DisplayName
		{
			get { return "Database"; }
		}
	}

	/// <summary>
	/// The data layer's resource strings.
	/// </summary>
	public static partial class SR
	{
		public static string NewObjectNewCmdText
		{
			get { return "New Database Object..."; }
		}

		public static string NewObjectNewCmdToolTip
		{
			get { return "Create a new database object"; }
		}

		public static string NewQueryBuilderNewCmdText
		{
			get { return "New Query"; }
		}
	}

	/// <summary>
	/// The Studio's application-update helper. This installation has no update service, so no
	/// check for updates is ever running.
	/// </summary>
	public static class UpdateHelper
	{
		public static bool CheckUpdatesStarted
		{
			get { return false; }
		}
	}

	/// <summary>
	/// A SQL document: the connection and database it runs its text against.
	/// </summary>
	public interface ISqlDocument
	{
		IDataConnectionSupport ConnectionSupport { get; set; }

		string DatabaseName { get; set; }
	}
}
