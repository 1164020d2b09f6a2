// Stand-in for the maker's MySQL provider module (Devart.SytaTor.MySql.MySqlProviderModule, the base
// of 008's MySqlDocumenterProviderModule): puts the MySQL provider's services and the metadata
// repository engine into the MySQL provider container.
using System;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Repository;

namespace Devart.SytaTor.MySql
{
	public abstract class MySqlProviderModule : ModuleBase
	{
		protected MySqlProviderModule()
			: base(Constants.MySqlProviderId)
		{
		}

		public override void Attach()
		{
			base.Attach();
			RegisterServices((IIocContainerBuilder)Container);
			RegisterShellServices();
		}

		/// <summary>
		/// The MySQL provider container: tokenizer, syntax schema, colours, name converter, the
		/// repository engine (source "ServerSource", repository, mapper), the model-to-script-object
		/// transformer and the dependency analyser ("Database"). Registrations already made
		/// (by the documenter's own registration) are kept.
		/// </summary>
		public static void RegisterServices(IIocContainerBuilder builder)
		{
			IIocContainer container = builder as IIocContainer;
			if (container == null || !container.IsRegistered<ITokenSourceProvider>())
			{
				builder.Register<SqlTokenSourceProvider, ITokenSourceProvider>();
			}
			if (container == null || !container.IsRegistered<ISyntaxSchema>())
			{
				builder.RegisterSingletone<SqlSyntaxSchema, ISyntaxSchema>();
			}
			if (container == null || !container.IsRegistered<ISqlLexerStyleColorer>())
			{
				builder.RegisterSingletone<SqlLexerStyleColorer, ISqlLexerStyleColorer>();
			}
			if (container == null || !container.IsRegistered<ISchemaObjectNameConverter>())
			{
				builder.RegisterSingletone<MySqlNameConverter, ISchemaObjectNameConverter>();
			}
			if (container == null || !container.IsRegistered<ISchemaComparisonOptions>())
			{
				builder.Register<SchemaComparisonOptions, ISchemaComparisonOptions>();
			}
			builder.Register<ServerSourceConnection, IDbObjectSourceConnection>();
			builder.Register<ServerSourceConnection, IDbObjectSourceConnection>("ServerSource");
			builder.Register<ObjectRepository, IObjectRepository>();
			builder.Register<ServerObjectMapper, IServerObjectMapper>();
			// Script objects and the dependency analyser (DependsOn/UsedBy of the documentation).
			builder.Register<Devart.SytaTor.DbObjects.MySql.MySqlDbObjectTransformer, Devart.SytaTor.DbObjects.IDbObjectTransformer>();
			builder.Register<Devart.SytaTor.Compare.MySqlDependencyBuilder, Devart.SytaTor.Compare.IDependencyBuilder>("Database");
		}

		/// <summary>
		/// Shell services the MySQL readers ask ServiceManager for: the provider list (with the MySQL
		/// language service) and the language service.
		/// </summary>
		public static void RegisterShellServices()
		{
			IDatabaseProviderService providers = ServiceManager.TryGetService<IDatabaseProviderService>();
			if (providers == null)
			{
				ServiceManager.AddService<IDatabaseProviderService>(new DatabaseProviderService());
			}
			else if (providers[Constants.MySqlProviderId] == null && providers is DatabaseProviderService)
			{
				DatabaseProvider mySql = new DatabaseProvider(Constants.MySqlProviderId, "MySQL");
				mySql.Register("LanguageService", () => new MySqlLanguageService());
				((DatabaseProviderService)providers).Add(mySql);
			}
			if (ServiceManager.TryGetService<ILanguageService>() == null)
			{
				ServiceManager.AddService<ILanguageService>(new MySqlLanguageService());
			}
		}
	}
}
