/*
 * Builds the documenter's selection tree from a root documentation model. The tree has a
 * cover-page node and a Servers node, which holds one node per server. Each server node holds
 * Databases, Users, Roles and Profiles group nodes, with one leaf per item. Every node carries its
 * source model and an image index looked up through ServiceManager.Images. Besides the cover page,
 * only database leaves get a checked state.
 */
using System.Linq;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.Oracle;
using Devart.SytaTor.Documenter.ViewModel;
using Devart.Shell;

namespace App.Oracle.Metadata {

internal class DocumentTreeBuilder : IDocumentTreeBuilder {

	public TreeViewModel Build(DocModel rootModel, string[] selectedDatabases) {
		TreeViewModel treeViewModel = new TreeViewModel();
		DocModel coverPage = rootModel.GetPropertyValue<DocModel>("CoverPage");
		treeViewModel.CoverPage = new TreeNodeViewModel(coverPage.DisplayName, false);
		treeViewModel.CoverPage.DocModel = coverPage;
		treeViewModel.CoverPage.AllowFilter = false;
		treeViewModel.CoverPage.ImageIndex = ServiceManager.Images.GetImageIndex(coverPage.ImageId);
		treeViewModel.CoverPage.Checked = coverPage.Included;
		DocModelCollection docModelCollection = rootModel.GetMemberValue<DocModelCollection>("Servers");
		TreeNodeViewModel treeNodeViewModel = new TreeNodeViewModel(docModelCollection.Name, docModelCollection.ObjectsCount > 0);
		treeNodeViewModel.ImageIndex = ServiceManager.Images.GetImageIndex(docModelCollection.ImageId);
		treeNodeViewModel.DocModel = docModelCollection;
		foreach (IDocModel server in docModelCollection) {
			// When IsSupport is true, all four group sections below are skipped and the server
			// node is added with no children.
			bool isSupport = server.GetPropertyValue<bool>("IsSupport");
			TreeNodeViewModel treeNodeViewModel2 = new TreeNodeViewModel(server.Name, true);
			treeNodeViewModel2.ImageIndex = ServiceManager.Images.GetImageIndex(server.ImageId);
			treeNodeViewModel2.DocModel = (DocModel)server;
			// Members are looked up by name and cast. A value of another type throws
			// InvalidCastException.
			DocModelCollection docModelCollection2 = (DocModelCollection)server.GetMember("Databases").Value;
			// An empty collection gets no group node, so a server without schemas shows no
			// Databases entry.
			if (!isSupport && docModelCollection2.Count() > 0) {
				TreeNodeViewModel treeNodeViewModel3 = new TreeNodeViewModel(docModelCollection2.DisplayName, true);
				treeNodeViewModel3.DocModel = docModelCollection2;
				treeNodeViewModel3.ImageIndex = ServiceManager.Images.GetImageIndex(docModelCollection2.ImageId);
				foreach (DocModel database in docModelCollection2) {
					// With selectedDatabases null, the model's Included flag decides the checked
					// state. Otherwise a database is checked only if its display name is in the
					// array: for example {"HR"} checks HR and unchecks every other schema. Leaves
					// use the fixed schema image, not the model's own ImageId.
					treeNodeViewModel3.Nodes.Add(new TreeNodeViewModel(database.DisplayName, true)
					{
						DocModel = database,
						Checked = selectedDatabases == null ? database.Included : selectedDatabases.Contains(database.DisplayName),
						ImageIndex = ServiceManager.Images.GetImageIndex(OracleDocBuilder.ImageSchema)
					});
				}
				treeNodeViewModel2.Nodes.Add(treeNodeViewModel3);
			}
			// Users, roles and profiles follow the database pattern. Their leaves get no checked
			// state and use fixed user, role and profile images.
			DocModelCollection docModelCollection3 = (DocModelCollection)server.GetMember("Users").Value;
			if (!isSupport && docModelCollection3.Count() > 0) {
				TreeNodeViewModel treeNodeViewModel4 = new TreeNodeViewModel(docModelCollection3.DisplayName, true);
				treeNodeViewModel4.DocModel = docModelCollection3;
				treeNodeViewModel4.ImageIndex = ServiceManager.Images.GetImageIndex(docModelCollection3.ImageId);
				foreach (DocModel user in docModelCollection3) {
					treeNodeViewModel4.Nodes.Add(new TreeNodeViewModel(user.DisplayName, false)
					{
						DocModel = user,
						ImageIndex = ServiceManager.Images.GetImageIndex(OracleDocBuilder.ImageUser)
					});
				}
				treeNodeViewModel2.Nodes.Add(treeNodeViewModel4);
			}
			DocModelCollection docModelCollection4 = (DocModelCollection)server.GetMember("Roles").Value;
			if (!isSupport && docModelCollection4.Count() > 0) {
				TreeNodeViewModel treeNodeViewModel5 = new TreeNodeViewModel(docModelCollection4.DisplayName, true);
				treeNodeViewModel5.DocModel = docModelCollection4;
				treeNodeViewModel5.ImageIndex = ServiceManager.Images.GetImageIndex(docModelCollection4.ImageId);
				foreach (DocModel role in docModelCollection4) {
					treeNodeViewModel5.Nodes.Add(new TreeNodeViewModel(role.DisplayName, false)
					{
						DocModel = role,
						ImageIndex = ServiceManager.Images.GetImageIndex(OracleDocBuilder.ImageRole)
					});
				}
				treeNodeViewModel2.Nodes.Add(treeNodeViewModel5);
			}
			DocModelCollection docModelCollection5 = (DocModelCollection)server.GetMember("Profiles").Value;
			if (!isSupport && docModelCollection5.Count() > 0) {
				TreeNodeViewModel treeNodeViewModel6 = new TreeNodeViewModel(docModelCollection5.DisplayName, true);
				treeNodeViewModel6.DocModel = docModelCollection5;
				treeNodeViewModel6.ImageIndex = ServiceManager.Images.GetImageIndex(docModelCollection5.ImageId);
				foreach (DocModel profile in docModelCollection5) {
					treeNodeViewModel6.Nodes.Add(new TreeNodeViewModel(profile.DisplayName, false)
					{
						DocModel = profile,
						ImageIndex = ServiceManager.Images.GetImageIndex(OracleDocBuilder.ImageProfile)
					});
				}
				treeNodeViewModel2.Nodes.Add(treeNodeViewModel6);
			}
			treeNodeViewModel.Nodes.Add(treeNodeViewModel2);
		}
		// The finished tree has two roots: the cover page set at the start and this Servers node.
		treeViewModel.ServersPage = treeNodeViewModel;
		return treeViewModel;
	}

}

}
