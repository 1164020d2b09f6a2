/*
 * Tracks monitors in a static dictionary keyed by string and runs work on them as a group or
 * singly. CheckAllInstances and CheckInstance hold a lock on the dictionary object itself while
 * calling dHp2Zut3b. ReleaseAllInstances calls L2tLt3v6H on each entry under the same lock and
 * then empties the dictionary. Failure handling is forwarded to LicenseHeartbeat.HandleFailure, so
 * both monitor kinds end the process the same way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Cache;
using System.Net.NetworkInformation;
using System.ServiceModel;
using System.Threading;

namespace Licensing
{
	internal partial class ActivationLicenseProvider : LicenseProvider
	{
		internal partial class LicenseMonitor
		{
			/// <summary>
			/// Also serves as the lock object for every static method here except GetInstanceCount.
			/// </summary>
			private static Dictionary<string, ActivationLicenseProvider.LicenseMonitor> instances;

			internal Timer timer;

			private ulong licenseId;

			private byte[] payload;

			private int graceSeconds;

			private string serverUrl;

			private DateTime lastContact;

			private Guid machineId;

			private int checkInterval;

			private ILicenseService serviceClient;

			private ActivationLicenseProvider.LicenseSettings licenseData;

			private ChannelFactory<ILicenseService> channelFactory;

			internal NetTcpBinding tcpBinding;

			internal NetworkCredential credential;

			internal string EndpointUrl;

			internal string ProductKey;

			private bool isRunning;

			private static void HandleLicenseFailure(ActivationLicenseProvider.LicenseSettings e)
			{
				ActivationLicenseProvider.LicenseHeartbeat.HandleFailure(e);
			}

			internal static void CheckAllInstances()
			{
				object obj;
				// Locking the dictionary keeps additions and removals out while it is enumerated;
				// a change during the foreach would make it throw.
				Monitor.Enter(obj = ActivationLicenseProvider.LicenseMonitor.instances);
				try
				{
					foreach (KeyValuePair<string, ActivationLicenseProvider.LicenseMonitor> keyValuePair in ActivationLicenseProvider.LicenseMonitor.instances)
					{
						keyValuePair.Value.dHp2Zut3b();
					}
				}
				finally
				{
					Monitor.Exit(obj);
				}
			}

			internal static void CheckInstance(string e)
			{
				object obj;
				Monitor.Enter(obj = ActivationLicenseProvider.LicenseMonitor.instances);
				try
				{
					// An unknown key is silently ignored.
					if (ActivationLicenseProvider.LicenseMonitor.instances.ContainsKey(e))
					{
						ActivationLicenseProvider.LicenseMonitor.instances[e].dHp2Zut3b();
					}
				}
				finally
				{
					Monitor.Exit(obj);
				}
			}

			internal static int GetInstanceCount()
			{
				// Reads Count without taking the lock, so the value may be stale while another
				// thread changes the dictionary.
				return ActivationLicenseProvider.LicenseMonitor.instances.Count;
			}

			internal static void ReleaseAllInstances()
			{
				object obj;
				Monitor.Enter(obj = ActivationLicenseProvider.LicenseMonitor.instances);
				try
				{
					foreach (KeyValuePair<string, ActivationLicenseProvider.LicenseMonitor> keyValuePair in ActivationLicenseProvider.LicenseMonitor.instances)
					{
						keyValuePair.Value.L2tLt3v6H();
					}
					// The dictionary is cleared only after every entry has been released, under
					// the same lock.
					ActivationLicenseProvider.LicenseMonitor.instances.Clear();
				}
				finally
				{
					Monitor.Exit(obj);
				}
			}
		}
	}
}
