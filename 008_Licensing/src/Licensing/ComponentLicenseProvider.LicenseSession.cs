/*
 * Keeps a license alive against an activation server. The constructor stores the ids and starts
 * the clock in LastVerified. CheckLicense, which matches the TimerCallback shape, first checks
 * whether more than IntervalSeconds have passed since the last verified reply. If so, it records
 * ServerUnreachable through LicenseSessionTracker, stops the timer and calls OnVerificationFailed.
 * Otherwise it sends a type-1 request, while SendHeartbeat sends type 2. A reply is accepted only
 * if it decrypts to the 8 random bytes just sent, and only then is LastVerified moved forward.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace Licensing
{
    internal partial class ComponentLicenseProvider : LicenseProvider
    {
        #region License Renewal

        internal class LicenseSession
        {
            /// <summary>
            /// When FeatureFlag15 is set, Message is shown. When FeatureFlag04 is also set, the
            /// main window is disabled first and, if IsLicensed, a MessageTimerHost timer starts:
            /// its first tick comes after ActiveLicenseIndex ms, then every 30000 ms. hRxEKSbhkl
            /// runs in every case, and FeatureFlag04 then ends the process.
            /// </summary>
            internal static void OnVerificationFailed(LicenseCacheEntry lmi)
            {
                if (lmi.FeatureFlag15)
                {
                    string msg = lmi.Message;

                    if (lmi.FeatureFlag04)
                    {
                        if (ComponentLicenseProvider.IsLicensed)
                        {
                            ComponentLicenseProvider.MessageTimerHost.oCLeosDN54 = new System.Threading.Timer(new System.Threading.TimerCallback(new ComponentLicenseProvider.MessageTimerHost().OnRestartTick), null, ComponentLicenseProvider.ActiveLicenseIndex, 30000);
                        }

                        try
                        {
                            // Exceptions here are swallowed so that a failure to disable the
                            // window does not stop the message from showing.
                            ComponentLicenseProvider.EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                        }
                        catch
                        {}
                    }

                    ComponentLicenseProvider.ShowMessage(msg);
                }

                z037nivGUD2Z0xA3wl.LicenseSessionTracker.hRxEKSbhkl();

                if (lmi.FeatureFlag04)
                {
                    try
                    {
                        // Exit code 1. Failures are swallowed, and the method then simply returns.
                        ComponentLicenseProvider.TerminateProcess(ComponentLicenseProvider.GetCurrentProcess(), 1);
                    }
                    catch
                    {}
                }
            }

            /// <summary>
            /// Shared slot for the current session. StopVerification sets it to null.
            /// </summary>
            internal static LicenseSession Instance;

            internal System.Threading.Timer VerifyTimer;
            private ulong LicenseId;
            private byte[] Payload;
            private int IntervalSeconds;
            private string ServerUrl;
            private DateTime LastVerified;
            private Guid MachineId;
            private int RetryLimit;
            private LicenseCacheEntry LicenseData;

            /// <summary>
            /// Parameters are stored under different names: timestamp goes to LicenseId, id to
            /// Payload, host to ServerUrl and port to RetryLimit.
            /// </summary>
            public LicenseSession(ulong timestamp, byte[] id, Guid guid, int interval, string host, int port, LicenseCacheEntry lmi)
            {
                LicenseId = timestamp;
                Payload = id;
                MachineId = guid;
                IntervalSeconds = interval;
                ServerUrl = host;
                RetryLimit = port;
                LicenseData = lmi;

                // Starting the clock here gives the session a full IntervalSeconds before the
                // first check can fail.
                LastVerified = DateTime.Now;
            }

            /// <summary>
            /// Cancel the renewal process.
            /// </summary>
            public void StopVerification()
            {
                // The null check makes repeated calls harmless. Change(-1, -1) stops further
                // callbacks before Dispose.
                if (VerifyTimer != null)
                {
                    try
                    {
                        VerifyTimer.Change(-1, -1);
                        VerifyTimer.Dispose();

                        VerifyTimer = null;
                    }
                    catch
                    {}
                }

                // Cleared whether or not Instance refers to this object.
                Instance = null;
            }

            /// <summary>
            /// Send a 'keep alive' renewal.
            /// </summary>
            internal void SendHeartbeat()
            {
                try
                {
                    byte[] ts = BitConverter.GetBytes(LicenseId);

                    RandomNumberGenerator rnd = RandomNumberGenerator.Create();
                    byte[] rndbuf = new byte[8];
                    rnd.GetBytes(rndbuf);

                    // Layout: byte 0 is the request type (2 here, 1 in CheckLicense), bytes 1–8
                    // are LicenseId, 9–16 a fresh nonce, 17–32 MachineId and 33 onward the
                    // Payload. A 40-byte Payload gives a 73-byte buffer.
                    byte[] buf = new byte[33 + Payload.Length];
                    buf[0] = 2;
                    System.Array.Copy(ts, 0, buf, 1, 8);
                    System.Array.Copy(rndbuf, 0, buf, 9, 8);
                    System.Array.Copy(MachineId.ToByteArray(), 0, buf, 17, 16);
                    System.Array.Copy(Payload, 0, buf, 33, Payload.Length);

                    // A new client is created for each call, with ServerUrl as its Url.
                    ActivationCaller client = new ActivationCaller(ServerUrl);
                    byte[] respbuf = client.Activate2(buf);

                    // A null reply or one shorter than 8 bytes is ignored and LastVerified keeps
                    // aging.
                    if (respbuf != null && respbuf.Length >= 8)
                    {
                        byte[] decrrespbuf = new byte[0];
                        // The decryptor uses buv() in CBC mode, with KeyMaterial as the key and
                        // Salt as the IV. Bad padding makes FlushFinalBlock throw, which the catch
                        // absorbs.
                        SymmetricAlgorithm decrold = Helpers.CryptoResources.buv();
                        decrold.Mode = CipherMode.CBC;
                        ICryptoTransform hashdec = decrold.CreateDecryptor(ComponentLicenseProvider.KeyMaterial, ComponentLicenseProvider.Salt);
                        MemoryStream decrms = new MemoryStream();
                        CryptoStream decrcs = new CryptoStream(decrms, hashdec, CryptoStreamMode.Write);
                        decrcs.Write(respbuf, 0, respbuf.Length);
                        decrcs.FlushFinalBlock();
                        decrrespbuf = decrms.ToArray();
                        decrms.Close();
                        decrcs.Close();

                        // Only a plaintext of exactly 8 bytes that MatchBytesAt finds equal to
                        // this call's nonce counts. This ties the reply to this request.
                        if ((decrrespbuf != null) && (decrrespbuf.Length == 8) && ComponentLicenseProvider.MatchBytesAt(decrrespbuf, rndbuf, 0, 0, 8))
                        {
                            LastVerified = DateTime.Now;
                        }
                    }
                }
                catch
                {}
            }

            internal void CheckLicense(object state)
            {
                // With IntervalSeconds = 300, a last success 301 s ago takes the failure path,
                // while 299 s sends another request. The check comes before sending, so this
                // tick's request cannot rescue an expired window.
                if ((DateTime.Now - LastVerified).TotalSeconds > IntervalSeconds)
                {
                    // If kaGEcqatfI is set, the state is assigned directly. Otherwise the storage
                    // kind decides: HDD and ExternalAssembly each record ServerUnreachable through
                    // their own method, and any other kind records nothing.
                    if (z037nivGUD2Z0xA3wl.LicenseSessionTracker.Iw7Es129UK().kaGEcqatfI)
                    {
                        z037nivGUD2Z0xA3wl.LicenseSessionTracker.Iw7Es129UK().sjvEpVbTYX = VGS6eP9UcO8wha3R02.LicenseState.ServerUnreachable;
                    }
                    else
                    {
                        if (z037nivGUD2Z0xA3wl.LicenseSessionTracker.Iw7Es129UK().AeU0T0KGo8() == irUIeb55raYRnDqoec.StorageKind.HDD)
                        {
                            z037nivGUD2Z0xA3wl.LicenseSessionTracker.Iw7Es129UK().g4Q0pdXEEG(VGS6eP9UcO8wha3R02.LicenseState.ServerUnreachable);
                        }

                        if (z037nivGUD2Z0xA3wl.LicenseSessionTracker.Iw7Es129UK().AeU0T0KGo8() == irUIeb55raYRnDqoec.StorageKind.ExternalAssembly)
                        {
                            z037nivGUD2Z0xA3wl.LicenseSessionTracker.Iw7Es129UK().CWV0BQopvl(VGS6eP9UcO8wha3R02.LicenseState.ServerUnreachable);
                        }
                    }

                    // The timer is stopped first so no more ticks arrive, then QsCE2YnPqO runs,
                    // and then the failure handler, which may end the process. The return skips
                    // sending a request.
                    StopVerification();
                    z037nivGUD2Z0xA3wl.LicenseSessionTracker.QsCE2YnPqO();

                    OnVerificationFailed(LicenseData);
                    return;
                }

                try
                {
                    byte[] ts = BitConverter.GetBytes(LicenseId);

                    RandomNumberGenerator rnd = RandomNumberGenerator.Create();
                    byte[] rndbuf = new byte[8];
                    rnd.GetBytes(rndbuf);

                    byte[] buf = new byte[33 + Payload.Length];
                    // Type 1 marks a check request. The layout and reply validation are the same
                    // as in SendHeartbeat.
                    buf[0] = 1;
                    System.Array.Copy(ts, 0, buf, 1, 8);
                    System.Array.Copy(rndbuf, 0, buf, 9, 8);
                    System.Array.Copy(MachineId.ToByteArray(), 0, buf, 17, 16);
                    System.Array.Copy(Payload, 0, buf, 33, Payload.Length);

                    ActivationCaller client = new ActivationCaller(ServerUrl);
                    byte[] respbuf = client.Activate2(buf);

                    if (respbuf != null && respbuf.Length >= 8)
                    {
                        byte[] decrrespbuf = new byte[0];
                        SymmetricAlgorithm decrold = Helpers.CryptoResources.buv();
                        decrold.Mode = CipherMode.CBC;
                        ICryptoTransform hashdec = decrold.CreateDecryptor(ComponentLicenseProvider.KeyMaterial, ComponentLicenseProvider.Salt);
                        MemoryStream decrms = new MemoryStream();
                        CryptoStream decrcs = new CryptoStream(decrms, hashdec, CryptoStreamMode.Write);
                        decrcs.Write(respbuf, 0, respbuf.Length);
                        decrcs.FlushFinalBlock();
                        decrrespbuf = decrms.ToArray();
                        decrms.Close();
                        decrcs.Close();

                        if ((decrrespbuf != null) && (decrrespbuf.Length == 8) && ComponentLicenseProvider.MatchBytesAt(decrrespbuf, rndbuf, 0, 0, 8))
                        {
                            LastVerified = DateTime.Now;
                        }
                    }
                }
                catch
                {}
            }
        }

        #endregion
    }
}
