/*
 * Holds the persistent settings of the Oracle schema export wizard. Each option carries a default,
 * a resource caption and a description, and the CategoryInfo attributes sort the options into
 * General, Tables/Views, Partitioning and DataBackup. OracleSchemaExportOptionGroupController is
 * attached as the controller that decides enablement and side effects when values are edited.
 * CreateComparisonOptions turns the current settings into an ISchemaComparisonOptions taken from
 * the Oracle provider's comparison service. It does this partly through a registered
 * SimpleOptionGroup and partly by setting named options directly, inverting some values. Clone
 * builds a new group and copies state into it through CopyTo.
 */
using System.ComponentModel;
using Devart.SytaTor.Compare;
using Devart.SytaTor.SchemaTools;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor.Oracle {
  /// <summary>
  /// OptionGroup names the group and the feature it belongs to, OptionGroupController binds it to
  /// its controller, and each CategoryInfo overrides a base category definition with resource keys
  /// for its caption and description.
  /// </summary>
  [OptionGroup(Name = "OracleSchemaExportWizard", Feature = "SchemaTools"), OptionGroupController(typeof (OracleSchemaExportOptionGroupController))]
  [CategoryInfo("Tables/Views", typeof (DbStringsRes), "DdlOptionsCategory_Tables", "DdlOptionsCategoryDescription_Tables", 1009, 1, OverrideBaseDefinition = true)]
  [CategoryInfo("Partitioning", typeof (DbStringsRes), "DdlOptionsCategory_Partitions", "DdlOptionsCategoryDescription_Partitions", 1007, 2, OverrideBaseDefinition = true)]
  [CategoryInfo("DataBackup", typeof (DbStringsRes), "DdlOptionsCategory_Data", "DdlOptionsCategoryDescription_Data", 1602, 4, OverrideBaseDefinition = true)]
  [CategoryInfo("General", typeof (DbStringsRes), "DdlOptionsCategory_General", "DdlOptionsCategoryDescription_General", 18, 0, OverrideBaseDefinition = true)]
  internal sealed class OracleSchemaExportOptionGroup : SchemaExportOptionGroup
  {
    /// <summary>
    /// Number of rows between commits while InsertCommit is on. The controller's dialog writes this
    /// together with InsertCommit and does not accept zero.
    /// </summary>
    [StringResource(typeof (DbStringsRes), "DataOption_InsertCommitAfter"), DefaultValue(100), Persistent]
    public int InsertCommitAfter { get; set; } = 100;

    /// <summary>
    /// Persistent, but it carries no Category, caption or description, unlike the categorized
    /// options below.
    /// </summary>
    [Persistent, DefaultValue("Backup.log")]
    public string LogFileName { get; set; } = "Backup.log";

    /// <summary>Creates this instance.</summary>
    public OracleSchemaExportOptionGroup()
    {
    }

    /// <summary>
    /// Gives the localized wizard caption wherever the group is turned into a string.
    /// </summary>
    public override string ToString()
    {
      return OracleSR.UserSettings_OracleSchemaExportWizardCaption;
    }

    #region -  General  -

    /// <summary>
    /// Copied to the comparison group under the same name.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_FormatDDLText"),
       FullDescription(typeof(SR), "DdlOptionDescription_FormatDDLText"),
       DefaultValue(true), Persistent, Category("General")]
    public bool FormatDdlText { get; set; }

    /// <summary>
    /// A public field, not a property; its initializer matches its DefaultValue of true, and it is
    /// copied to the comparison group.
    /// </summary>
    [StringResource(typeof(OracleSR), "DdlOption_ExcludeDollarContained"),
       FullDescription(typeof(OracleSR), "DdlOptionDescription_ExcludeDollarContained"),
       DefaultValue(true), Persistent, Category("General")]
    public bool ExcludeDollarContained = true;

    /// <summary>
    /// Passed on inverted as ExcludeComments: true here yields ExcludeComments false.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_GenerateComments"),
       FullDescription(typeof(SR), "DdlOptionDescription_GenerateComments"),
       DefaultValue(true), Persistent, Category("General")]
    public bool GenerateComments { get; set; }

    /// <summary>
    /// Copied to the comparison group under the same name.
    /// </summary>
    [Persistent, Category("General"), DefaultValue(false)]
    [StringResource(typeof(SR), "DdlOption_IncludeCascadeConstraints")]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludeCascadeConstraints")]
    public bool IncludeCascadeConstraints;

    /// <summary>
    /// Set directly on the comparison options rather than through the registered group.
    /// </summary>
    [DefaultValue(false), Category("General")]
    [StringResource(typeof(SR), "DdlOption_UseCreateOrReplace")]
    [FullDescription(typeof(SR), "DdlOptionDescription_UseCreateOrReplace")]
    [Persistent]
    public bool UseCreateOrReplace { get; set; }

    /// <summary>
    /// When the controller sets this to false, it also clears WritePasswordForConnectCommand and
    /// lists that name in optionsToRefresh.
    /// </summary>
    [Category("General"), DefaultValue(true)]
    [Persistent]
    [StringResource(typeof(OracleSR), "DdlOption_IncludeConnectCommand")]
    [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeConnectCommand")]
    public bool IncludeConnectCommand = true;

    /// <summary>
    /// The controller reports this as enabled only while IncludeConnectCommand is true; it is still
    /// copied to the comparison group either way.
    /// </summary>
    [DefaultValue(false),
       StringResource(typeof(OracleSR), "DdlOption_WritePasswordForConnectCommand"),
       FullDescription(typeof(OracleSR), "DdlOptionDescription_WritePasswordForConnectCommand"),
       Category("General"), Persistent]
    public bool WritePasswordForConnectCommand;

    /// <summary>
    /// Setting this through the controller also sets GeneateScriptType: true selects ExportSchema
    /// and false selects ScriptCreateOnly.
    /// </summary>
    [Category("General"), DefaultValue(true)]
    [StringResource(typeof(SR), "DdlOption_IncludeDrop")]
    [FullDescription(typeof (SR), "DdlOptionDescription_IncludeDrop")]
    [Persistent]
    public bool IncludeDrop { get; set; }

    /// <summary>
    /// Copied to the comparison group under the same name.
    /// </summary>
    [Category("General"), DefaultValue(false)]
    [StringResource(typeof(SR), "DdlOption_IncludePurge")]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludePurge")]
    [Persistent]
    public bool IncludePurge;

    /// <summary>
    /// Set directly on the comparison options as IncludeBodies.
    /// </summary>
    [Category("General"), DefaultValue(true), Persistent]
    [StringResource(typeof(OracleSR), "DdlOption_IncludeBodies")]
    [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeBodies")]
    public bool IncludeBodies = true;

    /// <summary>
    /// Gates IncludeTablespaces, which the controller reports as enabled only while this is true.
    /// </summary>
    [Category("General"), DefaultValue(true), Persistent]
    [StringResource(typeof(OracleSR), "DdlOption_IncludePhysicalAttributesClause")]
    [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludePhysicalAttributesClause")]
    public bool IncludePhysicalAttributesClause = true;

    /// <summary>
    /// Keeps its own value while disabled, and CreateComparisonOptions copies it regardless of
    /// IncludePhysicalAttributesClause.
    /// </summary>
    [Category("General"), DefaultValue(true), Persistent]
    [StringResource(typeof(OracleSR), "DdlOption_IncludeTablespaces")]
    [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeTablespaces")]
    public bool IncludeTablespaces = true;

    [Category("General"), DefaultValue(true), Persistent]
    [StringResource(typeof(OracleSR), "DdlOption_IncludeUseDatabase")]
    [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeUseDatabase")]
    public bool IncludeUseDatabase = true;

    /// <summary>
    /// Set directly on the comparison options under the same name.
    /// </summary>
    [Category("General"), Persistent]
    [StringResource(typeof(SR), "DdlOption_UseSchemaNamePrefix")]
    [FullDescription(typeof(SR), "DdlOptionDescription_UseSchemaNamePrefix")]
    [DefaultValue(false)]
    public bool UseSchemaNamePrefix;

    #endregion

    #region -  Tables/Views  -

    /// <summary>
    /// Set directly on the comparison options as IgnoreColumnDefaultValues, although its caption
    /// resource key says ExcludeColumnDefaultValues.
    /// </summary>
    [Category("Tables/Views"), DefaultValue(false)]
    [StringResource(typeof(SR), "DdlOption_ExcludeColumnDefaultValues")]
    [FullDescription(typeof(SR), "DdlOptionDescription_ExcludeColumnDefaultValues")]
    [Persistent]
    public bool IgnoreColumnDefaultValues;

    /// <summary>
    /// Its Category attribute files it under DataBackup, not under the Tables/Views region where it
    /// is declared; it is copied to the comparison group.
    /// </summary>
    [Category("DataBackup"), DefaultValue(false), Persistent]
    [StringResource(typeof(SR), "DdlOption_DisableConstraints")]
    [FullDescription(typeof(SR), "DdlOptionDescription_DisableConstraints")]
    public bool DisableConstraints;

    /// <summary>
    /// One switch drives five comparison options. When it is false, IgnoreForeignKeys,
    /// IgnoreNotNullConstraints, IgnoreCheckConstraints, IgnoreUniqueConstraints and
    /// IgnorePrimaryKeys are all set true.
    /// </summary>
    [Category("Tables/Views"), DefaultValue(true)]
    [StringResource(typeof(SR), "DdlOption_IncludeConstraints")]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludeConstraints")]
    [Persistent]
    public bool IncludeConstraints { get; set; }

    [Category("Tables/Views"), DefaultValue(true), Persistent]
    [StringResource(typeof (SR), "DdlOption_IncludeIndexes")]
    [FullDescription(typeof (SR), "DdlOptionDescription_IncludeIndexes")]
    public bool IncludeIndexes { get; set; }

    [Category("Tables/Views"), DefaultValue(true), Persistent]
    [StringResource(typeof(SR), "DdlOption_IncludeComments")]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludeComments")]
    public bool IncludeComments { get; set; }

    /// <summary>
    /// A field initialized to true to match its DefaultValue; copied to the comparison group.
    /// </summary>
    [Category("Tables/Views"), DefaultValue(true), Persistent]
    [StringResource(typeof(OracleSR), "DdlOption_ExcludeStartNextForMView")]
    [FullDescription(typeof(OracleSR), "DdlOptionDescription_ExcludeStartNextForMView")]
    public bool ExcludeStartNextForMView = true;

    #endregion

    #region -  Partitioning  -
    /// <summary>
    /// Indicates whether to include the PARTITION BY clause to the table script for future generation.
    /// </summary>
    [Category("Partitioning")]
    [DefaultValue(true)]
    [StringResource(typeof(SR), "DdlOption_IncludePartitionClause")]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludePartitionClause")]
    [Persistent]
    public bool IncludePartitionClause { get; set; }

    /// <summary>
    /// Indicates whether to list individual hash partitions
    /// </summary>
    [Category("Partitioning")]
    [DefaultValue(true)]
    [StringResource(typeof(SR), "DdlOption_ListIndividualHashPartitions")]
    [FullDescription(typeof(SR), "DdlOptionDescription_ListIndividualHashPartitions")]
    [Persistent]
    public bool ListIndividualHashPartitions { get; set; }

    /// <summary>
    /// Indicates whether to exclude the list of individual partitions from the <code>LOCAL</code> index clause.
    /// </summary>
    [Category("Partitioning")]
    [DefaultValue(false)]
    [StringResource(typeof(OracleSR), "DdlOption_ExcludePartitionListForLocalIndex")]
    [FullDescription(typeof(OracleSR), "DdlOptionDescription_ExcludePartitionListForLocalIndex")]
    [Persistent]
    public bool ExcludePartitionListForLocalIndex;

    /// <summary>
    /// Set directly on the comparison options together with IncludeIndexPartitionTablespace.
    /// </summary>
    [Category("Partitioning"), DefaultValue(false), Persistent]
    [StringResource(typeof(OracleSR), "DdlOption_IncludePartitionTablespace")]
    [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludePartitionTablespace")]
    public bool IncludePartitionTablespace;

    [Category("Partitioning"), DefaultValue(false), Persistent]
    [StringResource(typeof(OracleSR), "DdlOption_IncludeIndexPartitionTablespace")]
    [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeIndexPartitionTablespace")]
    public bool IncludeIndexPartitionTablespace;

    #endregion

    #region -  DataBackup  -

    [Category("DataBackup"), DefaultValue(false), Persistent]
    [StringResource(typeof(SR), "DdlOption_IncludeColumnNames")]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludeColumnNames")]
    public bool IncludeColumnNames { get; set; }

    /// <summary>
    /// The controller gives this a special editor. A dialog asks for InsertCommitAfter, and
    /// confirming sets this true together with the new count. Its display text is formatted with
    /// InsertCommitAfter.
    /// </summary>
    [Category("DataBackup"), DefaultValue(false)]
    [Persistent]
    [StringResource(typeof(DbStringsRes), "DataOption_InsertCommitN")]
    [FullDescription(typeof(DbStringsRes), "DataOptionDescription_InsertCommit")]
    public bool InsertCommit { get; set; }

    /// <summary>
    /// Persistent with no DefaultValue attribute, unlike the other DataBackup settings.
    /// </summary>
    [Persistent]
    public ErrorHandlingMode ErrorHandlingMode { get; set; }

    [Persistent, DefaultValue(false)]
    public bool WriteLog { get; set; }

    [Persistent, DefaultValue(true)]
    public bool GenerateScriptHeader { get; set; }

    /// <summary>
    /// Kept in step with IncludeDrop by the controller's SetValue, not by this class.
    /// </summary>
    [Persistent, DefaultValue(GeneateScriptType.ScriptCreateOnly)]
    public GeneateScriptType GeneateScriptType { get; set; }

    #endregion

    /// <summary>
    /// Resolves the comparison service from the container registered for the Oracle provider id,
    /// then resolves the options object from that service's own container.
    /// </summary>
    public override ISchemaComparisonOptions CreateComparisonOptions()
    {
      IComparisonService comparisonService = ServiceManager.GetContainer(Constants.OracleProviderId).Resolve<IComparisonService>();
      ISchemaComparisonOptions options = comparisonService.Container.Resolve<ISchemaComparisonOptions>();
      // Fourteen values go into this registered SimpleOptionGroup under their own names; the
      // remaining values are set directly on options below.
      var group = new SimpleOptionGroup();
      options.RegisterOptionGroup(group);

      group.AddOption("FormatDdlText", FormatDdlText);
      group.AddOption("ExcludeDollarContained", ExcludeDollarContained);
      group.AddOption("IncludeCascadeConstraints", IncludeCascadeConstraints);
      group.AddOption("IncludeConnectCommand", IncludeConnectCommand);
      group.AddOption("WritePasswordForConnectCommand", WritePasswordForConnectCommand);
      group.AddOption("IncludeDrop", IncludeDrop);
      group.AddOption("IncludePhysicalAttributesClause", IncludePhysicalAttributesClause);
      group.AddOption("IncludePurge", IncludePurge);
      group.AddOption("IncludeTablespaces", IncludeTablespaces);
      group.AddOption("DisableConstraints", DisableConstraints);
      group.AddOption("ExcludeStartNextForMView", ExcludeStartNextForMView);
      group.AddOption("IncludeIndexes", IncludeIndexes);
      group.AddOption("IncludeComments", IncludeComments);
      group.AddOption("ExcludePartitionListForLocalIndex", ExcludePartitionListForLocalIndex);
      // Values set directly by name. ExcludeComments and the five Ignore constraint flags are
      // negations, so IncludeConstraints true gives all five Ignore flags false.
      options.SetValue("ListIndividualHashPartitions", ListIndividualHashPartitions);
      options.SetValue("IncludePartitionClause", IncludePartitionClause);
      options.SetValue("IncludeIndexPartitionTablespace", IncludeIndexPartitionTablespace);
      options.SetValue("IncludePartitionTablespace", IncludePartitionTablespace);
      options.SetValue("ExcludeComments", !GenerateComments);
      options.SetValue("UseSchemaNamePrefix", UseSchemaNamePrefix);
      options.SetValue("IgnoreColumnDefaultValues", IgnoreColumnDefaultValues);
      options.SetValue("IncludeBodies", IncludeBodies);
      options.SetValue("UseCreateOrReplace", UseCreateOrReplace);
      options.SetValue("IgnoreForeignKeys", !IncludeConstraints);
      options.SetValue("IgnoreNotNullConstraints", !IncludeConstraints);
      options.SetValue("IgnoreCheckConstraints", !IncludeConstraints);
      options.SetValue("IgnoreUniqueConstraints", !IncludeConstraints);
      options.SetValue("IgnorePrimaryKeys", !IncludeConstraints);

      return options;
    }

    /// <summary>
    /// Member copying is left to the base CopyTo, so that method decides which values the clone
    /// carries.
    /// </summary>
    public override object Clone()
    {
      OracleSchemaExportOptionGroup group = new OracleSchemaExportOptionGroup();
      CopyTo(group);
      return group;
    }
  }
}
