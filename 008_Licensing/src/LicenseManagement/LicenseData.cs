// Own code (missing from the first commit): the licence data that LicenseManagement.LicenseManager works
// on (LicenseManagement.LicenseRecord) and its helpers (Diagnostics2, ProcessContext,
// LicenseOwnerFactory). They are a view of the one licence component, Licensing.ComponentLicenseProvider:
// the licence data is its LicenseCacheEntry, read and signature-checked by it, and the usage counts are
// its stored LicenseRecord. Without licence data signed with the product's key the record is unlicensed.
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Devart.Shell;
using Licensing;

namespace LicenseManagement
{
	internal class LicenseRecord
	{
		private readonly ComponentLicenseProvider.LicenseCacheEntry entry;
		private readonly ComponentLicenseProvider.LicenseRecord usage;
		private bool licensed;

		internal LicenseRecord(ComponentLicenseProvider.LicenseCacheEntry entry, ComponentLicenseProvider.LicenseRecord usage)
		{
			this.entry = entry;
			this.usage = usage ?? new ComponentLicenseProvider.LicenseRecord();
		}

		/// <summary>
		/// Reads licence data from a file: accepted only when its signature checks out.
		/// </summary>
		internal static LicenseRecord Load(string path)
		{
			ComponentLicenseProvider.LicenseCacheEntry loaded = null;
			try
			{
				if (!string.IsNullOrEmpty(path) && File.Exists(path))
				{
					byte[] data = ComponentLicenseProvider.LoadFileBytes(path);
					ComponentLicenseProvider.LicenseCacheEntry candidate = new ComponentLicenseProvider.LicenseCacheEntry();
					if (ComponentLicenseProvider.LicenseCacheEntry.Validate(data) && candidate.Deserialize(data))
					{
						loaded = candidate;
					}
				}
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			return new LicenseRecord(loaded, ComponentLicenseProvider.LastRecord);
		}

		internal ComponentLicenseProvider.LicenseCacheEntry Entry
		{
			get { return entry; }
		}

		public string Edition
		{
			get { return entry == null ? string.Empty : entry.Edition; }
		}

		public bool Licensed
		{
			get { return licensed; }
		}

		public bool IsTrial()
		{
			return entry != null && entry.IsEvaluation;
		}

		public Hashtable GetProperties()
		{
			return entry == null ? new Hashtable() : entry.Properties;
		}

		/// <summary>
		/// Days left: to the expiry date for a dated licence, or of the allowed days of use; 0 without
		/// a licence or a limit.
		/// </summary>
		public int GetDaysRemaining()
		{
			if (entry == null)
			{
				return 0;
			}
			int days = 0;
			if (entry.IsRevoked)
			{
				DateTime latest = usage.FirstRunTime > DateTime.Now ? usage.FirstRunTime : DateTime.Now;
				days = (int)Math.Floor((entry.ExpiresAt - latest).TotalDays);
			}
			else if (entry.IsDisabled)
			{
				days = entry.RetryCount - usage.Version;
			}
			return days < 0 ? 0 : days;
		}

		public int GetRunCount()
		{
			return usage.SecondCount;
		}

		public bool HasLicenseOwner()
		{
			return entry != null && !string.IsNullOrEmpty(entry.Customer);
		}

		/// <summary>
		/// Licensed only while the component holds this same licence.
		/// </summary>
		public void Validate()
		{
			licensed = entry != null && ComponentLicenseProvider.IsLicensed && ReferenceEquals(ComponentLicenseProvider.CurrentLicense, entry);
		}

		/// <summary>
		/// The machine code the licence was issued for.
		/// </summary>
		public string GetHardwareId()
		{
			return entry == null ? string.Empty : entry.Fingerprint;
		}
	}

	/// <summary>
	/// The machine code of this machine, computed in the context set last.
	/// </summary>
	internal static class Diagnostics2
	{
		private static string context = string.Empty;

		internal static string Context
		{
			get { return context; }
		}

		public static void SetContext(string id)
		{
			context = id ?? string.Empty;
		}

		public static string GetHardwareId()
		{
			return ComponentLicenseProvider.ComputeFingerprint();
		}
	}

	/// <summary>
	/// The running process, as the context hardware ids are computed in.
	/// </summary>
	internal class ProcessContext
	{
		private static ProcessContext current;
		private readonly string id;

		private ProcessContext(string id)
		{
			this.id = id;
		}

		public static ProcessContext GetCurrent()
		{
			if (current == null)
			{
				using (Process process = Process.GetCurrentProcess())
				{
					current = new ProcessContext(process.Id.ToString(CultureInfo.InvariantCulture));
				}
			}
			return current;
		}

		public string GetId()
		{
			return id;
		}
	}

	internal static class LicenseOwnerFactory
	{
		public static ILicenseOwner Create(LicenseRecord record)
		{
			if (record == null || !record.HasLicenseOwner())
			{
				return null;
			}
			return new LicenseOwner(record.Entry.Customer);
		}

		private sealed class LicenseOwner : ILicenseOwner
		{
			private readonly string name;

			public LicenseOwner(string name)
			{
				this.name = name;
			}

			public override string ToString()
			{
				return name;
			}
		}
	}
}
