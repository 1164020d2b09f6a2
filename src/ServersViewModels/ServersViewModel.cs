using Devart.Shell;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.ViewModel;

namespace ServersViewModels
{
	/// <summary>
	/// The preview view model of the list of servers: the CollectionViewModel binding of its description and of the
	/// sections to include.
	/// </summary>
	internal class ServersViewModel : CollectionViewModel
	{
		public ServersViewModel(IDocModel model, IIncludedSection includedSection, IEventAggregator events)
			: base(model, includedSection, events)
		{
		}
	}
}
