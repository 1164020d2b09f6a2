/*
 * Adds Oracle-specific properties to documentation models: a Permissions list built from the
 * database model's permission members, and an SQL script made by turning the object model back
 * into a database object and formatting its DDL. BuildPermissionDependencies reads the Permissions
 * property, so it must run after AddPermissionProperties has added it.
 */
using App.Oracle.Metadata;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Documenter.ModelBuilder;
using Devart.Shell;
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.Documenter.Oracle.ModelBuilder
{
    public static class OracleModelBuilderUtils
    {
        public static void AddPermissionProperties(IDbObjectModel dbObjectModel, IDbObjectModel dbModel, IDocModel model)
        {
            // Type and object type models get a builder scoped to DbObjectType.Type, and every
            // other model passes null.
            PermissionDocBuilder permissions = dbObjectModel is OracleTypeModel || dbObjectModel is OracleObjectTypeModel ? new PermissionDocBuilder(dbObjectModel, DbObjectType.Type) : new PermissionDocBuilder(dbObjectModel, null);
            // Permissions are resolved against the grandparent doc model when there is one,
            // otherwise against the parent.
            var root = model.Owner.Owner != null ? model.Owner.Owner : model.Owner;

            model.AddMember(new IncludableProperty("Permissions", permissions.BuildPermissionsOnModel(dbModel.Members.GetMembersOfType(DbObjectType.Permission), root), PresentationType.List, true, DocumenterSR.PropertyNamePermissions));
        }

        public static void BuildPermissionDependencies(IDocModel docModel)
        {
            PermissionDocBuilder permissionDocBuilder = new PermissionDocBuilder(null);
            // One builder is reused for every permission model in the list.
            foreach (IDocModel permissionModel in (IEnumerable<IDocModel>)docModel.GetMember("Permissions").Value)
            {
                permissionDocBuilder.BuildDependencies(permissionModel, null);
            }
        }

        public static void AddSqlScriptPropertyFromDdlGenerator(IIocContainer container, ITextCache cache, IDbObjectModel dbObjectModel, DocModel model)
        {
            ModelBuilderUtils.AddSqlScriptProperty(cache, model, GetDdlGeneratorObjectScript(container, dbObjectModel));
        }

        public static string GetDdlGeneratorObjectScript(IIocContainer container, IDbObjectModel dbObjectModel)
        {
            // The model's location must be an IServerLocation, because its connection supplies the
            // server information for the conversion.
            var dbObject = container.Resolve<IDbObjectTransformer>().ToDbObjectFromModel(container, dbObjectModel, ((IServerLocation)dbObjectModel.Location).Connection.ServerInformation);
            // The DDL text follows the shell's Oracle script options as the documenter tunes them,
            // then passes through the code formatter.
            var options = (ServiceManager.Options.GetOptionGroup("OracleGenerateScriptAs") as SchemaExportOptionGroup)?.CreateComparisonOptions();
            // When the option group is absent or of another type, options is null, tuning is
            // skipped and GetDdlText receives null.
            if (options != null) container.Resolve<DocModelUtils>().TuneDocModelSqlScriptOption(options);
            return container.Resolve<ICodeFormatter>().FormatText(dbObject.GetDdlText(options as IOptionGroup));
        }
    }
}
