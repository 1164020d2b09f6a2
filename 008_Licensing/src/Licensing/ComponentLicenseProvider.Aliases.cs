// Own code (missing from the first commit): members that 008's partial files name under a second name.
// - MessageTimerHost: .6.cs declares the exit timer as ExitTimer, which OnRestartTick disposes; .2.cs
//   arms it as RestartTimer and .LicenseSession.cs as oCLeosDN54. All three are the one timer.
// - LicenseMonitor: .LicenseMonitor.cs declares the channel as Service; .6.cs uses it as gOAIISply.
// - ActivateCompletedHandler: the event delegate of the SOAP client (.ActivationSoapClient.cs).
using System.ComponentModel;
using System.Threading;

namespace Licensing
{
	internal partial class ComponentLicenseProvider : LicenseProvider
	{
		internal delegate void ActivateCompletedHandler(object sender, ActivateCompletedEventArgs e);

		private partial class MessageTimerHost
		{
			internal static Timer RestartTimer
			{
				get { return ExitTimer; }
				set { ExitTimer = value; }
			}

			internal static Timer oCLeosDN54
			{
				get { return ExitTimer; }
				set { ExitTimer = value; }
			}
		}

		internal partial class LicenseMonitor
		{
			private ILicenseService gOAIISply
			{
				get { return Service; }
				set { Service = value; }
			}
		}
	}
}
