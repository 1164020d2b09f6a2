using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
namespace Licensing
{
	internal partial class ActivationLicenseProvider : LicenseProvider
	{
		internal partial class LicenseSettings
		{
			internal bool ParseLicense(byte[] e)
			{
				try
				{
					MemoryStream memoryStream = new MemoryStream(e);
					BinaryReader binaryReader = new BinaryReader(memoryStream);
					memoryStream.Position = 0L;
					int count = binaryReader.ReadInt32();
					byte[] bytes = binaryReader.ReadBytes(count);
					byte[] bytes2 = binaryReader.ReadBytes((int)(memoryStream.Length - 4L - (long)bytes.Length));
					binaryReader.Close();
					string text = System.Text.Encoding.Unicode.GetString(bytes2, 0, bytes2.Length);
					this.Entries.Clear();
					this.Attributes.Clear();
					string[] array = text.Split(new char[]
					{
						'|'
					});
					for (int i = 0; i < array.Length / 2; i++)
					{
						string text2;
						if ((text2 = array[i * 2]) == null)
						{
							continue;
						}
						if (KeyIndexCache.bnm == null)
						{
							KeyIndexCache.bnm = new Dictionary<string, int>(72)
							{
								{ StringTable.bag(6682), 0 },
								{ StringTable.bag(6726), 1 },
								{ StringTable.bag(6760), 2 },
								{ StringTable.bag(6802), 3 },
								{ StringTable.bag(6830), 4 },
								{ StringTable.bag(6850), 5 },
								{ StringTable.bag(6872), 6 },
								{ StringTable.bag(6894), 7 },
								{ StringTable.bag(6920), 8 },
								{ StringTable.bag(6948), 9 },
								{ StringTable.bag(6958), 10 },
								{ StringTable.bag(6968), 11 },
								{ StringTable.bag(6980), 12 },
								{ StringTable.bag(6988), 13 },
								{ StringTable.bag(7012), 14 },
								{ StringTable.bag(7038), 15 },
								{ StringTable.bag(7064), 16 },
								{ StringTable.bag(7074), 17 },
								{ StringTable.bag(7096), 18 },
								{ StringTable.bag(7124), 19 },
								{ StringTable.bag(7144), 20 },
								{ StringTable.bag(7174), 21 },
								{ StringTable.bag(7208), 22 },
								{ StringTable.bag(7242), 23 },
								{ StringTable.bag(7266), 24 },
								{ StringTable.bag(7310), 25 },
								{ StringTable.bag(7342), 26 },
								{ StringTable.bag(7380), 27 },
								{ StringTable.bag(7412), 28 },
								{ StringTable.bag(7456), 29 },
								{ StringTable.bag(7488), 30 },
								{ StringTable.bag(7532), 31 },
								{ StringTable.bag(7556), 32 },
								{ StringTable.bag(7592), 33 },
								{ StringTable.bag(7610), 34 },
								{ StringTable.bag(7640), 35 },
								{ StringTable.bag(7664), 36 },
								{ StringTable.bag(7700), 37 },
								{ StringTable.bag(7722), 38 },
								{ StringTable.bag(7756), 39 },
								{ StringTable.bag(7772), 40 },
								{ StringTable.bag(7820), 41 },
								{ StringTable.bag(7874), 42 },
								{ StringTable.bag(7900), 43 },
								{ StringTable.bag(7934), 44 },
								{ StringTable.bag(7982), 45 },
								{ StringTable.bag(8008), 46 },
								{ StringTable.bag(8034), 47 },
								{ StringTable.bag(8072), 48 },
								{ StringTable.bag(8118), 49 },
								{ StringTable.bag(8154), 50 },
								{ StringTable.bag(8184), 51 },
								{ StringTable.bag(8208), 52 },
								{ StringTable.bag(8248), 53 },
								{ StringTable.bag(8288), 54 },
								{ StringTable.bag(8332), 55 },
								{ StringTable.bag(8364), 56 },
								{ StringTable.bag(8402), 57 },
								{ StringTable.bag(8440), 58 },
								{ StringTable.bag(8490), 59 },
								{ StringTable.bag(8548), 60 },
								{ StringTable.bag(8596), 61 },
								{ StringTable.bag(8638), 62 },
								{ StringTable.bag(8674), 63 },
								{ StringTable.bag(8726), 64 },
								{ StringTable.bag(8782), 65 },
								{ StringTable.bag(8834), 66 },
								{ StringTable.bag(8878), 67 },
								{ StringTable.bag(8908), 68 },
								{ StringTable.bag(8952), 69 },
								{ StringTable.bag(8996), 70 },
								{ StringTable.bag(9022), 71 }
							};
						}
						int num;
						if (!KeyIndexCache.bnm.TryGetValue(text2, out num))
						{
							continue;
						}
						switch (num)
						{
						case 0:
							this.AllowRenewal = this.ParseBool(array[i * 2 + 1]);
							break;
						case 1:
							this.EnableLogging = this.ParseBool(array[i * 2 + 1]);
							break;
						case 2:
							this.ContactName = this.DecodeString(array[i * 2 + 1]);
							break;
						case 3:
							this.ContactEmail = this.DecodeString(array[i * 2 + 1]);
							break;
						case 4:
							this.IsTrusted = this.ParseBool(array[i * 2 + 1]);
							break;
						case 5:
							this.AllowOffline = this.ParseBool(array[i * 2 + 1]);
							break;
						case 6:
							this.CheckOnStartup = this.ParseBool(array[i * 2 + 1]);
							break;
						case 7:
							this.IsOffline = this.ParseBool(array[i * 2 + 1]);
							break;
						case 8:
							this.AllowVirtualMachines = this.ParseBool(array[i * 2 + 1]);
							break;
						case 9:
							this.EnforceExpiry = this.ParseBool(array[i * 2 + 1]);
							break;
						case 10:
							this.IsUnlimited = this.ParseBool(array[i * 2 + 1]);
							break;
						case 11:
							this.IsNetworkAllowed = this.ParseBool(array[i * 2 + 1]);
							break;
						case 12:
							this.IsSilent = this.ParseBool(array[i * 2 + 1]);
							break;
						case 13:
							this.AllowTrial = this.ParseBool(array[i * 2 + 1]);
							break;
						case 14:
							this.AllowCopies = this.ParseBool(array[i * 2 + 1]);
							break;
						case 15:
							this.ProductCode = this.DecodeString(array[i * 2 + 1]);
							break;
						case 16:
							this.AllowClockRollback = this.ParseBool(array[i * 2 + 1]);
							break;
						case 17:
							this.IsDebug = this.ParseBool(array[i * 2 + 1]);
							break;
						case 18:
							this.CompressData = this.ParseBool(array[i * 2 + 1]);
							break;
						case 19:
							this.EncryptData = this.ParseBool(array[i * 2 + 1]);
							break;
						case 20:
							this.Channel = this.DecodeString(array[i * 2 + 1]);
							break;
						case 21:
							this.IsRevoked = this.ParseBool(array[i * 2 + 1]);
							break;
						case 22:
							this.MaxUsers = this.ParseInt(array[i * 2 + 1]);
							break;
						case 23:
							this.LicenseFileName = this.DecodeString(array[i * 2 + 1]);
							break;
						case 24:
							this.GraceDays = this.ParseInt(array[i * 2 + 1]);
							break;
						case 25:
							this.RetryDelaySeconds = this.ParseInt(array[i * 2 + 1]);
							break;
						case 26:
							this.IsPro = this.ParseBool(array[i * 2 + 1]);
							break;
						case 27:
							this.IsEnterprise = this.ParseBool(array[i * 2 + 1]);
							break;
						case 28:
							this.Priority = this.ParseInt(array[i * 2 + 1]);
							break;
						case 29:
							this.CheckNetworkTime = this.ParseBool(array[i * 2 + 1]);
							break;
						case 30:
							this.ExpiresOn = this.ParseDateTime(array[i * 2 + 1]);
							break;
						case 31:
							this.IsFloating = this.ParseBool(array[i * 2 + 1]);
							break;
						case 32:
							this.MaxInstallations = this.ParseInt(array[i * 2 + 1]);
							break;
						case 33:
							this.AllowMultiple = this.ParseBool(array[i * 2 + 1]);
							break;
						case 34:
							this.Quota = this.ParseInt(array[i * 2 + 1]);
							break;
						case 35:
							this.IsHidden = this.ParseBool(array[i * 2 + 1]);
							break;
						case 36:
							this.Limit = this.ParseInt(array[i * 2 + 1]);
							break;
						case 37:
							this.IsLoggedOnly = this.ParseBool(array[i * 2 + 1]);
							break;
						case 38:
							this.MinimumLevel = this.ParseInt(array[i * 2 + 1]);
							break;
						case 39:
							this.IsNotified = this.ParseBool(array[i * 2 + 1]);
							break;
						case 40:
							this.IsFlagP = this.ParseBool(array[i * 2 + 1]);
							break;
						case 41:
							this.AllowDowngrade = this.ParseBool(array[i * 2 + 1]);
							break;
						case 42:
							this.AllowUpgrade = this.ParseBool(array[i * 2 + 1]);
							break;
						case 43:
							this.IsInteractive = this.ParseBool(array[i * 2 + 1]);
							break;
						case 44:
							this.CheckUpdates = this.ParseBool(array[i * 2 + 1]);
							break;
						case 45:
							this.ForceRegister = this.ParseBool(array[i * 2 + 1]);
							break;
						case 46:
							this.AutoActivate = this.ParseBool(array[i * 2 + 1]);
							break;
						case 47:
							this.IsFlagW = this.ParseBool(array[i * 2 + 1]);
							break;
						case 48:
							this.IsFlagY = this.ParseBool(array[i * 2 + 1]);
							break;
						case 49:
							this.IsFlagZ = this.ParseBool(array[i * 2 + 1]);
							break;
						case 50:
							this.IsFlagMa = this.ParseBool(array[i * 2 + 1]);
							break;
						case 51:
							this.AllowRemote = this.ParseBool(array[i * 2 + 1]);
							break;
						case 52:
							this.CacheResults = this.ParseBool(array[i * 2 + 1]);
							break;
						case 53:
							this.IsFlagMe = this.ParseBool(array[i * 2 + 1]);
							break;
						case 54:
							this.PersistState = this.ParseBool(array[i * 2 + 1]);
							break;
						case 55:
							this.IsFlagX = this.ParseBool(array[i * 2 + 1]);
							break;
						case 56:
							this.ProductName = this.DecodeString(array[i * 2 + 1]);
							break;
						case 57:
							this.ActivationMessage = this.DecodeString(array[i * 2 + 1]);
							break;
						case 58:
							this.ExpiredMessage = this.DecodeString(array[i * 2 + 1]);
							break;
						case 59:
							this.CompanyName = this.DecodeString(array[i * 2 + 1]);
							break;
						case 60:
							this.SupportUrl = this.DecodeString(array[i * 2 + 1]);
							break;
						case 61:
							this.ActivationUrl = this.DecodeString(array[i * 2 + 1]);
							break;
						case 62:
							this.CustomerName = this.DecodeString(array[i * 2 + 1]);
							break;
						case 63:
							this.CustomerId = this.DecodeString(array[i * 2 + 1]);
							break;
						case 64:
							this.Message = this.DecodeString(array[i * 2 + 1]);
							break;
						case 65:
							this.Footer = this.DecodeString(array[i * 2 + 1]);
							break;
						case 66:
							this.LicenseNote = this.DecodeString(array[i * 2 + 1]);
							break;
						case 67:
							this.IsEnabled = this.ParseBool(array[i * 2 + 1]);
							break;
						case 68:
							this.RenewalWindowDays = this.ParseInt(array[i * 2 + 1]);
							break;
						case 69:
							this.ExtraInfo = this.DecodeString(array[i * 2 + 1]);
							break;
						case 70:
							this.ExtraData = this.DecodeString(array[i * 2 + 1]);
							break;
						case 71:
						{
							string text3 = this.DecodeString(array[i * 2 + 1]);
							string[] array2 = text3.Split(new char[]
							{
								'|'
							});
							for (int j = 0; j < array2.Length / 2; j++)
							{
								this.Attributes.Add(array2[j * 2].Replace(StringTable.bag(9052), StringTable.bag(4064)), array2[j * 2 + 1].Replace(StringTable.bag(9052), StringTable.bag(4064)));
							}
							break;
						}
						}
					}
					if (this.IsEnterprise | this.CheckNetworkTime | this.IsFloating | this.AllowMultiple | this.IsHidden | this.IsLoggedOnly)
					{
						this.IsNotified = false;
					}
					if (this.IsTrusted)
					{
						this.ContactName = this.ContactEmail;
					}
				}
				catch
				{
					return false;
				}
				return true;
			}

