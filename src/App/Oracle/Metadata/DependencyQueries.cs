/*
 * Three Oracle dependency queries that differ only in the dictionary views they read: the current
 * user's, the DBA-wide or the all-accessible ones. Each is a format string whose {0} takes a
 * schema owner, and each returns the same seven columns sorted by object name and then by
 * referenced name.
 */
namespace App.Oracle.Metadata {
	static class DependencyQueries {
		/// <summary>
		/// Owner comes from USER, and only referenced_owner is filtered, because user_dependencies
		/// lists just the current user's objects. The LEFT JOIN on type name alone leaves TYPECODE
		/// null when the referenced object is not a type.
		/// </summary>
		public static readonly string UserDependenciesQuery = "SELECT \r\n  user as owner, d.name, d.type, \r\n  d.referenced_owner, d.referenced_name, d.referenced_type, t.TYPECODE\r\nFROM \r\n  user_dependencies d\r\n  LEFT JOIN user_types t ON t.type_name = d.REFERENCED_NAME\r\nWHERE \r\n  d.referenced_owner = '{0}'\r\n  AND d.type IN ('TABLE', 'VIEW', 'MATERIALIZED VIEW', 'SEQUENCE', 'TRIGGER', 'TYPE BODY', 'TYPE', 'SYNONYM', 'PROCEDURE', 'FUNCTION', 'PACKAGE', 'PACKAGE BODY')\r\n  AND d.referenced_type IN ('TABLE', 'VIEW', 'MATERIALIZED VIEW', 'SEQUENCE', 'TRIGGER', 'TYPE BODY', 'TYPE', 'SYNONYM', 'PROCEDURE', 'FUNCTION', 'PACKAGE')\r\n  AND d.name NOT LIKE 'BIN$%' AND d.name NOT LIKE 'SYS_%' \r\nORDER BY\r\n  d.name, d.referenced_name";
		/// <summary>
		/// Unlike the user query, a row matches when the schema is on either side of the
		/// dependency, and types are joined on both name and owner.
		/// </summary>
		public static readonly string DbaDependenciesQuery = "SELECT \r\n  d.owner, d.name, d.type, \r\n  d.referenced_owner, d.referenced_name, d.referenced_type, t.TYPECODE\r\nFROM \r\n  dba_dependencies d\r\n  LEFT JOIN dba_types t ON t.type_name = d.REFERENCED_NAME AND t.owner = REFERENCED_OWNER\r\nWHERE \r\n  (d.referenced_owner = '{0}' OR d.owner = '{0}')\r\n  AND d.type IN ('TABLE', 'VIEW', 'MATERIALIZED VIEW', 'SEQUENCE', 'TRIGGER', 'TYPE BODY', 'TYPE', 'SYNONYM', 'PROCEDURE', 'FUNCTION', 'PACKAGE', 'PACKAGE BODY')\r\n  AND d.referenced_type IN ('TABLE', 'VIEW', 'MATERIALIZED VIEW', 'SEQUENCE', 'TRIGGER', 'TYPE BODY', 'TYPE', 'SYNONYM', 'PROCEDURE', 'FUNCTION', 'PACKAGE')\r\n  AND d.name NOT LIKE 'BIN$%' AND d.name NOT LIKE 'SYS_%' \r\nORDER BY\r\n  d.name, d.referenced_name";
		/// <summary>
		/// In all three queries the underscore in NOT LIKE 'SYS_%' is a single-character wildcard,
		/// so SYSX1 is excluded as well as SYS_X1.
		/// </summary>
		public static readonly string AllDependenciesQuery = "SELECT \r\n  d.owner, d.name, d.type, \r\n  d.referenced_owner, d.referenced_name, d.referenced_type, t.TYPECODE\r\nFROM \r\n  all_dependencies d\r\n  LEFT JOIN all_types t ON t.type_name = d.REFERENCED_NAME AND t.owner = d.REFERENCED_OWNER\r\nWHERE \r\n  (d.referenced_owner = '{0}' OR d.owner = '{0}')\r\n  AND d.type IN ('TABLE', 'VIEW', 'MATERIALIZED VIEW', 'SEQUENCE', 'TRIGGER', 'TYPE BODY', 'TYPE', 'SYNONYM', 'PROCEDURE', 'FUNCTION', 'PACKAGE', 'PACKAGE BODY')\r\n  AND d.referenced_type IN ('TABLE', 'VIEW', 'MATERIALIZED VIEW', 'SEQUENCE', 'TRIGGER', 'TYPE BODY', 'TYPE', 'SYNONYM', 'PROCEDURE', 'FUNCTION', 'PACKAGE')\r\n  AND d.name NOT LIKE 'BIN$%' AND d.name NOT LIKE 'SYS_%' \r\nORDER BY\r\n  d.name, d.referenced_name";
	}
}
