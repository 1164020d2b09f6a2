using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Licensing
{
    internal partial class ComponentLicenseProvider : LicenseProvider
    {
        internal class ActivationCaller
        {
            private object Client;

            public ActivationCaller(string host)
            {
                Client = new ActivationSoapClient(host);
            }

            public byte[] Activate2(byte[] request)
            {
                return ((ActivationSoapClient)Client).Activate(request);
            }
        }

        [System.Diagnostics.DebuggerStepThrough()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Web.Services.WebServiceBindingAttribute(Name="ActivationServiceSoap", Namespace="http://tempuri.org/")]
        internal class ActivationSoapClient : System.Web.Services.Protocols.SoapHttpClientProtocol
        {
            private System.Threading.SendOrPostCallback ActivateCompletedCallback;
            private ActivateCompletedHandler ActivateCompletedHandlerField;

            public ActivationSoapClient(string host)
            {
                this.Url = host;
            }

            public event ActivateCompletedHandler ActivateCompleted
            {
                add
                {
                    this.ActivateCompletedHandlerField += value;
                }
                remove
                {
                    this.ActivateCompletedHandlerField -= value;
                }
            }

            [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Activate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
            [return: System.Xml.Serialization.XmlElement(DataType="base64Binary")]
            public byte[] Activate([System.Xml.Serialization.XmlElement(DataType="base64Binary")] byte[] license)
            {
                object[] results = this.Invoke(Helpers.CryptoResources.buy(9068), new object[] {
                            license});
                return ((byte[])(results[0]));
            }

            public System.IAsyncResult BeginActivate(byte[] license, System.AsyncCallback callback, object asyncState)
            {
                return this.BeginInvoke(Helpers.CryptoResources.buy(9068), new object[] {
                            license}, callback, asyncState);
            }

            public byte[] EndActivate(System.IAsyncResult asyncResult)
            {
                object[] results = this.EndInvoke(asyncResult);
                return ((byte[])(results[0]));
            }

            /// <remarks/>
            public void ActivateAsync(byte[] license)
            {
                this.ActivateAsync(license, null);
            }

            /// <remarks/>
            public void ActivateAsync(byte[] license, object userState)
            {
                if ((this.ActivateCompletedCallback == null))
                {
                    this.ActivateCompletedCallback = new System.Threading.SendOrPostCallback(this.OnActivateCompleted);
                }
                this.InvokeAsync(Helpers.CryptoResources.buy(9068), new object[] {
                            license}, this.ActivateCompletedCallback, userState);
            }

            private void OnActivateCompleted(object arg)
            {
                if ((this.ActivateCompletedHandlerField != null))
                {
                    System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                    this.ActivateCompletedHandlerField(this, new ActivateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
                }
            }

            /// <remarks/>
            public void CancelActivateAsync(object userState)
            {
                this.CancelAsync(userState);
            }
        }

        [System.Diagnostics.DebuggerStepThrough()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        internal class ActivateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
        {
            private object[] results;

            internal ActivateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                    base(exception, cancelled, userState)
            {
                this.results = results;
            }

            /// <remarks/>
            public byte[] Result
            {
                get
                {
                    this.RaiseExceptionIfNecessary();
                    return ((byte[])(this.results[0]));
                }
            }
        }
    }
}
