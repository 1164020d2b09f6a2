/*
 * Reacts to ReverifyTimer ticks at most once. Under SyncLock, the first tick that finds
 * licenseIssued true sets IsScheduled, calls RefreshLicense(true) and disposes the timer.
 */
using System.ComponentModel;
using System.Threading;

namespace Licensing
{
    internal partial class ComponentLicenseProvider : LicenseProvider
    {
        private class PeriodicCheckHost
        {
            internal static System.Threading.Timer ReverifyTimer;
            private static bool IsScheduled;
            private static object SyncLock;

            internal static void OnTimerTick(object w)
            {
                bool lockTaken = false;
                object _localObject_ = null;

                try
                {
                    Monitor.Enter(_localObject_ = SyncLock, ref lockTaken);

                    // IsScheduled is never reset here, so later ticks do nothing, and ticks that
                    // arrive before licenseIssued becomes true leave the timer running.
                    if (!IsScheduled
                        && ComponentLicenseProvider.licenseIssued)
                    {
                        IsScheduled = true;

                        ComponentLicenseProvider.RefreshLicense(true);
                        StopTimer();
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_localObject_);
                    }
                }
            }

            public static void StopTimer()
            {
                if (ReverifyTimer != null)
                {
                    ReverifyTimer.Dispose();
                }

                ReverifyTimer = null;
            }

            static PeriodicCheckHost()
            {
                IsScheduled = false;
                SyncLock = new object();
            }
        }
    }
}
