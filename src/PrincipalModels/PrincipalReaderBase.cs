/*
 * Base for principal readers that find an existing MySqlPrincipalModel by the row's PrincipalName.
 * It also matches on host when SupportsRolesForServerTypeZero returns true, and on the name alone
 * otherwise.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.MySql;
using MySqlServerReaders;
using Metadata.CollectionReaders;

namespace PrincipalModels
{
	abstract class PrincipalReaderBase : SingleCollectionReader
	{
		public PrincipalReaderBase(DbObjectType type, string groupName)
			: base(type, groupName)
		{
		}

		protected MySqlPrincipalModel FindPrincipal(IDataReader reader)
		{
			string objectName = reader.GetString(reader.GetOrdinal("PrincipalName"));

			int count = 0;

				if (SupportsRolesForServerTypeZero())
				{
					// The host column is read only in this branch, so the name-only branch never
					// touches it.
					string host = reader.GetString(reader.GetOrdinal("host"));
					return (MySqlPrincipalModel)ObjectFinder.FindModel(collectionCursor.Collection, ref count, p => ((MySqlPrincipalModel) p).Name == objectName && ((MySqlPrincipalModel)p).Host == host);
				}
				else
					return (MySqlPrincipalModel)ObjectFinder.FindModel(collectionCursor.Collection, ref count, p => ((MySqlPrincipalModel)p).Name == objectName);  
		}
	}
}
