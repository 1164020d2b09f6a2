// Stand-in for the maker's interprocess link between an add-in and a SytaTor program
// (Devart.SytaTor.IPC, Devart.SytaTor.Wcf, Devart.SytaTor.Threading): the COM client the add-in makes
// a feature's service with, the COM-creatable service base that starts the program and opens a WCF
// channel to it, and the base of the WCF service the program publishes. No add-in host, COM
// registration or service host exists here. System.ServiceModel is reached late-bound: a feature's
// WCF contract is the program's own type, known only at run time.
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Devart.SytaTor.Threading;
using Devart.SytaTor.Wcf;

namespace Devart.SytaTor
{
	/// <summary>
	/// Ids of document factories of the maker's other tools.
	/// </summary>
	public static class DocumentFactories
	{
		/// <summary>
		/// The SQL Server SQL document (an editor of the maker's SQL Server tools; no such factory is
		/// registered here).
		/// </summary>
		public static readonly Guid SqlServerCommonDocumentIdGuid = new Guid("B9FF7F1F-9DAE-4452-A7FA-5407C636987A");
	}
}

namespace Devart.SytaTor.Threading
{
	/// <summary>
	/// Waits for a condition by polling.
	/// </summary>
	public static class Waiter
	{
		/// <summary>
		/// Polls the condition every interval until it holds or the timeout passes; true when it held.
		/// </summary>
		public static bool Until(Func<bool> condition, TimeSpan timeout, TimeSpan interval)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed >= timeout)
				{
					return false;
				}
				Thread.Sleep(interval);
			}
			return true;
		}
	}
}

namespace Devart.SytaTor.Wcf
{
	/// <summary>
	/// The program that serves a feature is not running and could not be started or reached.
	/// </summary>
	[Serializable]
	public class SytaTorServiceNotFound : Exception
	{
		public SytaTorServiceNotFound(string message)
			: base(message)
		{
		}

		public SytaTorServiceNotFound(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Makes the documenter's COM service (a SytaTorService registered under the class id) in the
	/// add-in's host process.
	/// </summary>
	public sealed class DocumenterComClient : IDisposable
	{
		private object service;

		/// <exception cref="InvalidComObjectException">No COM class is registered under the id, or
		/// it cannot be made.</exception>
		public DocumenterComClient(Guid classId)
		{
			try
			{
				service = Activator.CreateInstance(Type.GetTypeFromCLSID(classId, true));
			}
			catch (Exception e)
			{
				throw new InvalidComObjectException(string.Format("The documenter service {0:B} cannot be created: {1}", classId, (e.InnerException ?? e).Message));
			}
		}

		/// <summary>
		/// The COM service; the caller casts it to the feature's interface.
		/// </summary>
		public object GetService()
		{
			if (service == null)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
			return service;
		}

		public void Dispose()
		{
			if (service != null && Marshal.IsComObject(service))
			{
				Marshal.ReleaseComObject(service);
			}
			service = null;
		}
	}
}

namespace Devart.SytaTor.IPC
{
	/// <summary>
	/// The add-in side of a feature: a COM-creatable object that starts the program serving the
	/// feature when it is not running and opens a WCF channel to the program's service.
	/// </summary>
	public abstract class SytaTorService
	{
		private static readonly TimeSpan StartTimeout = TimeSpan.FromSeconds(60);

		private object service;

		/// <summary>
		/// The address the program publishes the feature's WCF service at.
		/// </summary>
		protected abstract string ServiceUrl { get; }

		/// <summary>
		/// The program's file, relative to the folder of the add-in's assembly.
		/// </summary>
		protected abstract string ApplicationExeName { get; }

		/// <summary>
		/// The open channel to the program's service (a proxy of the feature's WCF contract); null
		/// before LoadServer.
		/// </summary>
		protected object Service
		{
			get { return service; }
		}

