// Own code (missing from the first commit): Licensing.ILicenseService, the WCF contract of the floating
// licence server that TryValidateRemote and LicenseMonitor talk to over net.tcp: one call to take a
// licence seat and one for the periodic check and release. No server is part of the program; the
// endpoint comes from licence data and is pinned to this machine (see LicenseServerSettings).
using System.ServiceModel;

namespace Licensing
{
	[ServiceContract]
	internal interface ILicenseService
	{
		/// <summary>
		/// Takes a seat: the request carries a nonce, the machine code and the machine name.
		/// </summary>
		[OperationContract]
		byte[] Activate(byte[] request);

		/// <summary>
		/// Checks (flag 1) or releases (flag 2) a seat.
		/// </summary>
		[OperationContract]
		byte[] EIGwTGOrLkVIf0FnPhJw9iR(byte[] request);
	}
}
