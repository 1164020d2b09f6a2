/*
 * Declares the "Shell" option group. It sets defaults: the StartPage startup action, the database
 * selector and, when the ProductTour feature exists, the tour at start. It turns update checks on
 * startup and the main-form skin on by default. SetDefaults also turns on the encoding file
 * dialog.
 */
namespace App.ShellOptions
{
	using  Devart.Shell;
	using  Devart.Shell.Studio;


	[	OptionGroup (Name = "Shell"), 
	]
	internal class ShellOptionGroup : StudioShellOptionGroup
	{
		public ShellOptionGroup ()
		{
			AddOption ("StartupAction", dd.StartupAction.StartPage);
			AddOption ("DbSelectorEnabled", ( bool ) true);
			if (ServiceManager.Features.IsAvailable ("ProductTour"))
			{
				AddOption ("ShowProductTourOnStart", true);
			}

			ChangeDefaultValue ("CheckUpdatesOnStartup", true);
			ChangeDefaultValue ("EnableMainFormSkin", true);
		}

		public override void SetDefaults ()
		{
			base.SetDefaults ();
			SetValue ("UseEncodingFileDialog", true);
		}
	}
}
