using System;
using Devart.Shell;
using Devart.Shell.Actions;

namespace Devart.SytaTor.Documenter
{
	/// <summary>
	/// The base of a provider's documenter module. The shell fills the provider's container from the
	/// module's registrations; the module adds the "Documenter" command, which starts a new
	/// documentation project for the current connection's provider, or for MySQL (else the first
	/// documenter module of the shell) when no connection is current.
	/// </summary>
	public abstract class DocumenterModule : ModuleBase, ICommandTarget
	{
		/// <summary>
		/// Static, so all documenter modules share it. firstCommands records the command service it
		/// was chosen under.
		/// </summary>
		private static DocumenterModule first;
		private static ICommandService firstCommands;
		private readonly CommandTargetHelper commandTargetHelper = new CommandTargetHelper();

		protected DocumenterModule(Guid providerId)
			: base(providerId)
		{
		}

		public override void Attach()
		{
			base.Attach();
			// Every module's Attach passes here, so the command is added only once per command
			// service.
			if (ServiceManager.Commands.FindCommand("Documenter", "Documenter") == null)
			{
				ServiceManager.Commands.AddCommand("Documenter", "Documenter", "Tools", DocumenterSR.DocumenterCommandText, DocumenterSR.DocumenterCommandToolTipText, -1);
			}
			// The MySQL module always takes over. Otherwise the first module attached keeps the
			// role, until a different command service is seen.
			if (first == null || firstCommands != ServiceManager.Commands || ProviderId == Constants.MySqlProviderId)
			{
				first = this;
				firstCommands = ServiceManager.Commands;
			}
			// Every module registers a handler and becomes a target; IsCommandProvider picks the
			// one that answers.
			commandTargetHelper.RegisterCommandHandlers("Documenter", "Documenter", NewDocumentation_Exec, NewDocumentation_Update);
			ServiceManager.Commands.AddCommandTarget(this);
		}

		public string ShortcutContext
		{
			get { return commandTargetHelper.ShortcutContext; }
		}

		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler execHandler, CommandHandler updateHandler)
		{
			commandTargetHelper.RegisterCommandHandlers(commandName, commandGroup, execHandler, updateHandler);
		}

		public override void Detach()
		{
			ServiceManager.Commands.RemoveCommandTarget(this);
			// Until another module attaches, first is null, and with no current connection no
			// module answers.
			if (first == this)
			{
				first = null;
			}
			base.Detach();
		}

		public CommandStatus InvokeCommand(ICommand command, object parameter)
		{
			return IsCommandProvider() ? commandTargetHelper.InvokeCommand(command, parameter) : CommandStatus.NotSupported;
		}

		public CommandStatus UpdateCommand(ICommand command, object parameter)
		{
			return IsCommandProvider() ? commandTargetHelper.UpdateCommand(command, parameter) : CommandStatus.NotSupported;
		}

		private bool IsCommandProvider()
		{
			IDataConnection connection = SytaTorUtils.GetCurrentConnection(false);
			// With a connection, only modules of that connection's provider answer. Without one,
			// only the chosen first module answers.
			return connection == null ? first == this : connection.Provider == ProviderId;
		}

		private void NewDocumentation_Exec(ICommand command, ref CommandStatus status, object parameter)
		{
			// ProviderId is the answering module's, so the new project matches the current
			// connection's provider.
			DocumentActions.New(new DocumentFactory(ProviderId), "ddoc");
			status = CommandStatus.Handled;
		}

		private void NewDocumentation_Update(ICommand command, ref CommandStatus status, object parameter)
		{
			// Always shown and enabled; which module answers was already settled in UpdateCommand.
			command.Visible = true;
			command.Enabled = true;
			status = CommandStatus.Enabled;
		}
	}
}
