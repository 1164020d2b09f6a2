/*
 * Loads the server's databases as MySqlDatabaseModel objects, each attached under the server root
 * model. Servers with version number 50000 or higher are queried through
 * INFORMATION_SCHEMA.SCHEMATA, which also gives charset and collation. Older servers use SHOW
 * DATABASES, which gives names only. The database whose name matches the one passed to GetQuery
 * also becomes the context's root model.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Metadata.Readers;

namespace MySqlDatabases
{
	internal class DatabasesLoader : ReaderBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DatabasesLoader() : base("Databases")
		{
		}

		/// <summary>
		/// Stores the requested database name for SetRootModel, so GetQuery must run before Read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string c)
		{
			this.name = c;
			if (this.SupportsInformationSchema())
			{
				return "SELECT \r\n  SCHEMA_NAME AS name,\r\n  DEFAULT_CHARACTER_SET_NAME AS character_name,\r\n  DEFAULT_COLLATION_NAME AS collation\r\n  FROM INFORMATION_SCHEMA.SCHEMATA;";
			}
			return "SHOW DATABASES;";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			// Read depends on this: SetRootModel takes the parent and root UIDs from rootModel.
			this.rootModel = this.Context.GetRootModel(DbObjectType.Server);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader c)
		{
			MySqlDatabaseModel mySqlDatabaseModel = new MySqlDatabaseModel(new ObjectModelName(this.Context.NameConverter), GetServerLocation());
			mySqlDatabaseModel.Members.LoadUpMask = DbObjectType.Schema;
			// Column 0 is the name in both query forms, so this read does not depend on the server
			// version.
			mySqlDatabaseModel.Name = c.GetString(0);
			if (this.SupportsInformationSchema())
			{
				mySqlDatabaseModel.CharacterSet = c.GetString(c.GetOrdinal("character_name"));
				mySqlDatabaseModel.Collation = c.GetString(c.GetOrdinal("collation"));
			}
			this.SetRootModel(mySqlDatabaseModel);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		private bool SupportsInformationSchema()
		{
			return this.Context.ServerInfo.ServerVersionNumber >= 50000;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetRootModel(IDbObjectModel c)
		{
			// The name comparison is exact and case-sensitive, so only an identically spelled
			// database becomes the context root.
			if (c.Name == this.name)
			{
				this.Context.SetRootModel(c);
			}
			c.RootUID = (c.ParentUID = this.rootModel.UID);
			c.Parent = new DbObjectReference
			{
				Type = DbObjectType.Server
			};
			this.AddModel(c, null);
		}

		private IDbObjectModel rootModel;

		private string name;
	}
}
