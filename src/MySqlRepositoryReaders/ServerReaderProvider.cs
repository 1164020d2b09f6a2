/*
 * Builds the set of metadata readers for a MySQL server tree and links them into dependency
 * chains. PrepareReaders caches the connection's server information. FillReaders then branches on
 * the parent's type. A server parent gets server, database, user, permission and optional role
 * readers. A database parent gets table readers plus optional view, function, procedure, trigger
 * and event readers. Each reader is made to depend, by name, on the reader whose objects it
 * refines. Optional readers are added only when the server information reports the matching
 * property, so the registered set varies by server.
 */
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.DbObjectModels.MySql;
using Metadata.Indexes;
using Metadata.Partitions;
using MySql.ProcedureParameters;
using MySql.Procedures;
using MySql.RolePermissions;
using MySql.Roles;
using MySql.RoleUserPrivileges;
using MySql.Server;
using MySql.Subpartitions;
using MySqlColumnPermissionMetadata;
using MySqlColumns;
using MySqlDatabases;
using MySqlPrivileges;
using MySqlTableMetadata;
using MySqlTriggerMetadata;
using MySqlUsers;
using MySqlViews;
using Permissions.Database;
using Permissions.Function;
using Permissions.Procedure;
using Permissions.RoleMembership;
using PrimaryKeyReaders;
using Queries.DefaultRoles;
using Queries.UserDefaultRoles;
using TablePermissions;

namespace MySqlRepositoryReaders
{
	#region ServerReaderProvider

	class ServerReaderProvider: IServerReaderProvider
	{
		/// <summary>
		/// Set only by PrepareReaders and read by every Get* method, so PrepareReaders must run
		/// before FillReaders is called for a server or database parent, or the first
		/// IsPropertySupported call throws a NullReferenceException.
		/// </summary>
		IServerInformation _serverInfo;

		public void PrepareReaders(IDataConnectionSupport connection, IServerReaderContext context)
		{
			_serverInfo = connection.ServerInformation;
		}

		public IDbObjectModel GetServerModel(ILocation location)
		{
			return new MySqlServerModel(location);
		}
		
		/// <summary>
		/// Parents other than a server or database get no readers at all.
		/// </summary>
		public void FillReaders(IServerReaderContext context)
		{
			if (context.Parent.Type == DbObjectType.Server)
				GetServerReaders(context);
			else if (context.Parent.Type == DbObjectType.Database)
			{
				// This loader is never added to the context; only its Name is used, as the
				// dependency target for every per-database reader.
				DatabasesLoader nameReader = new DatabasesLoader();
				
				GetDatabaseReaders(context, nameReader);
			}
		}

		/// <summary>
		/// The server and databases loaders are registered first because the readers added
		/// afterwards name them as dependencies.
		/// </summary>
		void GetServerReaders(IServerReaderContext context)
		{
			MySqlServerLoader server = new MySqlServerLoader();
			context.AddReader(server);
			
			DatabasesLoader databases = new DatabasesLoader();
			databases.AddDependency(server.Name);
			context.AddReader(databases);

			GetServerReaders(context, server);
			
			if (_serverInfo.IsPropertySupported("DatabaseRole"))
				GetDbRoleReaders(context, server);
		}

