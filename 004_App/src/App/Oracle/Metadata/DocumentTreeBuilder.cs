using System.Linq;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.ViewModel;
using Devart.Shell;

namespace App.Oracle.Metadata {

/// <summary>
/// Builds the navigation tree: a cover page node and then a servers node holding each server's
/// databases, users, roles and profiles.
/// </summary>
internal class DocumentTreeBuilder : IDocumentTreeBuilder {

	public TreeViewModel Build(DocModel rootModel, string[] selectedDatabases) {
		TreeViewModel treeViewModel = new TreeViewModel();
		DocModel propertyValue = ((IDocModel)(object)rootModel).GetPropertyValue<DocModel>("CoverPage");
		treeViewModel.CoverPage = new TreeNodeViewModel(propertyValue.DisplayName, false);
		treeViewModel.CoverPage.DocModel = propertyValue;
		treeViewModel.CoverPage.AllowFilter = false;
		// The cover page is shown but cannot be filtered.
		treeViewModel.CoverPage.ImageIndex = ServiceManager.Images.GetImageIndex(propertyValue.ImageId);
		treeViewModel.CoverPage.Checked = propertyValue.Included;
		DocModelCollection docModelCollection = ((IDocModel)(object)rootModel).GetMemberValue<DocModelCollection>("Servers");
		// The servers node is given children only when the collection holds at least one object.
		TreeNodeViewModel treeNodeViewModel = new TreeNodeViewModel(docModelCollection.Name, docModelCollection.ObjectsCount > 0);
		treeNodeViewModel.ImageIndex = ServiceManager.Images.GetImageIndex(docModelCollection.ImageId);
		treeNodeViewModel.DocModel = docModelCollection;
		foreach (IDocModel item in docModelCollection) {
			// When IsSupport is true, a server gets no child groups at all, only its own node.
			bool propertyValue2 = item.GetPropertyValue<bool>("IsSupport");
			TreeNodeViewModel treeNodeViewModel2 = new TreeNodeViewModel(item.Name, true);
			treeNodeViewModel2.ImageIndex = ServiceManager.Images.GetImageIndex(item.ImageId);
			treeNodeViewModel2.DocModel = (DocModel)item;
			DocModelCollection docModelCollection2 = (DocModelCollection)item.GetMember("Databases").Value;
			// Each group is added only when it has members, so the tree never shows an empty
			// folder.
			if (!propertyValue2 && docModelCollection2.Count() > 0) {
				TreeNodeViewModel treeNodeViewModel3 = new TreeNodeViewModel(docModelCollection2.DisplayName, true);
				treeNodeViewModel3.DocModel = docModelCollection2;
				treeNodeViewModel3.ImageIndex = ServiceManager.Images.GetImageIndex(docModelCollection2.ImageId);
				foreach (DocModel item2 in docModelCollection2) {
					treeNodeViewModel3.Nodes.Add(new TreeNodeViewModel(item2.DisplayName, true)
					{
						DocModel = item2,
						Checked = selectedDatabases == null ? item2.Included : selectedDatabases.Contains(item2.DisplayName),
						ImageIndex = ServiceManager.Images.GetImageIndex(1006)
					});
				}
				treeNodeViewModel2.Nodes.Add(treeNodeViewModel3);
			}
			DocModelCollection docModelCollection3 = (DocModelCollection)item.GetMember("Users").Value;
			if (!propertyValue2 && docModelCollection3.Count() > 0) {
				TreeNodeViewModel treeNodeViewModel4 = new TreeNodeViewModel(docModelCollection3.DisplayName, true);
				treeNodeViewModel4.DocModel = docModelCollection3;
				treeNodeViewModel4.ImageIndex = ServiceManager.Images.GetImageIndex(docModelCollection3.ImageId);
				foreach (DocModel item3 in docModelCollection3) {
					// User, role and profile nodes cannot be checked, so only databases can be
					// picked.
					treeNodeViewModel4.Nodes.Add(new TreeNodeViewModel(item3.DisplayName, false)
					{
						DocModel = item3,
						ImageIndex = ServiceManager.Images.GetImageIndex(1400)
					});
				}
				treeNodeViewModel2.Nodes.Add(treeNodeViewModel4);
			}
			DocModelCollection docModelCollection4 = (DocModelCollection)item.GetMember("Roles").Value;
			if (!propertyValue2 && docModelCollection4.Count() > 0) {
				TreeNodeViewModel treeNodeViewModel5 = new TreeNodeViewModel(docModelCollection4.DisplayName, true);
				treeNodeViewModel5.DocModel = docModelCollection4;
				treeNodeViewModel5.ImageIndex = ServiceManager.Images.GetImageIndex(docModelCollection4.ImageId);
				foreach (DocModel item4 in docModelCollection4) {
					treeNodeViewModel5.Nodes.Add(new TreeNodeViewModel(item4.DisplayName, false)
					{
						DocModel = item4,
						ImageIndex = ServiceManager.Images.GetImageIndex(1403)
					});
				}
				treeNodeViewModel2.Nodes.Add(treeNodeViewModel5);
			}
			DocModelCollection docModelCollection5 = (DocModelCollection)item.GetMember("Profiles").Value;
			if (!propertyValue2 && docModelCollection5.Count() > 0) {
				TreeNodeViewModel treeNodeViewModel6 = new TreeNodeViewModel(docModelCollection5.DisplayName, true);
				treeNodeViewModel6.DocModel = docModelCollection5;
				treeNodeViewModel6.ImageIndex = ServiceManager.Images.GetImageIndex(docModelCollection5.ImageId);
				foreach (DocModel item5 in docModelCollection5) {
					treeNodeViewModel6.Nodes.Add(new TreeNodeViewModel(item5.DisplayName, false)
					{
						DocModel = item5,
						ImageIndex = ServiceManager.Images.GetImageIndex(1408)
					});
				}
				treeNodeViewModel2.Nodes.Add(treeNodeViewModel6);
			}
			treeNodeViewModel.Nodes.Add(treeNodeViewModel2);
		}
		treeViewModel.ServersPage = treeNodeViewModel;
		return treeViewModel;
	}

}

}
