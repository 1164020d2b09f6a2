/*
 * Builds a product's licensing settings from three layers in order: built-in defaults, app
 * settings in configuration files, and flags in the product's registry key. A later layer
 * overrides an earlier one only for the keys it actually contains. A failure in the configuration
 * step is logged and does not stop the registry step. Setters are private, so values cannot change
 * after construction.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using Devart.Shell;
using Microsoft.Win32;

namespace ProductLicensing
{
    internal class ProductSettings
    {
        private string _licenseKey;
        private string _activationCode;
        private string _updateUrl;
        private string _dataDirectory;
        private bool _hasLicense;
        private bool _deleteInvalidLicense;

        public ProductSettings(IProductInfo product)
        {
            // Defaults are applied before any source is read, so they remain when no configuration
            // supplies a value.
            SetLicenseKey(StringTable.Lookup.Get(20278));
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The default data directory is under the user's local application data folder.
            SetDataDirectory(Path.Combine(localAppData, StringTable.Lookup.Get(414), StringTable.Lookup.Get(20374)));
            try
            {
                // With no entry assembly, the current executable's config is read first; the
                // product assembly's config is read next and wins for any key both define.
                if (Assembly.GetEntryAssembly() == null)
                {
                    LoadConfiguration(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None));
                }

                // Opens the config of the assembly that defines the product object's runtime type.
                LoadConfiguration(ConfigurationManager.OpenExeConfiguration(((object)product).GetType().Assembly.Location));
            }
            catch (Exception ex)
            {
                // Logged and swallowed; values loaded before the failure are kept.
                ErrorReporter.LogMessage(ex.Message);
            }

            try
            {
                LoadRegistrySettings(product);
            }
            catch (Exception ex)
            {
                ErrorReporter.LogMessage(ex.Message);
            }
        }

        public string GetLicenseKey()
        {
            return _licenseKey;
        }

        private void SetLicenseKey(string value)
        {
            _licenseKey = value;
        }

        public string GetActivationCode()
        {
            return _activationCode;
        }

        private void SetActivationCode(string value)
        {
            _activationCode = value;
        }

        public string GetUpdateUrl()
        {
            return _updateUrl;
        }

        private void SetUpdateUrl(string value)
        {
            _updateUrl = value;
        }

        public string GetDataDirectory()
        {
            return _dataDirectory;
        }

        private void SetDataDirectory(string value)
        {
            _dataDirectory = value;
        }

        public bool GetHasLicense()
        {
            return _hasLicense;
        }

        private void SetHasLicense(bool value)
        {
            _hasLicense = value;
        }

        public bool DeleteInvalidLicense
        {
            get
            {
                return _deleteInvalidLicense;
            }
            private set
            {
                _deleteInvalidLicense = value;
            }
        }

        private void LoadConfiguration(Configuration config)
        {
            // A null AppSettings leaves every value unchanged.
            if (config.AppSettings == null)
            {
                return;
            }
            if (config.AppSettings.Settings[StringTable.Lookup.Get(20394)] != null)
            {
                SetLicenseKey(config.AppSettings.Settings[StringTable.Lookup.Get(20394)].Value);
            }
            if (config.AppSettings.Settings[StringTable.Lookup.Get(374)] != null)
            {
                SetUpdateUrl(config.AppSettings.Settings[StringTable.Lookup.Get(374)].Value);
            }
            if (config.AppSettings.Settings[StringTable.Lookup.Get(20432)] != null)
            {
                SetActivationCode(config.AppSettings.Settings[StringTable.Lookup.Get(20432)].Value);
            }
            if (config.AppSettings.Settings[StringTable.Lookup.Get(20468)] != null)
            {
                var text = config.AppSettings.Settings[StringTable.Lookup.Get(20468)].Value;
                // A configured directory is used only if it already exists; otherwise the default
                // stays.
                if (Directory.Exists(text))
                {
                    SetDataDirectory(text);
                }
            }
        }

        private void LoadRegistrySettings(IProductInfo product)
        {
            RegistryKey key = RegistryAccess.OpenProductKey(product, false);
            if (key != null)
            {
                try
                {
                    // Each value is read in its own try, so a bad HasLicense entry does not stop
                    // the next read.
                    try
                    {
                        // A missing value defaults to false; a value that Convert.ToBoolean
                        // rejects throws, is ignored, and leaves _hasLicense false.
                        object hasLicense = key.GetValue(StringTable.Lookup.Get(20498), false);
                        SetHasLicense(System.Convert.ToBoolean(hasLicense));
                    }
                    catch
                    {
                    }
                    try
                    {
                        // A missing value defaults to true, but if the key is absent or the
                        // conversion fails, the property keeps its field default of false.
                        object deleteInvalid = key.GetValue(StringTable.Lookup.Get(20514), true);
                        DeleteInvalidLicense = System.Convert.ToBoolean(deleteInvalid);
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    // The key is closed even though both inner catches swallow all errors.
                    key.Close();
                }
            }
        }
    }
}
