using Devart.Shell;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.ViewModel;

namespace ServerViewModels
{
	/// <summary>
	/// The preview view model of a server page: the ObjectViewModel binding of its description and of the
	/// sections to include.
	/// </summary>
	internal class ServerViewModel : ObjectViewModel
	{
		public ServerViewModel(IDocModel model, IIncludedSection includedSection, IEventAggregator events)
			: base(model, includedSection, events)
		{
		}
	}
}
