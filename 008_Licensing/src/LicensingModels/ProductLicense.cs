using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Threading;
using d9GdpAcbjsuEQ7PuOpl;

namespace LicensingModels
{
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DataContract(Name = "ProductLicense",
        Namespace = "http://schemas.datacontract.org/2004/07/Devart.DataLayer.Models")]
    internal class ProductLicense : IExtensibleDataObject, INotifyPropertyChanged
    {
        [NonSerialized()] private ExtensionDataObject extensionData;
        [OptionalField()] private DateTime lastModifiedDate;
        [OptionalField()] private byte[] licenseData;
        [OptionalField()] private string licenseNumber;
        [OptionalField()] private string product;
        [OptionalField()] private Version version;
        private PropertyChangedEventHandler propertyChanged;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return extensionData; }
            set { extensionData = value; }
        }

        [DataMember()]
        internal DateTime LastModifiedDate
        {
            get { return lastModifiedDate; }
            set
            {
                if (!lastModifiedDate.Equals(value))
                {
                    lastModifiedDate = value;
                    OnPropertyChanged(CommandStrings.GetString(18596));
                }
            }
        }

        [DataMember()]
        internal byte[] LicenseData
        {
            get { return licenseData; }
            set
            {
                if (licenseData != value)
                {
                    licenseData = value;
                    OnPropertyChanged(CommandStrings.GetString(18632));
                }
            }
        }

        [DataMember()]
        internal string LicenseNumber
        {
            get { return licenseNumber; }
            set
            {
                if ((!ReferenceEquals(licenseNumber, value)))
                {
                    licenseNumber = value;
                    OnPropertyChanged(CommandStrings.GetString(18548));
                }
            }
        }

        [DataMember()]
        internal string Product
        {
            get { return product; }
            set
            {
                if ((!ReferenceEquals(product, value)))
                {
                    product = value;
                    OnPropertyChanged(CommandStrings.GetString(18578));
                }
            }
        }

        [DataMember()]
        internal Version Version
        {
            get { return version; }
            set
            {
                if ((!ReferenceEquals(version, value)))
                {
                    version = value;
                    OnPropertyChanged(CommandStrings.GetString(18658));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler original;
                do
                {
                    original = current;
                    PropertyChangedEventHandler combined =
                        (PropertyChangedEventHandler) Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, original);
                } while (current != original);
            }
            remove
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler original;
                do
                {
                    original = current;
                    PropertyChangedEventHandler combined =
                        (PropertyChangedEventHandler) Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, original);
                } while (current != original);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = propertyChanged;
            if ((handler != null))
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
