/*
 * Chooses the view model class for a documentation model. Collections are chosen by their name and
 * single models by their object type, each with a generic fallback. Every view model receives
 * whatever Events aggregator is assigned at the time of the call.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.ViewModel;
using Devart.SytaTor.Resources;
using Devart.Shell;

internal class ViewModelFactory : IViewModelFactory
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ViewModelFactory()
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public INotifyPropertyChanged CreateViewModel(IDocModel model, IIncludedSection section)
	{
		// Collections are tested first. The name checks are exact and case-sensitive, so any other
		// collection name falls back to CollectionViewModel.
		DocModelCollection docModelCollection = model as DocModelCollection;
		if (docModelCollection != null)
		{
			if (docModelCollection.Name == "Servers")
			{
				return new ServerListViewModel(docModelCollection, section, Events);
			}
			if (docModelCollection.Name == "Databases")
			{
				return new DatabaseListViewModel(docModelCollection, section, Events);
			}
			return new CollectionViewModel(docModelCollection, section, Events);
		}
		else
		{
			DocModel docModel = model as DocModel;
			// The Database and Server object types get their own view models, and every other
			// DocModel gets ObjectViewModel.
			if (docModel != null && docModel.ObjectType == "Database")
			{
				return new DatabaseViewModel(docModel, section, Events);
			}
			if (docModel != null && docModel.ObjectType == "Server")
			{
				return new ServerViewModel(docModel, section, Events);
			}
			if (docModel != null)
			{
				return new ObjectViewModel(docModel, section, Events);
			}
			// A model that is neither a DocModelCollection nor a DocModel is rejected, with its
			// runtime type named in the message.
			throw new ArgumentException("Unknown model type " + model.GetType().ToString());
		}
	}

	/// <summary>
	/// Set from outside. The value present at each call is passed to the view model being created.
	/// </summary>
	public IEventAggregator Events
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get;
		[MethodImpl(MethodImplOptions.NoInlining)]
		set;
	}
}
