/*
 * Chooses one of three query builders by the server's privilege flag, then by schema type, passing
 * each the statement, server version, name after DoubleStringQuote, and optional container id.
 */
using Devart.SytaTor;
using Devart.Shell;

namespace App.Oracle.Metadata
{
	internal static partial class DictionaryQueries
	{
		public static string BuildQuotedObjectName(string stmt, IServerInformation serverInformation, SchemaType type, string objectName)
		{
			ISchemaObjectNameConverter container = ServiceManager.GetContainer(serverInformation.Provider).Resolve<ISchemaObjectNameConverter>();
			// Stays null unless the server supports ContainerId, so the builders then get no
			// container id.
			int? containerId = null;
			if (serverInformation.IsPropertySupported("ContainerId"))
			{
				containerId = (int)serverInformation.GetProperty("ContainerId");
			}
			// This is checked before the schema type, so with privileges a System object takes the
			// same path as any other type.
			if ((bool)serverInformation.GetProperty("HasDbaPrivileges"))
			{
				return DictionaryQueries.CatalogQuery(stmt, serverInformation.ServerVersionNumber, container.DoubleStringQuote(objectName), containerId);
			}
			if (type == SchemaType.System)
			{
				return DictionaryQueries.GetObjectQuery(stmt, serverInformation.ServerVersionNumber, container.DoubleStringQuote(objectName), containerId);
			}
			return DictionaryQueries.BuildObjectQuery(stmt, serverInformation.ServerVersionNumber, container.DoubleStringQuote(objectName), containerId);
		}
	}
}
