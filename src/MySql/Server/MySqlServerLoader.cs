/*
 * Fills the server root model with version, connection and configuration details. The version
 * number comes from the context, and host and port come from the connection string. The remaining
 * details come from a list of server variables, whose query depends on the server version. Read
 * consumes the whole variable list in one call, matching each variable name and copying its value
 * into the model.
 */
using System;
using System.Data;
using Devart.Data.MySql;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Metadata.Readers;
using ServerVariables;

namespace MySql.Server
{
    internal class MySqlServerLoader : ReaderBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public MySqlServerLoader() 
            : base("Server")
        {
        }

        /// <summary>
        /// Thresholds are checked from the highest down: 50700 or more uses SHOW GLOBAL VARIABLES,
        /// 50100 or more uses the query from ServerVariablesLoader, and anything lower uses plain
        /// SHOW VARIABLES. A version number of 50640 takes the middle branch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override string GetQuery(string tableSchema)
        {
            if (IsUseVersionVariable())
            {
                return "SHOW GLOBAL VARIABLES;";
            }

            if (IsUseCharsetVariable())
            {
                return ServerVariablesLoader.GetVariablesQuery();
            }
            return "SHOW VARIABLES;";
        }

        /// <summary>
        /// This method loops over reader.Read itself, so every remaining variable row is handled in
        /// one call. Column 0 holds the variable name and column 1 its value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override void Read(IDataReader reader)
        {
            // The server root object is cast to MySqlServerModel, and its Location is cast to
            // IServerLocation to reach the connection.
            MySqlServerModel serverModel = (MySqlServerModel) Context.GetRootModel(DbObjectType.Server);
            IServerInformation info = Context.ServerInfo;

            serverModel.ServerVersion = info.ServerVersionNumber;

            IDataConnectionSupport connection = ((IServerLocation)serverModel.Location).Connection;
            serverModel.ServerName = connection.DataConnection.Name;
            // Host and port are parsed from the connection string, not from server variables.
            MySqlConnectionStringBuilder csb = new MySqlConnectionStringBuilder(connection.ConnectionString);
            serverModel.Hostname = csb.Host;
            serverModel.Port = csb.Port;

            while (reader.Read())
            {
                // The name is upper-cased so the cases below match whatever case the server uses.
                // Variables not listed are ignored, and a repeated name overwrites the earlier
                // value.
                string varialbe = reader.GetString(0).ToUpperInvariant();
                switch (varialbe)
                {
                    case "VERSION":
                        serverModel.Version = reader.GetString(1);
                        // The Contains check is case-sensitive: a version such as
                        // 10.5.8-MariaDB-log gives MariaDB, and anything without that exact
                        // substring gives MySQL.
                        serverModel.ProductName = serverModel.Version.Contains("MariaDB")
                                                      ? "MariaDB"
                                                      : "MySQL";
                        break;
                    case "VERSION_COMPILE_MACHINE":
                        serverModel.VersionCompileMachine = reader.GetString(1);
                        break;
                    case "VERSION_COMPILE_OS":
                        serverModel.Platform = reader.GetString(1);
                        break;

                    case "VERSION_COMMENT":
                        serverModel.VersionComment = reader.GetString(1);
                        break;

                    case "BASEDIR":
                        serverModel.RootDirectory = reader.GetString(1);
                        break;

                    case "SQL_MODE":
                        serverModel.SqlMode = reader.GetString(1);
                        break;

                    case "COLLATION_SERVER":
                        serverModel.CollationName = reader.GetString(1);
                        break;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        [System.Runtime.CompilerServices.SpecialName]
        private bool IsUseVersionVariable()
        {
            return Context.ServerInfo.ServerVersionNumber >= 50700;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        [System.Runtime.CompilerServices.SpecialName]
        private bool IsUseCharsetVariable()
        {
            return Context.ServerInfo.ServerVersionNumber >= 50100;
        }
    }
}
