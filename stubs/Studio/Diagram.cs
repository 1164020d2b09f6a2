// Stand-in for the maker's database diagram contracts (Devart.SytaTor: DbDiagramUIConsts,
// IUIContextsService) and its container helper (IocContainerExtentions), as 008's
// App.DiagramCommands.DiagramCommands2 calls them. The database diagram is a tool of its own and
// not part of this program; nothing here draws diagrams.
using System;
using Devart.Shell;

namespace Devart.SytaTor
{
	/// <summary>
	/// The names the database diagram's commands and bars go by.
	/// </summary>
	public class DbDiagramUIConsts
	{
		public string ToolbarDbDiagram
		{
			get { return "DbDiagram"; }
		}

		public string ToolbarDisplayNameDbDiagram
		{
			get { return "Database Diagram"; }
		}

		public string GroupDbDiagram
		{
			get { return "DbDiagram"; }
		}

		/// <summary>
		/// The UI context that is active while a diagram document is.
		/// </summary>
		public Guid UIContextDbDiagram
		{
			get { return new Guid("9B0E4F1A-2C37-4D85-A6E9-13F7C2B8D054"); }
		}
	}

	/// <summary>
	/// Shows command bars only while a UI context is active.
	/// </summary>
	public interface IUIContextsService
	{
		void SetCommandBarAutoVisibility(string barName, Guid context);
	}

	public static class IocContainerExtentions
	{
		/// <summary>
		/// What the container gives for the type.
		/// </summary>
		public static T Resolve<T>(IIocContainer container)
		{
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}
			return container.Resolve<T>();
		}
	}
}
