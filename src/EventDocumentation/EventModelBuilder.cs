using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.MySql.ModelBuilder;
using Devart.SytaTor.MySql;

namespace EventDocumentation
{
	/// <summary>
	/// Builds the documentation page of a MySQL scheduled event: its description (comment),
	/// schedule, status, definer and CREATE EVENT script.
	/// </summary>
	internal class EventModelBuilder : IModelBuilder, IEmptyModelBuilder
	{
		/// <summary>
		/// Only passed on to the SQL script property; this class does not read it itself.
		/// </summary>
		private readonly ITextCache textCache;

		public EventModelBuilder(ITextCache textCache)
		{
			this.textCache = textCache;
		}

		/// <summary>
		/// The template: the same keys as a built event, with no values.
		/// </summary>
		public IDocModel Build(IDocModel ownerModel)
		{
			DocModel model = new DocModel("Event");
			model.Owner = ownerModel;
			model.AddMember(new IncludableProperty("Description", null, PresentationType.Memo, DocumenterSR.PropertyNameDescription));
			// A null event selects the template branch, so every property below is added with a
			// null value.
			AddProperties(model, null);
			model.AddMember(new IncludableProperty("SqlScript", null, PresentationType.Script, true, DocumenterSR.PropertyNameSqlScript));
			model.AddMember(new IncludableProperty("DependsOn", null, PresentationType.List, true, DocumenterSR.PropertyNameDependsOn));
			return model;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			// Throws InvalidCastException for any object model that is not a MySqlEventModel.
			MySqlEventModel mySqlEvent = (MySqlEventModel)objectModel;
			DocModel model = new DocModel("Event");
			model.Id = mySqlEvent.UID;
			model.Name = mySqlEvent.ModelName.Name;
			model.ImageId = 1030;
			model.Owner = ownerModel;
			// A missing comment becomes an empty string, so a built event always has a Description
			// value.
			model.AddMember(new IncludableProperty("Description", mySqlEvent.Description ?? string.Empty, PresentationType.Memo, DocumenterSR.PropertyNameDescription));
			AddProperties(model, mySqlEvent);
			// builderContext may be null; both the container and the connection support are then
			// passed as null.
			MySqlModelBuilderUtils.AddSqlScriptProperty(builderContext == null ? null : builderContext.Container, builderContext == null ? null : builderContext.ConnectionSupport, textCache, mySqlEvent, model);
			return model;
		}

		/// <summary>
		/// Events contribute no dependency links, so the map is left untouched.
		/// </summary>
		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}

		private static void AddProperties(DocModel model, MySqlEventModel e)
		{
			bool template = e == null;
			// The match ignores case. Any other type, including a null one, is handled as a
			// one-time event.
			bool recurring = !template && string.Equals(e.EventType, "RECURRING", StringComparison.OrdinalIgnoreCase);
			model.AddProperty(new IncludableProperty("EventType", template ? null : e.EventType, PresentationType.Plain, MySqlDocumenterSR.PropertyNameEventType));
			// ExecuteAt is shown only for one-time events, and Interval only for recurring ones.
			model.AddProperty(new IncludableProperty("ExecuteAt", template || recurring ? null : (object)e.ExecuteAt, PresentationType.Plain, MySqlDocumenterSR.PropertyNameExecuteAt));
			// For example, value "1" and field "DAY" give "1 DAY". Trim drops the joining space
			// when either part is null or empty.
			model.AddProperty(new IncludableProperty("Interval", template || !recurring ? null : (e.IntervalValue + " " + e.IntervalField).Trim(), PresentationType.Plain, MySqlDocumenterSR.PropertyNameInterval));
			model.AddProperty(new IncludableProperty("Starts", template ? null : (object)e.Starts, PresentationType.Plain, MySqlDocumenterSR.PropertyNameStarts));
			model.AddProperty(new IncludableProperty("Ends", template ? null : (object)e.Ends, PresentationType.Plain, MySqlDocumenterSR.PropertyNameEnds));
			model.AddProperty(new IncludableProperty("Status", template ? null : e.Status, PresentationType.Plain, MySqlDocumenterSR.PropertyNameStatus));
			model.AddProperty(new IncludableProperty("OnCompletion", template ? null : e.OnCompletion, PresentationType.Plain, MySqlDocumenterSR.PropertyNameOnCompletion));
			model.AddProperty(new IncludableProperty("Definer", template ? null : e.Definer, PresentationType.Plain, MySqlDocumenterSR.PropertyNameDefiner));
			model.AddProperty(new IncludableProperty("TimeZone", template ? null : e.TimeZone, PresentationType.Plain, MySqlDocumenterSR.PropertyNameTimeZone));
			model.AddProperty(new IncludableProperty("SqlMode", template ? null : e.SqlMode, PresentationType.Plain, MySqlDocumenterSR.PropertyNameSqlMode));
			// Date turns DateTime.MinValue into null, so an unset date is shown empty instead of
			// as 0001-01-01.
			model.AddProperty(new IncludableProperty("Created", template ? null : Date(e.CreateDate), PresentationType.Plain, DocumenterSR.PropertyNameCreated));
			model.AddProperty(new IncludableProperty("LastModified", template ? null : Date(e.ModifyDate), PresentationType.Plain, DocumenterSR.PropertyNameLastModified));
			model.AddProperty(new IncludableProperty("LastExecuted", template ? null : (object)e.LastExecuted, PresentationType.Plain, MySqlDocumenterSR.PropertyNameLastExecuted));
		}

		private static object Date(DateTime date)
		{
			return date == DateTime.MinValue ? null : (object)date;
		}
	}
}
