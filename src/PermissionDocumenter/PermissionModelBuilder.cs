/*
 * Builds documenter models for MySQL permissions: grants on one object, and a principal's system
 * privileges, object permissions and role grants. The constructor keeps the documented object and
 * the type used to match grant targets. BuildObjectPermissions picks the permissions that target
 * that object and turns each comma-separated privilege into its own model through Build.
 * BuildDependencies then swaps each model's owner string for the matching user or role model found
 * on the model's Owner. The principal methods cast the stored object to MySqlPrincipalModel and
 * sort their lists by target name, then target type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.MySql;

namespace PermissionDocumenter
{
    internal class PermissionModelBuilder : IModelBuilder
    {
        /// <summary>
        /// Object being documented; the three principal methods cast it to MySqlPrincipalModel, so
        /// they throw InvalidCastException for any other model.
        /// </summary>
        private IDbObjectModel _dbModel;
        /// <summary>
        /// Type that grant targets are compared against; a view maps to Table, so a grant recorded
        /// against a table-typed target with the view's name still matches.
        /// </summary>
        private DbObjectType _correctedDbType;

        public PermissionModelBuilder(IDbObjectModel dbModel)
        {
            _dbModel = dbModel;
            // With a null model the field keeps the enum's default value.
            if (dbModel != null)
                _correctedDbType = dbModel.Type == DbObjectType.View
                                       ? DbObjectType.Table
                                       : dbModel.Type;
        }
        
        public IDocModel Build(IDbObjectModel objModel, IDocModel parent, BuilderContext c)
        {
            // The cast throws InvalidCastException unless the caller passes a
            // MySqlPermissionModel.
            MySqlPermissionModel dbModel = (MySqlPermissionModel)objModel;
            
            DocModel permissionModel = new DocModel("Permission");
            permissionModel.Owner = parent;

            permissionModel.AddProperty(new IncludableProperty("Type", dbModel.PermissionType, PresentationType.Regular, DocumenterSR.PropertyNameAction));
            // A user owner is shown as name@host, so user "app" on host "localhost" gives
            // "app@localhost"; any other owner uses the reference's name.
            if (dbModel.Owner.Object is MySqlUserModel)
                permissionModel.AddProperty(new IncludableProperty("UserOwner", string.Format("{0}@{1}", ((MySqlUserModel)dbModel.Owner.Object).Name, ((MySqlUserModel)dbModel.Owner.Object).Host), PresentationType.Regular, DocumenterSR.PropertyNameOwner));
            else
                permissionModel.AddProperty(new IncludableProperty("UserOwner", dbModel.Owner.Name, PresentationType.Regular, DocumenterSR.PropertyNameOwner));
            
            return permissionModel;
        }
        
        /// <summary>
        /// Matches the UserOwner string ordinally against the Owner's "Users" member, then its
        /// "Roles" member if present; when nothing matches, the property keeps its string value.
        /// </summary>
        public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> depend)
        {
            IProperty userPr = model.GetProperty("UserOwner");
            string userName = (string)userPr.Value;
            IDocModel host = model.Owner;
            IDocModel user = host.GetMemberValue<IEnumerable<IDocModel>>("Users").FirstOrDefault(u => string.Equals(u.Name, userName, StringComparison.Ordinal));
            if (user != null)
            {
                userPr.Value = user;
                // Returning here gives a user match precedence over a role with the same name.
                return;
            }

            // Unlike "Users", which is read unconditionally, "Roles" is checked with HasMember
            // first.
            if (host.HasMember("Roles"))
            {
                user = host.GetMemberValue<IEnumerable<IDocModel>>("Roles").FirstOrDefault(r => string.Equals(r.Name, userName, StringComparison.Ordinal));
                if (user != null)
                    userPr.Value = user;
            }
        }

        public IncludableList<IDocModel> BuildObjectPermissions(IList<IDbObjectModel> permissions, IDocModel parent)
        {
            IncludableList<IDocModel> models = new IncludableList<IDocModel>(1);
            
            foreach (MySqlPermissionModel permission in permissions)
            {
                // Keeps a permission if its target is the same instance as the documented object,
                // or if target type, name and parent name all match ordinally; for example, view
                // v1 in database shop matches a Table target named v1 whose parent is shop.
                if (!ReferenceEquals(permission.Target.Object, _dbModel) &&
                    (permission.Target.Type != _correctedDbType ||
                     !string.Equals(permission.Target.Name, _dbModel.Name, StringComparison.Ordinal) ||
                     !string.Equals(permission.Target.Parent.Name, _dbModel.Parent.Name, StringComparison.Ordinal)))
                    continue;
                // "SELECT,INSERT" yields two models typed "SELECT" and "INSERT"; Split does not
                // trim, so a space after a comma stays in the value.
                foreach (string permissionType in permission.PermissionType.Split(new []{','}))
                {
                    IDocModel model = Build(permission, parent, null);
                    // Build has set Type to the full comma-separated string; this overwrites it
                    // with the single privilege.
                    model.GetProperty("Type").Value =  permissionType;
                    models.Add(model);
                }
            }
            
            return models;
        }
        
        public IncludableList<DocModel> BuildSystemPrivileges()
        {
            IEnumerable<string> permissions = ((MySqlPrincipalModel)_dbModel).SystemPrivileges;
            // Count() enumerates the sequence once before the loop enumerates it again.
            IncludableList<DocModel> models = new IncludableList<DocModel>(permissions.Count());

            foreach (string permission in permissions)
            {
                DocModel model = new DocModel("Permission");
                // Type is always "Grant"; the privilege name itself goes into Action.
                model.AddProperty(new IncludableProperty("Type", "Grant", PresentationType.Regular, DocumenterSR.PropertyNameType));
                model.AddProperty(new IncludableProperty("Action", permission, PresentationType.Regular, DocumenterSR.PropertyNameAction));
                
                models.Add(model);
            }

            return models;
        }
        
        public IncludableList<DocModel> BuildPermissionList()
        {
            IEnumerable<IDbObjectModel> permissions = ((MySqlPrincipalModel)_dbModel).Permissions;
            IncludableList<DocModel> models = new IncludableList<DocModel>(permissions.Count());

            foreach (MySqlPermissionModel permission in permissions)
            {
                DocModel model = new DocModel("Permission");
                model.AddProperty(new IncludableProperty("Type", "Grant", PresentationType.Regular, DocumenterSR.PropertyNameType));
                // Each occurrence of "GRANT" is replaced, so "SELECT,GRANT" becomes "SELECT,GRANT
                // OPTION"; strings without it pass unchanged.
                string action = permission.PermissionType.IndexOf("GRANT", StringComparison.Ordinal) != -1 ? permission.PermissionType.Replace("GRANT", "GRANT OPTION") : permission.PermissionType;
                model.AddProperty(new IncludableProperty("Action", action, PresentationType.Regular, DocumenterSR.PropertyNameAction));
                model.AddProperty(new IncludableProperty("TargetName", permission.Target.Name, PresentationType.Regular, DocumenterSR.PropertyObjectName));
                // Uses the resolved object's type when the reference has one, otherwise the type
                // recorded on the reference.
                model.AddProperty(new IncludableProperty("TargetType", permission.Target.Object == null ? permission.Target.Type : permission.Target.Object.Type, PresentationType.Regular, DocumenterSR.PropertyObjectType));
                
                models.Add(model);
            }

            // Orders by target name, then target type, through ComparePermissions.
            models.Sort(ComparePermissions);
            return models;
        }
        
        public IncludableList<DocModel> BuildRolePrivileges()
        {
            IEnumerable<IDbObjectModel> permissions = ((MySqlPrincipalModel)_dbModel).RolePrivileges;
            IncludableList<DocModel> models = new IncludableList<DocModel>(permissions.Count());

            foreach (MySqlPermissionModel permission in permissions)
            {
                DocModel model = new DocModel("Permission");
                model.AddProperty(new IncludableProperty("Type", "Grant", PresentationType.Regular, DocumenterSR.PropertyNameType));
                model.AddProperty(new IncludableProperty("TargetName", permission.Target.Name, PresentationType.Regular, DocumenterSR.PropertyObjectName));
                model.AddProperty(new IncludableProperty("TargetType", permission.Target.Object == null ? permission.Target.Type : permission.Target.Object.Type, PresentationType.Regular, DocumenterSR.PropertyObjectType));
                model.AddProperty(new IncludableProperty("WithAdminOption", permission.WithAdminOption, PresentationType.Regular, MySqlDocumenterSR.PropertyNameWithAdminOption));

                models.Add(model);
            }

            models.Sort(ComparePermissions);
            return models;
        }

        /// <summary>
        /// True only when the reference and its object are both present and the object is not a
        /// system object.
        /// </summary>
        private bool IsComplete(IDbObjectReference roleDef)
        {
            return roleDef != null && roleDef.Object != null && !roleDef.Object.IsSystem;
        }
        
        private int ComparePermissions(DocModel x, DocModel y)
        {
            string xTargetName = x.GetPropertyValue<string>("TargetName");
            string yTargetName = y.GetPropertyValue<string>("TargetName");

            // string.CompareTo compares culture-sensitively; only equal names fall through to the
            // type comparison.
            int result = xTargetName.CompareTo(yTargetName);
            if (result == 0)
            {
                DbObjectType xTargetType = x.GetPropertyValue<DbObjectType>("TargetType");
                DbObjectType yTargetType = y.GetPropertyValue<DbObjectType>("TargetType");
                
                // Enum CompareTo orders by the types' underlying numeric values.
                return xTargetType.CompareTo(yTargetType);
            }

            return result;
        }
    }
}