			internal bool ParseBool(string e)
			{
				return e == StringTable.bag(296);
			}

			internal int ParseInt(string e)
			{
				return Convert.ToInt32(e);
			}

			internal string DecodeString(string e)
			{
				if (e.Length == 0)
				{
					return "";
				}
				byte[] bytes = Convert.FromBase64String(e);
				return System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length).Trim();
			}

			internal DateTime ParseDateTime(string e)
			{
				string text = e.Substring(0, 4);
				string text2 = e.Substring(4, 2);
				string text3 = e.Substring(6, 2);
				string text4 = StringTable.bag(4048);
				string text5 = StringTable.bag(296);
				if (e.Length > 8)
				{
					text4 = e.Substring(8, 2);
					text5 = e.Substring(10, 2);
				}
				bool flag = e.EndsWith(StringTable.bag(4054));
				if (flag)
				{
					return new DateTime(Convert.ToInt32(text), Convert.ToInt32(text2), Convert.ToInt32(text3), Convert.ToInt32(text4), Convert.ToInt32(text5), 0, System.DateTimeKind.Utc).ToLocalTime();
				}
				return new DateTime(Convert.ToInt32(text), Convert.ToInt32(text2), Convert.ToInt32(text3), Convert.ToInt32(text4), Convert.ToInt32(text5), 0);
			}
			internal static bool AlwaysTrue()
			{
				return true;
			}
			internal static bool AlwaysFalse()
			{
				return false;
			}
		}
		internal class ActivationProxy
		{
			private ActivationLicenseProvider.ActivationService proxyClient;

