/*
 * Builds "Permission" documentation models for Oracle permissions. Each instance is bound to one
 * target through its constructor: either a model with a type, or a reference.
 * BuildPermissionsOnModel and BuildPermissionsOnReference filter a permission list down to that
 * target and call Build for each match. BuildSystemPrivileges and BuildObjectPrivileges read the
 * privileges straight from the target model, which must then be a principal. Build stores the
 * owner as a plain name, and BuildDependencies later replaces that name with the matching user
 * document.
 */
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Oracle;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Oracle.Metadata
{
    internal class PermissionDocBuilder : IModelBuilder
    {
        /// <summary>
        /// The reference constructor leaves targetModel and targetType unset and sets only
        /// targetReference. BuildPermissionsOnReference is the only method that reads
        /// targetReference.
        /// </summary>
        private IDbObjectModel targetModel;
        private IDbObjectReference targetReference;
        private DbObjectType targetType;

        /// <summary>
        /// When no type is passed, the model's own type is used. When both the type and the model
        /// are null, targetType stays null.
        /// </summary>
        public PermissionDocBuilder(IDbObjectModel model, DbObjectType type = null)
        {
            targetModel = model;
            if (type == null && model != null)
                targetType = model.Type;
            else
                targetType = type;
        }

        public PermissionDocBuilder(IDbObjectReference reference)
        {
            targetReference = reference;
        }

        /// <summary>
        /// The context parameter is not read, and the callers in this class pass null. The cast
        /// throws if the model is not an OraclePermissionModel. UserOwner holds the owner's name
        /// string, which BuildDependencies expects to find.
        /// </summary>
        public IDocModel Build(IDbObjectModel model, IDocModel owner, BuilderContext context)
        {
            var permission = (OraclePermissionModel)model;

            var doc = new DocModel("Permission");
            doc.Owner = owner;
            doc.AddProperty(
                new IncludableProperty(
                    "Type",
                    permission.PermissionType,
                    PresentationType.Data,
                    DocumenterSR.PropertyNameType));

            doc.AddProperty(
                new IncludableProperty(
                    "Action",
                    permission.Action,
                    PresentationType.Data,
                    DocumenterSR.PropertyNameAction));

            doc.AddProperty(
                new IncludableProperty(
                    "UserOwner",
                    permission.Owner.Name,
                    PresentationType.Data,
                    DocumenterSR.PropertyNameOwner));

            return doc;
        }

        /// <summary>
        /// The models argument is not read. The UserOwner property must still hold a name string,
        /// and the document must be able to reach a server whose "Users" member is a document list.
        /// The match is ordinal and therefore case-sensitive. If no user matches, the value stays a
        /// plain name.
        /// </summary>
        public void BuildDependencies(IDocModel doc, IDictionary<DbObjectType, IEnumerable<IDocModel>> models)
        {
            IProperty ownerProperty = doc.GetProperty("UserOwner");
            var ownerName = (string)ownerProperty.Value;
            var owner = doc.GetServer().GetMemberValue<IEnumerable<IDocModel>>("Users").FirstOrDefault(user => string.Equals(user.Name, ownerName, StringComparison.Ordinal));
            if (owner != null)
                ownerProperty.Value = owner;
        }

        /// <summary>
        /// A permission matches when its target object is the same instance as the target model. It
        /// also matches when the type, name and parent name all match ordinally; for example,
        /// target Table EMP under HR matches a permission whose reference names Table EMP with
        /// parent HR even when that reference's object is not loaded.
        /// </summary>
        public IncludableList<IDocModel> BuildPermissionsOnModel(IList<IDbObjectModel> permissions, IDocModel owner)
        {
            var result = new IncludableList<IDocModel>(1);
            foreach (OraclePermissionModel permission in permissions)
            {
                if (permission.Target.Object == targetModel
                    || (permission.Target.Type == targetType
                        && string.Equals(permission.Target.Name, targetModel.Name, StringComparison.Ordinal)
                        && string.Equals(permission.Target.Parent.Name, targetModel.Parent.Name, StringComparison.Ordinal)))
                {
                    var doc = Build(permission, owner, null);
                    result.Add(doc);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns an empty list when this instance was not built from a reference. Matching uses
        /// only the type, name and parent name, with no identity check.
        /// </summary>
        public IncludableList<IDocModel> BuildPermissionsOnReference(IList<IDbObjectModel> permissions, IDocModel owner)
        {
            var result = new IncludableList<IDocModel>(1);
            if (targetReference != null)
            {
                foreach (OraclePermissionModel permission in permissions)
                {
                    if (permission.Target.Type == targetReference.Type && string.Equals(permission.Target.Name, targetReference.Name, StringComparison.Ordinal) && string.Equals(permission.Target.Parent.Name, targetReference.Parent.Name, StringComparison.Ordinal))
                    {
                        var doc = Build(permission, owner, null);
                        result.Add(doc);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The target model must be an OraclePrincipalModel, or the cast throws. Each entry records
        /// the type, the action and the admin option, has no owner, and keeps the order of the
        /// source list.
        /// </summary>
        public IncludableList<DocModel> BuildSystemPrivileges()
        {
            var privileges = ((OraclePrincipalModel)targetModel).SystemPrivileges;
            var result = new IncludableList<DocModel>(privileges.Count());
            foreach (OraclePermissionModel permission in privileges)
            {
                var doc = new DocModel("Permission");
                doc.AddProperty(
                    new IncludableProperty(
                        "Type",
                        permission.PermissionType,
                        PresentationType.Data,
                        DocumenterSR.PropertyNameType));

                doc.AddProperty(
                    new IncludableProperty(
                        "Action",
                        permission.Action,
                        PresentationType.Data,
                        DocumenterSR.PropertyNameAction));

                doc.AddProperty(
                    new IncludableProperty(
                        "AdminOption",
                        permission.AdminOption,
                        PresentationType.Data,
                        OracleDocumenterSR.PropertyNameAdminOption));

                result.Add(doc);
            }
            return result;
        }

        /// <summary>
        /// Like BuildSystemPrivileges, this method requires a principal target. Each entry also
        /// records the target's type, owner and name.
        /// </summary>
        public IncludableList<DocModel> BuildObjectPrivileges()
        {
            var privileges = ((OraclePrincipalModel)targetModel).ObjectPrivileges;
            var result = new IncludableList<DocModel>(privileges.Count());
            foreach (OraclePermissionModel permission in privileges)
            {
                var doc = new DocModel("Permission");

                doc.AddProperty(
                    new IncludableProperty(
                       "Type",
                        permission.PermissionType,
                        PresentationType.Data,
                        DocumenterSR.PropertyNameType));

                doc.AddProperty(
                    new IncludableProperty(
                       "Action",
                        permission.Action,
                        PresentationType.Data,
                        DocumenterSR.PropertyNameAction));

                doc.AddProperty(
                    new IncludableProperty(
                       "TargetType",
                        permission.Target.Object == null ? permission.Target.Type : permission.Target.Object.Type,
                        PresentationType.Data,
                        DocumenterSR.PropertyObjectType));

                doc.AddProperty(
                    new IncludableProperty(
                       "TargetOwner",
                        permission.Target.Parent.Name,
                        PresentationType.Data,
                        OracleDocumenterSR.PropertyObjectOwner));

                doc.AddProperty(
                    new IncludableProperty(
                       "TargetName",
                        permission.Target.Name,
                        PresentationType.Data,
                        DocumenterSR.PropertyObjectName));

                result.Add(doc);
            }
            // Sorts the entries so they appear grouped by target, using the order that
            // CompareByTarget defines.
            result.Sort(CompareByTarget);
            return result;
        }

        /// <summary>
        /// Compares by target name first and uses the target type only to break ties. For example,
        /// a table and a synonym both named EMP are ordered by their types. The string comparison
        /// is culture-sensitive, and a null TargetName on x throws.
        /// </summary>
        private int CompareByTarget(DocModel x, DocModel y)
        {
            var xName = x.GetPropertyValue<string>("TargetName");
            var yName = y.GetPropertyValue<string>("TargetName");
            int result = xName.CompareTo(yName);
            if (result == 0)
            {
                var xType = x.GetPropertyValue<DbObjectType>("TargetType");
                var yType = y.GetPropertyValue<DbObjectType>("TargetType");

                return xType.CompareTo(yType);
            }
            return result;
        }
    }
}
