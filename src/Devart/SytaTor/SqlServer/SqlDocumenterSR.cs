// The SQL Server documenter's resource strings, in plain English.
namespace Devart.SytaTor.SqlServer
{
	/// <summary>
	/// The texts the SQL Server documenter shows: its command-line option, its editor attribute,
	/// and property, member and grid column captions.
	/// </summary>
	public static class SqlDocumenterSR
	{
		/// <summary>
		/// Each forwarding property reads DocumenterSR on every access; nothing is cached here.
		/// </summary>
		public static string PermissionsCommandLineParameterDescription => DocumenterSR.PermissionsCommandLineParameterDescription;
		public static string DocumenterCmdEditor_Permissions => DocumenterSR.DocumenterCmdEditor_Permissions;

		// View properties and members
		public static string PropertyNameANSINulls => DocumenterSR.PropertyNameANSINulls;
		public static string PropertyNameQuotedIdentifierOn => DocumenterSR.PropertyNameQuotedIdentifierOn;
		public static string PropertyNameEncrypted => DocumenterSR.PropertyNameEncrypted;
		public static string PropertyNameSchemaBound => DocumenterSR.PropertyNameSchemaBound;
		public static string PropertyNameStatistics => DocumenterSR.PropertyNameStatistics;
		public static string PropertyNameSpatialIndexes => DocumenterSR.PropertyNameSpatialIndexes;
		public static string PropertyNameTriggers => DocumenterSR.PropertyNameTriggers;
		public static string PropertyNameExtendedProperties => DocumenterSR.PropertyNameExtendedProperties;
		public static string PropertyNameDependsOn => DocumenterSR.PropertyNameDependsOn;
		public static string PropertyNameUsedBy => DocumenterSR.PropertyNameUsedBy;

		// Grid columns
		public static string ColumnDataType => DocumenterSR.PropertyNameDataType;
		/// <summary>
		/// These captions are fixed English texts held here, unlike the forwarding properties
		/// above.
		/// </summary>
		public static string ColumnNullable => "Nullable";
		public static string ColumnDefault => "Default";
		public static string ColumnCollation => "Collation";
		public static string ColumnColumns => "Columns";
		public static string ColumnUnique => "Unique";
		public static string ColumnClustered => "Clustered";
		public static string ColumnEvents => "Events";
		public static string ColumnInsteadOf => "Instead Of";
		public static string ColumnEnabled => "Enabled";
		public static string ColumnPermission => "Permission";
		public static string ColumnGrantee => "Grantee";
		public static string ColumnState => "State";
		/// <summary>
		/// Value and Type forward to DocumenterSR entries under different names, so renaming those
		/// entries changes these columns too.
		/// </summary>
		public static string ColumnValue => DocumenterSR.ValueColumn;
		public static string ColumnType => DocumenterSR.PropertyNameType;
	}
}
