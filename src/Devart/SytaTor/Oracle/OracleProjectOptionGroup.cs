/*
 * Defines the Oracle schema-export wizard's option group, a set of boolean DDL settings that the
 * class attributes register under the name OracleProjectWizard and split into three categories.
 * Each option carries attributes that name its label and description resources, its category, a
 * DefaultValue and a Persistent marker. Clone builds a fresh instance and hands it to the
 * inherited CopyTo. This group supplies no comparison options.
 */
using System.ComponentModel;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor;

namespace Devart.SytaTor.Oracle
{
    /// <summary>
    /// The first argument of each CategoryInfo ("General", "Partitioning", "Tables/Views") is the
    /// same string used by the Category attribute on the options below, which is how each option
    /// lands in one of these three groups; OverrideBaseDefinition is set on all three.
    /// </summary>
    [OptionGroup(Name = "OracleProjectWizard", Feature = "SchemaTools")]
    [CategoryInfo("General", typeof(DbStringsRes), "DdlOptionsCategory_General", "DdlOptionsCategoryDescription_General", 18, 0, OverrideBaseDefinition = true)]
    [CategoryInfo("Partitioning", typeof(DbStringsRes), "DdlOptionsCategory_Partitions", "DdlOptionsCategoryDescription_Partitions", 1007, 2, OverrideBaseDefinition = true)]
    [CategoryInfo("Tables/Views", typeof(DbStringsRes), "DdlOptionsCategory_Tables", "DdlOptionsCategoryDescription_Tables", 1009, 1, OverrideBaseDefinition = true)]
    [OptionGroupController(typeof(OracleProjectOptionGroupController))]
    internal sealed class OracleProjectOptionGroup : SchemaExportOptionGroup
    {
        #region Source code 
        /// <summary>
        /// Returns the localized wizard caption from OracleSR instead of the type name, so the
        /// group shows readable text wherever it is turned into a string.
        /// </summary>
        public override string ToString()
        {
            return OracleSR.UserSettings_OracleProjectWizardCaption;
        }

        #region DDL Options

        /// <summary>
        /// Options are a mix of public fields and auto-properties; fields whose DefaultValue is
        /// true also have a true initializer, so a new instance starts with that value without
        /// anything else assigning it.
        /// </summary>
        [StringResource(typeof(OracleSR), "DdlOption_ExcludeDollarContained")]
        [PersistentAttribute()]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_ExcludeDollarContained")]
        [Category("General")]
        [DefaultValue(true)]
        public bool ExcludeDollarContained = true;

        /// <summary>
        /// Unlike the true-valued fields, this auto-property has no initializer, so in C# it starts
        /// false; DefaultValue(true) only records a default and does not assign it. The same holds
        /// for GenerateComments, IncludeConstraints, IncludeIndexes, IncludeComments,
        /// IncludeTriggers, IncludePartitionClause and ListIndividualHashPartitions.
        /// </summary>
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_FormatDDLText")]
        [FullDescription(typeof(SR), "DdlOptionDescription_FormatDDLText")]
        [PersistentAttribute()]
        [Category("General")]
        public bool FormatDdlText { get; set; }

        [StringResource(typeof(SR), "DdlOption_IncludeCascadeConstraints")]
        [FullDescription(typeof(SR), "DdlOptionDescription_IncludeCascadeConstraints")]
        [PersistentAttribute()]
        [Category("General")]
        [DefaultValue(false)]
        public bool IncludeCascadeConstraints;

        [StringResource(typeof(SR), "DdlOption_GenerateComments")]
        [FullDescription(typeof(SR), "DdlOptionDescription_GenerateComments")]
        [PersistentAttribute()]
        [Category("General")]
        [DefaultValue(true)]
        public bool GenerateComments { get; set; }

