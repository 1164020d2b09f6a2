/*
 * Shows each of three notices (subscription expiring soon, subscription expired, trial expired) at
 * most once until the state is reset, through the shell's notification service. A single shared
 * instance comes from GetInstance and must get Initialize before any Show method, because those
 * methods read the product and the state that Initialize sets. The two subscription flags are
 * loaded from a JSON string in the product's registry key. They are written back whenever either
 * flag changes, since Initialize hooks the state's change event to SaveState. The trial flag is
 * excluded from JSON, so it lasts only as long as the instance. Click handlers open the renewal
 * link or publish an item-clicked event.
 */
using System;
using System.ComponentModel;
using Devart.Shell;
using Devart.Shell.Common;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace ExpirationNotifications
{
    internal class ExpirationNotifier
    {
        private static ExpirationNotifier _instance;
        private NotificationState _state;
        private IProductInfo _product;

        protected ExpirationNotifier()
        {
        }

        /// <summary>
        /// Creates the shared instance on the first call; later calls return the same object.
        /// </summary>
        public static ExpirationNotifier GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ExpirationNotifier();
            }
            return _instance;
        }

        public void Initialize(IProductInfo product)
        {
            // Only the first call with a product takes effect, so later calls neither reload state
            // nor attach a second change handler.
            if (_product != null)
            {
                return;
            }
            _product = product;
            // A default state with every flag false is kept if the key is missing, the value is
            // empty, or reading fails.
            _state = new NotificationState();
            // Opened with false, unlike SaveState, which passes true before writing.
            RegistryKey key = RegistryAccess.OpenProductKey(product, false);
            if (key != null)
            {
                // Any exception while reading or deserializing is swallowed and the default state
                // stays in place; finally still closes the key.
                try
                {
                    // A stored value that is not a string becomes null through the as cast and is
                    // treated as absent.
                    string stored = key.GetValue(StringTable.Lookup.Get(22780), null) as string;
                    if (!string.IsNullOrEmpty(stored))
                    {
                        _state = JsonConvert.DeserializeObject<NotificationState>(stored);
                    }
                }
                catch
                {
                }
                finally
                {
                    key.Close();
                }
            }
            // The handler is attached only after loading, so property sets during deserialization
            // trigger no saves, and it is attached to the object actually in use.
            _state.PropertyChanged += OnStatePropertyChanged;
        }

        /// <summary>
        /// Clears all flags and writes the cleared state to the registry at once.
        /// </summary>
        public void ResetState()
        {
            _state = new NotificationState();
            SaveState(_state, _product);
        }

        public void ShowSubscriptionExpiringNotice()
        {
            if (_state.SubscriptionExpiredInTwoWeeksShowed)
            {
                return;
            }
            // Setting the flag raises PropertyChanged, which calls SaveState, so the mark is
            // stored before display; a later call returns early even if no notification service
            // was found.
            _state.SubscriptionExpiredInTwoWeeksShowed = true;
            var notification = new NotificationInfo
                               {
                                   Caption = _product.GetString(ProductInfoString.ShortName), 
                                   Text = Localization.ResourceStrings.GetString(StringTable.Lookup.Get(22810)), 
                                   Image = _product.GetImage(ProductImage.Logo32x32), 
                                   AutoHideDelay = 20*1000, 
                                   ItemClick = OnExpiringNoticeClick
                               };
            // Shown after a random delay rather than at once, unlike the trial notice.
            ShowDelayed(notification);
        }

        public void ShowSubscriptionExpiredNotice()
        {
            if (_state.SubscriptionExpiredShowed)
            {
                return;
            }
            // As with the expiring notice, this flag change is saved to the registry through
            // OnStatePropertyChanged.
            _state.SubscriptionExpiredShowed = true;
            var notification = new NotificationInfo
                               {
                                   Caption = _product.GetString(ProductInfoString.ShortName), 
                                   Text = Localization.ResourceStrings.GetString(StringTable.Lookup.Get(22876)), 
                                   Image = _product.GetImage(ProductImage.Logo32x32), 
                                   AutoHideDelay = 20*1000, 
                                   ItemClick = OnExpiredNoticeClick
                               };
            ShowDelayed(notification);
        }

        public void ShowTrialExpiredNotice(int days)
        {
            if (_state.TrialExpiresShowed)
            {
                return;
            }
            // This flag is JsonIgnore'd, so the mark is never written to the registry and lasts
            // only for this instance.
            _state.TrialExpiresShowed = true;
            // The days argument is inserted into the localized text through string.Format.
            var notification = new NotificationInfo
                               {
                                   Caption = _product.GetString(ProductInfoString.ShortName), 
                                   Text = string.Format(Localization.ResourceStrings.GetString(StringTable.Lookup.Get(22942)), days),
                                   Image = _product.GetImage(ProductImage.Logo32x32), 
                                   AutoHideDelay = 20*1000, 
                                   ItemClick = OnTrialNoticeClick
                               };
            // Shown immediately, with no BeforeShowDelay; if no service is registered, nothing
            // appears but the flag stays set.
            INotificationService service = ServiceManager.GetService<INotificationService>();
            if (service != null)
            {
                service.ShowNotivication(notification);
            }
        }

        private void ShowDelayed(NotificationInfo notification)
        {
            INotificationService service = ServiceManager.GetService<INotificationService>();
            if (service != null)
            {
                // Random.Next excludes its upper bound, so the delay falls between 10000 and
                // 29999.
                notification.BeforeShowDelay = new Random().Next(10*1000, 30*1000);
                service.ShowNotivication(notification);
            }
        }

        /// <summary>
        /// Serializes only the JSON-visible flags (Setw, Se); any failure while writing is
        /// swallowed, and finally closes the key.
        /// </summary>
        private static void SaveState(NotificationState state, IProductInfo product)
        {
            RegistryKey key = RegistryAccess.OpenProductKey(product, true);
            try
            {
                string serialized = JsonConvert.SerializeObject(state);
                key.SetValue(StringTable.Lookup.Get(22780), serialized);
            }
            catch
            {
            }
            finally
            {
                key.Close();
            }
        }

        private void OnStatePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Saves only for the names raised by the two subscription setters; the trial setter
            // raises entry 28608, and that flag is not serialized anyway.
            if (args.PropertyName == StringTable.Lookup.Get(23002) || args.PropertyName == StringTable.Lookup.Get(23076))
            {
                SaveState(_state, _product);
            }
        }

        private void OnExpiringNoticeClick(string item)
        {
            // Opens the renewal link for any clicked item, including null.
            new OpenUrlCommand(_product.GetString(ProductInfoString.RenewLink), StringTable.Lookup.Get(23130)).Execute(null);
        }

        private void OnExpiredNoticeClick(string item)
        {
            // Only the item matching entry 23174 opens the renewal link; other clicks do nothing.
            if (item == StringTable.Lookup.Get(23174))
            {
                new OpenUrlCommand(_product.GetString(ProductInfoString.RenewLink), StringTable.Lookup.Get(23188)).Execute(null);
            }
        }

        private void OnTrialNoticeClick(string item)
        {
            // There are three outcomes: a null or unknown item does nothing, entry 23232 opens the
            // renewal link, and entry 23242 falls through to publish an ItemClickedEvent that
            // carries this product.
            if (item == null)
            {
                return;
            }
            if (!(item == StringTable.Lookup.Get(23232)))
            {
                if (!(item == StringTable.Lookup.Get(23242)))
                {
                    return;
                }
            }
            else
            {
                new OpenUrlCommand(_product.GetString(ProductInfoString.RenewLink), StringTable.Lookup.Get(23130)).Execute(null);
                return;
            }
            // Reached only for the item matching entry 23242.
            ItemClickedEvent clickedEvent = EventAggregatorAccess.GetInstance().GetEvent<ItemClickedEvent>();
            var payload = new ItemClickedPayload();
            payload.SetProduct(_product);
            clickedEvent.Publish(payload);
        }

        /// <summary>
        /// Each setter raises PropertyChanged only when the value actually changes, so assigning
        /// the same value again causes no extra save.
        /// </summary>
        private class NotificationState : INotifyPropertyChanged
        {
            private bool _subscriptionExpiredInTwoWeeksShowed;
            private bool _subscriptionExpiredShowed;
            private bool _trialExpiresShowed;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// These JSON names must stay stable, because renaming one makes previously saved flags
            /// load as false.
            /// </summary>
            [JsonProperty(PropertyName = "Setw")]
            public bool SubscriptionExpiredInTwoWeeksShowed
            {
                get
                {
                    return _subscriptionExpiredInTwoWeeksShowed;
                }
                set
                {
                    if (_subscriptionExpiredInTwoWeeksShowed != value)
                    {
                        _subscriptionExpiredInTwoWeeksShowed = value;
                        OnPropertyChanged(StringTable.Lookup.Get(23002));
                    }
                }
            }

            [JsonProperty(PropertyName = "Se")]
            public bool SubscriptionExpiredShowed
            {
                get
                {
                    return _subscriptionExpiredShowed;
                }
                set
                {
                    if (_subscriptionExpiredShowed != value)
                    {
                        _subscriptionExpiredShowed = value;
                        OnPropertyChanged(StringTable.Lookup.Get(23076));
                    }
                }
            }

            [JsonIgnore]
            public bool TrialExpiresShowed
            {
                get
                {
                    return _trialExpiresShowed;
                }
                set
                {
                    if (_trialExpiresShowed != value)
                    {
                        _trialExpiresShowed = value;
                        OnPropertyChanged(StringTable.Lookup.Get(28608));
                    }
                }
            }

            private void OnPropertyChanged(string propertyName)
            {
                // The delegate is copied to a local before the null check, so an unsubscribe
                // between the check and the call cannot make the call fail.
                var handler = PropertyChanged;
                if (handler == null)
                {
                    return;
                }
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
