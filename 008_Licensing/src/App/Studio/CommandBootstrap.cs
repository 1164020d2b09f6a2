// Own code (missing from the first commit): cw.CommandBootstrap, which MainShell calls in
// InitializeCommands (pj()) and RegisterCommandHandlers (pk(this)). It is the program's command
// registrar under its short name: StudioCommands.CommandRegistrar has exactly these two jobs with the
// same shapes (RegisterCommands(), BindCommandHandlers(ICommandTarget)), so the calls are handed on.
namespace cw
{
	internal static class CommandBootstrap
	{
		/// <summary>
		/// Registers the program's commands and places them on the menus and bars.
		/// </summary>
		internal static void pj()
		{
			StudioCommands.CommandRegistrar.RegisterCommands();
		}

		/// <summary>
		/// Binds the handlers of the program's commands to a command target (the main shell).
		/// </summary>
		internal static void pk(Devart.Shell.ICommandTarget target)
		{
			StudioCommands.CommandRegistrar.BindCommandHandlers(target);
		}
	}
}