        /// <summary>
        /// Label and description come from OracleSR here, while several neighbours use the shared
        /// SR resources, so a changed text must be edited in the class named in the attribute.
        /// </summary>
        [DefaultValue(true)]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeBodies")]
        [StringResource(typeof(OracleSR), "DdlOption_IncludeBodies")]
        [PersistentAttribute()]
        [Category("General")]
        public bool IncludeBodies = true;

        [FullDescription(typeof(SR), "DdlOptionDescription_IncludePurge")]
        [StringResource(typeof(SR), "DdlOption_IncludePurge")]
        [PersistentAttribute()]
        [Category("General")]
        [DefaultValue(false)]
        public bool IncludePurge;

        [DefaultValue(true)]
        [StringResource(typeof(OracleSR), "DdlOption_IncludePhysicalAttributesClause")]
        [PersistentAttribute()]
        [Category("General")]
        [FullDescription((typeof(OracleSR)), "DdlOptionDescription_IncludePhysicalAttributesClause")]
        public bool IncludePhysicalAttributesClause = true;

        [PersistentAttribute()]
        [DefaultValue(true)]
        [StringResource(typeof(OracleSR), "DdlOption_IncludeTablespaces")]
        [Category("General")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeTablespaces")]
        public bool IncludeTablespaces = true;

        [PersistentAttribute()]
        [StringResource(typeof(OracleSR), "DdlOption_IncludeUseDatabase")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeUseDatabase")]
        [Category("General")]
        [DefaultValue(false)]
        public bool IncludeUseDatabase;

        [DefaultValue(false)]
        [PersistentAttribute()]
        [StringResource(typeof(SR), "DdlOption_UseCreateOrReplace")]
        [FullDescription(typeof(SR), "DdlOptionDescription_UseCreateOrReplace")]
        [Category("General")]
        public bool UseCreateOrReplace { get; set; }

        [Category("General")]
        [PersistentAttribute()]
        [DefaultValue(true)]
        [FullDescription(typeof(SR), "DdlOptionDescription_UseSchemaNamePrefix")]
        [StringResource(typeof(SR), "DdlOption_UseSchemaNamePrefix")]
        public bool UseSchemaNamePrefix = true;

        /// <summary>
        /// Options from here to the Partitioning block share the "Tables/Views" category string,
        /// which must match the CategoryInfo name exactly or the option will not be placed in that
        /// declared category.
        /// </summary>
        [Category("Tables/Views")]
        [FullDescription(typeof(SR), "DdlOptionDescription_DisableConstraints")]
        [PersistentAttribute()]
        [StringResource(typeof(SR), "DdlOption_DisableConstraints")]
        [DefaultValue(false)]
        public bool DisableConstraints;

        /// <summary>
        /// The member name IgnoreColumnDefaultValues differs from its resource keys, which say
        /// ExcludeColumnDefaultValues, so searching for either name finds only half of the
        /// references.
        /// </summary>
        [PersistentAttribute()]
        [DefaultValue(false)]
        [Category("Tables/Views")]
        [StringResource(typeof(SR), "DdlOption_ExcludeColumnDefaultValues")]
        [FullDescription(typeof(SR), "DdlOptionDescription_ExcludeColumnDefaultValues")]
        public bool IgnoreColumnDefaultValues;

        [StringResource(typeof(OracleSR), "DdlOption_ExcludeStartNextForMView")]
        [PersistentAttribute()]
        [Category("Tables/Views")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_ExcludeStartNextForMView")]
        [DefaultValue(true)]
        public bool ExcludeStartNextForMView = true;

        [FullDescription(typeof(SR), "DdlOptionDescription_IncludeConstraints")]
        [Category("Tables/Views")]
        [StringResource(typeof(SR), "DdlOption_IncludeConstraints")]
        [PersistentAttribute()]
        [DefaultValue(true)]
        public bool IncludeConstraints { get; set; }

        [StringResource(typeof(SR), "DdlOption_IncludeIndexes")]
        [PersistentAttribute()]
        [FullDescription(typeof(SR), "DdlOptionDescription_IncludeIndexes")]
        [Category("Tables/Views")]
        [DefaultValue(true)]
        public bool IncludeIndexes { get; set; }

        [Category("Tables/Views")]
        [StringResource(typeof(SR), "DdlOption_IncludeComments")]
        [PersistentAttribute()]
        [FullDescription(typeof(SR), "DdlOptionDescription_IncludeComments")]
        [DefaultValue(true)]
        public bool IncludeComments { get; set; }

        [PersistentAttribute()]
        [FullDescription(typeof(SR), "DdlOptionDescription_IncludeTriggers")]
        [StringResource(typeof(SR), "DdlOption_IncludeTriggers")]
        [DefaultValue(true)]
        [Category("Tables/Views")]
        public bool IncludeTriggers { get; set; }

        /// <summary>
        /// These options share the "Partitioning" category; IncludePartitionTablespace and
        /// IncludeIndexPartitionTablespace below are fields with no initializer, so they start
        /// false, matching their DefaultValue(false).
        /// </summary>
        [Category("Partitioning")]
        [FullDescription(typeof(SR), "DdlOptionDescription_IncludePartitionClause")]
        [StringResource(typeof(SR), "DdlOption_IncludePartitionClause")]
        [PersistentAttribute()]
        [DefaultValue(true)]
        public bool IncludePartitionClause { get; set; }

        [StringResource(typeof(OracleSR), "DdlOption_ExcludePartitionListForLocalIndex")]
        [PersistentAttribute()]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_ExcludePartitionListForLocalIndex")]
        [Category("Partitioning")]
        [DefaultValue(false)]
        public bool ExcludePartitionListForLocalIndex;

        [StringResource(typeof(SR), "DdlOption_ListIndividualHashPartitions")]
        [PersistentAttribute()]
        [FullDescription(typeof(SR), "DdlOptionDescription_ListIndividualHashPartitions")]
        [Category("Partitioning")]
        [DefaultValue(true)]
        public bool ListIndividualHashPartitions { get; set; }

        [Category("Partitioning")]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludePartitionTablespace")]
        [StringResource(typeof(OracleSR), "DdlOption_IncludePartitionTablespace")]
        [PersistentAttribute()]
        [DefaultValue(false)]
        public bool IncludePartitionTablespace;

        [StringResource(typeof(OracleSR), "DdlOption_IncludeIndexPartitionTablespace")]
        [PersistentAttribute()]
        [FullDescription(typeof(OracleSR), "DdlOptionDescription_IncludeIndexPartitionTablespace")]
        [Category("Partitioning")]
        [DefaultValue(false)]
        public bool IncludeIndexPartitionTablespace;

        /// <summary>
        /// Browsable(false) keeps this option out of property-grid style editors, while Persistent
        /// still marks it for saving, so it can only be changed from code.
        /// </summary>
        [PersistentAttribute()]
        [DefaultValue(false)]
        [Browsable(false)]
        public bool UseDelimiter { get; set; }

        #endregion // DDL options

        /// <summary>
        /// Each call yields a separate OracleProjectOptionGroup, so editing the clone leaves the
        /// original untouched as far as CopyTo transfers values.
        /// </summary>
        public override object Clone()
        {
            // The new instance starts with the field initializers above (for example
            // ExcludeDollarContained true, IncludePurge false) before any values are copied in.
            OracleProjectOptionGroup clone = new OracleProjectOptionGroup();
            // The inherited CopyTo then overwrites the clone with this instance's values; whether
            // a newly added option is carried over depends on CopyTo, so a new option should be
            // checked in a clone.
            CopyTo(clone);
            return clone;
        }

        #endregion // Source code

        /// <summary>
        /// Returns null rather than an ISchemaComparisonOptions object, so any caller of this
        /// override receives no comparison settings from this group.
        /// </summary>
        public override ISchemaComparisonOptions CreateComparisonOptions()
        {
            return null;
        }
    }
}
