/*
 * Generates pseudo-random numbers, fetches licenses from servers and looks up stored license
 * records for the license provider. A xorshift generator over four shared state fields feeds
 * FillRandomBytes, NextUInt, NextInt and NextBit. TryDecryptLicense and TryValidateRemote build a
 * request from a random nonce, the composed key and either a payload or the machine name, then
 * send it to a server named in a cache entry. On success they parse the returned body and start a
 * timer-driven session; on a refusal or an error they set the state and, unless silent, call
 * HandleNotice or HandleFailure, which can show a message and end the process. RefreshLicense
 * gathers stored records through the registry, assembly-folder and common-data readers, each
 * keeping the candidate with the highest Code, and rebuilds and stores a record when none is
 * usable; IsLicenseMatch checks an edition code against up to three composed codes and a key
 * prefix.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using Helpers;
using Metadata;
using Microsoft.Win32;

namespace Licensing
{
	internal partial class ComponentLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Marks the bit of rngSpare that NextBit reads next; when it equals 1, the next call draws
		/// a new value and starts again at the top bit.
		/// </summary>
		private uint bitMask;

		/// <summary>
		/// Fills a buffer with pseudo-random bytes from the xorshift generator state.
		/// </summary>
		internal void FillRandomBytes(byte[] buffer)
		{
			// Works on local copies of the four state words and writes them back at the end, so
			// the shared state advances once for each four bytes produced, or for each partial
			// group of up to four bytes.
			uint x = rngStateA;
			uint y = rngStateB;
			uint z = rngStateC;
			uint w = rngStateD;
			int index = 0;
			uint mix;
			// limit is Length - 3, so the loop runs only while four bytes still fit; e.g. a
			// 10-byte buffer gives limit 7, fills bytes 0-7 in two rounds, and leaves bytes 8 and
			// 9 for the tail.
			int limit = buffer.Length - 3;
			while (index < limit)
			{
				// One xorshift128 step: the oldest word is mixed with shifts of 11 and 8, the
				// words rotate down, and the new word combines the newest word shifted right by 19
				// with that mix.
				mix = x ^ x << 11;
				x = y;
				y = z;
				z = w;
				w = w ^ w >> 19 ^ (mix ^ mix >> 8);
				// Bytes are written least significant first.
				buffer[index++] = (byte)w;
				buffer[index++] = (byte)(w >> 8);
				buffer[index++] = (byte)(w >> 16);
				buffer[index++] = (byte)(w >> 24);
			}
			// Tail: one more step is taken for the one to three remaining bytes, and only as many
			// low bytes of w as still fit are written.
			if (index < buffer.Length)
			{
				mix = x ^ x << 11;
				x = y;
				y = z;
				z = w;
				w = w ^ w >> 19 ^ (mix ^ mix >> 8);
				buffer[index++] = (byte)w;
				if (index < buffer.Length)
				{
					buffer[index++] = (byte)(w >> 8);
					if (index < buffer.Length)
					{
						buffer[index++] = (byte)(w >> 16);
						if (index < buffer.Length)
						{
							buffer[index] = (byte)(w >> 24);
						}
					}
				}
			}
			// Writing the state back lets the next call continue the same sequence instead of
			// repeating it.
			rngStateA = x;
			rngStateB = y;
			rngStateC = z;
			rngStateD = w;
		}

		/// <summary>
		/// Returns the next unsigned pseudo-random value.
		/// </summary>
		internal uint NextUInt()
		{
			// Same step as FillRandomBytes, applied directly to the fields; the returned value is
			// the new fourth state word.
			uint mix = rngStateA ^ rngStateA << 11;
			rngStateA = rngStateB;
			rngStateB = rngStateC;
			rngStateC = rngStateD;
			return rngStateD = rngStateD ^ rngStateD >> 19 ^ (mix ^ mix >> 8);
		}

		/// <summary>
		/// Returns the next non-negative pseudo-random value.
		/// </summary>
		internal int NextInt()
		{
			uint mix = rngStateA ^ rngStateA << 11;
			rngStateA = rngStateB;
			rngStateB = rngStateC;
			rngStateC = rngStateD;
			// Masking with int.MaxValue clears the sign bit, so the result lies in 0..2147483647,
			// while the state still advances by a full 32-bit word.
			return int.MaxValue & (int)(rngStateD = rngStateD ^ rngStateD >> 19 ^ (mix ^ mix >> 8));
		}

		/// <summary>
		/// Returns the next pseudo-random bit, drawing a new value every 32 bits.
		/// </summary>
		internal bool NextBit()
		{
			if (bitMask == 1u)
			{
				uint mix = rngStateA ^ rngStateA << 11;
				rngStateA = rngStateB;
				rngStateB = rngStateC;
				rngStateC = rngStateD;
				rngSpare = rngStateD = rngStateD ^ rngStateD >> 19 ^ (mix ^ mix >> 8);
				bitMask = 0x80000000u;
				// A draw reads the top bit first; a set bit returns false and a clear bit returns
				// true.
				return (rngSpare & bitMask) == 0u;
			}
			// The mask is shifted before it is tested, so after a draw the next 31 calls read bits
			// 30 down to 0. The call after the one that reaches mask 1 draws again, giving 32 bits
			// per draw.
			return (rngSpare & (bitMask = bitMask >> 1)) == 0u;
		}

		/// <summary>
		/// Timer handler that ends the process when the current time and the time stored on the
		/// previous tick differ by less than one second, in either direction. One second is
		/// 10,000,000 file-time ticks of 100 ns. The handler then stores the current time.
		/// </summary>
		private static void DetectClockRollback(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (Math.Abs(DateTime.Now.ToFileTimeUtc() - lastCheckTime.ToFileTimeUtc()) < 10000000L)
			{
				TerminateProcess(GetCurrentProcess(), 1);
			}
			lastCheckTime = DateTime.Now;
		}

		/// <summary>
		/// Compares a run of bytes of two arrays at the given offsets.
		/// </summary>
		private static bool MatchBytesAt(byte[] first, byte[] second, int firstOffset, int secondOffset, int count)
		{
			// Returns false instead of throwing when either run would pass its array's end; a zero
			// count matches whenever both offsets are within their arrays' lengths.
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
		/// Shows entry.City only when AllowTelemetry is set, then shuts the session tracker down.
		/// When FeatureFlag04 is set, it also disables the main window before the message and
		/// terminates the process afterwards.
		/// </summary>
		private static void HandleFailure(LicenseCacheEntry entry)
		{
			if (entry.AllowTelemetry)
			{
				string message = entry.City;
				if (entry.FeatureFlag04)
				{
					if (IsLicensed)
					{
						// While licensed, a restart timer is started with ActiveLicenseIndex as
						// its first delay and a 30-second period.
						MessageTimerHost.RestartTimer = new Timer(new TimerCallback(new MessageTimerHost().OnRestartTick), null, ActiveLicenseIndex, 30000);
					}
					try
					{
						// Errors from disabling the window are swallowed, so the message is still
						// shown.
						EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
					}
					catch
					{
					}
				}
				ShowMessage(message);
			}
			// Runs on every call, whether or not a message was shown.
			LicenseSessionTracker.Shutdown();
			if (entry.FeatureFlag04)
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
		/// Same sequence as HandleFailure, but gated by AllowCloud and showing entry.Checksum; the
		/// license methods call it when the server's answer is a refusal and the state becomes
		/// Rejected.
		/// </summary>
		private static void HandleNotice(LicenseCacheEntry entry)
		{
			if (entry.AllowCloud)
			{
				string message = entry.Checksum;
				if (entry.FeatureFlag04)
				{
					if (IsLicensed)
					{
						MessageTimerHost.RestartTimer = new Timer(new TimerCallback(new MessageTimerHost().OnRestartTick), null, ActiveLicenseIndex, 30000);
					}
					try
					{
						EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
					}
					catch
					{
					}
				}
				ShowMessage(message);
			}
			LicenseSessionTracker.Shutdown();
			if (entry.FeatureFlag04)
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
		/// Sends an activation request to the activation endpoints and decrypts the returned license.
		/// </summary>
		internal static bool TryDecryptLicense(byte[] key, byte[] iv, byte[] payload, LicenseCacheEntry server, LicenseCacheEntry entry, ref LicenseState state, bool silent)
		{
			try
			{
				// The 8-byte random nonce is sent in the request and must come back in the reply
				// body; the same bytes also become the session id.
				byte[] nonce = new byte[8];
				using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
				{
					generator.GetBytes(nonce);
				}
				ulong sessionId = BitConverter.ToUInt64(nonce, 0);
				// The key text defaults to the composed code with every flag set. A non-empty key
				// prefix that differs from resource string 230 replaces it.
				byte[] keyBytes = Encoding.Unicode.GetBytes(ComposeKeyC(true, true, true, true, true, true, true));
				string prefix = GetKeyPrefix();
				if (prefix != null && prefix.Length > 0 && prefix != CryptoResources.GetString(230))
				{
					keyBytes = Encoding.Unicode.GetBytes(prefix);
				}
				byte[] payloadLength = BitConverter.GetBytes(payload.Length);
				// Request layout: byte 0 is 0, bytes 1-8 the nonce, byte 9 the key length, bytes
				// 10-13 the payload length, then the key and the payload. E.g. a 58-byte key and a
				// 100-byte payload give 14 + 58 + 100 = 172 bytes. Convert.ToByte throws for keys
				// over 255 bytes, which ends in the outer catch as Failed.
				byte[] request = new byte[14 + keyBytes.Length + payload.Length];
				request[0] = 0;
				Array.Copy(nonce, 0, request, 1, 8);
				request[9] = Convert.ToByte(keyBytes.Length);
				Array.Copy(payloadLength, 0, request, 10, 4);
				Array.Copy(keyBytes, 0, request, 14, keyBytes.Length);
				Array.Copy(payload, 0, request, 14 + keyBytes.Length, payload.Length);

				byte[] response = null;
				string endpoint = server.ContactName;
				// When ContactName contains resource string 284 after its first character, it is
				// split on semicolons and each trimmed endpoint is tried in order. The first
				// endpoint that returns a non-empty response is kept for the session.
				if (server.ContactName.IndexOf(CryptoResources.GetString(284)) > 0)
				{
					string[] endpoints = server.ContactName.Split(new char[] { ';' });
					Exception lastError = null;
					foreach (string candidate in endpoints)
					{
						try
						{
							string trimmed = candidate.Trim();
							ActivationCaller caller = new ActivationCaller(trimmed);
							response = caller.Activate2(request);
							if (response != null && response.Length > 0)
							{
								endpoint = trimmed;
								break;
							}
						}
						catch (Exception ex)
						{
							lastError = ex;
						}
					}
					// The last exception is rethrown only when no endpoint gave a response and at
					// least one threw; if every endpoint returned empty without throwing, the
					// empty-response check below handles it.
					if ((response == null || response.Length == 0) && lastError != null)
					{
						throw lastError;
					}
				}
				else
				{
					ActivationCaller caller = new ActivationCaller(server.ContactName);
					response = caller.Activate2(request);
				}

				// A first byte of 1 in the raw response counts as a refusal, and this is checked
				// before any decryption.
				if (response != null && response.Length > 0 && response[0] == 1)
				{
					state = LicenseState.Rejected;
					if (!silent)
					{
						HandleNotice(entry);
					}
					return false;
				}
				if (response == null || response.Length == 0)
				{
					state = LicenseState.Failed;
					if (!silent)
					{
						HandleFailure(entry);
					}
					return false;
				}

				// Decrypts the whole response in CBC mode with the caller's key and IV; any error
				// from the transform throws into the outer catch.
				SymmetricAlgorithm cipher = CryptoResources.CreateCipher();
				cipher.Mode = CipherMode.CBC;
				ICryptoTransform decryptor = cipher.CreateDecryptor(key, iv);
				MemoryStream output = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
				cryptoStream.Write(response, 0, response.Length);
				cryptoStream.FlushFinalBlock();
				byte[] decrypted = output.ToArray();
				output.Close();
				cryptoStream.Close();

				if (!entry.VerifyLicense(decrypted))
				{
					state = LicenseState.Failed;
					if (!silent)
					{
						HandleFailure(entry);
					}
					return false;
				}

				MemoryStream input = new MemoryStream(decrypted);
				BinaryReader reader = new BinaryReader(input);
				input.Position = 0L;
				// Decrypted layout: a 4-byte signature length, the signature, then a body made of
				// all remaining bytes (total length minus 4 minus the signature length).
				byte[] signature = reader.ReadBytes(reader.ReadInt32());
				byte[] body = reader.ReadBytes((int)(input.Length - 4L - signature.Length));
				reader.Close();

				// Body byte 0 must be 0; any other value, or an empty body, is treated as a
				// refusal rather than a failure.
				if (body.Length == 0 || body[0] != 0)
				{
					state = LicenseState.Rejected;
					if (!silent)
					{
						HandleNotice(entry);
					}
					return false;
				}
				// Body bytes 1-8 must equal the nonce sent, which ties the answer to this request.
				if (!MatchBytesAt(nonce, body, 0, 1, 8))
				{
					state = LicenseState.Failed;
					if (!silent)
					{
						HandleFailure(entry);
					}
					return false;
				}

				// Fixed body fields: bytes 9-24 hold the session GUID, 25-28 the seat count and
				// 29-32 the check interval in seconds. A body too short for them throws into the
				// outer catch.
				byte[] guidBytes = new byte[16];
				Array.Copy(body, 9, guidBytes, 0, 16);
				Guid sessionGuid = new Guid(guidBytes);
				int seats = BitConverter.ToInt32(body, 25);
				int interval = BitConverter.ToInt32(body, 29);
				// Stops the previous session's verification before the single static instance is
				// replaced.
				if (LicenseSession.Instance != null)
				{
					LicenseSession.Instance.StopVerification();
				}
				LicenseSession.Instance = new LicenseSession(sessionId, keyBytes, sessionGuid, seats, endpoint, interval, entry);
				// The first check and each repeat come interval seconds apart; e.g. an interval of
				// 60 gives a due time and period of 60000 ms.
				LicenseSession.Instance.VerifyTimer = new Timer(new TimerCallback(LicenseSession.Instance.CheckLicense), null, interval * 1000, interval * 1000);
				return true;
			}
			catch (Exception)
			{
				// Any exception, whether from the network, decryption or parsing, ends as Failed.
				state = LicenseState.Failed;
				if (!silent)
				{
					HandleFailure(entry);
				}
				return false;
			}
		}

		/// <summary>
		/// Registered once by TryValidateRemote. At process exit it notifies all monitored sessions
		/// and ignores errors so shutdown continues.
		/// </summary>
		private static void OnProcessExit(object sender, EventArgs e)
		{
			try
			{
				LicenseMonitor.NotifyAllSessions(true);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Validates the license against a license server over net.tcp and starts a monitored session.
		/// </summary>
		internal static bool TryValidateRemote(byte[] key, byte[] iv, LicenseCacheEntry server, LicenseCacheEntry entry, ref LicenseState state, bool silent, bool replaceExisting, out string sessionPassword, SecurityMode securityMode, NetworkCredential credential)
		{
			// sessionPassword is set to the monitor's password only when a session starts; every
			// other path leaves it empty.
			sessionPassword = "";
			try
			{
				// payloadReady guards the exit hook so it is added only on the first call.
				if (!payloadReady)
				{
					payloadReady = true;
					AppDomain.CurrentDomain.ProcessExit += new EventHandler(OnProcessExit);
				}
				byte[] nonce = new byte[8];
				using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
				{
					generator.GetBytes(nonce);
				}
				ulong sessionId = BitConverter.ToUInt64(nonce, 0);
				byte[] keyBytes = Encoding.Unicode.GetBytes(ComposeKeyC(true, true, true, true, true, true, true));
				string prefix = GetKeyPrefix();
				if (prefix != null && prefix.Length > 0 && prefix != CryptoResources.GetString(230))
				{
					keyBytes = Encoding.Unicode.GetBytes(prefix);
				}
				byte[] machineBytes = Encoding.Unicode.GetBytes(Environment.MachineName);
				// Request layout: byte 0 is 0, bytes 1-8 the nonce, byte 9 the key length, the key
				// bytes, one byte for the machine-name length, then the name in UTF-16. E.g. a
				// 58-byte key and a 10-byte name give 11 + 58 + 10 = 79 bytes.
				byte[] request = new byte[11 + keyBytes.Length + machineBytes.Length];
				request[0] = 0;
				Array.Copy(nonce, 0, request, 1, 8);
				request[9] = Convert.ToByte(keyBytes.Length);
				Array.Copy(keyBytes, 0, request, 10, keyBytes.Length);
				request[10 + keyBytes.Length] = Convert.ToByte(machineBytes.Length);
				Array.Copy(machineBytes, 0, request, 11 + keyBytes.Length, machineBytes.Length);

				// Connects over net.tcp to the URI in ContactEmail with the caller's security
				// mode; Windows credentials are set only when one is given.
				EndpointAddress address = new EndpointAddress(new Uri(server.ContactEmail), new AddressHeader[0]);
				NetTcpBinding binding = new NetTcpBinding(securityMode);
				binding.MaxConnections = 4500;
				ChannelFactory<ILicenseService> factory = new ChannelFactory<ILicenseService>(binding, address);
				if (credential != null)
				{
					factory.Credentials.Windows.ClientCredential = credential;
				}
				ILicenseService service = factory.CreateChannel();
				byte[] response = service.Activate(request);

				if (response != null && response.Length > 0 && response[0] == 1)
				{
					state = LicenseState.Rejected;
					if (!silent)
					{
						HandleNotice(entry);
					}
					return false;
				}
				if (response == null || response.Length == 0)
				{
					state = LicenseState.Failed;
					if (!silent)
					{
						HandleFailure(entry);
					}
					return false;
				}
				// The response is not decrypted here; it is checked with
				// LicenseCacheEntry.Validate and then parsed as it arrived.
				if (!LicenseCacheEntry.Validate(response))
				{
					state = LicenseState.Failed;
					if (!silent)
					{
						HandleFailure(entry);
					}
					return false;
				}

				// Uses the same signature-then-body layout and the same body checks as
				// TryDecryptLicense.
				MemoryStream input = new MemoryStream(response);
				BinaryReader reader = new BinaryReader(input);
				input.Position = 0L;
				byte[] signature = reader.ReadBytes(reader.ReadInt32());
				byte[] body = reader.ReadBytes((int)(input.Length - 4L - signature.Length));
				reader.Close();

				if (body.Length == 0 || body[0] != 0)
				{
					state = LicenseState.Rejected;
					if (!silent)
					{
						HandleNotice(entry);
					}
					return false;
				}
				if (!MatchBytesAt(nonce, body, 0, 1, 8))
				{
					state = LicenseState.Failed;
					if (!silent)
					{
						HandleFailure(entry);
					}
					return false;
				}

				byte[] guidBytes = new byte[16];
				Array.Copy(body, 9, guidBytes, 0, 16);
				Guid sessionGuid = new Guid(guidBytes);
				int seats = BitConverter.ToInt32(body, 25);
				int interval = BitConverter.ToInt32(body, 29);
				// With replaceExisting, the existing monitored sessions are refreshed before the
				// new one is added.
				if (replaceExisting)
				{
					LicenseMonitor.RefreshAll();
				}
				// The monitor keeps the open channel and its factory, plus a fresh binding with
				// the same settings and the credential, for later checks. It is registered under
				// its own password, which is also returned to the caller.
				LicenseMonitor monitor = new LicenseMonitor(sessionId, keyBytes, sessionGuid, seats, server.ContactEmail, interval, entry, service, factory);
				monitor.EndpointUrl = server.ContactEmail;
				monitor.Binding = new NetTcpBinding(securityMode);
				monitor.Binding.MaxConnections = 4500;
				monitor.Credential = credential;
				LicenseMonitor.AddSession(monitor.Password, monitor);
				monitor.CheckTimer = new Timer(new TimerCallback(monitor.VerifyWithServer), null, interval * 1000, interval * 1000);
				sessionPassword = monitor.Password;
				return true;
			}
			catch (Exception)
			{
				state = LicenseState.Failed;
				if (!silent)
				{
					HandleFailure(entry);
				}
				return false;
			}
		}

		/// <summary>
		/// Background-worker entry point that always forces a full refresh.
		/// </summary>
		private static void OnBackgroundWork(object sender, DoWorkEventArgs e)
		{
			RefreshLicense(true);
		}

		/// <summary>
		/// Loads the stored license records and, when none is usable, rebuilds and stores a new one.
		/// </summary>
		internal static void RefreshLicense(bool force)
		{
			// Without force this runs only once, because isDesignMode is set on the first call and
			// later unforced calls return at once.
			if (isDesignMode && !force)
			{
				return;
			}
			isDesignMode = true;
			string code = "";
			bool loaded = false;
			LicenseRecord record = null;
			try
			{
				// Each reader replaces the record only with one of strictly higher Code, so on
				// ties the record found first is kept.
				code = BuildCode(false);
				ReadRegistryLicense(ref record, null, code);
				ReadAssemblyLicense(ref record, Type.GetTypeFromHandle(MetadataResolver.GetTypeHandle(33554629)), code);
				ReadCommonFileLicense(ref record, null, code);
				// The stored Note holds the user, client and organization separated by
				// backslashes, and Contact holds the machine id as Base64 of UTF-16. A Note with
				// fewer than three parts throws into the catch and leaves loaded false.
				if (!force && record != null && record.Note != null && record.Note.Length > 0)
				{
					string[] parts = record.Note.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
					currentUser = parts[0].Trim();
					clientName = parts[1].Trim();
					organization = parts[2].Trim();
					cachedMachineId = Encoding.Unicode.GetString(Convert.FromBase64String(record.Contact));
					loaded = true;
				}
			}
			catch
			{
			}
			// This specific probe value forces a rebuild even when a stored record was loaded.
			if (GetProbeValue() == 1718264361)
			{
				loaded = false;
			}
			if (!loaded)
			{
				// Rebuild: the three composed codes (last flag false) and a machine id taken from
				// cpuId, else licenseEmail, else boardSerial. If all three are empty,
				// cachedMachineId keeps its earlier value.
				currentUser = ComposeKeyA(true, true, true, true, true, true, false);
				clientName = ComposeKeyB(true, true, true, true, true, true, false);
				organization = ComposeKeyC(true, true, true, true, true, true, false);
				if (cpuId != null && cpuId.Length > 0)
				{
					cachedMachineId = cpuId;
				}
				else if (licenseEmail != null && licenseEmail.Length > 0)
				{
					cachedMachineId = licenseEmail;
				}
				else if (boardSerial != null && boardSerial.Length > 0)
				{
					cachedMachineId = boardSerial;
				}
				if (record == null)
				{
					record = new LicenseRecord();
				}
				// The record is rewritten in the same shape it is read in, joined with resource
				// string 290, and handed to InstallPersistence together with the same type.
				record.Note = currentUser + CryptoResources.GetString(290) + clientName + CryptoResources.GetString(290) + organization;
				record.Contact = Convert.ToBase64String(Encoding.Unicode.GetBytes(cachedMachineId));
				InstallPersistence(ref record, Type.GetTypeFromHandle(MetadataResolver.GetTypeHandle(33554629)), false, code);
			}
			// Under stateLock, the 500 ms re-verification timer and the host-event hook start only
			// on an unforced run that loaded a stored record. They start only once, since
			// isRunning stays set.
			lock (stateLock)
			{
				if (!force && loaded && !isRunning)
				{
					isRunning = true;
					PeriodicCheckHost.ReverifyTimer = new Timer(new TimerCallback(PeriodicCheckHost.OnTimerTick), null, 500, 500);
					LicenseSessionTracker.HostEvent += new LicenseSessionTracker.HostEventHandler(UnhookRefreshEvent);
				}
			}
		}

		/// <summary>
		/// Runs its body once, because licenseIssued blocks repeats, and then removes itself from
		/// HostEvent; errors from the removal are ignored.
		/// </summary>
		private static void UnhookRefreshEvent()
		{
			if (licenseIssued)
			{
				return;
			}
			licenseIssued = true;
			try
			{
				LicenseSessionTracker.HostEvent -= new LicenseSessionTracker.HostEventHandler(UnhookRefreshEvent);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Compares the license's edition code with the codes built for this machine and reports which parts match.
		/// </summary>
		internal static bool IsLicenseMatch(int tolerance, LicenseCacheEntry entry, ref bool importMatch, ref bool limitedMatch, ref bool readMatch, ref bool exportMatch, ref bool printMatch, ref bool debugMatch)
		{
			// All six outputs are cleared first, so they reflect only this call even when it
			// returns early.
			importMatch = false;
			limitedMatch = false;
			readMatch = false;
			exportMatch = false;
			printMatch = false;
			debugMatch = false;
			// The edition is read as six 4-character groups at offsets 0, 5, 10, 15, 20 and 25 of
			// a 29-character code, so the expected code must be exactly that long.
			string expected = ComposeKeyC(entry.AllowImport, entry.IsLimited, entry.CanRead, entry.AllowExport, entry.CanPrint, entry.AllowDebug, true);
			if (expected.Length != 29)
			{
				return false;
			}
			string edition = entry.Edition;
			int mismatches = 0;
			// A mismatch counts only when the group's flag is set, but each match output is set
			// from the comparison alone, whatever the flag.
			if (entry.CanPrint && edition.Substring(0, 4) != expected.Substring(0, 4))
			{
				mismatches++;
			}
			if (edition.Substring(0, 4) == expected.Substring(0, 4))
			{
				printMatch = true;
			}
			if (entry.AllowImport && edition.Substring(5, 4) != expected.Substring(5, 4))
			{
				mismatches++;
			}
			if (edition.Substring(5, 4) == expected.Substring(5, 4))
			{
				importMatch = true;
			}
			// The group at 10 also passes when IsKnownMacAddress accepts it, and the group at 20
			// when ContainsHash does; these alternatives apply only in this first pass.
			if (entry.IsLimited && edition.Substring(10, 4) != expected.Substring(10, 4) && !IsKnownMacAddress(edition.Substring(10, 4)))
			{
				mismatches++;
			}
			if (edition.Substring(10, 4) == expected.Substring(10, 4))
			{
				limitedMatch = true;
			}
			else if (IsKnownMacAddress(edition.Substring(10, 4)))
			{
				limitedMatch = true;
			}
			if (entry.CanRead && edition.Substring(15, 4) != expected.Substring(15, 4))
			{
				mismatches++;
			}
			if (edition.Substring(15, 4) == expected.Substring(15, 4))
			{
				readMatch = true;
			}
			if (entry.AllowExport && edition.Substring(20, 4) != expected.Substring(20, 4) && !ContainsHash(edition.Substring(20, 4)))
			{
				mismatches++;
			}
			if (edition.Substring(20, 4) == expected.Substring(20, 4))
			{
				exportMatch = true;
			}
			else if (ContainsHash(edition.Substring(20, 4)))
			{
				exportMatch = true;
			}
			if (entry.AllowDebug && edition.Substring(25, 4) != expected.Substring(25, 4))
			{
				mismatches++;
			}
			if (edition.Substring(25, 4) == expected.Substring(25, 4))
			{
				debugMatch = true;
			}

			// When mismatches exceed GracePeriodDays, the count is redone with plain comparisons
			// against ComposeKeyB's code and then ComposeKeyA's. The match outputs keep their
			// first-pass values, and a composed code not 29 characters long leaves the previous
			// count in place.
			if (entry.GracePeriodDays - mismatches < 0)
			{
				expected = ComposeKeyB(entry.AllowImport, entry.IsLimited, entry.CanRead, entry.AllowExport, entry.CanPrint, entry.AllowDebug, true);
				if (expected.Length == 29)
				{
					mismatches = 0;
					if (entry.CanPrint && edition.Substring(0, 4) != expected.Substring(0, 4))
					{
						mismatches++;
					}
					if (entry.AllowImport && edition.Substring(5, 4) != expected.Substring(5, 4))
					{
						mismatches++;
					}
					if (entry.IsLimited && edition.Substring(10, 4) != expected.Substring(10, 4))
					{
						mismatches++;
					}
					if (entry.CanRead && edition.Substring(15, 4) != expected.Substring(15, 4))
					{
						mismatches++;
					}
					if (entry.AllowExport && edition.Substring(20, 4) != expected.Substring(20, 4))
					{
						mismatches++;
					}
					if (entry.AllowDebug && edition.Substring(25, 4) != expected.Substring(25, 4))
					{
						mismatches++;
					}
				}
				if (entry.GracePeriodDays - mismatches < 0)
				{
					expected = ComposeKeyA(entry.AllowImport, entry.IsLimited, entry.CanRead, entry.AllowExport, entry.CanPrint, entry.AllowDebug, true);
					if (expected.Length == 29)
					{
						mismatches = 0;
						if (entry.CanPrint && edition.Substring(0, 4) != expected.Substring(0, 4))
						{
							mismatches++;
						}
						if (entry.AllowImport && edition.Substring(5, 4) != expected.Substring(5, 4))
						{
							mismatches++;
						}
						if (entry.IsLimited && edition.Substring(10, 4) != expected.Substring(10, 4))
						{
							mismatches++;
						}
						if (entry.CanRead && edition.Substring(15, 4) != expected.Substring(15, 4))
						{
							mismatches++;
						}
						if (entry.AllowExport && edition.Substring(20, 4) != expected.Substring(20, 4))
						{
							mismatches++;
						}
						if (entry.AllowDebug && edition.Substring(25, 4) != expected.Substring(25, 4))
						{
							mismatches++;
						}
					}
					if (entry.GracePeriodDays - mismatches < 0)
					{
						// Last resort: an edition equal to the key prefix, when that prefix
						// differs from resource string 230, clears all mismatches.
						expected = GetKeyPrefix();
						if (edition == expected && expected != CryptoResources.GetString(230))
						{
							mismatches = 0;
						}
					}
				}
			}
			// The final test uses tolerance, not GracePeriodDays; e.g. with tolerance 1, one
			// mismatch passes (1 - 1 = 0) and two fail.
			return tolerance - mismatches >= 0;
		}

		/// <summary>
		/// Reads the Fingerprint-named record first when asked, then the ActiveKey one; the higher
		/// Code wins through ReadRegistryLicense.
		/// </summary>
		internal static void LoadRegistryLicenses(ref LicenseRecord record, string basePath, bool includeFingerprint)
		{
			if (includeFingerprint)
			{
				ReadRegistryLicense(ref record, basePath, Fingerprint);
			}
			ReadRegistryLicense(ref record, basePath, ActiveKey);
		}

		/// <summary>
		/// Reads a license record from each registry hive and keeps the one with the highest code.
		/// </summary>
		internal static void ReadRegistryLicense(ref LicenseRecord record, string basePath, string name)
		{
			// Hive 0 is CurrentUser through the default case, then ClassesRoot, Users and
			// LocalMachine. An error in one hive is skipped so the remaining hives are still read.
			for (int hive = 0; hive < 4; hive++)
			{
				try
				{
					string primaryPath = ConfigKeys.SettingKey01;
					string fallbackPath = ConfigKeys.SettingKey03;
					string subKey = name + CryptoResources.GetString(290);
					RegistryKey root;
					switch (hive)
					{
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
					RegistryKey key;
					// Without a base path, the primary setting path is tried before the fallback.
					if (basePath == null)
					{
						key = root.OpenSubKey(primaryPath + subKey, false);
						if (key == null)
						{
							key = root.OpenSubKey(fallbackPath + subKey, false);
						}
					}
					else
					{
						key = root.OpenSubKey(basePath + subKey, false);
					}
					if (key != null)
					{
						LicenseRecord candidate = new LicenseRecord();
						// The value named by resource string 296 is decrypted with the shared
						// KeyMaterial and Salt.
						candidate.LoadEncrypted((string)key.GetValue(CryptoResources.GetString(296)), KeyMaterial, Salt);
						if (record == null)
						{
							record = candidate;
						}
						if (candidate.Code > record.Code)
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
		/// Reads a license record beside the given type's assembly, in the user's documents and on matching drives.
		/// </summary>
		internal static void ReadAssemblyLicense(ref LicenseRecord record, Type type, string fileName)
		{
			// The file name defaults to ActiveKey unless a non-empty name is given.
			string name = ActiveKey;
			if (fileName != null && fileName.Length > 0)
			{
				name = fileName;
			}
			try
			{
				// Looks beside the assembly only when its path is non-empty and that file exists.
				if (CryptoResources.GetAssemblyPath(type.Assembly).ToString().Length > 0 && File.Exists(CryptoResources.GetAssemblyPath(type.Assembly).ToString()))
				{
					LicenseRecord candidate = new LicenseRecord();
					string text = TryReadFileText(Path.GetDirectoryName(CryptoResources.GetAssemblyPath(type.Assembly).ToString()), name);
					if (text != null && text.Length > 0)
					{
						candidate.LoadEncrypted(text, KeyMaterial, Salt);
						if (record == null)
						{
							record = candidate;
						}
						if (candidate.Code > record.Code)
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
				// The start letter comes from the name's first UTF-8 byte: values above 26 keep
				// only their low 4 bits, then 64 is added. E.g. 'L' (76) becomes 12, then 76, so
				// the scan starts at 'M'. An empty name throws here and skips both scans.
				int letter = Encoding.UTF8.GetBytes(name)[0];
				letter &= 255;
				if (letter > 26)
				{
					letter &= 15;
				}
				letter += 64;
				ScanDriveForLicense(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name, letter, ref record);
				foreach (DriveInfo drive in DriveInfo.GetDrives())
				{
					try
					{
						// Scans only ready drives whose format and upper-cased type equal two
						// stored strings.
						if (drive.IsReady && drive.DriveFormat == CryptoResources.GetString(302) && drive.DriveType.ToString().ToUpper() == CryptoResources.GetString(314))
						{
							ScanDriveForLicense(drive.Name, name, letter, ref record);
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
		/// Tries up to 26 letters, each one after the previous and wrapping from 'Z' (90) to 'A'
		/// (65), for folders named by that letter plus a stored pattern. The first letter with any
		/// match is read and scanning stops there, even if its file is missing or unreadable.
		/// </summary>
		private static void ScanDriveForLicense(string root, string name, int startLetter, ref LicenseRecord record)
		{
			try
			{
				// startLetter from ReadAssemblyLicense always lies in 64..90, so the cast to byte
				// keeps its value.
				byte letter = (byte)startLetter;
				for (int i = 0; i < 26; i++)
				{
					letter++;
					if (letter > 90)
					{
						letter = 65;
					}
					// An error listing the root, for example an inaccessible folder, throws into
					// the outer catch and ends the whole scan.
					string[] folders = Directory.GetDirectories(root, Encoding.ASCII.GetString(new byte[] { letter }) + CryptoResources.GetString(328));
					if (folders != null && folders.Length > 0)
					{
						try
						{
							LicenseRecord candidate = new LicenseRecord();
							string text = TryReadFileText(folders[0], name);
							if (text != null && text.Length > 0)
							{
								candidate.LoadEncrypted(text, KeyMaterial, Salt);
								if (record == null)
								{
									record = candidate;
								}
								if (candidate.Code > record.Code)
								{
									record = candidate;
								}
							}
						}
						catch
						{
						}
						break;
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reads ActiveKey before the Fingerprint name, the opposite of LoadRegistryLicenses; with
		/// equal Codes the first record read is kept.
		/// </summary>
		internal static void LoadFileLicenses(ref LicenseRecord record, string basePath, bool includeFingerprint)
		{
			ReadCommonFileLicense(ref record, basePath, ActiveKey);
			if (includeFingerprint)
			{
				ReadCommonFileLicense(ref record, basePath, Fingerprint);
			}
		}

		/// <summary>
		/// Reads a license record from the common application data folder.
		/// </summary>
		internal static void ReadCommonFileLicense(ref LicenseRecord record, string basePath, string name)
		{
			try
			{
				string folder = ConfigKeys.SettingKey04;
				if (basePath != null)
				{
					folder = basePath;
				}
				// The path is plain string concatenation of the common data folder, the folder and
				// the name, so folder must carry its own separators.
				string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + folder + name;
				if (File.Exists(path))
				{
					LicenseRecord candidate = new LicenseRecord();
					// The file's bytes are decoded as UTF-16 before decryption.
					candidate.LoadEncrypted(Encoding.Unicode.GetString(LoadFileBytes(path)), KeyMaterial, Salt);
					if (record == null)
					{
						record = candidate;
					}
					if (candidate.Code > record.Code)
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
