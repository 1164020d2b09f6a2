/*
 * Sets up Oracle documentation model building by registering one model builder per database object
 * type when the director is constructed. Each builder except the Unknown one receives the shared
 * text cache. The server and database builders also receive the director itself. Object types have
 * their own builder class.
 */
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using App.Oracle.Metadata;

namespace Devart.SytaTor.Documenter.Oracle {

public class OracleDocModelDirector : DocModelDirector {

	public OracleDocModelDirector(ITextCache cache) : base(cache) {
		Register(DbObjectType.Unknown, new OracleUnknownModelBuilder());
		Register(DbObjectType.Server, new OracleServerModelBuilder(this, cache));
		Register(DbObjectType.Database, new OracleDatabaseModelBuilder(this, cache));
		Register(DbObjectType.User, new OracleUserModelBuilder(cache));
		Register(DbObjectType.DatabaseRole, new OracleRoleModelBuilder(cache));
		Register(DbObjectType.Profile, new OracleProfileModelBuilder(cache));
		Register(DbObjectType.Table, new OracleTableModelBuilder(cache));
		Register(DbObjectType.View, new OracleViewModelBuilder(cache));
		Register(DbObjectType.Package, new OraclePackageModelBuilder(cache));
		Register(DbObjectType.Procedure, new OracleProcedureModelBuilder(cache));
		Register(DbObjectType.Function, new OracleFunctionModelBuilder(cache));
		Register(DbObjectType.Trigger, new OracleTriggerModelBuilder(cache));
		// CollectionType and UserTableType each get a separate OracleTypeModelBuilder instance,
		// told which type it serves, rather than sharing one builder.
		Register(DbObjectType.CollectionType, new OracleTypeModelBuilder(cache, DbObjectType.CollectionType));
		Register(DbObjectType.ObjectType, new OracleObjectTypeModelBuilder(cache));
		Register(DbObjectType.UserTableType, new OracleTypeModelBuilder(cache, DbObjectType.UserTableType));
		Register(DbObjectType.Sequence, new OracleSequenceModelBuilder(cache));
		Register(DbObjectType.MaterializedView, new OracleMaterializedViewModelBuilder(cache));
		Register(DbObjectType.MaterializedViewLog, new OracleMaterializedViewLogModelBuilder(cache));
		Register(DbObjectType.Synonym, new OracleSynonymModelBuilder(cache));
		Register(DbObjectType.Cluster, new OracleClusterModelBuilder(cache));
		Register(DbObjectType.DatabaseLink, new OracleDatabaseLinkModelBuilder(cache));
		Register(DbObjectType.XmlSchema, new OracleXmlSchemaModelBuilder(cache));
	}

}

}
