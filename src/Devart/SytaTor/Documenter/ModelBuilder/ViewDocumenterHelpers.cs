using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.Documenter.ModelBuilder
{
	/// <summary>
	/// The parts of a SQL Server view's page that come from the view's extended properties and from
	/// the permissions its database holds.
	/// </summary>
	public static class ViewDocumenterHelpers
	{
		/// <summary>
		/// SQL Server keeps an object's description as its MS_Description extended property.
		/// </summary>
		private const string DescriptionProperty = "MS_Description";

		/// <summary>
		/// The view's MS_Description; the model's description when it has none.
		/// </summary>
		public static string GetDescription(SqlViewModel view)
		{
			SqlExtendedPropertyModel description = view.ExtendedProperties.FirstOrDefault(p => p.Name == DescriptionProperty);
			if (description != null && description.Value != null)
			{
				return Convert.ToString(description.Value, CultureInfo.CurrentCulture);
			}
			return view.Description ?? string.Empty;
		}

		/// <summary>
		/// Adds the "Permissions" grid: the database's permissions on the view (matched by model, or
		/// by schema-qualified name), one row each.
		/// </summary>
		public static void AddPermissionsProperty(SqlViewModel view, IDbObjectModel database, DocModel model)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(1);
			foreach (SqlPermissionModel permission in database.Members.GetMembersOfType(DbObjectType.Permission).OfType<SqlPermissionModel>())
			{
				if (permission.Target == null || !(ReferenceEquals(permission.Target.Object, view) || string.Equals(permission.Target.Name, view.ModelName.FullName, StringComparison.Ordinal)))
				{
					continue;
				}
				DocModel row = new DocModel("Permission");
				row.Owner = model;
				row.AddProperty(new IncludableProperty("Permission", permission.Permission, PresentationType.Property, SqlDocumenterSR.ColumnPermission));
				row.AddProperty(new IncludableProperty("Grantee", permission.Grantee, PresentationType.Property, SqlDocumenterSR.ColumnGrantee));
				row.AddProperty(new IncludableProperty("State", permission.State, PresentationType.Property, SqlDocumenterSR.ColumnState));
				rows.Add(row);
			}
			model.AddMember(new IncludableProperty("Permissions", rows, PresentationType.Grid, true, DocumenterSR.PropertyNamePermissions));
		}

		/// <summary>
		/// Adds the "ExtendedProperties" grid: the view's extended properties other than its
		/// description, with their values and types.
		/// </summary>
		public static void AddExtendedProperties(SqlViewModel view, DocModel model)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(view.ExtendedProperties.Count);
			foreach (SqlExtendedPropertyModel property in view.ExtendedProperties.Where(p => p.Name != DescriptionProperty))
			{
				DocModel row = new DocModel("ExtendedProperty");
				row.Name = property.Name;
				row.Owner = model;
				((Property)row.GetProperty("Name")).Visible = true;
				row.AddProperty(new IncludableProperty("Value", property.Value, PresentationType.Property, SqlDocumenterSR.ColumnValue));
				row.AddProperty(new IncludableProperty("Type", property.TypeName, PresentationType.Property, SqlDocumenterSR.ColumnType));
				rows.Add(row);
			}
			model.AddMember(new IncludableProperty("ExtendedProperties", rows, PresentationType.Grid, true, SqlDocumenterSR.PropertyNameExtendedProperties));
		}

		/// <summary>
		/// Points each permission's grantee at the user or role of the same name that the view's
		/// database page lists ("Users", "Roles"); a grantee with no such entry keeps its name.
		/// </summary>
		public static void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependencies)
		{
			IDocModel database = model.GetOwnerOfType("Database");
			if (database == null || !model.HasMember("Permissions"))
			{
				return;
			}
			List<IDocModel> principals = new List<IDocModel>();
			foreach (string member in new[] { "Users", "Roles" })
			{
				if (database.HasMember(member))
				{
					principals.AddRange(database.GetMemberValue<IEnumerable<IDocModel>>(member) ?? Enumerable.Empty<IDocModel>());
				}
			}
			foreach (IDocModel permission in model.GetMemberValue<IEnumerable<IDocModel>>("Permissions"))
			{
				IProperty grantee = permission.GetProperty("Grantee");
				IDocModel principal = principals.FirstOrDefault(p => string.Equals(p.Name, grantee.Value as string, StringComparison.Ordinal));
				if (principal != null)
				{
					grantee.Value = principal;
				}
			}
		}
	}
}
