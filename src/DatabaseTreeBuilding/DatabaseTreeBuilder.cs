using System.Linq;
using Devart.Shell;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.ViewModel;

namespace DatabaseTreeBuilding
{
	/// <summary>
	/// Fills the selection-tree node of a described database: one folder per object group
	/// (Tables, Views, Procedures, Functions, Triggers, Events) with a node per object.
	/// </summary>
	internal class DatabaseTreeBuilder : IDatabaseTreeBuilder
	{
		public void Build(TreeNodeViewModel node, IDocModel database)
		{
			if (node.Nodes == null)
			{
				return;
			}
			node.Nodes.Clear();
			foreach (DocModelCollection group in database.Members.Select(m => m.Value).OfType<DocModelCollection>())
			{
				if (group.ObjectsCount == 0)
				{
					continue;
				}
				TreeNodeViewModel groupNode = new TreeNodeViewModel(group.DisplayName ?? group.Name, true);
				groupNode.DocModel = group;
				groupNode.ImageIndex = ServiceManager.Images.GetImageIndex(group.ImageId);
				foreach (DocModel item in group.Objects.OfType<DocModel>())
				{
					TreeNodeViewModel itemNode = new TreeNodeViewModel(item.Name, false);
					itemNode.DocModel = item;
					itemNode.ImageIndex = ServiceManager.Images.GetImageIndex(item.ImageId);
					groupNode.Nodes.Add(itemNode);
				}
				node.Nodes.Add(groupNode);
			}
		}
	}
}
