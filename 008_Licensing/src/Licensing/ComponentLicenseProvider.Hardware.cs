// Own code joined from 009 (missing from 008): the machine readers that 008's code composers call but do
// not define. Each is 009's reader in the same position of the same composer
// (009 ActivationLicenseProvider.3.cs BuildLicenseKey/BuildStandardKey/BuildAlternateKey =
// 008 ComposeKeyA/B/C):
//   GetVolumeLabel  = 009 GetBoardSerial      (fifth group of ComposeKeyA)
//   GetMacAddress   = 009 GetMacAddress       (fifth group of ComposeKeyB)
//   GetDiskSerial   = 009 GetPrimaryDeviceId  (fifth group of ComposeKeyC; fills the known hashes)
//   ContainsHash    = 009 IsKeyRegistered     (group 20 of IsLicenseMatch / MatchesLicenseKey)
//   ccb             = 009 GetSmbiosSerial     (the adapter address through GetAdaptersInfo, the only
//                                              reader left that uses 008's GetAdaptersInfo import)
//   cbw             = the next machine id of ComputeFingerprint's chain (CPU, cbw, board serial):
//                     the adapter id that ReadSystemUuid gives.
// 009's own GetDiskSerial is 008's ReadChassisId, so 009's readers cannot be merged under their names.
// WMI class and property names stay hidden lookups by number.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using Helpers;

namespace Licensing
{
	internal partial class ComponentLicenseProvider : LicenseProvider
	{
		private static Hashtable registeredHashes = new Hashtable();
		private static bool volumeLabelQueried;
		private static string cachedVolumeLabel = "";
		private static bool macAddressQueried;
		private static string cachedMacAddress = "";
		private static bool primaryDeviceQueried;
		private static string cachedPrimaryDeviceId = "";

		internal static bool ContainsHash(string key)
		{
			return registeredHashes.Contains(key);
		}

		/// <summary>
		/// The serial of the first instance that has a usable one; read once per process. Only the
		/// text after the last backslash is kept.
		/// </summary>
		private static string GetVolumeLabel()
		{
			if (!volumeLabelQueried)
			{
				volumeLabelQueried = true;
				try
				{
					string serial = string.Empty;
					ManagementClass managementClass = new ManagementClass(CryptoResources.GetString(2926));
					ManagementObjectCollection instances = managementClass.GetInstances();
					foreach (ManagementObject instance in instances)
					{
						try
						{
							if (serial == string.Empty && instance.Properties[CryptoResources.GetString(2960)] != null && instance.Properties[CryptoResources.GetString(2960)].Value != null)
							{
								serial = instance.Properties[CryptoResources.GetString(2960)].Value.ToString();
								if (serial.Length > 0 && serial.IndexOf(CryptoResources.GetString(2986)) >= 0)
								{
									serial = CryptoResources.GetString(4048);
								}
								if (instance.Properties[CryptoResources.GetString(2692)] != null && instance.Properties[CryptoResources.GetString(2692)].Value != null)
								{
									string kind = instance.Properties[CryptoResources.GetString(2692)].Value.ToString();
									if (kind == CryptoResources.GetString(2722) || kind == CryptoResources.GetString(2732))
									{
										serial = CryptoResources.GetString(4048);
									}
								}
								if (serial.Length == 0)
								{
									serial = string.Empty;
								}
								else
								{
									break;
								}
							}
						}
						catch
						{
						}
					}
					if (serial == string.Empty)
					{
						serial = CryptoResources.GetString(4048);
					}
					cachedVolumeLabel = serial;
					if (cachedVolumeLabel.Length > 0)
					{
						string[] parts = cachedVolumeLabel.Split(new char[] { '\\' });
						cachedVolumeLabel = parts[parts.Length - 1];
					}
				}
				catch
				{
					cachedVolumeLabel = CryptoResources.GetString(4048);
				}
			}
			return cachedVolumeLabel;
		}

		/// <summary>
		/// The address of the first adapter, in the first query's order, that has a matching
		/// configuration with an address; read once per process.
		/// </summary>
		private static string GetMacAddress()
		{
			if (macAddressQueried)
			{
				return cachedMacAddress;
			}
			macAddressQueried = true;
			cachedMacAddress = CryptoResources.GetString(4048);
			try
			{
				ArrayList adapterIds = new ArrayList();
				ManagementObjectSearcher searcher = new ManagementObjectSearcher(CryptoResources.GetString(2610));
				foreach (ManagementObject adapter in searcher.Get())
				{
					if (IsListedAdapter(adapter))
					{
						adapterIds.Add(adapter[CryptoResources.GetString(2672)].ToString());
					}
				}
				searcher = new ManagementObjectSearcher(CryptoResources.GetString(2744));
				ManagementObjectCollection configurations = searcher.Get();
				foreach (string adapterId in adapterIds)
				{
					foreach (ManagementObject configuration in configurations)
					{
						if (configuration[CryptoResources.GetString(2814)] == null)
						{
							continue;
						}
						string configId = configuration[CryptoResources.GetString(2814)].ToString();
						if (configId == adapterId && configuration[CryptoResources.GetString(2024)] != null)
						{
							object address = configuration[CryptoResources.GetString(2024)];
							if (address == null || address.ToString() == string.Empty || address.ToString()[0] == Convert.ToChar(31))
							{
								break;
							}
							cachedMacAddress = address.ToString().Trim();
							return cachedMacAddress;
						}
					}
				}
			}
			catch
			{
				cachedMacAddress = CryptoResources.GetString(4048);
			}
			return CryptoResources.GetString(4048);
		}

