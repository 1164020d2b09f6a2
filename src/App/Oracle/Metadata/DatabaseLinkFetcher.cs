/*
 * Builds one database link model per row of the "DatabaseLink" query, taking its UIDs and parent
 * reference from the database root model cached by BeforeFetch, so BeforeFetch must run before
 * Read.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class DatabaseLinkFetcher : MetadataReaderBase
	{
		private IDbObjectModel databaseModel;

		public DatabaseLinkFetcher() : base("Database Links")
		{
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			databaseModel = base.Context.GetRootModel(DbObjectType.Database);
		}

		public override string GetQuery(string safeUser)
		{
			return BuildQuery("DatabaseLink", safeUser);
		}

		public override void Read(IDataReader reader)
		{
			OracleDatabaseLinkModel oracleDatabaseLinkModel = new OracleDatabaseLinkModel(new ObjectModelName(base.Context.NameConverter), GetModelContext());
			// The name, user and creation columns are each looked up under a first name and, when
			// FindColumnOrdinal returns -1, under a second name, so either column set in the
			// result is accepted.
			int ordinal = FindColumnOrdinal(reader, "DB_LINK");
			if (ordinal == -1)
			{
				ordinal = reader.GetOrdinal("NAME");
			}
			oracleDatabaseLinkModel.Name = reader.GetString(ordinal);
			ordinal = FindColumnOrdinal(reader, "USERNAME");
			if (ordinal == -1)
			{
				ordinal = reader.GetOrdinal("USERID");
			}
			// A DBNull or empty user becomes "CONNECTED_USER"; "CURRENT_USER" and any other user
			// name are stored as read.
			string userName = reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
			if (userName.Length == 0)
			{
				oracleDatabaseLinkModel.ConnectTo = "CONNECTED_USER";
			}
			else if (userName == "CURRENT_USER")
			{
				oracleDatabaseLinkModel.ConnectTo = "CURRENT_USER";
			}
			else
			{
				oracleDatabaseLinkModel.ConnectTo = userName;
			}
			oracleDatabaseLinkModel.ServiceName = reader.GetString(reader.GetOrdinal("HOST"));
			ordinal = FindColumnOrdinal(reader, "CREATED");
			if (ordinal == -1)
			{
				ordinal = reader.GetOrdinal("CTIME");
			}
			// Unlike the user column, the creation time gets no DBNull check before GetDateTime.
			oracleDatabaseLinkModel.CreateDate = reader.GetDateTime(ordinal);
			oracleDatabaseLinkModel.RootUID = (oracleDatabaseLinkModel.ParentUID = databaseModel.UID);
			oracleDatabaseLinkModel.Parent = CreateReference(databaseModel.Name, DbObjectType.Database);
			AddModel(oracleDatabaseLinkModel);
		}
	}
}
