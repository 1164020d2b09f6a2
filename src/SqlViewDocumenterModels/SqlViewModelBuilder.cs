/*
 * Turns SQL Server view metadata into documenter models. The one-argument `Build` returns a
 * template "View" model whose properties and members all have null values. The three-argument
 * `Build` fills a "View" model from a `SqlViewModel`: it sets header properties, builds grids
 * through the column, index, statistics and trigger documenters, and hands permissions, extended
 * properties and the SQL script to helpers. The script cache given to the constructor is used only
 * for that script step. `BuildDependencies` passes its work to `ViewDocumenterHelpers`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Documenter.ModelBuilder;
using Devart.SytaTor.SqlServer;

namespace SqlViewDocumenterModels
{
  /// <summary>
  /// The ModelBuilder for SQL Server views.
  /// </summary>
  internal class SqlViewModelBuilder : IModelBuilder, IEmptyModelBuilder
  {
    #region Private fields

    /// <summary>
    /// Script cache handed to `ModelBuilderUtils.AddSqlScriptProperty` when the SqlScript member is
    /// built.
    /// </summary>
    private ITextCache _cachedScripts;

    #endregion

    #region Constructors

    public SqlViewModelBuilder(ITextCache scriptCache)
    {
      _cachedScripts = scriptCache;
    }

    #endregion

    #region IEmptyModelBuilder Members

    /// <summary>
    /// Builds a template with no view behind it. Every property and member is keyed like the
    /// populated model but holds a null value.
    /// </summary>
    public IDocModel Build(IDocModel parent)
    {
      DocModel model = new DocModel("View")
      {
        Owner = parent
      };

      // The header entries go in through `AddProperty` with `PresentationType.AlwaysShow`. The
      // content sections below go in through `AddMember`.
      model.AddProperty(new IncludableProperty("Collation", null, PresentationType.AlwaysShow, DocumenterSR.PropertyNameCollationName));
      model.AddProperty(new IncludableProperty("AnsiNulls", null, PresentationType.AlwaysShow, SqlDocumenterSR.PropertyNameANSINulls));
      model.AddProperty(new IncludableProperty("Quoted", null, PresentationType.AlwaysShow, SqlDocumenterSR.PropertyNameQuotedIdentifierOn));
      model.AddProperty(new IncludableProperty("Encrypted", null, PresentationType.AlwaysShow, SqlDocumenterSR.PropertyNameEncrypted));
      model.AddProperty(new IncludableProperty("SchemaBound", null, PresentationType.AlwaysShow, SqlDocumenterSR.PropertyNameSchemaBound));
      model.AddProperty(new IncludableProperty("Created", null, PresentationType.AlwaysShow, DocumenterSR.PropertyNameCreated));
      model.AddProperty(new IncludableProperty("LastModified", null, PresentationType.AlwaysShow, DocumenterSR.PropertyNameLastModified));

      // This Description member uses the constructor without an includable flag, unlike the grid
      // members after it.
      model.AddMember(new IncludableProperty("Description", null, PresentationType.Text, DocumenterSR.PropertyNameDescription));
      model.AddMember(new IncludableProperty("Columns",       null, PresentationType.Grid, true, DocumenterSR.PropertyNameColumns));
      model.AddMember(new IncludableProperty("Indexes",       null, PresentationType.Grid, true, DocumenterSR.PropertyNameIndexes));
      model.AddMember(new IncludableProperty("Statistics",    null, PresentationType.Grid, true, SqlDocumenterSR.PropertyNameStatistics));
      model.AddMember(new IncludableProperty("SpatialIndexes",null, PresentationType.Grid, true, SqlDocumenterSR.PropertyNameSpatialIndexes));
      model.AddMember(new IncludableProperty("DmlTriggers",   null, PresentationType.Grid, true, SqlDocumenterSR.PropertyNameTriggers));
      model.AddMember(new IncludableProperty("Permissions",   null, PresentationType.Grid, true, DocumenterSR.PropertyNamePermissions));
      model.AddMember(new IncludableProperty("ExtendedProperties", null, PresentationType.Grid, true, SqlDocumenterSR.PropertyNameExtendedProperties));
      model.AddMember(new IncludableProperty("SqlScript",    null, PresentationType.SqlScript, true, DocumenterSR.PropertyNameSqlScript));
      model.AddMember(new IncludableProperty("DependsOn", null, PresentationType.Reference, true, SqlDocumenterSR.PropertyNameDependsOn));
      model.AddMember(new IncludableProperty("UsedBy", null, PresentationType.Reference, true, SqlDocumenterSR.PropertyNameUsedBy));

      return model;
    }

    #endregion

    #region IModelBuilder Members

    public IDocModel Build(IDbObjectModel source, IDocModel parent, BuilderContext context)
    {
      // The direct cast throws `InvalidCastException` if the source is not a view model.
      SqlViewModel view = (SqlViewModel)source;

      DocModel model = new DocModel("View");

      {
        model.Name = view.ModelName.FullName;
        model.ImageId = 1019;

        // Takes two `Parent.Object` hops up from the view to reach the database, then casts it to
        // `SqlDatabaseModel`.
        SqlDatabaseModel database = (SqlDatabaseModel)source.Parent.Object.Parent.Object;
        // The description is includable only when the database is neither a system database nor
        // read-only. For example, a system database gives false.
        bool includable = !(database.IsSystem || database.IsReadOnly);

        model.AddMember(new IncludableProperty("Description", ViewDocumenterHelpers.GetDescription(view), PresentationType.Text, includable, DocumenterSR.PropertyNameDescription));
      }

      model.Owner = parent;
      // Collation comes from the first column whose collation is not empty, as found by
      // `GetCollation`.
      model.AddProperty(new IncludableProperty("Collation",
                          GetCollation(view.Columns),
                          PresentationType.AlwaysShow, DocumenterSR.PropertyNameCollationName));
      model.AddProperty(new IncludableProperty("AnsiNulls", view.AnsiNulls, PresentationType.AlwaysShow, SqlDocumenterSR.PropertyNameANSINulls));
      model.AddProperty(new IncludableProperty("Quoted", view.AnsiQuotes, PresentationType.AlwaysShow, SqlDocumenterSR.PropertyNameQuotedIdentifierOn));
      model.AddProperty(new IncludableProperty("Encrypted", view.IsEncrypted, PresentationType.AlwaysShow, SqlDocumenterSR.PropertyNameEncrypted));
      model.AddProperty(new IncludableProperty("SchemaBound", view.IsSchemaBound, PresentationType.AlwaysShow, SqlDocumenterSR.PropertyNameSchemaBound));
      model.AddProperty(new IncludableProperty("Created", view.CreateDate, PresentationType.AlwaysShow, DocumenterSR.PropertyNameCreated));
      model.AddProperty(new IncludableProperty("LastModified", view.ModifyDate, PresentationType.AlwaysShow, DocumenterSR.PropertyNameLastModified));


      // Columns
      var builderColumns = new ColumnDocumenter();
      // The new model is passed as owner to each sub-documenter, so the grid rows belong to this
      // view.
      model.AddMember(new IncludableProperty("Columns", builderColumns.BuildModel(view.Columns, model), PresentationType.Grid, true, DocumenterSR.PropertyNameColumns));

      // Indexes
      var builderIndexes = new IndexDocumenter();
      // The same index member list and the same `IndexDocumenter` instance also feed the
      // SpatialIndexes member built two lines below.
      model.AddMember(new IncludableProperty("Indexes", builderIndexes.BuildModel(view.Members.GetMembersOfType(DbObjectType.Index), model), PresentationType.Grid, true, DocumenterSR.PropertyNameIndexes));

      // Statistics
      var builderStatistic = new StatisticsDocumenter();
      model.AddMember(new IncludableProperty("Statistics", builderStatistic.BuildModel(view.Members.GetMembersOfType(DbObjectType.Statistic), model), PresentationType.Grid, true, SqlDocumenterSR.PropertyNameStatistics));
      // Spatial indexes come from the same Index-type members as the Indexes grid, but go through
      // `BuildSpatialIndexesModel`.
      model.AddMember(new IncludableProperty("SpatialIndexes", builderIndexes.BuildSpatialIndexesModel(view.Members.GetMembersOfType(DbObjectType.Index), model), PresentationType.Grid, true, SqlDocumenterSR.PropertyNameSpatialIndexes));

      // DmlTriggers
      var builderTriggers = new Devart.SytaTor.Documenter.ModelBuilder.TriggerDocumenter();
      // Triggers come from the `view.Triggers` collection, not from the Members lookup used for
      // indexes and statistics.
      model.AddMember(new IncludableProperty("DmlTriggers", builderTriggers.BuildModel(view.Triggers, model), PresentationType.Grid, true, SqlDocumenterSR.PropertyNameTriggers));

      // Permissions
      ViewDocumenterHelpers.AddPermissionsProperty(view, view.Parent.Object.Parent.Object, model);

      // ExtendedProperties
      ViewDocumenterHelpers.AddExtendedProperties(view, model);

      // SqlScript
      ModelBuilderUtils.AddSqlScriptProperty(context.Container, context.ConnectionSupport, _cachedScripts, view, model);

      // At this point the model holds a Description member that depends on the database flags, and
      // the remaining grids are always includable.
      return model;
    }

    #endregion

    #region IModelDependenciesBuilder Members

    /// <summary>
    /// Build dependencies for the view model.
    /// </summary>
    /// <param name="model">The model.</param>
    /// <param name="dependencies">Dependencies.</param>
    public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependencies)
    {
      // The helper receives the model and the dependency map unchanged; this builder adds nothing
      // of its own.
      ViewDocumenterHelpers.BuildDependencies(model, dependencies);
    }

    #endregion

    #region Another methods

    /// <summary>
    /// Returns the first non-empty collation in column order, or an empty string when there are no
    /// columns or all collations are null or empty. For example, with collations null, empty and c
    /// it returns c. Each element is cast to `IColumnModel` during the loop, so an element of any
    /// other type throws `InvalidCastException`.
    /// </summary>
    private string GetCollation(IList<IDbObjectModel> columns)
    {
      foreach (IColumnModel column in columns)
      {
        if (!String.IsNullOrEmpty(column.Collation))
        {
          return column.Collation;
        }
      }
      return String.Empty;
    }

    #endregion
  }


}
