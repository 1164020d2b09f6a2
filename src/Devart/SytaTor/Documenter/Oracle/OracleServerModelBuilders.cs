using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.Oracle;
using App.Oracle.Metadata;

namespace Devart.SytaTor.Documenter.Oracle
{
	/// <summary>
	/// The cover page of the documentation (the director's Unknown builder).
	/// </summary>
	internal class OracleUnknownModelBuilder : IModelBuilder
	{
		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			GenerationModel model = new GenerationModel();
			model.Owner = ownerModel;
			model.EnableBreadcrumbs = true;
			model.ImageId = 154;
			// The day comes first, and day and month are padded to two digits, so the fifth of
			// March shows as 05/03 before the four-digit year.
			model.CreatedDateFormat = "dd/MM/yyyy";
			model.Copyright = DocumenterSR.AllRightsReserved;
			return model;
		}

		/// <summary>
		/// The cover page refers to no other page, so there is nothing to link.
		/// </summary>
		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}
	}

	/// <summary>
	/// The page of an Oracle server: its version and session user, and the lists of its schemas
	/// (described when chosen), users, roles and profiles, built by the director's builders.
	/// </summary>
	internal class OracleServerModelBuilder : IModelBuilder
	{
		private readonly IModelBuilderProvider modelBuilderProvider;
		private readonly ITextCache textCache;

		public OracleServerModelBuilder(IModelBuilderProvider provider, ITextCache cache)
		{
			modelBuilderProvider = provider;
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleServerModel server = (OracleServerModel)objectModel;
			IServerLocation location = server.Location as IServerLocation;
			// The connection of the server's own location wins, and the context's connection is
			// the fallback. When both are missing, the server information stays null and the page
			// is built without it.
			IDataConnectionSupport connection = location != null && location.Connection != null ? location.Connection : builderContext == null ? null : builderContext.ConnectionSupport;
			IServerInformation serverInformation = connection == null ? null : connection.ServerInformation;
			// The director builds the servers without a context; the account builders need one for
			// their scripts: the server's connection and its provider's container.
			if (builderContext == null && connection != null)
			{
				// A context is made only when none was passed and a connection exists. Otherwise
				// null, or the given context, is passed on unchanged to every child builder.
				builderContext = new BuilderContext(ServiceManager.GetContainer(connection.Provider), connection);
			}

			DocModel model = OracleDocBuilder.CreateModel("Server", server, ownerModel, OracleDocBuilder.ImageServer);
			// IsSupport is true only when the server information is known and its version number
			// is below the minimum. With no information it is false, because IsSupportedServer
			// counts null as supported.
			model.AddProperty(new Property("IsSupport", !OracleConnectionController.IsSupportedServer(serverInformation), false));
			model.AddProperty(new Property("ServerInformation", serverInformation, false));
			// The "Version" property the server reports is preferred, with ServerVersion as the
			// fallback. The value is null when there is no server information.
			OracleDocBuilder.AddProperty(model, "Version", serverInformation == null ? null : serverInformation.GetProperty("Version") ?? serverInformation.ServerVersion, OracleDocumenterSR.PropertyNameVersion);
			OracleDocBuilder.AddProperty(model, "CurrentUser", server.CurrentUser, OracleDocumenterSR.PropertyNameCurrentUser);

			// Every list is sorted by ordinal comparison, so the order is case-sensitive and "B"
			// comes before "a".
			AddCollection(model, "Databases", OracleDocumenterSR.MemberNameSchemas, server.Schemas.OrderBy(s => s.Name, StringComparer.Ordinal), builderContext);
			// Users must stay before Roles. The role builder finds the Users collection through
			// this page to link grantees, and a collection becomes a member of the page only once
			// all its items are built.
			AddCollection(model, "Users", OracleDocumenterSR.MemberNameUsers, server.Users.OrderBy(u => u.Name, StringComparer.Ordinal), builderContext);
			AddCollection(model, "Roles", OracleDocumenterSR.MemberNameRoles, server.Roles.OrderBy(r => r.Name, StringComparer.Ordinal), builderContext);
			AddCollection(model, "Profiles", OracleDocumenterSR.MemberNameProfiles, server.Profiles.OrderBy(p => p.Name, StringComparer.Ordinal), builderContext);
			return model;
		}

		/// <summary>
		/// Links the grantees of the accounts' object privileges to the user and role pages.
		/// </summary>
		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}

		/// <summary>
		/// The collection is added to the page even when there are no objects, unlike schema
		/// groups, which are skipped when empty. Until every item is built, the collection is not
		/// reachable from the server page.
		/// </summary>
		private void AddCollection(DocModel server, string name, string displayName, IEnumerable<IDbObjectModel> objects, BuilderContext builderContext)
		{
			DocModelCollection collection = OracleDocBuilder.CreateCollection(server, name, displayName);
			List<IDocModel> items = new List<IDocModel>();
			foreach (IDbObjectModel item in objects)
			{
				// Each object is built by the builder for its own type and is owned by the
				// collection, not by the server page.
				items.Add(modelBuilderProvider.GetBuilder(item.Type).Build(item, collection, builderContext));
			}
			collection.AddObjects(items, displayName, PresentationType.ListOfIncluded, false);
			server.AddMember(new IncludableProperty(name, collection, PresentationType.ListOfIncluded, true, displayName));
		}
	}

	/// <summary>
	/// The page of a schema: one list per kind of object it holds, each object built by the
	/// director's builder for its kind.
	/// </summary>
	internal class OracleDatabaseModelBuilder : IModelBuilder
	{
		/// <summary>
		/// The order of this array sets the order of the groups on the schema page and in its
		/// Objects section. Each text becomes the collection's name and member name.
		/// </summary>
		private static readonly KeyValuePair<DbObjectType, string>[] Groups =
		{
			new KeyValuePair<DbObjectType, string>(DbObjectType.Table, "Tables"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.View, "Views"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.MaterializedView, "MaterializedViews"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.MaterializedViewLog, "MaterializedViewLogs"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.Procedure, "Procedures"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.Function, "Functions"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.Package, "Packages"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.Trigger, "Triggers"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.ObjectType, "ObjectTypes"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.CollectionType, "CollectionTypes"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.UserTableType, "UserTableTypes"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.Sequence, "Sequences"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.Synonym, "Synonyms"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.Cluster, "Clusters"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.DatabaseLink, "DatabaseLinks"),
			new KeyValuePair<DbObjectType, string>(DbObjectType.XmlSchema, "XmlSchemas")
		};

		private readonly IModelBuilderProvider modelBuilderProvider;
		private readonly ITextCache textCache;

		public OracleDatabaseModelBuilder(IModelBuilderProvider provider, ITextCache cache)
		{
			modelBuilderProvider = provider;
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			DocModel model = OracleDocBuilder.CreateModel("Database", objectModel, ownerModel, OracleDocBuilder.ImageSchema);
			// The list of the groups that hold objects; filled once the groups are built.
			List<DocModel> groups = new List<DocModel>();
			// The Objects member is added first with an empty list, which the loop fills later. It
			// ends up holding only the groups that have objects.
			model.AddMember(new IncludableProperty("Objects", groups, PresentationType.Section, true, DocumenterSR.ObjectTypes));

			Dictionary<DbObjectType, IEnumerable<IDocModel>> built = new Dictionary<DbObjectType, IEnumerable<IDocModel>>();
			foreach (KeyValuePair<DbObjectType, string> group in Groups)
			{
				IList<IDbObjectModel> objects = objectModel.Members.GetMembersOfType(group.Key).OrderBy(o => o.Name, StringComparer.Ordinal).ToList();
				// A kind with no objects gets no collection, no member and no entry in the map.
				// The links of its builder therefore never run.
				if (objects.Count == 0)
				{
					continue;
				}
				string typeName = DbObjectType.ToString(group.Key, true);
				DocModelCollection collection = OracleDocBuilder.CreateCollection(model, group.Value, SytaTorUtils.GetStringResourceByType(typeName, true));
				List<IDocModel> items = new List<IDocModel>(objects.Count);
				foreach (IDbObjectModel item in objects)
				{
					items.Add(modelBuilderProvider.GetBuilder(item.Type).Build(item, collection, builderContext));
				}
				collection.AddObjects(items, DocumenterSR.Objects, PresentationType.Object, false);
				model.AddMember(new IncludableProperty(collection.Name, collection, PresentationType.Plain, false, collection.DisplayName));
				groups.Add(collection);
				// Each kind appears once in Groups, so this entry is never overwritten.
				built[group.Key] = items;
			}

			// Links run once every object is built, since an object refers to objects of other
			// kinds.
			foreach (KeyValuePair<DbObjectType, IEnumerable<IDocModel>> pair in built)
			{
				// The map handed to each builder holds only this schema's built objects, grouped
				// by kind.
				IModelBuilder builder = modelBuilderProvider.GetBuilder(pair.Key);
				foreach (IDocModel item in pair.Value)
				{
					builder.BuildDependencies(item, built);
				}
			}
			return model;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}
	}

	/// <summary>
	/// The page of a user: its account settings, its system privileges, granted roles and object
	/// privileges, and its CREATE USER script.
	/// </summary>
	internal class OracleUserModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleUserModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleUserModel user = (OracleUserModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel("User", user, ownerModel, OracleDocBuilder.ImageUser);
			OracleDocBuilder.AddProperty(model, "Authentication", user.Authentication, OracleDocumenterSR.PropertyNameAuthentication);
			OracleDocBuilder.AddOptionalProperty(model, "AccountStatus", user.AccountStatus, OracleDocumenterSR.PropertyNameAccountStatus);
			OracleDocBuilder.AddOptionalProperty(model, "DefaultTablespace", user.DefaultTablespace, OracleDocumenterSR.PropertyNameDefaultTablespace);
			OracleDocBuilder.AddOptionalProperty(model, "TemporaryTablespace", user.TemporaryTablespace, OracleDocumenterSR.PropertyNameTemporaryTablespace);
			OracleDocBuilder.AddOptionalProperty(model, "ExternalName", user.ExternalName, OracleDocumenterSR.PropertyNameExternalName);
			OracleDocBuilder.AddOptionalProperty(model, "Profile", user.Profile, OracleDocumenterSR.PropertyNameProfile);
			OracleDocBuilder.AddProperty(model, "Created", OracleDocBuilder.Date(user.Created), DocumenterSR.PropertyNameCreated);
			OraclePrincipalDocBuilder.AddPrivileges(user, model);
			// builderContext can still be null here when the server had no connection.
			OracleDocBuilder.AddSqlScript(builderContext, textCache, user, model);
			return model;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}
	}

	/// <summary>
	/// The page of a role: its password requirement, its privileges, the roles granted to it and
	/// the users it is granted to, and its CREATE ROLE script.
	/// </summary>
	internal class OracleRoleModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleRoleModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleRoleModel role = (OracleRoleModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel("Role", role, ownerModel, OracleDocBuilder.ImageRole);
			OracleDocBuilder.AddProperty(model, "Authentication", role.Authentication, OracleDocumenterSR.PropertyNameAuthentication);
			OracleDocBuilder.AddOptionalProperty(model, "PasswordRequired", role.PasswordRequired, OracleDocumenterSR.PropertyNamePasswordRequired);
			OraclePrincipalDocBuilder.AddPrivileges(role, model);
			// ownerModel is the server's Roles collection. BuildGrantees climbs from it to the
			// server page.
			model.AddMember(new IncludableProperty("Grantees", BuildGrantees(role, ownerModel), PresentationType.List, true, OracleDocumenterSR.MemberNameGrantees));
			OracleDocBuilder.AddSqlScript(builderContext, textCache, role, model);
			return model;
		}

		/// <summary>
		/// The user pages of the users the role is granted to (users come before roles on the
		/// server page, so their pages are built).
		/// </summary>
		private static IncludableList<IDocModel> BuildGrantees(OracleRoleModel role, IDocModel owner)
		{
			// Without an owner or a server page, the role gets an empty grantee list.
			IDocModel server = owner == null ? null : owner.GetServer();
			// If the page has no Users collection yet, the list stays empty rather than failing.
			DocModelCollection users = server == null ? null : server.GetMemberValue<DocModelCollection>("Users");
			IncludableList<IDocModel> result = new IncludableList<IDocModel>(4);
			if (users == null)
			{
				return result;
			}
			foreach (IDbObjectReference user in role.GrantedToUsers)
			{
				// Names are matched ordinally, so case matters. The first user page with the name
				// wins, and a grantee with no user page is left out.
				IDocModel page = users.FirstOrDefault(u => string.Equals(u.Name, user.Name, StringComparison.Ordinal));
				// A user listed more than once in GrantedToUsers appears only once.
				if (page != null && !result.Contains(page))
				{
					result.Add(page);
				}
			}
			return result;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}
	}

	/// <summary>
	/// The privilege lists of a user or role page.
	/// </summary>
	internal static class OraclePrincipalDocBuilder
	{
		public static void AddPrivileges(OraclePrincipalModel principal, DocModel model)
		{
			PermissionDocBuilder permissions = new PermissionDocBuilder(principal, null);
			model.AddMember(new IncludableProperty("SystemPrivileges", permissions.BuildSystemPrivileges(), PresentationType.Table, true, OracleDocumenterSR.MemberNameSystemPrivileges));
			model.AddMember(new IncludableProperty("RolePrivileges", BuildRoles(principal, model), PresentationType.Table, true, OracleDocumenterSR.MemberNameRolePrivileges));
			model.AddMember(new IncludableProperty("ObjectPrivileges", permissions.BuildObjectPrivileges(), PresentationType.Table, true, OracleDocumenterSR.MemberNameObjectPrivileges));
		}

		private static IncludableList<DocModel> BuildRoles(OraclePrincipalModel principal, DocModel owner)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(4);
			// There is one row per granted role, in the order of RolesPrivileges, with no sorting
			// or removal of duplicates. Each row is owned by the page.
			foreach (OraclePermissionModel permission in principal.RolesPrivileges)
			{
				DocModel row = new DocModel("Permission");
				row.Owner = owner;
				row.AddProperty(new IncludableProperty("Role", permission.Action, PresentationType.Data, SytaTorUtils.GetStringResourceByType("Role", false)));
				row.AddProperty(new IncludableProperty("AdminOption", permission.AdminOption, PresentationType.Data, OracleDocumenterSR.PropertyNameAdminOption));
				row.AddProperty(new IncludableProperty("DefaultRole", permission.DefaultOption, PresentationType.Data, OracleDocumenterSR.ColumnDefaultRole));
				rows.Add(row);
			}
			return rows;
		}
	}

	/// <summary>
	/// The page of a profile: its resource and password limits, and its CREATE PROFILE script.
	/// </summary>
	internal class OracleProfileModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleProfileModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleProfileModel profile = (OracleProfileModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel("Profile", profile, ownerModel, OracleDocBuilder.ImageProfile);
			// The capacity matches the sixteen limits below.
			IncludableList<DocModel> limits = new IncludableList<DocModel>(16);
			// Rows appear in the order of these calls, not sorted by resource.
			AddLimit(limits, model, "SESSIONS_PER_USER", profile.SessionPerUser);
			AddLimit(limits, model, "CPU_PER_SESSION", profile.CpuPerSession);
			AddLimit(limits, model, "CPU_PER_CALL", profile.CpuPerCall);
			AddLimit(limits, model, "CONNECT_TIME", profile.ConnectTime);
			AddLimit(limits, model, "IDLE_TIME", profile.IdleTime);
			AddLimit(limits, model, "LOGICAL_READS_PER_SESSION", profile.LocalReadsPerSession);
			AddLimit(limits, model, "LOGICAL_READS_PER_CALL", profile.LocalReadsPerCall);
			AddLimit(limits, model, "COMPOSITE_LIMIT", profile.CompositeLimit);
			AddLimit(limits, model, "PRIVATE_SGA", profile.PrivateSga);
			AddLimit(limits, model, "FAILED_LOGIN_ATTEMPTS", profile.FailedLoginAttempts);
			AddLimit(limits, model, "PASSWORD_LIFE_TIME", profile.PasswordLifeTime);
			AddLimit(limits, model, "PASSWORD_REUSE_TIME", profile.PasswordReuseTime);
			AddLimit(limits, model, "PASSWORD_REUSE_MAX", profile.PasswordReuseMax);
			AddLimit(limits, model, "PASSWORD_VERIFY_FUNCTION", profile.PasswordVerifyFunction);
			AddLimit(limits, model, "PASSWORD_LOCK_TIME", profile.PasswordLockTime);
			AddLimit(limits, model, "PASSWORD_GRACE_TIME", profile.PasswordGraceTime);
			model.AddMember(new IncludableProperty("ResourceLimits", limits, PresentationType.Table, true, OracleDocumenterSR.MemberNameResourceLimits));
			OracleDocBuilder.AddSqlScript(builderContext, textCache, profile, model);
			return model;
		}

		private static void AddLimit(IncludableList<DocModel> rows, DocModel owner, string resource, string limit)
		{
			// A null or empty limit adds no row. A profile with no limits still gets the member,
			// holding an empty table.
			if (string.IsNullOrEmpty(limit))
			{
				return;
			}
			DocModel row = new DocModel("ResourceLimit");
			row.Owner = owner;
			row.AddProperty(new IncludableProperty("Resource", resource, PresentationType.Data, OracleDocumenterSR.ColumnResource));
			row.AddProperty(new IncludableProperty("Limit", limit, PresentationType.Data, OracleDocumenterSR.ColumnLimit));
			rows.Add(row);
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}
	}
}
