// Stand-in for the maker's Oracle provider module (Devart.SytaTor.Oracle, the provider the Oracle
// documenter module works with): puts the Oracle provider's services (tokenizer, syntax schema,
// name converter, data type helper, code formatter, UID generator, DDL writer) and the metadata
// repository engine into the Oracle provider container, lists the Oracle provider with the shell
// and lets connections of the provider be made (DataConnectionFactory).
using System;
using Devart.Shell;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.DbObjects.Oracle;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Repository;

namespace Devart.SytaTor.Oracle
{
	[Module("0D3F1B9E-6A41-4C7B-9F0E-3C2A7E51B804", true, Feature = "Provider")]
	public class OracleProviderModule : ModuleBase
	{
		public OracleProviderModule()
			: base(Constants.OracleProviderId)
		{
		}

		public override void Attach()
		{
			base.Attach();
			RegisterServices((IIocContainerBuilder)Container);
			RegisterShellServices();
		}

		/// <summary>
		/// The Oracle provider container. Registrations already made (by the documenter's own
		/// registration) are kept.
		/// </summary>
		public static void RegisterServices(IIocContainerBuilder builder)
		{
			IocContainer container = builder as IocContainer;
			Func<Type, bool> missing = type => container == null || !container.IsRegisteredHere(type);
			if (missing(typeof(ITokenSourceProvider)))
			{
				builder.Register<OracleTokenSourceProvider, ITokenSourceProvider>();
			}
			if (missing(typeof(ISyntaxSchema)))
			{
				builder.RegisterSingletone<SqlSyntaxSchema, ISyntaxSchema>();
			}
			if (missing(typeof(ISqlLexerStyleColorer)))
			{
				builder.RegisterSingletone<SqlLexerStyleColorer, ISqlLexerStyleColorer>();
			}
			if (missing(typeof(ISchemaObjectNameConverter)))
			{
				builder.RegisterSingletone<OracleNameConverter, ISchemaObjectNameConverter>();
			}
			if (missing(typeof(ISchemaComparisonOptions)))
			{
				builder.Register<SchemaComparisonOptions, ISchemaComparisonOptions>();
			}
			if (missing(typeof(ITypeHelper)))
			{
				builder.RegisterSingletone<OracleTypeHelper, ITypeHelper>();
			}
			if (missing(typeof(ICodeFormatter)))
			{
				builder.RegisterSingletone<OracleCodeFormatter, ICodeFormatter>();
			}
			if (missing(typeof(IDbObjectUIDGenerator)))
			{
				builder.RegisterSingletone<DbObjectUIDGenerator, IDbObjectUIDGenerator>();
			}
			if (missing(typeof(IDbObjectTransformer)))
			{
				builder.RegisterSingletone<OracleDbObjectTransformer, IDbObjectTransformer>();
			}
			builder.Register<ServerSourceConnection, IDbObjectSourceConnection>();
			builder.Register<ServerSourceConnection, IDbObjectSourceConnection>("ServerSource");
			builder.Register<ObjectRepository, IObjectRepository>();
			builder.Register<ServerObjectMapper, IServerObjectMapper>();
		}

		/// <summary>
		/// Lists the Oracle provider with the shell (IDatabaseProviderService) and lets
		/// SytaTorUtils.CreateConnection make Oracle connections.
		/// </summary>
		public static void RegisterShellServices()
		{
			if (!DataConnectionFactory.IsRegistered(Constants.OracleProviderId))
			{
				DataConnectionFactory.Register(Constants.OracleProviderId, (connectionString, name, category) => new OracleDataConnection(connectionString, name, category));
			}
			IDatabaseProviderService providers = ServiceManager.TryGetService<IDatabaseProviderService>();
			if (providers == null)
			{
				DatabaseProviderService service = new DatabaseProviderService();
				service.Add(new DatabaseProvider(Constants.OracleProviderId, "Oracle"));
				ServiceManager.AddService<IDatabaseProviderService>(service);
			}
			else if (providers[Constants.OracleProviderId] == null && providers is DatabaseProviderService)
			{
				((DatabaseProviderService)providers).Add(new DatabaseProvider(Constants.OracleProviderId, "Oracle"));
			}
		}
	}
}
