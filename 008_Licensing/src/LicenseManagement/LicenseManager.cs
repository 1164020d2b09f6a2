/*
 * Static access point to one current LicenseRecord. SetLicenseData must run first, because most
 * members use the record without a null check. Licensed combines the record's flag with a
 * customer-id match during a trial, or a hardware-id match otherwise. GetLicenseOwner builds and
 * caches an owner only for licensed records, and hardware-id lookups first set the diagnostics
 * context to the current process id.
 */
using System;
using Devart.Shell;

namespace LicenseManagement
{
    internal static class LicenseManager
    {
        private static ILicenseOwner _licenseOwner;
        private static LicenseRecord _licenseData;
        private static string _customerId;

        public static bool IsInTrial()
        {
            var flag = false;
            // An expired trial reports false here, because the trial check runs only when
            // IsTrialExpired is false.
            if (IsTrialExpired() == false)
            {
                flag = _licenseData.IsTrial();
            }
            return flag;
        }

        public static string GetHardwareId()
        {
            UpdateProcessContext();
            return Diagnostics2.GetHardwareId();
        }

        public static string LicenseNumber
        {
            get
            {
                // Returns empty when the property is absent; otherwise it returns the property
                // value's ToString.
                if (!_licenseData.GetProperties().ContainsKey(StringTable.Lookup.Get(26874)))
                {
                    return string.Empty;
                }
                return _licenseData.GetProperties()[StringTable.Lookup.Get(26874)].ToString();
            }
        }

        public static string GetEdition()
        {
            // The only member here that handles an unset record.
            if (_licenseData == null)
            {
                return string.Empty;
            }
            return _licenseData.Edition;
        }

        public static string GetCustomerId()
        {
            return _customerId;
        }

        public static void SetCustomerId(string customerId)
        {
            _customerId = customerId;
        }

        public static bool Licensed
        {
            get
            {
                if (_licenseData.Licensed == false)
                {
                    return false;
                }
                // Trial records are matched against the customer id, all others against this
                // machine's hardware id.
                if (IsInTrial())
                {
                    return IsRehostMatch();
                }
                return IsHardwareMatch();
            }
        }

        public static int GetDaysRemaining()
        {
            return _licenseData.GetDaysRemaining();
        }

        public static bool IsUnlicensedTrial()
        {
            return _licenseData.IsTrial() && !_licenseData.Licensed;
        }

        public static int GetRunCount()
        {
            return _licenseData.GetRunCount();
        }

        public static bool IsTrialExpired()
        {
            // A trial counts as expired when its remaining-days count is above 500; for example,
            // 600 gives true and 14 gives false.
            return _licenseData.IsTrial() && GetDaysRemaining() > 500;
        }

        public static ILicenseOwner GetLicenseOwner()
        {
            // Returns null for unlicensed records or records without an owner, before anything is
            // cached.
            if (!Licensed || !HasLicenseOwner())
            {
                return null;
            }

            if (_licenseOwner == null)
            {
                _licenseOwner = LicenseOwnerFactory.Create(_licenseData);
            }

            return _licenseOwner;
        }

        public static bool HasLicenseOwner()
        {
            return _licenseData.HasLicenseOwner();
        }

        internal static LicenseRecord GetLicenseData()
        {
            return _licenseData;
        }

        internal static void SetLicenseData(LicenseRecord licenseData)
        {
            // Sets the diagnostics context before storing the record, the same step GetHardwareId
            // takes before reading the id.
            UpdateProcessContext();
            _licenseData = licenseData;
            _licenseData.Validate();
            // Clearing the cached owner makes the next GetLicenseOwner rebuild it from the new
            // record.
            _licenseOwner = null;
        }

        private static bool IsHardwareMatch()
        {
            return GetHardwareId() == _licenseData.GetHardwareId();
        }

        private static bool IsRehostMatch()
        {
            var result = false;
            if (_licenseData.GetProperties().ContainsKey(StringTable.Lookup.Get(22302)))
            {
                // Case-insensitive comparison, so "ABC" matches "abc"; a missing property or a
                // null customer id gives false.
                result = string.Compare(_licenseData.GetProperties()[StringTable.Lookup.Get(22302)].ToString(), GetCustomerId(), StringComparison.InvariantCultureIgnoreCase) == 0;
            }

            return result;
        }

        private static void UpdateProcessContext()
        {
            Diagnostics2.SetContext(ProcessContext.GetCurrent().GetId());
        }
    }
}
