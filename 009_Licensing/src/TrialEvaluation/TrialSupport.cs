// Own code (missing from the first commit): the helpers TrialEvaluation.TrialChecker calls under
// obfuscated names, in the namespaces it imports.
// - wixxuYqa5wV4mpedEGw: whether the licence must be validated (the program is not licensed) and whether
//   Terminate may return without ending (never: the check stays in force).
// - LicenseValidator: validates a product's licence through its ILicenseInfo.
// - S1k713qyHjOivDikUSg / EvaluationReminder: the evaluation reminder, which records the reminder due.
using System;
using System.Diagnostics;
using Devart.Shell;

namespace BlFLIZqxscxGBQIZLP9
{
	internal static class wixxuYqa5wV4mpedEGw
	{
		/// <summary>
		/// True while the program holds no licence, so the checker validates.
		/// </summary>
		internal static bool OXfwvpsTNb()
		{
			return !Licensing.ComponentLicenseProvider.IsLicensed;
		}

		/// <summary>
		/// Whether an unchecked licence may skip termination: never.
		/// </summary>
		internal static bool ydow8sc725()
		{
			return false;
		}
	}
}

namespace qHS0Qf0XT9jIKo5Rir
{
	internal static class LicenseValidator
	{
		/// <summary>
		/// Validates the product's licence; true only when it is licensed.
		/// </summary>
		internal static bool bfreGUtXq8(IProductInfo product)
		{
			ILicenseInfo info = product as ILicenseInfo;
			if (info == null)
			{
				return false;
			}
			info.ValidateLicense(true);
			return info.Licensed;
		}
	}
}

namespace G0Ivf6q9eSMO9Ytnb8N
{
	internal sealed class EvaluationReminder
	{
		/// <summary>
		/// The number of the reminder shown last (0 before any).
		/// </summary>
		internal int LastReminder { get; private set; }

		internal void vRPVyXWxBC(int reminder)
		{
			LastReminder = reminder;
			Trace.TraceInformation("Evaluation reminder {0}.", reminder);
		}
	}
}

namespace vFxBduqql3DkBcCZ1il
{
	internal static class S1k713qyHjOivDikUSg
	{
		private static readonly G0Ivf6q9eSMO9Ytnb8N.EvaluationReminder reminder = new G0Ivf6q9eSMO9Ytnb8N.EvaluationReminder();

		internal static G0Ivf6q9eSMO9Ytnb8N.EvaluationReminder VOLVwu55kx()
		{
			return reminder;
		}
	}
}