		/// <summary>
		/// Opens the channel to the program's service. When the program does not answer, it is
		/// started (startApplication) and, with waitForStart, awaited until its service answers.
		/// </summary>
		/// <exception cref="SytaTorServiceNotFound">The service cannot be reached.</exception>
		protected void LoadServer(bool startApplication, bool waitForStart)
		{
			if (service != null)
			{
				return;
			}
			Type contract = FindContract();
			Exception error = null;
			Func<bool> open = () =>
			{
				try
				{
					service = WcfChannel.Open(contract, ServiceUrl);
					return true;
				}
				catch (Exception e)
				{
					error = e.InnerException ?? e;
					return false;
				}
			};
			if (open())
			{
				return;
			}
			if (startApplication)
			{
				string exe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), ApplicationExeName.Replace('\\', Path.DirectorySeparatorChar)));
				try
				{
					Process.Start(exe);
				}
				catch (Exception e)
				{
					throw new SytaTorServiceNotFound(string.Format("{0} cannot be started: {1}", exe, e.Message), e);
				}
				if (waitForStart ? Waiter.Until(open, StartTimeout, TimeSpan.FromMilliseconds(500)) : open())
				{
					return;
				}
			}
			throw new SytaTorServiceNotFound(string.Format("The service at {0} is not available: {1}", ServiceUrl, error.Message), error);
		}

		/// <summary>
		/// A feature's WCF service is declared beside its COM service: the contract is the
		/// [ServiceContract] interface that a SytaTorWcfService class of the same namespace implements.
		/// </summary>
		private Type FindContract()
		{
			Type contract = GetTypes(GetType().Assembly)
				.Where(t => t.Namespace == GetType().Namespace && typeof(SytaTorWcfService).IsAssignableFrom(t))
				.SelectMany(t => t.GetInterfaces())
				.FirstOrDefault(i => i.GetCustomAttributes(false).Any(a => a.GetType().FullName == "System.ServiceModel.ServiceContractAttribute"));
			if (contract == null)
			{
				throw new SytaTorServiceNotFound(string.Format("{0} has no WCF service contract beside it.", GetType().FullName));
			}
			return contract;
		}

		private static Type[] GetTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				// Types whose base cannot load (WPF under Mono) are left out.
				return e.Types.Where(t => t != null).ToArray();
			}
		}
	}

	/// <summary>
	/// Opens WCF client channels through System.ServiceModel, loaded at run time.
	/// </summary>
	internal static class WcfChannel
	{
		private static readonly Lazy<Assembly> ServiceModel = new Lazy<Assembly>(() => Assembly.Load("System.ServiceModel, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"));

		/// <summary>
		/// An opened channel of the contract to the address: a named pipe for net.pipe, TCP for
		/// net.tcp, HTTP otherwise.
		/// </summary>
		public static object Open(Type contract, string url)
		{
			Assembly wcf = ServiceModel.Value;
			string scheme = new Uri(url).Scheme;
			string binding = scheme == "net.pipe" ? "NetNamedPipeBinding" : scheme == "net.tcp" ? "NetTcpBinding" : "BasicHttpBinding";
			Type factoryType = wcf.GetType("System.ServiceModel.ChannelFactory`1", true).MakeGenericType(contract);
			object factory = Activator.CreateInstance(factoryType,
				Activator.CreateInstance(wcf.GetType("System.ServiceModel." + binding, true)),
				Activator.CreateInstance(wcf.GetType("System.ServiceModel.EndpointAddress", true), url));
			object channel = factoryType.GetMethod("CreateChannel", Type.EmptyTypes).Invoke(factory, null);
			wcf.GetType("System.ServiceModel.ICommunicationObject", true).GetMethod("Open", Type.EmptyTypes).Invoke(channel, null);
			return channel;
		}
	}

	/// <summary>
	/// The program side of a feature: the base of the WCF service the program publishes for its
	/// add-ins, with the provider-specific parts a provider's service gives.
	/// </summary>
	public abstract class SytaTorWcfService
	{
		/// <summary>
		/// The provider's debugger.
		/// </summary>
		protected abstract Guid DebuggerId { get; }

		/// <summary>
		/// The provider the requests' connections are made with.
		/// </summary>
		protected abstract Guid ProviderId { get; }

		/// <summary>
		/// The factory of the editor that objects are opened in.
		/// </summary>
		protected abstract Guid EditorFactoryId { get; }

		/// <summary>
		/// A command parameter from its wire form (type as GetParameterType gives it).
		/// </summary>
		protected abstract IDataParameter CreateCommandParameter(string name, int type, ParameterDirection direction, object value);

		/// <summary>
		/// The wire form of a parameter's type: its DbType.
		/// </summary>
		protected virtual int GetParameterType(IDbDataParameter parameter)
		{
			return (int)parameter.DbType;
		}

		protected abstract void Compile(IDbObject dbObject, bool debug);
	}
}
