// Own code (missing from the first commit): ComponentLicenseProvider.ValidateLicense, the 13-argument
// check that GetLicense, DoLicenseWork and EnsureInitialized call. It is written from those callers and
// the helpers beside it; each argument feeds the helper parameter of the same meaning:
//   silent            -> TryDecryptLicense / TryValidateRemote (no failure handling when set)
//   forceRefresh      -> RefreshLicense(force)
//   includeFingerprint-> LoadRegistryLicenses / LoadFileLicenses (also read the fingerprint name)
//   licenseKey        -> licence data given directly (Base64)
//   fileName          -> ReadAssemblyLicense / BuildLicensePath (the record and licence file name)
//   server            -> TryDecryptLicense / TryValidateRemote (the entry whose endpoints are used;
//                        null: the licence's own)
//   replaceSessions   -> TryValidateRemote(replaceExisting)
//   secureChannel     -> TryValidateRemote(securityMode): Transport when set, else None
//   useCredentials    -> TryValidateRemote(credential): the user's default credentials when set
// The check stays in force: a licence is granted only for licence data signed with the product's key
// (LicenseCacheEntry.Validate), issued for this machine (IsLicenseMatch) and, where the licence needs
// it, confirmed by its server. Nothing here makes a key or a licence, and nothing is written before the
// signature has been checked. Refused, it throws LicenseException (allowExceptions) or returns null.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Threading;
using Helpers;

namespace Licensing
{
	internal partial class ComponentLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Why the last check refused (empty after a granted licence).
		/// </summary>
		internal static string LastRefusal = string.Empty;

		/// <summary>
		/// The stored record the last check read (null when none was found).
		/// </summary>
		internal static LicenseRecord LastRecord;

		private static UsageCounter limitCounter;

		internal License ValidateLicense(LicenseContext context, Type type, object instance, bool allowExceptions,
			bool silent, bool forceRefresh, bool includeFingerprint, string licenseKey, string fileName,
			LicenseCacheEntry server, bool replaceSessions, bool secureChannel, bool useCredentials)
		{
			if (type == null)
			{
				type = GetType();
			}
			lock (SyncRoot)
			{
				try
				{
					// The machine codes name the stored records (ActiveKey, Fingerprint).
					BuildCode(true);
				}
				catch
				{
				}

				LicenseRecord record = null;
				LoadRegistryLicenses(ref record, null, includeFingerprint);
				ReadAssemblyLicense(ref record, type, fileName);
				LoadFileLicenses(ref record, null, includeFingerprint);
				LastRecord = record;

				byte[] data = ReadLicenseData(context, type, licenseKey, fileName);
				if (data == null)
				{
					return Refuse(type, instance, allowExceptions, LicenseState.Failed, record == null
						? "no licence was found on this machine."
						: "a licence record is stored on this machine, but it holds no licence that can be validated.");
				}

				// The signature is checked before any part of the data is used.
				if (!LicenseCacheEntry.Validate(data))
				{
					return Refuse(type, instance, allowExceptions, LicenseState.Failed, "the stored licence is not signed with the product's licence key.");
				}
				LicenseCacheEntry entry = new LicenseCacheEntry();
				if (!entry.Deserialize(data))
				{
					return Refuse(type, instance, allowExceptions, LicenseState.Failed, "the stored licence cannot be read.");
				}

				// The machine code caches the node lock compares with, then the node lock itself.
				RefreshLicense(forceRefresh);
				bool importMatch = false, limitedMatch = false, readMatch = false, exportMatch = false, printMatch = false, debugMatch = false;
				if (!IsLicenseMatch(entry.GracePeriodDays, entry, ref importMatch, ref limitedMatch, ref readMatch, ref exportMatch, ref printMatch, ref debugMatch))
				{
					return Refuse(type, instance, allowExceptions, LicenseState.Rejected, "the licence was issued for another machine.");
				}

				// Licences that need their server ask it; its address is pinned to this machine.
				LicenseCacheEntry endpoints = LicenseServerSettings.PinToThisMachine(server ?? entry);
				LicenseState state = LicenseState.None;
				if (entry.IsFloating)
				{
					string password;
					NetworkCredential credential = useCredentials ? CredentialCache.DefaultNetworkCredentials : null;
					if (endpoints.ContactEmail.Length == 0 || !TryValidateRemote(KeyMaterial, Salt, endpoints, entry, ref state, silent, replaceSessions, out password, secureChannel ? SecurityMode.Transport : SecurityMode.None, credential))
					{
						return Refuse(type, instance, allowExceptions, state == LicenseState.None ? LicenseState.Failed : state, "the licence server did not grant a licence.");
					}
				}
				else if (!entry.AllowOffline)
				{
					if (endpoints.ContactName.Length == 0 || !TryDecryptLicense(KeyMaterial, Salt, data, endpoints, entry, ref state, silent))
					{
						return Refuse(type, instance, allowExceptions, state == LicenseState.None ? LicenseState.Failed : state, "the activation server did not confirm the licence.");
					}
				}

				if (record == null)
				{
					record = new LicenseRecord();
				}
				StartLimitChecks(entry, record, type);
				CurrentLicense = entry;
				IsLicensed = true;
				LastRefusal = string.Empty;
				return new ProviderLicense(this, ActiveKey);
			}
		}

