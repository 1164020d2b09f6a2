/*
 * Adds command items to the shared command bar service at startup, each registration attaching a
 * named command and category to one target bar, so the same command can show up in more than one
 * place.
 */
using Devart.Shell;

namespace App.Shell
{
    internal class CommandBarSetup
    {
        public static void RegisterCommandBars()
        {
            Devart.Shell.ICommandBarService commandBars = Devart.Shell.ServiceManager.CommandBars;
            commandBars.AddBarControl(CommandBarControlType.Item, "NewSql", "Standard", "CRFileMenu", 310, null, 0);
            commandBars.AddBarControl(CommandBarControlType.Item, "ExecutionOptions", "Document", "PopupCodeEditor", 3600, null, 0);
            commandBars.AddBarControl(CommandBarControlType.Item, "ExecuteScript", "ScriptExecution", "CRDatabaseMenu", 3020, null, 0);
            // The script-execution command is registered again here for a toolbar, and this call
            // passes a begin-group flag while omitting the last argument.
            commandBars.AddBarControl(CommandBarControlType.Item, "ExecuteScript", "ScriptExecution", "ToolbarStandard", 600, CommandBarItemFlags.BeginGroup);
        }
    }
}
