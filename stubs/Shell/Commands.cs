// Stand-in for the maker's Studio shell command system (Devart.Shell): commands, command targets
// and their handlers, command filters, command bars (menus and toolbars), standard command ids
// and feature markers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Devart.Shell
{
	/// <summary>
	/// What a command target did with a command. NotSupported passes the command on to the next
	/// target; any other value ends the routing.
	/// </summary>
	public enum CommandStatus
	{
		NotSupported,
		Supported,
		Enabled,
		Handled,
	}

	public enum CommandBehaviour
	{
		None,
		RegardLicenseState,
	}

	public interface ICommand
	{
		string Name { get; }

		string Group { get; }

		string Category { get; }

		string Text { get; set; }

		string ToolTip { get; set; }

		int ImageIndex { get; }

		CommandBehaviour Behaviour { get; }

		bool Visible { get; set; }

		bool Enabled { get; set; }

		bool Checked { get; set; }
	}

	public delegate void CommandHandler(ICommand command, ref CommandStatus status, object parameter);

	public interface ICommandTarget
	{
		string ShortcutContext { get; }

		CommandStatus InvokeCommand(ICommand command, object parameter);

		CommandStatus UpdateCommand(ICommand command, object parameter);

		void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler execHandler, CommandHandler updateHandler);
	}

	/// <summary>
	/// Keeps exec and update handlers by command name and group, for a class that is a command
	/// target. With an exec handler and no update handler the command is visible and enabled.
	/// </summary>
	public class CommandTargetHelper : ICommandTarget
	{
		private sealed class Handlers
		{
			public CommandHandler Exec;
			public CommandHandler Update;
		}

		private readonly Dictionary<string, Handlers> handlers = new Dictionary<string, Handlers>(StringComparer.OrdinalIgnoreCase);

		public string ShortcutContext
		{
			get { return null; }
		}

		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler execHandler, CommandHandler updateHandler)
		{
			handlers[Key(commandName, commandGroup)] = new Handlers { Exec = execHandler, Update = updateHandler };
		}

		public void UnregisterCommandHandlers(string commandName, string commandGroup)
		{
			handlers.Remove(Key(commandName, commandGroup));
		}

		public bool HasHandlers(string commandName, string commandGroup)
		{
			return handlers.ContainsKey(Key(commandName, commandGroup));
		}

		public CommandStatus InvokeCommand(ICommand command, object parameter)
		{
			Handlers h;
			if (command == null || !handlers.TryGetValue(Key(command.Name, command.Group), out h) || h.Exec == null)
			{
				return CommandStatus.NotSupported;
			}
			CommandStatus status = CommandStatus.Enabled;
			h.Exec(command, ref status, parameter);
			return status;
		}

		public CommandStatus UpdateCommand(ICommand command, object parameter)
		{
			Handlers h;
			if (command == null || !handlers.TryGetValue(Key(command.Name, command.Group), out h))
			{
				return CommandStatus.NotSupported;
			}
			CommandStatus status = CommandStatus.Enabled;
			if (h.Update == null)
			{
				command.Visible = true;
				command.Enabled = h.Exec != null;
				return status;
			}
			h.Update(command, ref status, parameter);
			return status;
		}

		private static string Key(string name, string group)
		{
			return (group ?? string.Empty) + "\u0001" + (name ?? string.Empty);
		}
	}

	public interface IFilterCommands
	{
		/// <summary>
		/// A filter sees every command before any other target.
		/// </summary>
		void AddCommandsFilter(ICommandTarget filter);

		void RemoveCommandsFilter(ICommandTarget filter);
	}

	public interface ICommandService
	{
		IList<ICommand> Commands { get; }

		void RegisterCommandGroup(string group, Guid moduleId);

		ICommand AddCommand(string name, string group, string category, string text, string toolTip, int imageIndex);

		ICommand AddCommand(string name, string group, string category, string text, string toolTip, int imageIndex, CommandBehaviour behaviour);

		ICommand FindCommand(string name, string group);

		/// <summary>
		/// Adds a target that handles commands after the filters and the active document.
		/// </summary>
		void AddCommandTarget(ICommandTarget target);

		void RemoveCommandTarget(ICommandTarget target);

		CommandStatus UpdateCommand(ICommand command, object parameter);

		CommandStatus InvokeCommand(ICommand command, object parameter);

		CommandStatus InvokeCommand(string name, string group, object parameter);
	}

	/// <summary>
	/// The registered commands and the routing of update and invoke: filters first, then the active
	/// document when it is a command target, then the other targets (the shell, modules).
	/// </summary>
	public class CommandService : ICommandService, IFilterCommands
	{
		private sealed class Command : ICommand
		{
			public string Name { get; set; }

			public string Group { get; set; }

			public string Category { get; set; }

			public string Text { get; set; }

			public string ToolTip { get; set; }

			public int ImageIndex { get; set; }

			public CommandBehaviour Behaviour { get; set; }

			public bool Visible { get; set; }

			public bool Enabled { get; set; }

			public bool Checked { get; set; }

			public override string ToString()
			{
				return Group + "." + Name;
			}
		}

		private readonly List<ICommand> commands = new List<ICommand>();
		private readonly Dictionary<string, Guid> groups = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);
		private readonly List<ICommandTarget> filters = new List<ICommandTarget>();
		private readonly List<ICommandTarget> targets = new List<ICommandTarget>();

		public IList<ICommand> Commands
		{
			get { return commands.ToArray(); }
		}

		public IDictionary<string, Guid> Groups
		{
			get { return groups; }
		}

		public void RegisterCommandGroup(string group, Guid moduleId)
		{
			groups[group] = moduleId;
		}

		public ICommand AddCommand(string name, string group, string category, string text, string toolTip, int imageIndex)
		{
			return AddCommand(name, group, category, text, toolTip, imageIndex, CommandBehaviour.None);
		}

		public ICommand AddCommand(string name, string group, string category, string text, string toolTip, int imageIndex, CommandBehaviour behaviour)
		{
			ICommand existing = FindCommand(name, group);
			if (existing != null)
			{
				return existing;
			}
			var command = new Command
			{
				Name = name,
				Group = group,
				Category = category,
				Text = text,
				ToolTip = toolTip,
				ImageIndex = imageIndex,
				Behaviour = behaviour,
				Visible = true,
				Enabled = true,
			};
			commands.Add(command);
			if (group != null && !groups.ContainsKey(group))
			{
				groups[group] = Guid.Empty;
			}
			return command;
		}

		public ICommand FindCommand(string name, string group)
		{
			return commands.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) && string.Equals(c.Group, group, StringComparison.OrdinalIgnoreCase));
		}

		public void AddCommandsFilter(ICommandTarget filter)
		{
			if (filter != null && !filters.Contains(filter))
			{
				filters.Add(filter);
			}
		}

		public void RemoveCommandsFilter(ICommandTarget filter)
		{
			filters.Remove(filter);
		}

		public void AddCommandTarget(ICommandTarget target)
		{
			if (target != null && !targets.Contains(target))
			{
				targets.Add(target);
			}
		}

		public void RemoveCommandTarget(ICommandTarget target)
		{
			targets.Remove(target);
		}

		private IEnumerable<ICommandTarget> Route()
		{
			foreach (ICommandTarget filter in filters.ToArray())
			{
				yield return filter;
			}
			var document = ServiceManager.Documents?.ActiveDocument as ICommandTarget;
			if (document != null)
			{
				yield return document;
			}
			foreach (ICommandTarget target in targets.ToArray())
			{
				yield return target;
			}
		}

		/// <summary>
		/// Asks the targets in order for the command's state; a command no target handles is
		/// disabled.
		/// </summary>
		public CommandStatus UpdateCommand(ICommand command, object parameter)
		{
			if (command == null)
			{
				return CommandStatus.NotSupported;
			}
			foreach (ICommandTarget target in Route())
			{
				CommandStatus status = target.UpdateCommand(command, parameter);
				if (status != CommandStatus.NotSupported)
				{
					return status;
				}
			}
			command.Enabled = false;
			return CommandStatus.NotSupported;
		}

		public CommandStatus InvokeCommand(ICommand command, object parameter)
		{
			if (command == null)
			{
				return CommandStatus.NotSupported;
			}
			foreach (ICommandTarget target in Route())
			{
				CommandStatus status = target.InvokeCommand(command, parameter);
				if (status != CommandStatus.NotSupported)
				{
					return status;
				}
			}
			Tracer.WriteInfoLine("Command {0}.{1} has no handler.", command.Group, command.Name);
			return CommandStatus.NotSupported;
		}

		public CommandStatus InvokeCommand(string name, string group, object parameter)
		{
			ICommand command = FindCommand(name, group);
			if (command == null)
			{
				Tracer.WriteInfoLine("Command {0}.{1} is not registered.", group, name);
				return CommandStatus.NotSupported;
			}
			return InvokeCommand(command, parameter);
		}
	}

	public enum CommandBarType
	{
		MainMenu,
		ToolBar,
		Context,
		Ribbon,
		ToolBox,
	}

	public enum CommandBarControlType
	{
		Button,
		Command,
		Item,
		SubItem,
		List,
		Control,
	}

	[Flags]
	public enum CommandBarItemFlags
	{
		None = 0,
		BeginGroup = 1,
		Separator = 2,
	}

	public sealed class CommandBar
	{
		public CommandBarType Type { get; set; }

		public string Name { get; set; }

		public string DisplayName { get; set; }

		public string ParentName { get; set; }

		public int Position { get; set; }

		public bool Visible { get; set; }

		/// <summary>
		/// The command whose popup this bar is, if any.
		/// </summary>
		public string CommandName { get; set; }

		public string CommandGroup { get; set; }

		public Guid ModuleId { get; set; }
	}

	public sealed class CommandBarControl
	{
		public CommandBarControlType Type { get; set; }

		public string CommandName { get; set; }

		public string CommandGroup { get; set; }

		/// <summary>
		/// The bar the control is placed on.
		/// </summary>
		public string BarName { get; set; }

		public int Position { get; set; }

		/// <summary>
		/// For sub-items, the bar shown as the popup; for list and custom controls, the control.
		/// </summary>
		public string ControlName { get; set; }

		public CommandBarItemFlags Flags { get; set; }
	}

	public interface ICommandBarService
	{
		IList<CommandBar> Bars { get; }

		IList<CommandBarControl> Controls { get; }

		CommandBar AddCommandBar(CommandBarType type, string name, string displayName, string parentName, int position);

		CommandBar AddCommandBar(CommandBarType type, string name, string displayName, string parentName, int position, bool visible);

		CommandBar AddCommandBar(CommandBarType type, string name, string displayName, string parentName, int position, bool visible, string commandName, string commandGroup, Guid moduleId);

		CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barName, int position);

		CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barName, int position, string controlName);

		CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barName, int position, CommandBarItemFlags flags);

		CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barName, int position, string controlName, CommandBarItemFlags flags);

		CommandBar FindBar(string name);

		IList<CommandBarControl> GetControls(string barName);
	}

	/// <summary>
	/// The bars and the controls placed on them, by name; a control may name a bar that is added
	/// later. The main window builds its menus from them.
	/// </summary>
	public class CommandBarService : ICommandBarService
	{
		private readonly List<CommandBar> bars = new List<CommandBar>();
		private readonly List<CommandBarControl> controls = new List<CommandBarControl>();

		public IList<CommandBar> Bars
		{
			get { return bars.ToArray(); }
		}

		public IList<CommandBarControl> Controls
		{
			get { return controls.ToArray(); }
		}

		public CommandBar AddCommandBar(CommandBarType type, string name, string displayName, string parentName, int position)
		{
			return AddCommandBar(type, name, displayName, parentName, position, true, null, null, Guid.Empty);
		}

		public CommandBar AddCommandBar(CommandBarType type, string name, string displayName, string parentName, int position, bool visible)
		{
			return AddCommandBar(type, name, displayName, parentName, position, visible, null, null, Guid.Empty);
		}

		public CommandBar AddCommandBar(CommandBarType type, string name, string displayName, string parentName, int position, bool visible, string commandName, string commandGroup, Guid moduleId)
		{
			CommandBar bar = FindBar(name);
			if (bar == null)
			{
				bar = new CommandBar { Name = name };
				bars.Add(bar);
			}
			bar.Type = type;
			bar.DisplayName = displayName;
			bar.ParentName = parentName;
			bar.Position = position;
			bar.Visible = visible;
			bar.CommandName = commandName;
			bar.CommandGroup = commandGroup;
			bar.ModuleId = moduleId;
			return bar;
		}

		public CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barName, int position)
		{
			return AddBarControl(type, commandName, commandGroup, barName, position, null, CommandBarItemFlags.None);
		}

		public CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barName, int position, string controlName)
		{
			return AddBarControl(type, commandName, commandGroup, barName, position, controlName, CommandBarItemFlags.None);
		}

		public CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barName, int position, CommandBarItemFlags flags)
		{
			return AddBarControl(type, commandName, commandGroup, barName, position, null, flags);
		}

		public CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barName, int position, string controlName, CommandBarItemFlags flags)
		{
			var control = new CommandBarControl
			{
				Type = type,
				CommandName = commandName,
				CommandGroup = commandGroup,
				BarName = barName,
				Position = position,
				ControlName = controlName,
				Flags = flags,
			};
			controls.Add(control);
			return control;
		}

		public CommandBar FindBar(string name)
		{
			return bars.FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public IList<CommandBarControl> GetControls(string barName)
		{
			return controls.Where(c => string.Equals(c.BarName, barName, StringComparison.OrdinalIgnoreCase)).OrderBy(c => c.Position).ToList();
		}
	}

	public interface IShortcutRegistrator
	{
		void RegisterShortcut(string commandName, string commandGroup, Keys keys, string context);
	}

	public static class ShellConstants
	{
		/// <summary>
		/// The module id of the shell itself, owner of the standard command groups.
		/// </summary>
		public static readonly Guid ModuleIdShell = new Guid("6F1E3A52-7C0B-4D59-9E1A-2B8C4D5E6F70");
	}

	/// <summary>
	/// Names of the shell's standard commands and bars.
	/// </summary>
	public static class StandardIdNames
	{
		public const string ActivityPauseUpdate = "ActivityPauseUpdate";
		public const string ActivityRunUpdate = "ActivityRunUpdate";
		public const string BarDatabase = "BarDatabase";
		public const string BarDebugger = "BarDebugger";
		public const string BarFile = "BarFile";
		public const string BarFileMru = "BarFileMru";
		public const string BarFileNew = "BarFileNew";
		public const string BarHelp = "BarHelp";
		public const string BarProcessManager = "BarProcessManager";
		public const string BarSearch = "BarSearch";
		public const string BarTable = "BarTable";
		public const string BarView = "BarView";
		public const string BarWindow = "BarWindow";
		public const string ConnectionCmdGroup = "ConnectionCmdGroup";
		public const string ConnectionConnect = "ConnectionConnect";
		public const string ConnectionDisconnect = "ConnectionDisconnect";
		public const string ConnectionNewQueryBuilder = "ConnectionNewQueryBuilder";
		public const string ConnectionNewSqlEditor = "ConnectionNewSqlEditor";
		public const string DatabaseBackup = "DatabaseBackup";
		public const string DatabaseCommandCmpGroup = "DatabaseCommandCmpGroup";
		public const string DatabaseMenuDb = "DatabaseMenuDb";
		public const string DatabaseServer = "DatabaseServer";
		public const string NewQueryBuilder = "NewQueryBuilder";
		public const string ToolsCustomizeIde = "ToolsCustomizeIde";
		public const string ToolsOptions = "ToolsOptions";
		public const string ViewAbout = "ViewAbout";
		public const string ViewActivate = "ViewActivate";
		public const string ViewApplicationUpdate = "ViewApplicationUpdate";
	}

	/// <summary>
	/// Feature names that mark parts of the product; a feature is on when the shell or the program
	/// adds it.
	/// </summary>
	public static class FeatureMarkers
	{
		public static class Other
		{
			public const string VisualQueryBuilder = "VisualQueryBuilder";
			public const string Monitor = "Monitor";
			public const string BackupRestore = "BackupRestore";
			public const string DataGenerator = "DataGenerator";
			public const string CompareTools = "CompareTools";
			public const string ApplicationUpdate = "ApplicationUpdate";
			public const string ActivationDialog = "ActivationDialog";
		}

		public static class Database
		{
			public static class Object
			{
				public const string Table = "DatabaseObjectTable";
			}

			public static class Document
			{
				public const string Sql = "SqlDocument";
				public const string VisualQueryBuilder = "VisualQueryBuilderDocument";
			}
		}
	}
}
