/*
 * Binds the MySQL documenter's implementations to their service contracts in the IoC container,
 * using plain Register for the model director, reader provider and view model factory and
 * RegisterSingletone for the rest.
 */
namespace Devart.SytaTor.Documenter.MySql
{
    using Devart.SytaTor.Repository;
    using Devart.Shell;
    using BuilderRegistries;
    using MySqlRepositoryReaders;
    using DocModelUtilities;
    using ViewModelFactories;
    using DependencyBuilding;
    using ImageProviding;
    using DescriptionSaving;
    using ConnectionControlling;
    using TreeBuilding;
    using DatabaseTreeBuilding;
    using DocumenterConsole;

    [IocRegistration]
    public class IocModuleRegistration : Devart.Shell.IIocModuleRegistration
    {
        // Methods
        public void Register(IIocContainerBuilder builder)
        {
            builder.Register<MySqlDocModelDirector, DocModelDirector>();
            // This reader provider is registered under the name key DocumenterReaderProvider, so
            // it is told apart from other registrations of IServerReaderProvider by that name.
            builder.Register<ServerReaderProvider, IServerReaderProvider>("DocumenterReaderProvider");
            builder.Register<ViewModelFactory, IViewModelFactory>();
            builder.RegisterSingletone<MySqlDependenciesBuilder, IDependenciesBuilder>();
            builder.RegisterSingletone<MySqlDescriptionSaver, IDescriptionSaveController>();
            builder.RegisterSingletone<MySqlConnectionController, IConnectionController>();
            builder.RegisterSingletone<HtmlImageProvider, IHtmlImageProvider>();
            builder.RegisterSingletone<DocumentTreeBuilder, IDocumentTreeBuilder>();
            builder.RegisterSingletone<DatabaseTreeBuilder, IDatabaseTreeBuilder>();
            // MySqlDocModelUtils stands in for the DocModelUtils base class, so requests for
            // DocModelUtils get the MySQL overrides.
            builder.RegisterSingletone<MySqlDocModelUtils, DocModelUtils>();
            builder.RegisterSingletone<DocumenterCommandLineProvider, ICommandLineProvider>();
            // These last two concrete types are registered against themselves, so they are
            // resolved by their own type rather than through an interface.
            builder.RegisterSingletone<CommadLineSettingsEditor.DocumenterCmdEditorBuilder, CommadLineSettingsEditor.DocumenterCmdEditorBuilder>();
            builder.RegisterSingletone<ConsoleMode.DocumenterCommandLineParameters, ConsoleMode.DocumenterCommandLineParameters>();
        }
    }
}
