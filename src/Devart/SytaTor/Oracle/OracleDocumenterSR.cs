// The Oracle documenter's resource strings, in plain English.
namespace Devart.SytaTor.Oracle
{
	/// <summary>
	/// The texts the Oracle model builders show: property, member and column captions.
	/// </summary>
	public static class OracleDocumenterSR
	{
		// Used by the permission and routine builders.
		public static string PropertyNameAdminOption => "Admin Option";
		/// <summary>
		/// Every caption here is an expression-bodied property, so each read returns the same
		/// literal and the class holds no state to initialise or reset.
		/// </summary>
		public static string PropertyNameOverload => "Overload";
		public static string PropertyObjectOwner => "Object Owner";

		// Server
		public static string PropertyNameVersion => "Version";
		/// <summary>
		/// Server-level captions. Member names label collections of child objects, while property
		/// names label single values.
		/// </summary>
		public static string PropertyNameCurrentUser => "Current User";
		public static string MemberNameSchemas => "Schemas";
		public static string MemberNameUsers => "Users";
		public static string MemberNameRoles => "Roles";
		public static string MemberNameProfiles => "Profiles";

		// Accounts and profiles
		public static string PropertyNameAuthentication => "Authentication";
		public static string PropertyNameAccountStatus => "Account Status";
		public static string PropertyNameDefaultTablespace => "Default Tablespace";
		public static string PropertyNameTemporaryTablespace => "Temporary Tablespace";
		public static string PropertyNameExternalName => "External Name";
		public static string PropertyNameProfile => "Profile";
		public static string PropertyNamePasswordRequired => "Password Required";
		public static string MemberNameSystemPrivileges => "System Privileges";
		public static string MemberNameObjectPrivileges => "Object Privileges";
		/// <summary>
		/// The caption reads "Granted Roles" while the member is named RolePrivileges, so search
		/// for this text by the member name.
		/// </summary>
		public static string MemberNameRolePrivileges => "Granted Roles";
		public static string MemberNameGrantees => "Granted To";
		public static string MemberNameResourceLimits => "Resource Limits";
		public static string ColumnResource => "Resource";
		public static string ColumnLimit => "Limit";
		/// <summary>
		/// ColumnDefaultRole and ColumnDefault both read "Default" but are separate members, so
		/// editing one text leaves the other unchanged.
		/// </summary>
		public static string ColumnDefaultRole => "Default";

		// Tables and their parts
		public static string PropertyNameStatus => "Status";
		public static string PropertyNameTablespace => "Tablespace";
		public static string PropertyNameTemporary => "Temporary";
		public static string PropertyNameDuration => "Duration";
		public static string PropertyNameIndexOrganized => "Index Organized";
		public static string PropertyNamePartitioned => "Partitioned";
		public static string PropertyNameCompression => "Compression";
		public static string PropertyNameReadOnly => "Read Only";
		public static string PropertyNameRowMovement => "Row Movement";
		public static string PropertyNameLogging => "Logging";
		public static string PropertyNameCache => "Cache";
		public static string PropertyNameDegree => "Degree";
		public static string PropertyNameCluster => "Cluster";
		public static string PropertyNameObjectType => "Object Type";
		public static string PropertyNameStorage => "Storage";
		public static string PropertyNameFlashbackArchive => "Flashback Archive";
		public static string PropertyNameResultCache => "Result Cache";
		public static string MemberNameKeys => "Keys";
		public static string MemberNameForeignKeys => "Foreign Keys";
		public static string MemberNameCheckConstraints => "Check Constraints";
		public static string ColumnKey => "Key";
		public static string ColumnDataType => "Data Type";
		public static string ColumnNullable => "Nullable";
		/// <summary>
		/// Same text as ColumnDefaultRole. Keep them separate if one column needs a different
		/// wording.
		/// </summary>
		public static string ColumnDefault => "Default";
		public static string ColumnExtra => "Extra";
		public static string ColumnColumns => "Columns";
		public static string ColumnIndexType => "Index Type";
		public static string ColumnUnique => "Unique";
		/// <summary>
		/// ColumnStatus repeats the text of PropertyNameStatus. The Column and PropertyName forms
		/// let a grid header and a property caption differ without touching each other.
		/// </summary>
		public static string ColumnStatus => "Status";
		public static string ColumnEnabled => "Enabled";
		public static string ColumnReferencedTable => "Referenced Table";
		public static string ColumnReferencedColumns => "Referenced Columns";
		public static string ColumnOnDelete => "On Delete";
		public static string ColumnCondition => "Condition";
		/// <summary>
		/// ColumnEvent and ColumnTiming have PropertyName twins further down with identical text. A
		/// change here does not reach the trigger property captions.
		/// </summary>
		public static string ColumnEvent => "Event";
		public static string ColumnTiming => "Timing";
		/// <summary>
		/// KeyTypePrimary and KeyTypeUnique are plain captions with no placeholders, unlike the Key
		/// templates below.
		/// </summary>
		public static string KeyTypePrimary => "Primary Key";
		public static string KeyTypeUnique => "Unique Key";
		/// <summary>
		/// These are composite format strings. Callers must pass one argument per placeholder, for
		/// example string.Format(KeyPrimary, "PK_EMP") gives "Primary key PK_EMP".
		/// </summary>
		public static string KeyPrimary => "Primary key {0}";
		public static string KeyUnique => "Unique key {0}";
		/// <summary>
		/// KeyForeign needs two arguments, the key name and then the referenced table. Passing only
		/// one makes string.Format throw a FormatException.
		/// </summary>
		public static string KeyForeign => "Foreign key {0} to {1}";
		public static string KeyIndex => "Index {0}";

