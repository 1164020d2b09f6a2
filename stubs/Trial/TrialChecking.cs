// Stand-in for the maker's trial checker framework (Devart.SytaTor.Trial.TrialCheckerBase and
// LicenseUtils), which the program's TrialEvaluation.TrialChecker builds on. It keeps the check in
// force: it asks for the evaluation form (so the licence is validated) and computes no reminder days.
using System;

namespace Devart.SytaTor.Trial
{
	/// <summary>
	/// Base class of the program's trial checkers; the checkers use none of its members.
	/// </summary>
	public abstract class TrialCheckerBase
	{
	}

	public static class LicenseUtils
	{
		static LicenseUtils()
		{
			ShowEvaluationForm = true;
		}

		/// <summary>
		/// When set, a trial checker validates the licence of the product when asked to check it.
		/// </summary>
		public static bool ShowEvaluationForm { get; set; }

		/// <summary>
		/// When set, a trial checker ends the process at once (TerminateProcess) instead of throwing
		/// OperationCanceledException to the program's start.
		/// </summary>
		public static bool TerminateProcess { get; set; }

		/// <summary>
		/// The number of the evaluation reminder due now (1 to 5 shows one). No trial is counted
		/// here, so none is due.
		/// </summary>
		public static int MrbEMEyk6b()
		{
			return 0;
		}

		/// <summary>
		/// The text a trial checker ends with: the message it was given, trimmed.
		/// </summary>
		public static string wFtwmVZXdM(string message)
		{
			return message == null ? string.Empty : message.Trim();
		}
	}
}
