// Own code (missing from the first commit): Licensing.LicenseSessionTracker, the licence component's
// session state: whether a check is running, the host event raised when the licence shuts the program's
// licensed session down, and the recorder of the last licence state and usage counts.
// .LicenseSession.cs names the same class z037nivGUD2Z0xA3wl.LicenseSessionTracker (009 calls it
// ApplicationHost.ApplicationEvents).
using System;
using System.Diagnostics;

namespace Licensing
{
	internal class LicenseSessionTracker
	{
		internal delegate void HostEventHandler();

		private static readonly object sync = new object();
		private static readonly StateRecorder recorder = new StateRecorder();
		private static bool shutDown;

		/// <summary>
		/// Raised once when the licensed session is shut down (a check failed or a limit tripped).
		/// </summary>
		internal static event HostEventHandler HostEvent;

		/// <summary>
		/// True while a licence check runs.
		/// </summary>
		internal static bool IsActive { get; set; }

		internal static void Release()
		{
			IsActive = false;
		}

		/// <summary>
		/// Shuts the licensed session down and tells the host once.
		/// </summary>
		internal static void Shutdown()
		{
			HostEventHandler handler;
			lock (sync)
			{
				if (shutDown)
				{
					return;
				}
				shutDown = true;
				handler = HostEvent;
			}
			Trace.TraceWarning("Licence: the licensed session was shut down (state {0}).", recorder.ufw0H4jUsd());
			if (handler != null)
			{
				handler();
			}
		}

		/// <summary>
		/// Shutdown under the name the check tasks and the session use (009: LJNYdUFXwX).
		/// </summary>
		internal static void hRxEKSbhkl()
		{
			Shutdown();
		}

		/// <summary>
		/// Called when a server session stopped answering: the component is no longer licensed.
		/// </summary>
		internal static void QsCE2YnPqO()
		{
			ComponentLicenseProvider.IsLicensed = false;
		}

		/// <summary>
		/// Drops the floating session with this password.
		/// </summary>
		internal static void VuBEUNt1hy(string password)
		{
			if (!string.IsNullOrEmpty(password))
			{
				ComponentLicenseProvider.LicenseMonitor.RemoveSession(password);
			}
		}

		/// <summary>
		/// The recorder of the licence state and the usage counts.
		/// </summary>
		internal static StateRecorder Iw7Es129UK()
		{
			return recorder;
		}

		internal sealed class StateRecorder
		{
			private readonly object stateLock = new object();
			private LicenseState state;
			private StorageKind storage;

			/// <summary>
			/// When set, a server state is only kept in sjvEpVbTYX and not written to the store.
			/// </summary>
			internal bool kaGEcqatfI;

			/// <summary>
			/// The state kept while kaGEcqatfI is set.
			/// </summary>
			internal LicenseState sjvEpVbTYX;

			/// <summary>
			/// Days counted by the days check.
			/// </summary>
			internal int DaysUsed { get; private set; }

			/// <summary>
			/// Ticks counted by the launch check.
			/// </summary>
			internal int Launches { get; private set; }

			/// <summary>
			/// Where states are written; nothing here selects a store, so they stay in memory.
			/// </summary>
			internal StorageKind AeU0T0KGo8()
			{
				lock (stateLock) { return storage; }
			}

			/// <summary>
			/// Records the current state.
			/// </summary>
			internal void oqU0CKZMNO(LicenseState value)
			{
				lock (stateLock) { state = value; }
			}

			/// <summary>
			/// The current state.
			/// </summary>
			internal LicenseState ufw0H4jUsd()
			{
				lock (stateLock) { return state; }
			}

			/// <summary>
			/// Writes a state to the disk store.
			/// </summary>
			internal void g4Q0pdXEEG(LicenseState value)
			{
				Store(value);
			}

			/// <summary>
			/// Writes a state to the store in an external assembly.
			/// </summary>
			internal void CWV0BQopvl(LicenseState value)
			{
				Store(value);
			}

			internal void QAb0ikf4tl(int daysUsed)
			{
				DaysUsed = daysUsed;
			}

			internal void LISDN9dwPM(int launches)
			{
				Launches = launches;
			}

			private void Store(LicenseState value)
			{
				lock (stateLock)
				{
					state = value;
				}
			}
		}
	}
}

namespace z037nivGUD2Z0xA3wl
{
	/// <summary>
	/// Licensing.LicenseSessionTracker under the namespace .LicenseSession.cs names; its static
	/// members are the base class's.
	/// </summary>
	internal class LicenseSessionTracker : Licensing.LicenseSessionTracker
	{
	}
}
