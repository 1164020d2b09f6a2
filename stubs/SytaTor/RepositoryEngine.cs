// Stand-in for the maker's metadata repository engine (Devart.SytaTor.Repository): runs a provider's
// readers in dependency order against a live connection, keeps the models they produce in a tree
// keyed by UID, and resolves the references between models.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.Repository
{
	/// <summary>
	/// The server behind a repository. Resolved as IDbObjectSourceConnection with the arguments
	/// ("ServerSource", connectionSupport, database) or, under the name "ServerSource",
	/// (connectionSupport, database).
	/// </summary>
	public class ServerSourceConnection : IDbObjectSourceConnection
	{
		public ServerSourceConnection(string name, IDataConnectionSupport connectionSupport, string database)
		{
			if (connectionSupport == null)
			{
				throw new ArgumentNullException("connectionSupport");
			}
			Name = name;
			ConnectionSupport = connectionSupport;
			Database = database ?? string.Empty;
		}

		public ServerSourceConnection(IDataConnectionSupport connectionSupport, string database)
			: this("ServerSource", connectionSupport, database)
		{
		}

		public string Name { get; private set; }

		public IDataConnectionSupport ConnectionSupport { get; private set; }

		public string Database { get; private set; }
	}

	/// <summary>
	/// Runs readers: resolved as IServerObjectMapper with the argument (IDbObjectSourceConnection).
	/// </summary>
	public class ServerObjectMapper : IServerObjectMapper
	{
		public ServerObjectMapper(IDbObjectSourceConnection source)
		{
			Source = source;
		}

		public IServerReaderProvider ReaderProvider { get; set; }

		public IDbObjectSourceConnection Source { get; private set; }

		/// <summary>
		/// Lets the provider choose the readers for context.Parent, then runs them in dependency
		/// order: BeforeFetch, GetQuery (an empty query is skipped; a query that names @schema gets
		/// the database name as that parameter), Read per row, AfterFetch.
		/// </summary>
		public void Run(ServerReaderContext context, IErrorHandler errorHandler, IProgress progress, CancellationToken cancellation)
		{
			if (ReaderProvider == null)
			{
				throw new InvalidOperationException("The mapper has no reader provider.");
			}
			IDataConnectionSupport connection = context.Connection;
			ReaderProvider.PrepareReaders(connection, context);
			ReaderProvider.FillReaders(context);
			List<IServerReader> readers = OrderByDependencies(context.Readers);
			if (progress != null)
			{
				progress.MaxValue += readers.Count;
			}
			string database = context.GetDatabaseName();
			foreach (IServerReader reader in readers)
			{
				cancellation.ThrowIfCancellationRequested();
				try
				{
					reader.Context = context;
					reader.BeforeFetch();
					string query = reader.GetQuery(database);
					if (!string.IsNullOrEmpty(query))
					{
						var parameters = query.Contains("@schema") ? new Dictionary<string, object> { { "@schema", database } } : null;
						using (IDataReader rows = QueryHelper.ExecuteBufferedReader(connection, query, parameters))
						{
							while (rows.Read())
							{
								cancellation.ThrowIfCancellationRequested();
								reader.Read(rows);
							}
						}
					}
					reader.AfterFetch();
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (Exception exception)
				{
					if (errorHandler == null || !errorHandler.ProcessException(exception, default(ErrorCategory)))
					{
						throw;
					}
					System.Diagnostics.Trace.WriteLine("Reader " + reader.Name + " skipped: " + exception.Message);
				}
				if (progress != null)
				{
					progress.CurrentValue++;
				}
			}
		}

		/// <summary>
		/// Keeps the order readers were added in, moving a reader after the readers it names in
		/// DependsOn; a name no added reader has counts as the root (already there).
		/// </summary>
		public static List<IServerReader> OrderByDependencies(IList<IServerReader> readers)
		{
			List<IServerReader> ordered = new List<IServerReader>(readers.Count);
			List<IServerReader> pending = readers.ToList();
			HashSet<string> known = new HashSet<string>(readers.Select(r => r.Name ?? string.Empty));
			HashSet<string> done = new HashSet<string>();
			while (pending.Count > 0)
			{
				IServerReader next = pending.FirstOrDefault(r => (r.DependsOn ?? new string[0]).All(d => !known.Contains(d) || done.Contains(d) || d == r.Name));
				if (next == null)
				{
					// A dependency cycle: the rest run in the order they were added.
					next = pending[0];
				}
				pending.Remove(next);
				ordered.Add(next);
				if (!pending.Any(r => r.Name == next.Name))
				{
					done.Add(next.Name ?? string.Empty);
				}
			}
			return ordered;
		}
	}

	/// <summary>
	/// The context of one pass of readers (the server node, or one database).
	/// </summary>
	public class ServerReaderContext : IServerReaderContext
	{
		private readonly ObjectRepository repository;
		private readonly Dictionary<DbObjectType, IDbObjectModel> roots = new Dictionary<DbObjectType, IDbObjectModel>();
		private readonly List<IServerReader> readers = new List<IServerReader>();
		private readonly Dictionary<IServerReader, IDictionary<DbObjectType, IDescribeModelCollection>> collections = new Dictionary<IServerReader, IDictionary<DbObjectType, IDescribeModelCollection>>();

		public ServerReaderContext(ObjectRepository repository, IDbObjectModel parent, ModelLoadUpInfo info)
		{
			this.repository = repository;
			Parent = parent;
			Info = info ?? new ModelLoadUpInfo(parent);
			roots[DbObjectType.Server] = repository.ServerModel;
			if (parent != null && parent.Type != DbObjectType.Server)
			{
				roots[parent.Type] = parent;
			}
		}

		public IDbObjectModel Parent { get; private set; }

		public ModelLoadUpInfo Info { get; private set; }

		public IServerInformation ServerInfo
		{
			get { return repository.Connection.ServerInformation; }
		}

		public ISchemaObjectNameConverter NameConverter
		{
			get { return repository.NameConverter; }
		}

		public ITypeHelper TypeHelper
		{
			get { return repository.TypeHelper; }
		}

		public ISourceHelper SourceHelper
		{
			get { return repository.SourceHelper; }
		}

		public InternPool InternPool
		{
			get { return repository.InternPool; }
		}

		public IPropertiesCache PropertiesCache
		{
			get { return repository.InternPool; }
		}

		public IDataConnectionSupport Connection
		{
			get { return repository.Connection; }
		}

		public IList<IServerReader> Readers
		{
			get { return readers; }
		}

		public void AddReader(IServerReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			reader.Context = this;
			readers.Add(reader);
		}

		public IDbObjectModel GetRootModel(DbObjectType type)
		{
			IDbObjectModel model;
			return type != null && roots.TryGetValue(type, out model) ? model : null;
		}

		public void SetRootModel(IDbObjectModel model)
		{
			if (model != null)
			{
				roots[model.Type] = model;
			}
		}

		public IDescribeModelCollection GetCollection(IServerReader reader, DbObjectType type)
		{
			// Breadth-first over the readers named in DependsOn, then theirs.
			Queue<string> names = new Queue<string>(reader == null ? new string[0] : reader.DependsOn ?? new string[0]);
			HashSet<string> seen = new HashSet<string>();
			while (names.Count > 0)
			{
				string name = names.Dequeue();
				if (!seen.Add(name))
				{
					continue;
				}
				foreach (IServerReader dependency in readers.Where(r => r.Name == name && !ReferenceEquals(r, reader)).Reverse())
				{
					IDictionary<DbObjectType, IDescribeModelCollection> produced;
					IDescribeModelCollection collection;
					if (collections.TryGetValue(dependency, out produced) && produced != null && produced.TryGetValue(type, out collection))
					{
						return collection;
					}
					foreach (string next in dependency.DependsOn ?? new string[0])
					{
						names.Enqueue(next);
					}
				}
			}
			IDbObjectModel root = GetRootModel(type);
			if (root != null)
			{
				return new ListModelCollection(new[] { root });
			}
			return new ListModelCollection();
		}

		public void SetCollection(IServerReader reader, IDictionary<DbObjectType, IDescribeModelCollection> produced)
		{
			collections[reader] = produced ?? new Dictionary<DbObjectType, IDescribeModelCollection>();
		}

		public void AddModel(IDbObjectModel model)
		{
			repository.AddModel(model);
		}

		public string GetDatabaseName()
		{
			if (Parent != null && Parent.Type == DbObjectType.Database)
			{
				return Parent.Name;
			}
			IDbObjectModel database = GetRootModel(DbObjectType.Database);
			if (database != null)
			{
				return database.Name;
			}
			return repository.Options.Source.Database ?? repository.Connection.Database ?? string.Empty;
		}
	}

	/// <summary>
	/// The location of every model of a repository: the connection, and the resolver of references.
	/// </summary>
	public class RepositoryLocation : IServerLocation, IReferenceResolver
	{
		private readonly ObjectRepository repository;

		public RepositoryLocation(ObjectRepository repository, IDataConnectionSupport connection)
		{
			this.repository = repository;
			Connection = connection;
		}

		public IDataConnectionSupport Connection { get; private set; }

		public IDbObjectModel Resolve(IDbObjectReference reference)
		{
			return repository.Resolve(reference);
		}
	}

	/// <summary>
	/// MySQL data types: the reference's Object is a MySqlDataTypeModel with size arguments applied.
	/// </summary>
	public class MySqlTypeHelper : ITypeHelper
	{
		private readonly ILocation location;
		private readonly ISchemaObjectNameConverter converter;

		public MySqlTypeHelper(ILocation location, ISchemaObjectNameConverter converter)
		{
			this.location = location;
			this.converter = converter;
		}

		private static readonly HashSet<string> Numeric = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"double", "float", "real", "decimal", "dec", "fixed", "numeric", "int", "integer", "bigint", "mediumint", "smallint", "tinyint", "bit",
			"time", "datetime", "timestamp"
		};

		public IDbObjectReference CreateTypeReference(IList<string> names, IList<string> args, IList<string> modifiers, ReferenceCreator creator)
		{
			string name = names == null || names.Count == 0 ? string.Empty : names[names.Count - 1];
			IDbObjectReference reference = creator != null ? creator(names, default(TextSpan), DbObjectType.DataType, "DataType") : new DbObjectReference { Name = name, Type = DbObjectType.DataType, Description = "DataType" };
			var model = new DbObjectModels.MySql.MySqlDataTypeModel(new ObjectModelName(converter) { Name = reference.Name ?? name }, location);
			if (args != null && args.Count > 0)
			{
				string lower = (name ?? string.Empty).ToLowerInvariant();
				if (lower == "enum" || lower == "set")
				{
					model.EnumValues = args.ToList();
				}
				else if (Numeric.Contains(lower))
				{
					model.Precision = ParseInt(args[0]);
					if (args.Count > 1)
					{
						model.Scale = ParseInt(args[1]);
					}
				}
				else
				{
					model.Length = ParseInt(args[0]);
				}
			}
			reference.Object = model;
			return reference;
		}

		private static int? ParseInt(string text)
		{
			int value;
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
		}
	}

	/// <summary>
	/// Providers' types: a plain data type model for every name.
	/// </summary>
	public class DefaultTypeHelper : ITypeHelper
	{
		private readonly ILocation location;
		private readonly ISchemaObjectNameConverter converter;

		public DefaultTypeHelper(ILocation location, ISchemaObjectNameConverter converter)
		{
			this.location = location;
			this.converter = converter;
		}

		public IDbObjectReference CreateTypeReference(IList<string> names, IList<string> args, IList<string> modifiers, ReferenceCreator creator)
		{
			string name = names == null || names.Count == 0 ? string.Empty : names[names.Count - 1];
			IDbObjectReference reference = creator != null ? creator(names, default(TextSpan), DbObjectType.DataType, "DataType") : new DbObjectReference { Name = name, Type = DbObjectType.DataType, Description = "DataType" };
			var model = new DataTypeModel(new ObjectModelName(converter) { Name = reference.Name ?? name }, location);
			if (args != null && args.Count > 0)
			{
				int value;
				if (int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				{
					model.Length = value;
				}
			}
			reference.Object = model;
			return reference;
		}
	}

	/// <summary>
	/// No numbered parts are taken from source texts.
	/// </summary>
	public class EmptySourceHelper : ISourceHelper
	{
		public IEnumerable<PropertyOffset> GetSourceOffsets(DbObjectType type, string sourceText)
		{
			return Enumerable.Empty<PropertyOffset>();
		}
	}

	/// <summary>
	/// The repository: resolved as IObjectRepository with the argument (RepositoryOptions).
	/// </summary>
	public class ObjectRepository : IObjectRepository
	{
		private readonly object sync = new object();
		private readonly Dictionary<string, IDbObjectModel> models = new Dictionary<string, IDbObjectModel>(StringComparer.Ordinal);
		private readonly List<IDbObjectModel> roots = new List<IDbObjectModel>();
		private RepositoryLocation location;
		private bool disposed;

		public ObjectRepository(RepositoryOptions options)
		{
			if (options == null || options.Source == null)
			{
				throw new ArgumentException("The repository needs a source connection.", "options");
			}
			Options = options;
			InternPool = new InternPool();
		}

		public RepositoryOptions Options { get; private set; }

		public IServerObjectMapper Mapper { get; set; }

		public IDataConnectionSupport Connection
		{
			get { return Options.Source.ConnectionSupport; }
		}

		public IDbObjectModel ServerModel { get; private set; }

		public RepositoryLocation Location
		{
			get { return location; }
		}

		public ISchemaObjectNameConverter NameConverter { get; private set; }

		public ITypeHelper TypeHelper { get; private set; }

		public ISourceHelper SourceHelper { get; private set; }

		public InternPool InternPool { get; private set; }

		public Task FillAsync(IProgress progress)
		{
			return Task.Factory.StartNew(() => Fill(progress), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}

		public Task LoadUpAsync(List<ModelLoadUpInfo> infos, IProgress progress)
		{
			return Task.Factory.StartNew(() => LoadUp(infos, progress), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}

		/// <summary>
		/// Reads the server node again from scratch.
		/// </summary>
		public void Fill(IProgress progress)
		{
			CheckDisposed();
			ServerObjectMapper mapper = GetMapper();
			CancellationToken cancellation = progress == null ? CancellationToken.None : progress.CancellationToken;
			lock (sync)
			{
				models.Clear();
				roots.Clear();
				InternPool = new InternPool();
				IDataConnectionSupport connection = Connection;
				if (connection.ServerInformation == null || !connection.IsOpen)
				{
					connection.Open();
				}
				location = new RepositoryLocation(this, connection);
				PrepareHelpers(connection);
				IDbObjectModel server = mapper.ReaderProvider.GetServerModel(location);
				if (string.IsNullOrEmpty(server.Name) && connection.DataConnection != null)
				{
					server.Name = connection.DataConnection.Name;
				}
				server.Properties.SetProperty<string>(DbObjectModelPropertyID.ConnectedUser, GetConnectedUser(connection));
				ServerModel = server;
				AddModel(server);
				StartProgress(progress, "Reading the server");
				try
				{
					mapper.Run(new ServerReaderContext(this, server, new ModelLoadUpInfo(server)), Options.ErrorHandler, progress, cancellation);
					ResolveReferences();
				}
				finally
				{
					FinishProgress(progress);
				}
			}
		}

		/// <summary>
		/// Reads the contents of each model (a database): its earlier contents are dropped first.
		/// </summary>
		public void LoadUp(IList<ModelLoadUpInfo> infos, IProgress progress)
		{
			CheckDisposed();
			ServerObjectMapper mapper = GetMapper();
			CancellationToken cancellation = progress == null ? CancellationToken.None : progress.CancellationToken;
			lock (sync)
			{
				if (ServerModel == null)
				{
					throw new InvalidOperationException("The repository is not filled.");
				}
				StartProgress(progress, "Reading objects");
				try
				{
					foreach (ModelLoadUpInfo info in infos ?? new ModelLoadUpInfo[0])
					{
						cancellation.ThrowIfCancellationRequested();
						IDbObjectModel model = info.Model;
						foreach (IDbObjectModel member in model.Members.ToList())
						{
							RemoveModel(member);
						}
						model.Members.Clear();
						mapper.Run(new ServerReaderContext(this, model, info), Options.ErrorHandler, progress, cancellation);
					}
					ResolveReferences();
				}
				finally
				{
					FinishProgress(progress);
				}
			}
		}

		public IList<IDbObjectModel> GetRootObjects(DbObjectType type)
		{
			lock (sync)
			{
				return roots.Where(m => type == null || type.Contains(m.Type)).ToList();
			}
		}

		public IDbObjectModel FindModel(string uid)
		{
			IDbObjectModel model;
			return uid != null && models.TryGetValue(uid, out model) ? model : null;
		}

		/// <summary>
		/// Gives the model a UID (parent UID / kind : name, made unique), puts it under the model whose
		/// UID is its ParentUID (or among the roots) and sets its Parent reference's Object.
		/// </summary>
		public void AddModel(IDbObjectModel model)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}
			IDbObjectModel parent = FindModel(model.ParentUID);
			if (string.IsNullOrEmpty(model.UID) || models.ContainsKey(model.UID) && !ReferenceEquals(models[model.UID], model))
			{
				model.UID = MakeUid(model, parent);
			}
			models[model.UID] = model;
			if (parent != null)
			{
				parent.Members.Add(model);
				if (model.Parent == null)
				{
					model.Parent = new DbObjectReference { Name = parent.Name, Type = parent.Type, Location = location };
				}
				model.Parent.Object = parent;
				if (string.IsNullOrEmpty(model.RootUID))
				{
					model.RootUID = parent.UID;
				}
			}
			else if (!roots.Contains(model))
			{
				roots.Add(model);
			}
		}

		private string MakeUid(IDbObjectModel model, IDbObjectModel parent)
		{
			DbObjectModel objectModel = model as DbObjectModel;
			string name = objectModel != null ? objectModel.GetUidName() : model.Name;
			string baseUid = (parent != null ? parent.UID + "/" : string.Empty) + DbObjectType.ToString(model.Type, true) + ":" + (name ?? string.Empty);
			string uid = baseUid;
			for (int i = 2; models.ContainsKey(uid); i++)
			{
				uid = baseUid + "#" + i.ToString(CultureInfo.InvariantCulture);
			}
			return uid;
		}

		private void RemoveModel(IDbObjectModel model)
		{
			foreach (IDbObjectModel member in model.Members.ToList())
			{
				RemoveModel(member);
			}
			if (model.UID != null)
			{
				models.Remove(model.UID);
			}
			roots.Remove(model);
		}

		/// <summary>
		/// Sets the Object of every model's parent reference and the Location of references that have
		/// none, so that the other references resolve when they are read.
		/// </summary>
		private void ResolveReferences()
		{
			foreach (IDbObjectModel model in models.Values.ToList())
			{
				if (model.Parent != null)
				{
					if (model.Parent.Object == null)
					{
						model.Parent.Object = FindModel(model.ParentUID) ?? Resolve(model.Parent);
					}
					AttachLocation(model.Parent);
				}
				DbObjectModel objectModel = model as DbObjectModel;
				IEnumerable<IDbObjectReference> references = objectModel != null ? objectModel.GetAllReferences() : model.References;
				foreach (IDbObjectReference reference in references)
				{
					AttachLocation(reference);
				}
			}
		}

		private void AttachLocation(IDbObjectReference reference)
		{
			for (IDbObjectReference current = reference; current != null; current = current.Parent)
			{
				if (current.Location == null && current.Type != DbObjectType.DataType)
				{
					current.Location = location;
				}
			}
		}

		/// <summary>
		/// Finds the model a reference names: the server for a server reference; under the resolved
		/// parent when the reference has a parent; else any model of that kind and name. Names match
		/// exactly, then ignoring case; accounts also match "name@host".
		/// </summary>
		public IDbObjectModel Resolve(IDbObjectReference reference)
		{
			if (reference == null || reference.Type == null || reference.Type == DbObjectType.DataType)
			{
				return null;
			}
			if (reference.Type.Contains(DbObjectType.Server))
			{
				return ServerModel;
			}
			IEnumerable<IDbObjectModel> candidates;
			if (reference.Parent != null)
			{
				IDbObjectModel parent = reference.Parent.Object ?? Resolve(reference.Parent);
				if (parent == null)
				{
					return null;
				}
				candidates = parent.Members;
			}
			else
			{
				candidates = models.Values;
			}
			List<IDbObjectModel> ofType = candidates.Where(m => m.Type != null && reference.Type.Contains(m.Type)).ToList();
			IDbObjectModel found = ofType.FirstOrDefault(m => Matches(m, reference.Name, StringComparison.Ordinal));
			return found ?? ofType.FirstOrDefault(m => Matches(m, reference.Name, StringComparison.OrdinalIgnoreCase));
		}

		private static bool Matches(IDbObjectModel model, string name, StringComparison comparison)
		{
			DbObjectModel objectModel = model as DbObjectModel;
			if (comparison == StringComparison.Ordinal && objectModel != null)
			{
				return objectModel.MatchesReferenceName(name);
			}
			return string.Equals(model.Name, name, comparison);
		}

		private ServerObjectMapper GetMapper()
		{
			ServerObjectMapper mapper = Mapper as ServerObjectMapper;
			if (mapper == null)
			{
				if (Mapper == null)
				{
					throw new InvalidOperationException("The repository has no mapper.");
				}
				mapper = new ServerObjectMapper(Options.Source) { ReaderProvider = Mapper.ReaderProvider };
			}
			if (mapper.ReaderProvider == null)
			{
				throw new InvalidOperationException("The mapper has no reader provider.");
			}
			return mapper;
		}

		/// <summary>
		/// Name converter, type helper and source helper of the provider: those registered in the
		/// provider's container, else the built-in ones (MySQL's for the MySQL provider).
		/// </summary>
		private void PrepareHelpers(IDataConnectionSupport connection)
		{
			Guid provider = connection.Provider;
			IIocContainer container = null;
			try
			{
				container = ServiceManager.GetContainer(provider);
			}
			catch (Exception)
			{
				container = null;
			}
			bool mySql = provider == Constants.MySqlProviderId;
			NameConverter = Resolve<ISchemaObjectNameConverter>(container) ?? (mySql ? new MySqlNameConverter() : (ISchemaObjectNameConverter)new SchemaObjectNameConverter('"', '\'', true, null));
			TypeHelper = Resolve<ITypeHelper>(container) ?? (mySql ? new MySqlTypeHelper(location, NameConverter) : (ITypeHelper)new DefaultTypeHelper(location, NameConverter));
			SourceHelper = Resolve<ISourceHelper>(container) ?? new EmptySourceHelper();
		}

		private static T Resolve<T>(IIocContainer container) where T : class
		{
			if (container == null)
			{
				return null;
			}
			try
			{
				return container.IsRegistered<T>() ? container.Resolve<T>() : null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static string GetConnectedUser(IDataConnectionSupport connection)
		{
			string user = null;
			if (connection.ServerInformation != null)
			{
				user = connection.ServerInformation.GetProperty("CurrentUser") as string;
			}
			if (string.IsNullOrEmpty(user) && connection.DataConnection != null)
			{
				user = connection.DataConnection.Name;
			}
			return string.IsNullOrEmpty(user) ? "?" : user;
		}

		private static void StartProgress(IProgress progress, string text)
		{
			if (progress != null)
			{
				progress.StartValue = 0;
				progress.CurrentValue = 0;
				progress.MaxValue = 0;
				progress.StartProgress(text);
			}
		}

		private static void FinishProgress(IProgress progress)
		{
			if (progress != null)
			{
				progress.FinishProgress();
			}
		}

		private void CheckDisposed()
		{
			if (disposed)
			{
				throw new ObjectDisposedException("ObjectRepository");
			}
		}

		public void Dispose()
		{
			disposed = true;
			lock (sync)
			{
				models.Clear();
				roots.Clear();
			}
		}
	}
}
