/*
 * Builds documentation models for MySQL DML triggers, all named "DmlTrigger". One Build overload
 * returns a template with null-valued properties. The other fills the same keys from a
 * MySqlTriggerModel, and BuildTriggerModels maps a list through it in order. Building dependencies
 * leaves the model unchanged.
 */
namespace TriggerDocumenter
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjectModels.MySql;
    using Devart.SytaTor.Documenter;
    using Devart.SytaTor.MySql;
    using Devart.SytaTor.Resources;

    internal class MySqlTriggerModelBuilder : IModelBuilder, IEmptyModelBuilder
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDocModel Build(IDocModel owner)
        {
            // Values are null here, so this model shows structure only. Its keys and captions
            // match those the populated overload fills.
            DocModel model = new DocModel("DmlTrigger");
            model.AddMember(new IncludableProperty("Description", null, PresentationType.Vertical, DocumenterSR.PropertyNameDescription));
            model.AddProperty(new IncludableProperty("Type", null, PresentationType.Vertical, DocumenterSR.PropertyNameType));
            model.AddProperty((new IncludableProperty("Event", null, PresentationType.Vertical, MySqlDocumenterSR.PropertyNameEvent)));
            model.AddProperty((new IncludableProperty("Security", null, PresentationType.Vertical, MySqlDocumenterSR.PropertyNameSecurity)));
            model.AddProperty((new IncludableProperty("Definer", null, PresentationType.Vertical, MySqlDocumenterSR.PropertyNameDefiner)));
            return model;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDocModel Build(IDbObjectModel dbObjectModel, IDocModel owner, BuilderContext context)
        {
            MySqlTriggerModel trigger = (MySqlTriggerModel)dbObjectModel;
            DocModel docModel = new DocModel("DmlTrigger") { Id = trigger.UID, Owner = owner };
            // Name is read from the new DocModel rather than added, then set and made visible.
            Property nameProperty = (Property)docModel.GetProperty("Name");
            nameProperty.Value = trigger.Name;
            nameProperty.Visible = true;
            docModel.AddProperty(new IncludableProperty("Type", trigger.Timing, PresentationType.Vertical, DocumenterSR.PropertyNameType));
            docModel.AddProperty((new IncludableProperty("Event", trigger.Event, PresentationType.Vertical, MySqlDocumenterSR.PropertyNameEvent)));
            // Security is derived from Definer. For example, "root@localhost" gives "Definer",
            // while a null or empty definer gives an empty string.
            docModel.AddProperty((new IncludableProperty("Security", string.IsNullOrEmpty(trigger.Definer) ? string.Empty : "Definer", PresentationType.Vertical, MySqlDocumenterSR.PropertyNameSecurity)));
            docModel.AddProperty((new IncludableProperty("Definer", trigger.Definer, PresentationType.Vertical, MySqlDocumenterSR.PropertyNameDefiner)));
            return docModel;
        }

        /// <summary>
        /// Triggers link no dependencies, so docModel and models are left untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BuildDependencies(IDocModel docModel, IDictionary<DbObjectType, IEnumerable<IDocModel>> models)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IncludableList<IDocModel> BuildTriggerModels(IList<IDbObjectModel> dbObjectModels, IDocModel owner)
        {
            IncludableList<IDocModel> result = new IncludableList<IDocModel>(dbObjectModels.Count);
            // Each item is cast to TriggerModel here and to MySqlTriggerModel inside Build, so the
            // list must hold MySQL triggers. The result is presized to the input count, and the
            // context passed is null.
            foreach (TriggerModel trigger in dbObjectModels)
            {
                result.Add(Build(trigger, owner, null));
            }
            return result;
        }
    }
}
