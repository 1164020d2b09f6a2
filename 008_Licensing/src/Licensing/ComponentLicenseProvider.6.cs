/*
 * Nested helpers for a component license provider: a license object that carries a key, a
 * per-server monitor that checks the license with a service over a WCF channel, and timer-driven
 * tasks that enforce limits by assembly check, calendar date, elapsed days and tick count.
 * Monitors live in a static dictionary keyed by server id, and the static notify methods lock it
 * and call VerifyWithServer on each entry. Each check task, once its limit is passed, adds to its
 * UsageCounter once. When that counter meets the rule set by FeatureFlag01, the task records a
 * LicenseState, can show a message and disable the main window, and can end the process. The date,
 * days and launch tasks hold the shared SyncRoot lock and write their LicenseRecord back through
 * InstallPersistence after each change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
namespace Licensing
{
    internal partial class ComponentLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// The attribute names ComponentLicenseProvider as the provider that LicenseManager
        /// consults for this type.
        /// </summary>
        [LicenseProviderAttribute(typeof(ComponentLicenseProvider))]
        private class LicenseValidator
        {
            private void ValidateLicense()
            {
                // LicenseManager.Validate(Type) throws LicenseException when no valid license can
                // be granted, so a failure here surfaces as an exception instead of a return
                // value.
                LicenseManager.Validate(typeof(ComponentLicenseProvider));
            }
        }
        /// <summary>
        /// License subclass that stores the owner and the key exactly as given; LicenseKey returns
        /// that key unchanged, and Dispose has nothing to release.
        /// </summary>
        internal class ProviderLicense : License
        {
            public ProviderLicense(object instance, string key)
            {
                this.owner = instance;

                this.key = key;
            }
            public override string LicenseKey
            {
                get
                {

                    return this.key;
                }
            }
            public override void Dispose()
            {
            }
            private object owner;
            private string key;
            /// <summary>
            /// Open slot for caller data; it is neither set nor read by the code here.
            /// </summary>
            internal object Tag;
        }
        internal partial class LicenseMonitor
        {
            /// <summary>
            /// The channel is closed before the entry is removed, so the monitor's proxy is not
            /// left open once it leaves the registry; an unknown serverid is ignored.
            /// </summary>
            internal static void RemoveSession(string serverid)
            {
                lock (Instances)
                {
                    if (Instances.ContainsKey(serverid))
                    {
                        Instances[serverid].CloseChannel();
                        Instances.Remove(serverid);
                    }
                }
            }

            /// <summary>
            /// Only empties the registry under the lock; the monitors' channels and timers are left
            /// as they are.
            /// </summary>
            internal static void Clear()
            {
                lock (Instances)
                {
                    Instances.Clear();
                }
            }

            /// <summary>
            /// Dictionary.Add throws ArgumentException when serverid is already present, so each
            /// server id maps to at most one monitor.
            /// </summary>
            internal static void AddSession(string serverid, LicenseMonitor item)
            {
                Instances.Add(serverid, item);
            }

            /// <summary>
            /// Creating the dictionary in the static constructor guarantees it exists before any
            /// static member locks on it or reads it.
            /// </summary>
            static LicenseMonitor()
            {
                Instances = new Dictionary<string, ComponentLicenseProvider.LicenseMonitor>();
            }

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="mac">macId</param>
            /// <param name="hashid">hash</param>
            /// <param name="guid">guid</param>
            /// <param name="interval">间隔时间</param>
            /// <param name="serverUrl">服务器地址</param>
            public LicenseMonitor(ulong mac, byte[] hashid, Guid guid, int interval, string serverUrl, int maxminutes, LicenseCacheEntry al, ILicenseService ch, ChannelFactory<ILicenseService> fa)
            {
                // A fresh random GUID string for each monitor; when verification lapses,
                // VerifyWithServer passes it to LicenseSessionTracker.VuBEUNt1hy.
                Password = Guid.NewGuid().ToString();
                LicenseId = mac; Payload = hashid; MachineId = guid; IntervalSeconds = interval; ServerUrl = serverUrl; RetryLimit = maxminutes; LicenseData = al;
                gOAIISply = ch;
                // Starting LastVerified at construction gives the first interval check in
                // VerifyWithServer a full IntervalSeconds window before it can trip.
                LastVerified = DateTime.Now;
                ChannelFactory = fa;
            }

            /// <summary>
            /// Change(-1, -1) (Timeout.Infinite) stops further callbacks before Dispose. Errors are
            /// swallowed, and the field is set to null so a repeated call does nothing.
            /// </summary>
            public void StopTimer()
            {
                if (CheckTimer != null)
                {
                    try
                    {
                        CheckTimer.Change(-1, -1);
                        CheckTimer.Dispose();
                        CheckTimer = null;
                    }
                    catch { }
                }
            }
            /// <summary>
            /// The proxy made by ChannelFactory.CreateChannel implements IChannel and
            /// ICommunicationObject. Calling Close on a faulted channel throws, so a faulted
            /// channel is aborted instead, and any exception during Close also falls back to Abort.
            /// The finally block always clears gOAIISply so the next VerifyWithServer call reopens
            /// it.
            /// </summary>
            internal void CloseChannel()
            {
                IChannel channel = null;
                try
                {
                    if (gOAIISply != null)
                    {
                        channel = (IChannel)gOAIISply;
                        if (channel.State != CommunicationState.Faulted) { ((ICommunicationObject)channel).Close(); }
                        else { channel.Abort(); }
                    }
                }
                catch { if (channel != null) { channel.Abort(); } }
                finally { gOAIISply = null; }
            }
            internal void OpenChannel()
            {
                // IsConnected stays true only while the open is attempted, and VerifyWithServer
                // returns at once while it is set, so it acts as a guard against overlapping
                // calls.
                IsConnected = true;
                // The stored factory is tried first; if it throws, a new factory is built from
                // Binding and EndpointUrl and replaces it.
                try { gOAIISply = ChannelFactory.CreateChannel(); }
                catch
                {
                    try
                    {
                        ChannelFactory<ILicenseService> fa2 =
                            new ChannelFactory<ILicenseService>(Binding, new EndpointAddress(new Uri(EndpointUrl)));
                        // Windows credentials are applied only when Credential is set; otherwise
                        // the factory keeps its defaults.
                        if (Credential != null) { fa2.Credentials.Windows.ClientCredential = Credential; }
                        ChannelFactory = fa2;
                        gOAIISply = ChannelFactory.CreateChannel();
                    }
                    catch { }
                }
                IsConnected = false;
            }
            /// <summary>
            /// Each registered monitor is verified while the registry lock is held, so AddSession,
            /// RemoveSession and Clear wait until every call has finished; e is passed through as
            /// bNeedClose.
            /// </summary>
            internal static void NotifyAllSessions(object e) { lock (Instances) { foreach (KeyValuePair<string, ComponentLicenseProvider.LicenseMonitor> kvp in Instances) { kvp.Value.VerifyWithServer(e); } } }
            /// <summary>
            /// Verifies only the monitor registered under tmp; an unknown id does nothing.
            /// </summary>
            internal static void NotifySession(object e, string tmp) { lock (Instances) { if (Instances.ContainsKey(tmp)) { Instances[tmp].VerifyWithServer(e); } } }
            /// <summary>
            /// Sends one request through the channel, opening it first if needed. LastVerified
            /// moves forward only when the reply passes LicenseCacheEntry.Validate and both
            /// MatchBytesAt checks. The lapse test at the end runs whether or not the channel could
            /// be opened.
            /// </summary>
            internal void VerifyWithServer(object bNeedClose)
            {
                if (IsConnected) return;
                if (gOAIISply == null) { OpenChannel(); }
                if (gOAIISply != null)
                {
                    try
                    {
                        // Request layout: byte 0 is 2 when bNeedClose is a boxed true and 1
                        // otherwise. Bytes 1–8 hold LicenseId in BitConverter (machine) byte
                        // order, bytes 9–16 a random nonce, bytes 17–32 the 16 bytes of MachineId,
                        // and the rest Payload. A 20-byte Payload gives a 53-byte request.
                        byte[] idmac = BitConverter.GetBytes(LicenseId);
                        byte[] idtime = new byte[8];
                        using (RandomNumberGenerator rnd = RandomNumberGenerator.Create())
                        {
                            // The nonce comes from the cryptographic RNG and must come back at the
                            // start of the reply, so a reply is accepted only for this request.
                            rnd.GetBytes(idtime);
                        }
                        // A null Payload throws here; the catch below treats that like any other
                        // failure and recycles the channel.
                        byte[] b = new byte[33 + Payload.Length];
                        if (bNeedClose is bool && ((bool)bNeedClose))
                        { b[0] = (byte)2; }
                        else
                        { b[0] = (byte)1; }
                        Array.Copy(idmac, 0, b, 1, 8);
                        Array.Copy(idtime, 0, b, 9, 8);
                        Array.Copy(MachineId.ToByteArray(), 0, b, 17, 16);
                        Array.Copy(Payload, 0, b, 33, Payload.Length);
                        byte[] sd = gOAIISply.EIGwTGOrLkVIf0FnPhJw9iR(b);
                        // A null reply, or one shorter than 8 bytes, is ignored, and LastVerified
                        // is left unchanged.
                        if (sd != null && sd.Length >= 8)
                        {
                            byte[] data = sd;
                            // The whole buffer must pass LicenseCacheEntry.Validate before any of
                            // it is parsed.
                            if (LicenseCacheEntry.Validate(data))
                            {
                                MemoryStream stream = new MemoryStream(data);
                                BinaryReader rd = new BinaryReader(stream);
                                stream.Position = 0;
                                // Reply layout: an Int32 header length (little-endian, as
                                // BinaryReader reads it), the header bytes, then the rest as
                                // datar. A 100-byte reply with headerlength 40 leaves 100 - 4 - 40
                                // = 56 bytes for datar.
                                int headerlength = rd.ReadInt32();
                                byte[] header = rd.ReadBytes(headerlength);
                                // ReadBytes returns fewer bytes instead of throwing when the
                                // stream is short, so a truncated reply fails the byte comparisons
                                // below rather than raising an exception.
                                byte[] datar = rd.ReadBytes((int)(stream.Length - 4 - header.Length));
                                rd.Close();
                                // Both checks must pass before verification counts: the first
                                // compares the 8-byte nonce with datar, and the second compares
                                // the 16 MachineId bytes with datar starting at offset 8.
                                if (MatchBytesAt(idtime, datar, 0, 0, 8))
                                {
                                    if (MatchBytesAt(MachineId.ToByteArray(), datar, 0, 8, 16))
                                    {
                                        LastVerified = DateTime.Now;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        try { CloseChannel(); }
                        catch { }
                        try { OpenChannel(); }
                        catch { }
                    }
                }
                // For example, with IntervalSeconds 300 and the last success 301 seconds ago, this
                // branch runs. Where the LostServerConnection state goes depends on the tracker's
                // kaGEcqatfI flag: if set, it is assigned directly; if not, it is written through
                // the store matching AeU0T0KGo8 (HDD or ExternalAssembly).
                if ((DateTime.Now - LastVerified).TotalSeconds > IntervalSeconds)
                {
                    if (LicenseSessionTracker.Iw7Es129UK().kaGEcqatfI)
                    { LicenseSessionTracker.Iw7Es129UK().sjvEpVbTYX = LicenseState.LostServerConnection; }
                    else
                    {
                        if (LicenseSessionTracker.Iw7Es129UK().AeU0T0KGo8() == StorageKind.HDD)
                        { LicenseSessionTracker.Iw7Es129UK().g4Q0pdXEEG(LicenseState.LostServerConnection); }
                        if (LicenseSessionTracker.Iw7Es129UK().AeU0T0KGo8() == StorageKind.ExternalAssembly)
                        { LicenseSessionTracker.Iw7Es129UK().CWV0BQopvl(LicenseState.LostServerConnection); }
                    }
                    // Once verification has lapsed, the timer is stopped before the tracker calls
                    // and the new VerifyLicense run on LicenseData.
                    StopTimer();
                    LicenseSessionTracker.VuBEUNt1hy(Password);
                    LicenseSessionTracker.QsCE2YnPqO();
                    VerifyLicense(LicenseData);
                }
            }


        }
        #region
        /// <summary>
        /// Holds a threshold and a running count; each check task adds to CurrentCount at most
        /// once, guarded by its own hasCounted flag.
        /// </summary>
        private class UsageCounter
        {
            internal int ThresholdValue;
            internal int CurrentCount;
        }
        /// <summary>
        /// A task run by one timer firing: the callback first disposes its own Timer. Instance is
        /// the static slot for the current task, and ReleaseTimer clears it.
        /// </summary>
        private class AssemblyCheckTask
        {
            internal static AssemblyCheckTask Instance;
            internal Timer Timer;
            internal UsageCounter Counter;
            private bool hasCounted;
            private LicenseCacheEntry settings;
            private Assembly callerAssembly;
            public AssemblyCheckTask(LicenseCacheEntry restrictions, Assembly callerasm)
            {
                this.callerAssembly = callerasm;
                this.settings = restrictions;
            }
            public void ReleaseTimer()
            {
                if (Timer != null)
                {
                    Timer.Dispose();
                }
                Instance = null;
            }


            /// <summary>
            /// The count is incremented before the rule is tested. With FeatureFlag01 set and
            /// ThresholdValue 3, a count of 2 from other tasks becomes 3 here and triggers. Without
            /// the flag, any count above 0 triggers, which is always true right after this
            /// increment.
            /// </summary>
            internal void OnAssemblyCheck(object state)
            {
                try
                {
                    Timer.Dispose();
                }
                catch { }

                if (!hasCounted)
                {
                    Counter.CurrentCount = Counter.CurrentCount + 1;

                    hasCounted = true;
                }

                try
                {
                    if (((settings.FeatureFlag01) &&
                        (Counter.ThresholdValue <= Counter.CurrentCount)) ||
                        ((!settings.FeatureFlag01) && (Counter.CurrentCount > 0)))
                    {
                        // AllowProxy selects TimePastTimeUntilCompare and otherwise
                        // LogicMalfunction. The value then read back from ufw0H4jUsd is written
                        // through the store matching the tracker's StorageKind.
                        if (settings != null && settings.AllowProxy)
                        { LicenseSessionTracker.Iw7Es129UK().oqU0CKZMNO(LicenseState.TimePastTimeUntilCompare); }
                        else
                        { LicenseSessionTracker.Iw7Es129UK().oqU0CKZMNO(LicenseState.LogicMalfunction); }
                        if (LicenseSessionTracker.Iw7Es129UK().AeU0T0KGo8() == StorageKind.HDD)
                        { LicenseSessionTracker.Iw7Es129UK().g4Q0pdXEEG(LicenseSessionTracker.Iw7Es129UK().ufw0H4jUsd()); }
                        if (LicenseSessionTracker.Iw7Es129UK().AeU0T0KGo8() == StorageKind.ExternalAssembly)
                        { LicenseSessionTracker.Iw7Es129UK().CWV0BQopvl(LicenseSessionTracker.Iw7Es129UK().ufw0H4jUsd()); }
                        // FeatureFlag09 controls whether Notes is shown. With FeatureFlag04 also
                        // set, an exit timer is scheduled when IsLicensed holds, and the main
                        // window is disabled before the message.
                        if (settings.FeatureFlag09)
                        {
                            if (settings.FeatureFlag04)
                            {
                                if (IsLicensed)
                                {
                                    // The timer first fires after ActiveLicenseIndex milliseconds.
                                    // Its period is 30000 ms, but OnRestartTick disposes it on
                                    // that first tick.
                                    MessageTimerHost.ExitTimer = new Timer(new TimerCallback((new MessageTimerHost()).OnRestartTick), null, ActiveLicenseIndex, 30000);
                                }
                                try
                                {
                                    EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                                }
                                catch { }
                            }
                            string message = settings.Notes;
                            ShowMessage(message);
                        }
                        // hRxEKSbhkl is called whether or not a message was shown. FeatureFlag04
                        // decides whether the process then ends with exit code 1.
                        LicenseSessionTracker.hRxEKSbhkl();
                        if (settings.FeatureFlag04)
                        {
                            try
                            {
                                TerminateProcess(GetCurrentProcess(), 1);
                            }
                            catch { }
                        }
                    }
                }//end try
                catch { }
            }
        }
        private partial class MessageTimerHost
        {
            /// <summary>
            /// Static slot for the pending exit timer; setting it again replaces the reference
            /// without disposing the earlier timer.
            /// </summary>
            internal static Timer ExitTimer;
            /// <summary>
            /// Runs on a thread-pool thread, so it ends the process on schedule whatever the thread
            /// that showed the message is doing. It disposes the timer, calls hRxEKSbhkl, then
            /// terminates with exit code 1.
            /// </summary>
            internal void OnRestartTick(object state)
            {
                ExitTimer.Dispose();

                LicenseSessionTracker.hRxEKSbhkl();

                try
                {
                    TerminateProcess(GetCurrentProcess(), 1);
                }
                catch { }
            }
        }
        /// <summary>
        /// Timer task that enforces the calendar limit in settings.ExpiresAt, using FirstRunTime in
        /// the LicenseRecord as the latest time it has seen.
        /// </summary>
        private class DateCheckTask
        {
            internal static DateCheckTask Instance;
            internal Timer Timer;
            internal UsageCounter Counter;
            private bool hasCounted;
            private LicenseCacheEntry settings;
            private LicenseRecord state;
            private Type type;
            private byte[] signature;
            private byte[] checksum;
            public DateCheckTask(LicenseCacheEntry restrictions, LicenseRecord arestrictions, Type plictype, byte[] pkeyindex, byte[] psalt)
            {
                // These empty arrays are replaced by the constructor arguments a few lines later,
                // so the fields end up holding whatever was passed, null included.
                this.signature = new byte[0];
                this.checksum = new byte[0];
                this.settings = restrictions;
                this.state = arestrictions;
                this.type = plictype;
                this.signature = pkeyindex;
                this.checksum = psalt;
            }
            public void Release()
            {
                if (Timer != null)
                {
                    Timer.Dispose();
                }
                Instance = null;
            }

            /// <summary>
            /// Holding SyncRoot keeps this tick from interleaving with the other tasks that change
            /// and persist the same kind of record.
            /// </summary>
            internal void OnDateCheck(object timerState)
            {
                lock (SyncRoot)
                {
                    String meg;
                    // FirstRunTime only moves forward. When the clock is set back, now is earlier
                    // than the stored value, nothing changes, and the expiry comparison still uses
                    // the later time. Each forward step is persisted.
                    if (DateTime.Compare(DateTime.Now, state.FirstRunTime) >= 0)
                    {

                        state.FirstRunTime = DateTime.Now;
                        InstallPersistence(ref state, type, true, null);
                    }

                    // Trips once the stored time reaches ExpiresAt. If the UsageCounter rule is
                    // not yet met, the timer keeps firing, but hasCounted stops any further
                    // increments.
                    if ((state.FirstRunTime) >= settings.ExpiresAt)
                    {
                        if (!hasCounted)
                        {
                            Counter.CurrentCount = Counter.CurrentCount + 1;

                            hasCounted = true;
                        }
                        if (((settings.FeatureFlag01) && (Counter.ThresholdValue <= Counter.CurrentCount)) ||
                            ((!settings.FeatureFlag01) && (Counter.CurrentCount > 0)))
                        {
                            try
                            {
                                if (settings != null && settings.AllowProxy)
                                { LicenseSessionTracker.Iw7Es129UK().oqU0CKZMNO(LicenseState.TimePastTimeUntilCompare); }
                                else
                                { LicenseSessionTracker.Iw7Es129UK().oqU0CKZMNO(LicenseState.LogicMalfunction); }
                                if (LicenseSessionTracker.Iw7Es129UK().AeU0T0KGo8() == StorageKind.HDD)
                                { LicenseSessionTracker.Iw7Es129UK().g4Q0pdXEEG(LicenseSessionTracker.Iw7Es129UK().ufw0H4jUsd()); }
                                if (LicenseSessionTracker.Iw7Es129UK().AeU0T0KGo8() == StorageKind.ExternalAssembly)
                                { LicenseSessionTracker.Iw7Es129UK().CWV0BQopvl(LicenseSessionTracker.Iw7Es129UK().ufw0H4jUsd()); }
                                // The timer is disposed only once the rule is met, so no later
                                // ticks repeat the enforcement.
                                Timer.Dispose();

                                if (settings.AllowBackup)
                                {
                                    // The message is shown only when AllowBackup is set. It is
                                    // built from the ActivationUrl template with SettingKey18
                                    // replaced by the expiry time and SettingKey19 by now, both
                                    // formatted by DateTime.ToString in the current culture.
                                    meg = settings.ActivationUrl;

                                    meg = meg.Replace(ConfigKeys.SettingKey18, settings.ExpiresAt.ToString());
                                    meg = meg.Replace(ConfigKeys.SettingKey19, DateTime.Now.ToString());

                                    if (settings.FeatureFlag04)
                                    {
                                        if (IsLicensed)
                                        {
                                            MessageTimerHost.ExitTimer = new Timer(new TimerCallback((new MessageTimerHost()).OnRestartTick), null, ActiveLicenseIndex, 30000);
                                        }
                                        try
                                        {
                                            EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                                        }
                                        catch { }
                                    }
                                    ShowMessage(meg);
                                }
                                LicenseSessionTracker.hRxEKSbhkl();
                                if (settings.FeatureFlag04)
                                {
                                    try
                                    {
                                        TerminateProcess(GetCurrentProcess(), 1);
                                    }
                                    catch { }
                                }
                            }//end try
                            catch { }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// TimePeriod
        /// </summary>
        private class DaysCheckTask
        {
            internal static DaysCheckTask Instance;
            internal Timer Timer;
            private LicenseCacheEntry settings;
            private LicenseRecord state;
            internal UsageCounter Counter;
            private bool hasCounted;
            private Type type;
            private byte[] signature;
            private byte[] checksum;
            public DaysCheckTask(LicenseCacheEntry restrictions, LicenseRecord arestrictions, Type plictype, byte[] pkeyindex, byte[] psalt)
            {
                this.signature = new byte[0];
                this.checksum = new byte[0];
                this.settings = restrictions;
                this.state = arestrictions;
                this.type = plictype;
                this.signature = pkeyindex;
                this.checksum = psalt;
            }
            public void Release()
            {
                if (Timer != null)
                {
                    Timer.Dispose();
                }
                Instance = null;
            }

            /// <summary>
            /// Counts elapsed whole days in state.Version, anchored at LastRunTime, and enforces
            /// settings.RetryCount as the limit.
            /// </summary>
            internal void OnDaysCheck(Object timerState)
            {
                lock (SyncRoot)
                {
                    int i;
                    DateTime odtmNow;
                    int iRemain;
                    String meg;
                    i = state.Version;
                    // Since i equals Version, this is true whenever at least one whole day, in
                    // either direction, separates now from LastRunTime.
                    if (i != state.Version + Math.Abs(DateTime.Now.Subtract(state.LastRunTime).Days))
                    {
                        DateTime x = DateTime.Now;
                        // Days are added only when the clock moved forward. If it moved back,
                        // Version stays the same but LastRunTime is reset to now. Example: Version
                        // 10 and LastRunTime 3 days 5 hours ago gives Version 13.
                        if (x.CompareTo(state.LastRunTime) > 0)
                        {
                            state.Version = state.Version + Math.Abs(DateTime.Now.Subtract(state.LastRunTime).Days);
                        }
                        odtmNow = DateTime.Now;
                        state.LastRunTime = odtmNow;
                        // The new day count is reported to the tracker and persisted before the
                        // limit test.
                        LicenseSessionTracker.Iw7Es129UK().QAb0ikf4tl(state.Version);
                        InstallPersistence(ref state, type, true, null);
                    }

                    // Strictly greater: with RetryCount 30, day 31 trips it.
                    if (state.Version > settings.RetryCount)
                    {
                        if (!hasCounted)
                        {
                            Counter.CurrentCount = Counter.CurrentCount + 1;

                            hasCounted = true;
                        }
                        if (((settings.FeatureFlag01) && (Counter.ThresholdValue <= Counter.CurrentCount)) ||
                            ((!settings.FeatureFlag01) && (Counter.CurrentCount > 0)))
                        {
                            try
                            {
                                if (settings != null && settings.AllowProxy)
                                { LicenseSessionTracker.Iw7Es129UK().oqU0CKZMNO(LicenseState.TimePastTimeUntilCompare); }
                                else
                                { LicenseSessionTracker.Iw7Es129UK().oqU0CKZMNO(LicenseState.LogicMalfunction); }
                                if (LicenseSessionTracker.Iw7Es129UK().AeU0T0KGo8() == StorageKind.HDD)
                                { LicenseSessionTracker.Iw7Es129UK().g4Q0pdXEEG(LicenseSessionTracker.Iw7Es129UK().ufw0H4jUsd()); }
                                if (LicenseSessionTracker.Iw7Es129UK().AeU0T0KGo8() == StorageKind.ExternalAssembly)
                                { LicenseSessionTracker.Iw7Es129UK().CWV0BQopvl(LicenseSessionTracker.Iw7Es129UK().ufw0H4jUsd()); }
                                Timer.Dispose();
                                if (settings.AllowUpdates)
                                {
                                    // Inside this branch Version already exceeds RetryCount, so
                                    // the difference is negative and the clamp leaves iRemain at
                                    // 0.
                                    iRemain = settings.RetryCount - state.Version;
                                    if (iRemain < 0)
                                    {
                                        iRemain = 0;
                                    }
                                    // The EndpointUrl template takes days used (SettingKey14), the
                                    // limit (SettingKey17) and days remaining (SettingKey15); it
                                    // is shown only when AllowUpdates is set.
                                    meg = settings.EndpointUrl;
                                    meg = meg.Replace(ConfigKeys.SettingKey14, state.Version.ToString());
                                    meg = meg.Replace(ConfigKeys.SettingKey17, settings.RetryCount.ToString());
                                    meg = meg.Replace(ConfigKeys.SettingKey15, iRemain.ToString());

                                    if (settings.FeatureFlag04)
                                    {
                                        if (IsLicensed)
                                        {
                                            MessageTimerHost.ExitTimer = new Timer(new TimerCallback((new MessageTimerHost()).OnRestartTick), null, ActiveLicenseIndex, 30000);
                                        }
                                        try
                                        {
                                            EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                                        }
                                        catch { }
                                    }
                                    ShowMessage(meg);

                                }
                                LicenseSessionTracker.hRxEKSbhkl();
                                if (settings.FeatureFlag04)
                                {
                                    try
                                    {
                                        TerminateProcess(GetCurrentProcess(), 1);
                                    }
                                    catch { }
                                }
                            }//end try
                            catch { }
                        }
                    }//end if
                }
            }
        }
        private class LaunchCheckTask
        {
            internal static LaunchCheckTask Instance;
            internal Timer Timer;
            private LicenseCacheEntry settings;
            private LicenseRecord state;
            internal UsageCounter Counter;
            private bool hasCounted;
            private Type type;
            private byte[] signature;
            private byte[] checksum;
            public void Release()
            {
                if (Timer != null)
                {
                    Timer.Dispose();
                }
                Instance = null;
            }
            public LaunchCheckTask(LicenseCacheEntry restrictions, LicenseRecord arestrictions, Type plictype, byte[] pkeyindex, byte[] psalt)
            {
                this.signature = new byte[0];
                this.checksum = new byte[0];
                this.settings = restrictions;
                this.state = arestrictions;
                this.type = plictype;
                this.signature = pkeyindex;
                this.checksum = psalt;
            }

            /// <summary>
            /// Each tick adds one to SecondCount, reports it to the tracker and persists the
            /// record, so the count survives restarts one tick at a time.
            /// </summary>
            internal void OnLaunchCheck(object timerState)
            {

                lock (SyncRoot)
                {
                    String meg;
                    state.SecondCount = state.SecondCount + 1;

                    LicenseSessionTracker.Iw7Es129UK().LISDN9dwPM(state.SecondCount);

                    InstallPersistence(ref state, type, true, null);
                    // Trips on the tick where SecondCount reaches CacheMinutes; with CacheMinutes
                    // 600, that is the 600th counted tick.
                    if (state.SecondCount >= settings.CacheMinutes)
                    {
                        if (!hasCounted)
                        {
                            Counter.CurrentCount = Counter.CurrentCount + 1;

                            hasCounted = true;
                        }
                        // Same rule as the other tasks. Unlike them, this enforcement block has no
                        // surrounding try, so an exception here reaches the timer callback.
                        if (((settings.FeatureFlag01) && (Counter.ThresholdValue <= Counter.CurrentCount)) ||
                            ((!settings.FeatureFlag01) && (Counter.CurrentCount > 0)))
                        {
                            if (settings != null && settings.AllowProxy)
                            { LicenseSessionTracker.Iw7Es129UK().oqU0CKZMNO(LicenseState.TimePastTimeUntilCompare); }
                            else
                            { LicenseSessionTracker.Iw7Es129UK().oqU0CKZMNO(LicenseState.LogicMalfunction); }
                            if (LicenseSessionTracker.Iw7Es129UK().AeU0T0KGo8() == StorageKind.HDD)
                            { LicenseSessionTracker.Iw7Es129UK().g4Q0pdXEEG(LicenseSessionTracker.Iw7Es129UK().ufw0H4jUsd()); }
                            if (LicenseSessionTracker.Iw7Es129UK().AeU0T0KGo8() == StorageKind.ExternalAssembly)
                            { LicenseSessionTracker.Iw7Es129UK().CWV0BQopvl(LicenseSessionTracker.Iw7Es129UK().ufw0H4jUsd()); }
                            Timer.Dispose();
                            if (settings.AllowThemes)
                            {
                                int iRemain;
                                // The difference is 0 on the tick where the limit is reached and
                                // negative on later ticks, so after the clamp iRemain is 0 in both
                                // cases.
                                iRemain = settings.CacheMinutes - state.SecondCount;
                                if (iRemain < 0)
                                {
                                    iRemain = 0;
                                }
                                // The Region template takes ticks used (SettingKey24), the limit
                                // (SettingKey25) and ticks remaining (SettingKey16); it is shown
                                // only when AllowThemes is set.
                                meg = settings.Region;
                                meg = meg.Replace(ConfigKeys.SettingKey24, state.SecondCount.ToString());
                                meg = meg.Replace(ConfigKeys.SettingKey25, settings.CacheMinutes.ToString());
                                meg = meg.Replace(ConfigKeys.SettingKey16, iRemain.ToString());
                                if (settings.FeatureFlag04)
                                {
                                    if (IsLicensed)
                                    {
                                        MessageTimerHost.ExitTimer = new Timer(new TimerCallback((new MessageTimerHost()).OnRestartTick), null, ActiveLicenseIndex, 30000);
                                    }
                                    try
                                    {
                                        EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                                    }
                                    catch { }
                                }
                                ShowMessage(meg);

                            }
                            LicenseSessionTracker.hRxEKSbhkl();
                            if (settings.FeatureFlag04)
                            {
                                try
                                {
                                    TerminateProcess(GetCurrentProcess(), 1);
                                }
                                catch { }

                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
