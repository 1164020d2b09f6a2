/*
 * Adjusts the shell's initial tool window and its layout reset to the Shell StartupAction option:
 * with StartPage the start page is shown and becomes the initial window, and with any other action
 * it is hidden and never chosen as initial.
 */
namespace App.Settings
{
	using  Devart.Shell;
	using  Devart.Shell.Studio;


	internal class StudioSettingsController : StudioUserSettingsController
	{
		/// <summary>
		/// Starts from the base choice. If the start page tool window exists, the StartupAction
		/// option can replace that choice with the start page or clear it to null when the base had
		/// chosen the start page. If the start page window does not exist, the base choice is
		/// returned unchanged.
		/// </summary>
		public override IToolWindow GetInitialToolWindow ()
		{
			IToolWindow initialWindow = base.GetInitialToolWindow ();

			dd.StartupAction action = ( dd.StartupAction ) ServiceManager.Options.GetValue ("Shell", "StartupAction");
			IStudioToolWindow startPage = ServiceManager.Windows.FindToolWindow (
				Devart.SytaTor.ToolWindows.StartPage) as IStudioToolWindow;

			if (startPage != null)
			{
				if (action == dd.StartupAction.StartPage)
				{
					startPage.Visibility = WindowVisibility.Visible;

					if (( IToolWindow ) startPage != initialWindow)
					{
						initialWindow = startPage;
					}
				}
				else
				{
					startPage.Visibility = WindowVisibility.Hidden;
					if (initialWindow == ( IToolWindow ) startPage)
					{
						initialWindow = null;
					}
				}
			}
			return initialWindow;
		}

		public override bool ResetWindowsLayout ()
		{
			bool result = base.ResetWindowsLayout ();
			// The start page is reopened only when the base reset succeeds and StartupAction is
			// StartPage. ShowNoActivate shows it without taking focus from other windows.
			if (result &&
				( dd.StartupAction ) ServiceManager.Options.GetValue ("Shell", "StartupAction") ==
					dd.StartupAction.StartPage)
			{
				IToolWindow startPage =
					ServiceManager.Windows.FindToolWindow (Devart.SytaTor.ToolWindows.StartPage);
				if (startPage != null)
				{
					startPage.ShowNoActivate ();
				}
			}
			return result;
		}
	}
}
