/*
 * Registers Oracle metadata readers with a reader context, giving each one the Name of the reader
 * it builds on, so the registrations form a tree for each object kind. PrepareReaders stores the
 * connection. FillReaders then branches on the parent object: at server level it adds the server,
 * schema and user readers, plus role and profile readers when DBA privileges are present; at
 * database level it adds readers for tables, views, routines, packages, types and the other schema
 * objects. Some readers depend on server feature properties. The table and materialized-view paths
 * read the stored connection, so PrepareReaders must run before a database-level FillReaders.
 */
using System;
using System.Data;
using System.Data.Common;
namespace App.Oracle.Metadata {
	/// <summary>
	/// The only state it keeps is the connection captured in PrepareReaders.
	/// </summary>
	class OracleServerReaderProvider : global::Devart.SytaTor.Repository.IServerReaderProvider {
		/// <summary>
		/// Null until PrepareReaders runs, and replaced on each call. Only the table and
		/// materialized-view paths read it, to check the DBA-privilege property and the schema
		/// type.
		/// </summary>
		global::Devart.SytaTor.IDataConnectionSupport connectionSupport;
		/// <summary>
		/// The context argument is not used; only the connection is kept for later FillReaders
		/// calls.
		/// </summary>
		public void PrepareReaders (global::Devart.SytaTor.IDataConnectionSupport connection, global::Devart.SytaTor.Repository.IServerReaderContext context) {
			connectionSupport = connection;
		}
		/// <summary>
		/// Returns a new server model for the given location on every call, independent of any
		/// reader state.
		/// </summary>
		public global::Devart.SytaTor.IDbObjectModel GetServerModel (global::Devart.SytaTor.ILocation location) {
			return new global::Devart.SytaTor.DbObjectModels.Oracle.OracleServerModel (location);
		}
		/// <summary>
		/// Chooses the reader set from the parent's type: Server gets the server-level tree,
		/// Database gets the schema-object tree, and any other type adds no readers.
		/// </summary>
		public void FillReaders (global::Devart.SytaTor.Repository.IServerReaderContext context) {
			if (context.Parent.Type == global::Devart.SytaTor.DbObjectType.Server) {
				FillServerReaders (context);
				return;
			}
			// The new SchemaReader is created only so its Name can serve as the dependency key for
			// the schema-object readers; this instance itself is not added to the context.
			if (context.Parent.Type == global::Devart.SytaTor.DbObjectType.Database)
			FillSchemaReaders (context, new global::App.Oracle.Metadata.SchemaReader ());
		}
		/// <summary>
		/// Order of registration: the server reader first, then the schema reader and the user
		/// readers that depend on its Name, then the role and profile readers if the privilege
		/// check passes.
		/// </summary>
		void FillServerReaders (global::Devart.SytaTor.Repository.IServerReaderContext context) {
			global::App.Oracle.Metadata.ServerReader serverReader = new global::App.Oracle.Metadata.ServerReader ();
			context.AddReader (serverReader);
			global::App.Oracle.Metadata.SchemaReader schemaReader = new global::App.Oracle.Metadata.SchemaReader ();
			// The schema reader depends on the server reader, and every database-level reader
			// depends on a schema reader's Name, which links the two levels.
			schemaReader.AddDependency (serverReader.Name);
			context.AddReader (schemaReader);
			AddUserReaders (context, serverReader);
			// The (bool) cast throws if the property is missing or null. Role and profile
			// readers are registered only when the property is true, so without it the output has
			// users and no roles or profiles.
			if ((bool)serverReader.GetServerInfo ().GetProperty ("HasDbaPrivileges"))
			{
				AddRoleReaders (context, serverReader);
				AddProfileReaders (context, serverReader);
			}
		}
		/// <summary>
		/// Adds four readers. System privileges, object permissions and role grants all depend on
		/// the user loader. The last two pass DbObjectType.User to reader classes that the role
		/// path also uses.
		/// </summary>
		void AddUserReaders (global::Devart.SytaTor.Repository.IServerReaderContext context, global::App.Oracle.Metadata.ServerReader serverReader) {
			global::App.Oracle.Metadata.OracleUserLoader users = new global::App.Oracle.Metadata.OracleUserLoader ();
			users.AddDependency (serverReader.Name);
			context.AddReader (users);
			global::App.Oracle.Metadata.UserSystemPrivilegeReader systemPrivileges = new global::App.Oracle.Metadata.UserSystemPrivilegeReader ();
			systemPrivileges.AddDependency (users.Name);
			context.AddReader (systemPrivileges);
			global::App.Oracle.Metadata.ObjectPermissionReader objectPermissions = new global::App.Oracle.Metadata.ObjectPermissionReader (global::Devart.SytaTor.DbObjectType.User);
			objectPermissions.AddDependency (users.Name);
			context.AddReader (objectPermissions);
			global::App.Oracle.Metadata.RolePrivilegeReader rolePrivileges = new global::App.Oracle.Metadata.RolePrivilegeReader (global::Devart.SytaTor.DbObjectType.User);
			rolePrivileges.AddDependency (users.Name);
			context.AddReader (rolePrivileges);
		}
		/// <summary>
		/// Mirrors AddUserReaders for roles by passing DatabaseRole to the shared permission and
		/// role-grant classes, and adds RoleUserPrivilegeReader as a fifth child. It is reached
		/// only when HasDbaPrivileges is true.
		/// </summary>
		void AddRoleReaders (global::Devart.SytaTor.Repository.IServerReaderContext context, global::App.Oracle.Metadata.ServerReader serverReader) {
			global::App.Oracle.Metadata.RoleReader roles = new global::App.Oracle.Metadata.RoleReader ();
			roles.AddDependency (serverReader.Name);
			context.AddReader (roles);
			global::App.Oracle.Metadata.SystemPrivilegeReader systemPrivileges = new global::App.Oracle.Metadata.SystemPrivilegeReader ();
			systemPrivileges.AddDependency (roles.Name);
			context.AddReader (systemPrivileges);
			global::App.Oracle.Metadata.ObjectPermissionReader objectPermissions = new global::App.Oracle.Metadata.ObjectPermissionReader (global::Devart.SytaTor.DbObjectType.DatabaseRole);
			objectPermissions.AddDependency (roles.Name);
			context.AddReader (objectPermissions);
			global::App.Oracle.Metadata.RolePrivilegeReader rolePrivileges = new global::App.Oracle.Metadata.RolePrivilegeReader (global::Devart.SytaTor.DbObjectType.DatabaseRole);
			rolePrivileges.AddDependency (roles.Name);
			context.AddReader (rolePrivileges);
			global::App.Oracle.Metadata.RoleUserPrivilegeReader userPrivileges = new global::App.Oracle.Metadata.RoleUserPrivilegeReader ();
			userPrivileges.AddDependency (roles.Name);
			context.AddReader (userPrivileges);
		}
		/// <summary>
		/// Profiles depend on the server reader. The resources reader, which comes from a different
		/// namespace than the others, depends on profiles.
		/// </summary>
		void AddProfileReaders (global::Devart.SytaTor.Repository.IServerReaderContext context, global::App.Oracle.Metadata.ServerReader serverReader) {
			global::App.Oracle.Metadata.ProfileObjectReader profiles = new global::App.Oracle.Metadata.ProfileObjectReader ();
			profiles.AddDependency (serverReader.Name);
			context.AddReader (profiles);
			global::Devart.SytaTor.Documenter.Oracle.ProfileResourcesReader resources = new global::Devart.SytaTor.Documenter.Oracle.ProfileResourcesReader ();
			resources.AddDependency (profiles.Name);
			context.AddReader (resources);
		}
		/// <summary>
		/// Each object kind has the schema reader's Name as its root. Sequences and database links
		/// are single readers added inline rather than through a helper. The XML schema reader is
		/// added only when IsPropertySupported returns true for SupportsXmlSchemas.
		/// </summary>
		void FillSchemaReaders (global::Devart.SytaTor.Repository.IServerReaderContext context, global::App.Oracle.Metadata.SchemaReader schemaReader) {
			AddTableReaders (context, schemaReader);
			AddViewReaders (context, schemaReader);
			AddRoutineReaders (context, schemaReader);
			AddTriggerReaders (context, schemaReader);
			AddPackageReaders (context, schemaReader);
			AddTypeReaders (context, schemaReader);
			global::App.Oracle.Metadata.SequenceReader sequences = new global::App.Oracle.Metadata.SequenceReader ();
			sequences.AddDependency (schemaReader.Name);
			context.AddReader (sequences);
			AddMaterializedViewReaders (context, schemaReader);
			AddMaterializedViewLogReaders (context, schemaReader);
			AddSynonymReaders (context, schemaReader);
			AddClusterReaders (context, schemaReader);
			global::App.Oracle.Metadata.DatabaseLinkFetcher databaseLinks = new global::App.Oracle.Metadata.DatabaseLinkFetcher ();
			databaseLinks.AddDependency (schemaReader.Name);
			context.AddReader (databaseLinks);
			if (context.ServerInfo.IsPropertySupported ("SupportsXmlSchemas"))
			{
				global::App.Oracle.Metadata.OracleXmlSchemaBuilder xmlSchemas = new global::App.Oracle.Metadata.OracleXmlSchemaBuilder ();
				xmlSchemas.AddDependency (schemaReader.Name);
				context.AddReader (xmlSchemas);
			}
		}
		/// <summary>
		/// Builds the largest subtree, with tables at the root. Second-level readers such as index
		/// columns, constraint columns and foreign-key columns depend on their intermediate
		/// reader's Name instead of tables.Name, so each intermediate reader is created and added
		/// before its children.
		/// </summary>
		void AddTableReaders (global::Devart.SytaTor.Repository.IServerReaderContext context, global::App.Oracle.Metadata.SchemaReader schemaReader) {
			global::App.Oracle.Metadata.OracleTableLoader tables = new global::App.Oracle.Metadata.OracleTableLoader ();
			tables.AddDependency (schemaReader.Name);
			context.AddReader (tables);
			global::App.Oracle.Metadata.IotTablePropertiesReader iotProperties = new global::App.Oracle.Metadata.IotTablePropertiesReader (global::Devart.SytaTor.DbObjectType.Table);
			iotProperties.AddDependency (tables.Name);
			context.AddReader (iotProperties);
			if (context.ServerInfo.IsPropertySupported ("SupportsXmlTables"))
			{
				global::App.Oracle.Metadata.XmlTablePropertiesReader xmlProperties = new global::App.Oracle.Metadata.XmlTablePropertiesReader ();
				xmlProperties.AddDependency (tables.Name);
				context.AddReader (xmlProperties);
			}
			// NestedTables is checked twice. The nested-table reader here depends on tables; the
			// nested-column reader below depends on the column reader, so it has to come after
			// columns is created.
			if (context.ServerInfo.IsPropertySupported ("NestedTables"))
			{
				global::App.Oracle.Metadata.NestedTablesReader nestedTables = new global::App.Oracle.Metadata.NestedTablesReader ();
				nestedTables.AddDependency (tables.Name);
				context.AddReader (nestedTables);
			}
			global::App.Oracle.Metadata.TableColumnReader columns = new global::App.Oracle.Metadata.TableColumnReader ();
			columns.AddDependency (tables.Name);
			context.AddReader (columns);
			if (context.ServerInfo.IsPropertySupported ("NestedTables"))
			{
				global::App.Oracle.Metadata.NestedTableColumnsReader nestedColumns = new global::App.Oracle.Metadata.NestedTableColumnsReader ();
				nestedColumns.AddDependency (columns.Name);
				context.AddReader (nestedColumns);
			}
			// Unlike the server-level check, this reads the property from the connection stored by
			// PrepareReaders. With ||, the schema type is checked only when the flag is false. For
			// example, a non-DBA user reading the current schema still gets the reader, while a
			// non-DBA user reading another schema does not.
			if ((bool)connectionSupport.ServerInformation.GetProperty ("HasDbaPrivileges")
				|| connectionSupport.SchemaType == global::Devart.SytaTor.SchemaType.Current)
			{
				global::App.Oracle.Metadata.TableClusteredColumnsReader clusteredColumns = new global::App.Oracle.Metadata.TableClusteredColumnsReader (global::Devart.SytaTor.DbObjectType.Table);
				clusteredColumns.AddDependency (tables.Name);
				context.AddReader (clusteredColumns);
			}
			global::App.Oracle.Metadata.IndexReader indexes = new global::App.Oracle.Metadata.IndexReader (global::Devart.SytaTor.DbObjectType.Table);
			indexes.AddDependency (tables.Name);
			context.AddReader (indexes);
			if (context.ServerInfo.IsPropertySupported ("SupportsAttributeClustered"))
			{
				// Three instances of one class, told apart only by the string argument, all
				// depending on tables. The variable is reassigned after each AddReader.
				global::App.Oracle.Metadata.ClusteredAttributeReader attributeClustered = new global::App.Oracle.Metadata.ClusteredAttributeReader ("AttributeClustered");
				attributeClustered.AddDependency (tables.Name);
				context.AddReader (attributeClustered);
				attributeClustered = new global::App.Oracle.Metadata.ClusteredAttributeReader ("AttributeClusteredOrders");
				attributeClustered.AddDependency (tables.Name);
				context.AddReader (attributeClustered);
				attributeClustered = new global::App.Oracle.Metadata.ClusteredAttributeReader ("AttributeClusteredJoins");
				attributeClustered.AddDependency (tables.Name);
				context.AddReader (attributeClustered);
			}
			global::App.Oracle.Metadata.IndexColumnReader indexColumns = new global::App.Oracle.Metadata.IndexColumnReader (global::Devart.SytaTor.DbObjectType.Table);
			indexColumns.AddDependency (indexes.Name);
			context.AddReader (indexColumns);
			global::App.Oracle.Metadata.TableConstraintsReader constraints = new global::App.Oracle.Metadata.TableConstraintsReader ();
			constraints.AddDependency (tables.Name);
			context.AddReader (constraints);
			// The same constraint-columns class is registered once per constraint kind, unique key
			// and check, and both depend on the constraint reader.
			global::App.Oracle.Metadata.TableConstraintColumnsReader uniqueKeyColumns = new global::App.Oracle.Metadata.TableConstraintColumnsReader (global::Devart.SytaTor.DbObjectType.UniqueKey);
			uniqueKeyColumns.AddDependency (constraints.Name);
			context.AddReader (uniqueKeyColumns);
			global::App.Oracle.Metadata.TableConstraintColumnsReader checkColumns = new global::App.Oracle.Metadata.TableConstraintColumnsReader (global::Devart.SytaTor.DbObjectType.CheckConstraint);
			checkColumns.AddDependency (constraints.Name);
			context.AddReader (checkColumns);
			global::App.Oracle.Metadata.TableForeignKeyReader foreignKeys = new global::App.Oracle.Metadata.TableForeignKeyReader ();
			foreignKeys.AddDependency (tables.Name);
			context.AddReader (foreignKeys);
			global::App.Oracle.Metadata.ForeignKeyColumnReader foreignKeyColumns = new global::App.Oracle.Metadata.ForeignKeyColumnReader (global::Devart.SytaTor.DbObjectType.Table);
			foreignKeyColumns.AddDependency (foreignKeys.Name);
			context.AddReader (foreignKeyColumns);
		}
		/// <summary>
		/// Views follow the table pattern but have no index or feature-gated readers. Constraint
		/// columns and foreign-key columns depend on their intermediate readers.
		/// </summary>
		void AddViewReaders (global::Devart.SytaTor.Repository.IServerReaderContext context, global::App.Oracle.Metadata.SchemaReader schemaReader) {
			global::App.Oracle.Metadata.OracleViewBuilder views = new global::App.Oracle.Metadata.OracleViewBuilder ();
			views.AddDependency (schemaReader.Name);
			context.AddReader (views);
			global::App.Oracle.Metadata.ViewColumnLoader columns = new global::App.Oracle.Metadata.ViewColumnLoader ();
			columns.AddDependency (views.Name);
			context.AddReader (columns);
			global::App.Oracle.Metadata.ViewConstraintLoader constraints = new global::App.Oracle.Metadata.ViewConstraintLoader ();
			constraints.AddDependency (views.Name);
			context.AddReader (constraints);
			global::App.Oracle.Metadata.ViewConstraintColumnLoader constraintColumns = new global::App.Oracle.Metadata.ViewConstraintColumnLoader ();
			constraintColumns.AddDependency (constraints.Name);
			context.AddReader (constraintColumns);
			global::App.Oracle.Metadata.ViewForeignKeyLoader foreignKeys = new global::App.Oracle.Metadata.ViewForeignKeyLoader ();
			foreignKeys.AddDependency (views.Name);
			context.AddReader (foreignKeys);
			global::App.Oracle.Metadata.ViewForeignKeyColumnLoader foreignKeyColumns = new global::App.Oracle.Metadata.ViewForeignKeyColumnLoader ();
			foreignKeyColumns.AddDependency (foreignKeys.Name);
			context.AddReader (foreignKeyColumns);
		}
		/// <summary>
		/// Functions and procedures get parallel subtrees. The shared SourceTextReader and
		/// ParameterReader classes are told which kind to serve through the DbObjectType argument.
		/// </summary>
		void AddRoutineReaders (global::Devart.SytaTor.Repository.IServerReaderContext context, global::App.Oracle.Metadata.SchemaReader schemaReader) {
			global::App.Oracle.Metadata.FunctionFetcher functions = new global::App.Oracle.Metadata.FunctionFetcher ();
			functions.AddDependency (schemaReader.Name);
			context.AddReader (functions);
			global::App.Oracle.Metadata.SourceTextReader functionSource = new global::App.Oracle.Metadata.SourceTextReader (global::Devart.SytaTor.DbObjectType.Function);
			functionSource.AddDependency (functions.Name);
			context.AddReader (functionSource);
			global::App.Oracle.Metadata.ParameterReader functionParameters = new global::App.Oracle.Metadata.ParameterReader (global::Devart.SytaTor.DbObjectType.Function);
			functionParameters.AddDependency (functions.Name);
			context.AddReader (functionParameters);
			global::App.Oracle.Metadata.ProcedureReader procedures = new global::App.Oracle.Metadata.ProcedureReader ();
			procedures.AddDependency (schemaReader.Name);
			context.AddReader (procedures);
			global::App.Oracle.Metadata.SourceTextReader procedureSource = new global::App.Oracle.Metadata.SourceTextReader (global::Devart.SytaTor.DbObjectType.Procedure);
			procedureSource.AddDependency (procedures.Name);
			context.AddReader (procedureSource);
			global::App.Oracle.Metadata.ParameterReader procedureParameters = new global::App.Oracle.Metadata.ParameterReader (global::Devart.SytaTor.DbObjectType.Procedure);
			procedureParameters.AddDependency (procedures.Name);
			context.AddReader (procedureParameters);
		}
		/// <summary>
		/// Source, routines and body source each depend directly on the package reader, not on one
		/// another.
		/// </summary>
		void AddPackageReaders (global::Devart.SytaTor.Repository.IServerReaderContext context, global::App.Oracle.Metadata.SchemaReader schemaReader) {
			global::App.Oracle.Metadata.PackageReader packages = new global::App.Oracle.Metadata.PackageReader ();
			packages.AddDependency (schemaReader.Name);
			context.AddReader (packages);
			global::App.Oracle.Metadata.SourceTextReader packageSource = new global::App.Oracle.Metadata.SourceTextReader (global::Devart.SytaTor.DbObjectType.Package);
			packageSource.AddDependency (packages.Name);
			context.AddReader (packageSource);
			global::App.Oracle.Metadata.PackageRoutineReader routines = new global::App.Oracle.Metadata.PackageRoutineReader ();
			routines.AddDependency (packages.Name);
			context.AddReader (routines);
			global::App.Oracle.Metadata.PackageBodySourceReader bodySource = new global::App.Oracle.Metadata.PackageBodySourceReader ();
			bodySource.AddDependency (packages.Name);
			context.AddReader (bodySource);
		}
		/// <summary>
		/// Triggers have a single reader with no child readers.
		/// </summary>
		void AddTriggerReaders (global::Devart.SytaTor.Repository.IServerReaderContext context, global::App.Oracle.Metadata.SchemaReader schemaReader) {
			global::App.Oracle.Metadata.OracleTriggerLoader triggers = new global::App.Oracle.Metadata.OracleTriggerLoader ();
			triggers.AddDependency (schemaReader.Name);
			context.AddReader (triggers);
		}
		/// <summary>
		/// Array, table and object types each depend on the schema reader; only object types get
		/// source and body-source children.
		/// </summary>
		void AddTypeReaders (global::Devart.SytaTor.Repository.IServerReaderContext context, global::App.Oracle.Metadata.SchemaReader schemaReader) {
			global::App.Oracle.Metadata.OracleArrayTypeReader arrayTypes = new global::App.Oracle.Metadata.OracleArrayTypeReader ();
			arrayTypes.AddDependency (schemaReader.Name);
			context.AddReader (arrayTypes);
			global::App.Oracle.Metadata.TableTypeReader tableTypes = new global::App.Oracle.Metadata.TableTypeReader ();
			tableTypes.AddDependency (schemaReader.Name);
			context.AddReader (tableTypes);
			global::App.Oracle.Metadata.ObjectTypeReader objectTypes = new global::App.Oracle.Metadata.ObjectTypeReader ();
			objectTypes.AddDependency (schemaReader.Name);
			context.AddReader (objectTypes);
			global::App.Oracle.Metadata.SourceTextReader typeSource = new global::App.Oracle.Metadata.SourceTextReader (global::Devart.SytaTor.DbObjectType.ObjectType);
			typeSource.AddDependency (objectTypes.Name);
			context.AddReader (typeSource);
			global::App.Oracle.Metadata.ObjectTypeBodySourceReader bodySource = new global::App.Oracle.Metadata.ObjectTypeBodySourceReader ();
			bodySource.AddDependency (objectTypes.Name);
			context.AddReader (bodySource);
		}
		/// <summary>
		/// Reuses the table-side IOT and clustered-column classes with
		/// DbObjectType.MaterializedView. The reader variable is typed as ModelLookupHelper and
		/// reassigned, so each instance is added before the next assignment.
		/// </summary>
		void AddMaterializedViewReaders (global::Devart.SytaTor.Repository.IServerReaderContext context, global::App.Oracle.Metadata.SchemaReader schemaReader) {
			global::App.Oracle.Metadata.MaterializedViewReader views = new global::App.Oracle.Metadata.MaterializedViewReader ();
			views.AddDependency (schemaReader.Name);
			context.AddReader (views);
			global::App.Oracle.Metadata.ModelLookupHelper reader = new global::App.Oracle.Metadata.IotTablePropertiesReader (global::Devart.SytaTor.DbObjectType.MaterializedView);
			reader.AddDependency (views.Name);
			context.AddReader (reader);
			// Same privilege-or-current-schema gate as on the table path, read from the stored
			// connection.
			if ((bool)connectionSupport.ServerInformation.GetProperty ("HasDbaPrivileges")
				|| connectionSupport.SchemaType == global::Devart.SytaTor.SchemaType.Current)
			{
				reader = new global::App.Oracle.Metadata.TableClusteredColumnsReader (global::Devart.SytaTor.DbObjectType.MaterializedView);
				reader.AddDependency (views.Name);
				context.AddReader (reader);
			}
			reader = new global::App.Oracle.Metadata.MaterializedViewColumnFetcher ();
			reader.AddDependency (views.Name);
			context.AddReader (reader);
			// Indexes keep their own variable because the index-column reader that follows depends
			// on indexes.Name.
			global::App.Oracle.Metadata.MaterializedViewIndexFetcher indexes = new global::App.Oracle.Metadata.MaterializedViewIndexFetcher ();
			indexes.AddDependency (views.Name);
			context.AddReader (indexes);
			reader = new global::App.Oracle.Metadata.MaterializedViewIndexColumnFetcher (global::Devart.SytaTor.DbObjectType.MaterializedView);
			reader.AddDependency (indexes.Name);
			context.AddReader (reader);
			global::App.Oracle.Metadata.MaterializedViewConstraintsReader constraints = new global::App.Oracle.Metadata.MaterializedViewConstraintsReader ();
			constraints.AddDependency (views.Name);
			context.AddReader (constraints);
			global::App.Oracle.Metadata.MaterializedViewConstraintColumnsReader uniqueKeyColumns = new global::App.Oracle.Metadata.MaterializedViewConstraintColumnsReader (global::Devart.SytaTor.DbObjectType.UniqueKey);
			uniqueKeyColumns.AddDependency (constraints.Name);
			context.AddReader (uniqueKeyColumns);
			global::App.Oracle.Metadata.MaterializedViewConstraintColumnsReader checkColumns = new global::App.Oracle.Metadata.MaterializedViewConstraintColumnsReader (global::Devart.SytaTor.DbObjectType.CheckConstraint);
			checkColumns.AddDependency (constraints.Name);
			context.AddReader (checkColumns);
			// Unlike the table path, foreign-key columns here depend on the constraint reader's
			// Name, and no separate foreign-key reader is registered.
			global::App.Oracle.Metadata.ForeignKeyColumnReader foreignKeyColumns = new global::App.Oracle.Metadata.ForeignKeyColumnReader (global::Devart.SytaTor.DbObjectType.MaterializedView);
			foreignKeyColumns.AddDependency (constraints.Name);
			context.AddReader (foreignKeyColumns);
		}
		/// <summary>
		/// Logs depend on the schema reader, and log columns depend on logs.
		/// </summary>
		void AddMaterializedViewLogReaders (global::Devart.SytaTor.Repository.IServerReaderContext context, global::App.Oracle.Metadata.SchemaReader schemaReader) {
			global::App.Oracle.Metadata.MaterializedViewLogFetcher logs = new global::App.Oracle.Metadata.MaterializedViewLogFetcher ();
			logs.AddDependency (schemaReader.Name);
			context.AddReader (logs);
			global::App.Oracle.Metadata.MaterializedViewLogColumnFetcher logColumns = new global::App.Oracle.Metadata.MaterializedViewLogColumnFetcher ();
			logColumns.AddDependency (logs.Name);
			context.AddReader (logColumns);
		}
		/// <summary>
		/// The base-object reader depends on the synonym reader.
		/// </summary>
		void AddSynonymReaders (global::Devart.SytaTor.Repository.IServerReaderContext context, global::App.Oracle.Metadata.SchemaReader schemaReader) {
			global::App.Oracle.Metadata.SynonymReader synonyms = new global::App.Oracle.Metadata.SynonymReader ();
			synonyms.AddDependency (schemaReader.Name);
			context.AddReader (synonyms);
			global::App.Oracle.Metadata.SynonymBaseObjectReader baseObjects = new global::App.Oracle.Metadata.SynonymBaseObjectReader ();
			baseObjects.AddDependency (synonyms.Name);
			context.AddReader (baseObjects);
		}
		/// <summary>
		/// Clusters reuse IndexReader and IndexColumnReader with DbObjectType.Cluster, keeping the
		/// same chain from index to index column as tables.
		/// </summary>
		void AddClusterReaders (global::Devart.SytaTor.Repository.IServerReaderContext context, global::App.Oracle.Metadata.SchemaReader schemaReader) {
			global::App.Oracle.Metadata.ClusterFetcher clusters = new global::App.Oracle.Metadata.ClusterFetcher ();
			clusters.AddDependency (schemaReader.Name);
			context.AddReader (clusters);
			global::App.Oracle.Metadata.ClusterColumnsReader columns = new global::App.Oracle.Metadata.ClusterColumnsReader ();
			columns.AddDependency (clusters.Name);
			context.AddReader (columns);
			global::App.Oracle.Metadata.IndexReader indexes = new global::App.Oracle.Metadata.IndexReader (global::Devart.SytaTor.DbObjectType.Cluster);
			indexes.AddDependency (clusters.Name);
			context.AddReader (indexes);
			global::App.Oracle.Metadata.IndexColumnReader indexColumns = new global::App.Oracle.Metadata.IndexColumnReader (global::Devart.SytaTor.DbObjectType.Cluster);
			indexColumns.AddDependency (indexes.Name);
			context.AddReader (indexColumns);
		}
	}
}
