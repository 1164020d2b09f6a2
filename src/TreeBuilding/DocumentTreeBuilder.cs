/*
 * Builds the navigation tree for a documentation model as two roots, a cover page node and a
 * servers node, from the model's CoverPage property and Servers member. Each server gets child
 * nodes for its databases, users and roles, and the databases' check states come either from the
 * model or from a caller-supplied list of names.
 */
using System;
using System.Linq;

namespace TreeBuilding
{
    using Devart.SytaTor.Documenter;
    using Devart.SytaTor.Documenter.ViewModel;
    using Devart.SytaTor.Resources;
    using Devart.Shell;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjects;

    /// <summary>
    /// Holds no state; each Build call creates a new tree from the given model.
    /// </summary>
    internal class DocumentTreeBuilder : IDocumentTreeBuilder
    {
        // Methods
        public TreeViewModel Build(DocModel model, string[] checkedDatabases)
        {
            TreeViewModel tree;

            {
                tree = new TreeViewModel();

                // CoverPage
                DocModel coverPage = model.GetPropertyValue<DocModel>("CoverPage");

                {
                    // The cover page node is excluded from filtering and its check state mirrors
                    // the page's Included flag.
                    tree.CoverPage = new TreeNodeViewModel(coverPage.DisplayName, false);
                    tree.CoverPage.DocModel = coverPage;
                    tree.CoverPage.AllowFilter = false;
                    tree.CoverPage.ImageIndex = ServiceManager.Images.GetImageIndex(coverPage.ImageId);
                    tree.CoverPage.Checked = coverPage.Included;
                }



                // Servers
                {
                    DocModelCollection servers = model.GetMemberValue<DocModelCollection>("Servers");
                    // The servers node passes true as the second argument only when the collection
                    // reports at least one object.
                    TreeNodeViewModel serversNode = new TreeNodeViewModel(servers.Name, servers.ObjectsCount > 0);
                    serversNode.ImageIndex = ServiceManager.Images.GetImageIndex(servers.ImageId);
                    serversNode.DocModel = servers;

                    {

                        // Servers.All
                        foreach (IDocModel server in servers)
                        {
                            // A server whose IsSupport value is true still gets its own node but
                            // none of the databases, users or roles children below.
                            bool isSupport = server.GetPropertyValue<bool>("IsSupport");
                            TreeNodeViewModel serverNode = new TreeNodeViewModel(server.Name, true);
                            serverNode.ImageIndex = ServiceManager.Images.GetImageIndex(server.ImageId);
                            serverNode.DocModel = (DocModel)server;

                            // Servers.All.Databases
                            DocModelCollection databases = (DocModelCollection)server.GetMember("Databases").Value;

                            // The databases node is added only for a server without the IsSupport
                            // flag and with at least one database; an empty collection adds
                            // nothing.
                            if (!isSupport && databases.Count() > 0)
                            {
                                TreeNodeViewModel databasesNode = new TreeNodeViewModel(databases.DisplayName, true);
                                databasesNode.DocModel = databases;
                                databasesNode.ImageIndex = ServiceManager.Images.GetImageIndex(databases.ImageId);

                                // Servers.All.Databases.All
                                foreach (DocModel database in databases)
                                {
                                    // With checkedDatabases null, each check state follows
                                    // database.Included; otherwise only names in the array are
                                    // checked, e.g. ["sakila"] leaves "world" unchecked even if it
                                    // is included.
                                    databasesNode.Nodes.Add(new TreeNodeViewModel(database.Name, true) { DocModel = database, Checked = checkedDatabases == null ? database.Included : checkedDatabases.Contains(database.Name), ImageIndex = ServiceManager.Images.GetImageIndex(1006) });
                                }

                                serverNode.Nodes.Add(databasesNode);
                            }



                            // Servers.All.Users
                            DocModelCollection users = (DocModelCollection)server.GetMember("Users").Value;

                            if (!isSupport && users.Count() > 0)
                            {
                                TreeNodeViewModel usersNode = new TreeNodeViewModel(users.DisplayName, true);
                                usersNode.DocModel = users;
                                usersNode.ImageIndex = ServiceManager.Images.GetImageIndex(users.ImageId);

                                // Servers.All.Users.All
                                foreach (DocModel user in users)
                                {
                                    // User nodes, like role nodes, pass false as the second
                                    // argument and set no check state, unlike databases.
                                    usersNode.Nodes.Add(new TreeNodeViewModel(user.Name, false) { DocModel = user, ImageIndex = ServiceManager.Images.GetImageIndex(1400) });
                                }

                                serverNode.Nodes.Add(usersNode);
                            }



                            // Servers.All.Roles
                            if (server.GetMember("Roles") != null)
                            {

                                // The Roles member is optional, and a value that is not a
                                // DocModelCollection becomes null here, so no roles node is built.
                                DocModelCollection roles = server.GetMember("Roles").Value as DocModelCollection;

                                if (!isSupport && roles != null && roles.Count() > 0)
                                {
                                    TreeNodeViewModel rolesNode = new TreeNodeViewModel(roles.DisplayName, true);
                                    rolesNode.DocModel = roles;
                                    rolesNode.ImageIndex = ServiceManager.Images.GetImageIndex(roles.ImageId);

                                    // Servers.All.Roles.All
                                    foreach (DocModel role in roles)
                                    {
                                        rolesNode.Nodes.Add(new TreeNodeViewModel(role.Name, false) { DocModel = role, ImageIndex = ServiceManager.Images.GetImageIndex(1403) });
                                    }

                                    serverNode.Nodes.Add(rolesNode);
                                }
                            }
                            // The server node is added even when it ended up with no children.
                            serversNode.Nodes.Add(serverNode);
                        }
                    }

                    tree.ServersPage = serversNode;
                }



            }

            return tree;
        }
    }
}
