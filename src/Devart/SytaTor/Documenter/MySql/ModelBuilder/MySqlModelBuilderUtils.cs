/*
 * Static helpers let MySQL document builders attach a DDL script and permission data to a
 * documentation model. The DDL methods forward to the shared ModelBuilderUtils, passing the
 * connection's server information. Permissions are handled in two steps. AddPermissionProperties
 * adds a "Permissions" member shown as a table, and BuildPermissionDependencies later walks that
 * member's value, so it expects the member to exist.
 */
#region Uses

using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.ModelBuilder;
using Devart.SytaTor.Resources;
using Devart.Shell;
using PermissionDocumenter;

using System.Collections.Generic;
using System.Runtime.CompilerServices;

#endregion

namespace Devart.SytaTor.Documenter.MySql.ModelBuilder
{
	public static class MySqlModelBuilderUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDbObjectModelDdlScript(IIocContainer container, IServerInformation serverInformation,
            IDbObjectModel dbObjectModel)
        {
            return ModelBuilderUtils.GetDbObjectModelDdlScript(container, serverInformation, dbObjectModel);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AddSqlScriptProperty(IIocContainer container, IDataConnectionSupport connectionSupport,
			ITextCache cache, IDbObjectModel dbObjectModel, DocModel model)
		{
            // A null connection support passes null server information instead of failing. The
            // script is generated first, then handed with the cache and model to the shared
            // helper.
            ModelBuilderUtils.AddSqlScriptProperty(cache, model,
                GetDbObjectModelDdlScript(container,
                connectionSupport == null ? null : connectionSupport.ServerInformation,
                dbObjectModel
                ));
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddPermissionProperties(IDbObjectModel dbObjectModel, IDbObjectModel dbModel, IDocModel model)
        {
            PermissionModelBuilder builder = new PermissionModelBuilder(dbObjectModel);
            // The permissions come from dbModel's permission members, while dbObjectModel only
            // seeds the builder. The owning "Server" doc model is passed along as well.
            model.AddMember(new IncludableProperty("Permissions",
                builder.BuildObjectPermissions(
                dbModel.Members.GetMembersOfType(DbObjectType.Permission),
                model.GetOwnerOfType("Server")
                ),
                PresentationType.Table,
                true,
                DocumenterSR.PropertyNamePermissions));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BuildPermissionDependencies(IDocModel docModel)
        {
            PermissionModelBuilder builder = new PermissionModelBuilder(null);
            // The member's Value must cast to IEnumerable<IDocModel>. A builder with no object
            // model is used, and each entry's dependencies are built with a null model dictionary.
            foreach (IDocModel permissionModel in (IEnumerable<IDocModel>)docModel.GetMember("Permissions").Value)
            {
                builder.BuildDependencies(permissionModel, null);
            }
        }
    }
}