		/// <summary>
		/// Database and table permissions and role membership hang off the server loader, while
		/// default roles, column, function and procedure permissions and global grants hang off the
		/// users loader.
		/// </summary>
		void GetServerReaders(IServerReaderContext context, MySqlServerLoader server)
		{
			UserDataProvider users = new UserDataProvider();
			users.AddDependency(server.Name);
			context.AddReader(users);

			// At most one default-role query is added: the multiple-default-roles variant wins
			// when both properties are supported, and none is added when neither is.
			if (_serverInfo.IsPropertySupported("SupportsMultipleDefaultRoles"))
			{
				DefaultRolesQuery defaultRoles = new DefaultRolesQuery();
				defaultRoles.AddDependency(users.Name);
				context.AddReader(defaultRoles);
			}
			else if (_serverInfo.IsPropertySupported("SupportsDefaultRole"))
			{
				UserDefaultRolesQuery defaultRoles = new UserDefaultRolesQuery();
				defaultRoles.AddDependency(users.Name);
				context.AddReader(defaultRoles);
			}

			DatabasePermissions databasePermissions = new DatabasePermissions();
			databasePermissions.AddDependency(server.Name);
			context.AddReader(databasePermissions);

			TablePermissionProvider tablePermissions = new TablePermissionProvider();
			tablePermissions.AddDependency(server.Name);
			context.AddReader(tablePermissions);

			MySqlColumnPermissionLoader columnPermissions = new MySqlColumnPermissionLoader();
			columnPermissions.AddDependency(users.Name);
			context.AddReader(columnPermissions);

			if (_serverInfo.IsPropertySupported("Function"))
			{
				FunctionPermissions functionPermissions = new FunctionPermissions();
				functionPermissions.AddDependency(users.Name);
				context.AddReader(functionPermissions);
			}

			if (_serverInfo.IsPropertySupported("Procedure"))
			{
				ProcedurePermissions procedurePermissions = new ProcedurePermissions();
				procedurePermissions.AddDependency(users.Name);
				context.AddReader(procedurePermissions);
			}

			if (_serverInfo.IsPropertySupported("DatabaseRole"))
			{
				RoleMembershipPermissions membership = new RoleMembershipPermissions();
				membership.AddDependency(server.Name);
				context.AddReader(membership);
			}

			// Requires both that SupportsMariaEngine is not reported and that the version number
			// is strictly above 80000, so exactly 80000 gets no global-grants reader.
			if (!_serverInfo.IsPropertySupported("SupportsMariaEngine") && _serverInfo.ServerVersionNumber > 80000)
			{
				GlobalGrantsLoader principals = new GlobalGrantsLoader(DbObjectType.User);
				principals.AddDependency(users.Name);
				context.AddReader(principals);
			}	
		}

		/// <summary>
		/// Role-to-user privileges depend on the roles loader rather than the server loader; global
		/// grants reuse the user branch's version rule but are keyed to DatabaseRole.
		/// </summary>
		void GetDbRoleReaders(IServerReaderContext context, MySqlServerLoader server)
		{
			MySqlRolesLoader roles = new MySqlRolesLoader();
			roles.AddDependency(server.Name);
			context.AddReader(roles);
			
			MySqlRolePermissionsLoader rolePermissions = new MySqlRolePermissionsLoader();
			rolePermissions.AddDependency(server.Name);
			context.AddReader(rolePermissions);

			MySqlRoleUserPrivilegesLoader roleUsers = new MySqlRoleUserPrivilegesLoader();
			roleUsers.AddDependency(roles.Name);
			context.AddReader(roleUsers);

			if (!_serverInfo.IsPropertySupported("SupportsMariaEngine") && _serverInfo.ServerVersionNumber > 80000)
			{
				GlobalGrantsLoader principals = new GlobalGrantsLoader(DbObjectType.DatabaseRole);
				principals.AddDependency(roles.Name);
				context.AddReader(principals);
			}
		}
		
		/// <summary>
		/// Tables are always read, while each other object kind needs its own property in the
		/// server information.
		/// </summary>
		void GetDatabaseReaders(IServerReaderContext context, DatabasesLoader orgParentReader)
		{
			GetTableReaders(context, orgParentReader);
						
			if (_serverInfo.IsPropertySupported("View"))
				GetViewReaders(context, orgParentReader);

			if (_serverInfo.IsPropertySupported("Function"))
				GetFunctionReaders(context, orgParentReader);

			if (_serverInfo.IsPropertySupported("Procedure"))
				GetProcedureReaders(context, orgParentReader);

			if (_serverInfo.IsPropertySupported("Trigger"))
				GetTriggerReaders(context, orgParentReader);

			if( _serverInfo.IsPropertySupported("Event"))
				GetEventReaders(context, orgParentReader);
		}

