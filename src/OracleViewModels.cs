using Devart.Shell;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.ViewModel;

// The preview view models that the Oracle view-model factory (the global ViewModelFactory,
// src/ViewModelFactory.cs) makes for servers and schemas, beside it in the global namespace.

/// <summary>
/// The preview view model of the list of servers of an Oracle project.
/// </summary>
internal class ServerListViewModel : CollectionViewModel
{
	public ServerListViewModel(IDocModel model, IIncludedSection includedSection, IEventAggregator events)
		: base(model, includedSection, events)
	{
	}
}

/// <summary>
/// The preview view model of the list of schemas of an Oracle server.
/// </summary>
internal class DatabaseListViewModel : CollectionViewModel
{
	public DatabaseListViewModel(IDocModel model, IIncludedSection includedSection, IEventAggregator events)
		: base(model, includedSection, events)
	{
	}
}

/// <summary>
/// The preview view model of an Oracle server page.
/// </summary>
internal class ServerViewModel : ObjectViewModel
{
	public ServerViewModel(IDocModel model, IIncludedSection includedSection, IEventAggregator events)
		: base(model, includedSection, events)
	{
	}
}

/// <summary>
/// The preview view model of an Oracle schema page.
/// </summary>
internal class DatabaseViewModel : ObjectViewModel
{
	public DatabaseViewModel(IDocModel model, IIncludedSection includedSection, IEventAggregator events)
		: base(model, includedSection, events)
	{
	}
}
