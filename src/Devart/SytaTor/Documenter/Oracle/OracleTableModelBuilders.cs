using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.Oracle;

namespace Devart.SytaTor.Documenter.Oracle
{
	/// <summary>
	/// The properties tables, materialized views and clusters share: storage and parallelism.
	/// </summary>
	internal static class OracleStorageProperties
	{
		/// <summary>
		/// Tables and materialized views share these properties. A flag whose value is null is left
		/// off the page rather than shown as false, while Partitioned is always shown.
		/// </summary>
		public static void Add(DocModel model, OracleBaseTableModel table)
		{
			OracleDocBuilder.AddOptionalProperty(model, "Status", table.Status, OracleDocumenterSR.PropertyNameStatus);
			OracleDocBuilder.AddOptionalProperty(model, "Tablespace", table.TablespaceName, OracleDocumenterSR.PropertyNameTablespace);
			// The parts of the full name are joined by dots, so "HR" and "C1" give "HR.C1". A
			// cluster with an empty name adds nothing.
			if (table.Cluster != null && !string.IsNullOrEmpty(table.Cluster.Name))
			{
				OracleDocBuilder.AddProperty(model, "Cluster", string.Join(".", table.Cluster.GetFullName()), OracleDocumenterSR.PropertyNameCluster);
			}
			if (table.IsTemporary)
			{
				OracleDocBuilder.AddProperty(model, "Temporary", true, OracleDocumenterSR.PropertyNameTemporary);
				// Duration is shown only for temporary tables. When IsTemporarySession is false,
				// the duration is TRANSACTION.
				OracleDocBuilder.AddProperty(model, "Duration", table.IsTemporarySession ? "SESSION" : "TRANSACTION", OracleDocumenterSR.PropertyNameDuration);
			}
			if (table.IsIndexOrganized.HasValue)
			{
				OracleDocBuilder.AddProperty(model, "IndexOrganized", table.IsIndexOrganized.Value, OracleDocumenterSR.PropertyNameIndexOrganized);
			}
			OracleDocBuilder.AddProperty(model, "Partitioned", table.IsPartitioned, OracleDocumenterSR.PropertyNamePartitioned);
			if (table.IsReadOnly.HasValue)
			{
				OracleDocBuilder.AddProperty(model, "ReadOnly", table.IsReadOnly.Value, OracleDocumenterSR.PropertyNameReadOnly);
			}
			if (table.IsRowMovement.HasValue)
			{
				OracleDocBuilder.AddProperty(model, "RowMovement", table.IsRowMovement.Value, OracleDocumenterSR.PropertyNameRowMovement);
			}
			OracleDocBuilder.AddOptionalProperty(model, "Logging", table.Logging, OracleDocumenterSR.PropertyNameLogging);
			OracleDocBuilder.AddOptionalProperty(model, "Cache", table.Caching, OracleDocumenterSR.PropertyNameCache);
			OracleDocBuilder.AddOptionalProperty(model, "Degree", table.Degree, OracleDocumenterSR.PropertyNameDegree);
			// Storage is shown only when the options hold values, as the text of their ToString.
			if (table.PhysicalOptions != null && table.PhysicalOptions.HasValues)
			{
				OracleDocBuilder.AddProperty(model, "Storage", table.PhysicalOptions.ToString(), OracleDocumenterSR.PropertyNameStorage);
			}
		}
	}

