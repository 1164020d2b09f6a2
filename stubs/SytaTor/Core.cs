// Stand-in for the maker's data-layer contracts (Devart.SytaTor): object models and references, the
// location a model was read from, server information, connections, provider ids.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.Repository;

namespace Devart.SytaTor
{
	/// <summary>
	/// Provider ids. Each names one provider container (ServiceManager.GetContainer) and is passed by
	/// the provider's documenter module, document factory and command-line provider.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// MySQL/MariaDB: the id of the MySQL provider module (008 MySqlDocumenterProviderModule).
		/// </summary>
		public static readonly Guid MySqlProviderId = new Guid("B593D99D-094E-4BFE-BE32-A52744872D82");

		/// <summary>
		/// Oracle (no provider module in the repository; a fixed id of its own).
		/// </summary>
		public static readonly Guid OracleProviderId = new Guid("0D3F1B9E-6A41-4C7B-9F0E-3C2A7E51B804");

		/// <summary>
		/// SQL Server (no provider module in the repository; a fixed id of its own).
		/// </summary>
		public static readonly Guid SqlProviderId = new Guid("6E2C4A17-8B35-4D90-A1F6-5B7D0C3E9A05");
	}

	/// <summary>
	/// Which schemas a connection reads: none chosen, its own (current) schema, or the system view.
	/// </summary>
	public enum SchemaType
	{
		None,
		Current,
		System
	}

	/// <summary>
	/// Where a model was read from.
	/// </summary>
	public interface ILocation
	{
	}

	/// <summary>
	/// A location on a server reached through a connection.
	/// </summary>
	public interface IServerLocation : ILocation
	{
		IDataConnectionSupport Connection { get; }
	}

	/// <summary>
	/// The members (child models) of a model.
	/// </summary>
	public interface IModelMembers : IEnumerable<IDbObjectModel>
	{
		/// <summary>
		/// The kinds of member that a load-up of the model reads (a database reads its schema objects).
		/// </summary>
		DbObjectType LoadUpMask { get; set; }

		IList<IDbObjectModel> GetMembers();

		IList<IDbObjectModel> GetMembersOfType(DbObjectType type);

		bool HasMemberOfType(DbObjectType type);

		void Add(IDbObjectModel member);

		void Clear();
	}

	/// <summary>
	/// Values kept by a small numeric key (the property ids of DbObjectModelPropertyID and the
	/// provider's own).
	/// </summary>
	public interface IModelProperties
	{
		T GetProperty<T>(byte key);

		void SetProperty<T>(byte key, T value);
	}

	/// <summary>
	/// A metadata object read from a server (server, database, table, column, user, permission ...).
	/// </summary>
	public interface IDbObjectModel
	{
		string UID { get; set; }

		string RootUID { get; set; }

		string ParentUID { get; set; }

		/// <summary>
		/// Reference to the parent model; its Object is the parent once the repository has resolved it.
		/// </summary>
		IDbObjectReference Parent { get; set; }

		string Name { get; set; }

		DbObjectType Type { get; }

		bool IsSystem { get; set; }

		ILocation Location { get; }

		ObjectModelName ModelName { get; }

		IModelMembers Members { get; }

		IModelProperties Properties { get; }

		/// <summary>
		/// References to other objects recorded with AddReference (default role, related key, ...).
		/// </summary>
		IList<IDbObjectReference> References { get; }

		void AddReference(IDbObjectReference reference);

		void SetCachedString(byte key, string value, IPropertiesCache cache);
	}

	/// <summary>
	/// A reference to an object by kind and name, under an optional parent reference. Object is the
	/// referenced model once resolved (or when set).
	/// </summary>
	public interface IDbObjectReference
	{
		string Name { get; set; }

		DbObjectType Type { get; set; }

		string Description { get; set; }

		ILocation Location { get; set; }

		IDbObjectReference Parent { get; set; }

		IDbObjectModel Object { get; set; }

		/// <summary>
		/// The names from the outermost named parent down to this one.
		/// </summary>
		IList<string> GetFullName();
	}

	/// <summary>
	/// A parsed script object (the language service's result).
	/// </summary>
	public interface IDbObject
	{
		string Name { get; }

		string FullName { get; }

		/// <summary>
		/// The kind's name, as the documentation models name their object types ("Table").
		/// </summary>
		string ObjectType { get; }
	}

	/// <summary>
	/// What a server is and supports: its version number (major*10000+minor*100+patch) and named
	/// feature flags and values.
	/// </summary>
	public interface IServerInformation : IPropertyProvider
	{
		Guid Provider { get; }

		int ServerVersionNumber { get; }

		string ServerVersion { get; }

		/// <summary>
		/// A named value (MySQL: "MySqlServerType", "Version", "CurrentUser", feature names).
		/// </summary>
		object GetProperty(string name, params object[] args);
	}

	/// <summary>
	/// Used by the provider's connection-control hooks.
	/// </summary>
	public enum ConnectionCreationOptions
	{
		Default = 0,
		Temporary = 1
	}

	/// <summary>
	/// A connection the user works with: its name, provider, connection string and state.
	/// </summary>
	public interface IDataConnection : IDisposable
	{
		Guid Id { get; }

		string Name { get; set; }

		Guid Provider { get; }

		Guid CategoryId { get; set; }

		string ConnectionString { get; set; }

		string DisplayConnectionString { get; }

		bool IsOpen { get; }

		bool SuppressConnectForm { get; set; }

		Image Image { get; }

		int IconIndex { get; }

		IDataConnectionSupport ConnectionSupport { get; }

		void Open();

		void Close();
	}

	/// <summary>
	/// The provider side of a connection: the open ADO.NET connection, the server information read
	/// from it, and the calls that run commands on it.
	/// </summary>
	public interface IDataConnectionSupport
	{
		IDataConnection DataConnection { get; }

		Guid Provider { get; }

		string ConnectionString { get; }

		string Database { get; }

		string ServerVersion { get; }

		SchemaType SchemaType { get; }

		bool IsOpen { get; }

		IServerInformation ServerInformation { get; }

		event AsyncCompletedEventHandler OpenAsyncCompleted;

		void Open();

		void OpenAsync();

		void Close();

		bool IsFatalError(Exception exception);

		/// <summary>
		/// Takes the ADO.NET connection for exclusive use (opening it if needed); give it back with
		/// UnlockIDbConnection.
		/// </summary>
		Devart.SytaTor.Data.IDbConnectionExtension LockIDbConnection();

		void UnlockIDbConnection(IDbConnection connection, bool closeReader, bool keepOpen);

		Devart.SytaTor.Data.IDbCommandExtension CreateCommand();

		void ChangeDatabase(IDbConnection connection, string database);

		void CreateDatabaseObject();
	}

	public class ConnectionsCancelEventArgs : CancelEventArgs
	{
		public ConnectionsCancelEventArgs(IList<IDataConnection> connections)
		{
			Connections = connections;
		}

		public IList<IDataConnection> Connections { get; private set; }
	}

	/// <summary>
	/// The shell's list of connections (interface only; the shell holds the list).
	/// </summary>
	public interface IDataConnectionService
	{
		int Count { get; }

		IDataConnection this[int index] { get; }

		event EventHandler<ConnectionsCancelEventArgs> ConnectionRemoving;

		event EventHandler<IDataConnection> ConnectionRemoved;

		IDataConnection FindConnection(Guid provider, string connectionString, string name, Guid categoryId);

		IDataConnection PromptAndAddConnection(Guid provider, bool open);

		void Add(IDataConnection connection);
	}
}
