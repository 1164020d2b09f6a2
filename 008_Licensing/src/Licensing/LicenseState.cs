// Own code (missing from the first commit): the states the licence component records
// (Licensing.LicenseState) and where it records them (Licensing.StorageKind).
// Declaring LicenseState in namespace Licensing also mends the clash with 009's namespace LicenseState:
// inside namespace Licensing the bare name now finds this type before the outer namespace.
// .LicenseSession.cs names the same two types through the namespaces VGS6eP9UcO8wha3R02 and
// irUIeb55raYRnDqoec; there they are the same values.
namespace Licensing
{
	internal enum LicenseState
	{
		None,
		/// <summary>The server answered that the licence is refused (009: Expired).</summary>
		Rejected,
		/// <summary>No usable answer: empty, undecryptable or unsigned (009: Invalid).</summary>
		Failed,
		/// <summary>The activation heartbeat got no valid answer in time (009: HeartbeatTimeout).</summary>
		ServerUnreachable,
		/// <summary>The floating licence server stopped answering.</summary>
		LostServerConnection,
		/// <summary>A limit tripped on a licence whose AllowProxy flag is set.</summary>
		TimePastTimeUntilCompare,
		/// <summary>A limit tripped otherwise.</summary>
		LogicMalfunction,
	}

	internal enum StorageKind
	{
		/// <summary>States are kept in memory only.</summary>
		None,
		HDD,
		ExternalAssembly,
	}
}

namespace VGS6eP9UcO8wha3R02
{
	internal static class LicenseState
	{
		internal const Licensing.LicenseState ServerUnreachable = Licensing.LicenseState.ServerUnreachable;
	}
}

namespace irUIeb55raYRnDqoec
{
	internal static class StorageKind
	{
		internal const Licensing.StorageKind HDD = Licensing.StorageKind.HDD;
		internal const Licensing.StorageKind ExternalAssembly = Licensing.StorageKind.ExternalAssembly;
	}
}
