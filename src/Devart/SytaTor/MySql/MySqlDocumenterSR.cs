// The MySQL documenter's resource strings, in plain English.
using Devart.SytaTor.Resources.MySql;

namespace Devart.SytaTor.MySql
{
	/// <summary>
	/// The texts the MySQL model builders show: property, member and column captions.
	/// </summary>
	public static class MySqlDocumenterSR
	{
		/// <summary>
		/// The entries from here to WithCheckOption are read from MySqlStrings on every access. The
		/// rest of the class returns fixed English literals that do not go through the resources.
		/// </summary>
		public static string MemberNameRolePrivileges => MySqlStrings.RolePrivileges;
		public static string MemberNameUserMembers => MySqlStrings.UserMembers;
		public static string PropertyNameAnsiQuotes => MySqlStrings.AnsiQuotes;
		public static string PropertyNameDefiner => MySqlStrings.Definer;
		public static string PropertyNameDeterministic => MySqlStrings.Deterministic;
		public static string PropertyNameEvent => MySqlStrings.Event;
		public static string PropertyNameGlobalPermissions => MySqlStrings.GlobalPermissions;
		public static string PropertyNameLanguage => MySqlStrings.Language;
		public static string PropertyNameSecurity => MySqlStrings.Security;
		public static string PropertyNameSqlAccess => MySqlStrings.SqlAccess;
		public static string PropertyNameSqlMode => MySqlStrings.SqlMode;
		public static string PropertyNameWithAdminOption => MySqlStrings.WithAdminOption;
		public static string PropertyNameWithCheckOption => MySqlStrings.WithCheckOption;

		// Server
		public static string PropertyNameProduct => "Product";
		public static string PropertyNameVersion => "Version";
		public static string PropertyNameVersionComment => "Version Comment";
		public static string PropertyNameHost => "Host";
		public static string PropertyNamePort => "Port";
		public static string PropertyNamePlatform => "Platform";
		public static string PropertyNameMachine => "Machine";
		public static string PropertyNameBaseDirectory => "Base Directory";
		public static string PropertyNameServerCollation => "Server Collation";
		public static string MemberNameDatabases => "Databases";
		public static string MemberNameUsers => "Users";
		public static string MemberNameRoles => "Roles";

		// Database and table
		public static string PropertyNameCharacterSet => "Character Set";
		public static string PropertyNameEngine => "Engine";
		public static string PropertyNameRowFormat => "Row Format";
		public static string PropertyNameAutoIncrement => "Auto Increment";
		public static string PropertyNameAverageRowLength => "Average Row Length";
		public static string PropertyNameMinRows => "Min Rows";
		public static string PropertyNameMaxRows => "Max Rows";
		public static string PropertyNamePartitioned => "Partitioned";
		public static string PropertyNameConnection => "Connection";
		public static string PropertyNameTableType => "Table Type";
		public static string MemberNameKeys => "Keys";
		public static string MemberNameForeignKeys => "Foreign Keys";
		public static string MemberNameCheckConstraints => "Check Constraints";
		public static string MemberNamePartitions => "Partitions";

		// Grid columns
		public static string ColumnKey => "Key";
		public static string ColumnDataType => "Data Type";
		public static string ColumnNullable => "Nullable";
		public static string ColumnDefault => "Default";
		public static string ColumnExtra => "Extra";
		public static string ColumnCollation => "Collation";
		public static string ColumnColumns => "Columns";
		public static string ColumnIndexType => "Index Type";
		public static string ColumnUnique => "Unique";
		public static string ColumnReferencedTable => "Referenced Table";
		public static string ColumnReferencedColumns => "Referenced Columns";
		public static string ColumnOnUpdate => "On Update";
		public static string ColumnOnDelete => "On Delete";
		public static string ColumnCondition => "Condition";
		public static string ColumnMethod => "Method";
		public static string ColumnExpression => "Expression";
		public static string ColumnValue => "Value";
		public static string ColumnDirection => "Direction";

		// Keys shown by a column's key icons
		public static string KeyPrimary => "Primary key {0}";
		/// <summary>
		/// The "{0}" is filled by string.Format, so the key name "uk_email" gives "Unique key
		/// uk_email".
		/// </summary>
		public static string KeyUnique => "Unique key {0}";
		/// <summary>
		/// This format takes two arguments, and string.Format with only one throws FormatException.
		/// For example, "fk_order" and "orders" give "Foreign key fk_order referencing orders".
		/// </summary>
		public static string KeyForeign => "Foreign key {0} referencing {1}";
		/// <summary>
		/// One argument is expected, so the index name "ix_date" gives "Index ix_date".
		/// </summary>
		public static string KeyIndex => "Index {0}";
		/// <summary>
		/// The key type captions carry no placeholder and are shown as they are, unlike the key
		/// formats above.
		/// </summary>
		public static string KeyTypePrimary => "Primary";
		public static string KeyTypeUnique => "Unique";

		// Trigger
		public static string PropertyNameTable => "Table";
		public static string PropertyNamePrecedes => "Precedes";
		public static string PropertyNameFollows => "Follows";

		// Event
		public static string PropertyNameEventType => "Event Type";
		public static string PropertyNameExecuteAt => "Execute At";
		public static string PropertyNameInterval => "Interval";
		public static string PropertyNameStarts => "Starts";
		public static string PropertyNameEnds => "Ends";
		public static string PropertyNameStatus => "Status";
		public static string PropertyNameOnCompletion => "On Completion";
		public static string PropertyNameTimeZone => "Time Zone";
		public static string PropertyNameLastExecuted => "Last Executed";

		// User
		public static string PropertyNameAuthentication => "SSL Requirement";
		public static string PropertyNameAuthenticationPlugin => "Authentication Plugin";
		public static string PropertyNameMaxQueries => "Max Queries per Hour";
		public static string PropertyNameMaxUpdates => "Max Updates per Hour";
		public static string PropertyNameMaxConnections => "Max Connections per Hour";
		public static string PropertyNameMaxUserConnections => "Max User Connections";
		public static string PropertyNamePasswordExpire => "Password Expire";
		public static string PropertyNameAccountLocked => "Account Locked";
		public static string PropertyNameDefaultRoles => "Default Roles";
	}
}
