using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using System.Linq;

namespace Devart.SytaTor.Documenter
{
	public class DocModelUtils
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DocModelUtils"/> class.
		/// </summary>
		/// <param name="container">The container.</param>
		public DocModelUtils(IIocContainer container)
		{
			Сontainer = container;
		}

		/// <summary>
		/// Gets or sets the container.
		/// </summary>
		/// <value>The container.</value>
		protected IIocContainer Сontainer { get; private set; }

		/// <summary>
		/// Extracts the collections.
		/// </summary>
		/// <param name="collections">The collections.</param>
		/// <param name="docModel">The doc model.</param>
		public static void ExtractCollections(List<IDocModelCollection> collections, IDocModel docModel)
		{
			foreach (var s in docModel.Members)
			{
				var store = s.Value as IDocModelCollection;
				if (store != null)
				{
					if (store.Objects.FirstOrDefault() != null)
					{
						collections.Add(store);
					}
					else
					{
						ExtractCollections(collections, store);
					}

				}
			}
		}

		/// <summary>
		/// Extracts the collections.
		/// </summary>
		/// <param name="collections">The collections.</param>
		/// <param name="docModel">The doc model.</param>
		public static void ExtractCollections(IDictionary<string, IList<IDocModel>> collections, IDocModel docModel)
		{
			foreach (var s in docModel.Members)
			{
				var store = s.Value as DocModelCollection;
				if (store != null)
				{
					var first = store.Objects.FirstOrDefault();
					if (first != null)
					{
						IList<IDocModel> destincationStore = null;
						if (collections.ContainsKey(first.ObjectType))
						{
							destincationStore = collections[first.ObjectType];
						}
						else
						{
							destincationStore = new List<IDocModel>();
							collections.Add(first.ObjectType, destincationStore);
						}

						destincationStore.AddRange(store.Objects.ToArray());
					}
					else
					{
						ExtractCollections(collections, store);
					}

				}
			}
		}

		/// <summary>
		/// Returns included databases under included servers. If an included server is itself a
		/// collection, only its databases are returned and later servers are ignored.
		/// </summary>
		public static IEnumerable<IDocModel> GetDatabasesForDocumentation(IDocModel rootModel)
		{
		    var servers = rootModel.GetMemberValue<IEnumerable<IDocModel>>("Servers");

			var databases = new List<IDocModel>(5);

			foreach (var server in servers)
			{
				if (((IIncludable)server).Included)
				{
					var dmc = server as DocModelCollection;
					if (dmc != null)
					{
						AddDatabases(databases, dmc);

						return databases;
					}

					foreach (var member in server.Members)
					{
						AddDatabases(databases, member.Value as DocModelCollection);
					}
				}
			}

			return databases;
		}

		/// <summary>
		/// Gets the type of the doc model token source provider.
		/// </summary>
		/// <param name="serverModel">The server doc model.</param>
		/// <returns>The token source provider for the provided doc model</returns>
		public virtual ITokenSourceProvider GetTokenSourceProvider(IDocModel serverModel)
		{
			return Сontainer.Resolve<ITokenSourceProvider>();
		}

		/// <summary>
		/// Determines whether doc model valid.
		/// </summary>
		/// <param name="model">The model.</param>
		/// <param name="errorMessage">The error message.</param>
		/// <returns>
		///   <c>true</c> if the model valid, set errorMessage param to null.
		/// If model is invalid errorMessage param should return reason why
		///   <c>false</c> if the specified model is not valid.
		/// </returns>
		public virtual bool IsValidDocModel(IDocModel model, out string errorMessage)
		{
			errorMessage = null;
            return true;
		}

		/// <summary>
		/// Tunes the script options.
		/// </summary>
		/// <param name="options">The options.</param>
		public virtual void TuneDocModelSqlScriptOption(ISchemaComparisonOptions options)
		{
			options.SetValue("ExcludeComments", true);
			if (options.IsOptionSupported("IncludeUseDatabase"))
			{
				options.SetValue("IncludeUseDatabase", false);
			}

			if (options.IsOptionSupported("BackupDatabase"))
			{
				options.SetValue("BackupDatabase", false);
			}

			options.SetValue("ExecuteAsSingleTransaction", false);
			options.SetValue("ExcludeDependencies", true);
			options.SetValue("DisableDependencyAnalysis", true);
			options.SetValue("PureScript", true);
		}

		/// <summary>
		/// Validates UID for docModlel.
		/// </summary>
		/// <param name="uid">The uid.</param>
		public virtual string ValidateUidForDocModlel(string uid)
		{
			return uid;
		}

		/// <summary>
		/// Adds the databases.
		/// </summary>
		/// <param name="databases">The databases.</param>
		/// <param name="docModelCollection">The doc model collection.</param>
		private static void AddDatabases(List<IDocModel> databases, DocModelCollection docModelCollection)
		{
			if (docModelCollection != null)
			{
				foreach (IDocModel database in docModelCollection)
				{
					if (((IIncludable)database).Included)
					{
						databases.Add(database);
					}
				}
			}
		}
	}
}
