/*
 * Drives the documentation tree view. RebuildTree builds a tree view model, gives server nodes
 * their category images, shows the tree and picks a selection. LoadNodeAsync loads a node's
 * document asynchronously and then fills in its children. Nodes that are loading are held in
 * listUid, so TryValidate skips them and a finished load finds its node again by uid. A navigation
 * target that is not yet in the tree is stored in pendingUid and retried after the next load.
 * Refreshed nodes accumulate until a one-shot timer publishes them and resets the selected model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Timers;

using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.ViewModel;
using Devart.SytaTor.Documenter.Views;
using Devart.Shell;

namespace Documenter.Html
{
	internal class TreeController : IDisposable
	{
		private readonly IIocContainer container;
		private readonly DocumentController controller;
		private readonly List<TreeNodeViewModel> listUid;
		/// <summary>
		/// Filled by QueueNodeRefresh; OnRefreshTimerElapsed publishes it and then clears it.
		/// </summary>
		private readonly List<TreeNodeViewModel> refreshedNodes = new List<TreeNodeViewModel>();
		private TreeViewModel vm;
		private string pendingUid;
		private Timer refreshTimer;

		#region ctor
		public TreeController(IIocContainer container, TreeView view, DocumentController controller)
		{
			this.container = container;
			View = view;
			this.controller = controller;
			listUid = new List<TreeNodeViewModel>();
			refreshTimer = new Timer(10d);
			// With AutoReset off, each Start raises Elapsed once, 10 ms later. The
			// SynchronizingObject makes the handler run through the shell's invoker rather than on
			// a pool thread.
			refreshTimer.AutoReset = false;
			refreshTimer.SynchronizingObject = (ISynchronizeInvoke)ServiceManager.SyncInvoke;
			refreshTimer.Elapsed += OnRefreshTimerElapsed;
		}
		#endregion

		#region IDisposable
		public void Dispose()
		{
			// The field is nulled afterwards, so the null-conditional calls let Dispose run more
			// than once.
			refreshTimer?.Stop();
			refreshTimer?.Dispose();
			refreshTimer = null;
		}
		#endregion IDisposable

		#region properties
		private TreeView View { get; set; }

		public DocModel GetSelectedDocModel()
		{
			if (View.SelectedNode != null)
				return View.SelectedNode.DocModel;
			return null;
		}

		public bool IsTreeEnabled()
		{
			return View.Enabled;
		}

		public void SetTreeEnabled(bool value)
		{
			View.Enabled = value;
		}
		#endregion properties

		public void RebuildTree(DocModel model, IDataConnection[] connections, string[] databases)
		{
			// Read before the tree is replaced so the position can be restored. A node below
			// database level yields its owning database's uid (see GetNavigationUid).
			string selectedUid = GetNavigationUid(View.SelectedNode);
			// A load still running for a node of the old tree then finds no entry in LoadNodeAsync
			// and returns without building.
			listUid.Clear();
			IDocumentTreeBuilder builder = container.Resolve<IDocumentTreeBuilder>();
			vm = builder.Build(model, databases);
			if (vm.Servers != null)
			{
				ICategoryImageProvider provider = ServiceManager.GetService<ICategoryService>().GetCategoryImageProvider(container.Id);
				IImageCollection images = provider.GetImageList();
				View.SetStateImageList(images.Images);
				foreach (TreeNodeViewModel server in vm.Servers)
				{
					// Servers are matched to connections by the Guid stored in the
					// "ConnectionName" property.
					Guid id = server.DocModel.GetPropertyValue<Guid>("ConnectionName");
					foreach (IDataConnection connection in connections)
					{
						if (!connection.Id.Equals(id))
							continue;

						Image image = provider.GetImage(connection.CategoryId);
						if (image != null)
						{
							// The index is found by reference equality within the list given to
							// the view. If nothing matches, StateImageIndex is left as it was.
							for (int i = 0; i < images.Count; i++)
							{
								if (ReferenceEquals(image, images[i]))
								{
									server.StateImageIndex = i;
									break;
								}
							}
						}
						// Only the first connection with a matching Id is used, whether or not it
						// had an image.
						break;
					}
				}
			}

			View.Show(vm);
			View.Expand();
			SetTreeEnabled(vm.Servers != null);
			if (vm.Servers == null)
				return;

			// Selection falls through in this order: the previous selection, the first checked
			// database when a database filter was passed, the first checked database inside the
			// database folders, and finally the database named by the first connection.
			if (!string.IsNullOrEmpty(selectedUid))
			{
				NavigateTo(selectedUid);
				return;
			}

			if (databases != null && databases.Length != 0)
			{
				FindCheckedNode(vm.Servers.ToList(), out TreeNodeViewModel database, DbObjectType.Database);
				NavigateTo(database.Uid);
				return;
			}

			TreeNodeViewModel firstDatabase = FindInFolders(new List<string> { "Databases", "SystemDatabases", "UserDatabases" }, DbObjectType.Database);
			if (firstDatabase != null)
			{
				NavigateTo(firstDatabase.Uid);
				return;
			}

			TreeNodeViewModel current = FindDatabaseByName(vm.Servers.First(), connections[0].ConnectionSupport.Database);
			if (current != null)
				NavigateTo(current.Uid);
		}

		public IEnumerable<TreeNodeViewModel> GetCheckedNodes()
		{
			if (vm == null)
				return Enumerable.Empty<TreeNodeViewModel>();
			return FilterTreeOnCheck(vm.Servers);
		}

		#region TreeBuilder
		/// <summary>
		/// The node stays in listUid while its document loads. After the await it is looked up
		/// again by uid, because RebuildTree or ClearTree may have emptied the list. If it is gone,
		/// the method returns without building, and the return skips View.Show.
		/// </summary>
		public async void LoadNodeAsync(TreeNodeViewModel node)
		{
			node.BeginWaiting();
			listUid.Add(node);
			TreeNodeViewModel target = null;
			DocModel dm = node.DocModel;
			try
			{
				await controller.LoadDocumentAsync(dm);

				// The view can be disposed during the await. Cancelling resets the node's waiting
				// state.
				if (View.IsDisposed)
					throw new OperationCanceledException();

				IDatabaseTreeBuilder builder = container.Resolve<IDatabaseTreeBuilder>();
				int found = IndexOfUid(dm);
				if (found < 0)
					return;
				target = listUid[found];
				builder.Build(target, dm);
			}
			catch (OperationCanceledException)
			{
				node.CancelWaiting();
				throw;
			}
			finally
			{
				// Runs on success, on early return and on exceptions, so the entry never stays in
				// listUid. A stale entry would make TryValidate keep returning false for that
				// node.
				if (listUid.Count > 0)
				{
					int index = IndexOfUid(dm);
					if (index >= 0)
					{
						if (target == null)
							target = listUid[index];
						listUid.RemoveAt(index);
					}
				}
				node.EndWaiting();
			}

			View.Show(target);
			// A navigation that NavigateTo deferred is retried now that more of the tree exists.
			// Otherwise, if the loaded node is still selected, the controller shows its model.
			if (!string.IsNullOrEmpty(pendingUid))
			{
				NavigateTo(pendingUid);
				pendingUid = string.Empty;
			}
			else if (View.SelectedNode == target)
			{
				controller.SetModel(dm);
			}
		}
		#endregion TreeBuilder

		public void ClearTree()
		{
			listUid.Clear();
			View.ClearTree();
		}

		public void NavigateTo(string uid)
		{
			// The project root uid maps to the cover page node.
			if (uid == "Root[Project]")
			{
				View.NavigateToNode(vm.CoverPage.Uid);
				return;
			}

			// When the target is not in the tree yet, the selected node is expanded and the uid is
			// kept so that LoadNodeAsync can retry it after a load finishes.
			if (!View.NavigateToNode(uid) && View.SelectedNode.CanHaveNodes)
			{
				View.SelectedNode.ExpandNode();
				pendingUid = uid;
			}
		}

		public bool TryValidate(TreeNodeViewModel node, out string error)
		{
			// A node that is loading returns false with a null error, unlike an invalid node,
			// which gets its error text from IsValidDocModel.
			if (listUid.Contains(node))
			{
				error = null;
				return false;
			}
			return container.Resolve<DocModelUtils>().IsValidDocModel(node.DocModel, out error);
		}

		/// <summary>
		/// Only the first server bound to the connection is updated. It gets -1 when the provider
		/// has no image, and is left unchanged when the image is not found in the list.
		/// </summary>
		public void UpdateServerImage(IDataConnection connection)
		{
			if (vm == null || vm.Servers == null)
				return;

			ICategoryImageProvider provider = ServiceManager.GetService<ICategoryService>().GetCategoryImageProvider(container.Id);
			foreach (TreeNodeViewModel server in vm.Servers)
			{
				Guid id = server.DocModel.GetPropertyValue<Guid>("ConnectionName");
				if (!connection.Id.Equals(id))
					continue;

				Image image = provider.GetImage(connection.CategoryId);
				if (image == null)
				{
					server.StateImageIndex = -1;
					return;
				}

				IImageCollection images = provider.GetImageList();
				for (int i = 0; i < images.Count; i++)
				{
					if (ReferenceEquals(image, images[i]))
					{
						server.StateImageIndex = i;
						return;
					}
				}
				return;
			}
		}

		public void PublishSelection()
		{
			controller.EventAggregator().GetEvent<TreeNodeSelectedEvent>().Publish(View.SelectedNode);
		}

		/// <summary>
		/// Every node is queued, but only the selected node starts the timer. Other nodes wait
		/// until a later start flushes them.
		/// </summary>
		public void QueueNodeRefresh(TreeNodeViewModel node)
		{
			refreshedNodes.Add(node);
			if (node == View.SelectedNode)
				refreshTimer.Start();
		}

		private string GetNavigationUid(TreeNodeViewModel node)
		{
			if (node == null)
				return null;

			// The project root, the two system and user database folders, servers and databases
			// are their own navigation anchors. Any other node is resolved to its database.
			if (string.Equals(node.Uid, "Root[Project]")
				|| string.Equals(node.DocModel.Name, "SystemDatabases")
				|| string.Equals(node.DocModel.Name, "UserDatabases")
				|| string.Equals(node.DocModel.ObjectType, "Server")
				|| string.Equals(node.DocModel.ObjectType, "Database"))
			{
				return node.Uid;
			}
			return GetOwnerDatabaseUid(node.DocModel);
		}

		/// <summary>
		/// Walks up the Owner chain. For example, a column owned by a table owned by a database
		/// gives the database's uid, while a model with no database above it gives the uid of the
		/// topmost model.
		/// </summary>
		private string GetOwnerDatabaseUid(IDocModel model)
		{
			if (model.Owner == null || string.Equals(model.ObjectType, "Database"))
				return UidHelper.CreateUid(model);
			return GetOwnerDatabaseUid(model.Owner);
		}

		private int IndexOfUid(DocModel dm)
		{
			string uid = UidHelper.CreateUid(dm);
			for (int i = 0; i < listUid.Count; i++)
			{
				if (string.Equals(listUid[i].Uid, uid, StringComparison.Ordinal))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Servers are never returned themselves. A server gets Included = true when any node
		/// beneath it is checked.
		/// </summary>
		private List<TreeNodeViewModel> FilterTreeOnCheck(IEnumerable<TreeNodeViewModel> servers)
		{
			List<TreeNodeViewModel> result = new List<TreeNodeViewModel>();
			foreach (TreeNodeViewModel server in servers)
			{
				if (server.HasNodes)
				{
					List<TreeNodeViewModel> checkedNodes = new List<TreeNodeViewModel>();
					CollectCheckedNodes(server.Nodes, checkedNodes);
					if (checkedNodes.Count > 0)
					{
						server.DocModel.Included = true;
						result.AddRange(checkedNodes);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Pre-order traversal, so a checked parent comes before its checked descendants and both
		/// are included.
		/// </summary>
		private void CollectCheckedNodes(List<TreeNodeViewModel> nodes, List<TreeNodeViewModel> result)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				TreeNodeViewModel node = nodes[i];
				if (node.Checked)
					result.Add(node);
				if (node.HasNodes)
					CollectCheckedNodes(node.Nodes, result);
			}
		}

		private void OnRefreshTimerElapsed(object sender, ElapsedEventArgs e)
		{
			// The queued nodes are published first, then cleared, and then the selected node's
			// model is set on the controller again.
			controller.EventAggregator().GetEvent<TreeNodesLoadedEvent>().Publish(refreshedNodes);
			refreshedNodes.Clear();
			controller.SetModel(View.SelectedNode.DocModel);
			refreshTimer.Stop();
		}

		private void FindCheckedNode(List<TreeNodeViewModel> nodes, out TreeNodeViewModel found, DbObjectType type)
		{
			found = null;
			if (nodes == null)
				return;

			// Depth-first search for the first checked node of the given type. A checked node of
			// another type is searched beneath, but a matching node's children are not. The loop
			// condition stops at the first hit.
			for (int i = 0; i < nodes.Count && found == null; i++)
			{
				if (nodes[i].Checked && nodes[i].DocModel.ObjectType == type.ToString())
					found = nodes[i];
				else
					FindCheckedNode(nodes[i].Nodes, out found, type);
			}
		}

		private TreeNodeViewModel FindInFolders(List<string> names, DbObjectType type)
		{
			// Looks only in direct children of each server whose DocModel name is in the list,
			// such as "Databases".
			foreach (TreeNodeViewModel folder in vm.Servers.SelectMany(s => s.Nodes.Where(node => names.Contains(node.DocModel.Name))))
			{
				FindCheckedNode(folder.Nodes, out TreeNodeViewModel found, type);
				if (found != null)
					return found;
			}
			return null;
		}

		private TreeNodeViewModel FindDatabaseByName(TreeNodeViewModel server, string name)
		{
			if (!server.HasNodes || string.IsNullOrEmpty(name))
				return null;

			TreeNodeViewModel databases = server.Nodes.FirstOrDefault(node => node.DocModel.Name == "Databases");
			if (databases == null)
				return null;

			foreach (TreeNodeViewModel database in databases.Nodes)
			{
				// A case-sensitive comparison under the invariant culture, made only inside the
				// server's "Databases" folder.
				if (database.Name.Equals(name, StringComparison.InvariantCulture))
					return database;
			}
			return null;
		}
	}
}
