/*
 * Builds the text of Oracle data-dictionary queries over the DBA_* views, one query per object
 * kind or detail kind, each limited to a single owner schema. CatalogQuery picks a case by the
 * exact objectKind string. In many cases it then tests serverVersion against thresholds from
 * highest to lowest, so the first threshold it reaches picks the query, and smaller values fall
 * through to the last and plainest form. The owner name has its single quotes doubled and is put
 * into each text at {0} by string.Format, and containerId fills {1} only in the 121020 branches.
 * Kinds about users, roles and profiles return fixed text that ignores owner, and an unknown kind
 * returns string.Empty.
 */
using System;

namespace App.Oracle.Metadata
{
	internal static partial class DictionaryQueries
	{
		/// <summary>
		/// Returns SQL text for objectKind, shaped for a server at serverVersion and filtered to
		/// owner; nothing is executed here, and the caller runs the text. Each case returns
		/// straight away, so the switch has no fall-through. The column names and their order in
		/// each text are the shape of the result set the caller gets, so renaming, dropping or
		/// reordering a column changes that shape. Because every text goes through string.Format, a
		/// literal brace added to a query would be read as a placeholder and can throw
		/// FormatException.
		/// </summary>
		private static string CatalogQuery(string objectKind, int serverVersion, string owner, int? containerId)
		{
			// A null owner skips the quote doubling, since calling Replace on null would throw
			// NullReferenceException; the null then goes to string.Format as it is.
			if (owner != null)
			{
				// Doubling each quote keeps the name inside the '{0}' literal of every query: A'B
				// becomes A''B, which Oracle reads back as A'B. Names without quotes pass through
				// unchanged.
				owner = owner.Replace("'", "''");
			}
			// Labels are matched exactly and case-sensitively. Several contain spaces or a slash,
			// so a caller must pass each label spelled exactly as written here. A null objectKind
			// matches no case and goes to the default branch.
			switch (objectKind)
			{
				// Table rows come from a UNION ALL of dba_tables and dba_object_tables, so
				// relational and object tables share one column list. The two SELECTs must stay
				// aligned in column count and order. That is why columns one view lacks are filled
				// with null or with constants such as 'NO' and 'DEFAULT' in that half.
				case "Table":
					// Thresholds are tested highest first. For serverVersion 112000 this test
					// fails and the next one returns the second query; for 92060 every test above
					// fails until the 92060 branch. Only this branch selects clustering, and only
					// this one limits table comments to ORIGIN_CON_ID equal to containerId.
					if (serverVersion >= 121020)
					{
						// Rows are limited to dba_objects entries of type TABLE for the owner.
						// Recycle-bin names (the BIN$ and MLOG$_BIN$ prefixes), tables with a
						// non-null iot_name, nested tables and secondary objects are then removed.
						// Comments and flashback archive names come through left joins, so tables
						// that have neither keep null in those columns. Results are ordered by
						// table_name.
						return string.Format("SELECT \r\n  t.*,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  c.comments,\r\n  f.flashback_archive_name\r\nFROM \r\n  (SELECT\r\n    owner, table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, null AS object_id_type, null AS table_type_owner, null AS table_type, temporary, logging, secondary,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, read_only, status, backed_up, row_movement, result_cache, duration, nested, clustering\r\n  FROM dba_tables\r\n  UNION ALL\r\n  SELECT\r\n    owner, table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, object_id_type, table_type_owner, table_type, temporary, logging, secondary,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, 'NO' AS read_only, status, backed_up, row_movement, 'DEFAULT' AS result_cache, duration, nested, 'NO' AS clustering\r\n  FROM dba_object_tables\r\n  ) t,\r\n  dba_objects o\r\n  LEFT JOIN dba_tab_comments c ON o.owner = c.owner AND o.object_name = c.table_name AND c.table_type = 'TABLE' AND c.ORIGIN_CON_ID = {1}\r\n  LEFT JOIN dba_flashback_archive_tables f ON o.owner = f.owner_name AND o.object_name = f.table_name\r\nWHERE\r\n  o.object_type = 'TABLE'\r\n  AND o.owner = t.owner\r\n  AND o.object_name = t.table_name\r\n  AND o.owner = '{0}'\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.secondary = 'N'\r\nORDER BY \r\n  t.table_name", owner, containerId);
					}
					// Same shape as the query above, but without the clustering column and without
					// the container filter on comments, so only owner is formatted in.
					if (serverVersion >= 112000)
					{
						// result_cache is read from dba_tables and given as the constant 'DEFAULT'
						// for object tables, which keeps both halves of the union aligned.
						return string.Format("SELECT \r\n  t.*,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  c.comments,\r\n  f.flashback_archive_name\r\nFROM \r\n  (SELECT\r\n    owner, table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, null AS object_id_type, null AS table_type_owner, null AS table_type, temporary, logging, secondary,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, read_only, status, backed_up, row_movement, result_cache, duration, nested\r\n  FROM dba_tables\r\n  UNION ALL\r\n  SELECT\r\n    owner, table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, object_id_type, table_type_owner, table_type, temporary, logging, secondary,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, 'NO' AS read_only, status, backed_up, row_movement, 'DEFAULT' AS result_cache, duration, nested\r\n  FROM dba_object_tables\r\n  ) t,\r\n  dba_objects o\r\n  LEFT JOIN dba_tab_comments c ON o.owner = c.owner AND o.object_name = c.table_name AND c.table_type = 'TABLE'\r\n  LEFT JOIN dba_flashback_archive_tables f ON o.owner = f.owner_name AND o.object_name = f.table_name\r\nWHERE\r\n  o.object_type = 'TABLE'\r\n  AND o.owner = t.owner\r\n  AND o.object_name = t.table_name\r\n  AND o.owner = '{0}'\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.secondary = 'N'\r\nORDER BY \r\n  t.table_name", owner);
					}
					// Below 112000 result_cache is dropped from both halves; otherwise this is the
					// query above.
					if (serverVersion >= 111000)
					{
						// The flashback archive join is still present here, so rows carry
						// flashback_archive_name next to the comments.
						return string.Format("SELECT \r\n  t.*,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  c.comments,\r\n  f.flashback_archive_name\r\nFROM \r\n  (SELECT\r\n    owner, table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, null AS object_id_type, null AS table_type_owner, null AS table_type, temporary, logging, secondary,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, read_only, status, backed_up, row_movement, duration, nested\r\n  FROM dba_tables\r\n  UNION ALL\r\n  SELECT\r\n    owner, table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, object_id_type, table_type_owner, table_type, temporary, logging, secondary,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, 'NO' AS read_only, status, backed_up, row_movement, duration, nested\r\n  FROM dba_object_tables\r\n  ) t,\r\n  dba_objects o\r\n  LEFT JOIN dba_tab_comments c ON o.owner = c.owner AND o.object_name = c.table_name AND c.table_type = 'TABLE'\r\n  LEFT JOIN dba_flashback_archive_tables f ON o.owner = f.owner_name AND o.object_name = f.table_name\r\nWHERE\r\n  o.object_type = 'TABLE'\r\n  AND o.owner = t.owner\r\n  AND o.object_name = t.table_name\r\n  AND o.owner = '{0}'\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.secondary = 'N'\r\nORDER BY \r\n  t.table_name", owner);
					}
					// From this threshold down the flashback archive join is gone. Status is taken
					// from dba_objects as o.status, and read_only is no longer selected from
					// either view.
					if (serverVersion >= 100000)
					{
						// secondary moves to the end of each half's column list and is still
						// filtered to 'N'.
						return string.Format("SELECT \r\n  t.*,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  o.status,\r\n  c.comments\r\nFROM \r\n  (SELECT\r\n    owner, table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, null AS object_id_type, null AS table_type_owner, null AS table_type, temporary, logging,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, backed_up, row_movement, duration, nested, secondary\r\n  FROM dba_tables\r\n  UNION ALL\r\n  SELECT\r\n    owner, table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, object_id_type, table_type_owner, table_type, temporary, logging,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, backed_up, row_movement, duration, nested, secondary\r\n  FROM dba_object_tables\r\n  ) t,\r\n  dba_objects o\r\n  LEFT JOIN dba_tab_comments c ON o.owner = c.owner AND o.object_name = c.table_name AND c.table_type = 'TABLE'\r\nWHERE\r\n  o.object_type = 'TABLE'\r\n  AND o.owner = t.owner\r\n  AND o.object_name = t.table_name\r\n  AND o.owner = '{0}'\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.secondary = 'N'\r\nORDER BY \r\n  t.table_name", owner);
					}
					// Below 100000 secondary is neither selected nor filtered, so this query does
					// not remove secondary tables.
					if (serverVersion >= 92060)
					{
						// Matches the query above except that secondary is absent from both halves
						// and from the WHERE clause.
						return string.Format("SELECT \r\n  t.*,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  o.status,\r\n  c.comments\r\nFROM \r\n  (SELECT\r\n    owner, table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, null AS object_id_type, null AS table_type_owner, null AS table_type, temporary, logging,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, backed_up, row_movement, duration, nested\r\n  FROM dba_tables\r\n  UNION ALL\r\n  SELECT\r\n    owner, table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, object_id_type, table_type_owner, table_type, temporary, logging,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, backed_up, row_movement, duration, nested\r\n  FROM dba_object_tables\r\n  ) t,\r\n  dba_objects o\r\n  LEFT JOIN dba_tab_comments c ON o.owner = c.owner AND o.object_name = c.table_name AND c.table_type = 'TABLE'\r\nWHERE\r\n  o.object_type = 'TABLE'\r\n  AND o.owner = t.owner\r\n  AND o.object_name = t.table_name\r\n  AND o.owner = '{0}'\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\nORDER BY \r\n  t.table_name", owner);
					}
					// Fallback below 92060. It names its output columns one by one instead of
					// using t.*, and it drops compression from both halves of the union. Its final
					// order puts the dba_objects and comment columns last.
					return string.Format("SELECT \r\n  t.OWNER, t.TABLE_NAME, t.TABLESPACE_NAME, t.IOT_NAME, t.PCT_FREE, t.PCT_USED,\r\n  t.INI_TRANS, t.MAX_TRANS, t.INITIAL_EXTENT, t.NEXT_EXTENT, t.MIN_EXTENTS, t.MAX_EXTENTS,\r\n  t.PCT_INCREASE, t.FREELISTS, t.FREELIST_GROUPS, t.BUFFER_POOL, DEGREE, INSTANCES, CACHE,\r\n  t.IOT_TYPE, t.object_id_type, t.table_type_owner, t.table_type, t.TEMPORARY,\r\n  t.LOGGING, t.CLUSTER_NAME, t.CLUSTER_OWNER, t.PARTITIONED, t.BACKED_UP, t.ROW_MOVEMENT,\r\n  t.DURATION, t.NESTED, o.created, o.last_ddl_time, o.STATUS, c.comments\r\nFROM \r\n  (SELECT\r\n    owner, table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, null AS object_id_type, null AS table_type_owner, null AS table_type, temporary, logging,\r\n    cluster_name, CLUSTER_OWNER, partitioned, backed_up, row_movement, duration, nested\r\n  FROM dba_tables\r\n  UNION ALL\r\n  SELECT\r\n    owner, table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, object_id_type, table_type_owner, table_type, temporary, logging,\r\n    cluster_name, CLUSTER_OWNER, partitioned, backed_up, row_movement, duration, nested\r\n  FROM dba_object_tables\r\n  ) t,\r\n  dba_objects o\r\n  LEFT JOIN dba_tab_comments c ON o.owner = c.owner AND o.object_name = c.table_name AND c.table_type = 'TABLE'\r\nWHERE\r\n  o.object_type = 'TABLE'\r\n  AND o.owner = t.owner\r\n  AND o.object_name = t.table_name\r\n  AND o.owner = '{0}'\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\nORDER BY \r\n  t.table_name", owner);
				// Views are joined to dba_objects for status and timestamps. Old-style (+) outer
				// joins then add their view constraints (types V and O) and their VIEW comments,
				// so views that have neither still appear, with nulls.
				case "View":
					// Only this branch limits view comments to ORIGIN_CON_ID equal to containerId,
					// passed as argument 1.
					if (serverVersion >= 121020)
					{
						// This query and the next both select EDITIONING_VIEW between the
						// timestamps and OID_TEXT; the fallback does not.
						return string.Format("SELECT o.object_name, o.status, o.created, o.last_ddl_time,\r\n  v.EDITIONING_VIEW, v.OID_TEXT, v.TYPE_TEXT, v.VIEW_TYPE,\r\n  v.VIEW_TYPE_OWNER, v.TEXT, c.constraint_name, c.generated, vc.COMMENTS\r\nFROM\r\n  sys.dba_views v,\r\n  sys.dba_objects o,\r\n  (SELECT table_name, OWNER, constraint_name, generated FROM SYS.dba_constraints WHERE constraint_type IN ('V', 'O')) c,\r\n  (SELECT table_name, OWNER, COMMENTS FROM dba_tab_comments WHERE table_type = 'VIEW' AND ORIGIN_CON_ID = {1}) vc\r\nWHERE\r\n  o.object_type = 'VIEW' AND o.object_name = v.view_name AND o.owner = v.owner\r\n  AND o.owner = '{0}'\r\n  AND v.owner = c.owner(+)\r\n  AND v.view_name = c.table_name(+)\r\n  AND v.owner = vc.owner(+)\r\n  AND v.view_name = vc.table_name(+)\r\n  AND v.VIEW_NAME NOT LIKE 'BIN$%' \r\nORDER BY\r\n  o.object_name", owner, containerId);
					}
					// Between 111000 and 121020 the query matches the one above, minus the
					// container filter on comments.
					if (serverVersion >= 111000)
					{
						return string.Format("SELECT o.object_name, o.status, o.created, o.last_ddl_time,\r\n  v.EDITIONING_VIEW, v.OID_TEXT, v.TYPE_TEXT, v.VIEW_TYPE,\r\n  v.VIEW_TYPE_OWNER, v.TEXT, c.constraint_name, c.generated, vc.COMMENTS\r\nFROM\r\n  sys.dba_views v,\r\n  sys.dba_objects o,\r\n  (SELECT table_name, OWNER, constraint_name, generated FROM SYS.dba_constraints WHERE constraint_type IN ('V', 'O')) c,\r\n  (SELECT table_name, OWNER, COMMENTS FROM dba_tab_comments WHERE table_type = 'VIEW') vc\r\nWHERE\r\n  o.object_type = 'VIEW' AND o.object_name = v.view_name AND o.owner = v.owner\r\n  AND o.owner = '{0}'\r\n  AND v.owner = c.owner(+)\r\n  AND v.view_name = c.table_name(+)\r\n  AND v.owner = vc.owner(+)\r\n  AND v.view_name = vc.table_name(+)\r\n  AND v.VIEW_NAME NOT LIKE 'BIN$%' \r\nORDER BY\r\n  o.object_name", owner);
					}
					// Fallback below 111000 without EDITIONING_VIEW. The remaining columns keep
					// their relative order, so this result has one column fewer than the others.
					return string.Format("SELECT o.object_name, o.status, o.created, o.last_ddl_time,\r\n  v.OID_TEXT, v.TYPE_TEXT, v.VIEW_TYPE, v.VIEW_TYPE_OWNER, v.TEXT, c.constraint_name, c.generated, vc.COMMENTS\r\nFROM\r\n  sys.dba_views v,\r\n  sys.dba_objects o,\r\n  (SELECT table_name, OWNER, constraint_name, generated FROM SYS.dba_constraints WHERE constraint_type IN ('V', 'O')) c,\r\n  (SELECT table_name, OWNER, COMMENTS FROM dba_tab_comments WHERE table_type = 'VIEW') vc\r\nWHERE\r\n  o.object_type = 'VIEW' AND o.object_name = v.view_name AND o.owner = v.owner\r\n  AND o.owner = '{0}'\r\n  AND v.owner = c.owner(+)\r\n  AND v.view_name = c.table_name(+)\r\n  AND v.owner = vc.owner(+)\r\n  AND v.view_name = vc.table_name(+)\r\n  AND v.VIEW_NAME NOT LIKE 'BIN$%' \r\nORDER BY\r\n  o.object_name", owner);
				case "Package":
					// The package body is outer-joined, so packages without a body still appear,
					// with null body columns. The body_created and body_last_ddl_time columns are
					// taken from the body row b.
					return string.Format("SELECT p.object_name, p.status, p.created, p.last_ddl_time,\r\n  b.object_name AS body, b.STATUS AS body_status, b.created AS body_created, b.last_ddl_time AS body_last_ddl_time\r\n  FROM dba_objects p, (SELECT object_name, owner, status, created, last_ddl_time FROM dba_objects WHERE object_type = 'PACKAGE BODY') b\r\n  WHERE p.object_type = 'PACKAGE' AND p.owner = '{0}' AND p.object_name = b.object_name (+) AND p.OBJECT_NAME NOT LIKE 'BIN$%' AND p.owner = b.owner (+)\r\n  ORDER BY p.object_name", owner);
				// The GROUP BY covers every selected column, so it acts as DISTINCT and folds
				// identical rows from dba_objects into one.
				case "Function":
					return string.Format("SELECT o.object_name, o.status, o.created, o.last_ddl_time\r\n  FROM dba_objects o\r\n  WHERE o.object_type = 'FUNCTION' AND o.OWNER = '{0}' AND o.OBJECT_NAME NOT LIKE 'BIN$%'\r\n  GROUP BY o.object_name, o.status, o.created, o.last_ddl_time\r\n  ORDER BY o.object_name", owner);
				// Same query as for functions, with object_type 'PROCEDURE'.
				case "Procedure":
					return string.Format("SELECT o.object_name, o.status, o.created, o.last_ddl_time\r\n  FROM dba_objects o\r\n  WHERE o.object_type = 'PROCEDURE' AND o.OWNER = '{0}' AND o.OBJECT_NAME NOT LIKE 'BIN$%'\r\n  GROUP BY o.object_name, o.status, o.created, o.last_ddl_time\r\n  ORDER BY o.object_name", owner);
				// dba_triggers supplies the trigger definition, including body, event, referencing
				// names and when clause. dba_objects adds created and last_ddl_time, matched by
				// owner and trigger name. Triggers are filtered by the owner of the trigger, not
				// by the owner of the table they fire on.
				case "Trigger":
					return string.Format("SELECT\r\n  t.TRIGGER_NAME, t.OWNER, t.TRIGGER_TYPE, t.BASE_OBJECT_TYPE, t.TABLE_OWNER, t.TABLE_NAME, t.TRIGGER_BODY, t.TRIGGERING_EVENT, t.REFERENCING_NAMES, t.WHEN_CLAUSE, t.STATUS, t.DESCRIPTION, t.ACTION_TYPE, o.created, o.last_ddl_time\r\nFROM\r\n  sys.dba_objects o,\r\n  sys.dba_triggers t\r\nWHERE o.object_type = 'TRIGGER'\r\n  AND o.owner = t.owner\r\n  AND t.owner = '{0}'\r\n  AND o.object_name = t.trigger_name\r\n  AND t.trigger_name NOT LIKE 'BIN$%'\r\nORDER BY t.trigger_name", owner);
				// Collection types whose coll_type is 'VARYING ARRAY'. subobject_name IS NULL
				// keeps only whole-object rows from dba_objects. No ORDER BY is given, so rows
				// come in the order the server returns them.
				case "ArrayType":
					return string.Format("SELECT t.type_name, o.status, o.created, o.last_ddl_time,\r\n  t.elem_type_mod, t.elem_type_owner, t.elem_type_name,\r\n  t.length, t.precision, t.scale, t.upper_bound\r\n  FROM dba_objects o\r\n  INNER JOIN dba_coll_types t ON o.OWNER = t.OWNER AND o.OBJECT_NAME = t.TYPE_NAME AND t.coll_type = 'VARYING ARRAY' AND o.subobject_name IS NULL\r\n  WHERE o.OWNER = '{0}' AND t.TYPE_NAME NOT LIKE 'BIN$%'", owner);
				// Same as ArrayType except that coll_type must be 'TABLE'; it also has no ORDER
				// BY.
				case "TableType":
					return string.Format("SELECT t.type_name, o.status, o.created, o.last_ddl_time,\r\n  t.elem_type_mod, t.elem_type_owner, t.elem_type_name,\r\n  t.length, t.precision, t.scale, t.upper_bound\r\n  FROM dba_objects o\r\n  INNER JOIN dba_coll_types t ON o.OWNER = t.OWNER AND o.OBJECT_NAME = t.TYPE_NAME AND t.coll_type = 'TABLE' AND o.subobject_name IS NULL\r\n  WHERE o.OWNER = '{0}' AND t.TYPE_NAME NOT LIKE 'BIN$%'", owner);
				// Only types with typecode 'OBJECT' are listed. The TYPE BODY row is left-joined
				// by owner and name, so a type without a body returns null body, body_status and
				// body timestamps.
				case "ObjectType":
					return string.Format("SELECT t.type_name, o.status, o.created, o.last_ddl_time, b.OBJECT_NAME as body,\r\n  b.STATUS as body_status, b.CREATED AS body_created, b.LAST_DDL_TIME AS body_last_ddl_time\r\n  FROM sys.dba_types t\r\n  INNER JOIN dba_objects o ON object_type = 'TYPE' AND subobject_name IS NULL AND t.type_name = o.object_name AND t.owner = o.owner\r\n  LEFT JOIN dba_objects b ON b.OBJECT_TYPE = 'TYPE BODY' AND t.owner = b.owner AND t.type_name = b.object_name\r\n  WHERE t.typecode = 'OBJECT' AND t.owner = '{0}' AND t.TYPE_NAME NOT LIKE 'BIN$%'\r\n  ORDER BY t.type_name", owner);
				// dba_objects rows of type MATERIALIZED VIEW or UNDEFINED are left-joined by owner
				// and name to dba_mviews, dba_tables and dba_snapshots. Each row thus mixes the
				// view definition with the storage settings of its container table and its refresh
				// schedule. The alias refresh_type keeps s.REFRESH_METHOD apart from the
				// dba_mviews column of the same name.
				case "MaterializedView":
					// At or above 111000 the query ends with v.*, so every dba_mviews column
					// follows the named ones. Columns such as QUERY and BUILD_MODE therefore
					// appear twice in the result.
					if (serverVersion >= 111000)
					{
						return string.Format("SELECT\r\n  o.object_name,\r\n  o.status,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  v.QUERY,\r\n  t.IOT_TYPE,\r\n  v.BUILD_MODE,\r\n  t.TEMPORARY,\r\n  t.DURATION,\r\n  t.CLUSTER_NAME,\r\n  t.CLUSTER_OWNER,\r\n  t.COMPRESSION,\r\n  t.TABLESPACE_NAME,\r\n  t.pct_free,\r\n  t.PCT_USED,\r\n  t.ini_trans,\r\n  t.max_trans,\r\n  t.initial_extent,\r\n  t.next_extent,\r\n  t.min_extents,\r\n  t.max_extents,\r\n  t.pct_increase,\r\n  t.freelists,\r\n  t.freelist_groups,\r\n  t.buffer_pool,\r\n  t.DEGREE,\r\n  t.INSTANCES,\r\n  t.CACHE,\r\n  t.LOGGING,\r\n  s.ERROR,\r\n  t.READ_ONLY,\r\n  s.MASTER_ROLLBACK_SEG,\r\n  s.NEXT,\r\n  t.PARTITIONED,\r\n  s.REFRESH_METHOD AS refresh_type,\r\n  s.START_WITH,\r\n  t.ROW_MOVEMENT,\r\n  v.*,\r\n  mvc.COMMENTS\r\nFROM \r\n  dba_objects o\r\n  LEFT JOIN dba_mviews v ON o.owner = v.owner AND o.object_name = v.mview_name\r\n  LEFT JOIN dba_tables t ON o.owner = t.owner AND o.object_name = t.TABLE_NAME\r\n  LEFT JOIN dba_snapshots s ON o.owner = s.owner AND o.object_name = s.name\r\n  LEFT JOIN DBA_MVIEW_COMMENTS mvc ON o.owner = mvc.owner AND o.object_name = mvc.MVIEW_NAME\r\nWHERE\r\n  (o.object_type = 'MATERIALIZED VIEW' OR o.object_type = 'UNDEFINED') \r\n  AND v.mview_name not like 'BIN$%'\r\n  AND o.OWNER = '{0}'\r\nORDER BY\r\n  o.object_name", owner);
					}
					// Between 101000 and 111000 the dba_mviews columns are named one by one
					// instead of v.*, which also brings in refresh, rewrite and staleness details.
					if (serverVersion >= 101000)
					{
						return string.Format("SELECT\r\n  o.object_name,\r\n  o.status,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  v.QUERY,\r\n  t.IOT_TYPE,\r\n  v.BUILD_MODE,\r\n  t.TEMPORARY,\r\n  t.DURATION,\r\n  t.CLUSTER_NAME,\r\n  t.CLUSTER_OWNER,\r\n  t.COMPRESSION,\r\n  t.TABLESPACE_NAME,\r\n  t.pct_free,\r\n  t.PCT_USED,\r\n  t.ini_trans,\r\n  t.max_trans,\r\n  t.initial_extent,\r\n  t.next_extent,\r\n  t.min_extents,\r\n  t.max_extents,\r\n  t.pct_increase,\r\n  t.freelists,\r\n  t.freelist_groups,\r\n  t.buffer_pool,\r\n  t.DEGREE,\r\n  t.INSTANCES,\r\n  t.CACHE,\r\n  t.LOGGING,\r\n  s.ERROR,\r\n  v.FAST_REFRESHABLE,\r\n  v.LAST_REFRESH_DATE,\r\n  v.LAST_REFRESH_TYPE,\r\n  s.MASTER_ROLLBACK_SEG,\r\n  s.NEXT,\r\n  t.PARTITIONED,\r\n  v.UNKNOWN_PREBUILT,\r\n  v.REFRESH_METHOD,\r\n  v.REFRESH_MODE,\r\n  s.REFRESH_METHOD AS refresh_type,\r\n  s.START_WITH,\r\n  v.REWRITE_CAPABILITY,\r\n  v.REWRITE_ENABLED,\r\n  v.STALE_SINCE,\r\n  t.ROW_MOVEMENT,\r\n  v.STALENESS,\r\n  v.UPDATABLE,\r\n  v.UPDATE_LOG,\r\n  v.USE_NO_INDEX,\r\n  mvc.COMMENTS\r\nFROM \r\n  dba_objects o\r\n  LEFT JOIN dba_mviews v ON o.owner = v.owner AND o.object_name = v.mview_name\r\n  LEFT JOIN dba_tables t ON o.owner = t.owner AND o.object_name = t.TABLE_NAME\r\n  LEFT JOIN dba_snapshots s ON o.owner = s.owner AND o.object_name = s.name\r\n  LEFT JOIN DBA_MVIEW_COMMENTS mvc ON o.owner = mvc.owner AND o.object_name = mvc.MVIEW_NAME\r\nWHERE\r\n  (o.object_type = 'MATERIALIZED VIEW' OR o.object_type = 'UNDEFINED') \r\n  AND v.mview_name not like 'BIN$%'\r\n  AND o.OWNER = '{0}'\r\nORDER BY\r\n  o.object_name", owner);
					}
					// Fallback below 101000 selects v.* and t.* whole, so its shape follows the
					// server's views. Comments come from DBA_TAB_COMMENTS rather than
					// DBA_MVIEW_COMMENTS.
					return string.Format("SELECT\r\n  o.object_name,\r\n  o.status,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  v.*,\r\n  t.*,\r\n  s.ERROR,\r\n  s.MASTER_ROLLBACK_SEG,\r\n  s.NEXT,\r\n  s.REFRESH_METHOD AS refresh_type,\r\n  s.START_WITH,\r\n  atc.COMMENTS\r\nFROM \r\n  dba_objects o\r\n  LEFT JOIN dba_mviews v ON o.owner = v.owner AND o.object_name = v.mview_name\r\n  LEFT JOIN dba_tables t ON o.owner = t.owner AND o.object_name = t.TABLE_NAME\r\n  LEFT JOIN dba_snapshots s ON o.owner = s.owner AND o.object_name = s.name\r\n  LEFT JOIN DBA_TAB_COMMENTS atc ON o.owner = atc.owner AND o.object_name = atc.TABLE_NAME\r\nWHERE\r\n  (o.object_type = 'MATERIALIZED VIEW' OR o.object_type = 'UNDEFINED') \r\n  AND v.mview_name not like 'BIN$%'\r\n  AND o.OWNER = '{0}'\r\nORDER BY\r\n  o.object_name", owner);
				// Starts from the owner's dba_mview_logs rows whose master name does not start
				// with BIN$. The log table is inner-joined to dba_all_tables for storage settings
				// and to TABLE rows of dba_objects for status and timestamps, so a log whose table
				// lacks either match is dropped. l.* comes last, after the named columns.
				case "MaterializedViewLog":
					return string.Format("SELECT\r\n  o.object_name,\r\n  o.owner,\r\n  o.status,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  t.INSTANCES,\r\n  t.LOGGING,\r\n  t.PARTITIONED,\r\n  t.CACHE,\r\n  t.TABLESPACE_NAME,\r\n  t.pct_free,\r\n  t.PCT_USED,\r\n  t.ini_trans,\r\n  t.max_trans,\r\n  t.initial_extent,\r\n  t.next_extent,\r\n  t.min_extents,\r\n  t.max_extents,\r\n  t.pct_increase,\r\n  t.freelists,\r\n  t.freelist_groups,\r\n  t.buffer_pool,\r\n  t.DEGREE,\r\n  l.*\r\nFROM (SELECT * FROM dba_mview_logs WHERE LOG_OWNER = '{0}' AND master NOT LIKE 'BIN$%') l\r\n  INNER JOIN dba_all_tables t \r\n    ON l.log_owner = t.owner AND l.log_table = t.table_name\r\n  INNER JOIN (SELECT object_name, owner, status, created, last_ddl_time FROM dba_objects WHERE object_type = 'TABLE') o\r\n    ON l.log_owner = o.owner AND l.log_table = o.object_name\r\nORDER BY\r\n  o.object_name", owner);
				// Clusters come from dba_objects of type CLUSTER, left-joined to dba_clusters,
				// hash expressions, cluster indexes and the tables stored in each cluster. The
				// grouped dba_tables subquery folds the tables of one cluster into one row per
				// distinct combination of the grouped properties. The join to dba_object_tables
				// uses cluster owner and name from that subquery.
				case "Cluster":
					// Only this branch selects READ_ONLY from the clustered tables, and it adds
					// the column to the GROUP BY so the grouping still covers every selected
					// column.
					if (serverVersion >= 111000)
					{
						return string.Format("SELECT\r\n  c.cluster_name,\r\n  o.status,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  che.HASH_EXPRESSION,\r\n  c.CLUSTER_TYPE,\r\n  c.HASHKEYS,\r\n  c.SINGLE_TABLE,\r\n  c.KEY_SIZE,\r\n  c.FUNCTION,\r\n  c.DEGREE,\r\n  c.INSTANCES,\r\n  c.CACHE,\r\n  c.TABLESPACE_NAME,\r\n  C.PCT_FREE,\r\n  C.PCT_USED,\r\n  C.INI_TRANS,\r\n  C.MAX_TRANS,\r\n  C.INITIAL_EXTENT,\r\n  C.NEXT_EXTENT,\r\n  C.MAX_EXTENTS,\r\n  C.MIN_EXTENTS,\r\n  C.PCT_INCREASE,\r\n  C.FREELISTS,\r\n  C.FREELIST_GROUPS,\r\n  C.BUFFER_POOL,\r\n  C.DEPENDENCIES,\r\n  t.TEMPORARY,\r\n  t.DURATION,\r\n  t.READ_ONLY,\r\n  t.ROW_MOVEMENT, \r\n  ot.TABLE_TYPE,\r\n  ot.TABLE_TYPE_OWNER,\r\n  ot.OBJECT_ID_TYPE,\r\n  ot.COMPRESSION,\r\n  i.INDEX_NAME\r\nFROM\r\n  sys.dba_objects o\r\n  LEFT JOIN sys.dba_clusters c ON c.OWNER = o.OWNER AND c.CLUSTER_NAME = o.OBJECT_NAME\r\n  LEFT JOIN sys.dba_cluster_hash_expressions che ON che.OWNER = o.OWNER AND che.CLUSTER_NAME = o.OBJECT_NAME\r\n  LEFT JOIN (SELECT CLUSTER_NAME, CLUSTER_OWNER, TEMPORARY, DURATION, READ_ONLY, ROW_MOVEMENT\r\n              FROM dba_tables WHERE OWNER = '{0}' AND CLUSTER_NAME NOT LIKE ' '\r\n              GROUP BY CLUSTER_NAME, CLUSTER_OWNER, TEMPORARY, DURATION, READ_ONLY, ROW_MOVEMENT) t ON c.CLUSTER_NAME = t.CLUSTER_NAME\r\n  LEFT JOIN dba_object_tables ot ON ot.CLUSTER_OWNER = t.CLUSTER_OWNER AND ot.CLUSTER_NAME = t.CLUSTER_NAME\r\n  LEFT JOIN DBA_INDEXES i ON i.TABLE_OWNER = c.OWNER AND i.TABLE_NAME = c.CLUSTER_NAME AND i.TABLE_TYPE = 'CLUSTER'\r\nWHERE\r\n  o.object_type = 'CLUSTER'\r\n  AND c.cluster_name NOT LIKE 'BIN$%'\r\n  AND o.OWNER = '{0}'\r\nORDER BY\r\n  c.cluster_name", owner);
					}
					// From 92060 up to 111000 this is the query above without READ_ONLY.
					if (serverVersion >= 92060)
					{
						return string.Format("SELECT\r\n  c.cluster_name,\r\n  o.status,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  che.HASH_EXPRESSION,\r\n  c.CLUSTER_TYPE,\r\n  c.HASHKEYS,\r\n  c.SINGLE_TABLE,\r\n  c.KEY_SIZE,\r\n  c.FUNCTION,\r\n  c.DEGREE,\r\n  c.INSTANCES,\r\n  c.CACHE,\r\n  c.TABLESPACE_NAME,\r\n  C.PCT_FREE,\r\n  C.PCT_USED,\r\n  C.INI_TRANS,\r\n  C.MAX_TRANS,\r\n  C.INITIAL_EXTENT,\r\n  C.NEXT_EXTENT,\r\n  C.MAX_EXTENTS,\r\n  C.MIN_EXTENTS,\r\n  C.PCT_INCREASE,\r\n  C.FREELISTS,\r\n  C.FREELIST_GROUPS,\r\n  C.BUFFER_POOL,\r\n  C.DEPENDENCIES,\r\n  t.TEMPORARY,\r\n  t.DURATION,\r\n  t.ROW_MOVEMENT, \r\n  ot.TABLE_TYPE,\r\n  ot.TABLE_TYPE_OWNER,\r\n  ot.OBJECT_ID_TYPE,\r\n  ot.COMPRESSION,\r\n  i.INDEX_NAME\r\nFROM\r\n  sys.dba_objects o\r\n  LEFT JOIN sys.dba_clusters c ON c.OWNER = o.OWNER AND c.CLUSTER_NAME = o.OBJECT_NAME\r\n  LEFT JOIN sys.dba_cluster_hash_expressions che ON che.OWNER = o.OWNER AND che.CLUSTER_NAME = o.OBJECT_NAME\r\n  LEFT JOIN (SELECT CLUSTER_NAME, CLUSTER_OWNER, TEMPORARY, DURATION, ROW_MOVEMENT\r\n              FROM dba_tables WHERE OWNER = '{0}' AND CLUSTER_NAME NOT LIKE ' '\r\n              GROUP BY CLUSTER_NAME, CLUSTER_OWNER, TEMPORARY, DURATION, ROW_MOVEMENT) t ON c.CLUSTER_NAME = t.CLUSTER_NAME\r\n  LEFT JOIN dba_object_tables ot ON ot.CLUSTER_OWNER = t.CLUSTER_OWNER AND ot.CLUSTER_NAME = t.CLUSTER_NAME\r\n  LEFT JOIN DBA_INDEXES i ON i.TABLE_OWNER = c.OWNER AND i.TABLE_NAME = c.CLUSTER_NAME AND i.TABLE_TYPE = 'CLUSTER'\r\nWHERE\r\n  o.object_type = 'CLUSTER'\r\n  AND c.cluster_name NOT LIKE 'BIN$%'\r\n  AND o.OWNER = '{0}'\r\nORDER BY\r\n  c.cluster_name", owner);
					}
					// Fallback below 92060 also drops ot.COMPRESSION.
					return string.Format("SELECT\r\n  c.cluster_name,\r\n  o.status,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  che.HASH_EXPRESSION,\r\n  c.CLUSTER_TYPE,\r\n  c.HASHKEYS,\r\n  c.SINGLE_TABLE,\r\n  c.KEY_SIZE,\r\n  c.FUNCTION,\r\n  c.DEGREE,\r\n  c.INSTANCES,\r\n  c.CACHE,\r\n  c.TABLESPACE_NAME,\r\n  C.PCT_FREE,\r\n  C.PCT_USED,\r\n  C.INI_TRANS,\r\n  C.MAX_TRANS,\r\n  C.INITIAL_EXTENT,\r\n  C.NEXT_EXTENT,\r\n  C.MAX_EXTENTS,\r\n  C.MIN_EXTENTS,\r\n  C.PCT_INCREASE,\r\n  C.FREELISTS,\r\n  C.FREELIST_GROUPS,\r\n  C.BUFFER_POOL,\r\n  C.DEPENDENCIES,\r\n  t.TEMPORARY,\r\n  t.DURATION,\r\n  t.ROW_MOVEMENT, \r\n  ot.TABLE_TYPE,\r\n  ot.TABLE_TYPE_OWNER,\r\n  ot.OBJECT_ID_TYPE,\r\n  i.INDEX_NAME\r\nFROM\r\n  sys.dba_objects o\r\n  LEFT JOIN sys.dba_clusters c ON c.OWNER = o.OWNER AND c.CLUSTER_NAME = o.OBJECT_NAME\r\n  LEFT JOIN sys.dba_cluster_hash_expressions che ON che.OWNER = o.OWNER AND che.CLUSTER_NAME = o.OBJECT_NAME\r\n  LEFT JOIN (SELECT CLUSTER_NAME, CLUSTER_OWNER, TEMPORARY, DURATION, ROW_MOVEMENT\r\n              FROM dba_tables WHERE OWNER = '{0}' AND CLUSTER_NAME NOT LIKE ' '\r\n              GROUP BY CLUSTER_NAME, CLUSTER_OWNER, TEMPORARY, DURATION, ROW_MOVEMENT) t ON c.CLUSTER_NAME = t.CLUSTER_NAME\r\n  LEFT JOIN dba_object_tables ot ON ot.CLUSTER_OWNER = t.CLUSTER_OWNER AND ot.CLUSTER_NAME = t.CLUSTER_NAME\r\n  LEFT JOIN DBA_INDEXES i ON i.TABLE_OWNER = c.OWNER AND i.TABLE_NAME = c.CLUSTER_NAME AND i.TABLE_TYPE = 'CLUSTER'\r\nWHERE\r\n  o.object_type = 'CLUSTER'\r\n  AND c.cluster_name NOT LIKE 'BIN$%'\r\n  AND o.OWNER = '{0}'\r\nORDER BY\r\n  c.cluster_name", owner);
				// The inner join to dba_synonyms keeps only dba_objects rows that are synonyms of
				// the owner, and DB_LINK is taken from the synonym definition.
				case "Synonym":
					return string.Format("SELECT o.object_name, o.status, o.created, o.last_ddl_time, s.DB_LINK\r\n  FROM dba_objects o \r\n  INNER JOIN dba_synonyms s ON s.OWNER = o.OWNER AND s.SYNONYM_NAME = o.OBJECT_NAME\r\nWHERE\r\n  o.OWNER = '{0}'\r\n  AND o.OBJECT_NAME not like 'BIN$%'\r\nORDER BY\r\n  o.object_name", owner);
				// Besides BIN$ names, this leaves out sequences named with the ISEQ$$_ prefix; in
				// LIKE the underscore matches any one character. o.secondary = 'N' removes
				// secondary objects.
				case "Sequence":
					// From 120000 the query adds session_flag and keep_value after last_number;
					// the fallback ends at last_number.
					if (serverVersion >= 120000)
					{
						return string.Format("SELECT s.sequence_name, o.status, o.created, o.last_ddl_time,\r\n  s.min_value, s.max_value, s.increment_by, s.cycle_flag, s.order_flag, s.cache_size, s.last_number, s.session_flag, s.keep_value\r\nFROM\r\n  dba_objects o\r\n  LEFT JOIN dba_sequences s ON o.object_name = s.sequence_name AND o.owner = s.sequence_owner\r\nWHERE\r\n  o.owner = '{0}' AND o.object_type = 'SEQUENCE' AND s.SEQUENCE_NAME NOT LIKE 'BIN$%' AND s.SEQUENCE_NAME NOT LIKE 'ISEQ$$_%' AND o.secondary = 'N'\r\nORDER BY\r\n  s.SEQUENCE_NAME", owner);
					}
					return string.Format("SELECT s.sequence_name, o.status, o.created, o.last_ddl_time,\r\n  s.min_value, s.max_value, s.increment_by, s.cycle_flag, s.order_flag, s.cache_size, s.last_number\r\nFROM\r\n  dba_objects o\r\n  LEFT JOIN dba_sequences s ON o.object_name = s.sequence_name AND o.owner = s.sequence_owner\r\nWHERE\r\n  o.owner = '{0}' AND o.object_type = 'SEQUENCE' AND s.SEQUENCE_NAME NOT LIKE 'BIN$%' AND s.SEQUENCE_NAME NOT LIKE 'ISEQ$$_%' AND o.secondary = 'N'\r\nORDER BY\r\n  s.SEQUENCE_NAME", owner);
				// Returns every dba_db_links column for the owner, so the shape of the result
				// follows the server's view.
				case "DatabaseLink":
					return string.Format("SELECT * FROM dba_db_links WHERE OWNER = '{0}' ORDER BY db_link", owner);
				// GETCLOBVAL turns the XMLType schema column into a CLOB returned as schema_clob,
				// next to the schema URL and its flags.
				case "XmlSchema":
					return string.Format("SELECT xs.schema_url\r\n, xs.local\r\n, xs.qual_schema_url\r\n, xs.schema.GETCLOBVAL() AS schema_clob \r\nFROM dba_xml_schemas xs\r\nWHERE xs.owner = '{0}' ORDER BY xs.schema_url", owner);
				// Lists users that own at least one object in dba_objects, plus one fixed PUBLIC
				// row from dual. ORDER BY 1 sorts the combined list by that single column. owner
				// is passed, but the text has no placeholder, so it has no effect on the result.
				case "Schema":
					return string.Format("SELECT u.username\r\nFROM dba_users u\r\nWHERE EXISTS (SELECT 1 FROM dba_objects o WHERE o.owner = u.username )\r\nUNION ALL\r\nSELECT 'PUBLIC'\r\nFROM \"PUBLIC\".dual\r\nORDER BY 1", owner);
				// Fixed text with no placeholders, returned without string.Format. owner plays no
				// part, and every row of DBA_USERS is listed, ordered by user name.
				case "User":
					return "SELECT u.USERNAME,\r\n       u.ACCOUNT_STATUS,\r\n       u.PASSWORD,\r\n       u.CREATED,\r\n       u.DEFAULT_TABLESPACE,\r\n       u.EXTERNAL_NAME,\r\n       u.PROFILE,\r\n       u.TEMPORARY_TABLESPACE\r\n  FROM DBA_USERS u ORDER BY u.USERNAME";
				// Every DBA_ROLES column, ordered by role name, with no owner filter.
				case "Role":
					return "SELECT dr.* FROM DBA_ROLES dr ORDER BY dr.ROLE";
				// DISTINCT leaves one row per profile name out of the many resource rows each
				// profile has.
				case "Profile":
					return "SELECT DISTINCT(PROFILE) FROM dba_profiles ORDER BY PROFILE";
				// The {0} appears twice, and string.Format replaces both with the same escaped
				// owner. IOT top indexes are found by index_type ending in 'IOT - TOP'. Overflow
				// or mapping tables are outer-joined by iot_name, so an IOT with neither gets a
				// null iot_type.
				case "Table IOT Properties":
					return string.Format("SELECT i.TABLE_NAME, i.PCT_THRESHOLD, i.INCLUDE_COLUMN, i.TABLESPACE_NAME, \r\n  i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents,\r\n  i.pct_increase, i.freelists, i.freelist_groups, i.buffer_pool, t.iot_type\r\nFROM dba_indexes i, \r\n    (SELECT iot_name, iot_type FROM dba_tables \r\n     WHERE owner = '{0}' AND (iot_type = 'IOT_OVERFLOW' OR iot_type = 'IOT_MAPPING')) t \r\nWHERE table_owner = '{0}' AND i.index_type LIKE '%IOT - TOP' AND i.table_name = t.iot_name(+) \r\nORDER BY i.table_name", owner);
				// The owner's XML tables with all dba_xml_tables columns, leaving out recycle-bin
				// names.
				case "Table Xml Properties":
					return string.Format("SELECT t.* FROM dba_xml_tables t \r\n  WHERE t.owner = '{0}'\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  ORDER BY t.table_name", owner);
				// Columns are read from dba_tab_cols, which also lists hidden and virtual columns.
				// They are joined to dba_all_tables under the same exclusions as the table list,
				// plus two named internal tables. Ordering by table, column_id and column_name
				// keeps each table's columns together in position order.
				case "Columns of Table":
					// Only the 121020 branch limits column comments to ORIGIN_CON_ID equal to
					// containerId. From 120000 up, cols.* is returned together with identity
					// details left-joined from dba_tab_identity_cols, so non-identity columns get
					// nulls there.
					if (serverVersion >= 121020)
					{
						return string.Format("SELECT \r\n  cols.*, t.NESTED, ic.GENERATION_TYPE, ic.IDENTITY_OPTIONS, c.COMMENTS, xmlcols.*\r\nFROM\r\n  dba_all_tables t,\r\n  dba_tab_cols cols\r\n  LEFT JOIN dba_tab_identity_cols ic ON ic.owner = cols.owner AND ic.table_name = cols.table_name AND ic.column_name = cols.column_name\r\n  LEFT JOIN dba_col_comments c ON cols.owner = c.owner AND cols.TABLE_NAME = c.TABLE_NAME AND cols.COLUMN_NAME = c.COLUMN_NAME AND c.ORIGIN_CON_ID = {1}\r\n  LEFT JOIN dba_xml_tab_cols xmlcols on xmlcols.owner = cols.owner AND xmlcols.table_name = cols.table_name AND xmlcols.column_name = cols.column_name\r\nWHERE\r\n  t.owner = '{0}'\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.table_name != '_NEXT_OBJECT'\r\n  AND t.table_name != '_default_auditing_options_'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.owner = cols.owner\r\n  AND t.table_name = cols.table_name\r\n  AND t.secondary = 'N'\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_id,\r\n  cols.column_name", owner, containerId);
					}
					// Between 120000 and 121020 this is the query above without the container
					// filter on comments.
					if (serverVersion >= 120000)
					{
						return string.Format("SELECT \r\n  cols.*, t.NESTED, ic.GENERATION_TYPE, ic.IDENTITY_OPTIONS, c.COMMENTS, xmlcols.*\r\nFROM\r\n  dba_all_tables t,\r\n  dba_tab_cols cols\r\n  LEFT JOIN dba_tab_identity_cols ic ON ic.owner = cols.owner AND ic.table_name = cols.table_name AND ic.column_name = cols.column_name\r\n  LEFT JOIN dba_col_comments c ON cols.owner = c.owner AND cols.TABLE_NAME = c.TABLE_NAME AND cols.COLUMN_NAME = c.COLUMN_NAME\r\n  LEFT JOIN dba_xml_tab_cols xmlcols on xmlcols.owner = cols.owner AND xmlcols.table_name = cols.table_name AND xmlcols.column_name = cols.column_name\r\nWHERE\r\n  t.owner = '{0}'\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.table_name != '_NEXT_OBJECT'\r\n  AND t.table_name != '_default_auditing_options_'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.owner = cols.owner\r\n  AND t.table_name = cols.table_name\r\n  AND t.secondary = 'N'\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_id,\r\n  cols.column_name", owner);
					}
					// Below 120000 the column list is explicit and there is no identity join. This
					// query and the next one are the same text, so serverVersion from 100000 up to
					// 120000 gets identical SQL.
					if (serverVersion >= 102000)
					{
						return string.Format("SELECT cols.TABLE_NAME, cols.COLUMN_NAME, cols.DATA_TYPE, cols.DATA_TYPE_OWNER,\r\n  cols.CHAR_LENGTH, cols.DATA_LENGTH, cols.DATA_PRECISION, cols.DATA_SCALE, cols.CHAR_USED, cols.NULLABLE, cols.DATA_DEFAULT, \r\n  t.NESTED, cols.DATA_TYPE_MOD, cols.VIRTUAL_COLUMN, cols.HIDDEN_COLUMN, c.COMMENTS, xmlcols.*\r\nFROM\r\n  dba_all_tables t,\r\n  dba_tab_cols cols\r\n  LEFT JOIN dba_col_comments c ON cols.owner = c.owner AND cols.TABLE_NAME = c.TABLE_NAME AND cols.COLUMN_NAME = c.COLUMN_NAME\r\n  LEFT JOIN dba_xml_tab_cols xmlcols on xmlcols.owner = cols.owner AND xmlcols.table_name = cols.table_name AND xmlcols.column_name = cols.column_name\r\nWHERE\r\n  t.owner = '{0}'\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.table_name != '_NEXT_OBJECT'\r\n  AND t.table_name != '_default_auditing_options_'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.owner = cols.owner\r\n  AND t.table_name = cols.table_name\r\n  AND t.secondary = 'N'\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_id,\r\n  cols.column_name", owner);
					}
					// Same text as the branch above.
					if (serverVersion >= 100000)
					{
						return string.Format("SELECT cols.TABLE_NAME, cols.COLUMN_NAME, cols.DATA_TYPE, cols.DATA_TYPE_OWNER,\r\n  cols.CHAR_LENGTH, cols.DATA_LENGTH, cols.DATA_PRECISION, cols.DATA_SCALE, cols.CHAR_USED, cols.NULLABLE, cols.DATA_DEFAULT, \r\n  t.NESTED, cols.DATA_TYPE_MOD, cols.VIRTUAL_COLUMN, cols.HIDDEN_COLUMN, c.COMMENTS, xmlcols.*\r\nFROM\r\n  dba_all_tables t,\r\n  dba_tab_cols cols\r\n  LEFT JOIN dba_col_comments c ON cols.owner = c.owner AND cols.TABLE_NAME = c.TABLE_NAME AND cols.COLUMN_NAME = c.COLUMN_NAME\r\n  LEFT JOIN dba_xml_tab_cols xmlcols on xmlcols.owner = cols.owner AND xmlcols.table_name = cols.table_name AND xmlcols.column_name = cols.column_name\r\nWHERE\r\n  t.owner = '{0}'\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.table_name != '_NEXT_OBJECT'\r\n  AND t.table_name != '_default_auditing_options_'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.owner = cols.owner\r\n  AND t.table_name = cols.table_name\r\n  AND t.secondary = 'N'\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_id,\r\n  cols.column_name", owner);
					}
					// Fallback below 100000 drops the XML column join and the secondary filter, so
					// xmlcols.* is not part of its result.
					return string.Format("SELECT cols.TABLE_NAME, cols.COLUMN_NAME, cols.DATA_TYPE, cols.DATA_TYPE_OWNER,\r\n  cols.CHAR_LENGTH, cols.DATA_LENGTH, cols.DATA_PRECISION, cols.DATA_SCALE, cols.CHAR_USED, cols.NULLABLE, cols.DATA_DEFAULT, \r\n  t.NESTED, cols.DATA_TYPE_MOD, cols.VIRTUAL_COLUMN, cols.HIDDEN_COLUMN, c.COMMENTS\r\nFROM\r\n  dba_all_tables t,\r\n  dba_tab_cols cols\r\n  LEFT JOIN dba_col_comments c ON cols.owner = c.owner AND cols.TABLE_NAME = c.TABLE_NAME AND cols.COLUMN_NAME = c.COLUMN_NAME\r\nWHERE\r\n  t.owner = '{0}'\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.table_name != '_NEXT_OBJECT'\r\n  AND t.table_name != '_default_auditing_options_'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.owner = cols.owner\r\n  AND t.table_name = cols.table_name\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_id,\r\n  cols.column_name", owner);
				// DISTINCT keeps one row per unique combination of the selected columns. Clustered
				// tables are matched to DBA_TABLES by cluster owner and table name, then filtered
				// on the table's owner, and ordered by column_id within each table.
				case "Table Clustered Columns":
					return string.Format("SELECT DISTINCT \r\n  clu.OWNER,\r\n  clu.TABLE_NAME,\r\n  clu.CLUSTER_NAME,\r\n  clu.TAB_COLUMN_NAME,\r\n  col.COLUMN_ID,\r\n  col.COLUMN_NAME\r\nFROM DBA_CLU_COLUMNS clu\r\n  INNER JOIN DBA_TABLES t ON t.CLUSTER_OWNER = clu.OWNER AND clu.TABLE_NAME = t.TABLE_NAME\r\n  INNER JOIN DBA_TAB_COLUMNS col ON clu.OWNER = col.OWNER AND clu.TAB_COLUMN_NAME = col.COLUMN_NAME AND clu.TABLE_NAME = col.TABLE_NAME\r\nWHERE t.OWNER = '{0}'\r\n  AND clu.TABLE_NAME NOT LIKE 'BIN$%'\r\nORDER BY clu.TABLE_NAME, col.COLUMN_ID, col.COLUMN_NAME", owner);
				// The derived table tab holds the owner's tables under the usual exclusions.
				// i.owner = i.table_owner keeps only indexes owned by the table's owner.
				// Constraint columns are filled only when a constraint has the same owner, table
				// and name as the index; otherwise they are null.
				case "Table Indexes":
					// VISIBILITY is selected only at or above 110000, right after GENERATED.
					if (serverVersion >= 110000)
					{
						return string.Format("SELECT\r\n  i.TABLE_NAME, i.INDEX_NAME, i.INDEX_TYPE, i.UNIQUENESS, i.GENERATED, i.VISIBILITY, i.TABLESPACE_NAME, i.PARTITIONED, i.STATUS,\r\n  i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents, i.pct_increase, i.freelists,\r\n  i.freelist_groups, i.buffer_pool, i.LOGGING, i.DEGREE, i.INSTANCES, i.COMPRESSION, i.PREFIX_LENGTH, c.CONSTRAINT_NAME, c.CONSTRAINT_TYPE,\r\n  i.PARAMETERS, i.ITYP_OWNER, i.ITYP_NAME\r\nFROM\r\n  (SELECT owner, table_name FROM dba_all_tables t\r\n   WHERE \r\n    t.owner = '{0}'\r\n    AND t.table_name NOT LIKE 'BIN$%'\r\n    AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n    AND t.iot_name IS NULL\r\n    AND t.nested = 'NO'\r\n    AND t.table_name != '_NEXT_OBJECT'\r\n    AND t.table_name != '_default_auditing_options_'\r\n    AND t.secondary = 'N'\r\n    ) tab,\r\n  dba_indexes i\r\n  LEFT JOIN dba_constraints c ON i.owner = c.owner AND i.TABLE_NAME = c.TABLE_NAME AND i.INDEX_NAME = c.CONSTRAINT_NAME\r\nWHERE\r\n  tab.owner = i.table_owner\r\n  AND i.owner = i.table_owner\r\n  AND tab.table_name = i.table_name\r\n  AND i.index_name NOT LIKE 'BIN$%'\r\nORDER BY \r\n  i.table_name, i.index_name", owner);
					}
					// Between 100000 and 110000 this is the query above without VISIBILITY.
					if (serverVersion >= 100000)
					{
						return string.Format("SELECT\r\n  i.TABLE_NAME, i.INDEX_NAME, i.INDEX_TYPE, i.UNIQUENESS, i.GENERATED, i.TABLESPACE_NAME, i.PARTITIONED, i.STATUS,\r\n  i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents, i.pct_increase, i.freelists,\r\ni.freelist_groups, i.buffer_pool, i.LOGGING, i.DEGREE, i.INSTANCES, i.COMPRESSION, i.PREFIX_LENGTH, c.CONSTRAINT_NAME, c.CONSTRAINT_TYPE,\r\n  i.PARAMETERS, i.ITYP_OWNER, i.ITYP_NAME\r\nFROM\r\n  (SELECT owner, table_name FROM dba_all_tables t\r\n   WHERE \r\n    t.owner = '{0}'\r\n    AND t.table_name NOT LIKE 'BIN$%'\r\n    AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n    AND t.iot_name IS NULL\r\n    AND t.nested = 'NO'\r\n    AND t.table_name != '_NEXT_OBJECT'\r\n    AND t.table_name != '_default_auditing_options_'\r\n    AND t.secondary = 'N'\r\n    ) tab,\r\n  dba_indexes i\r\n  LEFT JOIN dba_constraints c ON i.owner = c.owner AND i.TABLE_NAME = c.TABLE_NAME AND i.INDEX_NAME = c.CONSTRAINT_NAME\r\nWHERE\r\n  tab.owner = i.table_owner\r\n  AND i.owner = i.table_owner\r\n  AND tab.table_name = i.table_name\r\n  AND i.index_name NOT LIKE 'BIN$%'\r\nORDER BY \r\n  i.table_name, i.index_name", owner);
					}
					// Fallback below 100000 also drops the secondary filter on the owner's tables.
					return string.Format("SELECT\r\n  i.TABLE_NAME, i.INDEX_NAME, i.INDEX_TYPE, i.UNIQUENESS, i.GENERATED, i.TABLESPACE_NAME, i.PARTITIONED, i.STATUS,\r\n  i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents, i.pct_increase, i.freelists,\r\ni.freelist_groups, i.buffer_pool, i.LOGGING, i.DEGREE, i.INSTANCES, i.COMPRESSION, i.PREFIX_LENGTH, c.CONSTRAINT_NAME, c.CONSTRAINT_TYPE,\r\n  i.PARAMETERS, i.ITYP_OWNER, i.ITYP_NAME\r\nFROM\r\n  (SELECT owner, table_name FROM dba_all_tables t\r\n   WHERE \r\n    t.owner = '{0}'\r\n    AND t.table_name NOT LIKE 'BIN$%'\r\n    AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n    AND t.iot_name IS NULL\r\n    AND t.nested = 'NO'\r\n    AND t.table_name != '_NEXT_OBJECT'\r\n    AND t.table_name != '_default_auditing_options_'\r\n    ) tab,\r\n  dba_indexes i\r\n  LEFT JOIN dba_constraints c ON i.owner = c.owner AND i.TABLE_NAME = c.TABLE_NAME AND i.INDEX_NAME = c.CONSTRAINT_NAME\r\nWHERE\r\n  tab.owner = i.table_owner\r\n  AND i.owner = i.table_owner\r\n  AND tab.table_name = i.table_name\r\n  AND i.index_name NOT LIKE 'BIN$%'\r\nORDER BY \r\n  i.table_name, i.index_name", owner);
				// Indexes on the owner's clusters, using only clusters whose dba_objects row has
				// generated = 'N'. Here constraints are matched through c.INDEX_NAME rather than
				// by constraint name. c.STATUS is returned next to i.STATUS under the same column
				// name.
				case "Cluster Indexes":
					// VISIBILITY is selected only from 110000; the fallback is otherwise the same.
					if (serverVersion >= 110000)
					{
						return string.Format("SELECT\r\n  i.TABLE_NAME, i.INDEX_NAME, i.INDEX_TYPE, i.UNIQUENESS, i.VISIBILITY, i.TABLESPACE_NAME, i.PARTITIONED, \r\n  i.STATUS, i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents,\r\n  i.pct_increase, i.freelists, i.freelist_groups, i.buffer_pool, i.LOGGING, i.DEGREE, i.INSTANCES, i.COMPRESSION, i.PREFIX_LENGTH,\r\n  c.CONSTRAINT_TYPE, c.STATUS, c.VALIDATED, c.DEFERRABLE, c.DEFERRED, c.RELY, c.BAD, c.GENERATED, c.last_change,\r\n  i.PARAMETERS, i.ITYP_OWNER, i.ITYP_NAME\r\nFROM\r\n  (SELECT owner, object_name FROM dba_objects WHERE owner = '{0}' AND object_type = 'CLUSTER' AND generated = 'N') o,\r\n  dba_indexes i\r\n  LEFT JOIN dba_constraints c ON i.owner = c.owner AND i.TABLE_NAME = c.TABLE_NAME AND i.INDEX_NAME = c.INDEX_NAME\r\nWHERE\r\n  o.owner = i.table_owner\r\n  AND i.owner = i.table_owner\r\n  AND o.object_name = i.table_name\r\n  AND i.table_name NOT LIKE 'BIN$_%'\r\n  AND i.table_name NOT LIKE 'MLOG$_BIN$_%'\r\n  AND i.index_name NOT LIKE 'BIN$_%'\r\nORDER BY \r\n  i.table_name, i.index_name", owner);
					}
					return string.Format("SELECT\r\n  i.TABLE_NAME, i.INDEX_NAME, i.INDEX_TYPE, i.UNIQUENESS, i.TABLESPACE_NAME, i.PARTITIONED, \r\n  i.STATUS, i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents,\r\n  i.pct_increase, i.freelists, i.freelist_groups, i.buffer_pool, i.LOGGING, i.DEGREE, i.INSTANCES, i.COMPRESSION, i.PREFIX_LENGTH,\r\n  c.CONSTRAINT_TYPE, c.STATUS, c.VALIDATED, c.DEFERRABLE, c.DEFERRED, c.RELY, c.BAD, c.GENERATED, c.last_change,\r\n  i.PARAMETERS, i.ITYP_OWNER, i.ITYP_NAME\r\nFROM\r\n  (SELECT owner, object_name FROM dba_objects WHERE owner = '{0}' AND object_type = 'CLUSTER' AND generated = 'N') o,\r\n  dba_indexes i\r\n  LEFT JOIN dba_constraints c ON i.owner = c.owner AND i.TABLE_NAME = c.TABLE_NAME AND i.INDEX_NAME = c.INDEX_NAME\r\nWHERE\r\n  o.owner = i.table_owner\r\n  AND i.owner = i.table_owner\r\n  AND o.object_name = i.table_name\r\n  AND i.table_name NOT LIKE 'BIN$_%'\r\n  AND i.table_name NOT LIKE 'MLOG$_BIN$_%'\r\n  AND i.index_name NOT LIKE 'BIN$_%'\r\nORDER BY \r\n  i.table_name, i.index_name", owner);
				// Index columns of the owner's indexes on qualifying tables, ordered by
				// column_position so each index's key columns come in key order. descend shows
				// whether a key column is ascending or descending.
				case "Index Columns of Table":
					// The secondary filter on tables is the only difference from the fallback.
					if (serverVersion >= 100000)
					{
						return string.Format("SELECT\r\n ind_c.table_name,\r\n ind_c.column_name,\r\n ind_c.index_name,\r\n ind_c.descend\r\nFROM (SELECT * FROM dba_ind_columns WHERE index_owner = '{0}' AND table_name NOT LIKE 'BIN$%') ind_c\r\n     INNER JOIN \r\n     (SELECT \r\n        table_name \r\n      FROM \r\n        dba_all_tables t \r\n      WHERE t.owner = '{0}' \r\n      AND t.iot_name IS NULL AND t.table_name NOT LIKE 'BIN$%'\r\n      AND t.nested = 'NO' \r\n      AND t.secondary = 'N'\r\n      AND t.table_name NOT LIKE 'MLOG$_BIN$%' AND t.table_name != '_NEXT_OBJECT'\r\n      AND t.table_name != '_default_auditing_options_') tbl\r\n     ON ind_c.table_name = tbl.table_name\r\nORDER BY\r\n ind_c.table_name,\r\n ind_c.index_name,\r\n ind_c.column_position", owner);
					}
					return string.Format("SELECT\r\n ind_c.table_name,\r\n ind_c.column_name,\r\n ind_c.index_name,\r\n ind_c.descend\r\nFROM (SELECT * FROM dba_ind_columns WHERE index_owner = '{0}' AND table_name NOT LIKE 'BIN$%') ind_c\r\n     INNER JOIN \r\n     (SELECT \r\n        table_name \r\n      FROM \r\n        dba_all_tables t \r\n      WHERE t.owner = '{0}' \r\n      AND t.iot_name IS NULL AND t.table_name NOT LIKE 'BIN$%'\r\n      AND t.nested = 'NO' \r\n      AND t.table_name NOT LIKE 'MLOG$_BIN$%' AND t.table_name != '_NEXT_OBJECT'\r\n      AND t.table_name != '_default_auditing_options_') tbl\r\n     ON ind_c.table_name = tbl.table_name\r\nORDER BY\r\n ind_c.table_name,\r\n ind_c.index_name,\r\n ind_c.column_position", owner);
				// Keeps only index columns whose table_name is one of the owner's clusters,
				// leaving out BIN$ table and index names.
				case "Index Columns of Cluster":
					return string.Format("SELECT \r\n  ind_c.index_name,\r\n  ind_c.column_name,\r\n  ind_c.table_name,\r\n  ind_c.descend\r\nFROM (SELECT * FROM dba_ind_columns WHERE index_owner = '{0}' AND table_name NOT LIKE 'BIN$%' AND index_name NOT LIKE 'BIN$%') ind_c\r\n     INNER JOIN (SELECT cluster_name FROM dba_clusters WHERE owner = '{0}') cll\r\n     ON ind_c.table_name = cll.cluster_name\r\nORDER BY\r\n  ind_c.table_name,\r\n  ind_c.index_name,\r\n  ind_c.column_position", owner);
				// Foreign keys (type R) on the owner's tables. r_table is found by a scalar
				// subquery on the referenced P or U constraint, and the CASE returns null when
				// r_owner is null. A scalar subquery returning more than one row makes Oracle
				// raise an error, so the subquery relies on owner and constraint name picking one
				// constraint.
				case "Table Foreign Keys":
					// The secondary filter on tables is the only difference from the fallback.
					if (serverVersion >= 100000)
					{
						return string.Format("SELECT\r\n  c1.CONSTRAINT_NAME, c1.TABLE_NAME, c1.DELETE_RULE, c1.STATUS,\r\n  c1.VALIDATED, c1.DEFERRABLE, c1.DEFERRED, c1.SEARCH_CONDITION, c1.RELY,\r\n  c1.BAD, c1.GENERATED, c1.last_change, c1.R_OWNER, c1.R_CONSTRAINT_NAME,\r\n  CASE WHEN c1.r_owner IS NOT NULL THEN\r\n    (SELECT table_name \r\n     FROM dba_constraints\r\n     WHERE constraint_type IN ('P', 'U')\r\n           AND owner = c1.r_owner\r\n           AND constraint_name = c1.r_constraint_name) \r\n  END AS r_table\r\nFROM  (SELECT * \r\n       FROM dba_constraints\r\n       WHERE owner = '{0}'\r\n             AND constraint_type IN ('R')\r\n             AND constraint_name NOT LIKE 'BIN$%') c1\r\n  INNER JOIN \r\n      (SELECT table_name\r\n       FROM dba_all_tables t\r\n       WHERE owner = '{0}'\r\n       AND t.table_name NOT LIKE 'BIN$%'\r\n       AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n       AND t.table_name != '_NEXT_OBJECT'\r\n       AND t.table_name != '_default_auditing_options_'\r\n       AND t.secondary = 'N'\r\n       AND t.iot_name IS NULL) tab\r\n    ON c1.table_name = tab.table_name\r\nORDER BY\r\n  c1.table_name,\r\n  c1.constraint_type,\r\n  c1.constraint_name", owner);
					}
					return string.Format("SELECT\r\n  c1.CONSTRAINT_NAME, c1.TABLE_NAME, c1.DELETE_RULE, c1.STATUS,\r\n  c1.VALIDATED, c1.DEFERRABLE, c1.DEFERRED, c1.SEARCH_CONDITION, c1.RELY,\r\n  c1.BAD, c1.GENERATED, c1.last_change, c1.R_OWNER, c1.R_CONSTRAINT_NAME,\r\n  CASE WHEN c1.r_owner IS NOT NULL THEN\r\n    (SELECT table_name \r\n     FROM dba_constraints\r\n     WHERE constraint_type IN ('P', 'U')\r\n           AND owner = c1.r_owner\r\n           AND constraint_name = c1.r_constraint_name) \r\n  END AS r_table\r\nFROM  (SELECT * \r\n       FROM dba_constraints\r\n       WHERE owner = '{0}'\r\n             AND constraint_type IN ('R')\r\n             AND constraint_name NOT LIKE 'BIN$%') c1\r\n  INNER JOIN \r\n      (SELECT table_name\r\n       FROM dba_all_tables t\r\n       WHERE owner = '{0}'\r\n       AND t.table_name NOT LIKE 'BIN$%'\r\n       AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n       AND t.table_name != '_NEXT_OBJECT'\r\n       AND t.table_name != '_default_auditing_options_'\r\n       AND t.iot_name IS NULL) tab\r\n    ON c1.table_name = tab.table_name\r\nORDER BY\r\n  c1.table_name,\r\n  c1.constraint_type,\r\n  c1.constraint_name", owner);
				// Each column of each R constraint is paired with the referenced constraint's
				// column at the same position. For a two-column key, position 1 maps to position 1
				// and position 2 to position 2. cons and cols are joined on constraint_name alone,
				// with cols limited to the owner.
				case "ForeignKeyColumns/Table":
					// The secondary filter is the only difference from the fallback.
					if (serverVersion >= 100000)
					{
						return string.Format("SELECT tab.table_name\r\n     , cons.constraint_name\r\n     , cols.column_name\r\n     , CASE\r\n       WHEN cons.r_owner IS NOT NULL THEN\r\n           (SELECT column_name\r\n            FROM\r\n                dba_cons_columns\r\n            WHERE\r\n                owner = cons.r_owner\r\n                AND constraint_name NOT LIKE 'BIN$%'\r\n                AND constraint_name = cons.r_constraint_name\r\n                AND position = cols.position)\r\n       END AS ref_column\r\nFROM\r\n    (SELECT *\r\n     FROM\r\n         dba_all_tables t\r\n     WHERE\r\n         owner = '{0}'\r\n         AND t.table_name NOT LIKE 'BIN$%'\r\n         AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n         AND t.table_name != '_NEXT_OBJECT'\r\n         AND t.secondary = 'N'\r\n         AND t.table_name != '_default_auditing_options_'\r\n         AND t.iot_name IS NULL) tab\r\n     INNER JOIN (SELECT table_name\r\n                 , constraint_name\r\n                 , r_owner\r\n                 , r_constraint_name\r\n            FROM\r\n                dba_constraints\r\n            WHERE\r\n                owner = '{0}' AND constraint_type IN ('R') AND constraint_name NOT LIKE 'BIN$%') cons\r\n    ON tab.table_name = cons.table_name\r\n    INNER JOIN (SELECT column_name\r\n                     , position\r\n                     , constraint_name\r\n                FROM\r\n                    dba_cons_columns\r\n                WHERE\r\n                    owner = '{0}'\r\n                    AND table_name NOT LIKE 'BIN$%' AND constraint_name NOT LIKE 'BIN$%') cols\r\n        ON cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n    tab.table_name\r\n  , cons.constraint_name\r\n  , cols.position", owner);
					}
					return string.Format("SELECT tab.table_name\r\n     , cons.constraint_name\r\n     , cols.column_name\r\n     , CASE\r\n       WHEN cons.r_owner IS NOT NULL THEN\r\n           (SELECT column_name\r\n            FROM\r\n                dba_cons_columns\r\n            WHERE\r\n                owner = cons.r_owner\r\n                AND constraint_name NOT LIKE 'BIN$%'\r\n                AND constraint_name = cons.r_constraint_name\r\n                AND position = cols.position)\r\n       END AS ref_column\r\nFROM\r\n    (SELECT *\r\n     FROM\r\n         dba_all_tables t\r\n     WHERE\r\n         owner = '{0}'\r\n         AND t.table_name NOT LIKE 'BIN$%'\r\n         AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n         AND t.table_name != '_NEXT_OBJECT'\r\n         AND t.table_name != '_default_auditing_options_'\r\n         AND t.iot_name IS NULL) tab\r\n     INNER JOIN (SELECT table_name\r\n                 , constraint_name\r\n                 , r_owner\r\n                 , r_constraint_name\r\n            FROM\r\n                dba_constraints\r\n            WHERE\r\n                owner = '{0}' AND constraint_type IN ('R') AND constraint_name NOT LIKE 'BIN$%') cons\r\n    ON tab.table_name = cons.table_name\r\n    INNER JOIN (SELECT column_name\r\n                     , position\r\n                     , constraint_name\r\n                FROM\r\n                    dba_cons_columns\r\n                WHERE\r\n                    owner = '{0}'\r\n                    AND table_name NOT LIKE 'BIN$%' AND constraint_name NOT LIKE 'BIN$%') cols\r\n        ON cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n    tab.table_name\r\n  , cons.constraint_name\r\n  , cols.position", owner);
				// Same pairing as for tables, but the base set is MVIEW_NAME from all_mviews,
				// returned as table_name so the rows share the table query's shape.
				case "ForeignKeyColumns/MView":
					return string.Format("SELECT tab.MVIEW_NAME AS table_name\r\n     , cons.constraint_name\r\n     , cols.column_name\r\n     , CASE\r\n       WHEN cons.r_owner IS NOT NULL THEN\r\n           (SELECT column_name\r\n            FROM\r\n                dba_cons_columns\r\n            WHERE\r\n                owner = cons.r_owner\r\n                AND constraint_name NOT LIKE 'BIN$%'\r\n                AND constraint_name = cons.r_constraint_name\r\n                AND position = cols.position)\r\n       END AS ref_column\r\nFROM\r\n    (SELECT MVIEW_NAME\r\n     FROM\r\n         all_mviews\r\n     WHERE\r\n         owner = '{0}'\r\n         AND MVIEW_NAME NOT LIKE 'BIN$%'\r\n     ) tab\r\n     INNER JOIN (SELECT table_name\r\n                 , constraint_name\r\n                 , r_owner\r\n                 , r_constraint_name\r\n            FROM\r\n                dba_constraints\r\n            WHERE\r\n                owner = '{0}' AND constraint_type IN ('R') AND constraint_name NOT LIKE 'BIN$%') cons\r\n    ON tab.MVIEW_NAME = cons.table_name\r\n    INNER JOIN (SELECT column_name\r\n                     , position\r\n                     , constraint_name\r\n                FROM\r\n                    dba_cons_columns\r\n                WHERE\r\n                    owner = '{0}'\r\n                    AND table_name NOT LIKE 'BIN$%' AND constraint_name NOT LIKE 'BIN$%') cols\r\n        ON cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n    table_name\r\n  , cons.constraint_name\r\n  , cols.position", owner);
				// Check, unique and primary-key constraints (C, U, P) of the owner's tables, with
				// INDEX_NAME for constraints backed by an index.
				case "Table Contstraints":
					// From 100000 up secondary tables are left out; the fallback has no secondary
					// filter.
					if (serverVersion >= 100000)
					{
						return string.Format("SELECT\r\n  c1.CONSTRAINT_NAME, c1.TABLE_NAME, c1.CONSTRAINT_TYPE, c1.STATUS,\r\n  c1.VALIDATED, c1.DEFERRABLE, c1.DEFERRED, c1.SEARCH_CONDITION,\r\n  c1.RELY, c1.BAD, c1.GENERATED, c1.last_change, c1.INDEX_NAME\r\nFROM  (SELECT * \r\n       FROM dba_constraints\r\n       WHERE owner = '{0}'\r\n             AND constraint_type IN ('C', 'U', 'P')\r\n             AND constraint_name NOT LIKE 'BIN$%') c1\r\n  INNER JOIN \r\n      (SELECT table_name\r\n       FROM dba_all_tables t\r\n       WHERE owner = '{0}'\r\n       AND t.table_name NOT LIKE 'BIN$%'\r\n       AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n       AND t.table_name != '_NEXT_OBJECT'\r\n       AND t.table_name != '_default_auditing_options_'\r\n       AND t.iot_name IS NULL\r\n       AND t.nested = 'NO'\r\n       AND t.secondary = 'N') tab\r\n    ON c1.table_name = tab.table_name\r\nORDER BY\r\n  c1.table_name,\r\n  c1.constraint_name,\r\n  c1.constraint_type", owner);
					}
					return string.Format("SELECT\r\n  c1.CONSTRAINT_NAME, c1.TABLE_NAME, c1.CONSTRAINT_TYPE, c1.STATUS,\r\n  c1.VALIDATED, c1.DEFERRABLE, c1.DEFERRED, c1.SEARCH_CONDITION,\r\n  c1.RELY, c1.BAD, c1.GENERATED, c1.last_change, c1.INDEX_NAME\r\nFROM  (SELECT * \r\n       FROM dba_constraints\r\n       WHERE owner = '{0}'\r\n             AND constraint_type IN ('C', 'U', 'P')\r\n             AND constraint_name NOT LIKE 'BIN$%') c1\r\n  INNER JOIN \r\n      (SELECT table_name\r\n       FROM dba_all_tables t\r\n       WHERE owner = '{0}'\r\n       AND t.table_name NOT LIKE 'BIN$%'\r\n       AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n       AND t.table_name != '_NEXT_OBJECT'\r\n       AND t.table_name != '_default_auditing_options_'\r\n       AND t.iot_name IS NULL\r\n       AND t.nested = 'NO') tab\r\n    ON c1.table_name = tab.table_name\r\nORDER BY\r\n  c1.table_name,\r\n  c1.constraint_name,\r\n  c1.constraint_type", owner);
				// Columns of U and P constraints in key order through cols.position.
				// dba_all_tables rows supply the owner, nested and secondary filters.
				case "Table Unique Contstraint Columns":
					if (serverVersion >= 100000)
					{
						return string.Format("SELECT\r\ncons.table_name,\r\ncons.constraint_name,\r\ncols.column_name\r\nFROM \r\n  dba_all_tables t,\r\n  dba_constraints cons,\r\n  dba_cons_columns cols\r\nWHERE t.owner = '{0}'\r\n  AND t.nested = 'NO'\r\n  AND cons.table_name NOT LIKE 'BIN$%'\r\n  AND cons.constraint_type IN ('U', 'P')\r\n  AND cons.constraint_name NOT LIKE 'BIN$%'\r\n  AND t.owner = cons.owner\r\n  AND t.table_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\n  AND t.secondary = 'N'\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", owner);
					}
					return string.Format("SELECT\r\ncons.table_name,\r\ncons.constraint_name,\r\ncols.column_name\r\nFROM \r\n  dba_all_tables t,\r\n  dba_constraints cons,\r\n  dba_cons_columns cols\r\nWHERE t.owner = '{0}'\r\n  AND t.nested = 'NO'\r\n  AND cons.table_name NOT LIKE 'BIN$%'\r\n  AND cons.constraint_type IN ('U', 'P')\r\n  AND cons.constraint_name NOT LIKE 'BIN$%'\r\n  AND t.owner = cons.owner\r\n  AND t.table_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", owner);
				// Same as the unique-constraint query, but for check constraints (type C).
				case "Table Check Contstraint Columns":
					if (serverVersion >= 100000)
					{
						return string.Format("SELECT\r\ncons.table_name,\r\ncons.constraint_name,\r\ncols.column_name\r\nFROM \r\n  dba_all_tables t,\r\n  dba_constraints cons,\r\n  dba_cons_columns cols\r\nWHERE t.owner = '{0}'\r\n  AND t.nested = 'NO'\r\n  AND cons.table_name NOT LIKE 'BIN$%'\r\n  AND cons.constraint_type IN ('C')\r\n  AND cons.constraint_name NOT LIKE 'BIN$%'\r\n  AND t.owner = cons.owner\r\n  AND t.table_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\n  AND t.secondary = 'N'\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", owner);
					}
					return string.Format("SELECT\r\ncons.table_name,\r\ncons.constraint_name,\r\ncols.column_name\r\nFROM \r\n  dba_all_tables t,\r\n  dba_constraints cons,\r\n  dba_cons_columns cols\r\nWHERE t.owner = '{0}'\r\n  AND t.nested = 'NO'\r\n  AND cons.table_name NOT LIKE 'BIN$%'\r\n  AND cons.constraint_type IN ('C')\r\n  AND cons.constraint_name NOT LIKE 'BIN$%'\r\n  AND t.owner = cons.owner\r\n  AND t.table_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", owner);
				// View columns from dba_tab_columns, with comments left-joined so columns without
				// a comment return null.
				case "Columns of View":
					// Only this branch limits column comments to ORIGIN_CON_ID equal to
					// containerId.
					if (serverVersion >= 121020)
					{
						return string.Format("SELECT cols.TABLE_NAME, cols.COLUMN_NAME, cols.DATA_TYPE, c.COMMENTS\r\nFROM\r\n  dba_views v,\r\n  dba_tab_columns cols\r\n  LEFT JOIN dba_col_comments c ON cols.owner = c.owner AND cols.TABLE_NAME = c.TABLE_NAME AND cols.COLUMN_NAME = c.COLUMN_NAME AND c.ORIGIN_CON_ID = {1}\r\nWHERE\r\n  v.owner = '{0}'\r\n  AND v.VIEW_NAME NOT LIKE 'BIN$%'\r\n  AND v.VIEW_NAME NOT LIKE 'MLOG$_BIN$%'\r\n  AND v.VIEW_NAME != '_NEXT_OBJECT'\r\n  AND v.VIEW_NAME != '_default_auditing_options_'\r\n  AND v.owner = cols.owner\r\n  AND v.VIEW_NAME = cols.table_name\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_id,\r\n  cols.column_name", owner, containerId);
					}
					return string.Format("SELECT cols.TABLE_NAME, cols.COLUMN_NAME, cols.DATA_TYPE, c.COMMENTS\r\nFROM\r\n  dba_views v,\r\n  dba_tab_columns cols\r\n  LEFT JOIN dba_col_comments c ON cols.owner = c.owner AND cols.TABLE_NAME = c.TABLE_NAME AND cols.COLUMN_NAME = c.COLUMN_NAME\r\nWHERE\r\n  v.owner = '{0}'\r\n  AND v.VIEW_NAME NOT LIKE 'BIN$%'\r\n  AND v.VIEW_NAME NOT LIKE 'MLOG$_BIN$%'\r\n  AND v.VIEW_NAME != '_NEXT_OBJECT'\r\n  AND v.VIEW_NAME != '_default_auditing_options_'\r\n  AND v.owner = cols.owner\r\n  AND v.VIEW_NAME = cols.table_name\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_id,\r\n  cols.column_name", owner);
				// Unique and primary constraints declared on the owner's views, found through
				// dba_objects rows of type VIEW.
				case "View Constraints":
					return string.Format("SELECT\r\n  cons.table_name AS view_name,\r\n  cons.constraint_name,\r\n  cons.CONSTRAINT_TYPE,\r\n  cons.STATUS,\r\n  cons.VALIDATED,\r\n  cons.DEFERRABLE,\r\n  cons.DEFERRED,\r\n  cons.RELY,\r\n  cons.GENERATED,\r\n  cons.BAD,\r\n  cons.last_change\r\nFROM \r\n  dba_objects o,\r\n  dba_constraints cons\r\nWHERE o.owner = '{0}'\r\n  AND o.object_type = 'VIEW' \r\n  AND o.owner = cons.owner\r\n  AND o.object_name = cons.table_name\r\n  AND cons.constraint_type IN ('U', 'P')\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name", owner);
				// Columns of those view constraints in position order, leaving out BIN$ table
				// names.
				case "View Constraint Columns":
					return string.Format("SELECT\r\ncons.table_name AS view_name,\r\ncons.constraint_name,\r\ncols.column_name\r\nFROM \r\n  dba_objects o,\r\n  dba_constraints cons,\r\n  dba_cons_columns cols\r\nWHERE o.owner = '{0}'\r\n  AND o.object_type = 'VIEW' \r\n  AND cons.table_name NOT LIKE 'BIN$%'\r\n  AND cons.constraint_type IN ('U', 'P')\r\n  AND o.owner = cons.owner\r\n  AND o.object_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", owner);
				// R constraints on the owner's views. r_view is found with the same scalar
				// subquery used for table foreign keys and is null when r_owner is null.
				case "View Foreign Keys":
					return string.Format("SELECT\r\n  c1.table_name AS view_name, c1.owner,\r\n  c1.constraint_name, c1.DELETE_RULE, c1.STATUS,\r\n  c1.VALIDATED, c1.DEFERRABLE, c1.DEFERRED, c1.RELY,\r\n  c1.BAD, c1.GENERATED, c1.last_change, c1.R_OWNER,\r\n  CASE WHEN c1.r_owner IS NOT NULL THEN\r\n    (SELECT table_name \r\n     FROM dba_constraints\r\n     WHERE constraint_type IN ('P', 'U')\r\n           AND owner = c1.r_owner\r\n           AND constraint_name = c1.r_constraint_name) \r\n  END AS r_view\r\nFROM \r\n  dba_constraints c1,\r\n  dba_constraints c2,\r\n  (SELECT view_name\r\n   FROM dba_views v\r\n   WHERE owner = '{0}') v\r\nWHERE c1.owner = '{0}'\r\n  AND c1.table_name = v.view_name\r\n  AND c1.constraint_type IN ('R')\r\n  AND c1.constraint_name NOT LIKE 'BIN$%'\r\n  AND c1.r_owner = c2.owner (+)\r\n  AND c1.r_constraint_name = c2.constraint_name (+)\r\nORDER BY\r\n  c1.table_name,\r\n  c1.constraint_type,\r\n  c1.constraint_name", owner);
				// Columns of R constraints on the owner's views, each paired by position with a
				// referenced column through a scalar subquery.
				case "View Foreign Key Columns":
					return string.Format("SELECT\r\ncons.table_name AS view_name,\r\ncons.constraint_name,\r\ncols.column_name,\r\nCASE WHEN cons.r_owner IS NOT NULL THEN\r\n   ( SELECT column_name FROM dba_cons_columns\r\n     WHERE constraint_type IN ('R') AND owner = cons.r_owner AND constraint_name = cons.r_constraint_name AND position = cols.position)\r\n     END AS ref_column\r\nFROM \r\n  dba_objects o,\r\n  dba_constraints cons,\r\n  dba_cons_columns cols\r\nWHERE o.owner = '{0}'\r\n  AND o.object_type = 'VIEW' \r\n  AND cons.table_name NOT LIKE 'BIN$%'\r\n  AND cons.constraint_type IN ('R')\r\n  AND o.owner = cons.owner\r\n  AND o.object_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", owner);
				// Source lines of functions, ordered by NAME and then LINE so each unit's lines
				// come in order and can be joined into its full text.
				case "Function Source Text":
					return string.Format(" SELECT NAME, TEXT  \r\n  FROM DBA_SOURCE \r\n  WHERE type = 'FUNCTION' AND OWNER = '{0}'\r\n  ORDER BY NAME, LINE", owner);
				// Arguments of standalone routines: data_level = 0 keeps only top-level arguments,
				// and package_name IS NULL leaves out packaged routines.
				case "Parameters":
					// From 120000 a GROUP BY over every selected column plus POSITION folds
					// duplicate argument rows into one, while POSITION stays available for the
					// ordering.
					if (serverVersion >= 120000)
					{
						return string.Format("SELECT object_name, argument_name, OVERLOAD,\r\ndata_type, in_out, data_length, data_precision, data_scale, CHAR_LENGTH\r\n  FROM dba_arguments\r\n  WHERE owner = '{0}' AND data_level = 0 AND package_name IS NULL\r\n  GROUP BY object_name, POSITION, argument_name, OVERLOAD, data_type, in_out, data_length, data_precision, data_scale, CHAR_LENGTH\r\n  ORDER BY object_name, position", owner);
					}
					// From 111000 up to 120000 dba_arguments is read without grouping.
					if (serverVersion >= 111000)
					{
						return string.Format("SELECT object_name, argument_name, OVERLOAD,\r\ndata_type, in_out, data_length, data_precision, data_scale, CHAR_LENGTH\r\n  FROM dba_arguments\r\n  WHERE owner = '{0}' AND data_level = 0 AND package_name IS NULL\r\n  ORDER BY object_name, position", owner);
					}
					// Fallback below 111000 reads all_arguments instead of dba_arguments, with the
					// same filters.
					return string.Format("SELECT object_name, argument_name, OVERLOAD,\r\ndata_type, in_out, data_length, data_precision, data_scale, CHAR_LENGTH\r\n  FROM all_arguments\r\n  WHERE owner = '{0}' AND data_level = 0 AND package_name IS NULL\r\n  ORDER BY object_name, position", owner);
				// Same as the function source query, for type 'PROCEDURE'.
				case "Procedure Source Text":
					return string.Format(" SELECT NAME, TEXT  \r\n  FROM DBA_SOURCE \r\n  WHERE type = 'PROCEDURE' AND OWNER = '{0}'\r\n  ORDER BY NAME, LINE", owner);
				// Package specification source, ordered by name and line.
				case "Package Source Text":
					return string.Format("SELECT NAME, TEXT  \r\n  FROM DBA_source \r\n  WHERE type = 'PACKAGE' AND OWNER = '{0}'\r\n  ORDER BY NAME, LINE", owner);
				// Package body source; OWNER is also returned, next to NAME and TEXT.
				case "Package Body Source Text":
					return string.Format(" SELECT s.NAME, s.OWNER, s.TEXT  \r\n  FROM DBA_SOURCE s \r\n  WHERE s.TYPE = 'PACKAGE BODY' AND s.OWNER = '{0}'\r\n  ORDER BY s.NAME, s.LINE", owner);
				// One row per routine and overload, with the smallest argument position returned
				// under the column name object_type.
				case "Package Routines":
					// From 121020, dba_procedures supplies routine names, and the left join to
					// dba_arguments by object_id and subprogram_id keeps routines without argument
					// rows, with a null minimum.
					if (serverVersion >= 121020)
					{
						return string.Format("SELECT procedure_name AS object_name,\r\n       p.object_name AS package_name,\r\n       p.overload,\r\n       MIN(args.position) AS object_type\r\n  FROM dba_procedures p\r\n    LEFT JOIN dba_arguments args\r\n      ON p.object_id = args.object_id\r\n      AND p.subprogram_id = args.subprogram_id\r\n  WHERE p.owner = '{0}'\r\n    AND p.procedure_name IS NOT NULL\r\n  GROUP BY procedure_name,\r\n           p.object_name,\r\n           p.overload\r\n  ORDER BY p.object_name,\r\n           p.procedure_name", owner);
					}
					// From 111000 up to 121020, argument rows are grouped by routine, overload and
					// package. Only owner is filtered, so rows with a null package_name are
					// grouped as well.
					if (serverVersion >= 111000)
					{
						return string.Format("SELECT object_name,\r\n       package_name,\r\n       overload,\r\n       MIN(position) AS object_type\r\n  FROM dba_arguments\r\n  WHERE owner = '{0}'\r\n  GROUP BY object_name,\r\n           overload,\r\n           package_name\r\n  ORDER BY package_name,\r\n           object_name", owner);
					}
					// Fallback below 111000 reads all_arguments instead of dba_arguments.
					return string.Format("SELECT object_name,\r\n       package_name,\r\n       overload,\r\n       MIN(position) AS object_type\r\n  FROM all_arguments\r\n  WHERE owner = '{0}'\r\n  GROUP BY object_name,\r\n           overload,\r\n           package_name\r\n  ORDER BY package_name,\r\n           object_name", owner);
				// Source of object types only: the join to dba_types with typecode 'OBJECT' leaves
				// out the specs of collection types.
				case "ObjectType Source Text":
					return string.Format("SELECT s.NAME, s.TEXT  \r\n  FROM DBA_source s\r\n  INNER JOIN sys.dba_types t ON t.typecode = 'OBJECT' AND t.OWNER = s.OWNER AND t.TYPE_NAME = s.NAME\r\n  WHERE s.type = 'TYPE' AND s.OWNER = '{0}'\r\n  ORDER BY s.NAME, s.LINE", owner);
				// Type body source, ordered by name and line, with OWNER returned.
				case "Object Type Body Source Text":
					return string.Format(" SELECT s.NAME, s.OWNER, s.TEXT  \r\n  FROM DBA_SOURCE s \r\n  WHERE s.TYPE = 'TYPE BODY' AND s.OWNER = '{0}'\r\n  ORDER BY s.NAME, s.LINE", owner);
				// Columns of the owner's materialized views from DBA_TAB_COLS, ordered by table
				// and then by column name rather than by column_id.
				case "Columns of Materialized View":
					// From 120000 the query adds DEFAULT_ON_NULL as its last column.
					if (serverVersion >= 120000)
					{
						return string.Format("SELECT cols.TABLE_NAME, cols.COLUMN_NAME, cols.DATA_TYPE, cols.DATA_TYPE_OWNER,\r\n  cols.CHAR_LENGTH, cols.DATA_LENGTH, cols.DATA_PRECISION, cols.DATA_SCALE, cols.CHAR_USED,\r\n  cols.NULLABLE, cols.DATA_DEFAULT, cols.DATA_TYPE_MOD, cols.DEFAULT_ON_NULL\r\n  FROM DBA_TAB_COLS cols\r\n  LEFT JOIN dba_mviews v ON cols.owner = v.owner AND cols.TABLE_NAME = v.mview_name\r\n  WHERE v.OWNER = '{0}' AND v.mview_name not like 'BIN$%'\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_name", owner);
					}
					return string.Format("SELECT cols.TABLE_NAME, cols.COLUMN_NAME, cols.DATA_TYPE, cols.DATA_TYPE_OWNER,\r\n  cols.CHAR_LENGTH, cols.DATA_LENGTH, cols.DATA_PRECISION, cols.DATA_SCALE, cols.CHAR_USED,\r\n  cols.NULLABLE, cols.DATA_DEFAULT, cols.DATA_TYPE_MOD\r\n  FROM DBA_TAB_COLS cols\r\n  LEFT JOIN dba_mviews v ON cols.owner = v.owner AND cols.TABLE_NAME = v.mview_name\r\n  WHERE v.OWNER = '{0}' AND v.mview_name not like 'BIN$%'\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_name", owner);
				// All four constraint kinds (C, U, P, R) for the owner's materialized views in one
				// result. DELETE_RULE, R_OWNER, R_CONSTRAINT_NAME and r_table carry the
				// foreign-key details and are only meaningful for type R.
				case "MaterializedView Contstraints":
					return string.Format("SELECT\r\n  c1.CONSTRAINT_NAME, c1.TABLE_NAME, c1.CONSTRAINT_TYPE, c1.STATUS, c1.VALIDATED, c1.DEFERRABLE,\r\n  c1.DEFERRED, c1.SEARCH_CONDITION, c1.RELY, c1.BAD, c1.GENERATED, c1.last_change, c1.INDEX_NAME,\r\n  c1.DELETE_RULE, c1.R_OWNER, c1.R_CONSTRAINT_NAME,\r\nCASE WHEN c1.r_owner IS NOT NULL THEN\r\n    (SELECT table_name \r\n     FROM dba_constraints\r\n     WHERE constraint_type IN ('P', 'U')\r\n           AND owner = c1.r_owner\r\n           AND constraint_name = c1.r_constraint_name) \r\n  END AS r_table\r\nFROM  (SELECT * \r\n       FROM dba_constraints\r\n       WHERE owner = '{0}'\r\n             AND constraint_type IN ('C', 'U', 'P', 'R')\r\n             AND constraint_name NOT LIKE 'BIN$%') c1\r\n  INNER JOIN \r\n      (SELECT mview_name\r\n       FROM dba_mviews t\r\n       WHERE owner = '{0}'\r\n       AND t.mview_name NOT LIKE 'BIN$%'\r\n       AND t.mview_name NOT LIKE 'MLOG$_BIN$%'\r\n       AND t.mview_name != '_NEXT_OBJECT'\r\n       AND t.mview_name != '_default_auditing_options_'\r\n       ) tab\r\n    ON c1.table_name = tab.mview_name\r\nORDER BY\r\n  c1.table_name,\r\n  c1.constraint_name,\r\n  c1.constraint_type", owner);
				// Columns of U and P constraints on the owner's materialized views, in key order.
				case "Materialized View Unique Contstraint Columns":
					return string.Format("SELECT\r\ncons.table_name,\r\ncons.constraint_name,\r\ncols.column_name\r\nFROM \r\n  dba_mviews t,\r\n  dba_constraints cons,\r\n  dba_cons_columns cols\r\nWHERE t.owner = '{0}'\r\n  AND cons.table_name NOT LIKE 'BIN$%'\r\n  AND cons.constraint_type IN ('U', 'P')\r\n  AND cons.constraint_name NOT LIKE 'BIN$%'\r\n  AND t.owner = cons.owner\r\n  AND t.mview_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", owner);
				// Columns of check constraints on the owner's materialized views, in position
				// order.
				case "Materialized View Check Contstraint Columns":
					return string.Format("SELECT\r\ncons.table_name,\r\ncons.constraint_name,\r\ncols.column_name\r\nFROM \r\n  dba_mviews t,\r\n  dba_constraints cons,\r\n  dba_cons_columns cols\r\nWHERE t.owner = '{0}'\r\n  AND cons.table_name NOT LIKE 'BIN$%'\r\n  AND cons.constraint_type IN ('C')\r\n  AND cons.constraint_name NOT LIKE 'BIN$%'\r\n  AND t.owner = cons.owner\r\n  AND t.mview_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", owner);
				// Indexes on the owner's materialized views, with the same name-based constraint
				// match as for table indexes.
				case "Materialized View Indexes":
					// VISIBILITY is added only from 110000.
					if (serverVersion >= 110000)
					{
						return string.Format("SELECT\r\n  i.TABLE_NAME, i.INDEX_NAME, i.INDEX_TYPE, i.UNIQUENESS, i.VISIBILITY, i.TABLESPACE_NAME, i.PARTITIONED, i.COMPRESSION, i.PREFIX_LENGTH, \r\n  i.STATUS, i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents,\r\n  i.pct_increase, i.freelists, i.freelist_groups, i.buffer_pool, i.LOGGING, i.DEGREE, i.INSTANCES,\r\n  c.CONSTRAINT_TYPE, c.STATUS, c.VALIDATED, c.DEFERRABLE, c.DEFERRED, c.RELY, c.BAD, c.GENERATED, c.last_change,\r\n  i.PARAMETERS, i.ITYP_OWNER, i.ITYP_NAME\r\nFROM\r\n  (SELECT owner, MVIEW_NAME FROM DBA_MVIEWS v\r\n   WHERE \r\n    v.owner = '{0}'\r\n    AND v.MVIEW_NAME NOT LIKE 'BIN$%'\r\n    AND v.MVIEW_NAME NOT LIKE 'MLOG$_BIN$%'\r\n    AND v.MVIEW_NAME != '_NEXT_OBJECT'\r\n    AND v.MVIEW_NAME != '_default_auditing_options_'\r\n    ) vw,\r\n  dba_indexes i\r\n  LEFT JOIN dba_constraints c ON i.owner = c.owner AND i.TABLE_NAME = c.TABLE_NAME AND i.INDEX_NAME = c.CONSTRAINT_NAME\r\nWHERE\r\n  vw.owner = i.table_owner\r\n  AND i.owner = i.table_owner\r\n  AND vw.MVIEW_NAME = i.table_name\r\n  AND i.index_name NOT LIKE 'BIN$%'\r\nORDER BY \r\n  i.table_name, i.index_name", owner);
					}
					return string.Format("SELECT\r\n  i.TABLE_NAME, i.INDEX_NAME, i.INDEX_TYPE, i.UNIQUENESS, i.TABLESPACE_NAME, i.PARTITIONED, i.COMPRESSION, i.PREFIX_LENGTH, \r\n  i.STATUS, i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents,\r\n  i.pct_increase, i.freelists, i.freelist_groups, i.buffer_pool, i.LOGGING, i.DEGREE, i.INSTANCES,\r\n  c.CONSTRAINT_TYPE, c.STATUS, c.VALIDATED, c.DEFERRABLE, c.DEFERRED, c.RELY, c.BAD, c.GENERATED, c.last_change,\r\n  i.PARAMETERS, i.ITYP_OWNER, i.ITYP_NAME\r\nFROM\r\n  (SELECT owner, MVIEW_NAME FROM DBA_MVIEWS v\r\n   WHERE \r\n    v.owner = '{0}'\r\n    AND v.MVIEW_NAME NOT LIKE 'BIN$%'\r\n    AND v.MVIEW_NAME NOT LIKE 'MLOG$_BIN$%'\r\n    AND v.MVIEW_NAME != '_NEXT_OBJECT'\r\n    AND v.MVIEW_NAME != '_default_auditing_options_'\r\n    ) vw,\r\n  dba_indexes i\r\n  LEFT JOIN dba_constraints c ON i.owner = c.owner AND i.TABLE_NAME = c.TABLE_NAME AND i.INDEX_NAME = c.CONSTRAINT_NAME\r\nWHERE\r\n  vw.owner = i.table_owner\r\n  AND i.owner = i.table_owner\r\n  AND vw.MVIEW_NAME = i.table_name\r\n  AND i.index_name NOT LIKE 'BIN$%'\r\nORDER BY \r\n  i.table_name, i.index_name", owner);
				// Index columns for indexes on the owner's materialized views, matched by table
				// name and by index owner equal to the view owner, in key order.
				case "Index Columns of Materialized View":
					return string.Format("SELECT\r\n ind_c.table_name,\r\n ind_c.column_name,\r\n ind_c.index_name,\r\n ind_c.descend\r\nFROM dba_ind_columns ind_c\r\n  LEFT JOIN DBA_MVIEWS mv ON ind_c.table_name = mv.MVIEW_NAME\r\nWHERE mv.owner = '{0}' \r\n  AND mv.OWNER = ind_c.INDEX_OWNER\r\n  AND mv.MVIEW_NAME NOT LIKE 'BIN$%'\r\n  AND mv.MVIEW_NAME NOT LIKE 'MLOG$_BIN$%'\r\n  AND mv.MVIEW_NAME != '_NEXT_OBJECT'\r\n  AND mv.MVIEW_NAME != '_default_auditing_options_'\r\n  AND ind_c.index_name NOT LIKE 'BIN$%'\r\nORDER BY\r\n ind_c.table_name,\r\n ind_c.index_name,\r\n ind_c.column_position", owner);
				// primary is 'YES' when a log column is also a column of the master table's
				// primary key, found by name in dba_cons_columns. The REPLACE test keeps only
				// names without '$': for A$B, REPLACE gives AB, which differs, so that column is
				// dropped. The inner select of the P constraint name expects one row, as a table
				// has at most one primary key.
				case "Columns of Materialized View Log":
					return string.Format("SELECT\r\n  mvl.log_table,\r\n  tc.column_name,\r\n  tc.data_type,\r\n  CASE WHEN EXISTS (\r\n    SELECT 1 \r\n    FROM \r\n      dba_cons_columns\r\n    WHERE\r\n      column_name = tc.column_name\r\n      AND owner = '{0}'\r\n      AND table_name = mvl.master\r\n      AND constraint_name = (SELECT\r\n                               constraint_name\r\n                             FROM\r\n                               dba_constraints\r\n                              WHERE constraint_type = 'P'\r\n                              AND owner='{0}'\r\n                              AND table_name = mvl.master))\r\n    THEN 'YES' ELSE 'NO' END AS primary\r\nFROM (SELECT log_table, master FROM dba_mview_logs WHERE log_owner = '{0}') mvl,\r\n     (SELECT table_name, column_name, data_type FROM dba_tab_columns WHERE owner= '{0}'\r\n        AND column_name = REPLACE(column_name,'$','')) tc\r\nWHERE\r\n  mvl.log_table = tc.table_name\r\n  AND tc.table_name NOT LIKE 'BIN$%'\r\nORDER BY\r\n  tc.table_name,\r\n  tc.column_name", owner);
				// Columns of the owner's clusters in column_id order. The unqualified OWNER
				// resolves to dba_tab_cols, because the derived table tt only has object_name.
				case "Columns of Cluster":
					return string.Format("SELECT\r\n  c.TABLE_NAME, c.COLUMN_NAME, c.DATA_TYPE, c.CHAR_LENGTH, c.DATA_LENGTH, c.DATA_PRECISION, c.DATA_SCALE, c.CHAR_USED\r\nFROM\r\n  sys.dba_tab_cols c,\r\n  (SELECT object_name FROM sys.dba_objects WHERE object_type = 'CLUSTER' and owner = '{0}') tt\r\nWHERE\r\n  OWNER = '{0}'\r\n  AND c.table_name = tt.object_name\r\n  AND c.table_name NOT LIKE 'BIN$%'\r\nORDER BY\r\n  table_name,\r\n  column_id", owner);
				// Resolves each synonym's target to an OBJECT_TYPE by left join. A target that is
				// missing, or whose type is not in the list, gives null.
				case "Synonym Base Object Properties":
					return string.Format("SELECT s.SYNONYM_NAME, s.table_owner, s.table_name, t.OBJECT_TYPE\r\n  FROM dba_synonyms s\r\n  LEFT JOIN dba_objects t ON t.OWNER = s.TABLE_OWNER AND t.OBJECT_NAME = s.TABLE_NAME AND t.SUBOBJECT_NAME IS NULL\r\n   AND t.OBJECT_TYPE IN ('TABLE', 'VIEW', 'PACKAGE', 'FUNCTION', 'PROCEDURE', 'TYPE', 'SEQUENCE', 'SYNONYM', 'MATERIALIZED VIEW', 'JAVA SOURCE')\r\nWHERE\r\n  s.OWNER = '{0}'\r\n  AND s.SYNONYM_NAME not like 'BIN$%'\r\nORDER BY\r\n  s.SYNONYM_NAME", owner);
				// System privileges granted directly to users. The inner join to DBA_USERS leaves
				// out grants whose grantee is a role.
				case "Users System Privileges":
					return "SELECT p.GRANTEE as USERNAME, p.PRIVILEGE, p.ADMIN_OPTION\r\n  FROM DBA_SYS_PRIVS p\r\n  INNER JOIN DBA_USERS u ON u.USERNAME = p.GRANTEE\r\n  ORDER BY p.GRANTEE";
				// Object grants to users. The first half reads table-level grants with an empty
				// column_name, and the second half reads column grants labelled 'column'. Both
				// halves must keep the same seven columns in the same order, and the ORDER BY
				// sorts the combined rows.
				case "User Object Permissions":
					return "SELECT p.GRANTOR,\r\n      p.grantee,\r\n      p.privilege,\r\n      '' AS column_name,\r\n      p.table_name,\r\n      o.object_type,\r\n      p.grantable\r\n  FROM dba_tab_privs p \r\n  INNER JOIN dba_users u ON u.USERNAME = p.GRANTEE\r\n  INNER JOIN dba_objects o ON o.OWNER = p.OWNER AND o.OBJECT_NAME = p.table_name\r\n  WHERE o.object_type IN ('TABLE', 'VIEW', 'PACKAGE', 'FUNCTION', 'PROCEDURE', 'SEQUENCE', 'TYPE', 'SYNONYM', 'MATERIALIZED VIEW', 'JAVA SOURCE')\r\nUNION ALL\r\nSELECT p.GRANTOR,\r\n      p.grantee,\r\n      p.privilege,\r\n      p.column_name,\r\n      p.table_name,\r\n      'column' as object_type,\r\n      p.grantable\r\n  FROM dba_col_privs p\r\n  INNER JOIN dba_users u ON u.USERNAME = p.GRANTEE\r\nORDER BY GRANTOR, grantee, privilege, table_name, column_name";
				// Roles granted to users, with the admin and default flags, ordered by grantee.
				case "User Role Privileges":
					return "SELECT GRANTEE, GRANTED_ROLE, ADMIN_OPTION, DEFAULT_ROLE FROM DBA_ROLE_PRIVS JOIN dba_users ON DBA_ROLE_PRIVS.GRANTEE = dba_users.USERNAME ORDER BY GRANTEE";
				// System privileges whose grantee is a role, returned under the column name ROLE.
				case "Roles System Privileges":
					return "SELECT p.GRANTEE as ROLE, p.PRIVILEGE, p.ADMIN_OPTION\r\n  FROM DBA_SYS_PRIVS p\r\n  INNER JOIN DBA_ROLES r ON r.ROLE = p.GRANTEE\r\n  ORDER BY p.GRANTEE";
				// Same union as the user object grants, limited to grantees found in DBA_ROLES.
				case "Role Object Permissions":
					return "SELECT p.GRANTOR,\r\n      p.grantee,\r\n      p.privilege,\r\n      '' AS column_name,\r\n      p.table_name,\r\n      o.object_type,\r\n      p.grantable\r\n  FROM dba_tab_privs p \r\n  INNER JOIN dba_roles r ON r.ROLE = p.GRANTEE\r\n  INNER JOIN dba_objects o ON o.OWNER = p.OWNER AND o.OBJECT_NAME = p.table_name\r\n  WHERE o.object_type IN ('TABLE', 'VIEW', 'PACKAGE', 'FUNCTION', 'PROCEDURE', 'SEQUENCE', 'TYPE', 'SYNONYM', 'MATERIALIZED VIEW', 'JAVA SOURCE')\r\nUNION ALL\r\nSELECT p.GRANTOR,\r\n      p.grantee,\r\n      p.privilege,\r\n      p.column_name,\r\n      p.table_name,\r\n      'column' as object_type,\r\n      p.grantable\r\n  FROM dba_col_privs p\r\n  INNER JOIN DBA_ROLES r ON r.ROLE = p.GRANTEE\r\nORDER BY GRANTOR, grantee, privilege, table_name, column_name";
				// Roles granted to other roles, ordered by the receiving role.
				case "Role Roles Privileges":
					return "SELECT GRANTEE, GRANTED_ROLE, ADMIN_OPTION, DEFAULT_ROLE \r\n  FROM DBA_ROLE_PRIVS JOIN dba_roles ON DBA_ROLE_PRIVS.GRANTEE = dba_roles.ROLE\r\n  ORDER BY GRANTEE";
				// Roles granted to users, ordered by granted role rather than by grantee.
				case "Role User Privileges":
					return "SELECT GRANTEE, GRANTED_ROLE\r\n  FROM DBA_ROLE_PRIVS JOIN dba_users ON DBA_ROLE_PRIVS.GRANTEE = dba_users.USERNAME\r\n  ORDER BY GRANTED_ROLE";
				// The query text comes from DependencyQueries.DbaDependenciesQuery and is
				// formatted here with the escaped owner as argument 0.
				case "Dependencies":
					return string.Format(DependencyQueries.DbaDependenciesQuery, owner);
				// Every profile resource row for every profile, ordered by profile and not
				// filtered by owner.
				case "Profile Resources":
					return "SELECT * FROM dba_profiles ORDER BY profile";
				// Attribute-clustering settings of the owner's tables, including load,
				// data-movement and zone-map options.
				case "AttributeClustered":
					return string.Format("SELECT t.owner, t.table_name, t.clustering_type, t.on_load, t.on_datamovement, t.with_zonemap FROM DBA_CLUSTERING_TABLES t\r\nWHERE t.owner = '{0}' ORDER BY t.table_name", owner);
				// Clustering keys of the owner's tables, ordered by group and then by position
				// within each group.
				case "AttributeClusteredOrders":
					return string.Format("SELECT t.owner, t.table_name, t.detail_owner, t.detail_name, t.detail_column, t.groupid, t.position FROM DBA_CLUSTERING_KEYS t\r\nWHERE t.owner = '{0}' ORDER BY t.table_name, t.groupid, t.position", owner);
				// Clustering dimensions joined to their join columns where the join's second table
				// is the dimension itself.
				case "AttributeClusteredJoins":
					return string.Format("SELECT d.owner, d.table_name, d.dimension_owner, d.dimension_name, j.tab1_owner, j.tab1_name, j.tab1_column, j.tab2_owner, j.tab2_name, j.tab2_column\r\nFROM DBA_CLUSTERING_DIMENSIONS d JOIN DBA_CLUSTERING_JOINS j ON (d.owner = j.owner AND d.table_name = j.table_name AND d.dimension_owner = j.tab2_owner AND d.dimension_name = j.tab2_name)\r\nWHERE d.owner = '{0}' ORDER BY d.table_name", owner);
				// Hierarchical walk: START WITH picks the owner's nested tables, and CONNECT BY
				// follows each child whose parent is the previous row's table within the same
				// owner, so a nested table two levels down is reached through its parent.
				case "NestedTables":
					return string.Format("SELECT \r\n      nt.TABLE_NAME,\r\n      nt.PARENT_TABLE_NAME\r\n    FROM DBA_NESTED_TABLES nt\r\n    START WITH nt.OWNER = '{0}'\r\n    CONNECT BY nt.PARENT_TABLE_NAME = PRIOR nt.TABLE_NAME AND nt.OWNER = PRIOR nt.OWNER\r\n    ORDER BY nt.PARENT_TABLE_NAME", owner);
				// Same hierarchy, left-joined to dba_tab_cols on the parent column, so rows sort
				// by parent table and then by that column's position. A parent column that is not
				// found gives nulls in the sort keys.
				case "Nested Table Columns":
					return string.Format("SELECT \r\n      nt.PARENT_TABLE_NAME,\r\n      nt.PARENT_TABLE_COLUMN,\r\n      nt.TABLE_NAME,\r\n      nt.STORAGE_SPEC,\r\n      nt.RETURN_TYPE\r\n    FROM (\r\n      SELECT \r\n        nt.PARENT_TABLE_NAME,\r\n        nt.PARENT_TABLE_COLUMN,\r\n        nt.TABLE_NAME,\r\n        nt.STORAGE_SPEC,\r\n        nt.RETURN_TYPE,\r\n        nt.OWNER\r\n      FROM DBA_NESTED_TABLES nt\r\n      START WITH nt.OWNER = '{0}'\r\n      CONNECT BY nt.PARENT_TABLE_NAME = PRIOR nt.TABLE_NAME AND nt.OWNER = PRIOR nt.OWNER\r\n    ) nt\r\n    LEFT JOIN dba_tab_cols cols ON nt.OWNER = cols.OWNER AND nt.PARENT_TABLE_NAME = cols.table_name AND nt.PARENT_TABLE_COLUMN = cols.column_name\r\n    ORDER BY \r\n      cols.table_name,\r\n      cols.column_id,\r\n      cols.column_name", owner);
				// An unknown or differently spelled label returns string.Empty rather than
				// throwing.
				default:
					return string.Empty;
			}
		}
	}
}