		/// <summary>
		/// Records the refusal; throws LicenseException when exceptions are allowed, else returns null.
		/// The busy flag and the tracker are reset first, so a refusal that a caller catches does not
		/// leave GetLicense answering later calls with an empty licence.
		/// </summary>
		private License Refuse(Type type, object instance, bool allowExceptions, LicenseState state, string reason)
		{
			IsLicensed = false;
			CurrentLicense = null;
			LicenseSessionTracker.Iw7Es129UK().oqU0CKZMNO(state);
			LastRefusal = "The licence check refused " + type.FullName + ": " + reason;
			if (allowExceptions)
			{
				providerBusy = false;
				LicenseSessionTracker.Release();
				throw new LicenseException(type, instance, LastRefusal);
			}
			return null;
		}

		/// <summary>
		/// The signed licence data (Int32 signature length, signature, body): given as Base64, saved in
		/// the licence context, or in a licence file beside the assembly, its backup, or the temporary
		/// folder. Null when there is none.
		/// </summary>
		private static byte[] ReadLicenseData(LicenseContext context, Type type, string licenseKey, string fileName)
		{
			List<string> keys = new List<string>();
			if (!string.IsNullOrEmpty(licenseKey))
			{
				keys.Add(licenseKey);
			}
			if (context != null)
			{
				try
				{
					string saved = context.GetSavedLicenseKey(type, null);
					if (!string.IsNullOrEmpty(saved))
					{
						keys.Add(saved);
					}
				}
				catch
				{
				}
			}
			foreach (string key in keys)
			{
				try
				{
					return Convert.FromBase64String(key);
				}
				catch (FormatException)
				{
				}
			}

			string name = string.IsNullOrEmpty(fileName) ? ActiveKey : fileName;
			Func<string, string>[] paths = { BuildLicensePath, BuildLicenseBackupPath, BuildTempLicensePath };
			foreach (Func<string, string> path in paths)
			{
				try
				{
					string file = path(name);
					if (!string.IsNullOrEmpty(file) && File.Exists(file))
					{
						byte[] bytes = LoadFileBytes(file);
						if (bytes.Length > 4)
						{
							return bytes;
						}
					}
				}
				catch
				{
				}
			}
			return null;
		}

