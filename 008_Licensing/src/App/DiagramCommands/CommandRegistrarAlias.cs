// Own code (missing from the first commit): en.CommandRegistrar, which DiagramCommands2 calls as
// qn(target) before it adds its own handler to the same target. It is the program's command
// registrar under its short name (StudioCommands.CommandRegistrar; its only member that takes a
// command target is BindCommandHandlers), so the call is handed on.
namespace en
{
	internal static class CommandRegistrar
	{
		internal static void qn(Devart.Shell.ICommandTarget target)
		{
			StudioCommands.CommandRegistrar.BindCommandHandlers(target);
		}
	}
}
