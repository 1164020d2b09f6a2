/*
 * Keeps a static registry of monitors keyed by string and applies bulk operations to it.
 * RefreshAll and Refresh(id) call StopTimer on every instance or on one, and DisposeAll calls
 * CloseChannel on each before emptying the registry. All three lock on the dictionary itself,
 * while GetCount reads Count without the lock. VerifyLicense only forwards to
 * LicenseSession.OnVerificationFailed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.ServiceModel;
using System.Threading;

namespace Licensing
{
    internal partial class ComponentLicenseProvider : LicenseProvider
    {
        internal partial class LicenseMonitor
        {
            /// <summary>
            /// Also the lock object for the static methods. It must be assigned before any of them
            /// runs: Monitor.Enter throws ArgumentNullException on null, leaving lockTaken false so
            /// the finally skips Exit.
            /// </summary>
            private static Dictionary<string, ComponentLicenseProvider.LicenseMonitor> Instances;

            internal System.Threading.Timer CheckTimer;
            private ulong LicenseId;
            private byte[] Payload;
            private int IntervalSeconds;
            private string ServerUrl;
            private DateTime LastVerified;
            private Guid MachineId;
            private int RetryLimit;
            private ILicenseService Service;
            private LicenseCacheEntry LicenseData;
            private ChannelFactory<ILicenseService> ChannelFactory;
            internal NetTcpBinding Binding;
            internal NetworkCredential Credential;
            internal string EndpointUrl;
            internal string Password;
            private bool IsConnected;

            private static void VerifyLicense(LicenseCacheEntry lmi)
            {
                LicenseSession.OnVerificationFailed(lmi);
            }

            internal static void RefreshAll()
            {
                bool lockTaken = false;
                Dictionary<string, ComponentLicenseProvider.LicenseMonitor> _localObject_ = null;

                try
                {
                    // The locked object is kept in _localObject_ so that Exit releases exactly
                    // what Enter acquired. lockTaken ensures Exit runs only if Enter succeeded.
                    Monitor.Enter(_localObject_ = Instances, ref lockTaken);

                    foreach(KeyValuePair<string, ComponentLicenseProvider.LicenseMonitor> kvp in Instances)
                    {
                        kvp.Value.StopTimer();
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

            internal static void Refresh(string id)
            {
                bool lockTaken = false;
                Dictionary<string, ComponentLicenseProvider.LicenseMonitor> _localObject_ = null;

                try
                {
                    Monitor.Enter(_localObject_ = Instances, ref lockTaken);

                    // An id that is not registered is silently ignored.
                    if(Instances.ContainsKey(id))
                    {
                        Instances[id].StopTimer();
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

            internal static int GetCount()
            {
                // Reads without taking the lock, so the count can change while other methods hold
                // it.
                return Instances.Count;
            }

            internal static void DisposeAll()
            {
                bool lockTaken = false;
                Dictionary<string, ComponentLicenseProvider.LicenseMonitor> _localObject_ = null;

                try
                {
                    Monitor.Enter(_localObject_ = Instances, ref lockTaken);

                    foreach (KeyValuePair<string, ComponentLicenseProvider.LicenseMonitor> kvp in Instances)
                    {
                        // If a CloseChannel throws, the loop stops, Clear is skipped and the
                        // finally still releases the lock.
                        kvp.Value.CloseChannel();
                    }

                    // Once cleared, Refresh and RefreshAll find no instances until new ones are
                    // added.
                    Instances.Clear();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_localObject_);
                    }
                }
            }
        }
    }
}