		/// <summary>
		/// Starts the limit checks the licence asks for, each on its own timer and all on one counter:
		/// the days used against RetryCount (flag IsDisabled), the expiry date ExpiresAt (flag IsRevoked)
		/// and the minutes of use against CacheMinutes (flag IsTimeLimited). The first limit that trips
		/// enforces (threshold 1).
		/// </summary>
		private static void StartLimitChecks(LicenseCacheEntry entry, LicenseRecord record, Type type)
		{
			if (limitCounter == null)
			{
				limitCounter = new UsageCounter();
				limitCounter.ThresholdValue = 1;
			}
			if (entry.IsDisabled && DaysCheckTask.Instance == null)
			{
				DaysCheckTask task = new DaysCheckTask(entry, record, type, KeyMaterial, Salt);
				task.Counter = limitCounter;
				DaysCheckTask.Instance = task;
				task.Timer = new Timer(new TimerCallback(task.OnDaysCheck), null, 0, 60000);
			}
			if (entry.IsRevoked && DateCheckTask.Instance == null)
			{
				DateCheckTask task = new DateCheckTask(entry, record, type, KeyMaterial, Salt);
				task.Counter = limitCounter;
				DateCheckTask.Instance = task;
				task.Timer = new Timer(new TimerCallback(task.OnDateCheck), null, 0, 60000);
			}
			if (entry.IsTimeLimited && LaunchCheckTask.Instance == null)
			{
				LaunchCheckTask task = new LaunchCheckTask(entry, record, type, KeyMaterial, Salt);
				task.Counter = limitCounter;
				LaunchCheckTask.Instance = task;
				task.Timer = new Timer(new TimerCallback(task.OnLaunchCheck), null, 60000, 60000);
			}
		}

		/// <summary>
		/// Where the licence servers are reached: the endpoints that licence data names (ContactName
		/// for activation, ContactEmail for the floating licence) keep their scheme, port and path, but
		/// their host is this machine. The host comes from the setting LicenseServerHost (app.config
		/// appSettings, or the environment variable DOCUMENTER_LICENSE_SERVER_HOST) and must be a
		/// loopback address or localhost; anything else, or no setting, gives 127.0.0.1.
		/// </summary>
		internal static class LicenseServerSettings
		{
			internal const string SettingName = "LicenseServerHost";
			internal const string EnvironmentName = "DOCUMENTER_LICENSE_SERVER_HOST";
			internal const string DefaultHost = "127.0.0.1";

			internal static string Host
			{
				get
				{
					string value = null;
					try
					{
						value = ConfigurationManager.AppSettings[SettingName];
					}
					catch (ConfigurationErrorsException)
					{
					}
					if (string.IsNullOrEmpty(value))
					{
						value = Environment.GetEnvironmentVariable(EnvironmentName);
					}
					return IsThisMachine(value) ? value.Trim() : DefaultHost;
				}
			}

			internal static bool IsThisMachine(string host)
			{
				if (string.IsNullOrWhiteSpace(host))
				{
					return false;
				}
				host = host.Trim();
				if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
				IPAddress address;
				return IPAddress.TryParse(host.Trim('[', ']'), out address) && IPAddress.IsLoopback(address);
			}

			/// <summary>
			/// A copy of the entry's endpoints with every host replaced by this machine's. Endpoints that
			/// are not absolute addresses are dropped.
			/// </summary>
			internal static LicenseCacheEntry PinToThisMachine(LicenseCacheEntry source)
			{
				LicenseCacheEntry pinned = new LicenseCacheEntry();
				pinned.ContactName = Pin(source.ContactName);
				pinned.ContactEmail = Pin(source.ContactEmail);
				return pinned;
			}

			internal static string Pin(string endpoints)
			{
				if (string.IsNullOrEmpty(endpoints))
				{
					return string.Empty;
				}
				string host = Host;
				List<string> result = new List<string>();
				foreach (string part in endpoints.Split(';'))
				{
					Uri uri;
					if (Uri.TryCreate(part.Trim(), UriKind.Absolute, out uri) && !uri.IsFile)
					{
						UriBuilder builder = new UriBuilder(uri);
						builder.Host = host;
						result.Add(builder.Uri.ToString());
					}
				}
				return string.Join(";", result.ToArray());
			}
		}
	}
}
