// Own code (missing from the first commit): dd.StartupAction, what the Studio does when its main
// window is idle first (option Shell/StartupAction; App.ShellOptions.ShellOptionGroup gives the
// default StartPage). The members are the values MainShell.OnFirstIdle and StudioSettingsController
// test for.
namespace dd
{
	internal enum StartupAction
	{
		/// <summary>
		/// Show the Start Page.
		/// </summary>
		StartPage,

		/// <summary>
		/// Do nothing.
		/// </summary>
		None,

		/// <summary>
		/// Open the most recent project (command "RecentProject0" of group "Project").
		/// </summary>
		LastProject,

		/// <summary>
		/// Open a new SQL document (command "NewSql" of group "Standard").
		/// </summary>
		NewSqlDocument,

		/// <summary>
		/// Open a new query (command "NewQuery" of group "Standard").
		/// </summary>
		NewQuery,

		/// <summary>
		/// Start a data comparison (command "DataComparison" of the compare command group).
		/// </summary>
		DataCompare,

		/// <summary>
		/// Start a schema comparison (command "SchemaComparison" of the compare command group).
		/// </summary>
		DatabaseComparison,
	}
}
