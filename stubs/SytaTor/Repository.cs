// Stand-in for the maker's metadata repository contracts (Devart.SytaTor.Repository): readers, the
// context they run in, the reader provider, model collections, repository options and errors.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels;

namespace Devart.SytaTor.Repository
{
	/// <summary>
	/// One metadata query: the repository calls BeforeFetch, GetQuery (skipped when empty), Read for
	/// each row, then AfterFetch. A reader runs after the readers whose names are in DependsOn.
	/// </summary>
	public interface IServerReader
	{
		string Name { get; }

		IServerReaderContext Context { get; set; }

		IList<string> DependsOn { get; }

		/// <summary>
		/// The query text for the database being read (its name is the argument); empty to skip.
		/// </summary>
		string GetQuery(string cmd);

		void Read(IDataReader reader);

		void BeforeFetch();

		void AfterFetch();
	}

	/// <summary>
	/// Chooses the readers for a server or database node of one provider.
	/// </summary>
	public interface IServerReaderProvider
	{
		void PrepareReaders(IDataConnectionSupport connection, IServerReaderContext context);

		/// <summary>
		/// The provider's empty server model (the root the server readers fill).
		/// </summary>
		IDbObjectModel GetServerModel(ILocation location);

		/// <summary>
		/// Adds the readers for context.Parent (a server or a database) with context.AddReader.
		/// </summary>
		void FillReaders(IServerReaderContext context);
	}

	/// <summary>
	/// Models a reader produced, as a list read by index (Get&lt;int&gt;(i)).
	/// </summary>
	public interface IDescribeModelCollection : IEnumerable<IDbObjectModel>
	{
		int Count { get; }

		void Add(IDbObjectModel model);

		IDbObjectModel Get<T>(T key);
	}

	public class ListModelCollection : IDescribeModelCollection
	{
		private readonly List<IDbObjectModel> models = new List<IDbObjectModel>();

		public ListModelCollection()
		{
		}

		public ListModelCollection(IEnumerable<IDbObjectModel> models)
		{
			this.models.AddRange(models);
		}

		public int Count
		{
			get { return models.Count; }
		}

		public void Add(IDbObjectModel model)
		{
			models.Add(model);
		}

		/// <summary>
		/// By index (int) or by name (string, the first model with that name).
		/// </summary>
		public IDbObjectModel Get<T>(T key)
		{
			object k = key;
			if (k is int)
			{
				return models[(int)k];
			}
			string name = k as string;
			if (name != null)
			{
				return models.FirstOrDefault(m => m.Name == name);
			}
			throw new ArgumentException("A model is found by index or name.", "key");
		}

