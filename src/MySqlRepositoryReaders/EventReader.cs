using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Metadata.Readers;

namespace MySqlRepositoryReaders
{
	/// <summary>
	/// The scheduled events of the database (information_schema.EVENTS).
	/// </summary>
	internal class EventReader : ReaderBase
	{
		private IDbObjectModel database;

		public EventReader()
			: base("Events")
		{
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			// Must run before Read, which takes the UID and name of this model for every event.
			database = Context.GetRootModel(DbObjectType.Database);
		}

		public override string GetQuery(string schemaName)
		{
			// The schema is compared through the @schema parameter rather than formatted into the
			// text, and the comparison is case-insensitive.
			return @"SELECT e.event_name
, e.definer
, e.time_zone
, e.event_definition
, e.event_type
, e.execute_at
, e.interval_value
, e.interval_field
, e.sql_mode
, e.starts
, e.ends
, e.status
, e.on_completion
, e.created
, e.last_altered
, e.last_executed
, e.event_comment
  FROM information_schema.EVENTS e
  WHERE LOWER(e.event_schema) = LOWER(@schema)
  ORDER BY e.event_name;";
		}

		public override void Read(IDataReader reader)
		{
			MySqlEventModel model = new MySqlEventModel(new ObjectModelName(Context.NameConverter), GetServerLocation());
			model.Name = reader.GetString(reader.GetOrdinal("event_name"));
			model.Definer = reader.GetString(reader.GetOrdinal("definer"));
			model.TimeZone = reader.GetString(reader.GetOrdinal("time_zone"));
			model.SetCachedString(DbObjectModelPropertyID.DefinitionText, reader.GetString(reader.GetOrdinal("event_definition")), Cache);
			model.EventType = reader.GetString(reader.GetOrdinal("event_type"));
			// execute_at, starts, ends and last_executed can be NULL and map to null.
			model.ExecuteAt = ReadValue<DateTime?>(reader, "execute_at", null);
			model.IntervalValue = reader.GetString(reader.GetOrdinal("interval_value"));
			model.IntervalField = reader.GetString(reader.GetOrdinal("interval_field"));
			model.SqlMode = reader.GetString(reader.GetOrdinal("sql_mode"));
			model.Starts = ReadValue<DateTime?>(reader, "starts", null);
			model.Ends = ReadValue<DateTime?>(reader, "ends", null);
			model.Status = reader.GetString(reader.GetOrdinal("status"));
			model.OnCompletion = reader.GetString(reader.GetOrdinal("on_completion"));
			// created and last_altered are read without a null check; GetDateTime throws on NULL.
			model.CreateDate = reader.GetDateTime(reader.GetOrdinal("created"));
			model.ModifyDate = reader.GetDateTime(reader.GetOrdinal("last_altered"));
			model.LastExecuted = ReadValue<DateTime?>(reader, "last_executed", null);
			model.Description = reader.GetString(reader.GetOrdinal("event_comment"));
			// Events hang directly under the database, which is both root and parent.
			model.RootUID = model.ParentUID = database.UID;
			model.Parent = GetReference(database.Name, DbObjectType.Database);
			IntegrateModel(model);
		}
	}
}
