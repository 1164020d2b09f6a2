// Stand-in for the maker's trial user interface (Devart.SytaTor.Trial.TrialUI), which the Studio main
// window sets up (SetupUI) and whose command handlers it registers. This stand-in adds no activation or
// purchase commands; it only records what the window asked for.
using System;

namespace Devart.SytaTor.Trial
{
	public static class TrialUI
	{
		/// <summary>
		/// The year passed to SetupUI (0 before the call).
		/// </summary>
		public static int ProductYear { get; private set; }

		public static bool IsSetUp { get; private set; }

		public static bool StandAlone { get; private set; }

		/// <summary>
		/// The command target whose handlers were registered last (null before the call).
		/// </summary>
		public static object CommandTarget { get; private set; }

		public static void SetupUI(int productYear, bool standAlone)
		{
			ProductYear = productYear;
			StandAlone = standAlone;
			IsSetUp = true;
		}

		public static void RegisterCommandHandlers(object target)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			CommandTarget = target;
		}
	}
}
