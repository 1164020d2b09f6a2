/*
 * Runs a single deferred licence refresh from a timer callback. On each tick the callback takes
 * syncLock. Only when exitHandled is true and no refresh has happened yet does it set initialized,
 * call RefreshLicense(true) and dispose the timer. Later ticks find initialized set and do
 * nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Threading;
using Licensing;

namespace Licensing
{
	internal partial class ActivationLicenseProvider : LicenseProvider
	{
		private class PollingMonitor
		{
			internal static Timer expiryTimer;

			private static bool initialized;

			private static object syncLock;

			internal static void OnTimerTick(object e)
			{
				object obj = ActivationLicenseProvider.PollingMonitor.syncLock;
				bool flag3 = false;
				try
				{
					// The ref flag is set only if the lock was actually taken, so the finally
					// block never calls Exit on a lock it does not hold.
					Monitor.Enter(obj, ref flag3);
					if (!ActivationLicenseProvider.PollingMonitor.initialized && ActivationLicenseProvider.exitHandled)
					{
						// The flag is set before the refresh, so a tick that was already queued
						// skips the refresh even if RefreshLicense throws.
						ActivationLicenseProvider.PollingMonitor.initialized = true;
						ActivationLicenseProvider.RefreshLicense(true);
						ActivationLicenseProvider.PollingMonitor.DisposeTimer();
					}
				}
				finally
				{
					if (flag3)
					{
						Monitor.Exit(obj);
					}
				}
			}

			public static void DisposeTimer()
			{
				if (ActivationLicenseProvider.PollingMonitor.expiryTimer != null)
				{
					ActivationLicenseProvider.PollingMonitor.expiryTimer.Dispose();
				}
				// The field is set to null even when it was already null, so the method can be
				// called more than once.
				ActivationLicenseProvider.PollingMonitor.expiryTimer = null;
			}

			/// <summary>
			/// The static constructor creates syncLock before any tick can use it.
			/// </summary>
			static PollingMonitor()
			{
				ActivationLicenseProvider.PollingMonitor.initialized = false;
				ActivationLicenseProvider.PollingMonitor.syncLock = new object();
			}
		}
	}
}
