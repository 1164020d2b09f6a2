/*
 * Builds the Oracle data-dictionary SQL text for one category of schema objects or details.
 * GetObjectQuery picks the case whose label matches the requested category. Inside a case it tests
 * server-version thresholds from highest to lowest and returns the first query whose threshold the
 * version reaches; older branches drop columns and filters that newer dictionaries offer. The
 * schema name is quote-escaped once before the switch and substituted for {0}, and the container
 * id is substituted for {1} in the branches that filter comments by ORIGIN_CON_ID. Most queries
 * read the USER_* views, so they describe the objects of the account that runs them, and most skip
 * names that begin with BIN$. An unknown category yields an empty string.
 */
namespace App.Oracle.Metadata
{
    internal static partial class DictionaryQueries
    {
        /// <summary>
        /// Returns SQL text and executes nothing. objectType is compared with the case labels by C#
        /// string switch semantics, which are ordinal and case-sensitive, so a caller's string must
        /// match a label exactly, including its spaces and spelling. serverVersion is only compared
        /// with integer thresholds inside each case. schemaName fills every {0} and containerId
        /// fills every {1}; arguments with no matching placeholder are ignored by string.Format.
        /// The method reads no fields and keeps no state, so it can be called in any order and as
        /// often as needed.
        /// </summary>
        private static string GetObjectQuery(string objectType, int serverVersion, string schemaName, int? containerId)
        {
            // Escaping happens once, before the switch, so every branch that embeds '{0}' receives
            // the same escaped value. A null schemaName skips this step, and string.Format then
            // writes nothing in its place.
            if (schemaName != null)
            {
                // Doubling each single quote keeps the name inside the quoted literals such as
                // owner = '{0}'. For example, A'B becomes A''B, which the SQL parser reads back as
                // the single value A'B rather than ending the literal early.
                schemaName = schemaName.Replace("'", "''");
            }

            // Every case ends in a return, so no case falls through to the next. Each query passed
            // to string.Format is a composite format string, so a literal brace added to any of
            // them would have to be written doubled. The few queries returned as plain strings
            // carry no placeholders, ignore the schema name and keep braces literal.
            switch (objectType)
            {
                // Tables of the current user. Relational tables from user_tables and object tables
                // from user_object_tables are merged by UNION ALL into t. The two SELECT lists
                // must keep the same column count and order, so each column that one side lacks is
                // supplied there as NULL or as a constant such as 'NO' or 'DEFAULT'. t is then
                // matched by name to its user_objects row to get created and last_ddl_time.
                case "Table":
                    // The thresholds are tested in descending order and the first one met wins.
                    // For example, serverVersion 111500 fails this test and the 112000 test and
                    // returns the 111000 query, while any value of 121020 or more returns the next
                    // line.
                    if (serverVersion >= 121020)
                    {
                        // Newest form. It adds clustering, which is the constant 'NO' for object
                        // tables, and limits the comment join to ORIGIN_CON_ID = {1}, so
                        // containerId needs a value here. The LEFT JOINs follow a comma join and
                        // bind to user_objects o alone, which is why their ON clauses name
                        // o.object_name and not t. In LIKE the underscore matches any one
                        // character, so 'MLOG$_BIN$%' excludes MLOG$, then one character, then
                        // BIN$.
                        return string.Format("SELECT \r\n  t.*,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  c.comments,\r\n  f.flashback_archive_name\r\nFROM\r\n  (SELECT\r\n    table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, null AS object_id_type, null AS table_type_owner, null AS table_type, temporary, logging, secondary,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, read_only, status, backed_up, row_movement, result_cache, duration, nested, clustering\r\n  FROM user_tables\r\n  UNION ALL\r\n  SELECT\r\n    table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, object_id_type, table_type_owner, table_type, temporary, logging, secondary,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, 'NO' AS read_only, status, backed_up, row_movement, 'DEFAULT' AS result_cache, duration, nested, 'NO' AS clustering\r\n  FROM user_object_tables\r\n  ) t,\r\n  user_objects o\r\n  LEFT JOIN user_tab_comments c ON o.object_name = c.table_name AND c.table_type = 'TABLE' AND c.ORIGIN_CON_ID = {1}\r\n  LEFT JOIN user_flashback_archive_tables f ON o.object_name = f.table_name\r\nWHERE\r\n  o.object_type = 'TABLE'\r\n  AND o.object_name = t.table_name\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.secondary = 'N'\r\nORDER BY\r\n  t.table_name", schemaName, containerId);
                    }
                    // Reached only when serverVersion is below 121020, so this branch never adds
                    // the ORIGIN_CON_ID condition and does not use containerId.
                    if (serverVersion >= 112000)
                    {
                        // Same as the branch above, minus clustering and the ORIGIN_CON_ID
                        // condition. result_cache is still read from user_tables and is given as
                        // 'DEFAULT' for object tables. Rows whose iot_name is set, or that are
                        // nested or secondary, are filtered out exactly as above.
                        return string.Format("SELECT \r\n  t.*,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  c.comments,\r\n  f.flashback_archive_name\r\nFROM\r\n  (SELECT\r\n    table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, null AS object_id_type, null AS table_type_owner, null AS table_type, temporary, logging, secondary,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, read_only, status, backed_up, row_movement, result_cache, duration, nested\r\n  FROM user_tables\r\n  UNION ALL\r\n  SELECT\r\n    table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, object_id_type, table_type_owner, table_type, temporary, logging, secondary,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, 'NO' AS read_only, status, backed_up, row_movement, 'DEFAULT' AS result_cache, duration, nested\r\n  FROM user_object_tables\r\n  ) t,\r\n  user_objects o\r\n  LEFT JOIN user_tab_comments c ON o.object_name = c.table_name AND c.table_type = 'TABLE'\r\n  LEFT JOIN user_flashback_archive_tables f ON o.object_name = f.table_name\r\nWHERE\r\n  o.object_type = 'TABLE'\r\n  AND o.object_name = t.table_name\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.secondary = 'N'\r\nORDER BY\r\n  t.table_name", schemaName);
                    }
                    if (serverVersion >= 111000)
                    {
                        // Drops result_cache but keeps read_only, status and secondary inside t,
                        // plus the flashback archive name. That name comes from a LEFT JOIN on o,
                        // so a table without an archive returns NULL there. t.* already carries
                        // status, so o.status is not selected in these three branches; selecting
                        // it too would give two status columns.
                        return string.Format("SELECT \r\n  t.*,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  c.comments,\r\n  f.flashback_archive_name\r\nFROM\r\n  (SELECT\r\n    table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, null AS object_id_type, null AS table_type_owner, null AS table_type, temporary, logging, secondary,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, read_only, status, backed_up, row_movement, duration, nested\r\n  FROM user_tables\r\n  UNION ALL\r\n  SELECT\r\n    table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, object_id_type, table_type_owner, table_type, temporary, logging, secondary,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, 'NO' AS read_only, status, backed_up, row_movement, duration, nested\r\n  FROM user_object_tables\r\n  ) t,\r\n  user_objects o\r\n  LEFT JOIN user_tab_comments c ON o.object_name = c.table_name AND c.table_type = 'TABLE'\r\n  LEFT JOIN user_flashback_archive_tables f ON o.object_name = f.table_name\r\nWHERE\r\n  o.object_type = 'TABLE'\r\n  AND o.object_name = t.table_name\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.secondary = 'N'\r\nORDER BY\r\n  t.table_name", schemaName);
                    }
                    // Below 111000 there is no flashback archive join, and status no longer comes
                    // from the table view.
                    if (serverVersion >= 100000)
                    {
                        // status is read as o.status from user_objects instead of from t.
                        // secondary moves to the end of both union halves and is still filtered to
                        // 'N'. read_only is not selected, so object tables need no 'NO' constant
                        // for it here.
                        return string.Format("SELECT \r\n  t.*,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  o.status,\r\n  c.comments\r\nFROM\r\n  (SELECT\r\n    table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, null AS object_id_type, null AS table_type_owner, null AS table_type, temporary, logging,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, backed_up, row_movement, duration, nested, secondary\r\n  FROM user_tables\r\n  UNION ALL\r\n  SELECT\r\n    table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, object_id_type, table_type_owner, table_type, temporary, logging,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, backed_up, row_movement, duration, nested, secondary\r\n  FROM user_object_tables\r\n  ) t,\r\n  user_objects o\r\n  LEFT JOIN user_tab_comments c ON o.object_name = c.table_name AND c.table_type = 'TABLE'\r\nWHERE\r\n  o.object_type = 'TABLE'\r\n  AND o.object_name = t.table_name\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.secondary = 'N'\r\nORDER BY\r\n  t.table_name", schemaName);
                    }
                    if (serverVersion >= 92060)
                    {
                        // Same shape as the previous branch without the secondary column or the
                        // secondary = 'N' filter, so on these servers secondary tables are not
                        // excluded by this query.
                        return string.Format("SELECT \r\n  t.*,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  o.status,\r\n  c.comments\r\nFROM\r\n  (SELECT\r\n    table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, null AS object_id_type, null AS table_type_owner, null AS table_type, temporary, logging,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, backed_up, row_movement, duration, nested\r\n  FROM user_tables\r\n  UNION ALL\r\n  SELECT\r\n    table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, object_id_type, table_type_owner, table_type, temporary, logging,\r\n    cluster_name, CLUSTER_OWNER, partitioned, compression, backed_up, row_movement, duration, nested\r\n  FROM user_object_tables\r\n  ) t,\r\n  user_objects o\r\n  LEFT JOIN user_tab_comments c ON o.object_name = c.table_name AND c.table_type = 'TABLE'\r\nWHERE\r\n  o.object_type = 'TABLE'\r\n  AND o.object_name = t.table_name\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\nORDER BY\r\n  t.table_name", schemaName);
                    }
                    // Oldest form. It lists the output columns explicitly instead of using t.*,
                    // and neither union half selects compression. Across all six table branches
                    // the set and order of result columns differ, so anything that reads this
                    // result has to go by column name for the columns a given version provides.
                    return string.Format("SELECT \r\n  t.TABLE_NAME, t.TABLESPACE_NAME, t.IOT_NAME, t.PCT_FREE, t.PCT_USED,\r\n  t.INI_TRANS, t.MAX_TRANS, t.INITIAL_EXTENT, t.NEXT_EXTENT, t.MIN_EXTENTS, t.MAX_EXTENTS, \r\n  t.PCT_INCREASE, t.FREELISTS, t.FREELIST_GROUPS, t.BUFFER_POOL, DEGREE, INSTANCES, CACHE,\r\n  t.IOT_TYPE, t.object_id_type, t.table_type_owner, t.table_type, t.TEMPORARY,\r\n  t.LOGGING, t.CLUSTER_NAME, t.CLUSTER_OWNER, t.PARTITIONED, t.BACKED_UP, t.ROW_MOVEMENT,\r\n  t.DURATION, t.NESTED, o.created, o.last_ddl_time, o.STATUS, c.comments\r\nFROM\r\n  (SELECT\r\n    table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, null AS object_id_type, null AS table_type_owner, null AS table_type, temporary, logging,\r\n    cluster_name, CLUSTER_OWNER, partitioned, backed_up, row_movement, duration, nested\r\n  FROM user_tables\r\n  UNION ALL\r\n  SELECT\r\n    table_name, TABLESPACE_NAME, iot_name,\r\n    pct_free, PCT_USED, ini_trans, max_trans, initial_extent, next_extent, min_extents,\r\n    max_extents, pct_increase, freelists, freelist_groups, buffer_pool, DEGREE, INSTANCES, CACHE,\r\n    iot_type, object_id_type, table_type_owner, table_type, temporary, logging,\r\n    cluster_name, CLUSTER_OWNER, partitioned, backed_up, row_movement, duration, nested\r\n  FROM user_object_tables\r\n  ) t,\r\n  user_objects o\r\n  LEFT JOIN user_tab_comments c ON o.object_name = c.table_name AND c.table_type = 'TABLE'\r\nWHERE\r\n  o.object_type = 'TABLE'\r\n  AND o.object_name = t.table_name\r\n  AND t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\nORDER BY\r\n  t.table_name", schemaName);

                // Views with their status, timestamps and definition text. Each view also gets any
                // constraint of type V or O defined on it and its VIEW comment. Both extra sources
                // use (+) outer joins, so a view with neither still appears once with NULLs there,
                // while a view with several matching constraints appears once per constraint.
                case "View":
                    if (serverVersion >= 121020)
                    {
                        // Differs from the next branch only by ORIGIN_CON_ID = {1} inside the
                        // comment subquery, so containerId must be supplied for servers at or
                        // above 121020.
                        return string.Format("SELECT o.object_name, o.status, o.created, o.last_ddl_time,\r\n  v.EDITIONING_VIEW, v.OID_TEXT, v.TYPE_TEXT, v.VIEW_TYPE,\r\n  v.VIEW_TYPE_OWNER, v.TEXT, c.constraint_name, c.generated, vc.COMMENTS\r\nFROM\r\n  user_views v,\r\n  user_objects o,\r\n  (SELECT table_name, constraint_name, generated FROM user_constraints WHERE constraint_type IN ('V', 'O')) c,\r\n  (SELECT table_name, COMMENTS FROM user_tab_comments WHERE table_type = 'VIEW' AND ORIGIN_CON_ID = {1}) vc\r\nWHERE\r\n  o.object_type = 'VIEW' AND o.object_name = v.view_name\r\n  AND v.view_name = c.table_name(+)\r\n  AND v.view_name = vc.table_name(+)\r\n  AND v.VIEW_NAME NOT LIKE 'BIN$%' \r\nORDER BY\r\n  o.object_name", schemaName, containerId);
                    }
                    if (serverVersion >= 111000)
                    {
                        // Selects EDITIONING_VIEW, which the fallback below lacks; otherwise the
                        // joins and filters are the same.
                        return string.Format("SELECT o.object_name, o.status, o.created, o.last_ddl_time,\r\n  v.EDITIONING_VIEW, v.OID_TEXT, v.TYPE_TEXT, v.VIEW_TYPE,\r\n  v.VIEW_TYPE_OWNER, v.TEXT, c.constraint_name, c.generated, vc.COMMENTS\r\nFROM\r\n  user_views v,\r\n  user_objects o,\r\n  (SELECT table_name, constraint_name, generated FROM user_constraints WHERE constraint_type IN ('V', 'O')) c,\r\n  (SELECT table_name, COMMENTS FROM user_tab_comments WHERE table_type = 'VIEW') vc\r\nWHERE\r\n  o.object_type = 'VIEW' AND o.object_name = v.view_name\r\n  AND v.view_name = c.table_name(+)\r\n  AND v.view_name = vc.table_name(+)\r\n  AND v.VIEW_NAME NOT LIKE 'BIN$%' \r\nORDER BY\r\n  o.object_name", schemaName);
                    }
                    // Fallback for servers below 111000. The column list starts at OID_TEXT, so
                    // code that reads the newer result by position would be off by one column
                    // here.
                    return string.Format("SELECT o.object_name, o.status, o.created, o.last_ddl_time,\r\n  v.OID_TEXT, v.TYPE_TEXT, v.VIEW_TYPE, v.VIEW_TYPE_OWNER, v.TEXT, c.constraint_name, c.generated, vc.COMMENTS\r\nFROM\r\n  user_views v,\r\n  user_objects o,\r\n  (SELECT table_name, constraint_name, generated FROM user_constraints WHERE constraint_type IN ('V', 'O')) c,\r\n  (SELECT table_name, COMMENTS FROM user_tab_comments WHERE table_type = 'VIEW') vc\r\nWHERE\r\n  o.object_type = 'VIEW' AND o.object_name = v.view_name\r\n  AND v.view_name = c.table_name(+)\r\n  AND v.view_name = vc.table_name(+)\r\n  AND v.VIEW_NAME NOT LIKE 'BIN$%' \r\nORDER BY\r\n  o.object_name", schemaName);

                case "Package":
                    // Package specifications come from user_objects, and each is paired with a
                    // PACKAGE BODY row of the same name through a (+) outer join. A package
                    // without a body therefore still appears, with NULL in all four body columns.
                    // Only the specification name is tested against BIN$.
                    return string.Format("SELECT p.object_name, p.status, p.created, p.last_ddl_time,\r\n  b.object_name AS body, b.STATUS AS body_status, b.created AS body_created, b.last_ddl_time AS body_last_ddl_time\r\n  FROM user_objects p, (SELECT object_name, status, created, last_ddl_time FROM user_objects WHERE object_type = 'PACKAGE BODY') b\r\n  WHERE p.object_type = 'PACKAGE' AND p.object_name = b.object_name (+) AND p.OBJECT_NAME NOT LIKE 'BIN$%'\r\n  ORDER BY p.object_name", schemaName);

                case "Function":
                    // Standalone functions. The GROUP BY lists every selected column, so it
                    // behaves like DISTINCT: identical rows collapse into one and other rows are
                    // unchanged.
                    return string.Format("SELECT o.object_name, o.status, o.created, o.last_ddl_time\r\n  FROM user_objects o\r\n  WHERE o.object_type = 'FUNCTION' AND o.OBJECT_NAME NOT LIKE 'BIN$%'\r\n  GROUP BY o.object_name, o.status, o.created, o.last_ddl_time\r\n  ORDER BY o.object_name", schemaName);

                case "Procedure":
                    // Mirrors the Function query with object_type 'PROCEDURE'. Duplicates are
                    // collapsed the same way by the GROUP BY over all selected columns.
                    return string.Format("SELECT o.object_name, o.status, o.created, o.last_ddl_time\r\n  FROM user_objects o\r\n  WHERE o.object_type = 'PROCEDURE' AND o.OBJECT_NAME NOT LIKE 'BIN$%'\r\n  GROUP BY o.object_name, o.status, o.created, o.last_ddl_time\r\n  ORDER BY o.object_name", schemaName);

                case "Trigger":
                    // Triggers with type, base object, event, referencing names, WHEN clause, body
                    // and description, matched to user_objects by name for timestamps. Both joins
                    // are inner, so a trigger is returned only when it appears in user_objects as
                    // a TRIGGER and in user_triggers.
                    return string.Format("SELECT\r\n  t.TRIGGER_NAME, t.TRIGGER_TYPE, t.BASE_OBJECT_TYPE, t.TABLE_OWNER, t.TABLE_NAME, t.TRIGGER_BODY, t.TRIGGERING_EVENT, t.REFERENCING_NAMES, t.WHEN_CLAUSE, t.STATUS, t.DESCRIPTION, t.ACTION_TYPE, o.created, o.last_ddl_time\r\nFROM\r\n  user_objects o,\r\n  user_triggers t\r\nWHERE o.object_type = 'TRIGGER'\r\n  AND o.object_name = t.trigger_name\r\n  AND t.trigger_name NOT LIKE 'BIN$%'\r\nORDER BY t.trigger_name", schemaName);

                case "ArrayType":
                    // VARYING ARRAY collection types with their element type, length, precision,
                    // scale and upper bound. subobject_name IS NULL limits user_objects to whole
                    // objects, so each type matches one object row. There is no ORDER BY, so rows
                    // arrive in whatever order the database returns them.
                    return string.Format("SELECT t.type_name, o.status, o.created, o.last_ddl_time,\r\n  t.elem_type_mod, t.elem_type_owner, t.elem_type_name,\r\n  t.length, t.precision, t.scale, t.upper_bound\r\n  FROM user_objects o\r\n  INNER JOIN user_coll_types t ON o.OBJECT_NAME = t.TYPE_NAME AND t.coll_type = 'VARYING ARRAY' AND o.subobject_name IS NULL\r\n  WHERE t.TYPE_NAME NOT LIKE 'BIN$%'", schemaName);

                case "TableType":
                    // Same query as ArrayType with coll_type = 'TABLE', so nested-table collection
                    // types are returned instead. This one is also unordered.
                    return string.Format("SELECT t.type_name, o.status, o.created, o.last_ddl_time,\r\n  t.elem_type_mod, t.elem_type_owner, t.elem_type_name,\r\n  t.length, t.precision, t.scale, t.upper_bound\r\n  FROM user_objects o\r\n  INNER JOIN user_coll_types t ON o.OBJECT_NAME = t.TYPE_NAME AND t.coll_type = 'TABLE' AND o.subobject_name IS NULL\r\n  WHERE t.TYPE_NAME NOT LIKE 'BIN$%'", schemaName);

                case "ObjectType":
                    // Types whose typecode is OBJECT. They are inner-joined to their TYPE row in
                    // user_objects and left-joined to a TYPE BODY row of the same name, so a type
                    // without a body returns NULL in the four body columns. Sorted by type name.
                    return string.Format("SELECT t.type_name, o.status, o.created, o.last_ddl_time, b.OBJECT_NAME as body,\r\n  b.STATUS as body_status, b.CREATED AS body_created, b.LAST_DDL_TIME AS body_last_ddl_time\r\n  FROM user_types t\r\n  INNER JOIN user_objects o ON object_type = 'TYPE' AND subobject_name IS NULL AND t.type_name = o.object_name \r\n  LEFT JOIN user_objects b ON b.OBJECT_TYPE = 'TYPE BODY' AND t.type_name = b.object_name\r\n  WHERE t.typecode = 'OBJECT' AND t.TYPE_NAME NOT LIKE 'BIN$%'\r\n  ORDER BY t.type_name", schemaName);

                // Materialized views start from user_objects rows typed MATERIALIZED VIEW or
                // UNDEFINED. These are left-joined by name to user_mviews, to the table of the
                // same name in user_tables, to user_snapshots, and on newer servers to the
                // comments. The BIN$ test reads v.mview_name, and a NULL from an unmatched LEFT
                // JOIN fails NOT LIKE, so only objects that have a user_mviews row pass the WHERE.
                case "MaterializedView":
                    if (serverVersion >= 111000)
                    {
                        // Selects chosen table and snapshot columns, READ_ONLY and COMPRESSION
                        // from user_tables, and every user_mviews column through v.*.
                        // s.REFRESH_METHOD is renamed refresh_type so it stays apart from the
                        // REFRESH_METHOD column that v contributes.
                        return string.Format("SELECT\r\n  o.object_name,\r\n  o.status,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  v.QUERY,\r\n  t.IOT_TYPE,\r\n  v.BUILD_MODE,\r\n  t.TEMPORARY,\r\n  t.DURATION,\r\n  t.CLUSTER_NAME,\r\n  t.CLUSTER_OWNER,\r\n  t.COMPRESSION,\r\n  t.TABLESPACE_NAME,\r\n  t.pct_free,\r\n  t.PCT_USED,\r\n  t.ini_trans,\r\n  t.max_trans,\r\n  t.initial_extent,\r\n  t.next_extent,\r\n  t.min_extents,\r\n  t.max_extents,\r\n  t.pct_increase,\r\n  t.freelists,\r\n  t.freelist_groups,\r\n  t.buffer_pool,\r\n  t.DEGREE,\r\n  t.INSTANCES,\r\n  t.CACHE,\r\n  t.LOGGING,\r\n  s.ERROR,\r\n  t.READ_ONLY,\r\n  s.MASTER_ROLLBACK_SEG,\r\n  s.NEXT,\r\n  t.PARTITIONED,\r\n  s.REFRESH_METHOD AS refresh_type,\r\n  s.START_WITH,\r\n  t.ROW_MOVEMENT,\r\n  v.*,\r\n  mvc.COMMENTS\r\nFROM \r\n  user_objects o\r\n  LEFT JOIN user_mviews v ON o.object_name = v.mview_name\r\n  LEFT JOIN user_tables t ON o.object_name = t.TABLE_NAME\r\n  LEFT JOIN user_snapshots s ON o.object_name = s.name\r\n  LEFT JOIN user_MVIEW_COMMENTS mvc ON o.object_name = mvc.MVIEW_NAME\r\nWHERE\r\n  (o.object_type = 'MATERIALIZED VIEW' OR o.object_type = 'UNDEFINED') \r\n  AND v.mview_name not like 'BIN$%'  \r\nORDER BY\r\n  o.object_name", schemaName);
                    }
                    // The middle range, 101000 up to but not including 111000, names the
                    // user_mviews columns one by one instead of using v.*.
                    if (serverVersion >= 101000)
                    {
                        // Omits READ_ONLY and takes refresh, staleness and rewrite details from v
                        // by name. refresh_type again separates the user_snapshots value from
                        // v.REFRESH_METHOD in the same row.
                        return string.Format("SELECT\r\n  o.object_name,\r\n  o.status,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  v.QUERY,\r\n  t.IOT_TYPE,\r\n  v.BUILD_MODE,\r\n  t.TEMPORARY,\r\n  t.DURATION,\r\n  t.CLUSTER_NAME,\r\n  t.CLUSTER_OWNER,\r\n  t.COMPRESSION,\r\n  t.TABLESPACE_NAME,\r\n  t.pct_free,\r\n  t.PCT_USED,\r\n  t.ini_trans,\r\n  t.max_trans,\r\n  t.initial_extent,\r\n  t.next_extent,\r\n  t.min_extents,\r\n  t.max_extents,\r\n  t.pct_increase,\r\n  t.freelists,\r\n  t.freelist_groups,\r\n  t.buffer_pool,\r\n  t.DEGREE,\r\n  t.INSTANCES,\r\n  t.CACHE,\r\n  t.LOGGING,\r\n  s.ERROR,\r\n  v.FAST_REFRESHABLE,\r\n  v.LAST_REFRESH_DATE,\r\n  v.LAST_REFRESH_TYPE,\r\n  s.MASTER_ROLLBACK_SEG,\r\n  s.NEXT,\r\n  t.PARTITIONED,\r\n  v.UNKNOWN_PREBUILT,\r\n  v.REFRESH_METHOD,\r\n  v.REFRESH_MODE,\r\n  s.REFRESH_METHOD AS refresh_type,\r\n  s.START_WITH,\r\n  v.REWRITE_CAPABILITY,\r\n  v.REWRITE_ENABLED,\r\n  v.STALE_SINCE,\r\n  t.ROW_MOVEMENT,\r\n  v.STALENESS,\r\n  v.UPDATABLE,\r\n  v.UPDATE_LOG,\r\n  v.USE_NO_INDEX,\r\n  mvc.COMMENTS\r\nFROM \r\n  user_objects o\r\n  LEFT JOIN user_mviews v ON o.object_name = v.mview_name\r\n  LEFT JOIN user_tables t ON o.object_name = t.TABLE_NAME\r\n  LEFT JOIN user_snapshots s ON o.object_name = s.name\r\n  LEFT JOIN user_MVIEW_COMMENTS mvc ON o.object_name = mvc.MVIEW_NAME\r\nWHERE\r\n  (o.object_type = 'MATERIALIZED VIEW' OR o.object_type = 'UNDEFINED') \r\n  AND v.mview_name not like 'BIN$%'  \r\nORDER BY\r\n  o.object_name", schemaName);
                    }
                    // Oldest form. It takes v.* and t.* wholesale with five snapshot columns and
                    // has no comments join. Because t.* includes every user_tables column, the
                    // result layout depends on the server's user_tables definition.
                    return string.Format("SELECT\r\n  o.object_name,\r\n  o.status,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  v.*,\r\n  t.*,\r\n  s.ERROR,\r\n  s.MASTER_ROLLBACK_SEG,\r\n  s.NEXT,\r\n  s.REFRESH_METHOD AS refresh_type,\r\n  s.START_WITH\r\nFROM \r\n  user_objects o\r\n  LEFT JOIN user_mviews v ON o.object_name = v.mview_name\r\n  LEFT JOIN user_tables t ON o.object_name = t.TABLE_NAME\r\n  LEFT JOIN user_snapshots s ON o.object_name = s.name\r\nWHERE\r\n  (o.object_type = 'MATERIALIZED VIEW' OR o.object_type = 'UNDEFINED') \r\n  AND v.mview_name not like 'BIN$%'  \r\nORDER BY\r\n  o.object_name", schemaName);

                case "MaterializedViewLog":
                    // Materialized view logs whose LOG_OWNER equals the escaped schema name,
                    // skipping logs whose master table name starts with BIN$. Each log is matched
                    // on log_table to user_all_tables for storage settings and to user_objects
                    // rows of type TABLE for status and timestamps. Both joins are inner, so a log
                    // whose table is missing from either source is dropped. Every log column
                    // follows through l.*.
                    return string.Format("SELECT\r\n  o.object_name,\r\n  o.status,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  t.INSTANCES,\r\n  t.LOGGING,\r\n  t.PARTITIONED,\r\n  t.CACHE,\r\n  t.TABLESPACE_NAME,\r\n  t.pct_free,\r\n  t.PCT_USED,\r\n  t.ini_trans,\r\n  t.max_trans,\r\n  t.initial_extent,\r\n  t.next_extent,\r\n  t.min_extents,\r\n  t.max_extents,\r\n  t.pct_increase,\r\n  t.freelists,\r\n  t.freelist_groups,\r\n  t.buffer_pool,\r\n  t.DEGREE,\r\n  l.*\r\nFROM (SELECT * FROM user_mview_logs WHERE LOG_OWNER = '{0}' AND master NOT LIKE 'BIN$%') l\r\n  INNER JOIN user_all_tables t \r\n    ON l.log_table = t.table_name\r\n  INNER JOIN (SELECT object_name, status, created, last_ddl_time FROM user_objects WHERE object_type = 'TABLE') o\r\n    ON l.log_table = o.object_name\r\nORDER BY\r\n  o.object_name", schemaName);

                case "Cluster":
                    // Clusters from user_objects, left-joined to their settings, hash expression,
                    // a summary of the tables stored in them, the object tables in them and the
                    // indexes on them. The t subquery groups user_tables by its selected columns,
                    // one row per distinct combination. NOT LIKE ' ' has no wildcard, so it only
                    // excludes a single-space name, and a NULL cluster name also fails it.
                    // Clusters with several table-setting combinations, object tables or indexes
                    // return several rows.
                    if (serverVersion >= 111000)
                    {
                        // Adds READ_ONLY to the grouped table summary. The GROUP BY must list
                        // exactly the columns of that subquery's SELECT, so both lists change
                        // together.
                        return string.Format("SELECT\r\n  c.cluster_name,\r\n  o.status,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  che.HASH_EXPRESSION,\r\n  c.CLUSTER_TYPE,\r\n  c.HASHKEYS,\r\n  c.SINGLE_TABLE,\r\n  c.KEY_SIZE,\r\n  c.FUNCTION,\r\n  c.DEGREE,\r\n  c.INSTANCES,\r\n  c.CACHE,\r\n  c.TABLESPACE_NAME,\r\n  C.PCT_FREE,\r\n  C.PCT_USED,\r\n  C.INI_TRANS,\r\n  C.MAX_TRANS,\r\n  C.INITIAL_EXTENT,\r\n  C.NEXT_EXTENT,\r\n  C.MIN_EXTENTS,\r\n  C.MAX_EXTENTS,\r\n  C.PCT_INCREASE,\r\n  C.FREELISTS,\r\n  C.FREELIST_GROUPS,\r\n  C.BUFFER_POOL,\r\n  C.DEPENDENCIES,\r\n  t.TEMPORARY,\r\n  t.DURATION,\r\n  t.READ_ONLY,\r\n  t.ROW_MOVEMENT, \r\n  ot.TABLE_TYPE,\r\n  ot.TABLE_TYPE_OWNER,\r\n  ot.OBJECT_ID_TYPE,\r\n  ot.COMPRESSION,\r\n  i.INDEX_NAME\r\nFROM\r\n  user_objects o\r\n  LEFT JOIN user_clusters c ON c.CLUSTER_NAME = o.OBJECT_NAME\r\n  LEFT JOIN user_cluster_hash_expressions che ON che.CLUSTER_NAME = o.OBJECT_NAME\r\n  LEFT JOIN (SELECT CLUSTER_NAME, CLUSTER_OWNER, TEMPORARY, DURATION, READ_ONLY, ROW_MOVEMENT\r\n              FROM user_tables WHERE CLUSTER_NAME NOT LIKE ' '\r\n              GROUP BY CLUSTER_NAME, CLUSTER_OWNER, TEMPORARY, DURATION, READ_ONLY, ROW_MOVEMENT) t ON c.CLUSTER_NAME = t.CLUSTER_NAME\r\n  LEFT JOIN user_object_tables ot ON ot.CLUSTER_OWNER = t.CLUSTER_OWNER AND ot.CLUSTER_NAME = t.CLUSTER_NAME\r\n  LEFT JOIN user_INDEXES i ON i.TABLE_NAME = c.CLUSTER_NAME AND i.TABLE_TYPE = 'CLUSTER'\r\nWHERE\r\n  o.object_type = 'CLUSTER'\r\n  AND c.cluster_name NOT LIKE 'BIN$%'\r\nORDER BY\r\n  c.cluster_name", schemaName);
                    }
                    // Servers from 92060 up to but not including 111000 get the summary without
                    // READ_ONLY; lower versions also lose ot.COMPRESSION.
                    if (serverVersion >= 92060)
                    {
                        // Same joins as above with READ_ONLY removed from both the SELECT and the
                        // GROUP BY of the table summary.
                        return string.Format("SELECT\r\n  c.cluster_name,\r\n  o.status,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  che.HASH_EXPRESSION,\r\n  c.CLUSTER_TYPE,\r\n  c.HASHKEYS,\r\n  c.SINGLE_TABLE,\r\n  c.KEY_SIZE,\r\n  c.FUNCTION,\r\n  c.DEGREE,\r\n  c.INSTANCES,\r\n  c.CACHE,\r\n  c.TABLESPACE_NAME,\r\n  C.PCT_FREE,\r\n  C.PCT_USED,\r\n  C.INI_TRANS,\r\n  C.MAX_TRANS,\r\n  C.INITIAL_EXTENT,\r\n  C.NEXT_EXTENT,\r\n  C.MIN_EXTENTS,\r\n  C.MAX_EXTENTS,\r\n  C.PCT_INCREASE,\r\n  C.FREELISTS,\r\n  C.FREELIST_GROUPS,\r\n  C.BUFFER_POOL,\r\n  C.DEPENDENCIES,\r\n  t.TEMPORARY,\r\n  t.DURATION,\r\n  t.ROW_MOVEMENT, \r\n  ot.TABLE_TYPE,\r\n  ot.TABLE_TYPE_OWNER,\r\n  ot.OBJECT_ID_TYPE,\r\n  ot.COMPRESSION,\r\n  i.INDEX_NAME\r\nFROM\r\n  user_objects o\r\n  LEFT JOIN user_clusters c ON c.CLUSTER_NAME = o.OBJECT_NAME\r\n  LEFT JOIN user_cluster_hash_expressions che ON che.CLUSTER_NAME = o.OBJECT_NAME\r\n  LEFT JOIN (SELECT CLUSTER_NAME, CLUSTER_OWNER, TEMPORARY, DURATION, ROW_MOVEMENT\r\n              FROM user_tables WHERE CLUSTER_NAME NOT LIKE ' '\r\n              GROUP BY CLUSTER_NAME, CLUSTER_OWNER, TEMPORARY, DURATION, ROW_MOVEMENT) t ON c.CLUSTER_NAME = t.CLUSTER_NAME\r\n  LEFT JOIN user_object_tables ot ON ot.CLUSTER_OWNER = t.CLUSTER_OWNER AND ot.CLUSTER_NAME = t.CLUSTER_NAME\r\n  LEFT JOIN user_INDEXES i ON i.TABLE_NAME = c.CLUSTER_NAME AND i.TABLE_TYPE = 'CLUSTER'\r\nWHERE\r\n  o.object_type = 'CLUSTER'\r\n  AND c.cluster_name NOT LIKE 'BIN$%'\r\nORDER BY\r\n  c.cluster_name", schemaName);
                    }
                    // Oldest form. It also drops ot.COMPRESSION, so the result ends at
                    // OBJECT_ID_TYPE and INDEX_NAME.
                    return string.Format("SELECT\r\n  c.cluster_name,\r\n  o.status,\r\n  o.created,\r\n  o.last_ddl_time,\r\n  che.HASH_EXPRESSION,\r\n  c.CLUSTER_TYPE,\r\n  c.HASHKEYS,\r\n  c.SINGLE_TABLE,\r\n  c.KEY_SIZE,\r\n  c.FUNCTION,\r\n  c.DEGREE,\r\n  c.INSTANCES,\r\n  c.CACHE,\r\n  c.TABLESPACE_NAME,\r\n  C.PCT_FREE,\r\n  C.PCT_USED,\r\n  C.INI_TRANS,\r\n  C.MAX_TRANS,\r\n  C.INITIAL_EXTENT,\r\n  C.NEXT_EXTENT,\r\n  C.MIN_EXTENTS,\r\n  C.MAX_EXTENTS,\r\n  C.PCT_INCREASE,\r\n  C.FREELISTS,\r\n  C.FREELIST_GROUPS,\r\n  C.BUFFER_POOL,\r\n  C.DEPENDENCIES,\r\n  t.TEMPORARY,\r\n  t.DURATION,\r\n  t.ROW_MOVEMENT, \r\n  ot.TABLE_TYPE,\r\n  ot.TABLE_TYPE_OWNER,\r\n  ot.OBJECT_ID_TYPE,\r\n  i.INDEX_NAME\r\nFROM\r\n  user_objects o\r\n  LEFT JOIN user_clusters c ON c.CLUSTER_NAME = o.OBJECT_NAME\r\n  LEFT JOIN user_cluster_hash_expressions che ON che.CLUSTER_NAME = o.OBJECT_NAME\r\n  LEFT JOIN (SELECT CLUSTER_NAME, CLUSTER_OWNER, TEMPORARY, DURATION, ROW_MOVEMENT\r\n              FROM user_tables WHERE CLUSTER_NAME NOT LIKE ' '\r\n              GROUP BY CLUSTER_NAME, CLUSTER_OWNER, TEMPORARY, DURATION, ROW_MOVEMENT) t ON c.CLUSTER_NAME = t.CLUSTER_NAME\r\n  LEFT JOIN user_object_tables ot ON ot.CLUSTER_OWNER = t.CLUSTER_OWNER AND ot.CLUSTER_NAME = t.CLUSTER_NAME\r\n  LEFT JOIN user_INDEXES i ON i.TABLE_NAME = c.CLUSTER_NAME AND i.TABLE_TYPE = 'CLUSTER'\r\nWHERE\r\n  o.object_type = 'CLUSTER'\r\n  AND c.cluster_name NOT LIKE 'BIN$%'\r\nORDER BY\r\n  c.cluster_name", schemaName);

                case "Synonym":
                    // Synonyms inner-joined to their own user_objects row by name for status and
                    // timestamps, plus DB_LINK from user_synonyms. The target owner, name and type
                    // are read separately by the Synonym Base Object Properties query.
                    return string.Format("SELECT o.object_name, o.status, o.created, o.last_ddl_time, s.DB_LINK\r\n  FROM user_objects o \r\n  INNER JOIN user_synonyms s ON s.SYNONYM_NAME = o.OBJECT_NAME\r\nWHERE\r\n  o.OBJECT_NAME not like 'BIN$%'\r\nORDER BY\r\n  o.object_name", schemaName);

                case "Sequence":
                    // user_sequences is LEFT JOINed, but the WHERE tests s.SEQUENCE_NAME, so
                    // object rows without a sequence match are filtered out. 'ISEQ$$_%' excludes
                    // names made of ISEQ$$ followed by at least one character, because the
                    // underscore matches exactly one character.
                    if (serverVersion >= 120000)
                    {
                        // Adds session_flag and keep_value to the fallback columns.
                        return string.Format("SELECT s.sequence_name, o.status, o.created, o.last_ddl_time,\r\n  s.min_value, s.max_value, s.increment_by, s.cycle_flag, s.order_flag, s.cache_size, s.last_number, s.session_flag, s.keep_value\r\nFROM\r\n  user_objects o\r\n  LEFT JOIN user_sequences s ON o.object_name = s.sequence_name\r\nWHERE\r\n  s.SEQUENCE_NAME NOT LIKE 'BIN$%' AND s.SEQUENCE_NAME NOT LIKE 'ISEQ$$_%' AND o.object_type = 'SEQUENCE'\r\nORDER BY\r\n  s.SEQUENCE_NAME", schemaName);
                    }
                    // Fallback with the same three filters written in a different order; AND is
                    // order-free, so the rows match what the newer branch would return for the
                    // shared columns.
                    return string.Format("SELECT s.sequence_name, o.status, o.created, o.last_ddl_time,\r\n  s.min_value, s.max_value, s.increment_by, s.cycle_flag, s.order_flag, s.cache_size, s.last_number\r\nFROM\r\n  user_objects o\r\n  LEFT JOIN user_sequences s ON o.object_name = s.sequence_name\r\nWHERE\r\n  o.object_type = 'SEQUENCE' AND s.SEQUENCE_NAME NOT LIKE 'BIN$%' AND s.SEQUENCE_NAME NOT LIKE 'ISEQ$$_%'\r\nORDER BY\r\n  s.SEQUENCE_NAME", schemaName);

                case "DatabaseLink":
                    // Every column of user_db_links, sorted by link name. The text has no
                    // placeholder, so schemaName has no effect on it.
                    return string.Format("SELECT * FROM user_db_links ORDER BY db_link", schemaName);

                case "XmlSchema":
                    // GETCLOBVAL() converts each registered schema's XMLType document into a CLOB,
                    // so the schema can be read as text. Rows are sorted by schema URL.
                    return string.Format("SELECT xs.schema_url\r\n, xs.local\r\n, xs.qual_schema_url\r\n, xs.schema.GETCLOBVAL() AS schema_clob \r\nFROM user_xml_schemas xs\r\nORDER BY xs.schema_url", schemaName);

                case "Schema":
                    // Returns the current user's name only when that user owns at least one
                    // object. EXISTS is true as soon as user_objects has any row, so an account
                    // with no objects gets zero rows, not a NULL row.
                    return string.Format("SELECT u.username\r\nFROM  user_users u\r\nWHERE EXISTS (SELECT 1 FROM user_objects o)", schemaName);

                case "Table IOT Properties":
                    // Top segments of index-organized tables, that is indexes whose index_type
                    // ends with 'IOT - TOP', with their threshold, include column and storage
                    // settings. The (+) join adds iot_type from user_tables rows of type
                    // IOT_OVERFLOW or IOT_MAPPING whose iot_name equals the index's table. An IOT
                    // with neither gets NULL, and one with both returns two rows.
                    return string.Format("SELECT i.TABLE_NAME, i.PCT_THRESHOLD, i.INCLUDE_COLUMN, i.TABLESPACE_NAME, \r\n  i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents,\r\n  i.pct_increase, i.freelists, i.freelist_groups, i.buffer_pool, t.iot_type\r\nFROM user_indexes i, \r\n    (SELECT iot_name, iot_type FROM user_tables \r\n     WHERE iot_type = 'IOT_OVERFLOW' OR iot_type = 'IOT_MAPPING') t \r\nWHERE i.index_type LIKE '%IOT - TOP' AND i.table_name = t.iot_name(+) \r\nORDER BY i.table_name", schemaName);

                case "Table Xml Properties":
                    // Every user_xml_tables column, with the same BIN$ and MLOG$_BIN$ name filters
                    // the Table query uses, sorted by table name.
                    return string.Format("SELECT t.* FROM user_xml_tables t \r\nWHERE t.table_name NOT LIKE 'BIN$%' AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\nORDER BY t.table_name", schemaName);

                case "Columns of Table":
                    // Columns of the tables the Table query keeps, plus the exclusion of the exact
                    // names _NEXT_OBJECT and _default_auditing_options_. user_tab_cols is used, so
                    // hidden and virtual columns are included. The LEFT JOINs follow the comma
                    // join and bind to cols, which is why their ON clauses reference cols only.
                    // Rows are ordered by table, then column_id, then column_name; Oracle sorts
                    // NULL column_id values last in ascending order.
                    if (serverVersion >= 121020)
                    {
                        // Newest form. It selects cols.*, identity generation settings from
                        // user_tab_identity_cols, the nested flag, and comments limited by
                        // ORIGIN_CON_ID = {1}, so containerId is required. XML column properties
                        // follow through xmlcols.*, whose columns are NULL for non-XML columns
                        // because of the LEFT JOIN.
                        return string.Format("SELECT\r\n  cols.*, t.NESTED, ic.GENERATION_TYPE, ic.IDENTITY_OPTIONS, c.COMMENTS, xmlcols.*\r\nFROM\r\n  user_all_tables t,\r\n  user_tab_cols cols\r\n  LEFT JOIN user_tab_identity_cols ic ON ic.table_name = cols.table_name AND ic.column_name = cols.column_name\r\n  LEFT JOIN user_col_comments c ON cols.TABLE_NAME = c.TABLE_NAME AND cols.COLUMN_NAME = c.COLUMN_NAME AND c.ORIGIN_CON_ID = {1}\r\n  LEFT JOIN user_xml_tab_cols xmlcols on xmlcols.table_name = cols.table_name AND xmlcols.column_name = cols.column_name\r\nWHERE\r\n  t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.table_name != '_NEXT_OBJECT'\r\n  AND t.table_name != '_default_auditing_options_'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.table_name = cols.table_name\r\n  AND t.secondary = 'N'\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_id,\r\n  cols.column_name", schemaName, containerId);
                    }
                    // Between 120000 and 121020 the identity join stays but the container filter
                    // on comments goes.
                    if (serverVersion >= 120000)
                    {
                        // As above without the ORIGIN_CON_ID condition, so comments are matched on
                        // table and column name only.
                        return string.Format("SELECT\r\n  cols.*, t.NESTED, ic.GENERATION_TYPE, ic.IDENTITY_OPTIONS, c.COMMENTS, xmlcols.*\r\nFROM\r\n  user_all_tables t,\r\n  user_tab_cols cols\r\n  LEFT JOIN user_tab_identity_cols ic ON ic.table_name = cols.table_name AND ic.column_name = cols.column_name\r\n  LEFT JOIN user_col_comments c ON cols.TABLE_NAME = c.TABLE_NAME AND cols.COLUMN_NAME = c.COLUMN_NAME\r\n  LEFT JOIN user_xml_tab_cols xmlcols on xmlcols.table_name = cols.table_name AND xmlcols.column_name = cols.column_name\r\nWHERE\r\n  t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.table_name != '_NEXT_OBJECT'\r\n  AND t.table_name != '_default_auditing_options_'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.table_name = cols.table_name\r\n  AND t.secondary = 'N'\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_id,\r\n  cols.column_name", schemaName);
                    }
                    // Below 120000 there is no identity column join, and the column list is
                    // written out instead of cols.*.
                    if (serverVersion >= 102000)
                    {
                        // No identity join. The explicit list ends with t.NESTED, DATA_TYPE_MOD,
                        // VIRTUAL_COLUMN, HIDDEN_COLUMN and the comment, and xmlcols.* follows.
                        return string.Format("SELECT cols.TABLE_NAME, cols.COLUMN_NAME, cols.DATA_TYPE, cols.DATA_TYPE_OWNER,\r\n  cols.CHAR_LENGTH, cols.DATA_LENGTH, cols.DATA_PRECISION, cols.DATA_SCALE, cols.CHAR_USED, cols.NULLABLE, cols.DATA_DEFAULT, \r\n  t.NESTED, cols.DATA_TYPE_MOD, cols.VIRTUAL_COLUMN, cols.HIDDEN_COLUMN, c.COMMENTS, xmlcols.*\r\nFROM\r\n  user_all_tables t,\r\n  user_tab_cols cols\r\n  LEFT JOIN user_col_comments c ON cols.TABLE_NAME = c.TABLE_NAME AND cols.COLUMN_NAME = c.COLUMN_NAME\r\n  LEFT JOIN user_xml_tab_cols xmlcols on xmlcols.table_name = cols.table_name AND xmlcols.column_name = cols.column_name\r\nWHERE\r\n  t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.table_name != '_NEXT_OBJECT'\r\n  AND t.table_name != '_default_auditing_options_'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.table_name = cols.table_name\r\n  AND t.secondary = 'N'\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_id,\r\n  cols.column_name", schemaName);
                    }
                    if (serverVersion >= 100000)
                    {
                        // Same columns and filters as the 102000 branch, with the secondary test
                        // placed before the join condition; predicate order does not change the
                        // rows.
                        return string.Format("SELECT cols.TABLE_NAME, cols.COLUMN_NAME, cols.DATA_TYPE, cols.DATA_TYPE_OWNER,\r\n  cols.CHAR_LENGTH, cols.DATA_LENGTH, cols.DATA_PRECISION, cols.DATA_SCALE, cols.CHAR_USED, cols.NULLABLE, cols.DATA_DEFAULT, \r\n  t.NESTED, cols.DATA_TYPE_MOD, cols.VIRTUAL_COLUMN, cols.HIDDEN_COLUMN, c.COMMENTS, xmlcols.*\r\nFROM\r\n  user_all_tables t,\r\n  user_tab_cols cols\r\n  LEFT JOIN user_col_comments c ON cols.TABLE_NAME = c.TABLE_NAME AND cols.COLUMN_NAME = c.COLUMN_NAME\r\n  LEFT JOIN user_xml_tab_cols xmlcols on xmlcols.table_name = cols.table_name AND xmlcols.column_name = cols.column_name\r\nWHERE\r\n  t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.table_name != '_NEXT_OBJECT'\r\n  AND t.table_name != '_default_auditing_options_'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.secondary = 'N'\r\n  AND t.table_name = cols.table_name\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_id,\r\n  cols.column_name", schemaName);
                    }
                    // Oldest form. There is no XML column join and no secondary filter, so the
                    // result ends at COMMENTS.
                    return string.Format("SELECT cols.TABLE_NAME, cols.COLUMN_NAME, cols.DATA_TYPE, cols.DATA_TYPE_OWNER,\r\n  cols.CHAR_LENGTH, cols.DATA_LENGTH, cols.DATA_PRECISION, cols.DATA_SCALE, cols.CHAR_USED, cols.NULLABLE, cols.DATA_DEFAULT, \r\n  t.NESTED, cols.DATA_TYPE_MOD, cols.VIRTUAL_COLUMN, cols.HIDDEN_COLUMN, c.COMMENTS\r\nFROM\r\n  user_all_tables t,\r\n  user_tab_cols cols\r\n  LEFT JOIN user_col_comments c ON cols.TABLE_NAME = c.TABLE_NAME AND cols.COLUMN_NAME = c.COLUMN_NAME\r\nWHERE\r\n  t.table_name NOT LIKE 'BIN$%'\r\n  AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n  AND t.table_name != '_NEXT_OBJECT'\r\n  AND t.table_name != '_default_auditing_options_'\r\n  AND t.iot_name IS NULL\r\n  AND t.nested = 'NO'\r\n  AND t.table_name = cols.table_name\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_id,\r\n  cols.column_name", schemaName);

                case "Table Clustered Columns":
                    // Maps each clustered table column named in USER_CLU_COLUMNS to its column id
                    // and name in USER_TAB_COLUMNS. The inner join to USER_TABLES keeps only
                    // tables listed there, and DISTINCT removes repeats the joins can produce.
                    return string.Format("SELECT DISTINCT \r\n  clu.TABLE_NAME,\r\n  clu.CLUSTER_NAME,\r\n  clu.TAB_COLUMN_NAME,\r\n  col.COLUMN_ID,\r\n  col.COLUMN_NAME\r\nFROM USER_CLU_COLUMNS clu\r\n  INNER JOIN USER_TABLES t ON clu.TABLE_NAME = t.TABLE_NAME\r\n  INNER JOIN USER_TAB_COLUMNS col ON clu.TAB_COLUMN_NAME = col.COLUMN_NAME AND clu.TABLE_NAME = col.TABLE_NAME\r\nWHERE clu.TABLE_NAME NOT LIKE 'BIN$%'\r\nORDER BY clu.TABLE_NAME, col.COLUMN_ID, col.COLUMN_NAME", schemaName);

                case "Table Indexes":
                    // Indexes on tables that pass the same filters as Columns of Table. The
                    // constraint is joined on INDEX_NAME = CONSTRAINT_NAME, so CONSTRAINT_NAME and
                    // CONSTRAINT_TYPE are filled only when the index has the same name as a
                    // constraint on its table.
                    if (serverVersion >= 110000)
                    {
                        // Adds VISIBILITY, placed after GENERATED.
                        return string.Format("SELECT\r\n  i.TABLE_NAME, i.INDEX_NAME, i.INDEX_TYPE, i.UNIQUENESS, i.GENERATED, i.VISIBILITY, i.TABLESPACE_NAME, i.PARTITIONED, i.STATUS,\r\n  i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents, i.pct_increase, i.freelists,\r\n  i.freelist_groups, i.buffer_pool, i.LOGGING, i.DEGREE, i.INSTANCES, i.COMPRESSION, i.PREFIX_LENGTH, c.CONSTRAINT_NAME, c.CONSTRAINT_TYPE,\r\n  i.PARAMETERS, i.ITYP_OWNER, i.ITYP_NAME\r\nFROM\r\n  (SELECT table_name FROM user_all_tables t\r\n   WHERE \r\n    t.table_name NOT LIKE 'BIN$%'\r\n    AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n    AND t.iot_name IS NULL\r\n    AND t.nested = 'NO'\r\n    AND t.table_name != '_NEXT_OBJECT'\r\n    AND t.table_name != '_default_auditing_options_'\r\n    AND t.secondary = 'N'\r\n    ) tab,\r\n  user_indexes i\r\n  LEFT JOIN user_constraints c ON i.TABLE_NAME = c.TABLE_NAME AND i.INDEX_NAME = c.CONSTRAINT_NAME\r\nWHERE\r\n  tab.table_name = i.table_name\r\n  AND i.index_name NOT LIKE 'BIN$%'\r\nORDER BY \r\n  i.table_name, i.index_name", schemaName);
                    }
                    // From 100000 up to but not including 110000 the secondary filter still
                    // applies; below 100000 it goes too.
                    if (serverVersion >= 100000)
                    {
                        // Same as above without VISIBILITY; secondary = 'N' still applies in the
                        // table subquery.
                        return string.Format("SELECT\r\n  i.TABLE_NAME, i.INDEX_NAME, i.INDEX_TYPE, i.UNIQUENESS, i.GENERATED, i.TABLESPACE_NAME, i.PARTITIONED, i.STATUS,\r\n  i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents, i.pct_increase, i.freelists,\r\n  i.freelist_groups, i.buffer_pool, i.LOGGING, i.DEGREE, i.INSTANCES, i.COMPRESSION, i.PREFIX_LENGTH, c.CONSTRAINT_NAME, c.CONSTRAINT_TYPE,\r\n  i.PARAMETERS, i.ITYP_OWNER, i.ITYP_NAME\r\nFROM\r\n  (SELECT table_name FROM user_all_tables t\r\n   WHERE \r\n    t.table_name NOT LIKE 'BIN$%'\r\n    AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n    AND t.iot_name IS NULL\r\n    AND t.nested = 'NO'\r\n    AND t.table_name != '_NEXT_OBJECT'\r\n    AND t.table_name != '_default_auditing_options_'\r\n    AND t.secondary = 'N'\r\n    ) tab,\r\n  user_indexes i\r\n  LEFT JOIN user_constraints c ON i.TABLE_NAME = c.TABLE_NAME AND i.INDEX_NAME = c.CONSTRAINT_NAME\r\nWHERE\r\n  tab.table_name = i.table_name\r\n  AND i.index_name NOT LIKE 'BIN$%'\r\nORDER BY \r\n  i.table_name, i.index_name", schemaName);
                    }
                    // Oldest form, with no secondary filter either.
                    return string.Format("SELECT\r\n  i.TABLE_NAME, i.INDEX_NAME, i.INDEX_TYPE, i.UNIQUENESS, i.GENERATED, i.TABLESPACE_NAME, i.PARTITIONED, i.STATUS,\r\n  i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents, i.pct_increase, i.freelists,\r\n  i.freelist_groups, i.buffer_pool, i.LOGGING, i.DEGREE, i.INSTANCES, i.COMPRESSION, i.PREFIX_LENGTH, c.CONSTRAINT_NAME, c.CONSTRAINT_TYPE,\r\n  i.PARAMETERS, i.ITYP_OWNER, i.ITYP_NAME\r\nFROM\r\n  (SELECT table_name FROM user_all_tables t\r\n   WHERE \r\n    t.table_name NOT LIKE 'BIN$%'\r\n    AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n    AND t.iot_name IS NULL\r\n    AND t.nested = 'NO'\r\n    AND t.table_name != '_NEXT_OBJECT'\r\n    AND t.table_name != '_default_auditing_options_'\r\n    ) tab,\r\n  user_indexes i\r\n  LEFT JOIN user_constraints c ON i.TABLE_NAME = c.TABLE_NAME AND i.INDEX_NAME = c.CONSTRAINT_NAME\r\nWHERE\r\n  tab.table_name = i.table_name\r\n  AND i.index_name NOT LIKE 'BIN$%'\r\nORDER BY \r\n  i.table_name, i.index_name", schemaName);

                case "Cluster Indexes":
                    // Indexes whose table_name is a cluster in user_objects with generated = 'N'.
                    // Here constraints are joined on c.INDEX_NAME, not on the constraint name as
                    // in Table Indexes. The patterns 'BIN$_%' and 'MLOG$_BIN$_%' need at least one
                    // character where each underscore stands.
                    if (serverVersion >= 110000)
                    {
                        // Adds VISIBILITY. Both i.STATUS and c.STATUS are selected, so the result
                        // carries two STATUS columns.
                        return string.Format("SELECT\r\n  i.TABLE_NAME, i.INDEX_NAME, i.INDEX_TYPE, i.UNIQUENESS, i.VISIBILITY, i.TABLESPACE_NAME, i.PARTITIONED, \r\n  i.STATUS, i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents,\r\n  i.pct_increase, i.freelists, i.freelist_groups, i.buffer_pool, i.LOGGING, i.DEGREE, i.INSTANCES, i.COMPRESSION, i.PREFIX_LENGTH,\r\n  c.CONSTRAINT_TYPE, c.STATUS, c.VALIDATED, c.DEFERRABLE, c.DEFERRED, c.RELY, c.BAD, c.GENERATED, c.last_change,\r\n  i.PARAMETERS, i.ITYP_OWNER, i.ITYP_NAME\r\nFROM\r\n  (SELECT object_name FROM user_objects WHERE object_type = 'CLUSTER' AND generated = 'N') o,\r\n  user_indexes i\r\n  LEFT JOIN user_constraints c ON i.TABLE_NAME = c.TABLE_NAME AND i.INDEX_NAME = c.INDEX_NAME\r\nWHERE\r\n  o.object_name = i.table_name\r\n  AND i.table_name NOT LIKE 'BIN$_%'\r\n  AND i.table_name NOT LIKE 'MLOG$_BIN$_%'\r\n  AND i.index_name NOT LIKE 'BIN$_%'\r\nORDER BY \r\n  i.table_name, i.index_name", schemaName);
                    }
                    // Fallback without VISIBILITY; the joins and filters are the same.
                    return string.Format("SELECT\r\n  i.TABLE_NAME, i.INDEX_NAME, i.INDEX_TYPE, i.UNIQUENESS, i.TABLESPACE_NAME, i.PARTITIONED, \r\n  i.STATUS, i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents,\r\n  i.pct_increase, i.freelists, i.freelist_groups, i.buffer_pool, i.LOGGING, i.DEGREE, i.INSTANCES, i.COMPRESSION, i.PREFIX_LENGTH,\r\n  c.CONSTRAINT_TYPE, c.STATUS, c.VALIDATED, c.DEFERRABLE, c.DEFERRED, c.RELY, c.BAD, c.GENERATED, c.last_change,\r\n  i.PARAMETERS, i.ITYP_OWNER, i.ITYP_NAME\r\nFROM\r\n  (SELECT object_name FROM user_objects WHERE object_type = 'CLUSTER' AND generated = 'N') o,\r\n  user_indexes i\r\n  LEFT JOIN user_constraints c ON i.TABLE_NAME = c.TABLE_NAME AND i.INDEX_NAME = c.INDEX_NAME\r\nWHERE\r\n  o.object_name = i.table_name\r\n  AND i.table_name NOT LIKE 'BIN$_%'\r\n  AND i.table_name NOT LIKE 'MLOG$_BIN$_%'\r\n  AND i.index_name NOT LIKE 'BIN$_%'\r\nORDER BY \r\n  i.table_name, i.index_name", schemaName);

                case "Index Columns of Table":
                    // Index key columns on filtered tables, ordered by column_position so each
                    // index's columns come out in key order. The inner join to USER_INDEXES
                    // matches on index name only and selects none of its columns; it only requires
                    // the index to be listed there.
                    if (serverVersion >= 100000)
                    {
                        // Adds the secondary = 'N' test to the table subquery.
                        return string.Format("SELECT\r\n ind_c.table_name,\r\n ind_c.column_name,\r\n ind_c.index_name,\r\n ind_c.descend\r\nFROM (SELECT * FROM user_ind_columns WHERE table_name NOT LIKE 'BIN$%') ind_c\r\n     INNER JOIN \r\n     (SELECT \r\n        table_name \r\n      FROM \r\n        user_all_tables t \r\n      WHERE\r\n      t.iot_name IS NULL AND t.table_name NOT LIKE 'BIN$%' \r\n      AND t.nested = 'NO'\r\n      AND t.secondary = 'N'\r\n      AND t.table_name NOT LIKE 'MLOG$_BIN$%' AND t.table_name != '_NEXT_OBJECT'\r\n      AND t.table_name != '_default_auditing_options_') tbl\r\n     ON ind_c.table_name = tbl.table_name\r\nINNER JOIN USER_INDEXES ui ON ui.INDEX_NAME = ind_c.INDEX_NAME\r\nORDER BY\r\n ind_c.table_name,\r\n ind_c.index_name,\r\n ind_c.column_position", schemaName);
                    }
                    // Fallback without the secondary test.
                    return string.Format("SELECT\r\n ind_c.table_name,\r\n ind_c.column_name,\r\n ind_c.index_name,\r\n ind_c.descend\r\nFROM (SELECT * FROM user_ind_columns WHERE table_name NOT LIKE 'BIN$%') ind_c\r\n     INNER JOIN \r\n     (SELECT \r\n        table_name \r\n      FROM \r\n        user_all_tables t \r\n      WHERE\r\n      t.iot_name IS NULL AND t.table_name NOT LIKE 'BIN$%' \r\n      AND t.nested = 'NO'\r\n      AND t.table_name NOT LIKE 'MLOG$_BIN$%' AND t.table_name != '_NEXT_OBJECT'\r\n      AND t.table_name != '_default_auditing_options_') tbl\r\n     ON ind_c.table_name = tbl.table_name\r\nINNER JOIN USER_INDEXES ui ON ui.INDEX_NAME = ind_c.INDEX_NAME\r\nORDER BY\r\n ind_c.table_name,\r\n ind_c.index_name,\r\n ind_c.column_position", schemaName);

                case "Index Columns of Cluster":
                    // Same columns in a different order, with index_name first. Tables are limited
                    // to names found in user_clusters, and index names starting with BIN$ are also
                    // excluded.
                    return string.Format("SELECT \r\n  ind_c.index_name,\r\n  ind_c.column_name,\r\n  ind_c.table_name,\r\n  ind_c.descend\r\nFROM (SELECT * FROM user_ind_columns WHERE table_name NOT LIKE 'BIN$%' AND index_name NOT LIKE 'BIN$%') ind_c\r\n     INNER JOIN (SELECT cluster_name FROM user_clusters) cll\r\n     ON ind_c.table_name = cll.cluster_name\r\nORDER BY\r\n  ind_c.table_name,\r\n  ind_c.index_name,\r\n  ind_c.column_position", schemaName);

                case "Table Foreign Keys":
                    // Referential constraints, type R, owned by the escaped schema name on tables
                    // that pass the table filters; nested tables are not excluded here. r_table is
                    // a scalar subquery that finds the table of the referenced primary or unique
                    // key. It is NULL when r_owner is NULL or when user_constraints has no P or U
                    // constraint with that owner and name.
                    if (serverVersion >= 100000)
                    {
                        // Adds secondary = 'N' to the table subquery.
                        return string.Format("SELECT\r\n  c1.CONSTRAINT_NAME, c1.TABLE_NAME, c1.DELETE_RULE, c1.STATUS,\r\n  c1.VALIDATED, c1.DEFERRABLE, c1.DEFERRED, c1.SEARCH_CONDITION, c1.RELY, \r\n  c1.BAD, c1.GENERATED, c1.last_change, c1.R_OWNER, c1.R_CONSTRAINT_NAME,\r\n  CASE WHEN c1.r_owner IS NOT NULL THEN\r\n    (SELECT table_name \r\n     FROM user_constraints\r\n     WHERE constraint_type IN ('P', 'U')\r\n           AND owner = c1.r_owner\r\n           AND constraint_name = c1.r_constraint_name) \r\n  END AS r_table\r\nFROM  (SELECT * \r\n       FROM user_constraints\r\n       WHERE owner = '{0}'\r\n             AND constraint_type IN ('R')\r\n             AND constraint_name NOT LIKE 'BIN$%') c1\r\n  INNER JOIN \r\n      (SELECT table_name\r\n       FROM user_all_tables t\r\n       WHERE\r\n       t.table_name NOT LIKE 'BIN$%'\r\n       AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n       AND t.table_name != '_NEXT_OBJECT'\r\n       AND t.table_name != '_default_auditing_options_'\r\n       AND t.secondary = 'N'\r\n       AND t.iot_name IS NULL) tab\r\n    ON c1.table_name = tab.table_name\r\nORDER BY\r\n  c1.table_name,\r\n  c1.constraint_type,\r\n  c1.constraint_name", schemaName);
                    }
                    // Fallback without the secondary test.
                    return string.Format("SELECT\r\n  c1.CONSTRAINT_NAME, c1.TABLE_NAME, c1.DELETE_RULE, c1.STATUS,\r\n  c1.VALIDATED, c1.DEFERRABLE, c1.DEFERRED, c1.SEARCH_CONDITION, c1.RELY, \r\n  c1.BAD, c1.GENERATED, c1.last_change, c1.R_OWNER, c1.R_CONSTRAINT_NAME,\r\n  CASE WHEN c1.r_owner IS NOT NULL THEN\r\n    (SELECT table_name \r\n     FROM user_constraints\r\n     WHERE constraint_type IN ('P', 'U')\r\n           AND owner = c1.r_owner\r\n           AND constraint_name = c1.r_constraint_name) \r\n  END AS r_table\r\nFROM  (SELECT * \r\n       FROM user_constraints\r\n       WHERE owner = '{0}'\r\n             AND constraint_type IN ('R')\r\n             AND constraint_name NOT LIKE 'BIN$%') c1\r\n  INNER JOIN \r\n      (SELECT table_name\r\n       FROM user_all_tables t\r\n       WHERE\r\n       t.table_name NOT LIKE 'BIN$%'\r\n       AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n       AND t.table_name != '_NEXT_OBJECT'\r\n       AND t.table_name != '_default_auditing_options_'\r\n       AND t.iot_name IS NULL) tab\r\n    ON c1.table_name = tab.table_name\r\nORDER BY\r\n  c1.table_name,\r\n  c1.constraint_type,\r\n  c1.constraint_name", schemaName);

                case "ForeignKeyColumns/Table":
                    // One row per column of each foreign key. ref_column pairs the local column
                    // with the referenced key's column at the same position; for example, the
                    // second column of a two-column key maps to position 2 of the referenced
                    // constraint. Sorting by position keeps multi-column keys in order, and '{0}'
                    // appears twice, both times replaced by the escaped schema name.
                    if (serverVersion >= 100000)
                    {
                        // Adds secondary = 'N' to the table subquery.
                        return string.Format("SELECT tab.table_name\r\n     , cons.constraint_name\r\n     , cols.column_name\r\n     , CASE\r\n       WHEN cons.r_owner IS NOT NULL THEN\r\n           (SELECT column_name\r\n            FROM\r\n                user_cons_columns\r\n            WHERE\r\n                owner = cons.r_owner\r\n                AND constraint_name NOT LIKE 'BIN$%'\r\n                AND constraint_name = cons.r_constraint_name\r\n                AND position = cols.position)\r\n       END AS ref_column\r\nFROM\r\n    (SELECT *\r\n     FROM\r\n         user_all_tables t\r\n     WHERE\r\n         t.table_name NOT LIKE 'BIN$%'\r\n         AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n         AND t.table_name != '_NEXT_OBJECT'\r\n         AND t.table_name != '_default_auditing_options_'\r\n         AND t.secondary = 'N'\r\n         AND t.iot_name IS NULL) tab\r\n     INNER JOIN (SELECT table_name\r\n                 , constraint_name\r\n                 , r_owner\r\n                 , r_constraint_name\r\n            FROM\r\n                user_constraints\r\n            WHERE\r\n                owner = '{0}' AND constraint_type IN ('R') AND constraint_name NOT LIKE 'BIN$%') cons\r\n    ON tab.table_name = cons.table_name\r\n    INNER JOIN (SELECT column_name\r\n                     , position\r\n                     , constraint_name\r\n                FROM\r\n                    user_cons_columns\r\n                WHERE\r\n                    owner = '{0}'\r\n                    AND table_name NOT LIKE 'BIN$%'\r\n                    AND table_name != '_NEXT_OBJECT'\r\n                    AND table_name != '_default_auditing_options_'\r\n                    AND constraint_name NOT LIKE 'BIN$%') cols\r\n        ON cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n    tab.table_name\r\n  , cons.constraint_name\r\n  , cols.position", schemaName);
                    }
                    // Fallback without the secondary test.
                    return string.Format("SELECT tab.table_name\r\n     , cons.constraint_name\r\n     , cols.column_name\r\n     , CASE\r\n       WHEN cons.r_owner IS NOT NULL THEN\r\n           (SELECT column_name\r\n            FROM\r\n                user_cons_columns\r\n            WHERE\r\n                owner = cons.r_owner\r\n                AND constraint_name NOT LIKE 'BIN$%'\r\n                AND constraint_name = cons.r_constraint_name\r\n                AND position = cols.position)\r\n       END AS ref_column\r\nFROM\r\n    (SELECT *\r\n     FROM\r\n         user_all_tables t\r\n     WHERE\r\n         t.table_name NOT LIKE 'BIN$%'\r\n         AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n         AND t.table_name != '_NEXT_OBJECT'\r\n         AND t.table_name != '_default_auditing_options_'\r\n         AND t.iot_name IS NULL) tab\r\n     INNER JOIN (SELECT table_name\r\n                 , constraint_name\r\n                 , r_owner\r\n                 , r_constraint_name\r\n            FROM\r\n                user_constraints\r\n            WHERE\r\n                owner = '{0}' AND constraint_type IN ('R') AND constraint_name NOT LIKE 'BIN$%') cons\r\n    ON tab.table_name = cons.table_name\r\n    INNER JOIN (SELECT column_name\r\n                     , position\r\n                     , constraint_name\r\n                FROM\r\n                    user_cons_columns\r\n                WHERE\r\n                    owner = '{0}'\r\n                    AND table_name NOT LIKE 'BIN$%'\r\n                    AND table_name != '_NEXT_OBJECT'\r\n                    AND table_name != '_default_auditing_options_'\r\n                    AND constraint_name NOT LIKE 'BIN$%') cols\r\n        ON cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n    tab.table_name\r\n  , cons.constraint_name\r\n  , cols.position", schemaName);

                case "ForeignKeyColumns/MView":
                    // The same column pairing for foreign keys on materialized views named in
                    // user_mviews. None of these subqueries filters by owner, so schemaName has no
                    // effect. The final sort on table_name uses the output column, which is
                    // MVIEW_NAME.
                    return string.Format("SELECT tab.MVIEW_NAME AS table_name\r\n     , cons.constraint_name\r\n     , cols.column_name\r\n     , CASE\r\n       WHEN cons.r_owner IS NOT NULL THEN\r\n           (SELECT column_name\r\n            FROM\r\n                user_cons_columns\r\n            WHERE\r\n                owner = cons.r_owner\r\n                AND constraint_name NOT LIKE 'BIN$%'\r\n                AND constraint_name = cons.r_constraint_name\r\n                AND position = cols.position)\r\n       END AS ref_column\r\nFROM\r\n    (SELECT MVIEW_NAME\r\n     FROM\r\n         user_mviews\r\n     WHERE\r\n         MVIEW_NAME NOT LIKE 'BIN$%'\r\n     ) tab\r\n     INNER JOIN (SELECT table_name\r\n                 , constraint_name\r\n                 , r_owner\r\n                 , r_constraint_name\r\n            FROM\r\n                user_constraints\r\n            WHERE\r\n                constraint_type IN ('R') AND constraint_name NOT LIKE 'BIN$%') cons\r\n    ON tab.MVIEW_NAME = cons.table_name\r\n    INNER JOIN (SELECT column_name\r\n                     , position\r\n                     , constraint_name\r\n                FROM\r\n                    user_cons_columns\r\n                WHERE\r\n                    table_name NOT LIKE 'BIN$%' AND constraint_name NOT LIKE 'BIN$%') cols\r\n        ON cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n    table_name\r\n  , cons.constraint_name\r\n  , cols.position", schemaName);

                case "Table Contstraints":
                    // Check, unique and primary key constraints (C, U, P) owned by the escaped
                    // schema name on tables passing the table filters, including nested = 'NO'.
                    // Sorted by table, constraint name, then type.
                    if (serverVersion >= 100000)
                    {
                        // Adds secondary = 'N' to the table subquery.
                        return string.Format("SELECT\r\n  c1.CONSTRAINT_NAME, c1.TABLE_NAME, c1.CONSTRAINT_TYPE, c1.STATUS,\r\n  c1.VALIDATED, c1.DEFERRABLE, c1.DEFERRED, c1.SEARCH_CONDITION,\r\n  c1.RELY, c1.BAD, c1.GENERATED, c1.last_change, c1.INDEX_NAME\r\nFROM  (SELECT * \r\n       FROM user_constraints\r\n       WHERE owner = '{0}'\r\n             AND constraint_type IN ('C', 'U', 'P')\r\n             AND constraint_name NOT LIKE 'BIN$%') c1\r\n  INNER JOIN \r\n      (SELECT table_name\r\n       FROM user_all_tables t\r\n       WHERE\r\n       t.table_name NOT LIKE 'BIN$%'\r\n       AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n       AND t.table_name != '_NEXT_OBJECT'\r\n       AND t.table_name != '_default_auditing_options_'\r\n       AND t.iot_name IS NULL\r\n       AND t.nested = 'NO'\r\n       AND t.secondary = 'N') tab\r\n    ON c1.table_name = tab.table_name\r\nORDER BY\r\n  c1.table_name,\r\n  c1.constraint_name,\r\n  c1.constraint_type", schemaName);
                    }
                    // Fallback without the secondary test.
                    return string.Format("SELECT\r\n  c1.CONSTRAINT_NAME, c1.TABLE_NAME, c1.CONSTRAINT_TYPE, c1.STATUS,\r\n  c1.VALIDATED, c1.DEFERRABLE, c1.DEFERRED, c1.SEARCH_CONDITION,\r\n  c1.RELY, c1.BAD, c1.GENERATED, c1.last_change, c1.INDEX_NAME\r\nFROM  (SELECT * \r\n       FROM user_constraints\r\n       WHERE owner = '{0}'\r\n             AND constraint_type IN ('C', 'U', 'P')\r\n             AND constraint_name NOT LIKE 'BIN$%') c1\r\n  INNER JOIN \r\n      (SELECT table_name\r\n       FROM user_all_tables t\r\n       WHERE\r\n       t.table_name NOT LIKE 'BIN$%'\r\n       AND t.table_name NOT LIKE 'MLOG$_BIN$%'\r\n       AND t.table_name != '_NEXT_OBJECT'\r\n       AND t.table_name != '_default_auditing_options_'\r\n       AND t.iot_name IS NULL\r\n       AND t.nested = 'NO') tab\r\n    ON c1.table_name = tab.table_name\r\nORDER BY\r\n  c1.table_name,\r\n  c1.constraint_name,\r\n  c1.constraint_type", schemaName);

                case "Table Unique Contstraint Columns":
                    // Columns of unique and primary key constraints, joined to user_cons_columns
                    // on owner and constraint name and ordered by position. Of the table filters
                    // only nested = 'NO' applies; the IOT and special-name exclusions are not used
                    // here.
                    if (serverVersion >= 100000)
                    {
                        // Adds secondary = 'N'.
                        return string.Format("SELECT\r\ncons.table_name,\r\ncons.constraint_name,\r\ncols.column_name\r\nFROM \r\n  user_all_tables t,\r\n  user_constraints cons,\r\n  user_cons_columns cols\r\nWHERE \r\n  cons.table_name NOT LIKE 'BIN$%'\r\n  AND t.nested = 'NO'\r\n  AND cons.constraint_type IN ('U', 'P')\r\n  AND cons.constraint_name NOT LIKE 'BIN$%'\r\n  AND t.table_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\n  AND t.secondary = 'N'\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", schemaName);
                    }
                    // Fallback without the secondary test.
                    return string.Format("SELECT\r\ncons.table_name,\r\ncons.constraint_name,\r\ncols.column_name\r\nFROM \r\n  user_all_tables t,\r\n  user_constraints cons,\r\n  user_cons_columns cols\r\nWHERE \r\n  cons.table_name NOT LIKE 'BIN$%'\r\n  AND t.nested = 'NO'\r\n  AND cons.constraint_type IN ('U', 'P')\r\n  AND cons.constraint_name NOT LIKE 'BIN$%'\r\n  AND t.table_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", schemaName);

                case "Table Check Contstraint Columns":
                    // Same as the unique-constraint column query with constraint_type C, so it
                    // lists the columns each check constraint references, in position order.
                    if (serverVersion >= 100000)
                    {
                        // Adds secondary = 'N'.
                        return string.Format("SELECT\r\ncons.table_name,\r\ncons.constraint_name,\r\ncols.column_name\r\nFROM \r\n  user_all_tables t,\r\n  user_constraints cons,\r\n  user_cons_columns cols\r\nWHERE \r\n  cons.table_name NOT LIKE 'BIN$%'\r\n  AND t.nested = 'NO'\r\n  AND cons.constraint_type IN ('C')\r\n  AND cons.constraint_name NOT LIKE 'BIN$%'\r\n  AND t.table_name = cons.table_name\r\n  AND t.secondary = 'N'\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", schemaName);
                    }
                    // Fallback without the secondary test.
                    return string.Format("SELECT\r\ncons.table_name,\r\ncons.constraint_name,\r\ncols.column_name\r\nFROM \r\n  user_all_tables t,\r\n  user_constraints cons,\r\n  user_cons_columns cols\r\nWHERE \r\n  cons.table_name NOT LIKE 'BIN$%'\r\n  AND t.nested = 'NO'\r\n  AND cons.constraint_type IN ('C')\r\n  AND cons.constraint_name NOT LIKE 'BIN$%'\r\n  AND t.table_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", schemaName);

                case "Columns of View":
                    // Name, data type and comment of each view column. user_tab_columns is
                    // comma-joined to user_views on the view name, and the comment LEFT JOIN binds
                    // to cols. The list is sorted by view and then column_id.
                    if (serverVersion >= 121020)
                    {
                        // Adds ORIGIN_CON_ID = {1} to the comment join, so containerId is
                        // required.
                        return string.Format("SELECT cols.TABLE_NAME, cols.COLUMN_NAME, cols.DATA_TYPE, c.COMMENTS\r\nFROM\r\n  user_views v,\r\n  user_tab_columns cols\r\n  LEFT JOIN user_col_comments c ON cols.TABLE_NAME = c.TABLE_NAME AND cols.COLUMN_NAME = c.COLUMN_NAME AND c.ORIGIN_CON_ID = {1}\r\nWHERE  \r\n  v.VIEW_NAME NOT LIKE 'BIN$%'\r\n  AND v.VIEW_NAME NOT LIKE 'MLOG$_BIN$%'\r\n  AND v.VIEW_NAME != '_NEXT_OBJECT'\r\n  AND v.VIEW_NAME != '_default_auditing_options_'  \r\n  AND v.VIEW_NAME = cols.table_name\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_id,\r\n  cols.column_name", schemaName, containerId);
                    }
                    // Fallback that matches comments on table and column name only.
                    return string.Format("SELECT cols.TABLE_NAME, cols.COLUMN_NAME, cols.DATA_TYPE, c.COMMENTS\r\nFROM\r\n  user_views v,\r\n  user_tab_columns cols\r\n  LEFT JOIN user_col_comments c ON cols.TABLE_NAME = c.TABLE_NAME AND cols.COLUMN_NAME = c.COLUMN_NAME\r\nWHERE  \r\n  v.VIEW_NAME NOT LIKE 'BIN$%'\r\n  AND v.VIEW_NAME NOT LIKE 'MLOG$_BIN$%'\r\n  AND v.VIEW_NAME != '_NEXT_OBJECT'\r\n  AND v.VIEW_NAME != '_default_auditing_options_'  \r\n  AND v.VIEW_NAME = cols.table_name\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_id,\r\n  cols.column_name", schemaName);

                case "View Constraints":
                    // Unique and primary key constraints declared on views, with table_name
                    // renamed view_name. This query has no BIN$ filter.
                    return string.Format("SELECT\r\n  cons.table_name AS view_name,\r\n  cons.constraint_name,\r\n  cons.CONSTRAINT_TYPE,\r\n  cons.STATUS,\r\n  cons.VALIDATED,\r\n  cons.DEFERRABLE,\r\n  cons.DEFERRED,\r\n  cons.RELY,\r\n  cons.GENERATED,\r\n  cons.BAD,\r\n  cons.last_change\r\nFROM \r\n  user_objects o,\r\n  user_constraints cons\r\nWHERE\r\n  o.object_type = 'VIEW'   \r\n  AND o.object_name = cons.table_name\r\n  AND cons.constraint_type IN ('U', 'P')\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name", schemaName);

                case "View Constraint Columns":
                    // Columns of those U and P view constraints in position order, joined on owner
                    // and constraint name, with view names starting with BIN$ excluded.
                    return string.Format("SELECT\r\ncons.table_name AS view_name,\r\ncons.constraint_name,\r\ncols.column_name\r\nFROM \r\n  user_objects o,\r\n  user_constraints cons,\r\n  user_cons_columns cols\r\nWHERE\r\n  o.object_type = 'VIEW' \r\n  AND cons.table_name NOT LIKE 'BIN$%'\r\n  AND cons.constraint_type IN ('U', 'P')  \r\n  AND o.object_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", schemaName);

                case "View Foreign Keys":
                    // Referential constraints on views owned by the escaped schema name. c2 is (+)
                    // outer-joined on the referenced owner and constraint name, so constraints
                    // whose referenced key is not found still appear. r_view comes from the scalar
                    // subquery and is NULL when no P or U key with that owner and name is in
                    // user_constraints.
                    return string.Format("SELECT\r\n  c1.table_name AS view_name, c1.owner,\r\n  c1.constraint_name, c1.DELETE_RULE, c1.STATUS,\r\n  c1.VALIDATED, c1.DEFERRABLE, c1.DEFERRED, c1.RELY,\r\n  c1.BAD, c1.GENERATED, c1.last_change, c1.R_OWNER,\r\n  CASE WHEN c1.r_owner IS NOT NULL THEN\r\n    (SELECT table_name \r\n     FROM user_constraints\r\n     WHERE constraint_type IN ('P', 'U')\r\n           AND owner = c1.r_owner\r\n           AND constraint_name = c1.r_constraint_name) \r\n  END AS r_view\r\nFROM \r\n  user_constraints c1,\r\n  user_constraints c2,\r\n  (SELECT view_name\r\n   FROM user_views v) v\r\nWHERE c1.owner = '{0}'\r\n  AND c1.table_name = v.view_name\r\n  AND c1.constraint_type IN ('R')\r\n  AND c1.constraint_name NOT LIKE 'BIN$%'\r\n  AND c1.r_owner = c2.owner (+)\r\n  AND c1.r_constraint_name = c2.constraint_name (+)\r\nORDER BY\r\n  c1.table_name,\r\n  c1.constraint_type,\r\n  c1.constraint_name", schemaName);

                case "View Foreign Key Columns":
                    // Columns of view foreign keys in position order, limited to constraints owned
                    // by the escaped schema name. ref_column is looked up in all_cons_columns by
                    // referenced owner, referenced constraint name and the same position.
                    return string.Format("SELECT\r\ncons.table_name AS view_name,\r\ncons.constraint_name,\r\ncols.column_name,\r\nCASE WHEN cons.r_owner IS NOT NULL THEN\r\n   ( SELECT column_name FROM all_cons_columns\r\n     WHERE constraint_type IN ('R') AND owner = cons.r_owner AND constraint_name = cons.r_constraint_name AND position = cols.position)\r\n     END AS ref_column\r\nFROM \r\n  user_objects o,\r\n  user_constraints cons,\r\n  user_cons_columns cols\r\nWHERE cons.owner = '{0}'\r\n  AND o.object_type = 'VIEW' \r\n  AND cons.table_name NOT LIKE 'BIN$%'\r\n  AND cons.constraint_type IN ('R')\r\n  AND o.object_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", schemaName);

                case "Function Source Text":
                    // Source lines of standalone functions, ordered by NAME and then LINE, so
                    // concatenating TEXT across one name's rows in order rebuilds its full source.
                    return string.Format(" SELECT NAME, TEXT  \r\n  FROM user_source \r\n  WHERE type = 'FUNCTION'\r\n  ORDER BY NAME, LINE", schemaName);

                case "Parameters":
                    if (serverVersion >= 120000)
                    {
                        // Top-level arguments (data_level = 0) of routines outside packages. The
                        // GROUP BY covers every selected column plus POSITION, so identical
                        // argument rows collapse; POSITION is grouped, so it can still drive the
                        // ORDER BY.
                        return string.Format("SELECT object_name, argument_name, OVERLOAD,\r\ndata_type, in_out, data_length, data_precision, data_scale, CHAR_LENGTH\r\n  FROM user_arguments\r\n  WHERE data_level = 0 AND package_name IS NULL\r\n  GROUP BY object_name, POSITION, argument_name, OVERLOAD, data_type, in_out, data_length, data_precision, data_scale, CHAR_LENGTH\r\n  ORDER BY object_name, position", schemaName);
                    }
                    // Fallback without the GROUP BY, so repeated identical argument rows are
                    // returned as they are.
                    return string.Format("SELECT object_name, argument_name, OVERLOAD,\r\ndata_type, in_out, data_length, data_precision, data_scale, CHAR_LENGTH\r\n  FROM user_arguments\r\n  WHERE data_level = 0 AND package_name IS NULL\r\n  ORDER BY object_name, position", schemaName);

                case "Procedure Source Text":
                    // Same as Function Source Text for type PROCEDURE, ordered by name and line.
                    return string.Format(" SELECT NAME, TEXT  \r\n  FROM user_source \r\n  WHERE type = 'PROCEDURE'\r\n  ORDER BY NAME, LINE", schemaName);

                case "Package Source Text":
                    // Package specification source lines, ordered by name and line.
                    return string.Format("SELECT NAME, TEXT  \r\n  FROM user_source \r\n  WHERE type = 'PACKAGE'\r\n  ORDER BY NAME, LINE", schemaName);

                case "Package Body Source Text":
                    // Package body source lines, ordered by name and line the same way.
                    return string.Format(" SELECT s.NAME, s.TEXT  \r\n  FROM user_SOURCE s \r\n  WHERE s.TYPE = 'PACKAGE BODY'\r\n  ORDER BY s.NAME, s.LINE", schemaName);

                case "Package Routines":
                    // Both branches return plain strings without string.Format, so schemaName and
                    // containerId are unused and any brace would stay literal. Each row is one
                    // routine of a package with its overload, and object_type holds the smallest
                    // argument position found for that routine.
                    if (serverVersion >= 121020)
                    {
                        // Starts from user_procedures rows that name a subprogram (procedure_name
                        // IS NOT NULL) and left-joins their arguments by object_id and
                        // subprogram_id. A routine with no argument rows gets NULL in object_type.
                        // For example, positions 0, 1 and 2 give 0, and positions 1 and 2 give 1.
                        return "SELECT procedure_name AS object_name,\r\n       p.object_name AS package_name,\r\n       p.overload,\r\n       MIN(args.position) AS object_type\r\n  FROM user_procedures p\r\n    LEFT JOIN user_arguments args\r\n      ON p.object_id = args.object_id\r\n      AND p.subprogram_id = args.subprogram_id\r\n  WHERE p.procedure_name IS NOT NULL\r\n  GROUP BY procedure_name,\r\n           p.object_name,\r\n           p.overload\r\n  ORDER BY p.object_name,\r\n           p.procedure_name";
                    }
                    // Reads user_arguments alone, grouped by routine, overload and package. There
                    // is no package_name filter, so standalone routines are grouped here too, and
                    // because Oracle sorts NULLs last in ascending order their rows follow the
                    // packaged ones.
                    return "SELECT object_name,\r\n       package_name,\r\n       overload,\r\n       MIN(position) AS object_type\r\n  FROM user_arguments\r\n  GROUP BY object_name,\r\n           overload,\r\n           package_name\r\n  ORDER BY package_name,\r\n           object_name";

                case "ObjectType Source Text":
                    // Specification source of OBJECT types only. The inner join to user_types
                    // drops TYPE source that belongs to other typecodes, such as collection types.
                    return string.Format("SELECT s.NAME, s.TEXT  \r\n  FROM user_source s\r\n  INNER JOIN user_types t ON t.typecode = 'OBJECT' AND t.TYPE_NAME = s.NAME\r\n  WHERE s.type = 'TYPE'\r\n  ORDER BY s.NAME, s.LINE", schemaName);

                case "Object Type Body Source Text":
                    // Type body source lines, ordered by name and line, with no typecode filter.
                    return string.Format(" SELECT s.NAME, s.TEXT  \r\n  FROM user_SOURCE s \r\n  WHERE s.TYPE = 'TYPE BODY'\r\n  ORDER BY s.NAME, s.LINE", schemaName);

                case "Columns of Materialized View":
                    // Columns of materialized views owned by the escaped schema name. The WHERE on
                    // v.OWNER drops user_TAB_COLS rows with no user_mviews match, so the LEFT JOIN
                    // acts as an inner join here. Rows are sorted by column_name within each view,
                    // not by column_id.
                    if (serverVersion >= 120000)
                    {
                        // Adds DEFAULT_ON_NULL after DATA_TYPE_MOD.
                        return string.Format("SELECT cols.TABLE_NAME, cols.COLUMN_NAME, cols.DATA_TYPE, cols.DATA_TYPE_OWNER,\r\n  cols.CHAR_LENGTH, cols.DATA_LENGTH, cols.DATA_PRECISION, cols.DATA_SCALE, cols.CHAR_USED,\r\n  cols.NULLABLE, cols.DATA_DEFAULT, cols.DATA_TYPE_MOD, cols.DEFAULT_ON_NULL\r\n  FROM user_TAB_COLS cols\r\n  LEFT JOIN user_mviews v ON cols.TABLE_NAME = v.mview_name\r\n  WHERE v.OWNER = '{0}' AND v.mview_name not like 'BIN$%'\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_name", schemaName);
                    }
                    // Fallback without DEFAULT_ON_NULL.
                    return string.Format("SELECT cols.TABLE_NAME, cols.COLUMN_NAME, cols.DATA_TYPE, cols.DATA_TYPE_OWNER,\r\n  cols.CHAR_LENGTH, cols.DATA_LENGTH, cols.DATA_PRECISION, cols.DATA_SCALE, cols.CHAR_USED,\r\n  cols.NULLABLE, cols.DATA_DEFAULT, cols.DATA_TYPE_MOD\r\n  FROM user_TAB_COLS cols\r\n  LEFT JOIN user_mviews v ON cols.TABLE_NAME = v.mview_name\r\n  WHERE v.OWNER = '{0}' AND v.mview_name not like 'BIN$%'\r\nORDER BY \r\n  cols.table_name,\r\n  cols.column_name", schemaName);

                case "MaterializedView Contstraints":
                    // C, U, P and R constraints owned by the escaped schema name on materialized
                    // views, excluding BIN$, MLOG$_BIN$ and the two special names. r_table is
                    // resolved by the same scalar subquery as in the table foreign-key query and
                    // is NULL when r_owner is NULL.
                    return string.Format("SELECT\r\n  c1.CONSTRAINT_NAME, c1.TABLE_NAME, c1.CONSTRAINT_TYPE, c1.STATUS, c1.VALIDATED, c1.DEFERRABLE,\r\n  c1.DEFERRED, c1.SEARCH_CONDITION, c1.RELY, c1.BAD, c1.GENERATED, c1.last_change, c1.INDEX_NAME,\r\n  c1.DELETE_RULE, c1.R_OWNER, c1.R_CONSTRAINT_NAME,\r\n  CASE WHEN c1.r_owner IS NOT NULL THEN\r\n    (SELECT table_name \r\n     FROM user_constraints\r\n     WHERE constraint_type IN ('P', 'U')\r\n           AND owner = c1.r_owner\r\n           AND constraint_name = c1.r_constraint_name) \r\n  END AS r_table\r\nFROM  (SELECT * \r\n       FROM user_constraints\r\n       WHERE owner = '{0}'\r\n             AND constraint_type IN ('C', 'U', 'P', 'R')\r\n             AND constraint_name NOT LIKE 'BIN$%') c1\r\n  INNER JOIN \r\n      (SELECT mview_name\r\n       FROM user_mviews t\r\n       WHERE\r\n       t.mview_name NOT LIKE 'BIN$%'\r\n       AND t.mview_name NOT LIKE 'MLOG$_BIN$%'\r\n       AND t.mview_name != '_NEXT_OBJECT'\r\n       AND t.mview_name != '_default_auditing_options_'\r\n       ) tab\r\n    ON c1.table_name = tab.mview_name\r\nORDER BY\r\n  c1.table_name,\r\n  c1.constraint_name,\r\n  c1.constraint_type", schemaName);

                case "Materialized View Unique Contstraint Columns":
                    // Columns of unique and primary key constraints on materialized views, joined
                    // on owner and constraint name and ordered by position.
                    return string.Format("SELECT\r\ncons.table_name,\r\ncons.constraint_name,\r\ncols.column_name\r\nFROM \r\n  user_mviews t,\r\n  user_constraints cons,\r\n  user_cons_columns cols\r\nWHERE \r\n  cons.table_name NOT LIKE 'BIN$%'\r\n  AND cons.constraint_type IN ('U', 'P')\r\n  AND cons.constraint_name NOT LIKE 'BIN$%'\r\n  AND t.mview_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", schemaName);

                case "Materialized View Check Contstraint Columns":
                    // Same as above with constraint_type C, for check constraint columns.
                    return string.Format("SELECT\r\ncons.table_name,\r\ncons.constraint_name,\r\ncols.column_name\r\nFROM \r\n  user_mviews t,\r\n  user_constraints cons,\r\n  user_cons_columns cols\r\nWHERE \r\n  cons.table_name NOT LIKE 'BIN$%'\r\n  AND cons.constraint_type IN ('C')\r\n  AND cons.constraint_name NOT LIKE 'BIN$%'\r\n  AND t.mview_name = cons.table_name\r\n  AND cons.owner = cols.owner\r\n  AND cons.constraint_name = cols.constraint_name\r\nORDER BY\r\n cons.table_name,\r\n cons.constraint_name,\r\n cols.position", schemaName);

                case "Materialized View Indexes":
                    // Indexes on materialized views owned by the escaped schema name, matched on
                    // both table_owner and table name. The constraint join uses the index name, as
                    // in Table Indexes.
                    if (serverVersion >= 110000)
                    {
                        // Adds VISIBILITY after UNIQUENESS.
                        return string.Format("SELECT\r\n  i.TABLE_NAME, i.INDEX_NAME, i.INDEX_TYPE, i.UNIQUENESS, i.VISIBILITY, i.TABLESPACE_NAME, i.PARTITIONED, i.COMPRESSION, i.PREFIX_LENGTH, \r\n  i.STATUS, i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents,\r\n  i.pct_increase, i.freelists, i.freelist_groups, i.buffer_pool, i.LOGGING, i.DEGREE, i.INSTANCES,\r\n  c.CONSTRAINT_TYPE, c.STATUS, c.VALIDATED, c.DEFERRABLE, c.DEFERRED, c.RELY, c.BAD, c.GENERATED, c.last_change,\r\n  i.PARAMETERS, i.ITYP_OWNER, i.ITYP_NAME\r\nFROM\r\n  (SELECT owner, MVIEW_NAME FROM user_MVIEWS v\r\n   WHERE \r\n    v.owner = '{0}'\r\n    AND v.MVIEW_NAME NOT LIKE 'BIN$%'\r\n    AND v.MVIEW_NAME NOT LIKE 'MLOG$_BIN$%'\r\n    AND v.MVIEW_NAME != '_NEXT_OBJECT'\r\n    AND v.MVIEW_NAME != '_default_auditing_options_'\r\n    ) vw,\r\n  user_indexes i\r\n  LEFT JOIN user_constraints c ON i.TABLE_NAME = c.TABLE_NAME AND i.INDEX_NAME = c.CONSTRAINT_NAME\r\nWHERE\r\n  vw.owner = i.table_owner\r\n  AND vw.MVIEW_NAME = i.table_name\r\n  AND i.index_name NOT LIKE 'BIN$%'\r\nORDER BY \r\n  i.table_name, i.index_name", schemaName);
                    }
                    // Fallback without VISIBILITY.
                    return string.Format("SELECT\r\n  i.TABLE_NAME, i.INDEX_NAME, i.INDEX_TYPE, i.UNIQUENESS, i.TABLESPACE_NAME, i.PARTITIONED, i.COMPRESSION, i.PREFIX_LENGTH, \r\n  i.STATUS, i.pct_free, i.ini_trans, i.initial_extent, i.next_extent, i.max_trans, i.min_extents, i.max_extents,\r\n  i.pct_increase, i.freelists, i.freelist_groups, i.buffer_pool, i.LOGGING, i.DEGREE, i.INSTANCES,\r\n  c.CONSTRAINT_TYPE, c.STATUS, c.VALIDATED, c.DEFERRABLE, c.DEFERRED, c.RELY, c.BAD, c.GENERATED, c.last_change,\r\n  i.PARAMETERS, i.ITYP_OWNER, i.ITYP_NAME\r\nFROM\r\n  (SELECT owner, MVIEW_NAME FROM user_MVIEWS v\r\n   WHERE \r\n    v.owner = '{0}'\r\n    AND v.MVIEW_NAME NOT LIKE 'BIN$%'\r\n    AND v.MVIEW_NAME NOT LIKE 'MLOG$_BIN$%'\r\n    AND v.MVIEW_NAME != '_NEXT_OBJECT'\r\n    AND v.MVIEW_NAME != '_default_auditing_options_'\r\n    ) vw,\r\n  user_indexes i\r\n  LEFT JOIN user_constraints c ON i.TABLE_NAME = c.TABLE_NAME AND i.INDEX_NAME = c.CONSTRAINT_NAME\r\nWHERE\r\n  vw.owner = i.table_owner\r\n  AND vw.MVIEW_NAME = i.table_name\r\n  AND i.index_name NOT LIKE 'BIN$%'\r\nORDER BY \r\n  i.table_name, i.index_name", schemaName);

                case "Index Columns of Materialized View":
                    // Index key columns of materialized views, ordered by column_position. The
                    // WHERE on mv.owner removes rows without a user_MVIEWS match, so the LEFT JOIN
                    // keeps only columns of indexes on materialized views owned by the escaped
                    // name.
                    return string.Format("SELECT\r\n ind_c.table_name,\r\n ind_c.column_name,\r\n ind_c.index_name,\r\n ind_c.descend\r\nFROM user_ind_columns ind_c\r\n  LEFT JOIN user_MVIEWS mv ON ind_c.table_name = mv.MVIEW_NAME\r\nWHERE mv.owner = '{0}'   \r\n  AND mv.MVIEW_NAME NOT LIKE 'BIN$%'\r\n  AND mv.MVIEW_NAME NOT LIKE 'MLOG$_BIN$%'\r\n  AND mv.MVIEW_NAME != '_NEXT_OBJECT'\r\n  AND mv.MVIEW_NAME != '_default_auditing_options_'\r\n  AND ind_c.index_name NOT LIKE 'BIN$%'\r\nORDER BY\r\n ind_c.table_name,\r\n ind_c.index_name,\r\n ind_c.column_position", schemaName);

                case "Columns of Materialized View Log":
                    // Columns of each materialized view log table, where primary is 'YES' when the
                    // column belongs to the master table's primary key.
                    // REPLACE(column_name,'$','') equals the name only when it has no '$', so X$$
                    // (which becomes X) is skipped and X is kept. '{0}' appears three times and
                    // each becomes the escaped schema name.
                    return string.Format("SELECT\r\n  mvl.log_table,\r\n  tc.column_name,\r\n  tc.data_type,\r\n  CASE WHEN EXISTS (\r\n    SELECT 1 \r\n    FROM \r\n      user_cons_columns\r\n    WHERE\r\n      column_name = tc.column_name\r\n      AND owner = '{0}'\r\n      AND table_name = mvl.master\r\n      AND constraint_name = (SELECT\r\n                               constraint_name\r\n                             FROM\r\n                               user_constraints\r\n                              WHERE constraint_type = 'P'\r\n                              AND owner='{0}'\r\n                              AND table_name = mvl.master))\r\n    THEN 'YES' ELSE 'NO' END AS primary\r\nFROM (SELECT log_table, master FROM user_mview_logs WHERE log_owner = '{0}') mvl,\r\n     (SELECT table_name, column_name, data_type FROM user_tab_columns WHERE column_name = REPLACE(column_name,'$','')) tc\r\nWHERE\r\n  mvl.log_table = tc.table_name\r\n  AND tc.table_name NOT LIKE 'BIN$%'\r\nORDER BY\r\n  tc.table_name,\r\n  tc.column_name", schemaName);

                case "Columns of Cluster":
                    // Columns of every object typed CLUSTER in user_objects, read from
                    // user_tab_cols and sorted by table name and column_id.
                    return string.Format("SELECT\r\n  c.TABLE_NAME, c.COLUMN_NAME, c.DATA_TYPE, c.CHAR_LENGTH, c.DATA_LENGTH, c.DATA_PRECISION, c.DATA_SCALE, c.CHAR_USED\r\nFROM\r\n  user_tab_cols c,\r\n  (SELECT object_name FROM user_objects WHERE object_type = 'CLUSTER') tt\r\nWHERE\r\n  c.table_name = tt.object_name\r\n  AND c.table_name NOT LIKE 'BIN$%'\r\nORDER BY\r\n  table_name,\r\n  column_id", schemaName);

                case "Synonym Base Object Properties":
                    // Each synonym with its target owner and name, plus the target's OBJECT_TYPE
                    // when user_objects has a whole object of one of the listed types with that
                    // name; otherwise OBJECT_TYPE is NULL. The match uses the name only, not
                    // table_owner.
                    return string.Format("SELECT s.SYNONYM_NAME, s.table_owner, s.table_name, t.OBJECT_TYPE\r\n  FROM user_synonyms s\r\n  LEFT JOIN user_objects t ON t.OBJECT_NAME = s.TABLE_NAME AND t.SUBOBJECT_NAME IS NULL\r\n   AND t.OBJECT_TYPE IN ('TABLE', 'VIEW', 'PACKAGE', 'FUNCTION', 'PROCEDURE', 'TYPE', 'SEQUENCE', 'SYNONYM', 'MATERIALIZED VIEW', 'JAVA SOURCE')\r\nWHERE\r\n  s.SYNONYM_NAME not like 'BIN$%'\r\nORDER BY\r\n  s.SYNONYM_NAME", schemaName);

                case "User":
                    // Plain string: the current account's name and creation time from user_users.
                    return "select u.USERNAME, u.CREATED\r\n from user_users u ORDER BY u.USERNAME";

                case "User Role Privileges":
                    // ORDER BY 1 sorts by the first output column, GRANTEE. Role grants are kept
                    // only when their USERNAME is found in USER_USERS.
                    return "SELECT USER_ROLE_PRIVS.USERNAME AS GRANTEE, GRANTED_ROLE, ADMIN_OPTION, DEFAULT_ROLE FROM USER_ROLE_PRIVS JOIN USER_USERS ON USER_ROLE_PRIVS.USERNAME = USER_USERS.USERNAME ORDER BY 1";

                case "Users System Privileges":
                    // System privileges of the current account, kept through the join to
                    // USER_USERS and sorted by user name.
                    return "SELECT P.USERNAME, p.PRIVILEGE, p.ADMIN_OPTION\r\n  FROM USER_SYS_PRIVS p\r\n  INNER JOIN USER_USERS u ON u.USERNAME = p.USERNAME\r\n  ORDER BY p.USERNAME";

                case "User Object Permissions":
                    // UNION ALL of object grants from user_tab_privs and column grants from
                    // user_col_privs, both kept only when the grantee is the current user. The
                    // first branch supplies a placeholder column_name and the second the literal
                    // object_type 'column', so both have seven columns in the same order. The
                    // final ORDER BY sorts the combined rows by the first branch's column names.
                    return "SELECT p.GRANTOR,\r\n      p.grantee,\r\n      p.privilege,\r\n      '' AS column_name,\r\n      p.table_name,\r\n      o.object_type,\r\n      p.grantable\r\n  FROM user_tab_privs p\r\n  INNER JOIN user_users u ON u.USERNAME = p.GRANTEE\r\n  INNER JOIN user_objects o ON o.OBJECT_NAME = p.table_name\r\n  WHERE o.object_type IN ('TABLE', 'VIEW', 'PACKAGE', 'FUNCTION', 'PROCEDURE', 'SEQUENCE', 'TYPE', 'SYNONYM', 'MATERIALIZED VIEW', 'JAVA SOURCE')\r\nUNION ALL\r\nSELECT p.GRANTOR,\r\n      p.grantee,\r\n      p.privilege,\r\n      p.column_name,\r\n      p.table_name,\r\n      'column' as object_type,\r\n      p.grantable \r\n  FROM user_col_privs p\r\n  INNER JOIN user_users u ON u.USERNAME = p.GRANTEE\r\nORDER BY GRANTOR, grantee, privilege, table_name, column_name";

                case "Dependencies":
                    // Formats the shared DependencyQueries.UserDependenciesQuery text with the
                    // escaped schema name, so the same brace and placeholder rules apply to that
                    // string.
                    return string.Format(DependencyQueries.UserDependenciesQuery, schemaName);

                case "AttributeClustered":
                    // Plain string over User_CLUSTERING_TABLES with each table's clustering type,
                    // load and data-movement options and zonemap flag; schemaName is not used.
                    return "SELECT t.owner, t.table_name, t.clustering_type, t.on_load, t.on_datamovement, t.with_zonemap FROM User_CLUSTERING_TABLES t\r\nORDER BY t.table_name";

                case "AttributeClusteredOrders":
                    // Clustering key columns sorted by table, groupid and position, so each key
                    // group keeps its column order.
                    return "SELECT t.owner, t.table_name, t.detail_owner, t.detail_name, t.detail_column, t.groupid, t.position FROM User_CLUSTERING_KEYS t\r\nORDER BY t.table_name, t.groupid, t.position";

                case "AttributeClusteredJoins":
                    // Clustering dimensions joined to their joins where tab2 is the dimension,
                    // matched on table name, dimension owner and dimension name; a dimension with
                    // several joins gives several rows.
                    return "SELECT d.table_name, d.dimension_owner, d.dimension_name, j.tab1_owner, j.tab1_name, j.tab1_column, j.tab2_owner, j.tab2_name, j.tab2_column\r\nFROM USER_CLUSTERING_DIMENSIONS d JOIN USER_CLUSTERING_JOINS j ON (d.table_name = j.table_name AND d.dimension_owner = j.tab2_owner AND d.dimension_name = j.tab2_name)\r\nORDER BY d.table_name";

                case "NestedTables":
                    // CONNECT BY walks from each nested table to the nested tables stored inside
                    // it, where a child's PARENT_TABLE_NAME equals the prior row's TABLE_NAME.
                    // With no START WITH every row starts its own walk, so a row is returned once
                    // for each chain that reaches it. If B is nested in A and C in B, (B,A)
                    // appears once and (C,B) twice.
                    return string.Format("SELECT \r\n      nt.TABLE_NAME,\r\n      nt.PARENT_TABLE_NAME\r\n    FROM USER_NESTED_TABLES nt\r\n    CONNECT BY nt.PARENT_TABLE_NAME = PRIOR nt.TABLE_NAME\r\n    ORDER BY nt.PARENT_TABLE_NAME", schemaName);

                case "Nested Table Columns":
                    // Uses the same hierarchical walk, so rows repeat in the same way. It then
                    // LEFT JOINs user_tab_cols on parent table and column only to sort by the
                    // parent's column order; no cols column is selected.
                    return string.Format("SELECT \r\n      nt.PARENT_TABLE_NAME,\r\n      nt.PARENT_TABLE_COLUMN,\r\n      nt.TABLE_NAME,\r\n      nt.STORAGE_SPEC,\r\n      nt.RETURN_TYPE\r\n    FROM (\r\n      SELECT \r\n        nt.PARENT_TABLE_NAME,\r\n        nt.PARENT_TABLE_COLUMN,\r\n        nt.TABLE_NAME,\r\n        nt.STORAGE_SPEC,\r\n        nt.RETURN_TYPE\r\n      FROM USER_NESTED_TABLES nt\r\n    CONNECT BY nt.PARENT_TABLE_NAME = PRIOR nt.TABLE_NAME\r\n    ) nt\r\n    LEFT JOIN user_tab_cols cols ON nt.PARENT_TABLE_NAME = cols.table_name AND nt.PARENT_TABLE_COLUMN = cols.column_name\r\n    ORDER BY \r\n      cols.table_name,\r\n      cols.column_id,\r\n      cols.column_name", schemaName);

                default:
                    // Any label not matched above returns string.Empty, so an unknown category
                    // gives the caller empty text instead of an exception.
                    return string.Empty;
            }
        }
    }
}