		/// <summary>
		/// The address of the first adapter that is not excluded; every listed adapter with an address
		/// adds the hash of its address to the known hashes (ContainsHash). Read once per process.
		/// </summary>
		private static string GetDiskSerial()
		{
			if (primaryDeviceQueried)
			{
				return cachedPrimaryDeviceId;
			}
			primaryDeviceQueried = true;
			cachedPrimaryDeviceId = CryptoResources.GetString(4048);
			bool found = false;
			try
			{
				ArrayList adapterIds = new ArrayList();
				Dictionary<string, string> addresses = new Dictionary<string, string>();
				Hashtable excluded = new Hashtable();
				ManagementObjectSearcher searcher = new ManagementObjectSearcher(CryptoResources.GetString(2610));
				foreach (ManagementObject adapter in searcher.Get())
				{
					if (!IsListedAdapter(adapter))
					{
						continue;
					}
					string adapterId = adapter[CryptoResources.GetString(2672)].ToString();
					bool include = true;
					object description = adapter[CryptoResources.GetString(2824)];
					if (description != null && description.ToString() == CryptoResources.GetString(2846))
					{
						include = false;
					}
					if (include && description != null)
					{
						string upper = description.ToString().ToUpper();
						if (upper.IndexOf(CryptoResources.GetString(2880)) >= 0 || upper.IndexOf(CryptoResources.GetString(2904)) >= 0)
						{
							include = false;
						}
					}
					adapterIds.Add(adapterId);
					object address = adapter[CryptoResources.GetString(2024)];
					if (address != null && address.ToString().Trim().Length > 0)
					{
						addresses[adapterId] = address.ToString().Trim();
						if (!include)
						{
							excluded.Add(adapterId, adapterId);
						}
					}
				}
				searcher = new ManagementObjectSearcher(CryptoResources.GetString(2744));
				ManagementObjectCollection configurations = searcher.Get();
				foreach (string adapterId in adapterIds)
				{
					foreach (ManagementObject configuration in configurations)
					{
						if (configuration[CryptoResources.GetString(2814)] == null)
						{
							continue;
						}
						string configId = configuration[CryptoResources.GetString(2814)].ToString();
						if (configId == adapterId && addresses.ContainsKey(configId))
						{
							byte[] hash = CryptoResources.ComputeHash(Encoding.Unicode.GetBytes(addresses[configId]));
							string hashText = hash[3].ToString(CryptoResources.GetString(1578)) + hash[11].ToString(CryptoResources.GetString(1578));
							if (!registeredHashes.ContainsKey(hashText))
							{
								registeredHashes.Add(hashText, hashText);
							}
							if (!found && !excluded.ContainsKey(configId))
							{
								found = true;
								cachedPrimaryDeviceId = addresses[configId];
							}
						}
					}
				}
			}
			catch
			{
			}
			if (found)
			{
				return cachedPrimaryDeviceId;
			}
			return CryptoResources.GetString(4048);
		}

		private static bool IsListedAdapter(ManagementObject adapter)
		{
			return adapter[CryptoResources.GetString(2672)] != null && adapter[CryptoResources.GetString(2692)] != null && adapter[CryptoResources.GetString(2692)].ToString() != CryptoResources.GetString(2722) && adapter[CryptoResources.GetString(2692)].ToString() != CryptoResources.GetString(2732);
		}

		/// <summary>
		/// The hardware address of the first network adapter that GetAdaptersInfo lists, as hex pairs;
		/// empty when the call is not available or fails.
		/// </summary>
		private static string ccb()
		{
			string result = string.Empty;
			try
			{
				long size = Marshal.SizeOf(typeof(AdapterInfo));
				IntPtr buffer = Marshal.AllocHGlobal(new IntPtr(size));
				int status = GetAdaptersInfo(buffer, ref size);
				// 111 (buffer overflow) gives the size needed; the call is retried once.
				if (status == 111)
				{
					buffer = Marshal.ReAllocHGlobal(buffer, new IntPtr(size));
					status = GetAdaptersInfo(buffer, ref size);
				}
				if (status == 0)
				{
					AdapterInfo info = (AdapterInfo)Marshal.PtrToStructure(buffer, typeof(AdapterInfo));
					for (int index = 0; index < info.AddressLength && index < info.Address.Length; index++)
					{
						result = result + info.Address[index].ToString(CryptoResources.GetString(1578));
					}
				}
				Marshal.FreeHGlobal(buffer);
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// The next machine id after the CPU id in ComputeFingerprint's chain: the adapter or system id
		/// that ReadSystemUuid reads.
		/// </summary>
		private static string cbw()
		{
			return ReadSystemUuid();
		}

		/// <summary>
		/// The start of Win32 IP_ADAPTER_INFO, up to the hardware address.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private struct AdapterInfo
		{
			internal IntPtr Next;
			internal int ComboIndex;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			internal string AdapterName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
			internal string Description;
			internal uint AddressLength;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			internal byte[] Address;
			internal int Index;
			internal uint Type;
			internal uint DhcpEnabled;
		}
	}
}
