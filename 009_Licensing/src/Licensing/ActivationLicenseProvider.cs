/*
 * Implements a license provider that checks activation with a remote service and loads a locally
 * stored license record. Both activation paths send a request made of a fresh random 8-byte nonce,
 * a key string and either a payload or the machine name. The first byte of the reply, a validity
 * check and the echoed nonce decide between success, expiry and failure. On success a timer-driven
 * LicenseHeartbeat or LicenseMonitor is started; on failure HandleFailure or HandleExpiry may show
 * a message, disable the main window, raise the exit event and end the process. RefreshLicense
 * keeps the highest-serial LicenseRecord found in the registry, in files and in folders, and
 * caches three key strings and a registered name from it, or rebuilds and saves them;
 * MatchesLicenseKey compares a 29-character key group by group, and four methods share an
 * xorshift-style generator state.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace Licensing
{
    internal partial class ActivationLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Fills the buffer from the generator held in stateA..stateD, advancing it once per four
        /// bytes and writing each 32-bit result low byte first. The state is copied into locals and
        /// written back at the end, so the next call, or a NextUInt, NextInt or NextBit call,
        /// continues the same sequence. For a 6-byte buffer, limit is 3: the loop runs once and
        /// fills bytes 0–3, then the tail step fills bytes 4 and 5 and drops the top two bytes of
        /// its result. An empty buffer leaves the state unchanged.
        /// </summary>
        internal void FillBuffer(byte[] buffer)
        {
            uint s0 = stateA;
            uint s1 = stateB;
            uint s2 = stateC;
            uint s3 = stateD;
            int index = 0;
            uint temp = default;
            // The loop test index < Length - 3 means index + 3 < Length, so all four writes of a
            // pass fit. Buffers of 3 bytes or fewer skip the loop entirely.
            int limit = buffer.Length - 3;
            while (index < limit)
            {
                temp = s0 ^ s0 << 11;
                s0 = s1;
                s1 = s2;
                s2 = s3;
                s3 = s3 ^ s3 >> 19 ^ (temp ^ temp >> 8);
                buffer[index++] = (byte)s3;
                buffer[index++] = (byte)(s3 >> 8);
                buffer[index++] = (byte)(s3 >> 16);
                buffer[index++] = (byte)(s3 >> 24);
            }

            // A final 1 to 3 bytes still costs one full generator step, and the unused high bytes
            // of that step are discarded.
            if (index < buffer.Length)
            {
                temp = s0 ^ s0 << 11;
                s0 = s1;
                s1 = s2;
                s2 = s3;
                s3 = s3 ^ s3 >> 19 ^ (temp ^ temp >> 8);
                buffer[index++] = (byte)s3;
                if (index < buffer.Length)
                {
                    buffer[index++] = (byte)(s3 >> 8);
                    if (index < buffer.Length)
                    {
                        buffer[index++] = (byte)(s3 >> 16);
                        if (index < buffer.Length)
                            buffer[index] = (byte)(s3 >> 24);
                    }
                }
            }

            // Without this write-back every call would produce the same bytes.
            stateA = s0;
            stateB = s1;
            stateC = s2;
            stateD = s3;
        }

        /// <summary>
        /// Performs the same single generator step as FillBuffer directly on the fields and returns
        /// the new stateD as an unsigned 32-bit value.
        /// </summary>
        internal uint NextUInt()
        {
            uint temp = stateA ^ stateA << 11;
            stateA = stateB;
            stateB = stateC;
            stateC = stateD;
            return stateD = stateD ^ stateD >> 19 ^ (temp ^ temp >> 8);
        }

        /// <summary>
        /// Same step as NextUInt, but the result is masked with 0x7fffffff so it always falls in
        /// 0..int.MaxValue. For example, a raw value of 0xFFFFFFFF is returned as 2147483647.
        /// </summary>
        internal int NextInt()
        {
            uint temp = stateA ^ stateA << 11;
            stateA = stateB;
            stateB = stateC;
            stateC = stateD;
            return 0x7fffffff & (int)(stateD = stateD ^ stateD >> 19 ^ (temp ^ temp >> 8));
        }

        /// <summary>
        /// Hands out the bits of one generator word, from bit 31 down to bit 0, and returns true
        /// when the selected bit is 0. A mask of 1 means the last bit of the current word has been
        /// used. In that case a new word is generated and reading starts again at 0x80000000, so
        /// each word serves 32 calls.
        /// </summary>
        internal bool NextBit()
        {
            if (bitMask == 1u)
            {
                uint temp = stateA ^ stateA << 11;
                stateA = stateB;
                stateB = stateC;
                stateC = stateD;
                bitBuffer = stateD = stateD ^ stateD >> 19 ^ (temp ^ temp >> 8);
                bitMask = 0x80000000u;
                return (bitBuffer & bitMask) == 0u;
            }

            // The mask is shifted right before the test, so after bit 31 the next calls read bits
            // 30, 29 and so on down to bit 0.
            return (bitBuffer & (bitMask = bitMask >> 1)) == 0u;
        }

        /// <summary>
        /// ToFileTimeUtc counts 100-nanosecond units, so 10000000 is one second. If this tick
        /// arrives less than one second after the previous recorded tick, the process is terminated
        /// with exit code 1. Otherwise the current time is stored for the next comparison.
        /// </summary>
        private static void OnClockTick(object sender, System.Timers.ElapsedEventArgs args)
        {
            if (Math.Abs(DateTime.Now.ToFileTimeUtc() - lastCheckTime.ToFileTimeUtc()) < 10000000L)
            {
                TerminateProcess(GetCurrentProcess(), 1);
            }

            lastCheckTime = DateTime.Now;
        }

        /// <summary>
        /// Returns false rather than throwing when either range would run past the end of its
        /// array. A count of 0 with in-range offsets returns true. The activation code uses it to
        /// check that body bytes 1–8 echo the nonce that was sent.
        /// </summary>
        private static bool BytesMatchAt(byte[] first, byte[] second, int firstOffset, int secondOffset, int count)
        {
            if (firstOffset + count > first.Length || secondOffset + count > second.Length)
            {
                return false;
            }

            for (int i = 0; i < count; i++)
            {
                if (first[firstOffset + i] != second[secondOffset + i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shows a message only when CacheResults is set, using the text in CustomerId. In
        /// interactive mode it also keeps an ExpiryWatcher timer alive, with KeepAliveDelay as its
        /// first due time and 30000 ms as its period, and disables the main window. The exit event
        /// is always raised afterwards. Only interactive settings then terminate the process with
        /// code 1; otherwise the method returns to its caller.
        /// </summary>
        private static void HandleFailure(LicenseSettings settings)
        {
            if (settings.CacheResults)
            {
                string displayedMessage = settings.CustomerId;
                if (settings.IsInteractive)
                {
                    if (KeepAliveEnabled)
                    {
                        // The timer is kept in a static field because a System.Threading.Timer
                        // with no remaining reference can be garbage-collected and stop firing.
                        ExpiryWatcher.DelayTimer = new Timer(new TimerCallback(new ExpiryWatcher().OnDelayElapsed), null, KeepAliveDelay, 30000);
                    }

                    try
                    {
                        // Errors here, for example when the process has no usable main window, are
                        // ignored so that the message and exit steps still run.
                        EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch
                    {
                    }
                }

                ShowMessage(displayedMessage);
            }

            ApplicationHost.ApplicationEvents.RaiseExit();
            if (settings.IsInteractive)
            {
                try
                {
                    TerminateProcess(GetCurrentProcess(), 1);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Has the same structure as HandleFailure, but the message is gated by IsFlagMe and its
        /// text comes from Footer. The same rules hold: the exit event is always raised, and the
        /// process is terminated only for interactive settings.
        /// </summary>
        private static void HandleExpiry(LicenseSettings settings)
        {
            if (settings.IsFlagMe)
            {
                string displayedMessage = settings.Footer;
                if (settings.IsInteractive)
                {
                    if (KeepAliveEnabled)
                    {
                        ExpiryWatcher.DelayTimer = new Timer(new TimerCallback(new ExpiryWatcher().OnDelayElapsed), null, KeepAliveDelay, 30000);
                    }

                    try
                    {
                        EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch
                    {
                    }
                }

                ShowMessage(displayedMessage);
            }

            ApplicationHost.ApplicationEvents.RaiseExit();
            if (settings.IsInteractive)
            {
                try
                {
                    TerminateProcess(GetCurrentProcess(), 1);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Activates through ActivationProxy and returns true only when the decrypted reply passes
        /// IsLicenseValid, carries status byte 0 and echoes the nonce. Every other outcome,
        /// including any exception, sets result to Invalid or Expired and returns false. Unless
        /// silent is set, Invalid outcomes call HandleFailure and Expired outcomes call
        /// HandleExpiry.
        /// </summary>
        internal static bool ValidateLicense(byte[] key, byte[] iv, byte[] payload, LicenseSettings settings, LicenseSettings failureSettings, ref Validation.ValidationResult result, bool silent)
        {
            try
            {
                // The random nonce ties the reply to this one request; a reply carrying different
                // bytes 1–8 is rejected further down.
                byte[] nonceBytes = new byte[8];
                using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(nonceBytes);
                }

                ulong nonce = BitConverter.ToUInt64(nonceBytes, 0);
                // The key sent is built by BuildAlternateKey with all flags set. A non-empty
                // GetKeyPrefix value that differs from string-table entry 230 replaces it.
                byte[] keyBytes = Encoding.Unicode.GetBytes(BuildAlternateKey(true, true, true, true, true, true, true));
                string prefix = GetKeyPrefix();
                if (prefix != null && prefix.Length > 0 && prefix != StringTable.Get(230))
                {
                    keyBytes = Encoding.Unicode.GetBytes(prefix);
                }

                // Request layout: byte 0 is 0, bytes 1–8 hold the nonce, byte 9 holds the key byte
                // count, and bytes 10–13 hold the payload length in BitConverter byte order. The
                // key follows from byte 14, then the payload. For example, a 29-character key
                // gives 58 UTF-16 bytes, and with a 100-byte payload the request is 14 + 58 + 100
                // = 172 bytes.
                byte[] lengthBytes = BitConverter.GetBytes(payload.Length);
                byte[] request = new byte[14 + keyBytes.Length + payload.Length];
                request[0] = 0;
                Array.Copy(nonceBytes, 0, request, 1, 8);
                // Convert.ToByte throws for a key longer than 255 bytes (over 127 characters). The
                // outer catch then turns that into an Invalid result.
                request[9] = Convert.ToByte(keyBytes.Length);
                Array.Copy(lengthBytes, 0, request, 10, 4);
                Array.Copy(keyBytes, 0, request, 14, keyBytes.Length);
                Array.Copy(payload, 0, request, 14 + keyBytes.Length, payload.Length);
                byte[] response = null;
                string endpoint = settings.ContactName;
                // The multi-endpoint branch is taken only when entry 284 occurs after the first
                // character; a match at index 0 falls through to the single-endpoint call. The
                // list is split on ';' and each trimmed entry is tried in order. The first
                // non-empty reply wins, and its endpoint is remembered for the heartbeat.
                if (settings.ContactName.IndexOf(StringTable.Get(284)) > 0)
                {
                    string[] endpoints = settings.ContactName.Split(';');
                    Exception lastError = null;
                    foreach (string item in endpoints)
                    {
                        try
                        {
                            string candidate = item.Trim();
                            ActivationProxy proxy = new ActivationProxy(candidate);
                            response = proxy.ActivateLicense(request);
                            if (response != null && response.Length > 0)
                            {
                                endpoint = candidate;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            lastError = ex;
                        }
                    }

                    // The last exception is rethrown only if no endpoint answered and at least one
                    // of them threw. If every endpoint returned an empty reply without throwing,
                    // the empty-reply check below reports Invalid instead.
                    if ((response == null || response.Length == 0) && lastError != null)
                    {
                        throw lastError;
                    }
                }
                else
                {
                    ActivationProxy proxy = new ActivationProxy(settings.ContactName);
                    response = proxy.ActivateLicense(request);
                }

                // A leading byte of 1 is checked on the raw reply, before any decryption, and
                // always means Expired.
                if (response != null && response.Length > 0 && response[0] == 1)
                {
                    result = Validation.ValidationResult.Expired;
                    if (!silent)
                    {
                        HandleExpiry(failureSettings);
                    }

                    return false;
                }

                if (response == null || response.Length == 0)
                {
                    result = Validation.ValidationResult.Invalid;
                    if (!silent)
                    {
                        HandleFailure(failureSettings);
                    }

                    return false;
                }

                byte[] decrypted = new byte[0];
                // The reply is decrypted in CBC mode with the caller's key and IV. A wrong key or
                // corrupt padding makes FlushFinalBlock throw, which ends as Invalid through the
                // outer catch.
                SymmetricAlgorithm cipher = StringTable.CreateCipher();
                cipher.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = cipher.CreateDecryptor(key, iv);
                MemoryStream output = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                cryptoStream.Write(response, 0, response.Length);
                cryptoStream.FlushFinalBlock();
                decrypted = output.ToArray();
                output.Close();
                cryptoStream.Close();
                // The decrypted data is laid out as an Int32 signature length, the signature
                // bytes, and then the body, which takes every remaining byte (total − 4 −
                // signature length).
                if (failureSettings.IsLicenseValid(decrypted))
                {
                    MemoryStream input = new MemoryStream(decrypted);
                    BinaryReader reader = new BinaryReader(input);
                    input.Position = 0L;
                    byte[] signature = reader.ReadBytes(reader.ReadInt32());
                    byte[] body = reader.ReadBytes((int)(input.Length - 4 - signature.Length));
                    reader.Close();
                    // Body layout: byte 0 is the status, bytes 1–8 echo the nonce, bytes 9–24 hold
                    // a session Guid, bytes 25–28 hold a session value and bytes 29–32 hold the
                    // interval in seconds. An empty body or a non-zero status leads to Expired. A
                    // body shorter than 33 bytes makes ToInt32 throw, which ends as Invalid.
                    if (body.Length > 0 && body[0] == 0)
                    {
                        if (BytesMatchAt(nonceBytes, body, 0, 1, 8))
                        {
                            byte[] guidBytes = new byte[16];
                            Array.Copy(body, 9, guidBytes, 0, 16);
                            Guid sessionId = new Guid(guidBytes);
                            int sessionValue = BitConverter.ToInt32(body, 25);
                            int interval = BitConverter.ToInt32(body, 29);
                            // Stops any previous heartbeat, so only the newest activation keeps
                            // reporting.
                            if (LicenseHeartbeat.Current != null)
                            {
                                LicenseHeartbeat.Current.StopHeartbeat();
                            }

                            LicenseHeartbeat.Current = new LicenseHeartbeat(nonce, keyBytes, sessionId, sessionValue, endpoint, interval, failureSettings);
                            // The interval is given in seconds and used in milliseconds for both
                            // the first delay and the period, so an interval of 60 fires every
                            // 60000 ms. A negative interval makes the Timer constructor throw,
                            // which the outer catch reports as Invalid.
                            LicenseHeartbeat.Current.heartbeatTimer = new Timer(new TimerCallback(LicenseHeartbeat.Current.OnHeartbeat), null, interval * 1000, interval * 1000);
                            return true;
                        }

                        result = Validation.ValidationResult.Invalid;
                        if (!silent)
                        {
                            HandleFailure(failureSettings);
                        }

                        return false;
                    }

                    result = Validation.ValidationResult.Expired;
                    if (!silent)
                    {
                        HandleExpiry(failureSettings);
                    }

                    return false;
                }

                result = Validation.ValidationResult.Invalid;
                if (!silent)
                {
                    HandleFailure(failureSettings);
                }

                return false;
            }
            catch (Exception)
            {
                result = Validation.ValidationResult.Invalid;
                if (!silent)
                {
                    HandleFailure(failureSettings);
                }

                return false;
            }
        }

        /// <summary>
        /// Releases every registered LicenseMonitor when the process exits. Exceptions are
        /// swallowed because nothing can handle them during shutdown.
        /// </summary>
        private static void OnProcessExit(object sender, EventArgs args)
        {
            try
            {
                LicenseMonitor.ReleaseAll(true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Activates over a WCF NetTcp channel to the URI in ContactEmail; the reply is checked but
        /// not decrypted. On success it registers a LicenseMonitor and returns that monitor's
        /// ProductKey through productKey. On every failure productKey stays an empty string, and
        /// result, silent and the failure handlers behave as in ValidateLicense.
        /// </summary>
        internal static bool TryActivateRemote(byte[] key, byte[] iv, LicenseSettings settings, LicenseSettings failureSettings, ref Validation.ValidationResult result, bool silent, bool replaceExisting, out string productKey, SecurityMode securityMode, NetworkCredential credential)
        {
            productKey = "";
            try
            {
                // The ProcessExit handler is attached once per process, on the first call, so that
                // monitors created later are still released at exit.
                if (!exitHookAdded)
                {
                    exitHookAdded = true;
                    AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
                }

                byte[] nonceBytes = new byte[8];
                using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(nonceBytes);
                }

                ulong nonce = BitConverter.ToUInt64(nonceBytes, 0);
                byte[] keyBytes = Encoding.Unicode.GetBytes(BuildAlternateKey(true, true, true, true, true, true, true));
                string prefix = GetKeyPrefix();
                if (prefix != null && prefix.Length > 0 && prefix != StringTable.Get(230))
                {
                    keyBytes = Encoding.Unicode.GetBytes(prefix);
                }

                // Request layout: byte 0 is 0, bytes 1–8 hold the nonce, byte 9 holds the key byte
                // count, then the key, then one byte with the machine-name byte count, then the
                // UTF-16 machine name. For example, a 58-byte key and a four-character machine
                // name (8 bytes) give 11 + 58 + 8 = 77 bytes. Each count must fit in one byte, or
                // Convert.ToByte throws.
                byte[] machineBytes = Encoding.Unicode.GetBytes(Environment.MachineName);
                byte[] request = new byte[11 + keyBytes.Length + machineBytes.Length];
                request[0] = 0;
                Array.Copy(nonceBytes, 0, request, 1, 8);
                request[9] = Convert.ToByte(keyBytes.Length);
                Array.Copy(keyBytes, 0, request, 10, keyBytes.Length);
                request[10 + keyBytes.Length] = Convert.ToByte(machineBytes.Length);
                Array.Copy(machineBytes, 0, request, 11 + keyBytes.Length, machineBytes.Length);
                EndpointAddress address = new EndpointAddress(new Uri(settings.ContactEmail));
                NetTcpBinding binding = new NetTcpBinding(securityMode);
                binding.MaxConnections = 4500;
                ChannelFactory<ILicenseService> factory = new ChannelFactory<ILicenseService>(binding, address);
                // Windows credentials are applied only when the caller supplies them; otherwise
                // the factory keeps its default credentials.
                if (credential != null)
                {
                    factory.Credentials.Windows.ClientCredential = credential;
                }

                ILicenseService service = factory.CreateChannel();
                byte[] response = service.Activate(request);
                if (response != null && response.Length > 0 && response[0] == 1)
                {
                    result = Validation.ValidationResult.Expired;
                    if (!silent)
                    {
                        HandleExpiry(failureSettings);
                    }

                    return false;
                }

                if (response == null || response.Length == 0)
                {
                    result = Validation.ValidationResult.Invalid;
                    if (!silent)
                    {
                        HandleFailure(failureSettings);
                    }

                    return false;
                }

                // Here the raw reply is checked with the static LicenseSettings.IsResponseValid
                // and then parsed with the same signature-and-body layout that ValidateLicense
                // uses after decryption.
                if (LicenseSettings.IsResponseValid(response))
                {
                    Stream input = new MemoryStream(response);
                    BinaryReader reader = new BinaryReader(input);
                    input.Position = 0L;
                    byte[] signature = reader.ReadBytes(reader.ReadInt32());
                    byte[] body = reader.ReadBytes((int)(input.Length - 4 - signature.Length));
                    reader.Close();
                    if (body.Length > 0 && body[0] == 0)
                    {
                        if (BytesMatchAt(nonceBytes, body, 0, 1, 8))
                        {
                            byte[] guidBytes = new byte[16];
                            Array.Copy(body, 9, guidBytes, 0, 16);
                            Guid sessionId = new Guid(guidBytes);
                            int sessionValue = BitConverter.ToInt32(body, 25);
                            int interval = BitConverter.ToInt32(body, 29);
                            // With replaceExisting set, LicenseMonitor.CheckAllInstances runs on
                            // the existing monitors before the new one is added.
                            if (replaceExisting)
                            {
                                LicenseMonitor.CheckAllInstances();
                            }

                            // The monitor receives the live channel and factory, and is also given
                            // its own binding with the same security mode and connection limit,
                            // plus the caller's credential.
                            LicenseMonitor monitor = new LicenseMonitor(nonce, keyBytes, sessionId, sessionValue, settings.ContactEmail, interval, failureSettings, service, factory);
                            monitor.EndpointUrl = settings.ContactEmail;
                            monitor.binding = new NetTcpBinding(securityMode);
                            monitor.binding.MaxConnections = 4500;
                            monitor.credential = credential;
                            // The monitor is registered under its own ProductKey before its timer
                            // starts; that same key is what the caller gets back.
                            LicenseMonitor.Register(monitor.ProductKey, monitor);
                            monitor.timer = new Timer(monitor.OnTimerTick, null, interval * 1000, interval * 1000);
                            productKey = monitor.ProductKey;
                            return true;
                        }

                        result = Validation.ValidationResult.Invalid;
                        if (!silent)
                        {
                            HandleFailure(failureSettings);
                        }

                        return false;
                    }

                    result = Validation.ValidationResult.Expired;
                    if (!silent)
                    {
                        HandleExpiry(failureSettings);
                    }

                    return false;
                }

                result = Validation.ValidationResult.Invalid;
                if (!silent)
                {
                    HandleFailure(failureSettings);
                }

                return false;
            }
            catch (Exception)
            {
                result = Validation.ValidationResult.Invalid;
                if (!silent)
                {
                    HandleFailure(failureSettings);
                }

                return false;
            }
        }

        /// <summary>
        /// A background refresh always forces a reload. With force set, stored keys are never
        /// restored and polling is not started, so the keys are rebuilt and saved again.
        /// </summary>
        private static void OnBackgroundWork(object sender, DoWorkEventArgs args)
        {
            RefreshLicense(true);
        }

        /// <summary>
        /// Runs once per process unless force is set. It first loads a LicenseRecord from the
        /// registry, from files near the assembly and in letter-named folders, and from common
        /// application data, keeping the highest Serial. When that record holds keys and force is
        /// not set, it restores the cached keys and name from it. Otherwise it builds new keys,
        /// chooses a name and saves a new record.
        /// </summary>
        internal static void RefreshLicense(bool force)
        {
            if (!isLoaded || force)
            {
                isLoaded = true;
                string text = "";
                bool flag = false;
                LicenseRecord record = null;
                try
                {
                    text = GetStorageName(false);
                    ReadRegistry(ref record, null, text);
                    ReadLicenseFiles(ref record, typeof(ActivationLicenseProvider), text);
                    ReadCommonAppDataLicense(ref record, null, text);
                    if (!force && record != null && record.EmailAddress != null && record.EmailAddress.Length > 0)
                    {
                        // EmailAddress holds three backslash-separated keys, and CompanyName holds
                        // the name as Base64 of UTF-16 text. Fewer than three parts, or bad
                        // Base64, throw here; the empty catch then leaves flag false, so the
                        // values are rebuilt.
                        string[] array = record.EmailAddress.Split(new char[1] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        cachedKeyPrimary = array[0].Trim();
                        cachedKeySecondary = array[1].Trim();
                        cachedKeyTertiary = array[2].Trim();
                        registeredName = Encoding.Unicode.GetString(Convert.FromBase64String(record.CompanyName));
                        flag = true;
                    }
                }
                catch
                {
                }

                // When ComputeChecksum returns this specific value, any restored values are
                // discarded and rebuilt as if nothing had been stored.
                if (ComputeChecksum() == 1718264361)
                {
                    flag = false;
                }

                if (!flag)
                {
                    // Rebuilt keys pass false as the last flag. The name is taken from
                    // primaryName, else cachedMacAddress, else fallbackName, whichever is first
                    // non-empty; if all three are empty, registeredName keeps its earlier value.
                    cachedKeyPrimary = BuildLicenseKey(true, true, true, true, true, true, false);
                    cachedKeySecondary = BuildStandardKey(true, true, true, true, true, true, false);
                    cachedKeyTertiary = BuildAlternateKey(true, true, true, true, true, true, false);
                    if (primaryName != null && primaryName.Length > 0)
                    {
                        registeredName = primaryName;
                    }
                    else if (cachedMacAddress != null && cachedMacAddress.Length > 0)
                    {
                        registeredName = cachedMacAddress;
                    }
                    else if (fallbackName != null && fallbackName.Length > 0)
                    {
                        registeredName = fallbackName;
                    }

                    if (record == null)
                    {
                        record = new LicenseRecord();
                    }

                    // The three keys are joined with separator entry 290 and saved together with
                    // the encoded name through PersistLicense, reusing an existing record when one
                    // was found.
                    record.EmailAddress = cachedKeyPrimary + StringTable.Get(290) + cachedKeySecondary + StringTable.Get(290) + cachedKeyTertiary;
                    record.CompanyName = Convert.ToBase64String(Encoding.Unicode.GetBytes(registeredName));
                    PersistLicense(ref record, typeof(ActivationLicenseProvider), false, text);
                }

                // The lock makes the pollingStarted check and set atomic, so the 500 ms polling
                // timer and the Exiting subscription are created at most once. This happens only
                // on a non-forced refresh that restored its values from storage.
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(syncLock, ref lockTaken);
                    if (!force && flag && !pollingStarted)
                    {
                        pollingStarted = true;
                        PollingMonitor.expiryTimer = new Timer(PollingMonitor.OnTimerTick, null, 500, 500);
                        ApplicationHost.ApplicationEvents.Exiting += OnStateChanged;
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(syncLock);
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes itself from Exiting on the first call only. The exitHandled flag stops a
        /// repeated removal, and a failed removal is ignored.
        /// </summary>
        private static void OnStateChanged()
        {
            if (!exitHandled)
            {
                exitHandled = true;
                try
                {
                    ApplicationHost.ApplicationEvents.Exiting -= OnStateChanged;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Treats settings.LicenseFileName as a 29-character key made of six 4-character groups at
        /// offsets 0, 5, 10, 15, 20 and 25. For each flag enabled in settings, a differing group
        /// counts as one mismatch. It returns true when the mismatches do not exceed tolerance.
        /// LicenseFileName must be at least 29 characters long, since a shorter value makes
        /// Substring throw and this method does not catch that. An expected key of any length other
        /// than 29 returns false.
        /// </summary>
        internal static bool MatchesLicenseKey(int tolerance, LicenseSettings settings, ref bool matchUnlimited, ref bool matchClockRollback, ref bool matchDebug, ref bool matchExpiry, ref bool matchNetwork, ref bool matchSilent)
        {
            matchUnlimited = false;
            matchClockRollback = false;
            matchDebug = false;
            matchExpiry = false;
            matchNetwork = false;
            matchSilent = false;
            string expected = BuildAlternateKey(settings.IsUnlimited, settings.AllowClockRollback, settings.IsDebug, settings.EnforceExpiry, settings.IsNetworkAllowed, settings.IsSilent, true);
            if (expected.Length == 29)
            {
                int mismatches = 0;
                // Each out flag is set whenever its group matches, whether or not the setting
                // enables that group. Only this first comparison, against the BuildAlternateKey
                // result, sets the out flags.
                if (settings.IsNetworkAllowed && settings.LicenseFileName.Substring(0, 4) != expected.Substring(0, 4))
                {
                    mismatches++;
                }

                if (settings.LicenseFileName.Substring(0, 4) == expected.Substring(0, 4))
                {
                    matchNetwork = true;
                }

                if (settings.IsUnlimited && settings.LicenseFileName.Substring(5, 4) != expected.Substring(5, 4))
                {
                    mismatches++;
                }

                if (settings.LicenseFileName.Substring(5, 4) == expected.Substring(5, 4))
                {
                    matchUnlimited = true;
                }

                // Groups 10 and 20 also count as matching when IsKeyAccepted or IsKeyRegistered
                // accepts the group, but only in this first comparison.
                if (settings.AllowClockRollback && settings.LicenseFileName.Substring(10, 4) != expected.Substring(10, 4) && !IsKeyAccepted(settings.LicenseFileName.Substring(10, 4)))
                {
                    mismatches++;
                }

                if (settings.LicenseFileName.Substring(10, 4) == expected.Substring(10, 4))
                {
                    matchClockRollback = true;
                }
                else if (IsKeyAccepted(settings.LicenseFileName.Substring(10, 4)))
                {
                    matchClockRollback = true;
                }

                if (settings.IsDebug && settings.LicenseFileName.Substring(15, 4) != expected.Substring(15, 4))
                {
                    mismatches++;
                }

                if (settings.LicenseFileName.Substring(15, 4) == expected.Substring(15, 4))
                {
                    matchDebug = true;
                }

                if (settings.EnforceExpiry && settings.LicenseFileName.Substring(20, 4) != expected.Substring(20, 4) && !IsKeyRegistered(settings.LicenseFileName.Substring(20, 4)))
                {
                    mismatches++;
                }

                if (settings.LicenseFileName.Substring(20, 4) == expected.Substring(20, 4))
                {
                    matchExpiry = true;
                }
                else if (IsKeyRegistered(settings.LicenseFileName.Substring(20, 4)))
                {
                    matchExpiry = true;
                }

                if (settings.IsSilent && settings.LicenseFileName.Substring(25, 4) != expected.Substring(25, 4))
                {
                    mismatches++;
                }

                if (settings.LicenseFileName.Substring(25, 4) == expected.Substring(25, 4))
                {
                    matchSilent = true;
                }

                // When mismatches exceed RetryDelaySeconds, the count is redone against
                // BuildStandardKey, then against BuildLicenseKey, and finally an exact match with
                // GetKeyPrefix resets it to 0. For example, with RetryDelaySeconds 0, network and
                // debug enabled and only the debug group differing, the count of 1 triggers the
                // standard-key pass. If that key matches both enabled groups, the count becomes 0
                // and any tolerance of 0 or more returns true.
                if (settings.RetryDelaySeconds - mismatches < 0)
                {
                    expected = BuildStandardKey(settings.IsUnlimited, settings.AllowClockRollback, settings.IsDebug, settings.EnforceExpiry, settings.IsNetworkAllowed, settings.IsSilent, true);
                    // If the standard or licence key does not have 29 characters, its pass is
                    // skipped and the previous count carries on to the next test.
                    if (expected.Length == 29)
                    {
                        mismatches = 0;
                        if (settings.IsNetworkAllowed && settings.LicenseFileName.Substring(0, 4) != expected.Substring(0, 4))
                        {
                            mismatches++;
                        }

                        if (settings.IsUnlimited && settings.LicenseFileName.Substring(5, 4) != expected.Substring(5, 4))
                        {
                            mismatches++;
                        }

                        if (settings.AllowClockRollback && settings.LicenseFileName.Substring(10, 4) != expected.Substring(10, 4))
                        {
                            mismatches++;
                        }

                        if (settings.IsDebug && settings.LicenseFileName.Substring(15, 4) != expected.Substring(15, 4))
                        {
                            mismatches++;
                        }

                        if (settings.EnforceExpiry && settings.LicenseFileName.Substring(20, 4) != expected.Substring(20, 4))
                        {
                            mismatches++;
                        }

                        if (settings.IsSilent && settings.LicenseFileName.Substring(25, 4) != expected.Substring(25, 4))
                        {
                            mismatches++;
                        }
                    }

                    if (settings.RetryDelaySeconds - mismatches < 0)
                    {
                        expected = BuildLicenseKey(settings.IsUnlimited, settings.AllowClockRollback, settings.IsDebug, settings.EnforceExpiry, settings.IsNetworkAllowed, settings.IsSilent, true);
                        if (expected.Length == 29)
                        {
                            mismatches = 0;
                            if (settings.IsNetworkAllowed && settings.LicenseFileName.Substring(0, 4) != expected.Substring(0, 4))
                            {
                                mismatches++;
                            }

                            if (settings.IsUnlimited && settings.LicenseFileName.Substring(5, 4) != expected.Substring(5, 4))
                            {
                                mismatches++;
                            }

                            if (settings.AllowClockRollback && settings.LicenseFileName.Substring(10, 4) != expected.Substring(10, 4))
                            {
                                mismatches++;
                            }

                            if (settings.IsDebug && settings.LicenseFileName.Substring(15, 4) != expected.Substring(15, 4))
                            {
                                mismatches++;
                            }

                            if (settings.EnforceExpiry && settings.LicenseFileName.Substring(20, 4) != expected.Substring(20, 4))
                            {
                                mismatches++;
                            }

                            if (settings.IsSilent && settings.LicenseFileName.Substring(25, 4) != expected.Substring(25, 4))
                            {
                                mismatches++;
                            }
                        }

                        if (settings.RetryDelaySeconds - mismatches < 0)
                        {
                            expected = GetKeyPrefix();
                            // The prefix is accepted only when the whole string matches exactly
                            // and differs from entry 230.
                            if (settings.LicenseFileName == expected && expected != StringTable.Get(230))
                            {
                                mismatches = 0;
                            }
                        }
                    }
                }

                if (tolerance - mismatches < 0)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The alternate name is read first when requested, then the default name. A later record
        /// replaces an earlier one only with a strictly greater Serial, so on a tie the alternate
        /// record stays.
        /// </summary>
        internal static void ReadRegistryState(ref LicenseRecord record, string keyPath, bool includeAlternate)
        {
            if (includeAlternate)
            {
                ReadRegistry(ref record, keyPath, RegistryValueNameAlt);
            }

            ReadRegistry(ref record, keyPath, DefaultFileName);
        }

        /// <summary>
        /// Searches four hives in the fixed order CurrentUser, ClassesRoot, Users, LocalMachine. It
        /// builds the subkey path from keyPath, or from ExpiryKey with ActivationKey as fallback,
        /// followed by the name and entry 290. It then decrypts the value named by entry 296 into a
        /// candidate record and keeps whichever record has the higher Serial; on equal serials the
        /// hive read first wins.
        /// </summary>
        internal static void ReadRegistry(ref LicenseRecord record, string keyPath, string name)
        {
            for (int i = 0; i < 4; i++)
            {
                // Each hive has its own try, so a missing key, denied access or bad data in one
                // hive does not stop the search of the others.
                try
                {
                    string text = LicenseConstants.ExpiryKey;
                    string text2 = LicenseConstants.ActivationKey;
                    string text3 = name + StringTable.Get(290);
                    RegistryKey root = null;
                    switch (i)
                    {
                        case 0:
                            root = Registry.CurrentUser;
                            break;
                        case 1:
                            root = Registry.ClassesRoot;
                            break;
                        case 2:
                            root = Registry.Users;
                            break;
                        case 3:
                            root = Registry.LocalMachine;
                            break;
                        default:
                            root = Registry.CurrentUser;
                            break;
                    }

                    RegistryKey key = null;
                    if (keyPath == null)
                    {
                        key = root.OpenSubKey(text + text3, writable: false);
                        if (key == null)
                        {
                            key = root.OpenSubKey(text2 + text3, writable: false);
                        }
                    }
                    else
                    {
                        key = root.OpenSubKey(keyPath + text3, writable: false);
                    }

                    if (key != null)
                    {
                        LicenseRecord candidate = new LicenseRecord();
                        candidate.DecryptAndParse((string)key.GetValue(StringTable.Get(296)), EncryptionKey, EncryptionIv);
                        // When no record exists yet, the candidate is adopted; the comparison that
                        // follows then compares it with itself and changes nothing.
                        if (record == null)
                        {
                            record = candidate;
                        }

                        if (candidate.Serial > record.Serial)
                        {
                            record = candidate;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Searches in three places: the license file next to the assembly at
        /// StringTable.GetLocation, letter-named folders under the user's Documents folder, and
        /// letter-named folders at the root of qualifying drives. Each source runs in its own try
        /// and keeps the record with the higher Serial; name falls back to DefaultFileName when
        /// null or empty.
        /// </summary>
        internal static void ReadLicenseFiles(ref LicenseRecord record, Type type, string name)
        {
            string text = DefaultFileName;
            if (name != null && name.Length > 0)
            {
                text = name;
            }

            try
            {
                if (StringTable.GetLocation(type.Assembly).ToString().Length > 0 && File.Exists(StringTable.GetLocation(type.Assembly).ToString()))
                {
                    LicenseRecord candidate = new LicenseRecord();
                    string text2 = ReadLicenseText(Path.GetDirectoryName(StringTable.GetLocation(type.Assembly).ToString()), text);
                    if (text2 != null && text2.Length > 0)
                    {
                        candidate.DecryptAndParse(text2, EncryptionKey, EncryptionIv);
                        if (record == null)
                        {
                            record = candidate;
                        }

                        if (candidate.Serial > record.Serial)
                        {
                            record = candidate;
                        }
                    }
                }
            }
            catch
            {
            }

            try
            {
                // Derives the starting letter from the first UTF-8 byte of the name. Values up to
                // 26 are kept and larger values are reduced to their low four bits; adding 64 then
                // always gives 64–90. For example, a name starting with 'A' (65) gives 65 & 0xF =
                // 1, so the start is 65.
                int num = Encoding.UTF8.GetBytes(text)[0];
                num &= 0xFF;
                if (num > 26)
                {
                    num &= 0xF;
                }

                num += 64;
                ReadLicenseFromFolder(Environment.GetFolderPath(Environment.SpecialFolder.Personal), text, num, ref record);
                DriveInfo[] drives = DriveInfo.GetDrives();
                foreach (DriveInfo driveInfo in drives)
                {
                    try
                    {
                        // Only drives that are ready and whose format and upper-cased type equal
                        // entries 302 and 314 are searched; errors on a single drive are ignored.
                        if (driveInfo.IsReady && driveInfo.DriveFormat == StringTable.Get(302) && driveInfo.DriveType.ToString().ToUpper() == StringTable.Get(314))
                        {
                            ReadLicenseFromFolder(driveInfo.Name, text, num, ref record);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Tries the 26 letters in turn, each letter followed by pattern 328, as a directory search
        /// pattern in folder. The counter is increased before first use and wraps from 'Z' back to
        /// 'A', so a start of 65 tries 'B' through 'Z' and then 'A'. Only the first letter with any
        /// matching directory is used, and only its first directory. The search stops there whether
        /// or not that directory held a readable license.
        /// </summary>
        private static void ReadLicenseFromFolder(string folder, string name, int start, ref LicenseRecord record)
        {
            try
            {
                byte b = (byte)start;
                for (int i = 0; i < 26; i++)
                {
                    b++;
                    if (b > 90)
                    {
                        b = 65;
                    }

                    string[] directories = Directory.GetDirectories(folder, Encoding.ASCII.GetString(new byte[1] { b }) + StringTable.Get(328));
                    if (directories != null && directories.Length > 0)
                    {
                        try
                        {
                            LicenseRecord candidate = new LicenseRecord();
                            string text = ReadLicenseText(directories[0], name);
                            if (text != null && text.Length > 0)
                            {
                                candidate.DecryptAndParse(text, EncryptionKey, EncryptionIv);
                                if (record == null)
                                {
                                    record = candidate;
                                }

                                if (candidate.Serial > record.Serial)
                                {
                                    record = candidate;
                                }
                            }

                            break;
                        }
                        catch
                        {
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The default name is read first and the alternate second. Only a strictly greater Serial
        /// replaces a record, so on a tie the record under the default name stays.
        /// </summary>
        internal static void ReadFileState(ref LicenseRecord record, string folder, bool includeAlternate)
        {
            ReadCommonAppDataLicense(ref record, folder, DefaultFileName);
            if (includeAlternate)
            {
                ReadCommonAppDataLicense(ref record, folder, RegistryValueNameAlt);
            }
        }

        /// <summary>
        /// The path is a plain concatenation of the common application data folder, folder (or
        /// ProductKey when folder is null) and name, so any separators must come from those
        /// strings. The file bytes are decoded as UTF-16 text before decryption, and the record
        /// with the higher Serial is kept.
        /// </summary>
        internal static void ReadCommonAppDataLicense(ref LicenseRecord record, string folder, string name)
        {
            try
            {
                string text = LicenseConstants.ProductKey;
                if (folder != null)
                {
                    text = folder;
                }

                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + text + name))
                {
                    LicenseRecord candidate = new LicenseRecord();
                    candidate.DecryptAndParse(Encoding.Unicode.GetString(ReadFileBytes(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + text + name)), EncryptionKey, EncryptionIv);
                    if (record == null)
                    {
                        record = candidate;
                    }

                    if (candidate.Serial > record.Serial)
                    {
                        record = candidate;
                    }
                }
            }
            catch
            {
            }
        }
    }
}
