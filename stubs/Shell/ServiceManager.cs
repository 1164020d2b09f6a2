// Stand-in for the maker's Studio shell service locator (Devart.Shell.ServiceManager): the shell's
// services, the provider containers and the shell-wide helpers that the program calls statically.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace Devart.Shell
{
	public delegate void ServiceCreatedEventHandler(Guid serviceType, object service);

	public static partial class ServiceManager
	{
		private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
		private static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

		static ServiceManager()
		{
			Container = new IocContainer(Guid.Empty);
			Reset();
		}

		/// <summary>
		/// The shell's own container; every provider container falls back to it. Its indexer gives
		/// the container of a provider.
		/// </summary>
		public static IocContainer Container { get; private set; }

		public static IShell Shell { get; set; }

		/// <summary>
		/// Raised when a service is added (AddService) or first made from the shell container.
		/// </summary>
		public static event ServiceCreatedEventHandler ServiceCreated;

		public static IMessageService Messages { get; set; }

		public static IImageService Images { get; set; }

		public static ISynchronizeInvoke SyncInvoke { get; set; }

		public static IWindowService Windows { get; set; }

		public static IDocumentService Documents { get; set; }

		public static IErrorListService ErrorList { get; set; }

		public static ICommandService Commands { get; set; }

		public static ICommandBarService CommandBars { get; set; }

		public static IOptionService Options { get; set; }

		public static IFeatureService Features { get; set; }

		public static IModuleService Modules { get; set; }

		public static IEventAggregator Events { get; set; }

		public static IWaitService Wait { get; set; }

		public static IVisualStyleService VisualStyle { get; set; }

		public static IUIShell UIShell { get; set; }

		/// <summary>
		/// Values any part of the program can leave for another, by name.
		/// </summary>
		public static IDictionary<string, object> Globals
		{
			get { return globals; }
		}

		/// <summary>
		/// The main window, or null when the shell runs without one.
		/// </summary>
		public static Form MainWindow { get; set; }

		public static bool IsUnloading { get; set; }

		/// <summary>
		/// Puts every service back to its plain form: messages go to the console, no window, no
		/// documents open. The shell calls it when it starts; tests may call it between runs.
		/// </summary>
		public static void Reset()
		{
			lock (services)
			{
				services.Clear();
			}
			globals.Clear();
			Container = new IocContainer(Guid.Empty);
			Messages = new MessageService();
			Images = new ImageService();
			SyncInvoke = new SyncInvoker();
			var windows = new WindowService();
			Windows = windows;
			Documents = new DocumentService();
			ErrorList = new ErrorListService();
			var commands = new CommandService();
			Commands = commands;
			CommandBars = new CommandBarService();
			Options = new OptionService();
			Features = new FeatureService();
			Modules = new ModuleService();
			Events = new EventAggregator();
			Wait = new WaitService();
			VisualStyle = new VisualStyleService();
			UIShell = new UIShellService();
			MainWindow = null;
			IsUnloading = false;
			AddService<IErrorListService>(ErrorList);
			AddService<IVisualStyleService>(VisualStyle);
			AddService<IRecentFilesService>(new RecentFilesService());
			AddService<INotificationService>(new NotificationService());
			AddService<Devart.SytaTor.ICategoryService>(new Devart.SytaTor.CategoryService());
		}

		/// <summary>
		/// The container of a provider, made on first use.
		/// </summary>
		public static IIocContainer GetContainer(Guid providerId)
		{
			return Container.GetChild(providerId);
		}

		/// <summary>
		/// Adds a shell service; code waiting for it through DoWhenServiceCreated or ServiceCreated
		/// is told at once.
		/// </summary>
		public static void AddService<T>(T service) where T : class
		{
			lock (services)
			{
				services[typeof(T)] = service;
			}
			OnServiceCreated(typeof(T), service);
		}

		public static void RemoveService<T>() where T : class
		{
			lock (services)
			{
				services.Remove(typeof(T));
			}
		}

		/// <summary>
		/// The service of that type: one added with AddService, else one registered in the shell
		/// container. Null when there is none.
		/// </summary>
		public static T GetService<T>() where T : class
		{
			T service = TryGetService<T>();
			if (service == null)
			{
				Tracer.WriteErrorLine("Service {0} is not available.", typeof(T).FullName);
			}
			return service;
		}

		public static T TryGetService<T>() where T : class
		{
			lock (services)
			{
				object value;
				if (services.TryGetValue(typeof(T), out value))
				{
					return (T)value;
				}
			}
			if (Container.IsRegistered<T>())
			{
				T service = Container.Resolve<T>();
				lock (services)
				{
					services[typeof(T)] = service;
				}
				OnServiceCreated(typeof(T), service);
				return service;
			}
			return null;
		}

		/// <summary>
		/// Calls add with the service now if it exists, else when it is created; remove is called
		/// when the shell unloads.
		/// </summary>
		public static void DoWhenServiceCreated<T>(Action<T> add, Action<T> remove) where T : class
		{
			T service = TryGetService<T>();
			if (service != null)
			{
				add(service);
			}
			else
			{
				ServiceCreatedEventHandler handler = null;
				handler = (type, created) =>
				{
					if (created is T)
					{
						ServiceCreated -= handler;
						add((T)created);
					}
				};
				ServiceCreated += handler;
			}
			if (remove != null)
			{
				unloadActions.Add(() =>
				{
					T current = TryGetService<T>();
					if (current != null)
					{
						remove(current);
					}
				});
			}
		}

		private static readonly List<Action> unloadActions = new List<Action>();

		internal static void RunUnloadActions()
		{
			foreach (Action action in unloadActions.ToArray())
			{
				try
				{
					action();
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
				}
			}
			unloadActions.Clear();
		}

		private static void OnServiceCreated(Type type, object service)
		{
			ServiceCreated?.Invoke(type.GUID, service);
		}

		/// <summary>
		/// Reports an error that nothing else handled: traced, then shown to the user (or written to
		/// the error stream when there is no window).
		/// </summary>
		public static void HandleException(object sender, Exception exception)
		{
			if (exception == null)
			{
				return;
			}
			TraceException(sender, exception);
			try
			{
				Messages?.ShowError(MainWindow, exception);
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("Error: " + exception.Message);
				Tracer.WriteException(ex);
			}
		}

		public static void TraceException(object sender, Exception exception)
		{
			Tracer.WriteErrorLine("{0}: {1}", sender == null ? "Shell" : sender.GetType().Name, exception.Message);
			Tracer.WriteException(exception);
		}
	}

	/// <summary>
	/// The running shell as the program sees it.
	/// </summary>
	public interface IShell
	{
		IProductInfo ProductInfo { get; }

		IdeType IdeType { get; }

		CultureInfo Culture { get; }

		IFormatProvider LocaleInfo { get; }
	}

	public enum IdeType
	{
		Stand_Alone,
		AddIn,
	}
}
