using System;
using System.Collections.Generic;
using System.ComponentModel;
using Devart.SytaTor.Compare;
using Devart.SytaTor.SchemaTools;
using Devart.SytaTor.Wizards;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
#if ORACLE_SCHEMA_TOOLS // the schema export/import and execute-script tools stay out (README)
using Devart.SytaTor.SchemaTools.Oracle;
#endif
using Devart.SytaTor.Oracle;


namespace Devart.SytaTor.Oracle
{
    #region IModuleRegistration
    [IocRegistration]
    public class IocModuleRegistration : IIocModuleRegistration
    {
        /// <summary>
        /// Maps engine-specific implementations onto the shared export, restore, script-execution
        /// and command-line types. The two keyed registrations make the base command-line generator
        /// and parameters resolvable by the name given with them.
        /// </summary>
        public void Register(IIocContainerBuilder builder)
        {
#if ORACLE_SCHEMA_TOOLS
            builder.Register<OracleSchemaExport, SchemaExport>();
#endif
            builder.Register<OracleRestore, Restore>();
#if ORACLE_SCHEMA_TOOLS
            builder.Register<OracleExecuteScriptWizard, ExecuteScriptWizard>();
            builder.Register<ExecuteCommandLineGenerator, BaseCommandLineGenerator>("ExecuteCommandLineGenerator");
            // This registers against ExecuteCommandLineGenerator, which was itself just bound to
            // BaseCommandLineGenerator under a key.
            builder.Register<OracleExecuteCommandLineGenerator, ExecuteCommandLineGenerator>();
            builder.Register<ExecuteCommandLineParameters, BaseCommandLineParameters>("ExecuteCommandLineParameters");
            builder.Register<OracleSchemaImportCommandLineGenerator, SchemaImportCommandLineGenerator>();
            builder.Register<OracleSchemaImportCmdEditorBuilder, SchemaImportCmdEditorBuilder>();
            builder.Register<OracleExecuteCmdEditorBuilder, ExecuteCmdEditorBuilder>();
            builder.Register<OracleSchemaImportCmdEditorModel, SchemaImportCmdEditorModel>();
            builder.Register<OracleSchemaExportCmdEditorBuilder, SchemaExportCmdEditorBuilder>();
            builder.Register<OracleSchemaExportCommandLineGenerator, SchemaExportCommandLineGenerator>();
#endif
        }
    }
    #endregion

    #region OracleGenerateScriptAsOptionPageCategory
    public class GenerateScriptOptionPageCategory : OptionPageCategoryAttribute
    {
        public const string Category = "GenerateScript";

        /// <summary>
        /// Ties option pages marked with this attribute to the "GenerateScript" category. Order 180
        /// places it among the other option categories, and Name is looked up in CommonServicesSR.
        /// </summary>
        public GenerateScriptOptionPageCategory() : base(Category)
        {
            this.Name = "OptionsForm_GenerateDdl";
            this.Resource = typeof(CommonServicesSR);
            this.Order = 180;
        }
    }
    #endregion

    [GenerateScriptOptionPageCategory]
    [OptionPage(Id = "PageDdlOptions", Name = "General", Resource = typeof(GlossaryRes), Category = GenerateScriptOptionPageCategory.Category, Feature = "GenerateDDL")]
    public class OracleProfileDdlOptionsControl : ProfileDdlOptionsControl
    {
        /// <summary>
        /// Passes null to the base and then sets optionGroupNames itself. The list is built once
        /// per control instance from the commands and modules registered at that time.
        /// </summary>
        public OracleProfileDdlOptionsControl()
            : base(null)
        {
            // Capacity 3 matches the largest number of group names added below. With neither
            // condition met, the page gets an empty array.
            List<string> names = new List<string>(3);
            // The export wizard and generate-script groups appear only when the SchemaExport
            // command exists, so without it the page shows at most the project wizard group.
            if (ServiceManager.Commands.FindCommand("SchemaExport", "SchemaExport") != null)
            {
                names.Add("OracleSchemaExportWizard");
                names.Add("OracleGenerateScriptAs");
            }

            // The project wizard group is listed only while the module with this identifier is
            // registered.
            if (ServiceManager.Modules.IsModuleRegistered(new Guid("3A8B0E94-DF3A-4b19-9ED6-4C543155EFDB")))
            {
                names.Add("OracleProjectWizard");
            }

            this.optionGroupNames = names.ToArray();
        }
    }

