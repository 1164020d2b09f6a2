// Stand-in for the maker's resource strings that the Oracle script option groups and option page
// name (Devart.SytaTor SR, DbStringsRes and CommonServicesSR, Devart.SytaTor.Oracle OracleSR), with
// plain English texts. SR and DbStringsRes have their other texts in stubs/Studio and stubs/UI.
namespace Devart.SytaTor
{
	/// <summary>
	/// Texts of the options of script generation.
	/// </summary>
	public static partial class SR
	{
		public static string ShemaExportGenerateScriptAs
		{
			get { return "Generate Script As"; }
		}

		public static string DdlOption_FormatDDLText
		{
			get { return "Format DDL text"; }
		}

		public static string DdlOptionDescription_FormatDDLText
		{
			get { return "Lays out the generated statements with line breaks and indents."; }
		}

		public static string DdlOption_IncludeCascadeConstraints
		{
			get { return "Include CASCADE CONSTRAINTS"; }
		}

		public static string DdlOptionDescription_IncludeCascadeConstraints
		{
			get { return "Adds CASCADE CONSTRAINTS to DROP TABLE statements, so constraints that refer to the table are dropped with it."; }
		}

		public static string DdlOption_IncludePurge
		{
			get { return "Include PURGE"; }
		}

		public static string DdlOptionDescription_IncludePurge
		{
			get { return "Adds PURGE to DROP TABLE and DROP INDEX statements, so the dropped objects do not go to the recycle bin."; }
		}

		public static string DdlOption_GenerateComments
		{
			get { return "Generate comments"; }
		}

		public static string DdlOptionDescription_GenerateComments
		{
			get { return "Writes a comment line before the statements of each object."; }
		}

		public static string DdlOption_UseSchemaNamePrefix
		{
			get { return "Use schema name prefix"; }
		}

		public static string DdlOptionDescription_UseSchemaNamePrefix
		{
			get { return "Qualifies object names with the name of their schema."; }
		}

		public static string DdlOption_UseCreateOrReplace
		{
			get { return "Use CREATE OR REPLACE"; }
		}

		public static string DdlOptionDescription_UseCreateOrReplace
		{
			get { return "Writes CREATE OR REPLACE for the objects that allow it instead of CREATE."; }
		}

		public static string DdlOption_IncludeConstraints
		{
			get { return "Include constraints"; }
		}

		public static string DdlOptionDescription_IncludeConstraints
		{
			get { return "Includes the primary key, unique, foreign key, check and NOT NULL constraints of tables."; }
		}

		public static string DdlOption_ExcludeColumnDefaultValues
		{
			get { return "Exclude column default values"; }
		}

		public static string DdlOptionDescription_ExcludeColumnDefaultValues
		{
			get { return "Leaves the DEFAULT clauses out of column definitions."; }
		}

		public static string DdlOption_IncludeIndexes
		{
			get { return "Include indexes"; }
		}

		public static string DdlOptionDescription_IncludeIndexes
		{
			get { return "Includes the indexes of tables and views."; }
		}

		public static string DdlOption_IncludeComments
		{
			get { return "Include comments"; }
		}

		public static string DdlOptionDescription_IncludeComments
		{
			get { return "Includes the COMMENT statements of tables, views and columns."; }
		}

		public static string DdlOption_IncludePartitionClause
		{
			get { return "Include partition clause"; }
		}

		public static string DdlOptionDescription_IncludePartitionClause
		{
			get { return "Includes the PARTITION BY clause of partitioned tables and indexes."; }
		}

		public static string DdlOption_ListIndividualHashPartitions
		{
			get { return "List individual hash partitions"; }
		}

		public static string DdlOptionDescription_ListIndividualHashPartitions
		{
			get { return "Lists each hash partition by name instead of giving only their number."; }
		}

		public static string DdlOption_IncludeDrop
		{
			get { return "Include DROP statements"; }
		}

		public static string DdlOptionDescription_IncludeDrop
		{
			get { return "Writes a DROP statement before the CREATE statement of each object."; }
		}

		public static string DdlOption_DisableConstraints
		{
			get { return "Disable constraints"; }
		}

		public static string DdlOptionDescription_DisableConstraints
		{
			get { return "Disables the constraints while the data is loaded and enables them afterwards."; }
		}

		public static string DdlOption_IncludeColumnNames
		{
			get { return "Include column names"; }
		}

		public static string DdlOptionDescription_IncludeColumnNames
		{
			get { return "Names the columns in INSERT statements."; }
		}

		public static string DdlOption_IncludeTriggers
		{
			get { return "Include triggers"; }
		}

		public static string DdlOptionDescription_IncludeTriggers
		{
			get { return "Includes the triggers of tables and views."; }
		}
	}

	/// <summary>
	/// Texts of the categories of script generation options and of the data options.
	/// </summary>
	public static partial class DbStringsRes
	{
		public static string DataOption_InsertCommitN
		{
			get { return "Commit after N rows"; }
		}

		public static string DataOptionDescription_InsertCommit
		{
			get { return "Writes a COMMIT statement after each given number of inserted rows."; }
		}

		public static string DdlOptionsCategory_General
		{
			get { return "General"; }
		}

		public static string DdlOptionsCategoryDescription_General
		{
			get { return "Options of all statements of the script."; }
		}

		public static string DdlOptionsCategory_Tables
		{
			get { return "Tables/Views"; }
		}

		public static string DdlOptionsCategoryDescription_Tables
		{
			get { return "Options of the statements of tables and views."; }
		}

