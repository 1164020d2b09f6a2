/*
 * Entry point of the application. It validates the license for Startup through
 * ComponentLicenseProvider, both in the static constructor and again in Main. It then builds the
 * init parameters with the Documenter product info, the About splash logo and the
 * DefaultLayout.xml resource. Last, it starts a MainShell inside a using block so that the shell
 * is disposed when Start returns. OperationCanceledException, such as the one CefHost throws when
 * Cef fails to start, is ignored; any other exception goes to ServiceManager.HandleException.
 */
namespace Devart.SytaTor.Studio
{
	using System;
	using  System.ComponentModel;
	using  Devart.Shell;
	using  Devart.Shell.Studio;

	[	LicenseProvider (typeof (global::Licensing.ComponentLicenseProvider)), 
	]
	public class Startup
	{
		static Startup ()
		{
			// Runs before Main. If validation throws here, the type fails to initialize and Main
			// never runs.
			LicenseManager.Validate (typeof (Startup));
		}

		[STAThread]
		private static void Main (string[] args)
		{
			// This call is outside the try block, so a validation failure here is not handled by
			// the catch blocks below.
			LicenseManager.Validate (typeof (Startup));

			try
			{
				StudioInitParameters parameters = new StudioInitParameters (new global::Documenter.DocumenterProductInfo ());
				parameters.MainFormCaption = parameters.ApplicationName;

				parameters.SplashSettings.SplashLogo = global::Resource.About;

				parameters.DefaultLayoutResourceAssembly = typeof (Startup).Assembly;
				parameters.DefaultLayoutResourceName = "DefaultLayout.xml";

				parameters.UI.MenuFileNew = false;

				// Disposing the shell also shuts Cef down, after the base shell is disposed.
				using (global::App.Studio.MainShell shell = new global::App.Studio.MainShell (parameters))
				{
					shell.Start ();
				}
			}
			catch (OperationCanceledException)
			{
				; // no action
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException (null, ex);
			}
		}
	}
}
