// Own code (missing from the first commit): the static licence service that LicenseStateCache reads
// (L8piwKf0wUjsIKqrbQo.LicenseService) and the process context it is keyed by
// (LwAugRrAL5BV2q8v50.pkykZFbUAIUm9yAWZf). They are the same layer as 008's
// LicenseManagement.LicenseManager, Diagnostics2 and ProcessContext (RefreshHardwareId does exactly
// what LicenseManager.GetHardwareId does), so they answer through it: one licence state.
using System.Collections;
using LicenseManagement;

namespace L8piwKf0wUjsIKqrbQo
{
	internal static class LicenseService
	{
		/// <summary>
		/// Loads the licence data file at the path (unlicensed unless it is signed with the product's
		/// key).
		/// </summary>
		internal static void XMB32RiF68(string path)
		{
			LicenseManager.SetLicenseData(LicenseRecord.Load(path));
		}

		/// <summary>Licensed.</summary>
		internal static bool GUp3bCFFVI()
		{
			return LicenseManager.Licensed;
		}

		/// <summary>Days remaining.</summary>
		internal static int diULwgH3An()
		{
			return LicenseManager.GetDaysRemaining();
		}

		/// <summary>In trial.</summary>
		internal static bool KCU3XPyVj7()
		{
			return LicenseManager.IsInTrial();
		}

		/// <summary>Usage count.</summary>
		internal static int R6jLcDG5HF()
		{
			return LicenseManager.GetRunCount();
		}

		/// <summary>Sets the context hardware ids are computed in.</summary>
		internal static void eyY3jIkw5n(string contextId)
		{
			Diagnostics2.SetContext(contextId);
		}

		/// <summary>The hardware id in the current context.</summary>
		internal static string WqA3Y1Sgyn()
		{
			return Diagnostics2.GetHardwareId();
		}

		internal static string License_HardwareID
		{
			get { return LicenseManager.GetHardwareId(); }
		}

		/// <summary>The licence's properties.</summary>
		internal static SortedList DlXLo3Jwvx()
		{
			LicenseRecord data = LicenseManager.GetLicenseData();
			return data == null ? new SortedList() : new SortedList(data.GetProperties());
		}
	}
}

namespace LwAugRrAL5BV2q8v50
{
	internal static class pkykZFbUAIUm9yAWZf
	{
		internal static ContextHandle YD2MvRSr5s()
		{
			return new ContextHandle(ProcessContext.GetCurrent());
		}
	}

	internal sealed class ContextHandle
	{
		private readonly ProcessContext context;

		internal ContextHandle(ProcessContext context)
		{
			this.context = context;
		}

		/// <summary>The id of the context.</summary>
		internal string a0TM7LI4eT()
		{
			return context.GetId();
		}
	}
}
