/*
 * Builds documentation models for MySQL roles. The object Build overload names the role and
 * appends "@host" when the server's information reports support for multiple default roles. It
 * links the role to user models already present on the server's doc model. It fills global,
 * object-level and role privilege members through one PermissionModelBuilder for the role. Users
 * are linked only if the server model reached through owner.GetServer() already holds a Users
 * member. The template overload gives the same keys with null values, and BuildDependencies does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.MySql.ModelBuilder;
using Devart.SytaTor.MySql;
using Devart.Shell;

namespace RoleDocumenter
{
	internal class RoleModelBuilder : IModelBuilder, IEmptyModelBuilder
	{
		/// <summary>
		/// Passed to AddSqlScriptProperty on each object build; it is set once in the constructor.
		/// </summary>
		private ITextCache textCache;
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public RoleModelBuilder(ITextCache textCache)
		{
			this.textCache = textCache;
		}

		/// <summary>
		/// The template's DatabaseLevelPermissions member uses the shorter overload and the common
		/// database-level caption. The object build instead passes true and the global-permissions
		/// caption for the same key.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IDocModel Build(IDocModel owner)
		{
			DocModel docModel = new DocModel("Role");
			docModel.Owner = owner;
			docModel.AddMember(new IncludableProperty("UserMembers", null, PresentationType.NameOnly, MySqlDocumenterSR.MemberNameUserMembers));
			docModel.AddMember(new IncludableProperty("DatabaseLevelPermissions", null, PresentationType.BreadCrumbs, DocumenterSR.PropertyNameDatabaseLevelPermissions));
			docModel.AddMember(new IncludableProperty("ObjectLevelPermissions", null, PresentationType.BreadCrumbs, true, DocumenterSR.PropertyNameObjectLevelPermissions));
			docModel.AddMember(new IncludableProperty("RolePrivileges", null, PresentationType.BreadCrumbs, true, MySqlDocumenterSR.MemberNameRolePrivileges));
			docModel.AddMember(new IncludableProperty("SqlScript", null, PresentationType.Script, true, DocumenterSR.PropertyNameSqlScript));
			return docModel;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IDocModel Build(IDbObjectModel dbObject, IDocModel owner, BuilderContext context)
		{
			MySqlRoleModel mySqlRoleModel = (MySqlRoleModel)dbObject;
			DocModel docModel = new DocModel("Role");
			docModel.Id = mySqlRoleModel.UID;
			docModel.ImageId = 1403;
			docModel.Name = mySqlRoleModel.Name;
			// With the flag set, a role named reader on host % is shown as reader@%. Without it
			// the name is just reader, so roles that differ only by host get the same name.
			if (SupportsMultipleDefaultRoles(owner.GetServer()))
			{
				docModel.Name = docModel.Name + "@" + mySqlRoleModel.Host;
			}
			docModel.Owner = owner;
			// GetServer is called on the owner again, and the role's user references are resolved
			// against that server model's existing user models.
			docModel.AddMember(new IncludableProperty("UserMembers", BuildUserMembers(owner.GetServer(), mySqlRoleModel), PresentationType.NameOnly, MySqlDocumenterSR.MemberNameUserMembers));
			// One PermissionModelBuilder built for this role supplies all three permission members
			// below.
			PermissionDocumenter.PermissionModelBuilder permissionModelBuilder = new PermissionDocumenter.PermissionModelBuilder(mySqlRoleModel);
			docModel.AddMember(new IncludableProperty("DatabaseLevelPermissions", permissionModelBuilder.BuildSystemPrivileges(), PresentationType.BreadCrumbs, true, MySqlDocumenterSR.PropertyNameGlobalPermissions));
			docModel.AddMember(new IncludableProperty("ObjectLevelPermissions", permissionModelBuilder.BuildPermissionList(), PresentationType.BreadCrumbs, true, DocumenterSR.PropertyNameObjectLevelPermissions));
			docModel.AddMember(new IncludableProperty("RolePrivileges", permissionModelBuilder.BuildRolePrivileges(), PresentationType.BreadCrumbs, true, MySqlDocumenterSR.MemberNameRolePrivileges));
			MySqlModelBuilderUtils.AddSqlScriptProperty(context.Container, context.ConnectionSupport, textCache, mySqlRoleModel, docModel);
			return docModel;
		}

		/// <summary>
		/// Maps each user reference of the role to the first server user doc model with the same
		/// Name, found by a linear scan. Matching uses the name only. References with no match are
		/// dropped, and a model is added once even if several references resolve to it. For
		/// example, references A, A, B against server users A and C give [A].
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private IncludableList<IDocModel> BuildUserMembers(IDocModel server, MySqlRoleModel role)
		{
			_ = ((IServerLocation)role.Location).Connection.ServerInformation;
			// If the server model has no Users member, the role gets an empty list instead of a
			// failed lookup.
			if (!server.HasMember("Users"))
			{
				return new IncludableList<IDocModel>(0);
			}
			DocModelCollection memberValue = server.GetMemberValue<DocModelCollection>("Users");
			// The capacity is the count of all server users, an upper bound for the result,
			// because duplicates and unmatched references are skipped.
			IncludableList<IDocModel> includableList = new IncludableList<IDocModel>(memberValue.Count());
			foreach (IDbObjectReference user in role.Users)
			{
				IDocModel docModel = null;
				docModel = memberValue.FirstOrDefault((IDocModel u) => u.Name == user.Name);
				if (docModel != null && !includableList.Contains(docModel))
				{
					includableList.Add(docModel);
				}
			}
			return includableList;
		}

		/// <summary>
		/// Does nothing, so role models receive no dependency links from this builder.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void BuildDependencies(IDocModel docModel, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependencies)
		{
		}

		/// <summary>
		/// Reads the ServerInformation property from the server doc model and asks whether the
		/// "SupportsMultipleDefaultRoles" feature is supported.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool SupportsMultipleDefaultRoles(IDocModel server)
		{
			return server.GetPropertyValue<IServerInformation>("ServerInformation").IsPropertySupported("SupportsMultipleDefaultRoles");
		}
	}
}
