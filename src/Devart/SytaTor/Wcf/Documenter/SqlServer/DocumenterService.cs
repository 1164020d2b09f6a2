/*
 * Starts documentation generation from a COM-visible entry point: the work runs on a background
 * task that calls LoadServer, casts the inherited Service to the documenter contract and forwards
 * the connection string and database to it.
 */
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Devart.SytaTor.IPC;
using Devart.SytaTor.Threading;
using Devart.SytaTor.Wcf.Documenter;

namespace Devart.SytaTor.Wcf.Documenter.SqlServer
{
	[ComVisible(true)]
	[Guid("DA43DA12-B043-4496-8824-48B4574418E5")]
	public class DocumenterService : SytaTorService, IDocumenterFeature
	{
		public const string Url = "net.pipe://localhost/SytaTorDocumenterService";
		public const string ApplicationName = @"..\documenter.exe";

		protected override string ServiceUrl => Url;

		protected override string ApplicationExeName => ApplicationName;

		public Task GenerateDocumentation(string connectionString, string database)
		{
			return Task.Factory.StartNew(() =>
			{
				LoadServer(true, true);
				// The cast throws InvalidCastException if Service does not implement
				// IWcfDocumenterFeature, and the returned task then faults instead of the caller
				// seeing the exception directly.
				var wcfDocumenterFeature = (IWcfDocumenterFeature)Service;
				wcfDocumenterFeature.GenerateDocumentation(connectionString, database);
			});
		}
	}
}