	/// <summary>
	/// The page of a table: its description and properties, the grids of its columns (with their
	/// keys), indexes, keys, foreign keys, check constraints and triggers, its permissions and its
	/// CREATE TABLE script.
	/// </summary>
	internal class OracleTableModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleTableModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleTableModel table = (OracleTableModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel("Table", table, ownerModel, OracleDocBuilder.ImageTable);
			OracleDocBuilder.AddDescription(model, table.Description);
			OracleStorageProperties.Add(model, table);
			// The type name is qualified by its owner when one is known, so "HR" and "ADDR_T" give
			// "HR.ADDR_T".
			if (table.IsObjectBased && !string.IsNullOrEmpty(table.ObjectName))
			{
				OracleDocBuilder.AddProperty(model, "ObjectType", string.IsNullOrEmpty(table.ObjectOwnerName) ? table.ObjectName : table.ObjectOwnerName + "." + table.ObjectName, OracleDocumenterSR.PropertyNameObjectType);
			}
			OracleDocBuilder.AddProperty(model, "Compression", table.IsCompression, OracleDocumenterSR.PropertyNameCompression);
			OracleDocBuilder.AddOptionalProperty(model, "FlashbackArchive", table.FlashbackArchiveName, OracleDocumenterSR.PropertyNameFlashbackArchive);
			OracleDocBuilder.AddOptionalProperty(model, "ResultCache", table.ResultCache, OracleDocumenterSR.PropertyNameResultCache);
			OracleDocBuilder.AddDates(model, table.CreateDate, table.ModifyDate);

			// Columns marked IsSystem are left out. The table is passed as the third argument,
			// while views, logs and clusters pass null.
			model.AddMember(new IncludableProperty("Columns", OracleDocBuilder.BuildColumns(table.Columns.Where(c => !c.IsSystem), model, table), PresentationType.Table, true, DocumenterSR.PropertyNameColumns));
			model.AddMember(new IncludableProperty("Indexes", OracleDocBuilder.BuildIndexes(table, model), PresentationType.Table, true, DocumenterSR.PropertyNameIndexes));
			model.AddMember(new IncludableProperty("Keys", OracleDocBuilder.BuildKeys(table, model), PresentationType.Table, true, OracleDocumenterSR.MemberNameKeys));
			model.AddMember(new IncludableProperty("ForeignKeys", OracleDocBuilder.BuildForeignKeys(table, model), PresentationType.Table, true, OracleDocumenterSR.MemberNameForeignKeys));
			model.AddMember(new IncludableProperty("CheckConstraints", OracleDocBuilder.BuildChecks(table, model), PresentationType.Table, true, OracleDocumenterSR.MemberNameCheckConstraints));
			model.AddMember(new IncludableProperty("Triggers", OracleDocBuilder.BuildTriggers(table, model), PresentationType.Table, true, DocumenterSR.PropertyNameTriggers));
			OracleDocBuilder.AddPermissions(table, model);
			OracleDocBuilder.AddSqlScript(builderContext, textCache, table, model);
			return model;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
			// The schema builder calls this only after every object of the schema is built, so the
			// permissions can refer to pages of any kind.
			OracleDocBuilder.BuildPermissionDependencies(model);
		}
	}

	/// <summary>
	/// The page of a view: its description, restrictions, columns, keys, triggers, permissions and
	/// CREATE VIEW script.
	/// </summary>
	internal class OracleViewModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleViewModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleViewModel view = (OracleViewModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel("View", view, ownerModel, OracleDocBuilder.ImageView);
			OracleDocBuilder.AddDescription(model, view.Description);
			OracleDocBuilder.AddOptionalProperty(model, "Status", view.Status, OracleDocumenterSR.PropertyNameStatus);
			OracleDocBuilder.AddOptionalProperty(model, "Restrictions", view.Restrictions, OracleDocumenterSR.PropertyNameRestrictions);
			// Editioning appears only when true and is otherwise left off.
			if (view.IsEditioning)
			{
				OracleDocBuilder.AddProperty(model, "Editioning", true, OracleDocumenterSR.PropertyNameEditioning);
			}
			if (!string.IsNullOrEmpty(view.ViewType))
			{
				OracleDocBuilder.AddProperty(model, "ObjectType", string.IsNullOrEmpty(view.ViewTypeOwner) ? view.ViewType : view.ViewTypeOwner + "." + view.ViewType, OracleDocumenterSR.PropertyNameObjectType);
			}
			OracleDocBuilder.AddDates(model, view.CreateDate, view.ModifyDate);
			model.AddMember(new IncludableProperty("Columns", OracleDocBuilder.BuildColumns(view.Columns, model, null), PresentationType.Table, true, DocumenterSR.PropertyNameColumns));
			model.AddMember(new IncludableProperty("Keys", OracleDocBuilder.BuildKeys(view, model), PresentationType.Table, true, OracleDocumenterSR.MemberNameKeys));
			model.AddMember(new IncludableProperty("ForeignKeys", OracleDocBuilder.BuildForeignKeys(view, model), PresentationType.Table, true, OracleDocumenterSR.MemberNameForeignKeys));
			model.AddMember(new IncludableProperty("Triggers", OracleDocBuilder.BuildTriggers(view, model), PresentationType.Table, true, DocumenterSR.PropertyNameTriggers));
			OracleDocBuilder.AddPermissions(view, model);
			OracleDocBuilder.AddSqlScript(builderContext, textCache, view, model);
			return model;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
			OracleDocBuilder.BuildPermissionDependencies(model);
		}
	}

	/// <summary>
	/// The page of a materialized view: its description, build and refresh settings, storage,
	/// columns, indexes, keys, permissions and CREATE MATERIALIZED VIEW script.
	/// </summary>
	internal class OracleMaterializedViewModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleMaterializedViewModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleMaterializedViewModel view = (OracleMaterializedViewModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel("MaterializedView", view, ownerModel, OracleDocBuilder.ImageMaterializedView);
			OracleDocBuilder.AddDescription(model, view.Description);
			OracleDocBuilder.AddOptionalProperty(model, "BuildMode", view.BuildMode, OracleDocumenterSR.PropertyNameBuildMode);
			OracleDocBuilder.AddOptionalProperty(model, "RefreshMethod", view.RefreshMethod, OracleDocumenterSR.PropertyNameRefreshMethod);
			OracleDocBuilder.AddOptionalProperty(model, "RefreshMode", view.RefreshMode, OracleDocumenterSR.PropertyNameRefreshMode);
			OracleDocBuilder.AddOptionalProperty(model, "StartWith", OracleDocBuilder.Date(view.StartWith), OracleDocumenterSR.PropertyNameStartWith);
			OracleDocBuilder.AddOptionalProperty(model, "Next", view.Next, OracleDocumenterSR.PropertyNameNext);
			OracleDocBuilder.AddOptionalProperty(model, "LastRefresh", OracleDocBuilder.Date(view.LastRefreshDate), OracleDocumenterSR.PropertyNameLastRefresh);
			OracleDocBuilder.AddOptionalProperty(model, "Staleness", view.Staleness, OracleDocumenterSR.PropertyNameStaleness);
			OracleDocBuilder.AddProperty(model, "QueryRewrite", view.RewriteEnabled, OracleDocumenterSR.PropertyNameQueryRewrite);
			OracleDocBuilder.AddProperty(model, "Updatable", view.IsUpdatable, OracleDocumenterSR.PropertyNameUpdatable);
			// The materialized view gets the same storage properties as a table. Compression is
			// added on its own below, as an optional value rather than a flag.
			OracleStorageProperties.Add(model, view);
			OracleDocBuilder.AddOptionalProperty(model, "Compression", view.Compression, OracleDocumenterSR.PropertyNameCompression);
			OracleDocBuilder.AddDates(model, view.CreateDate, view.ModifyDate);
			// Unlike for tables, no system columns are filtered out here.
			model.AddMember(new IncludableProperty("Columns", OracleDocBuilder.BuildColumns(view.Columns, model, view), PresentationType.Table, true, DocumenterSR.PropertyNameColumns));
			model.AddMember(new IncludableProperty("Indexes", OracleDocBuilder.BuildIndexes(view, model), PresentationType.Table, true, DocumenterSR.PropertyNameIndexes));
			model.AddMember(new IncludableProperty("Keys", OracleDocBuilder.BuildKeys(view, model), PresentationType.Table, true, OracleDocumenterSR.MemberNameKeys));
			model.AddMember(new IncludableProperty("ForeignKeys", OracleDocBuilder.BuildForeignKeys(view, model), PresentationType.Table, true, OracleDocumenterSR.MemberNameForeignKeys));
			model.AddMember(new IncludableProperty("CheckConstraints", OracleDocBuilder.BuildChecks(view, model), PresentationType.Table, true, OracleDocumenterSR.MemberNameCheckConstraints));
			OracleDocBuilder.AddPermissions(view, model);
			OracleDocBuilder.AddSqlScript(builderContext, textCache, view, model);
			return model;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
			OracleDocBuilder.BuildPermissionDependencies(model);
		}
	}

	/// <summary>
	/// The page of a materialized view log: its master table, what it records, its purge and
	/// storage settings, its columns and its CREATE MATERIALIZED VIEW LOG script.
	/// </summary>
	internal class OracleMaterializedViewLogModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleMaterializedViewLogModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleMaterializedViewLogModel log = (OracleMaterializedViewLogModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel("MaterializedViewLog", log, ownerModel, OracleDocBuilder.ImageMaterializedViewLog);
			// Without a master, the property is still added, with a null value.
			OracleDocBuilder.AddProperty(model, "Master", log.Master == null ? null : string.Join(".", log.Master.GetFullName()), OracleDocumenterSR.PropertyNameMaster);
			// The parts keep this fixed order, so primary key plus sequence gives "PRIMARY KEY,
			// SEQUENCE". With none of them set, an empty string is still added.
			List<string> with = new List<string>();
			if (log.IsWithPrimaryKey)
			{
				with.Add("PRIMARY KEY");
			}
			if (log.IsWithRowId)
			{
				with.Add("ROWID");
			}
			if (log.IsWithObjectId)
			{
				with.Add("OBJECT ID");
			}
			if (log.IsWithSequence)
			{
				with.Add("SEQUENCE");
			}
			OracleDocBuilder.AddProperty(model, "LogWith", string.Join(", ", with), OracleDocumenterSR.PropertyNameLogWith);
			OracleDocBuilder.AddProperty(model, "NewValues", log.IsIncludeNewValues, OracleDocumenterSR.PropertyNameNewValues);
			// Purge is left off when the interval type is null or exactly "None", compared
			// case-sensitively. Otherwise it is the type, a space and the interval, so type T with
			// interval 7 gives "T 7".
			OracleDocBuilder.AddOptionalProperty(model, "Purge", log.PurgeIntervalType == null || log.PurgeIntervalType == "None" ? null : log.PurgeIntervalType + " " + log.PurgeInterval, OracleDocumenterSR.PropertyNamePurge);
			OracleDocBuilder.AddOptionalProperty(model, "Status", log.Status, OracleDocumenterSR.PropertyNameStatus);
			OracleDocBuilder.AddOptionalProperty(model, "Tablespace", log.TablespaceName, OracleDocumenterSR.PropertyNameTablespace);
			OracleDocBuilder.AddOptionalProperty(model, "Logging", log.Logging, OracleDocumenterSR.PropertyNameLogging);
			OracleDocBuilder.AddProperty(model, "Partitioned", log.IsPartitioned, OracleDocumenterSR.PropertyNamePartitioned);
			if (log.PhysicalOptions != null && log.PhysicalOptions.HasValues)
			{
				OracleDocBuilder.AddProperty(model, "Storage", log.PhysicalOptions.ToString(), OracleDocumenterSR.PropertyNameStorage);
			}
			OracleDocBuilder.AddDates(model, log.CreateDate, log.ModifyDate);
			model.AddMember(new IncludableProperty("Columns", OracleDocBuilder.BuildColumns(log.Columns, model, null), PresentationType.Table, true, DocumenterSR.PropertyNameColumns));
			OracleDocBuilder.AddSqlScript(builderContext, textCache, log, model);
			return model;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}
	}

	/// <summary>
	/// The page of a cluster: its kind, key size and hash settings, storage, the cluster key
	/// columns, its indexes, the tables stored in it and its CREATE CLUSTER script.
	/// </summary>
	internal class OracleClusterModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleClusterModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleClusterModel cluster = (OracleClusterModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel("Cluster", cluster, ownerModel, OracleDocBuilder.ImageCluster);
			OracleDocBuilder.AddOptionalProperty(model, "ClusterType", cluster.ClusterType, OracleDocumenterSR.PropertyNameClusterType);
			// Size and hash keys are shown only when positive. The hash function is shown only
			// together with hash keys.
			if (cluster.Size > 0)
			{
				OracleDocBuilder.AddProperty(model, "Size", cluster.Size, OracleDocumenterSR.PropertyNameSize);
			}
			if (cluster.HashKey > 0)
			{
				OracleDocBuilder.AddProperty(model, "HashKeys", cluster.HashKey, OracleDocumenterSR.PropertyNameHashKeys);
				OracleDocBuilder.AddOptionalProperty(model, "HashFunction", cluster.HashFunction, OracleDocumenterSR.PropertyNameHashFunction);
			}
			OracleDocBuilder.AddOptionalProperty(model, "Status", cluster.Status, OracleDocumenterSR.PropertyNameStatus);
			OracleDocBuilder.AddOptionalProperty(model, "Tablespace", cluster.TablespaceName, OracleDocumenterSR.PropertyNameTablespace);
			OracleDocBuilder.AddOptionalProperty(model, "Cache", cluster.Caching, OracleDocumenterSR.PropertyNameCache);
			OracleDocBuilder.AddOptionalProperty(model, "Degree", cluster.Degree, OracleDocumenterSR.PropertyNameDegree);
			if (cluster.PhysicalOptions != null && cluster.PhysicalOptions.HasValues)
			{
				OracleDocBuilder.AddProperty(model, "Storage", cluster.PhysicalOptions.ToString(), OracleDocumenterSR.PropertyNameStorage);
			}
			OracleDocBuilder.AddDates(model, cluster.CreateDate, cluster.ModifyDate);
			model.AddMember(new IncludableProperty("Columns", OracleDocBuilder.BuildColumns(cluster.Columns, model, null), PresentationType.Table, true, DocumenterSR.PropertyNameColumns));
			model.AddMember(new IncludableProperty("Indexes", OracleDocBuilder.BuildIndexes(cluster, model), PresentationType.Table, true, DocumenterSR.PropertyNameIndexes));
			// The tables are one comma-separated text, such as "EMP, DEPT". It is empty when no
			// table is found or the schema is unknown.
			OracleDocBuilder.AddProperty(model, "Tables", string.Join(", ", GetTables(cluster)), OracleDocumenterSR.MemberNameTables);
			OracleDocBuilder.AddSqlScript(builderContext, textCache, cluster, model);
			return model;
		}

		/// <summary>
		/// The tables of the schema stored in the cluster.
		/// </summary>
		private static IEnumerable<string> GetTables(OracleClusterModel cluster)
		{
			// Without a schema, no table can be found.
			IDbObjectModel schema = OracleDocBuilder.GetSchema(cluster);
			if (schema == null)
			{
				return Enumerable.Empty<string>();
			}
			// A table matches if its cluster reference points to this very object, or if the
			// reference's Name equals the cluster's Name ordinally. Only Name is compared, not the
			// full name. Tables keep the schema's member order.
			return schema.Members.OfType<OracleBaseTableModel>()
				.Where(t => t.Cluster != null && (ReferenceEquals(t.Cluster.Object, cluster) || string.Equals(t.Cluster.Name, cluster.Name, StringComparison.Ordinal)))
				.Select(t => t.Name).ToList();
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}
	}
}
