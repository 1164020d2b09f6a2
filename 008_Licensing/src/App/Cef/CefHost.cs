/*
 * Starts the Cef runtime from this assembly's directory with a cef.log file in cachePath, throws
 * OperationCanceledException if the start fails, and shuts Cef down on Dispose or finalization.
 */
namespace App.Cef
{
	using System;
	using System.IO;
	using  Devart.Cef;


	internal class CefHost : IDisposable
	{
		public CefHost (string cachePath)
		{
			string cefLogFile = Path.Combine (cachePath, "cef.log");
			string locationPath = Path.GetDirectoryName (GetType ().Assembly.Location);
			if (!Devart.Cef.Cef.Instance.Start (locationPath, cefLogFile))
			{
				throw new OperationCanceledException ();
			}
		}

		~CefHost ()
		{
			Dispose ();
		}

		public void Dispose ()
		{
			Devart.Cef.Cef.Instance.Shutdown ();
		}
	}
}
