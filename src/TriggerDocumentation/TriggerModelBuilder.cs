using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.MySql.ModelBuilder;
using Devart.SytaTor.MySql;
using TriggerDocumenter;

namespace TriggerDocumentation
{
	/// <summary>
	/// Builds the documentation page of a MySQL trigger. The trigger's own properties (timing as
	/// Type, event, security, definer) come from MySqlTriggerModelBuilder, which also builds the rows
	/// of a table's Triggers grid; the page adds the table, SQL mode, order, creation date and the
	/// CREATE TRIGGER script.
	/// </summary>
	internal class TriggerModelBuilder : MySqlTriggerModelBuilder, IModelBuilder, IEmptyModelBuilder
	{
		private readonly ITextCache textCache;

		public TriggerModelBuilder(ITextCache textCache)
		{
			this.textCache = textCache;
		}

		/// <summary>
		/// The template: the same keys as a built trigger, with no values.
		/// </summary>
		public new IDocModel Build(IDocModel owner)
		{
			DocModel model = AsPage((DocModel)base.Build(owner));
			model.Owner = owner;
			AddProperties(model, null);
			model.AddMember(new IncludableProperty("SqlScript", null, PresentationType.Script, true, DocumenterSR.PropertyNameSqlScript));
			model.AddMember(new IncludableProperty("DependsOn", null, PresentationType.List, true, DocumenterSR.PropertyNameDependsOn));
			return model;
		}

		public new IDocModel Build(IDbObjectModel dbObjectModel, IDocModel owner, BuilderContext context)
		{
			MySqlTriggerModel trigger = (MySqlTriggerModel)dbObjectModel;
			DocModel model = AsPage((DocModel)base.Build(trigger, owner, context));
			model.Name = trigger.Name;
			model.ImageId = 1021;
			AddProperties(model, trigger);
			MySqlModelBuilderUtils.AddSqlScriptProperty(context == null ? null : context.Container, context == null ? null : context.ConnectionSupport, textCache, trigger, model);
			return model;
		}

		public new void BuildDependencies(IDocModel docModel, IDictionary<DbObjectType, IEnumerable<IDocModel>> models)
		{
			base.BuildDependencies(docModel, models);
		}

		/// <summary>
		/// A trigger page is of the object type "Trigger" (a grid row is a "DmlTrigger"); its name
		/// is the page title, not a property row.
		/// </summary>
		private static DocModel AsPage(DocModel model)
		{
			model.GetProperty("ObjectType").Value = "Trigger";
			((Property)model.GetProperty("Name")).Visible = false;
			return model;
		}

		private static void AddProperties(DocModel model, MySqlTriggerModel trigger)
		{
			bool template = trigger == null;
			model.InsertProperty(0, new IncludableProperty("Table", template || trigger.Target == null ? null : trigger.Target.Name, PresentationType.Plain, MySqlDocumenterSR.PropertyNameTable));
			model.AddProperty(new IncludableProperty("SqlMode", template ? null : trigger.SqlMode, PresentationType.Plain, MySqlDocumenterSR.PropertyNameSqlMode));
			model.AddProperty(new IncludableProperty("Precedes", template ? null : trigger.Precedes, PresentationType.Plain, MySqlDocumenterSR.PropertyNamePrecedes));
			model.AddProperty(new IncludableProperty("Follows", template ? null : trigger.Follows, PresentationType.Plain, MySqlDocumenterSR.PropertyNameFollows));
			model.AddProperty(new IncludableProperty("Created", template || trigger.CreateDate == DateTime.MinValue ? null : (object)trigger.CreateDate, PresentationType.Plain, DocumenterSR.PropertyNameCreated));
		}
	}
}
