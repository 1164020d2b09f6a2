/*
 * Builds the documentation model of a MySQL view, either as an empty template with null values or
 * filled from a MySqlViewModel. Both paths use the same property and member names, so a change to
 * one should be mirrored in the other. The filled model gets its columns from ColumnsBuilder and
 * hands permissions and the SQL script to MySqlModelBuilderUtils, passing textCache for the
 * script. BuildDependencies later resolves permission dependencies, after the other objects are
 * built.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.MySql;
using ColumnDocumentation;

namespace MySqlViewDocumentation
{
	internal class ViewModelBuilder : IModelBuilder, IEmptyModelBuilder
	{
		#region Fields

		private ITextCache textCache;

		#endregion Fields

		#region Methods

		public ViewModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		/// <summary>
		/// Template used when no view is given: each property and member is declared with a null
		/// value and the same name as in the filled model.
		/// </summary>
		public IDocModel Build(IDocModel ownerModel)
		{
			var model = new DocModel("View");
			model.Owner = ownerModel;

			model.AddProperty(new IncludableProperty("WithCheckOption", null, PresentationType.Plain, MySqlDocumenterSR.PropertyNameWithCheckOption));
			model.AddProperty(new IncludableProperty("Security", null, PresentationType.Plain, MySqlDocumenterSR.PropertyNameSecurity));
			model.AddProperty(new IncludableProperty("Definer", null, PresentationType.Plain, MySqlDocumenterSR.PropertyNameDefiner));
			model.AddProperty(new IncludableProperty("AnsiQuotes", null, PresentationType.Plain, MySqlDocumenterSR.PropertyNameAnsiQuotes));


			model.AddMember(new IncludableProperty("Columns", null, PresentationType.Grid, true, DocumenterSR.PropertyNameColumns));
			model.AddMember(new IncludableProperty("Permissions", null, PresentationType.Grid, true, DocumenterSR.PropertyNamePermissions));
			model.AddMember(new IncludableProperty("SqlScript", null, PresentationType.Script, true, DocumenterSR.PropertyNameSqlScript));
			model.AddMember(new IncludableProperty("DependsOn", null, PresentationType.ObjectList, true, DocumenterSR.PropertyNameDependsOn));
			model.AddMember(new IncludableProperty("UsedBy", null, PresentationType.ObjectList, true, DocumenterSR.PropertyNameUsedBy));

			return model;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			// The cast throws InvalidCastException if objectModel is not a MySqlViewModel.
			MySqlViewModel view = (MySqlViewModel)objectModel;
			var model = new DocModel("View");
			model.Id = view.UID;
			model.Name = view.ModelName.Name;
			model.ImageId = 1019;
			model.Owner = ownerModel;

			model.AddProperty(new IncludableProperty("WithCheckOption", view.CheckOptionValue, PresentationType.Plain, MySqlDocumenterSR.PropertyNameWithCheckOption));
			model.AddProperty(new IncludableProperty("Security", view.Security, PresentationType.Plain, MySqlDocumenterSR.PropertyNameSecurity));
			model.AddProperty(new IncludableProperty("Definer", view.Definer, PresentationType.Plain, MySqlDocumenterSR.PropertyNameDefiner));
			model.AddProperty(new IncludableProperty("AnsiQuotes", view.AnsiQuotes, PresentationType.Plain, MySqlDocumenterSR.PropertyNameAnsiQuotes));

			ColumnsBuilder objectGroupBuilder = new ColumnsBuilder();
			// Columns are built with the view model as their owner.
			model.AddMember(new IncludableProperty("Columns", objectGroupBuilder.BuildByObjectCollection(view.Columns, model), PresentationType.Grid, true, DocumenterSR.PropertyNameColumns));

			// The template's Permissions and SqlScript members are not added here directly; these
			// two helper calls receive the model to fill. view.Parent.Object and its own
			// Parent.Object are read without null checks, so both must be set.
			Devart.SytaTor.Documenter.MySql.ModelBuilder.MySqlModelBuilderUtils.AddPermissionProperties(view, view.Parent.Object.Parent.Object, model);
			// builderContext must be non-null, since its Container and ConnectionSupport are read.
			Devart.SytaTor.Documenter.MySql.ModelBuilder.MySqlModelBuilderUtils.AddSqlScriptProperty(builderContext.Container, builderContext.ConnectionSupport, textCache, view, model);
			return model;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
			// Only permission dependencies are resolved; dependensMap is not used.
			Devart.SytaTor.Documenter.MySql.ModelBuilder.MySqlModelBuilderUtils.BuildPermissionDependencies(model);
		}

		#endregion Methods
	}
}