		/// <summary>
		/// Builds the chains under the tables loader: columns then primary-key flags, indexes then
		/// table objects, details then keys, and with partitioning, partitions then subpartitions.
		/// The primary-key reader throws when a column model is missing, so it must follow the
		/// columns reader.
		/// </summary>
		void GetTableReaders(IServerReaderContext context, DatabasesLoader orgParentReader)
		{
			MySqlTableLoader tables = new MySqlTableLoader();
			tables.AddDependency(orgParentReader.Name);
			context.AddReader(tables);

			ColumnsLoader tableColumns = new ColumnsLoader(DbObjectType.Table);
			tableColumns.AddDependency(tables.Name);
			context.AddReader(tableColumns);

			PrimaryKeyColumnReader primaryKeysReader = new PrimaryKeyColumnReader();
			primaryKeysReader.AddDependency(tableColumns.Name);
			context.AddReader(primaryKeysReader);
			
			IndexReader indexReader = new IndexReader();
			indexReader.AddDependency(tables.Name);
			context.AddReader(indexReader);
			
			TableObjectsReader tableObjects = new TableObjectsReader(DbObjectType.Table);
			tableObjects.AddDependency(indexReader.Name);
			context.AddReader(tableObjects);

			TableDetailsReader tableDetails = new TableDetailsReader();
			tableDetails.AddDependency(tables.Name);
			context.AddReader(tableDetails);

			TableKeysReader tableKeys = new TableKeysReader();
			tableKeys.AddDependency(tableDetails.Name);
			context.AddReader(tableKeys);

			if (_serverInfo.IsPropertySupported("SupportsPartitioning"))
			{
				PartitionReader partitions= new PartitionReader();
				partitions.AddDependency(tables.Name);
				context.AddReader(partitions);
				
				MySqlSubpartitionsLoader subpartitions = new MySqlSubpartitionsLoader();
				subpartitions.AddDependency(partitions.Name);
				context.AddReader(subpartitions);
			}
		}

		void GetViewReaders(IServerReaderContext context, DatabasesLoader orgParentReader)
		{
			ViewListProvider views = new ViewListProvider();
			views.AddDependency(orgParentReader.Name);
			context.AddReader(views);
			
			// View columns reuse ColumnsLoader with the View type, hanging off the views list
			// instead of tables.
			ColumnsLoader viewColumns = new ColumnsLoader(DbObjectType.View);
			viewColumns.AddDependency(views.Name);
			context.AddReader(viewColumns);
		}
		
		void GetFunctionReaders(IServerReaderContext context, DatabasesLoader orgParentReader)
		{
			FunctionContainerReader functions = new FunctionContainerReader();
			functions.AddDependency(orgParentReader.Name);
			context.AddReader(functions);
			
			FunctionDetailsReader parameters = new FunctionDetailsReader();
			parameters.AddDependency(functions.Name);
			context.AddReader(parameters);
		}
		
		void GetProcedureReaders(IServerReaderContext context, DatabasesLoader orgParentReader)
		{
			MySqlProceduresLoader procedures = new MySqlProceduresLoader();
			procedures.AddDependency(orgParentReader.Name);
			context.AddReader(procedures);
			
			MySqlProcedureParametersLoader parameters = new MySqlProcedureParametersLoader();
			parameters.AddDependency(procedures.Name);
			context.AddReader(parameters);
		}
		
		void GetTriggerReaders(IServerReaderContext context, DatabasesLoader orgParentReader)
		{
			MySqlTriggerLoader triggers = new MySqlTriggerLoader();
			triggers.AddDependency(orgParentReader.Name);
			context.AddReader(triggers);
		}
		
		void GetEventReaders(IServerReaderContext context, DatabasesLoader orgParentReader)
		{
			EventReader events = new EventReader();
			events.AddDependency(orgParentReader.Name);
			context.AddReader(events);
		}
	}
	#endregion // ServerReaderProvider
}