		public static string DdlOptionsCategory_Partitions
		{
			get { return "Partitioning"; }
		}

		public static string DdlOptionsCategoryDescription_Partitions
		{
			get { return "Options of the partitions of tables and indexes."; }
		}

		public static string DdlOptionsCategory_Data
		{
			get { return "Data"; }
		}

		public static string DdlOptionsCategoryDescription_Data
		{
			get { return "Options of the data statements of the script."; }
		}
	}

	/// <summary>
	/// Texts of the options dialog's categories.
	/// </summary>
	public static class CommonServicesSR
	{
		public static string OptionsForm_GenerateDdl
		{
			get { return "Generate DDL"; }
		}
	}
}

namespace Devart.SytaTor.Oracle
{
	/// <summary>
	/// Texts of the Oracle options of script generation.
	/// </summary>
	public static class OracleSR
	{
		public static string UserSettings_OracleProjectWizardCaption
		{
			get { return "Oracle Project"; }
		}

		public static string UserSettings_OracleSchemaExportWizardCaption
		{
			get { return "Oracle Schema Export"; }
		}

		public static string DdlOption_IncludeCommit
		{
			get { return "Include COMMIT"; }
		}

		public static string DdlOptionDescription_IncludeCommit
		{
			get { return "Ends the script with a COMMIT statement."; }
		}

		public static string DdlOption_IncludeDefine
		{
			get { return "Include SET DEFINE OFF"; }
		}

		public static string DdlOptionDescription_IncludeDefine
		{
			get { return "Starts the script with SET DEFINE OFF, so ampersands in the text are not taken for substitution variables."; }
		}

		public static string DdlOption_IncludeBodies
		{
			get { return "Include bodies"; }
		}

		public static string DdlOptionDescription_IncludeBodies
		{
			get { return "Includes the bodies of packages and object types with their specifications."; }
		}

		public static string DdlOption_IncludeTablespaces
		{
			get { return "Include tablespaces"; }
		}

		public static string DdlOptionDescription_IncludeTablespaces
		{
			get { return "Includes the TABLESPACE clause of tables, indexes and clusters. Available while the physical attributes clause is included."; }
		}

		public static string DdlOption_IncludePhysicalAttributesClause
		{
			get { return "Include physical attributes clause"; }
		}

		public static string DdlOptionDescription_IncludePhysicalAttributesClause
		{
			get { return "Includes the storage and physical attributes (PCTFREE, INITRANS, STORAGE and the like) of tables, indexes and clusters."; }
		}

		public static string DdlOption_IncludeSqlBlankLines
		{
			get { return "Include SET SQLBLANKLINES ON"; }
		}

		public static string DdlOptionDescription_IncludeSqlBlankLines
		{
			get { return "Starts the script with SET SQLBLANKLINES ON, so statements with blank lines run in SQL*Plus."; }
		}

		public static string DdlOption_IncludeNLSParameters
		{
			get { return "Include NLS parameters"; }
		}

		public static string DdlOptionDescription_IncludeNLSParameters
		{
			get { return "Starts the script with ALTER SESSION statements that set the NLS parameters of the session it was made in."; }
		}

		public static string DdlOption_ExcludeStartNextForMView
		{
			get { return "Exclude START WITH and NEXT of materialized views"; }
		}

		public static string DdlOptionDescription_ExcludeStartNextForMView
		{
			get { return "Leaves the START WITH and NEXT dates out of the refresh clause of materialized views."; }
		}

		public static string DdlOption_ExcludePartitionListForLocalIndex
		{
			get { return "Exclude partition list of local indexes"; }
		}

		public static string DdlOptionDescription_ExcludePartitionListForLocalIndex
		{
			get { return "Leaves the list of partitions out of the LOCAL clause of local partitioned indexes."; }
		}

		public static string DdlOption_IncludePartitionTablespace
		{
			get { return "Include partition tablespaces"; }
		}

		public static string DdlOptionDescription_IncludePartitionTablespace
		{
			get { return "Includes the TABLESPACE clause of each table partition."; }
		}

		public static string DdlOption_IncludeIndexPartitionTablespace
		{
			get { return "Include index partition tablespaces"; }
		}

		public static string DdlOptionDescription_IncludeIndexPartitionTablespace
		{
			get { return "Includes the TABLESPACE clause of each index partition."; }
		}

		public static string DdlOption_ExcludeDollarContained
		{
			get { return "Exclude objects with $ in the name"; }
		}

		public static string DdlOptionDescription_ExcludeDollarContained
		{
			get { return "Leaves out the objects whose names contain a dollar sign, which are mostly system objects."; }
		}

		public static string DdlOption_IncludeConnectCommand
		{
			get { return "Include CONNECT command"; }
		}

		public static string DdlOptionDescription_IncludeConnectCommand
		{
			get { return "Writes a CONNECT command for the schema before its objects."; }
		}

		public static string DdlOption_WritePasswordForConnectCommand
		{
			get { return "Write password in CONNECT command"; }
		}

		public static string DdlOptionDescription_WritePasswordForConnectCommand
		{
			get { return "Writes the password in the CONNECT command. Available while the CONNECT command is included."; }
		}

		public static string DdlOption_IncludeUseDatabase
		{
			get { return "Include ALTER SESSION SET CURRENT_SCHEMA"; }
		}

		public static string DdlOptionDescription_IncludeUseDatabase
		{
			get { return "Writes ALTER SESSION SET CURRENT_SCHEMA before the objects of each schema."; }
		}
	}
}
