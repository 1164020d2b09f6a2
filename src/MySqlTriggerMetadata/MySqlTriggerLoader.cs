/*
 * Loads the triggers of one schema from information_schema.triggers into trigger models under the
 * database root cached by BeforeFetch. The query joins the view to itself twice to find the
 * neighbouring triggers of the same table, event and timing by action_order, and these fill
 * Precedes and Follows. Read stores the action statement as the cached body string.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Metadata.Readers;

namespace MySqlTriggerMetadata
{
    using Devart.SytaTor.DbObjectModels.MySql;

    internal class MySqlTriggerLoader
        : ReaderBase
    {
        /// <summary>
        /// Public static name that the constructor passes to the base class as the reader's kind.
        /// </summary>
        public static string ObjectKindName = "Trigger";
        private IDbObjectModel Database;

        public MySqlTriggerLoader()
            : base(ObjectKindName)
        {
            ;
        }

        public override string GetQuery(string serverName)
        {
            // serverName is used as the schema name and compared case-insensitively. For triggers
            // with action_order 1, 2 and 3 on one table, event and timing, trigger 2 gets
            // precedes_trigger_name from order 3 and follows_trigger_name from order 1.
            return string.Format(@"SELECT t.TRIGGER_NAME
, t.event_object_schema
, t.event_object_table
, t.definer
, t.sql_mode
, t.event_manipulation
, t.action_timing
, t.action_statement
, p.trigger_name AS precedes_trigger_name
, f.trigger_name AS follows_trigger_name
, t.created
FROM
  information_schema.triggers t
  LEFT JOIN information_schema.triggers p ON
    t.event_object_schema = p.event_object_schema AND
    t.event_object_table = p.EVENT_OBJECT_TABLE AND
    t.EVENT_MANIPULATION = p.EVENT_MANIPULATION AND
    t.ACTION_TIMING = p.ACTION_TIMING AND
    t.action_order = p.action_order - 1
  LEFT JOIN information_schema.triggers f ON
    t.event_object_schema = f.event_object_schema AND
    t.event_object_table = f.EVENT_OBJECT_TABLE AND
    t.EVENT_MANIPULATION = f.EVENT_MANIPULATION AND
    t.ACTION_TIMING = f.ACTION_TIMING AND
    t.action_order = f.action_order + 1
  WHERE LOWER(t.event_object_schema) = LOWER('{0}')
  ORDER BY t.TRIGGER_NAME;", QuoteSchemaName(serverName));
        }

        public override void BeforeFetch()
        {
            base.BeforeFetch();

            Database = Context.GetRootModel(DbObjectType.Database);
        }

        public override void Read(IDataReader reader)
        {
            var trigger = new MySqlTriggerModel(new ObjectModelName(Context.NameConverter), GetServer());
            trigger.Name = reader.GetString(reader.GetOrdinal("trigger_name"));
            string schema = reader.GetString(reader.GetOrdinal("event_object_schema"));
            string table = reader.GetString(reader.GetOrdinal("event_object_table"));
            trigger.Target = CreateObjectReference(schema, table, DbObjectType.Table, "TargetObject");
            trigger.Definer = reader.GetString(reader.GetOrdinal("definer"));
            trigger.SqlMode = reader.GetString(reader.GetOrdinal("sql_mode"));
            trigger.Event = reader.GetString(reader.GetOrdinal("event_manipulation"));
            trigger.Timing = reader.GetString(reader.GetOrdinal("action_timing"));
            // The first and last trigger in the order have no neighbour on one side, so the NULL
            // from the LEFT JOIN becomes null here.
            trigger.Precedes = reader.IsDBNull(reader.GetOrdinal("precedes_trigger_name")) ? null : reader.GetString(reader.GetOrdinal("precedes_trigger_name"));
            trigger.Follows = reader.IsDBNull(reader.GetOrdinal("follows_trigger_name")) ? null : reader.GetString(reader.GetOrdinal("follows_trigger_name"));
            trigger.CreateDate = reader.GetDateTime(reader.GetOrdinal("created"));
            var condition = reader.GetString(reader.GetOrdinal("action_statement"));
            // The body goes into the model's cached string slot through the intern pool instead of
            // a plain property.
            trigger.SetCachedString((byte)TriggerModel.CachedIndex.Body, condition, Context.InternPool);
            // Triggers are parented to the database, so root and parent UIDs both take its UID.
            trigger.RootUID = trigger.ParentUID = Database.UID;
            trigger.Parent = CreateReference(Database.Name, DbObjectType.Database);
            AddModel(trigger);
        }
    }
}
