using System;
using System.Text;
using Devart.Shell;
using Devart.SytaTor.Documenter;
using Documenter.Html;

namespace Devart.SytaTor.Wcf.Documenter
{
	/// <summary>
	/// What the documenter program does when an add-in asks it to document a database: it opens a
	/// new documentation project of the provider with a connection made from the connection string,
	/// and loads it with that database chosen.
	/// </summary>
	internal static class DocumentationRequest
	{
		/// <summary>
		/// Runs on the shell's window thread; WCF calls come in on a pool thread.
		/// </summary>
		/// <exception cref="InvalidOperationException">The provider makes no connection from the
		/// connection string.</exception>
		public static void Open(Guid providerId, string connectionString, string database)
		{
			if (ServiceManager.SyncInvoke != null && ServiceManager.SyncInvoke.InvokeRequired)
			{
				ServiceManager.SyncInvoke.Invoke(new Action<Guid, string, string>(Open), new object[] { providerId, connectionString, database });
				return;
			}
			IDataConnection connection = SytaTorUtils.CreateConnection(providerId, string.Empty, connectionString, string.Empty, ConnectionCreationOptions.Default);
			if (connection == null)
			{
				throw new InvalidOperationException(string.Format("No connection of the provider {0:B} can be made for the documentation of {1}.", providerId, database));
			}
			IDocumentFactory factory = new DocumentFactory(providerId);
			string view = null;
			DocumenterDocument document = (DocumenterDocument)factory.CreateDocument(DocumentUtils.GenerateMoniker(database, ".ddoc"), ref view, true, Encoding.UTF8, null, null, factory.CreateDocData());
			// The connection is set before the document's window is made, so the new project does
			// not ask for connections.
			document.Properties = new DocumentOptions(new[] { connection }, null);
			ServiceManager.Windows.CreateDocumentWindow(document);
			document.GetController().InitializeAsync(new[] { database });
		}
	}
}
