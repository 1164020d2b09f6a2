/*
 * Registers the Oracle documenter implementations in the IoC container, each mapped to the base
 * type or interface it stands for. Plain Register calls cover the director, view-model factory,
 * command-line editor builder and parameters, and the reader provider, which is registered under
 * the name "DocumenterReaderProvider". RegisterSingletone is used for the dependency builder,
 * controllers, image provider, both tree builders and the doc-model utilities.
 */
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Repository;
using App.Oracle.Metadata;
using Devart.Shell;

namespace Devart.SytaTor.Documenter.Oracle {

[IocRegistration]
public class IocModuleRegistration : IIocModuleRegistration {

	public void Register(IIocContainerBuilder builder) {
		builder.Register<OracleDocModelDirector, DocModelDirector>();
		builder.Register<OracleViewModelFactory, IViewModelFactory>();
		builder.Register<OracleServerReaderProvider, IServerReaderProvider>("DocumenterReaderProvider");
		builder.RegisterSingletone<OracleDependenciesBuilder, IDependenciesBuilder>();
		builder.RegisterSingletone<DescriptionSaveController, IDescriptionSaveController>();
		builder.RegisterSingletone<OracleConnectionController, IConnectionController>();
		builder.RegisterSingletone<HtmlImageProvider, IHtmlImageProvider>();
		builder.RegisterSingletone<DocumentTreeBuilder, IDocumentTreeBuilder>();
		builder.RegisterSingletone<OracleDatabaseTreeBuilder, IDatabaseTreeBuilder>();
		builder.RegisterSingletone<OracleDocModelUtils, DocModelUtils>();
		builder.Register<OracleDocumenterCmdEditorBuilder, Devart.SytaTor.Documenter.CommadLineSettingsEditor.DocumenterCmdEditorBuilder>();
		// The command-line parameters type is registered as itself rather than under a separate
		// base type.
		builder.Register<Devart.SytaTor.Documenter.ConsoleMode.DocumenterCommandLineParameters, Devart.SytaTor.Documenter.ConsoleMode.DocumenterCommandLineParameters>();
	}

}

}
