using System.Collections.Generic;
using System.Linq;
using ConnectionControlling;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.MySql;

namespace ServerDocumentation
{
	/// <summary>
	/// Builds the documentation page of a MySQL/MariaDB server: its product, version and host, and
	/// the lists of its databases (not yet described: each is described when it is chosen), its
	/// accounts (pages named "user@host") and, when the server has them, its roles. The databases,
	/// accounts and roles are built by the builders the director registers for their kinds.
	/// </summary>
	internal class ServerModelBuilder : IModelBuilder, IEmptyModelBuilder
	{
		private readonly IModelBuilderProvider modelBuilderProvider;
		private readonly ITextCache textCache;

		public ServerModelBuilder(IModelBuilderProvider provider, ITextCache cache)
		{
			modelBuilderProvider = provider;
			textCache = cache;
		}

		/// <summary>
		/// The template: the same keys as a built server, with empty lists.
		/// </summary>
		public IDocModel Build(IDocModel ownerModel)
		{
			DocModel model = new DocModel("Server");
			model.Owner = ownerModel;
			model.AddProperty(new Property("IsSupport", false, false));
			model.AddProperty(new Property("ServerInformation", null, false));
			AddProperties(model, null);
			AddCollection(model, "Databases", MySqlDocumenterSR.MemberNameDatabases, new List<IDocModel>());
			AddCollection(model, "Users", MySqlDocumenterSR.MemberNameUsers, new List<IDocModel>());
			AddCollection(model, "Roles", MySqlDocumenterSR.MemberNameRoles, new List<IDocModel>());
			return model;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			MySqlServerModel server = (MySqlServerModel)objectModel;
			IServerInformation serverInformation = GetServerInformation(server, builderContext);
			// The director builds the servers without a context; the accounts' and roles' builders
			// need one for their scripts: the server's connection and its provider's container.
			IServerLocation location = server.Location as IServerLocation;
			if (builderContext == null && location != null && location.Connection != null)
			{
				builderContext = new BuilderContext(ServiceManager.GetContainer(location.Connection.Provider), location.Connection);
			}

			DocModel model = new DocModel("Server");
			model.Id = server.UID;
			model.Name = server.Name;
			model.ImageId = 1001;
			model.Owner = ownerModel;
			// A server this version of the documenter cannot read is shown as a bare node.
			model.AddProperty(new Property("IsSupport", !MySqlConnectionController.IsSupportedServer(serverInformation), false));
			// Read by the role pages and by the script tokenizer choice (MySqlDocModelUtils).
			model.AddProperty(new Property("ServerInformation", serverInformation, false));
			AddProperties(model, server);

			DocModelCollection databases = CreateCollection(model, "Databases", MySqlDocumenterSR.MemberNameDatabases);
			AddCollection(model, databases, BuildAll(server.Databases, databases, builderContext));

			// Accounts come before roles: a role page lists its member accounts from the server's
			// Users list.
			DocModelCollection users = CreateCollection(model, "Users", MySqlDocumenterSR.MemberNameUsers);
			AddCollection(model, users, MarkDescribed(BuildAll(server.Users.OfType<MySqlUserModel>().OrderBy(u => u.Name).ThenBy(u => u.Host).Cast<IDbObjectModel>(), users, builderContext)));

			IList<IDbObjectModel> roles = server.Roles;
			if (roles.Count > 0)
			{
				DocModelCollection rolesCollection = CreateCollection(model, "Roles", MySqlDocumenterSR.MemberNameRoles);
				AddCollection(model, rolesCollection, MarkDescribed(BuildAll(roles.OrderBy(r => r.Name), rolesCollection, builderContext)));
			}
			return model;
		}

		/// <summary>
		/// A server contributes no dependencies.
		/// </summary>
		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}

		private static IServerInformation GetServerInformation(MySqlServerModel server, BuilderContext builderContext)
		{
			IServerLocation location = server.Location as IServerLocation;
			if (location != null && location.Connection != null)
			{
				return location.Connection.ServerInformation;
			}
			return builderContext != null && builderContext.ConnectionSupport != null ? builderContext.ConnectionSupport.ServerInformation : null;
		}

		private static void AddProperties(DocModel model, MySqlServerModel server)
		{
			bool template = server == null;
			model.AddProperty(new IncludableProperty("Product", template ? null : server.ProductName, PresentationType.Plain, MySqlDocumenterSR.PropertyNameProduct));
			model.AddProperty(new IncludableProperty("Version", template ? null : server.Version, PresentationType.Plain, MySqlDocumenterSR.PropertyNameVersion));
			model.AddProperty(new IncludableProperty("VersionComment", template ? null : server.VersionComment, PresentationType.Plain, MySqlDocumenterSR.PropertyNameVersionComment));
			model.AddProperty(new IncludableProperty("Host", template ? null : server.Hostname, PresentationType.Plain, MySqlDocumenterSR.PropertyNameHost));
			model.AddProperty(new IncludableProperty("Port", template ? null : (object)server.Port, PresentationType.Plain, MySqlDocumenterSR.PropertyNamePort));
			model.AddProperty(new IncludableProperty("Platform", template ? null : server.Platform, PresentationType.Plain, MySqlDocumenterSR.PropertyNamePlatform));
			model.AddProperty(new IncludableProperty("Machine", template ? null : server.VersionCompileMachine, PresentationType.Plain, MySqlDocumenterSR.PropertyNameMachine));
			model.AddProperty(new IncludableProperty("BaseDirectory", template ? null : server.RootDirectory, PresentationType.Plain, MySqlDocumenterSR.PropertyNameBaseDirectory));
			model.AddProperty(new IncludableProperty("Collation", template ? null : server.CollationName, PresentationType.Plain, MySqlDocumenterSR.PropertyNameServerCollation));
			model.AddProperty(new IncludableProperty("SqlMode", template ? null : server.SqlMode, PresentationType.Plain, MySqlDocumenterSR.PropertyNameSqlMode));
		}

		/// <summary>
		/// A list of the server; it is owned by the server before its items are built, so that
		/// their builders find the server above them.
		/// </summary>
		private static DocModelCollection CreateCollection(DocModel server, string name, string displayName)
		{
			DocModelCollection collection = new DocModelCollection();
			collection.Name = name;
			collection.DisplayName = displayName;
			collection.ImageId = 828;
			collection.Owner = server;
			return collection;
		}

		private static void AddCollection(DocModel server, string name, string displayName, List<IDocModel> items)
		{
			AddCollection(server, CreateCollection(server, name, displayName), items);
		}

		private static void AddCollection(DocModel server, DocModelCollection collection, List<IDocModel> items)
		{
			collection.AddObjects(items, collection.DisplayName, PresentationType.ListOfIncluded, false);
			server.AddMember(new IncludableProperty(collection.Name, collection, PresentationType.ListOfIncluded, true, collection.DisplayName));
		}

		/// <summary>
		/// Accounts and roles are built whole with the server, so they carry the describer's
		/// "Described" mark: documenting them does not ask the repository to describe them again.
		/// </summary>
		private static List<IDocModel> MarkDescribed(List<IDocModel> models)
		{
			foreach (IDocModel item in models)
			{
				item.AddProperty(new Property("Described", true, false));
			}
			return models;
		}

		private List<IDocModel> BuildAll(IEnumerable<IDbObjectModel> objects, DocModelCollection owner, BuilderContext builderContext)
		{
			List<IDocModel> models = new List<IDocModel>();
			foreach (IDbObjectModel item in objects)
			{
				models.Add(modelBuilderProvider.GetBuilder(item.Type).Build(item, owner, builderContext));
			}
			return models;
		}
	}
}
