/*
 * Sets up the database diagram UI and the Documenter command. CreateDiagramToolbar resolves the
 * diagram UI constants from the Oracle provider's container. It then adds the diagram toolbox bar
 * and fills it with tool commands. Each bar is made visible only in the diagram UI context. In a
 * stand-alone IDE it also places New Database Diagram in the File New and Database menus.
 * RegisterDocumenterCommand connects the DocumenterTool command to handlers that forward execution
 * to the Documenter command.
 */
namespace App.DiagramCommands
{
	using System;
	using  System.Windows.Forms;
	using  Devart.SytaTor;
	using  Devart.Shell;
	using  Devart.Shell.Studio;


	internal static class DiagramCommands2
	{
		/// <summary>
		/// Adds the toolbar before its controls and before setting its auto-visibility. The bar
		/// name comes from consts, so consts must already be resolvable in the Oracle provider
		/// container.
		/// </summary>
		public static void CreateDiagramToolbar ()
		{
			DbDiagramUIConsts consts = IocContainerExtentions.Resolve <DbDiagramUIConsts> (
				ServiceManager.GetContainer (Constants.OracleProviderId));

			IUIContextsService uiContextsService = ServiceManager.GetService <IUIContextsService> ();
			ICommandBarService commandBars = ServiceManager.CommandBars;
			commandBars.AddCommandBar (CommandBarType.ToolBox, consts.ToolbarDbDiagram,
				consts.ToolbarDisplayNameDbDiagram, null, 140);
			uiContextsService.SetCommandBarAutoVisibility (consts.ToolbarDbDiagram,
				consts.UIContextDbDiagram);
			// The two New Database Diagram menu entries are added only when the shell runs as a
			// stand-alone IDE.
			if (ServiceManager.Shell.IdeType == IdeType.Stand_Alone)
			{
				commandBars.AddBarControl (CommandBarControlType.Command, "NewDatabaseDiagram",
					consts.GroupDbDiagram, "CRFileNew", 1030);
				commandBars.AddBarControl (CommandBarControlType.Command, "NewDatabaseDiagram",
					consts.GroupDbDiagram, "CRDatabaseMenu", 210);
			}

			commandBars.AddBarControl (CommandBarControlType.Command,
				"SelectTool", consts.GroupDbDiagram, consts.ToolbarDbDiagram, 510);
			commandBars.AddBarControl (CommandBarControlType.Command,
				"TableTool", consts.GroupDbDiagram, consts.ToolbarDbDiagram, 610);
			commandBars.AddBarControl (CommandBarControlType.Command,
				"ViewTool", consts.GroupDbDiagram, consts.ToolbarDbDiagram, 620);
			commandBars.AddBarControl (CommandBarControlType.Command,
				"ProcedureTool", consts.GroupDbDiagram, consts.ToolbarDbDiagram, 630);
			commandBars.AddBarControl (CommandBarControlType.Command,
				"FunctionTool", consts.GroupDbDiagram, consts.ToolbarDbDiagram, 640);
			commandBars.AddBarControl (CommandBarControlType.Command,
				"RelationTool", consts.GroupDbDiagram, consts.ToolbarDbDiagram, 650);
			commandBars.AddBarControl (CommandBarControlType.Command, "VirtualRelationTool",
				consts.GroupDbDiagram, consts.ToolbarDbDiagram, 655);
			commandBars.AddBarControl (CommandBarControlType.Command, "ContainerTool",
				consts.GroupDbDiagram, consts.ToolbarDbDiagram, 660);
			commandBars.AddBarControl (CommandBarControlType.Command,
				"NoteTool", consts.GroupDbDiagram, consts.ToolbarDbDiagram, 670);
			commandBars.AddBarControl (CommandBarControlType.Command,
				"StampTool", consts.GroupDbDiagram, consts.ToolbarDbDiagram, 680);
			commandBars.AddBarControl (CommandBarControlType.Command,
				"ImageTool", consts.GroupDbDiagram, consts.ToolbarDbDiagram, 690);
			commandBars.AddBarControl (CommandBarControlType.Command,
				"ShowComments", consts.GroupDbDiagram, consts.ToolbarDbDiagram, 750);
			// Unlike the other tool controls, ViewVRManager is added under the "Diagram" group
			// rather than consts.GroupDbDiagram.
			commandBars.AddBarControl (CommandBarControlType.Command, "ViewVRManager", "Diagram",
				consts.ToolbarDbDiagram, 850);
			commandBars.AddBarControl (CommandBarControlType.Command,
				"Refresh", consts.GroupDbDiagram, consts.ToolbarDbDiagram, 910);
			commandBars.AddBarControl (CommandBarControlType.Command,
				"StopRefresh", consts.GroupDbDiagram, consts.ToolbarDbDiagram, 920);
			// The Layout bars and the Diagram bar follow the same diagram UI context as the
			// toolbar, so they show only while that context is active.
			uiContextsService.SetCommandBarAutoVisibility ("Layout",
				consts.UIContextDbDiagram);
			uiContextsService.SetCommandBarAutoVisibility ("CRLayoutMenu",
				consts.UIContextDbDiagram);
			uiContextsService.SetCommandBarAutoVisibility ("Diagram", consts.UIContextDbDiagram);
		}

		/// <summary>
		/// The CommandRegistrar call runs for every target. The DocumenterTool handlers are
		/// registered only when the Documenter feature is available.
		/// </summary>
		public static void RegisterDocumenterCommand (ICommandTarget target)
		{
			en.CommandRegistrar.qn (target);
			if (ServiceManager.Features.IsAvailable ("Documenter"))
			{
				target.RegisterCommandHandlers ("DocumenterTool", "Standard", DocumenterTool_Exec, DocumenterTool_Update);
			}
		}

		/// <summary>
		/// Looks up the command "Documenter" in the group "Documenter" and invokes it with no
		/// parameter. If that command is not registered, it throws InvalidOperationException.
		/// </summary>
		private static void DocumenterTool_Exec (ICommand cmd, ref CommandStatus status, object parameter)
		{
			ICommand documenterCmd = ServiceManager.Commands.FindCommand ("Documenter", "Documenter");
			if (documenterCmd == null)
			{
				throw new InvalidOperationException (string.Format ("The command '{0}' was not found.",
					"Documenter"));
			}

			ServiceManager.Commands.InvokeCommand (documenterCmd, null);
		}

		/// <summary>
		/// Always makes the command visible and reports Enabled. It sets cmd.Enabled to true only
		/// when there is no current connection or that connection is not open; otherwise it leaves
		/// Enabled as it is.
		/// </summary>
		private static void DocumenterTool_Update (ICommand cmd, ref CommandStatus status, object parameter)
		{
			cmd.Visible = true;
			IDataConnection connection = SytaTorUtils.GetCurrentConnection (false);
			IDataConnectionSupport connectionSupport = connection != null ? connection.ConnectionSupport : null;
			if (connectionSupport == null || !connectionSupport.IsOpen)
			{
				cmd.Enabled = true;
			}

			status = CommandStatus.Enabled;
		}
	}
}
