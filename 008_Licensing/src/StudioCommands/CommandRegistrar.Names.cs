// Own code (missing from the first commit): the constants of the partial class
// StudioCommands.CommandRegistrar that CommandRegistrar.cs uses and no file defines: the command
// group and category of the program's connection commands, and the names of the bars and bar
// controls it places them on. The values are plain names chosen here.
namespace StudioCommands
{
	internal partial class CommandRegistrar
	{
		/// <summary>
		/// The command group of the connection commands (new SQL document, new query builder).
		/// </summary>
		internal const string MySqlToolbarName = "MySqlToolbar";

		/// <summary>
		/// The category (main-window menu) the connection commands are listed under.
		/// </summary>
		internal const string CommandCategoryName = "Database";

		internal const string MainMenuName = "MainMenu";

		internal const string MenuBarName = "MenuBar";

		internal const string CommandBarTableName = "Table";

		internal const string CommandBarGeneratorName = "Generator";

		internal const string CommandBarDatabaseName = "DatabaseBar";

		internal const string DatabaseBarParentName = MainMenuName;

		internal const string CommandBarFileMruName = "FileMru";

		internal const string RunUpdateControlName = "RunUpdate";

		internal const string PauseUpdateControlName = "PauseUpdate";
	}
}
