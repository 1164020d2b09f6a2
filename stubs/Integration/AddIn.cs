// Stand-in for the maker's add-in framework (Devart.SytaTor.Integration and .Interfaces): the shell an
// add-in runs inside another host program (a Visual-Studio-style host such as SQL Server Management
// Studio), the module the host loads to make that shell, and the host's Object Explorer services the
// add-in adds its menu items to. Also the one type of the host's automation model the add-in names
// (EnvDTE80.DTE2). No host program runs here: nothing loads an integration module.
using System;
using System.Drawing;
using Devart.Shell;
using Devart.SytaTor.Integration.Interfaces;

namespace EnvDTE80
{
	/// <summary>
	/// The host's automation object (Visual Studio's DTE2), handed to the add-in shell.
	/// </summary>
	public interface DTE2
	{
	}
}

namespace Devart.SytaTor.Integration.Interfaces
{
	/// <summary>
	/// The services the host offers to an integration module.
	/// </summary>
	public interface IIntegratedServiceProvider
	{
		T GetService<T>() where T : class;
	}

	/// <summary>
	/// The kinds of Object Explorer node a menu item can be added to.
	/// </summary>
	public enum NodeType
	{
		Server,
		Database,
	}

	/// <summary>
	/// A node of the host's Object Explorer: the server connection and database it stands for.
	/// </summary>
	public interface IExplorerNode
	{
		string ConnectionString { get; }

		/// <summary>
		/// The database of the node; null on a server node.
		/// </summary>
		string DatabaseName { get; }
	}

	/// <summary>
	/// The host's Object Explorer, as a service of the add-in shell's container.
	/// </summary>
	public interface IExplorerService
	{
	}

	/// <summary>
	/// Reads the Object Explorer's state.
	/// </summary>
	public interface IObjectExplorerHelper
	{
		/// <summary>
		/// The selected node; null when none is selected.
		/// </summary>
		IExplorerNode GetSelectedNode();
	}

	/// <summary>
	/// Adds items to the context menus of Object Explorer nodes.
	/// </summary>
	public interface IObjectExplorerMenuHandler
	{
		/// <summary>
		/// Adds an item to the context menu of every node of the kind; parent null puts it at the
		/// top level. Returns the item, to add sub-items to.
		/// </summary>
		object AddMenuItem(string text, Image image, NodeType nodeType, object parent);

		/// <summary>
		/// Adds a sub-item that runs the shell command.
		/// </summary>
		void AddSubMenuItem(object menuItem, ICommand command);

		/// <summary>
		/// Shows the added items in the host from now on.
		/// </summary>
		void Start();
	}
}

namespace Devart.SytaTor.Integration
{
	/// <summary>
	/// What an add-in gives its shell: its product information and the host's automation object.
	/// </summary>
	public class AddInInitParameters : ShellInitParameters
	{
		public AddInInitParameters(IProductInfo productInfo, EnvDTE80.DTE2 dte)
			: base(productInfo)
		{
			Dte = dte;
		}

		public EnvDTE80.DTE2 Dte { get; }
	}

	/// <summary>
	/// The shell of an add-in: the Studio shell's services (commands, images, features) inside
	/// another host program.
	/// </summary>
	public abstract class AddInShell : ShellBase
	{
		protected AddInShell(AddInInitParameters initParameters)
			: base(initParameters)
		{
		}
	}

	/// <summary>
	/// Maps the host's command ids to the add-in shell's commands.
	/// </summary>
	public class CommandMap
	{
	}

	/// <summary>
	/// The class a host program loads for an add-in: it makes the add-in's shell and maps the host's
	/// commands to it.
	/// </summary>
	public abstract class IntegrationModuleBase
	{
		protected abstract ShellBase CreateShell(IIntegratedServiceProvider serviceProvider);

		protected abstract void FillCommandMap(CommandMap commandMap);
	}
}
