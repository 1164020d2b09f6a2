using Devart.Shell;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.ViewModel;

namespace DatabasesViewModels
{
	/// <summary>
	/// The preview view model of the list of databases of a server: the CollectionViewModel binding of its description and of the
	/// sections to include.
	/// </summary>
	internal class DatabasesViewModel : CollectionViewModel
	{
		public DatabasesViewModel(IDocModel model, IIncludedSection includedSection, IEventAggregator events)
			: base(model, includedSection, events)
		{
		}
	}
}
