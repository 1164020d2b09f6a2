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
			LicenseManager.Validate (typeof (Startup));
		}

		[STAThread]
		private static void Main (string[] args)
		{
			LicenseManager.Validate (typeof (Startup));

			try
			{
				StudioInitParameters parameters = new StudioInitParameters (new global::ProductInfo.ProductInfoProvider ());
				parameters.MainFormCaption = parameters.ApplicationName;

				parameters.SplashSettings.SplashLogo = global::au.ProductResources.SplashLogo;

				parameters.DefaultLayoutResourceAssembly = typeof (Startup).Assembly;
				parameters.DefaultLayoutResourceName = "DefaultLayout.xml";

				parameters.UI.MenuFileNew = false;

				using (global::OracleStudio.OracleStudioModule shell = new global::OracleStudio.OracleStudioModule (parameters))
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
