/*
 * Fills the existing root server model from one query of the current user: the version number from
 * server info, the server name from the connection, and CurrentUser from the USER column.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	
	internal class ServerReader : MetadataReaderBase
	{
	
		public ServerReader() : base("Server")
		{
		}
		
		public override string GetQuery(string objectName)
		{
			// The object name is ignored; the query is fixed.
			return "SELECT USER FROM \"PUBLIC\".dual";
		}
		
		public override void Read(IDataReader reader)
		{
			OracleServerModel oracleServerModel = (OracleServerModel)base.Context.GetRootModel(DbObjectType.Server);
			IServerInformation serverInfo = base.Context.ServerInfo;
			oracleServerModel.ServerVersion = serverInfo.ServerVersionNumber;
			IDataConnectionSupport connection = ((IServerLocation)oracleServerModel.Location).Connection;
			oracleServerModel.ServerName = connection.DataConnection.Name;
			oracleServerModel.CurrentUser = reader.GetString(reader.GetOrdinal("USER"));
		}
	}
}
