using System.ComponentModel;
using Devart.Shell;
using Devart.SytaTor.Documenter.ViewModel;

namespace Devart.SytaTor.Documenter
{
	/// <summary>
	/// Adds the DependsOn and UsedBy lists to the models of a described database.
	/// </summary>
	public interface IDependenciesBuilder
	{
		void Build(IDbObjectModel model, IDocModel docModel, string database, IDataConnectionSupport connectionSupport);
	}

	/// <summary>
	/// Makes the view model that the preview page of a documentation model binds to.
	/// </summary>
	public interface IViewModelFactory
	{
		IEventAggregator Events { get; set; }

		INotifyPropertyChanged CreateViewModel(IDocModel model, IIncludedSection includedSection);
	}

	/// <summary>
	/// Builds the selection tree of a documentation project.
	/// </summary>
	public interface IDocumentTreeBuilder
	{
		TreeViewModel Build(DocModel model, string[] checkedDatabases);
	}

	/// <summary>
	/// Fills the tree node of a database once the database is described.
	/// </summary>
	public interface IDatabaseTreeBuilder
	{
		void Build(TreeNodeViewModel node, IDocModel database);
	}

	/// <summary>
	/// Saves an object's description to the database.
	/// </summary>
	public interface IDescriptionSaveController
	{
		void Save(IDataConnection connection, IDocModel model, string description);
	}

	/// <summary>
	/// Tells whether the documenter supports the server of a connection.
	/// </summary>
	public interface IConnectionController
	{
		bool IsSupported(IDataConnection connection);
	}
}