			public ActivationProxy(string e)
			{
				this.proxyClient = new ActivationLicenseProvider.ActivationService(e);
			}

			public byte[] ActivateLicense(byte[] e)
			{
				return this.proxyClient.Activate(e);
			}
		}
		[WebServiceBinding(Name = "ActivationServiceSoap", Namespace = "http://tempuri.org/")]
		[DebuggerStepThrough]
		[GeneratedCode("wsdl", "2.0.50727.42")]
		[DesignerCategory("code")]
		internal class ActivationService : SoapHttpClientProtocol
		{
			private SendOrPostCallback activateOperationCompleted;

			public event ActivationLicenseProvider.BAv62bSQXG01Yt8otO ActivateCompleted;

			public ActivationService(string e)
			{
				this.Url = e;
			}

			[SoapDocumentMethod("http://tempuri.org/Activate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
			[return: XmlElement(DataType = "base64Binary")]
			public byte[] Activate([XmlElement(DataType = "base64Binary")] byte[] license)
			{
				object[] array = base.Invoke(StringTable.bag(9068), new object[]
				{
					license
				});
				return (byte[])array[0];
			}

			public IAsyncResult BeginActivate(byte[] e, AsyncCallback o, object s)
			{
				return base.BeginInvoke(StringTable.bag(9068), new object[]
				{
					e
				}, o, s);
			}

			public byte[] EndActivate(IAsyncResult e)
			{
				object[] array = base.EndInvoke(e);
				return (byte[])array[0];
			}

			public void ActivateAsync(byte[] e)
			{
				this.ActivateAsyncWithState(e, null);
			}

			public void ActivateAsyncWithState(byte[] e, object o)
			{
				if (this.activateOperationCompleted == null)
				{
					this.activateOperationCompleted = new SendOrPostCallback(this.OnActivateCompleted);
				}
				this.InvokeAsync(StringTable.bag(9068), new object[]
				{
					e
				}, this.activateOperationCompleted, o);
			}

			private void OnActivateCompleted(object e)
			{
				if (this.ActivateCompleted != null)
				{
					InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)e;
					this.ActivateCompleted(this, new ActivationLicenseProvider.ActivateCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
				}
			}

			public void CancelActivateAsync(object e)
			{
				this.CancelAsync(e);
			}
		}
		[GeneratedCode("wsdl", "2.0.50727.42")]
		[DesignerCategory("code")]
		[DebuggerStepThrough]
		internal class ActivateCompletedEventArgs : AsyncCompletedEventArgs
		{
			private object[] results;

			internal ActivateCompletedEventArgs(object[] e, System.Exception o, bool s, object t) : base(o, s, t)
			{
				this.results = e;
			}

			public byte[] LicenseResult()
			{
				base.RaiseExceptionIfNecessary();
				return (byte[])this.results[0];
			}
		}
	}
}
