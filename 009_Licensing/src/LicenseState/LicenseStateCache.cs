/*
 * Answers license queries either from values copied once out of LicenseService or by asking
 * LicenseService on every call. Load must run first: it hands the path to LicenseService, then
 * stores the result of KCU3XPyVj7 (the same call IsTrial uses) in useService. When that result is
 * false, every value is copied into the fields; otherwise each getter forwards to the service.
 * Until Load runs, the getters return false, zero, an empty string and an empty list.
 */
namespace LicenseState {
    using System.Collections;
    using System.Runtime.CompilerServices;
    using L8piwKf0wUjsIKqrbQo;
    using LwAugRrAL5BV2q8v50;

    internal class LicenseStateCache {
        private bool licensed;

        private int remainingDays;

        private bool trial;

        private int usageCount;

        private SortedList details;

        private string hardwareId;

        private bool useService;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseStateCache() {
            // Set here so License_HardwareID and LicenseDetails return non-null values even before
            // Load.
            this.hardwareId = string.Empty;
            this.details = new SortedList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsLicensed() {
            if (this.useService) {
                return LicenseService.GUp3bCFFVI();
            }

            return this.licensed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int RemainingDays() {
            if (this.useService) {
                return LicenseService.diULwgH3An();
            }

            return this.remainingDays;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsTrial() {
            if (this.useService) {
                return LicenseService.KCU3XPyVj7();
            }

            return this.trial;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int UsageCount() {
            if (this.useService) {
                return LicenseService.R6jLcDG5HF();
            }

            return this.usageCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string RefreshHardwareId() {
            LicenseService.eyY3jIkw5n(pkykZFbUAIUm9yAWZf.YD2MvRSr5s().a0TM7LI4eT());
            return LicenseService.WqA3Y1Sgyn();
        }

        internal string License_HardwareID {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                if (this.useService) {
                    return LicenseService.License_HardwareID;
                }

                return this.hardwareId;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SortedList LicenseDetails() {
            if (this.useService) {
                return LicenseService.DlXLo3Jwvx();
            }

            return this.details;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Load(string path) {
            LicenseService.XMB32RiF68(path);
            this.useService = LicenseService.KCU3XPyVj7();
            if (!this.useService) {
                this.licensed = LicenseService.GUp3bCFFVI();
                this.hardwareId = LicenseService.License_HardwareID;
                this.remainingDays = LicenseService.diULwgH3An();
                this.trial = LicenseService.KCU3XPyVj7();
                this.usageCount = LicenseService.R6jLcDG5HF();
                // Wraps the service's list in a new SortedList, which copies its entries, so later
                // changes on either side do not reach the other.
                this.details = new SortedList(LicenseService.DlXLo3Jwvx());
            }
        }
    }
}
