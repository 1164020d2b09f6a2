using Devart.Shell;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.ViewModel;

namespace DatabaseViewModels
{
	/// <summary>
	/// The preview view model of a database page: the ObjectViewModel binding of its description and of the
	/// sections to include.
	/// </summary>
	internal class DatabaseViewModel : ObjectViewModel
	{
		public DatabaseViewModel(IDocModel model, IIncludedSection includedSection, IEventAggregator events)
			: base(model, includedSection, events)
		{
		}
	}
}
