/*
 * Implements a LicenseProvider whose GetLicense runs ValidateLicense either on a BackgroundWorker,
 * which holds SyncRoot while validating, or directly on the calling thread, and then calls
 * LicenseSessionTracker.Release. The providerBusy flag guards re-entry, so a call made while it is
 * set gets an empty ProviderLicense without validating. EnsureInitialized runs one validation for
 * a type resolved through MetadataResolver. The path helpers join a directory, the assembly name,
 * a resource separator and a file name through CryptoResources format strings. Each instance also
 * carries an xorshift generator: SeedRandom sets its four state words, and every Next method
 * advances them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Helpers;
using Metadata;

namespace Licensing
{
    #region LicenseAttribute
    [DesignTimeVisible(false)]
    internal partial class ComponentLicenseProvider : LicenseProvider
    {


        #region 5AAEADC1-339A-44FA-B47B-E4EB091FCF65
        /// <summary>
        /// GetLicense compares this with GetProbeValue() to choose between background and
        /// synchronous validation.
        /// </summary>
        private const int ValidationToken = 1718264361;
        #endregion

        #region
        /// <summary>
        /// 2^-31: multiplying a 31-bit value (0 to 2147483647) by this gives a double in [0, 1);
        /// for example 1073741824 times UnitScale is 0.5.
        /// </summary>
        private const double UnitScale = 1.0 / 2147483648.0;

        /// <summary>
        /// 2^-32 maps a full 32-bit uint into [0, 1); it is used only when maximum - minimum
        /// overflows int.
        /// </summary>
        private const double UnitScaleLow = 1.0 / 4294967296.0;

        /// <summary>
        /// Fixed starting values for state words B, C and D; SeedRandom varies only word A, so
        /// equal seeds replay equal sequences.
        /// </summary>
        private const uint DefaultSeedB = 842502087u;
        private const uint DefaultSeedC = 3579807591u;
        private const uint DefaultSeedD = 273326509u;
        private const uint HighBit30 = 1073741824u;
        private const uint SignBit = 2147483648u;
        private const uint FlagOne = 1u;
        private const uint FlagTwo = 2u;
        private const uint StepOne = 1u;
        private const uint StepTwo = 2u;
        private const uint StepThree = 3u;
        private const uint StepFour = 4u;

        /// <summary>
        /// Held around background validation, the completion handler's release and
        /// EnsureInitialized's validation, so these don't run ValidateLicense or Release at the
        /// same time.
        /// </summary>
        internal static object SyncRoot = new object();
        internal static object InitLock = new object();
        private static SortedList cachedLicenses = new SortedList();
        private static SortedList cachedKeys = new SortedList();
        /// <summary>
        /// GetLicense sets this before validating; while it is true, later GetLicense calls return
        /// an empty ProviderLicense at once.
        /// </summary>
        private static bool providerBusy = false;
        /// <summary>
        /// Set at the start of EnsureInitialized, so later calls skip the one-time validation.
        /// </summary>
        private static bool initialized = false;
        internal static byte[] EmptyBytes = new byte[0];

        /// <summary>
        /// Xorshift state, oldest word in A and newest in D; each step shifts B, C and D down one
        /// place and computes a new D from the old A and D.
        /// </summary>
        private uint rngStateA;
        private uint rngStateB;
        private uint rngStateC;
        private uint rngStateD;
        private uint rngSpare;

        internal static byte[] KeyMaterial = new byte[32];
        internal static byte[] Salt = new byte[16];
        internal static string LicenseText = "";
        internal static string LicenseSignature = "";
        private static System.Timers.Timer licenseTimer;
        private static DateTime lastCheckTime;
        private static byte[] pendingPayload = new byte[0];
        private static bool payloadReady = false;
        private static string currentUser = string.Empty;
        private static string clientName = string.Empty;
        private static string organization = string.Empty;
        private static string cachedMachineId = string.Empty;
        private static bool isDesignMode = false;
        private static bool isRunning = false;
        private static object stateLock = new object();
        private static bool licenseIssued = false;
        internal static bool IsLicensed = false;
        internal static int ActiveLicenseIndex = -1;
        internal static LicenseCacheEntry CurrentLicense = null;
        private static string pendingKey = null;
        internal static string ActiveKey = "";
        internal static string Fingerprint = "";
        private static string boardSerial = "";
        private static bool boardSerialLoaded = false;
        private static string cpuId = "";
        private static bool cpuIdLoaded = false;
        private static string statusLine = "";
        private static bool statusFlag = false;
        private static string lastError = "";
        private static bool errorFlag = false;
        private static Hashtable knownMacAddresses = new Hashtable();
        private static string licenseKey = "";
        private static bool licenseKeyValid = false;
        private static string chassisId = "";
        private static bool chassisIdLoaded = false;
        private static string licenseEmail = "";
        private static bool licenseEmailValid = false;
        private static Hashtable userTable = new Hashtable();
        private static string userName = "";
        private static bool userNameValid = false;
        private static string userToken = "";
        private static bool userTokenValid = false;

        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        internal static extern bool EnableWindow(IntPtr hWnd, bool enable);

        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", SetLastError = true)]
        public static extern uint GetModuleFileName([In] IntPtr module, [Out] StringBuilder fileName, [In] [MarshalAs(UnmanagedType.U4)] int size);

        [DllImport("kernel32.dll", EntryPoint = "TerminateProcess", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool TerminateProcess(IntPtr process, int exitCode);

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
        private static extern uint GetFileSize(uint file, IntPtr fileSizeHigh);

        [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
        private static extern uint ReadFile(uint file, byte[] buffer, uint bytesToRead, ref uint bytesRead, IntPtr overlapped);

        [DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)]
        private static extern uint CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", EntryPoint = "CreateFile")]
        private static extern IntPtr CreateFileNative(string fileName, uint desiredAccess, int shareMode, IntPtr securityAttributes, int creationDisposition, int flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        private static extern bool WriteFile(uint file, byte[] buffer, uint bytesToWrite, ref uint bytesWritten, IntPtr overlapped);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool CloseHandle(uint handle);

        [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
        internal static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long bufferLength);

        /// <summary>
        /// Returns a constant literal that GetLicense compares with ValidationToken.
        /// </summary>
        private static int GetProbeValue()
        {
            return 1718264361;
        }

        private void DoLicenseWork(object sender, DoWorkEventArgs e)
        {
            // The array built in GetLicense is unpacked by position: context, type, instance,
            // allowExceptions; changing that order makes the bool cast at index 3 throw.
            object[] args = (object[])e.Argument;
            LicenseContext context = args[0] as LicenseContext;
            Type type = args[1] as Type;
            object instance = args[2];
            bool allowExceptions = (bool)args[3];
            lock (SyncRoot)
            {
                // The License is stored in e.Result; OnLicenseWorkCompleted does not read it.
                e.Result = ValidateLicense(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
            }
        }

        private void OnLicenseWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Releases the session tracker after background validation, under the same lock the
            // worker held.
            lock (SyncRoot)
            {
                LicenseSessionTracker.Release();
            }
        }

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            // Set before the busy check, so even a rejected re-entrant call marks the session
            // active.
            LicenseSessionTracker.IsActive = true;
            if (providerBusy)
                return new ProviderLicense(this, "");

            providerBusy = true;
            bool runInBackground = true;
            // A design-time context always validates synchronously; a null context leaves
            // runInBackground true.
            if (context != null && context.UsageMode == LicenseUsageMode.Designtime)
                runInBackground = false;

            if (GetProbeValue() != ValidationToken && runInBackground)
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += DoLicenseWork;
                worker.RunWorkerCompleted += OnLicenseWorkCompleted;
                // The element order here must match the unpacking in DoLicenseWork.
                worker.RunWorkerAsync(new object[] { context, type, instance, allowExceptions });
                // The caller gets an empty placeholder license while the worker is still
                // validating.
                return new ProviderLicense(this, "");
            }

            License license = ValidateLicense(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
            // On the synchronous path the busy flag is cleared before the tracker is released, so
            // a later GetLicense can validate again.
            providerBusy = false;
            LicenseSessionTracker.Release();
            return license;
        }

        internal static void EnsureInitialized()
        {
            if (!initialized)
            {
                initialized = true;
                lock (SyncRoot)
                {
                    // Validates with a null context, a boxed true as the instance and
                    // allowExceptions true, then releases the tracker under the same lock.
                    new ComponentLicenseProvider().ValidateLicense(null, Type.GetTypeFromHandle(MetadataResolver.GetTypeHandle(33554629)), true, true, false, false, false, "", "", null, false, false, false);
                    LicenseSessionTracker.Release();
                }
            }
        }

        internal static string BuildLicensePath(string fileName)
        {
            // The directory comes from ResolveLicenseDirectory for the current LicenseManager
            // context, so design-time and runtime paths can differ.
            string directory = ResolveLicenseDirectory(LicenseManager.CurrentContext);
            return string.Format(CryptoResources.GetString(0), directory, typeof(ComponentLicenseProvider).Assembly.GetName().Name + CryptoResources.GetString(26) + fileName);
        }

        internal static string BuildLicenseBackupPath(string fileName)
        {
            string directory = ResolveLicenseDirectory(LicenseManager.CurrentContext);
            // Same parts as BuildLicensePath, but formatted with resource string 32 instead of 0.
            return string.Format(CryptoResources.GetString(32), directory, typeof(ComponentLicenseProvider).Assembly.GetName().Name + CryptoResources.GetString(26) + fileName);
        }

        internal static string BuildTempLicensePath(string fileName)
        {
            // Uses the user's temp directory rather than the assembly directory, with the same
            // format and name parts as BuildLicensePath.
            return string.Format(CryptoResources.GetString(0), Path.GetTempPath(), typeof(ComponentLicenseProvider).Assembly.GetName().Name + CryptoResources.GetString(26) + fileName);
        }

        internal static string ComputeHexHash(string value)
        {
            // Null or empty input yields an empty string without hashing.
            if (value == null || value.Length == 0)
                return string.Empty;

            // Encoding.Default is the system ANSI code page, so non-ASCII text can hash
            // differently on machines with different code pages.
            byte[] bytes = Encoding.Default.GetBytes(value);
            byte[] hash = CryptoResources.ComputeHash(bytes);
            // BitConverter.ToString turns the hash into hex digit pairs; every occurrence of
            // resource string 60 is then removed from that text.
            return BitConverter.ToString(hash).Replace(CryptoResources.GetString(60), "");
        }

        internal static string ResolveLicenseDirectory(LicenseContext context)
        {
            string path = null;
            if (context != null)
            {
                // At design time the host's type resolution service supplies the assembly's path,
                // and this is preferred when available.
                ITypeResolutionService resolver = (ITypeResolutionService)context.GetService(typeof(ITypeResolutionService));
                if (resolver != null)
                    path = Path.GetDirectoryName(resolver.GetPathOfAssembly(typeof(ComponentLicenseProvider).Assembly.GetName()));
            }
            if (path != null)
                return path;

            // Fallback: if CodeBase starts with resource prefix 66 that prefix is stripped;
            // otherwise the module's file path is used.
            path = typeof(ComponentLicenseProvider).Assembly.CodeBase;
            if (path.StartsWith(CryptoResources.GetString(66)))
                path = path.Replace(CryptoResources.GetString(66), "");
            else
                path = typeof(ComponentLicenseProvider).Module.FullyQualifiedName;
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Seeds the random number generator.  Generators given the same
        /// seed will generate the same random sequence.
        /// </summary>
        internal void SeedRandom(int seed)
        {
            // Only word A takes the seed, so seeds 0 and 1 start from states that differ in a
            // single word.
            rngStateA = (uint)seed;
            rngStateB = DefaultSeedB;
            rngStateC = DefaultSeedC;
            rngStateD = DefaultSeedD;
        }

        /// <summary>
        /// Based on XorShift
        /// </summary>
        internal int NextRandom()
        {
            // t mixes the oldest word with itself shifted left by 11, and the new D folds in t >>
            // 8 and D >> 19.
            uint t = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB;
            rngStateB = rngStateC;
            rngStateC = rngStateD;
            rngStateD = rngStateD ^ (rngStateD >> 19) ^ (t ^ (t >> 8));

            // Keeps the low 31 bits; 2147483647 is rejected and another value is drawn, so results
            // run from 0 to 2147483646.
            uint result = rngStateD & 0x7FFFFFFF;
            if (result == 0x7FFFFFFF)
                return NextRandom();

            return (int)result;
        }

        /// <summary>
        /// Return integral number between 0 (inclusive) and exclusive (exclusive)
        /// i.e. from 0 to exclusive -1  (inclusive)
        /// </summary>
        internal int NextRandomScaled(int exclusive)
        {
            // A negative bound throws; an exclusive of 0 always yields 0.
            if (exclusive < 0)
                throw new Exception("GetNext(int exclusive) was given " + exclusive + ": Range cannot be negative");

            uint t = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB;
            rngStateB = rngStateC;
            rngStateC = rngStateD;

            // The state advances inline; the masked new D is scaled into [0, 1) and multiplied by
            // exclusive, so for exclusive 10 a masked value of 2^30 gives 0.5 * 10 = 5, and the
            // largest value stays below 10.
            return (int)(UnitScale * (int.MaxValue & (rngStateD = rngStateD ^ (rngStateD >> 19) ^ (t ^ (t >> 8)))) * exclusive);
        }

        /// <summary>
        /// Return integral number between minimum (inclusive) and maximum (inclusive)
        /// i.e. an inclusive range
        /// </summary>
        /// <returns>an inclusive range of numbers</returns>
        internal int NextRandomRange(int minimum, int maximum)
        {
            // Results come from NextRandomInRange, so they fall between minimum and maximum - 1,
            // or equal minimum when both bounds match; anything outside minimum to maximum is
            // replaced by maximum.
            int result = NextRandomInRange(minimum, maximum);

            if (result < minimum || result > maximum)
                return maximum;
            return result;
        }

        /// <summary>
        /// Return integral number between minimum (inclusive) and maximum (exclusive)
        /// i.e. the range is from minimum to maximum - 1, as if zero based
        /// When maximum == minimum, minimum is returned.
        /// </summary>
        private int NextRandomInRange(int minimum, int maximum)
        {
            // Equal bounds are allowed: range becomes 0 and minimum is returned.
            if (minimum > maximum)
                throw new Exception("IntRange is invalid: minimum is greater than maximum");

            uint t = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB;
            rngStateB = rngStateC;
            rngStateC = rngStateD;

            // For minimum 5 and maximum 10, range is 5; a scaled value of 0.5 gives 5 + (int)2.5 =
            // 7.
            int range = maximum - minimum;
            // A negative range means maximum - minimum overflowed, for example minimum -2000000000
            // and maximum 2000000000; the width is then taken as a long and the full 32-bit state
            // is scaled by 2^-32.
            if (range < 0)
            {
                // special case where range has exceeded integer bounds
                return minimum + (int)(UnitScaleLow * (rngStateD = rngStateD ^ (rngStateD >> 19) ^ (t ^ (t >> 8))) * ((long)maximum - minimum));
            }

            // The masked 31-bit value times UnitScale stays below 1, so the result stays below
            // maximum.
            return minimum + (int)(UnitScale * (int.MaxValue & (rngStateD = rngStateD ^ (rngStateD >> 19) ^ (t ^ (t >> 8)))) * range);
        }

        /// <summary>
        /// Return a real number uniformly between 0.0 (inclusive) and 1.0 (exclusive)
        /// </summary>
        internal double NextRandomDouble()
        {
            uint t = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB;
            rngStateB = rngStateC;
            rngStateC = rngStateD;

            // Unlike NextRandom, 2147483647 is not rejected here; it still scales to just under
            // 1.0, so the result stays in [0, 1).
            return UnitScale * (int.MaxValue & (rngStateD = (rngStateD ^ (rngStateD >> 19)) ^ (t ^ (t >> 8))));
        }
        #endregion


    }
    #endregion
}
