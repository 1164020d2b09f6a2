/*
 * Chooses which view model to create for a documentation model: collections are matched by name
 * and single objects by object type, with generic collection and object view models as fallbacks.
 */
using System;
using System.ComponentModel;

namespace ViewModelFactories
{
    using Devart.SytaTor.Documenter;
    using Devart.SytaTor.Documenter.ViewModel;
    using Devart.Shell;
    using DatabasesViewModels;
    using ServersViewModels;
    using ServerViewModels;
    using DatabaseViewModels;

    internal class ViewModelFactory : IViewModelFactory
    {
        /// <summary>
        /// The event aggregator is set through this property and handed unchanged to every view
        /// model created, so it must be assigned before CreateViewModel is called.
        /// </summary>
        public IEventAggregator Events { get; set; }

        // Methods
        public INotifyPropertyChanged CreateViewModel(IDocModel model, IIncludedSection includedSection)
        {
            // Collections are checked first; only when the model is not a DocModelCollection is it
            // treated as a single DocModel.
            DocModelCollection collection = model as DocModelCollection;

            if (collection != null)
            {
                // Names are compared exactly, so only "Servers" and "Databases" get specialised
                // collection view models; every other collection gets CollectionViewModel.
                if (collection.Name == "Servers")
                {
                    return new ServersViewModel(collection, includedSection, Events);
                }

                if (collection.Name == "Databases")
                {
                    return new DatabasesViewModel(collection, includedSection, Events);
                }

                return new CollectionViewModel(collection, includedSection, Events);
            }

            DocModel docModel = model as DocModel;

            // Among single objects, Database and Server types get their own view models and any
            // other type gets ObjectViewModel.
            if (docModel.ObjectType == "Database")
            {
                return new DatabaseViewModel(docModel, includedSection, Events);
            }

            if (docModel.ObjectType == "Server")
            {
                return new ServerViewModel(docModel, includedSection, Events);
            }

            if (docModel != null)
            {
                return new ObjectViewModel(docModel, includedSection, Events);
            }

            throw new ArgumentException("Unknown model type " + model.GetType().ToString());
        }
    }
}