		public IEnumerator<IDbObjectModel> GetEnumerator()
		{
			return models.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// Shared values of one repository fill (the intern pool of long texts).
	/// </summary>
	public interface IPropertiesCache
	{
	}

	/// <summary>
	/// Keeps one instance of each text, so models read from one server share equal source texts.
	/// </summary>
	public class InternPool : IPropertiesCache
	{
		private readonly Dictionary<string, string> texts = new Dictionary<string, string>(StringComparer.Ordinal);

		public string Intern(string text)
		{
			if (text == null)
			{
				return null;
			}
			lock (texts)
			{
				string shared;
				if (texts.TryGetValue(text, out shared))
				{
					return shared;
				}
				texts.Add(text, text);
				return text;
			}
		}
	}

	/// <summary>
	/// Makes data-type references of a provider (the reference's Object is the data type model).
	/// </summary>
	public interface ITypeHelper
	{
		/// <summary>
		/// names: the type name (last part) and its qualifiers; args: size arguments such as "10",
		/// "2"; modifiers: words after the type (unsigned). creator makes the reference.
		/// </summary>
		IDbObjectReference CreateTypeReference(IList<string> names, IList<string> args, IList<string> modifiers, ReferenceCreator creator);
	}

	/// <summary>
	/// Finds the parts of an object's source text that fill numbered properties.
	/// </summary>
	public interface ISourceHelper
	{
		IEnumerable<PropertyOffset> GetSourceOffsets(DbObjectType type, string sourceText);
	}

	/// <summary>
	/// What a reader sees while it runs: the node being read (Parent), the server, shared helpers,
	/// the root models and the collections of the readers it depends on.
	/// </summary>
	public interface IServerReaderContext
	{
		/// <summary>
		/// The node whose contents are read: the server model, or a database model on load-up.
		/// </summary>
		IDbObjectModel Parent { get; }

		ModelLoadUpInfo Info { get; }

		IServerInformation ServerInfo { get; }

		ISchemaObjectNameConverter NameConverter { get; }

		ITypeHelper TypeHelper { get; }

		ISourceHelper SourceHelper { get; }

		InternPool InternPool { get; }

		IPropertiesCache PropertiesCache { get; }

		IDataConnectionSupport Connection { get; }

		void AddReader(IServerReader reader);

		IDbObjectModel GetRootModel(DbObjectType type);

		void SetRootModel(IDbObjectModel model);

		/// <summary>
		/// The models of kind type (a key such as Column|Table) produced by the readers that reader
		/// depends on, nearest first; the root model of that kind when no such reader ran; an empty
		/// collection otherwise.
		/// </summary>
		IDescribeModelCollection GetCollection(IServerReader reader, DbObjectType type);

		void SetCollection(IServerReader reader, IDictionary<DbObjectType, IDescribeModelCollection> collections);

		/// <summary>
		/// Adds a model to the repository under the model whose UID is its ParentUID.
		/// </summary>
		void AddModel(IDbObjectModel model);

		/// <summary>
		/// The name of the database being read (on the server pass: the connection's database).
		/// </summary>
		string GetDatabaseName();
	}

	/// <summary>
	/// A model to read the contents of (a database to describe).
	/// </summary>
	public class ModelLoadUpInfo
	{
		public ModelLoadUpInfo(IDbObjectModel model)
		{
			Model = model;
		}

		public IDbObjectModel Model { get; private set; }
	}

	/// <summary>
	/// Decides whether an error while reading can be passed over (true) or stops the fill (false).
	/// </summary>
	public interface IErrorHandler
	{
		bool ProcessException(Exception exception, ErrorCategory category);
	}

	/// <summary>
	/// The server a repository reads, through a connection.
	/// </summary>
	public interface IDbObjectSourceConnection
	{
		string Name { get; }

		IDataConnectionSupport ConnectionSupport { get; }

		/// <summary>
		/// The database to read first (may be empty).
		/// </summary>
		string Database { get; }
	}

	public class RepositoryOptions
	{
		public RepositoryOptions(IDbObjectSourceConnection source)
		{
			Source = source;
		}

		public IDbObjectSourceConnection Source { get; private set; }

		public IErrorHandler ErrorHandler { get; set; }

		public bool DetectDependencies { get; set; }
	}

	/// <summary>
	/// Runs the readers a reader provider chooses and turns their rows into models.
	/// </summary>
	public interface IServerObjectMapper
	{
		IServerReaderProvider ReaderProvider { get; set; }

		IDbObjectSourceConnection Source { get; }
	}

	/// <summary>
	/// The models read from one server: FillAsync reads the server node (databases, accounts,
	/// grants), LoadUpAsync the contents of chosen models (a database's objects).
	/// </summary>
	public interface IObjectRepository : IDisposable
	{
		IServerObjectMapper Mapper { get; set; }

		RepositoryOptions Options { get; }

		Task FillAsync(IProgress progress);

		IList<IDbObjectModel> GetRootObjects(DbObjectType type);

		Task LoadUpAsync(List<ModelLoadUpInfo> models, IProgress progress);

		IDbObjectModel FindModel(string uid);
	}

	/// <summary>
	/// A row could not be joined to the model it belongs to.
	/// </summary>
	[Serializable]
	public class BindServerModelsException : Exception
	{
		public BindServerModelsException()
			: base("A read row could not be bound to its model.")
		{
		}

		public BindServerModelsException(string message)
			: base(message)
		{
		}

		protected BindServerModelsException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// A fill was asked for while another one is running.
	/// </summary>
	[Serializable]
	public class AlreadyRunningException : Exception
	{
		public AlreadyRunningException()
			: base("The operation is already running.")
		{
		}

		public AlreadyRunningException(string message)
			: base(message)
		{
		}

		protected AlreadyRunningException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
