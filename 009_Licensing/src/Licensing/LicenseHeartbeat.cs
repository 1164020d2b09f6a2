/*
 * Keeps a licence alive by polling an activation server and shuts the application down when the
 * server stays silent for too long. OnHeartbeatTick sends a request with a type byte, the licence
 * id, a fresh 8-byte random nonce, the machine Guid and the stored payload. The reply must decrypt
 * to exactly those 8 nonce bytes before lastContact is advanced. If more than graceSeconds pass
 * with no such reply, the tick records a heartbeat timeout, stops the timer and calls
 * HandleFailure. SendRelease sends the same request with type byte 2. The static Current and the
 * timer are shared state that StopHeartbeat clears.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Threading;
using Licensing;

namespace Licensing
{
	internal partial class ActivationLicenseProvider : LicenseProvider
	{
		internal class LicenseHeartbeat
		{
			/// <summary>
			/// Points at the active heartbeat; StopHeartbeat sets it to null even when no timer was
			/// running.
			/// </summary>
			internal static ActivationLicenseProvider.LicenseHeartbeat Current;

			internal Timer heartbeatTimer;

			private ulong licenseId;

			private byte[] payload;

			/// <summary>
			/// Allowed silence in seconds, compared against the time since lastContact on each
			/// tick.
			/// </summary>
			private int graceSeconds;

			private string serverUrl;

			/// <summary>
			/// Starts at construction time, so the grace period counts from when the object is
			/// created until the first verified reply.
			/// </summary>
			private DateTime lastContact;

			private Guid machineId;

			private int checkInterval;

			private ActivationLicenseProvider.LicenseSettings licenseData;

			/// <summary>
			/// Shows the settings' message only when PersistState is set. In interactive mode it
			/// first disables the main window, then shows the message, and finally kills the
			/// process with exit code 1, so the process ends only after the message call returns.
			/// </summary>
			internal static void HandleFailure(ActivationLicenseProvider.LicenseSettings e)
			{
				if (e.PersistState)
				{
					string message = e.Message;
					if (e.IsInteractive)
					{
						if (ActivationLicenseProvider.KeepAliveEnabled)
						{
							// With KeepAliveEnabled, this starts the expiry watcher timer after
							// KeepAliveDelay and repeats it every 30000 ms (30 s).
							ActivationLicenseProvider.ExpiryWatcher.Jadq8Luyv4 = new Timer(new TimerCallback(new ActivationLicenseProvider.ExpiryWatcher().nu6qo4QQ5H), null, ActivationLicenseProvider.KeepAliveDelay, 30000);
						}
						try
						{
							// A missing or invalid main window must not stop the shutdown, so any
							// exception is swallowed.
							ActivationLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
						}
						catch
						{
						}
					}
					ActivationLicenseProvider.ShowMessage(message);
				}
				ApplicationHost.ApplicationEvents.LJNYdUFXwX();
				if (e.IsInteractive)
				{
					try
					{
						ActivationLicenseProvider.TerminateProcess(ActivationLicenseProvider.GetCurrentProcess(), 1);
					}
					catch
					{
					}
				}
			}

			internal void SendRelease()
			{
				try
				{
					byte[] array = BitConverter.GetBytes(this.licenseId);
					RandomNumberGenerator random = RandomNumberGenerator.Create();
					byte[] array2 = new byte[8];
					random.GetBytes(array2);
					// Request layout: [0] type, [1..8] licenseId, [9..16] nonce, [17..32] machine
					// Guid, [33..] payload. For example, a 10-byte payload gives a 43-byte
					// request.
					byte[] array3 = new byte[33 + this.payload.Length];
					array3[0] = 2;
					Array.Copy(array, 0, array3, 1, 8);
					Array.Copy(array2, 0, array3, 9, 8);
					Array.Copy(this.machineId.ToByteArray(), 0, array3, 17, 16);
					Array.Copy(this.payload, 0, array3, 33, this.payload.Length);
					ActivationLicenseProvider.ActivationProxy proxy = new ActivationLicenseProvider.ActivationProxy(this.serverUrl);
					byte[] array4 = proxy.ActivateLicense(array3);
					// A null or short reply leaves lastContact unchanged. A bad ciphertext throws
					// at FlushFinalBlock and is swallowed by the catch below, with the same
					// effect.
					if (array4 != null && array4.Length >= 8)
					{
						byte[] array5 = new byte[0];
						SymmetricAlgorithm symmetricAlgorithm = StringTable.bad();
						symmetricAlgorithm.Mode = CipherMode.CBC;
						ICryptoTransform transform = symmetricAlgorithm.CreateDecryptor(ActivationLicenseProvider.EncryptionKey, ActivationLicenseProvider.EncryptionIv);
						MemoryStream memoryStream = new MemoryStream();
						CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
						cryptoStream.Write(array4, 0, array4.Length);
						cryptoStream.FlushFinalBlock();
						array5 = memoryStream.ToArray();
						memoryStream.Close();
						cryptoStream.Close();
						// Only a reply that decrypts to exactly this call's nonce counts, so an
						// old or replayed response cannot refresh lastContact.
						if (array5 != null && array5.Length == 8 && ActivationLicenseProvider.BytesMatchAt(array5, array2, 0, 0, 8))
						{
							this.lastContact = DateTime.Now;
						}
					}
				}
				catch
				{
				}
			}

			internal void OnHeartbeatTick(object e)
			{
				// For example, with graceSeconds = 300 and the last verified reply 301 s ago, this
				// branch runs and no further request is sent.
				if ((DateTime.Now - this.lastContact).TotalSeconds > (double)this.graceSeconds)
				{
					if (ApplicationHost.ApplicationEvents.cI4Y4E4O6o().bbVYgML5tx)
					{
						ApplicationHost.ApplicationEvents.cI4Y4E4O6o().d9RYXU607Y = Validation.ValidationResult.HeartbeatTimeout;
					}
					else
					{
						if (ApplicationHost.ApplicationEvents.cI4Y4E4O6o().Wn4BpZGSI3() == xsAxD7qEN6ccQ6Mt3p.il4nSGe78KFHTId8LO.HDD)
						{
							ApplicationHost.ApplicationEvents.cI4Y4E4O6o().lX9BXRc1v9(Validation.ValidationResult.HeartbeatTimeout);
						}
						if (ApplicationHost.ApplicationEvents.cI4Y4E4O6o().Wn4BpZGSI3() == xsAxD7qEN6ccQ6Mt3p.il4nSGe78KFHTId8LO.ExternalAssembly)
						{
							ApplicationHost.ApplicationEvents.cI4Y4E4O6o().wPpBCEjV8U(Validation.ValidationResult.HeartbeatTimeout);
						}
					}
					// The timer is stopped before failure handling, so no more ticks fire while
					// the process is being torn down.
					this.StopHeartbeat();
					ApplicationHost.ApplicationEvents.vpGYsGfZ0g();
					ActivationLicenseProvider.LicenseHeartbeat.HandleFailure(this.licenseData);
					return;
				}
				try
				{
					byte[] array = BitConverter.GetBytes(this.licenseId);
					RandomNumberGenerator random = RandomNumberGenerator.Create();
					byte[] array2 = new byte[8];
					random.GetBytes(array2);
					byte[] array3 = new byte[33 + this.payload.Length];
					// Type 1 marks a regular heartbeat; apart from this byte the request matches
					// SendRelease's.
					array3[0] = 1;
					Array.Copy(array, 0, array3, 1, 8);
					Array.Copy(array2, 0, array3, 9, 8);
					Array.Copy(this.machineId.ToByteArray(), 0, array3, 17, 16);
					Array.Copy(this.payload, 0, array3, 33, this.payload.Length);
					ActivationLicenseProvider.ActivationProxy proxy = new ActivationLicenseProvider.ActivationProxy(this.serverUrl);
					byte[] array4 = proxy.ActivateLicense(array3);
					if (array4 != null && array4.Length >= 8)
					{
						byte[] array5 = new byte[0];
						SymmetricAlgorithm symmetricAlgorithm = StringTable.bad();
						symmetricAlgorithm.Mode = CipherMode.CBC;
						ICryptoTransform transform = symmetricAlgorithm.CreateDecryptor(ActivationLicenseProvider.EncryptionKey, ActivationLicenseProvider.EncryptionIv);
						MemoryStream memoryStream = new MemoryStream();
						CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
						cryptoStream.Write(array4, 0, array4.Length);
						cryptoStream.FlushFinalBlock();
						array5 = memoryStream.ToArray();
						memoryStream.Close();
						cryptoStream.Close();
						if (array5 != null && array5.Length == 8 && ActivationLicenseProvider.BytesMatchAt(array5, array2, 0, 0, 8))
						{
							this.lastContact = DateTime.Now;
						}
					}
				}
				catch
				{
				}
			}

			public LicenseHeartbeat(ulong e, byte[] o, Guid s, int t, string @as, int by, ActivationLicenseProvider.LicenseSettings @do)
			{
				this.licenseId = e;
				this.payload = o;
				this.machineId = s;
				this.graceSeconds = t;
				this.serverUrl = @as;
				this.checkInterval = by;
				this.licenseData = @do;
				this.lastContact = DateTime.Now;
			}

			public void StopHeartbeat()
			{
				if (this.heartbeatTimer != null)
				{
					try
					{
						// Change(-1, -1) disables further callbacks before Dispose. Errors are
						// ignored so that Current is still cleared.
						this.heartbeatTimer.Change(-1, -1);
						this.heartbeatTimer.Dispose();
						this.heartbeatTimer = null;
					}
					catch
					{
					}
				}
				ActivationLicenseProvider.LicenseHeartbeat.Current = null;
			}
		}
	}
}