		// Views and materialized views
		public static string PropertyNameRestrictions => "Restrictions";
		public static string PropertyNameEditioning => "Editioning";
		public static string PropertyNameBuildMode => "Build Mode";
		public static string PropertyNameRefreshMethod => "Refresh Method";
		public static string PropertyNameRefreshMode => "Refresh Mode";
		public static string PropertyNameStartWith => "Start With";
		public static string PropertyNameNext => "Next";
		public static string PropertyNameLastRefresh => "Last Refresh";
		public static string PropertyNameStaleness => "Staleness";
		public static string PropertyNameQueryRewrite => "Query Rewrite";
		public static string PropertyNameUpdatable => "Updatable";
		public static string PropertyNameMaster => "Master Table";
		public static string PropertyNameLogWith => "Logged With";
		public static string PropertyNameNewValues => "Including New Values";
		public static string PropertyNamePurge => "Purge";

		// Program units and types
		public static string PropertyNameWrapped => "Wrapped";
		public static string MemberNameRoutines => "Routines";
		public static string MemberNameBody => "Body";
		public static string PropertyNameCollectionKind => "Kind";
		public static string PropertyNameElementType => "Element Type";
		/// <summary>
		/// Same text as ColumnLimit, but used as a property caption rather than a grid column
		/// header.
		/// </summary>
		public static string PropertyNameLimit => "Limit";
		public static string PropertyNameTriggerOn => "Trigger On";
		public static string PropertyNameTarget => "Target";
		public static string PropertyNameEvent => "Event";
		public static string PropertyNameTiming => "Timing";
		public static string PropertyNameLevel => "Level";
		public static string PropertyNameWhen => "When";
		public static string PropertyNameUpdateColumns => "Update Of";
		public static string PropertyNameFollows => "Follows";
		public static string PropertyNameActionType => "Action Type";
		public static string ColumnDirection => "Direction";

		// Other schema objects
		public static string PropertyNameStartValue => "Next Value";
		public static string PropertyNameIncrementBy => "Increment By";
		public static string PropertyNameMinValue => "Min Value";
		public static string PropertyNameMaxValue => "Max Value";
		public static string PropertyNameCycle => "Cycle";
		public static string PropertyNameOrder => "Order";
		public static string PropertyNameCacheSize => "Cache Size";
		public static string PropertyNameBaseObject => "For Object";
		public static string PropertyNameDatabaseLink => "Database Link";
		public static string PropertyNameConnectTo => "Connect To";
		public static string PropertyNameUsing => "Using";
		public static string PropertyNameClusterType => "Cluster Type";
		public static string PropertyNameHashKeys => "Hash Keys";
		public static string PropertyNameHashFunction => "Hash Is";
		public static string PropertyNameSize => "Size";
		public static string PropertyNameSchemaUrl => "Schema URL";
		public static string PropertyNameLocal => "Local";
		public static string MemberNameXmlSchema => "XML Schema";
		public static string MemberNameTables => "Tables";
	}
}