    #region OracleGenerateScriptAsOptionGroup
    [OptionGroup(Name = "OracleGenerateScriptAs", Feature = "GenerateScriptAs")]
    [OptionGroupController(typeof(OracleGenerateScriptAsOptionGroupController))]
    [CategoryInfo("General", typeof(DbStringsRes), "DdlOptionsCategory_General", "DdlOptionsCategoryDescription_General", 18, 0, OverrideBaseDefinition = true)]
    [CategoryInfo("Tables/Views", typeof(DbStringsRes), "DdlOptionsCategory_Tables", "DdlOptionsCategoryDescription_Tables", 1009, 1, OverrideBaseDefinition = true)]
    [CategoryInfo("Partitioning", typeof(DbStringsRes), "DdlOptionsCategory_Partitions", "DdlOptionsCategoryDescription_Partitions", 1007, 2, OverrideBaseDefinition = true)]
    sealed class OracleGenerateScriptAsOptionGroup : SchemaExportOptionGroup
    {
        public override string ToString()
        {
            return SR.ShemaExportGenerateScriptAs;
        }

        #region Category General
        [Category("General")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_FormatDDLText")]
        [FullDescription(typeof(SR), "DdlOptionDescription_FormatDDLText")]
        public bool FormatDdlText { get; set; }

        [Category("General")]
        [Persistent]
        [DefaultValue(false)]
        [StringResource(typeof(SR), "DdlOption_IncludeCascadeConstraints")]
        [FullDescription(typeof(SR), "DdlOptionDescription_IncludeCascadeConstraints")]
        public bool IncludeCascadeConstraints;

        [Category("General")]
        [Persistent]
        [DefaultValue(false)]
        [StringResource(typeof(SR), "DdlOption_IncludePurge")]
        [FullDescription(typeof(SR), "DdlOptionDescription_IncludePurge")]
        public bool IncludePurge;

        [Category("General")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_GenerateComments")]
        [FullDescription(typeof(SR), "DdlOptionDescription_GenerateComments")]
        public bool GenerateComments { get; set; }

        [Category("General")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(OracleSR), "DdlOption_IncludeCommit")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeCommit")]
        public bool IncludeCommit { get; set; }

        [Category("General")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(OracleSR), "DdlOption_IncludeDefine")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeDefine")]
        public bool IncludeDefine { get; set; }

        /// <summary>
        /// Fields such as this one carry an initializer matching their DefaultValue. The
        /// auto-properties rely on the option-group infrastructure to apply DefaultValue, so a
        /// changed default must be updated in both places where both exist.
        /// </summary>
        [Category("General")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(OracleSR), "DdlOption_IncludeBodies")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeBodies")]
        public bool IncludeBodies = true;

        [Category("General")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(OracleSR), "DdlOption_IncludeTablespaces")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeTablespaces")]
        public bool IncludeTablespaces = true;

        [Category("General")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(OracleSR), "DdlOption_IncludePhysicalAttributesClause")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludePhysicalAttributesClause")]
        public bool IncludePhysicalAttributesClause = true;

        [Category("General")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(OracleSR), "DdlOption_IncludeSqlBlankLines")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeSqlBlankLines")]
        public bool IncludeSqlBlankLines { get; set; }

        [Category("General")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(OracleSR), "DdlOption_IncludeNLSParameters")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeNLSParameters")]
        public bool IncludeNLSParameters { get; set; }

        [Category("General")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_UseSchemaNamePrefix")]
        [FullDescription(typeof(SR), "DdlOptionDescription_UseSchemaNamePrefix")]
        public bool UseSchemaNamePrefix = true;

        [Category("General")]
        [Persistent]
        [DefaultValue(false)]
        [StringResource(typeof(SR), "DdlOption_UseCreateOrReplace")]
        [FullDescription(typeof(SR), "DdlOptionDescription_UseCreateOrReplace")]
        public bool UseCreateOrReplace { get; set; }
        #endregion

        #region Category Tables
        [Category("Tables/Views")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_IncludeConstraints")]
        [FullDescription(typeof(SR), "DdlOptionDescription_IncludeConstraints")]
        public bool IncludeConstraints { get; set; }

        /// <summary>
        /// The displayed text and description come from the "Exclude" resource keys, while the
        /// member and engine key use "Ignore". Both names refer to the same setting.
        /// </summary>
        [Category("Tables/Views")]
        [Persistent]
        [DefaultValue(false)]
        [StringResource(typeof(SR), "DdlOption_ExcludeColumnDefaultValues")]
        [FullDescription(typeof(SR), "DdlOptionDescription_ExcludeColumnDefaultValues")]
        public bool IgnoreColumnDefaultValues;

        [Category("Tables/Views")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(OracleSR), "DdlOption_ExcludeStartNextForMView")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_ExcludeStartNextForMView")]
        public bool ExcludeStartNextForMView = true;

        [Category("Tables/Views")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_IncludeIndexes")]
        [FullDescription(typeof(SR), "DdlOptionDescription_IncludeIndexes")]
        public bool IncludeIndexes { get; set; }

        [Category("Tables/Views")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_IncludeComments")]
        [FullDescription(typeof(SR), "DdlOptionDescription_IncludeComments")]
        public bool IncludeComments { get; set; }
        #endregion

        #region Category Partitioning
        /// <summary>
        /// This setting is true to exclude, unlike the neighbouring include switches, and it is
        /// passed to the engine unchanged.
        /// </summary>
        [Category("Partitioning")]
        [Persistent]
        [DefaultValue(false)]
        [StringResource(typeof(OracleSR), "DdlOption_ExcludePartitionListForLocalIndex")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_ExcludePartitionListForLocalIndex")]
        public bool ExcludePartitionListForLocalIndex;

        [Category("Partitioning")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_IncludePartitionClause")]
        [FullDescription(typeof(SR), "DdlOptionDescription_IncludePartitionClause")]
        public bool IncludePartitionClause { get; set; }

        [Category("Partitioning")]
        [Persistent]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_ListIndividualHashPartitions")]
        [FullDescription(typeof(SR), "DdlOptionDescription_ListIndividualHashPartitions")]
        public bool ListIndividualHashPartitions { get; set; }

        [Category("Partitioning")]
        [Persistent]
        [DefaultValue(false)]
        [StringResource(typeof(OracleSR), "DdlOption_IncludePartitionTablespace")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludePartitionTablespace")]
        public bool IncludePartitionTablespace;


        [Category("Partitioning")]
        [Persistent]
        [DefaultValue(false)]
        [StringResource(typeof(OracleSR), "DdlOption_IncludeIndexPartitionTablespace")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeIndexPartitionTablespace")]
        public bool IncludeIndexPartitionTablespace;
        #endregion

        /// <summary>
        /// Persisted, but carries no Category, so it is stored without appearing under General,
        /// Tables/Views or Partitioning. It is also not passed on by CreateComparisonOptions.
        /// </summary>
        [Persistent]
        [DefaultValue(GeneateScriptType.ExportAllData)]
        public GeneateScriptType GeneateScriptType { get; set; }

        /// <summary>
        /// Builds the option set handed to the comparison engine, resolved from the container for
        /// the provider under Constants.OracleProviderId, and each call returns a new instance
        /// filled from the current values of this group.
        /// </summary>
        public override ISchemaComparisonOptions CreateComparisonOptions()
        {
            IComparisonService comparisonService = ServiceManager.GetContainer(Constants.OracleProviderId).Resolve<IComparisonService>();
            ISchemaComparisonOptions comparisonOptions = comparisonService.Container.Resolve<ISchemaComparisonOptions>();

            // The option group is registered before it is filled. The options added below
            // therefore land in a group the comparison options already hold.
            SimpleOptionGroup optionGroup = new SimpleOptionGroup();
            comparisonOptions.RegisterOptionGroup(optionGroup);

            // Options sent through the simple group are keyed by the exact strings given here. A
            // renamed key no longer reaches the engine under its old name, and nothing in this
            // method checks the name.
            optionGroup.AddOption("FormatDdlText", this.FormatDdlText);
            optionGroup.AddOption("IncludeCascadeConstraints", this.IncludeCascadeConstraints);
            optionGroup.AddOption("IncludeCommit", this.IncludeCommit);
            optionGroup.AddOption("IncludePhysicalAttributesClause", this.IncludePhysicalAttributesClause);
            optionGroup.AddOption("IncludePurge", this.IncludePurge);
            optionGroup.AddOption("IncludeTablespaces", this.IncludeTablespaces);
            optionGroup.AddOption("ExcludeStartNextForMView", this.ExcludeStartNextForMView);
            optionGroup.AddOption("IncludeIndexes", this.IncludeIndexes);
            optionGroup.AddOption("IncludeComments", this.IncludeComments);
            optionGroup.AddOption("ExcludePartitionListForLocalIndex", this.ExcludePartitionListForLocalIndex);
            optionGroup.AddOption("IncludeDefine", this.IncludeDefine);
            optionGroup.AddOption("IncludeNLSParameters", this.IncludeNLSParameters);
            optionGroup.AddOption("IncludeSqlBlankLines", this.IncludeSqlBlankLines);
            // The engine takes an exclusion flag, so the value is inverted: GenerateComments =
            // true sends ExcludeComments = false.
            comparisonOptions.SetValue("ExcludeComments", !this.GenerateComments);
            comparisonOptions.SetValue("UseSchemaNamePrefix", this.UseSchemaNamePrefix);
            comparisonOptions.SetValue("IgnoreColumnDefaultValues", this.IgnoreColumnDefaultValues);
            comparisonOptions.SetValue("IncludeBodies", this.IncludeBodies);
            comparisonOptions.SetValue("UseCreateOrReplace", this.UseCreateOrReplace);
            comparisonOptions.SetValue("IncludePartitionClause", this.IncludePartitionClause);
            comparisonOptions.SetValue("ListIndividualHashPartitions", this.ListIndividualHashPartitions);
            comparisonOptions.SetValue("IncludeIndexPartitionTablespace", this.IncludeIndexPartitionTablespace);
            comparisonOptions.SetValue("IncludePartitionTablespace", this.IncludePartitionTablespace);
            // The single IncludeConstraints switch fans out to five engine flags, all set to its
            // negation. Turning it off (false) sets foreign keys, not-null, check, unique and
            // primary keys to ignored (true) together, and no single kind can be kept on its own
            // from this page.
            comparisonOptions.SetValue("IgnoreForeignKeys", !this.IncludeConstraints);
            comparisonOptions.SetValue("IgnoreNotNullConstraints", !this.IncludeConstraints);
            comparisonOptions.SetValue("IgnoreCheckConstraints", !this.IncludeConstraints);
            comparisonOptions.SetValue("IgnoreUniqueConstraints", !this.IncludeConstraints);
            comparisonOptions.SetValue("IgnorePrimaryKeys", !this.IncludeConstraints);

            return comparisonOptions;
        }

        /// <summary>
        /// Copies the state through CopyTo into a fresh instance, so the copy keeps this sealed
        /// type and keeps CreateComparisonOptions.
        /// </summary>
        public override object Clone()
        {
            OracleGenerateScriptAsOptionGroup clone = new OracleGenerateScriptAsOptionGroup();
            this.CopyTo(clone);

            return clone;
        }
    }
    #endregion
}
