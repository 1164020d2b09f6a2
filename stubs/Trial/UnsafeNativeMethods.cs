// Stand-in for the maker's native helpers (Devart.Common.UnsafeNativeMethods): ending the process and
// freeing a GDI handle. On Windows they call the system; elsewhere the process is ended through the
// runtime and GDI handles do not exist.
using System;
using System.Runtime.InteropServices;

namespace Devart.Common
{
	public static class UnsafeNativeMethods
	{
		private static readonly IntPtr CurrentProcessHandle = new IntPtr(-1);

		private static bool IsWindows
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
		}

		/// <summary>
		/// The pseudo handle of the current process, as Win32 GetCurrentProcess gives it.
		/// </summary>
		public static IntPtr GetCurrentProcess()
		{
			return IsWindows ? NativeGetCurrentProcess() : CurrentProcessHandle;
		}

		/// <summary>
		/// Ends a process at once with the exit code. Off Windows only the current process can be
		/// ended.
		/// </summary>
		public static bool TerminateProcess(IntPtr process, uint exitCode)
		{
			if (IsWindows)
			{
				return NativeTerminateProcess(process, exitCode);
			}
			if (process != CurrentProcessHandle)
			{
				return false;
			}
			Environment.Exit(unchecked((int)exitCode));
			return true;
		}

		/// <summary>
		/// Frees a GDI object (such as the handle Bitmap.GetHbitmap gives).
		/// </summary>
		public static bool DeleteObject(IntPtr handle)
		{
			if (handle == IntPtr.Zero || !IsWindows)
			{
				return false;
			}
			return NativeDeleteObject(handle);
		}

		[DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess")]
		private static extern IntPtr NativeGetCurrentProcess();

		[DllImport("kernel32.dll", EntryPoint = "TerminateProcess", SetLastError = true)]
		private static extern bool NativeTerminateProcess(IntPtr process, uint exitCode);

		[DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
		private static extern bool NativeDeleteObject(IntPtr handle);
	}
}
