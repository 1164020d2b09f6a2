using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.MySql.ModelBuilder;
using Devart.SytaTor.MySql;
using PermissionDocumenter;

namespace UserDocumentation
{
	/// <summary>
	/// Builds the documentation page of a MySQL account, named "user@host" (the name the
	/// permission pages link their owners by): its limits, authentication and lock state, default
	/// roles, global, object and role privileges, and its CREATE USER and GRANT statements.
	/// </summary>
	internal class UserModelBuilder : IModelBuilder, IEmptyModelBuilder
	{
		private readonly ITextCache textCache;

		public UserModelBuilder(ITextCache textCache)
		{
			this.textCache = textCache;
		}

		/// <summary>
		/// The template: the same keys as a built account, with no values.
		/// </summary>
		public IDocModel Build(IDocModel owner)
		{
			DocModel model = new DocModel("User");
			model.Owner = owner;
			AddProperties(model, null);
			model.AddMember(new IncludableProperty("DatabaseLevelPermissions", null, PresentationType.Table, true, MySqlDocumenterSR.PropertyNameGlobalPermissions));
			model.AddMember(new IncludableProperty("ObjectLevelPermissions", null, PresentationType.Table, true, DocumenterSR.PropertyNameObjectLevelPermissions));
			model.AddMember(new IncludableProperty("RolePrivileges", null, PresentationType.Table, true, MySqlDocumenterSR.MemberNameRolePrivileges));
			model.AddMember(new IncludableProperty("SqlScript", null, PresentationType.Script, true, DocumenterSR.PropertyNameSqlScript));
			return model;
		}

		public IDocModel Build(IDbObjectModel dbObject, IDocModel owner, BuilderContext context)
		{
			MySqlUserModel user = (MySqlUserModel)dbObject;
			DocModel model = new DocModel("User");
			model.Id = user.UID;
			// FullName is the page name. It must stay the same text that permission providers give
			// their user owners, or the links between the pages do not resolve.
			model.Name = user.FullName;
			model.ImageId = 1400;
			model.Owner = owner;
			AddProperties(model, user);
			// One PermissionModelBuilder serves all three permission grids of this account.
			PermissionModelBuilder permissions = new PermissionModelBuilder(user);
			model.AddMember(new IncludableProperty("DatabaseLevelPermissions", permissions.BuildSystemPrivileges(), PresentationType.Table, true, MySqlDocumenterSR.PropertyNameGlobalPermissions));
			model.AddMember(new IncludableProperty("ObjectLevelPermissions", permissions.BuildPermissionList(), PresentationType.Table, true, DocumenterSR.PropertyNameObjectLevelPermissions));
			model.AddMember(new IncludableProperty("RolePrivileges", permissions.BuildRolePrivileges(), PresentationType.Table, true, MySqlDocumenterSR.MemberNameRolePrivileges));
			MySqlModelBuilderUtils.AddSqlScriptProperty(context == null ? null : context.Container, context == null ? null : context.ConnectionSupport, textCache, user, model);
			return model;
		}

		/// <summary>
		/// An account contributes no dependencies.
		/// </summary>
		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}

		private static void AddProperties(DocModel model, MySqlUserModel user)
		{
			bool template = user == null;
			model.AddProperty(new IncludableProperty("Host", template ? null : user.Host, PresentationType.Plain, MySqlDocumenterSR.PropertyNameHost));
			model.AddProperty(new IncludableProperty("AuthenticationPlugin", template ? null : user.AuthenticationPlugin, PresentationType.Plain, MySqlDocumenterSR.PropertyNameAuthenticationPlugin));
			model.AddProperty(new IncludableProperty("Authentication", template ? null : (object)user.Authentication, PresentationType.Plain, MySqlDocumenterSR.PropertyNameAuthentication));
			// Limits are shown as stored, including 0, unlike the table builder, which blanks an
			// AutoIncrement of 0.
			model.AddProperty(new IncludableProperty("MaxQueries", template ? null : (object)user.MaxQueries, PresentationType.Plain, MySqlDocumenterSR.PropertyNameMaxQueries));
			model.AddProperty(new IncludableProperty("MaxUpdates", template ? null : (object)user.MaxUpdates, PresentationType.Plain, MySqlDocumenterSR.PropertyNameMaxUpdates));
			model.AddProperty(new IncludableProperty("MaxConnections", template ? null : (object)user.MaxConnections, PresentationType.Plain, MySqlDocumenterSR.PropertyNameMaxConnections));
			model.AddProperty(new IncludableProperty("MaxUserConnections", template ? null : (object)user.MaxUserConnections, PresentationType.Plain, MySqlDocumenterSR.PropertyNameMaxUserConnections));
			model.AddProperty(new IncludableProperty("PasswordExpire", template ? null : GetExpire(user), PresentationType.Plain, MySqlDocumenterSR.PropertyNamePasswordExpire));
			model.AddProperty(new IncludableProperty("AccountLocked", template ? null : (object)user.AccountLock, PresentationType.Plain, MySqlDocumenterSR.PropertyNameAccountLocked));
			// Roles are deduplicated by name only, e.g. r1, r1, r2 gives "r1, r2", so same-named
			// roles from different hosts collapse. No default roles gives "".
			model.AddProperty(new IncludableProperty("DefaultRoles", template ? null : string.Join(", ", user.DefaultRoles.Select(r => r.Name).Distinct()), PresentationType.Plain, MySqlDocumenterSR.PropertyNameDefaultRoles));
		}

		private static string GetExpire(MySqlUserModel user)
		{
			// Interval mode with 90 gives "INTERVAL 90 DAY". Any other mode gives its enum name
			// upper-cased.
			return user.ExpireMode == ExpireMode.Interval ? "INTERVAL " + user.ExpireInterval + " DAY" : user.ExpireMode.ToString().ToUpperInvariant();
		}
	}
}
