// Stand-in for the maker's Studio shell host (Devart.Shell.ShellBase): starts the shell's services,
// loads the program's features, [Module], [IocRegistration], [OptionGroup] and [DocumentFactory]
// classes, registers commands, and then either runs a command-line provider on the console (when
// the arguments name one) or shows the main window.
//
// How modules and registrations are tied: a [Module] class that is an IModule and names a provider
// (IModule.ProviderId, given to ModuleBase's constructor) gets the container
// ServiceManager.GetContainer(providerId), filled from every [IocRegistration] class declared in
// the module class's own namespace; then the module's Attach() is called. [IocRegistration]
// classes in a namespace without a provider module fill the shell container.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Devart.Shell.UI;

namespace Devart.Shell
{
	public enum ShellDirectoryType
	{
		/// <summary>
		/// The user's settings folder of the product.
		/// </summary>
		User,

		/// <summary>
		/// The folder of the program.
		/// </summary>
		Application,

		Temp,
	}

	/// <summary>
	/// What the program gives the shell when it makes it.
	/// </summary>
	public class ShellInitParameters
	{
		public ShellInitParameters(IProductInfo productInfo)
		{
			ProductInfo = productInfo;
		}

		public IProductInfo ProductInfo { get; }

		/// <summary>
		/// The product's name: its product info's title (or product name).
		/// </summary>
		public string ApplicationName
		{
			get
			{
				string name = Safe(ProductInfoString.Title);
				if (string.IsNullOrEmpty(name))
				{
					name = Safe(ProductInfoString.ProductName);
				}
				return string.IsNullOrEmpty(name) ? "Documenter" : name;
			}
		}

		public string MainFormCaption { get; set; }

		/// <summary>
		/// The assemblies the shell looks for modules, registrations, option groups and document
		/// factories in. Empty: the entry assembly, the assembly of the shell's own class and the
		/// stand-ins' assembly.
		/// </summary>
		public IList<Assembly> Assemblies { get; } = new List<Assembly>();

		/// <summary>
		/// The user folder (options, recent files, restore copies); empty: a folder under the
		/// user's application data named after the product.
		/// </summary>
		public string UserDirectory { get; set; }

		private string Safe(ProductInfoString value)
		{
			try
			{
				return ProductInfo?.GetString(value);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}

	public abstract class ShellBase : IShell, ICommandTarget, IDisposable
	{
		private readonly CommandTargetHelper handlers = new CommandTargetHelper();
		private readonly List<string> filesToOpen = new List<string>();
		private readonly List<IModule> modules = new List<IModule>();
		private MainForm mainForm;
		private bool unloaded;
		private bool firstIdleDone;
		private OutputTraceListener outputListener;

		protected ShellBase(ShellInitParameters initParameters)
		{
			InitParameters = initParameters ?? throw new ArgumentNullException(nameof(initParameters));
		}

		public ShellInitParameters InitParameters { get; }

		public IProductInfo ProductInfo
		{
			get { return InitParameters.ProductInfo; }
		}

		public virtual IdeType IdeType
		{
			get { return IdeType.Stand_Alone; }
		}

		public CultureInfo Culture
		{
			get { return CultureInfo.CurrentUICulture; }
		}

		public IFormatProvider LocaleInfo
		{
			get { return CultureInfo.CurrentCulture; }
		}

		public virtual bool IsX86
		{
			get { return IntPtr.Size == 4; }
		}

		/// <summary>
		/// Files named on the command line, opened when the main window is idle first.
		/// </summary>
		public IList<string> FilesToOpen
		{
			get { return filesToOpen; }
		}

		public bool IsInitialized { get; private set; }

		public IList<IModule> LoadedModules
		{
			get { return modules.ToArray(); }
		}

		public MainForm MainForm
		{
			get { return mainForm; }
		}

		public string ShortcutContext
		{
			get { return null; }
		}

		/// <summary>
		/// The assemblies searched for the program's classes.
		/// </summary>
		public IList<Assembly> GetAssemblies()
		{
			var assemblies = new List<Assembly>(InitParameters.Assemblies);
			if (assemblies.Count == 0)
			{
				Assembly entry = Assembly.GetEntryAssembly();
				if (entry != null)
				{
					assemblies.Add(entry);
				}
				assemblies.Add(GetType().Assembly);
				assemblies.Add(typeof(ShellBase).Assembly);
			}
			return assemblies.Distinct().ToList();
		}

		public string GetDirectory(ShellDirectoryType type)
		{
			switch (type)
			{
				case ShellDirectoryType.Application:
					return AppDomain.CurrentDomain.BaseDirectory;
				case ShellDirectoryType.Temp:
					return Path.GetTempPath();
				default:
					string path = InitParameters.UserDirectory;
					if (string.IsNullOrEmpty(path))
					{
						string folder = null;
						try
						{
							folder = ProductInfo?.GetString(ProductInfoString.ConfigFolderName);
						}
						catch (Exception)
						{
						}
						if (string.IsNullOrEmpty(folder))
						{
							folder = InitParameters.ApplicationName;
						}
						path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Devart", folder);
					}
					Directory.CreateDirectory(path);
					return path;
			}
		}

		/// <summary>
		/// Runs the shell with the process arguments and leaves the exit code in
		/// Environment.ExitCode.
		/// </summary>
		public void Start()
		{
			Environment.ExitCode = Start(Environment.GetCommandLineArgs().Skip(1).ToArray());
		}

		/// <summary>
		/// Runs a command line on the console when the arguments name a command-line provider
		/// (or ask for help), else shows the main window until it closes. Returns the exit code.
		/// </summary>
		public int Start(string[] args)
		{
			args = args ?? new string[0];
			Initialize();
			if (IsCommandLine(args))
			{
				return RunCommandLine(args, Console.Out, Console.Error);
			}
			foreach (string file in args.Where(a => !CommandLine.IsSwitch(a)))
			{
				filesToOpen.Add(file);
			}
			Application.EnableVisualStyles();
			MainForm form = CreateMainWindow();
			Started();
			Application.Idle += OnApplicationIdle;
			try
			{
				Application.Run(form);
			}
			finally
			{
				Application.Idle -= OnApplicationIdle;
			}
			Unload();
			return 0;
		}

		/// <summary>
		/// Starts the shell's services and loads the program's classes, without a window. Runs once.
		/// </summary>
		public void Initialize()
		{
			if (IsInitialized)
			{
				return;
			}
			ServiceManager.Reset();
			ServiceManager.Shell = this;
			ServiceManager.Container.RegisterInstance<IProductInfo>(ProductInfo);
			ServiceManager.Container.RegisterInstance<IShell>(this);
			string userDirectory = GetDirectory(ShellDirectoryType.User);
			((OptionService)ServiceManager.Options).Load(Path.Combine(userDirectory, "options.xml"));
			(ServiceManager.TryGetService<IRecentFilesService>() as RecentFilesService)?.Load(Path.Combine(userDirectory, "recent.txt"));
			outputListener = new OutputTraceListener();
			Trace.Listeners.Add(outputListener);

			OnStarting();
			InitializeFeatures((IFeaturesContainer)ServiceManager.Features);
			LoadProgram();
			ServiceManager.AddService<Devart.SytaTor.IDataConnectionService>(new Devart.SytaTor.DataConnectionService(Path.Combine(userDirectory, "connections.xml")));
			RegisterToolWindows();
			((ICommandService)ServiceManager.Commands).AddCommandTarget(this);
			InitializeCommands();
			RegisterCommandHandlers();
			IsInitialized = true;
		}

		/// <summary>
		/// For tests and tries: starts the shell as a window run would (OnStarted, the first tool
		/// window, OnFirstIdle), without making or showing the window.
		/// </summary>
		public void StartWithoutWindow()
		{
			Initialize();
			Started();
			FirstIdle();
		}

		/// <summary>
		/// Makes the main window (not shown) and turns on interactive messages.
		/// </summary>
		public MainForm CreateMainWindow()
		{
			Initialize();
			if (mainForm == null)
			{
				mainForm = new MainForm(this);
				mainForm.Text = string.IsNullOrEmpty(InitParameters.MainFormCaption) ? InitParameters.ApplicationName : InitParameters.MainFormCaption;
				ServiceManager.MainWindow = mainForm;
				((WindowService)ServiceManager.Windows).Host = mainForm;
				var messages = ServiceManager.Messages as MessageService;
				if (messages != null)
				{
					messages.Interactive = true;
				}
				outputListener.Form = mainForm;
				mainForm.FormClosing += OnMainFormClosing;
				mainForm.BuildMenus();
			}
			return mainForm;
		}

		private bool started;

		private void Started()
		{
			if (started)
			{
				return;
			}
			started = true;
			OnStarted();
			PublishLicenseState();
			mainForm?.BuildMenus();
			OnWindowsReady();
		}

		/// <summary>
		/// Tells the subscribers of LicenseInfoEvent the licence state the product info reports
		/// (when it reports one): after OnStarted and again after OnFirstIdle, which validates it.
		/// </summary>
		protected void PublishLicenseState()
		{
			var licenseInfo = ProductInfo as ILicenseInfo;
			if (licenseInfo == null)
			{
				return;
			}
			bool licensed;
			try
			{
				licensed = licenseInfo.Licensed;
			}
			catch (Exception ex)
			{
				ServiceManager.TraceException(this, ex);
				return;
			}
			ServiceManager.Events.GetEvent<LicenseInfoEvent>().Publish(new LicenseInfoEventArgs(ProductInfo, licensed));
		}

		/// <summary>
		/// Called after OnStarted, before the first idle: the place for the first tool window.
		/// </summary>
		protected virtual void OnWindowsReady()
		{
		}

		private void OnApplicationIdle(object sender, EventArgs e)
		{
			Application.Idle -= OnApplicationIdle;
			FirstIdle();
		}

		private void FirstIdle()
		{
			if (firstIdleDone)
			{
				return;
			}
			firstIdleDone = true;
			try
			{
				RestoreDocuments();
				OnFirstIdle();
				PublishLicenseState();
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
			}
		}

		private void OnMainFormClosing(object sender, FormClosingEventArgs e)
		{
			foreach (IDocument document in ServiceManager.Documents.Documents)
			{
				if (!ServiceManager.Documents.CloseDocument(document, SaveOptions.PromptSave))
				{
					e.Cancel = true;
					return;
				}
			}
			Unload();
		}

		/// <summary>
		/// Unloads once: modules detach, OnUnload runs, options are written.
		/// </summary>
		public void Unload()
		{
			if (unloaded)
			{
				return;
			}
			unloaded = true;
			ServiceManager.IsUnloading = true;
			try
			{
				OnUnload();
				foreach (IModule module in modules)
				{
					module.Detach();
				}
				ServiceManager.RunUnloadActions();
				((OptionService)ServiceManager.Options).Save();
				ClearRestoreCopies();
			}
			catch (Exception ex)
			{
				ServiceManager.TraceException(this, ex);
			}
		}

		public virtual void Dispose()
		{
			if (!unloaded && IsInitialized)
			{
				Unload();
			}
			if (IsInitialized && ServiceManager.Shell == this)
			{
				foreach (IDocument document in ServiceManager.Documents.Documents)
				{
					try
					{
						ServiceManager.Documents.CloseDocument(document, SaveOptions.NoSave);
					}
					catch (Exception ex)
					{
						ServiceManager.TraceException(this, ex);
					}
				}
			}
			if (outputListener != null)
			{
				Trace.Listeners.Remove(outputListener);
				outputListener = null;
			}
			if (mainForm != null)
			{
				mainForm.Dispose();
				mainForm = null;
				ServiceManager.MainWindow = null;
			}
			if (ServiceManager.Shell == this)
			{
				ServiceManager.Shell = null;
			}
		}

		protected virtual void OnStarting()
		{
		}

		protected virtual void InitializeFeatures(IFeaturesContainer container)
		{
		}

		public virtual void InitializeCommands()
		{
			ICommandService commands = ServiceManager.Commands;
			commands.RegisterCommandGroup("Standard", ShellConstants.ModuleIdShell);
			commands.AddCommand("Open", "Standard", "File", "Open...", "Open a file", 1);
			commands.AddCommand("Save", "Standard", "File", "Save", "Save the active document", 2);
			commands.AddCommand("SaveAs", "Standard", "File", "Save As...", "Save the active document under another name", 3);
			commands.AddCommand("SaveAll", "Standard", "File", "Save All", "Save all documents", 4);
			commands.AddCommand("Close", "Standard", "File", "Close", "Close the active document", 5);
			commands.AddCommand("ShowErrorList", "Standard", "View", "Error List", "Show the error list", 6);
			commands.AddCommand("ShowOutput", "Standard", "View", "Output", "Show the output", 7);
			commands.AddCommand(StandardIdNames.ToolsOptions, "Standard", "Tools", "Options...", "Change the options", 8);
			commands.AddCommand("ResetLayout", "Standard", "Window", "Reset Window Layout", "Put the windows back as they were", 9);
			commands.AddCommand(StandardIdNames.ViewAbout, "Standard", "Help", "About", "About the product", 10);
			var documents = (DocumentService)ServiceManager.Documents;
			foreach (DocumentService.FactoryEntry entry in documents.Factories.Where(f => f.Filters.Any(x => x.Usage == FilterUsages.New)))
			{
				string filter = entry.Filters.First(x => x.Usage == FilterUsages.New).GetFilter();
				string text = filter.Split('|')[0];
				// The Start Page lists the New commands; the File menu only when the Studio's UI offers it.
				commands.AddCommand("New" + entry.Factory.GetType().Name, "Standard", (InitParameters as Studio.StudioInitParameters)?.UI.MenuFileNew == false ? null : "File", "New " + text, "Create a new " + text, 11);
			}
		}

		protected virtual void RegisterCommandHandlers()
		{
			RegisterCommandHandlers("Open", "Standard", Open_Exec, null);
			RegisterCommandHandlers("Save", "Standard", Save_Exec, ActiveDocument_Update);
			RegisterCommandHandlers("SaveAs", "Standard", SaveAs_Exec, ActiveDocument_Update);
			RegisterCommandHandlers("SaveAll", "Standard", SaveAll_Exec, null);
			RegisterCommandHandlers("Close", "Standard", Close_Exec, ActiveDocument_Update);
			RegisterCommandHandlers("ShowErrorList", "Standard", (ICommand c, ref CommandStatus s, object p) => ServiceManager.Windows.FindToolWindow(ShellToolWindows.ErrorList)?.Activate(), null);
			RegisterCommandHandlers("ShowOutput", "Standard", (ICommand c, ref CommandStatus s, object p) => ServiceManager.Windows.FindToolWindow(ShellToolWindows.Output)?.Activate(), null);
			RegisterCommandHandlers(StandardIdNames.ToolsOptions, "Standard", Options_Exec, null);
			RegisterCommandHandlers("ResetLayout", "Standard", ResetLayout_Exec, null);
			RegisterCommandHandlers(StandardIdNames.ViewAbout, "Standard", About_Exec, null);
			var documents = (DocumentService)ServiceManager.Documents;
			foreach (DocumentService.FactoryEntry entry in documents.Factories.Where(f => f.Filters.Any(x => x.Usage == FilterUsages.New)))
			{
				IDocumentFactory factory = entry.Factory;
				string extension = entry.Extensions.Select(x => x.Extension).FirstOrDefault() ?? "doc";
				RegisterCommandHandlers("New" + factory.GetType().Name, "Standard", (ICommand c, ref CommandStatus s, object p) =>
				{
					Actions.DocumentActions.New(factory, extension);
				}, null);
			}
		}

		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler execHandler, CommandHandler updateHandler)
		{
			handlers.RegisterCommandHandlers(commandName, commandGroup, execHandler, updateHandler);
		}

		public CommandStatus InvokeCommand(ICommand command, object parameter)
		{
			return handlers.InvokeCommand(command, parameter);
		}

		public CommandStatus UpdateCommand(ICommand command, object parameter)
		{
			return handlers.UpdateCommand(command, parameter);
		}

		protected virtual void OnStarted()
		{
		}

		protected virtual void OnFirstIdle()
		{
		}

		protected virtual void OnUnload()
		{
		}

		public virtual void RegisterShortcuts(IShortcutRegistrator registrator)
		{
		}

		protected virtual bool IsRegisteredProduct(IProductInfo productInfo)
		{
			var licenseInfo = productInfo as ILicenseInfo;
			return licenseInfo != null && licenseInfo.Licensed;
		}

		/// <summary>
		/// Opens a file in its document window; false when it cannot be opened (the error is
		/// shown).
		/// </summary>
		public bool OpenFile(string fileName, string view)
		{
			try
			{
				return view == null ? Actions.DocumentActions.Open(fileName) != null : ((DocumentService)ServiceManager.Documents).OpenDocument(Path.GetFullPath(fileName), view, Guid.Empty, true) != null;
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
				return false;
			}
		}

		private void LoadProgram()
		{
			IList<Assembly> assemblies = GetAssemblies();
			List<Type> types = assemblies.SelectMany(GetTypes).ToList();
			var features = (FeatureService)ServiceManager.Features;
			var moduleService = (ModuleService)ServiceManager.Modules;

			foreach (Type type in types.Where(t => t.IsDefined(typeof(OptionGroupAttribute), false) && typeof(IOptionGroup).IsAssignableFrom(t) && !t.IsAbstract))
			{
				OptionGroupAttribute attribute = type.GetCustomAttribute<OptionGroupAttribute>(false);
				if (!features.IsAvailable(attribute.Feature))
				{
					continue;
				}
				if (ServiceManager.Options.GetOptionGroup(attribute.Name) != null)
				{
					Tracer.WriteInfoLine("Option group {0} is given twice; {1} is not used.", attribute.Name, type.FullName);
					continue;
				}
				try
				{
					var group = (IOptionGroup)Activator.CreateInstance(type, true);
					var named = group as OptionGroupBase;
					if (named != null && attribute.Name != null)
					{
						named.Name = attribute.Name;
					}
					ServiceManager.Options.RegisterOptionGroup(group);
				}
				catch (Exception ex)
				{
					ServiceManager.TraceException(this, ex);
				}
			}
			if (ServiceManager.Options.GetOptionGroup("Shell") == null)
			{
				ServiceManager.Options.RegisterOptionGroup(new Studio.StudioShellOptionGroup { Name = "Shell" });
			}
			if (features.IsAvailable("RestoreDocuments") && ServiceManager.Options.GetOptionGroup("RestoreDocuments") == null)
			{
				ServiceManager.Options.RegisterOptionGroup(new RestoreDocumentsOptionGroup { Name = "RestoreDocuments" });
			}
			foreach (Type type in types.Where(t => t.IsDefined(typeof(Common.OptionGroup.OptionPageAttribute), false) && typeof(Control).IsAssignableFrom(t) && !t.IsAbstract))
			{
				if (features.IsAvailable(type.GetCustomAttribute<Common.OptionGroup.OptionPageAttribute>(false).Feature))
				{
					((OptionService)ServiceManager.Options).RegisterPage(type);
				}
			}

			var moduleNamespaces = new Dictionary<string, Guid>();
			var skippedNamespaces = new HashSet<string>();
			var moduleTypes = new List<Type>();
			// A shell class's [Module] (an add-in's shell, DocumenterShell) names the shell to its
			// own host program: it is no module of this program and its id is not registered.
			foreach (Type type in types.Where(t => t.IsDefined(typeof(ModuleAttribute), false) && !typeof(ShellBase).IsAssignableFrom(t)))
			{
				ModuleAttribute attribute = type.GetCustomAttribute<ModuleAttribute>(false);
				if (!features.IsAvailable(attribute.Feature))
				{
					skippedNamespaces.Add(type.Namespace ?? string.Empty);
					continue;
				}
				moduleService.RegisterModule(attribute.Id, null);
				if (typeof(IModule).IsAssignableFrom(type) && !type.IsAbstract)
				{
					moduleTypes.Add(type);
				}
			}

			var created = new List<IModule>();
			foreach (Type type in moduleTypes)
			{
				try
				{
					var module = (IModule)Activator.CreateInstance(type, true);
					created.Add(module);
					if (module.ProviderId != Guid.Empty)
					{
						moduleNamespaces[type.Namespace ?? string.Empty] = module.ProviderId;
					}
				}
				catch (Exception ex)
				{
					ServiceManager.TraceException(this, ex);
				}
			}

			foreach (Type type in types.Where(t => t.IsDefined(typeof(IocRegistrationAttribute), false) && typeof(IIocModuleRegistration).IsAssignableFrom(t) && !t.IsAbstract))
			{
				string ns = type.Namespace ?? string.Empty;
				Guid providerId;
				IocContainer container;
				if (moduleNamespaces.TryGetValue(ns, out providerId))
				{
					container = ServiceManager.Container.GetChild(providerId);
				}
				else if (skippedNamespaces.Contains(ns))
				{
					continue;
				}
				else
				{
					container = ServiceManager.Container;
				}
				try
				{
					((IIocModuleRegistration)Activator.CreateInstance(type, true)).Register(container);
				}
				catch (Exception ex)
				{
					ServiceManager.TraceException(this, ex);
				}
			}

			var documents = (DocumentService)ServiceManager.Documents;
			foreach (Type type in types.Where(t => t.IsDefined(typeof(DocumentFactoryAttribute), false) && typeof(IDocumentFactory).IsAssignableFrom(t) && !t.IsAbstract))
			{
				if (!features.IsAvailable(type.GetCustomAttribute<DocumentFactoryAttribute>(false).Feature))
				{
					continue;
				}
				try
				{
					documents.RegisterFactory((IDocumentFactory)Activator.CreateInstance(type, true));
				}
				catch (Exception ex)
				{
					ServiceManager.TraceException(this, ex);
				}
			}

			foreach (IModule module in created)
			{
				try
				{
					module.Attach();
					modules.Add(module);
					moduleService.RegisterModule(module.Id, module);
				}
				catch (Exception ex)
				{
					ServiceManager.TraceException(this, ex);
				}
			}
		}

		private static IEnumerable<Type> GetTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				return ex.Types.Where(t => t != null);
			}
		}

		private void RegisterToolWindows()
		{
			IWindowService windows = ServiceManager.Windows;
			windows.RegisterToolWindow(ShellToolWindows.ErrorList, "ErrorList", "Error List", () => new ErrorListControl(ServiceManager.ErrorList));
			windows.RegisterToolWindow(ShellToolWindows.Output, "Output", "Output", () => outputListener.CreateControl());
			RegisterShellToolWindows(windows);
		}

		/// <summary>
		/// Adds the tool windows of a kind of shell.
		/// </summary>
		protected virtual void RegisterShellToolWindows(IWindowService windows)
		{
		}

		/// <summary>
		/// The command-line providers of all containers whose feature is available, by the argument
		/// their [CommandLineProvider] attribute names. Each call makes new provider objects.
		/// </summary>
		public IDictionary<string, ICommandLineProvider> GetCommandLineProviders()
		{
			Initialize();
			var result = new Dictionary<string, ICommandLineProvider>(StringComparer.OrdinalIgnoreCase);
			var containers = new List<IocContainer> { ServiceManager.Container };
			containers.AddRange(ServiceManager.Container.Children);
			foreach (IocContainer container in containers)
			{
				if (!container.IsRegisteredHere(typeof(ICommandLineProvider)))
				{
					continue;
				}
				Type type = container.GetImplementationType(typeof(ICommandLineProvider));
				var attribute = type.GetCustomAttribute<CommandLineProviderAttribute>(false);
				if (attribute == null || !ServiceManager.Features.IsAvailable(attribute.Feature))
				{
					continue;
				}
				if (result.ContainsKey(attribute.Name))
				{
					Tracer.WriteInfoLine("Command line argument /{0} is given twice; {1} is not used.", attribute.Name, type.FullName);
					continue;
				}
				result.Add(attribute.Name, (ICommandLineProvider)container.Resolve(type));
			}
			return result;
		}

		/// <summary>
		/// True when the arguments name a command-line provider's argument or ask for help.
		/// </summary>
		public bool IsCommandLine(string[] args)
		{
			string first = (args ?? new string[0]).FirstOrDefault(CommandLine.IsSwitch);
			if (first == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs a command line on the given writers (errors go to output when error is null) and
		/// returns the exit code: the provider's, a CommandLineException's, 1 for an unknown
		/// argument or any other failure, 0 for help.
		/// </summary>
		public int RunCommandLine(string[] args, TextWriter output, TextWriter error = null)
		{
			error = error ?? output;
			var writer = new TextOutput(output, error);
			try
			{
				Initialize();
				CommandLine commandLine = CommandLine.Parse(args);
				IDictionary<string, ICommandLineProvider> providers = GetCommandLineProviders();
				if (commandLine.Argument == null)
				{
					WriteUsage(output, providers);
					return commandLine.IsHelpRequested ? 0 : 1;
				}
				ICommandLineProvider provider;
				if (!providers.TryGetValue(commandLine.Argument, out provider))
				{
					provider = providers.Values.FirstOrDefault(p => p.GetArgumentsDescription().Keys.Any(k => string.Equals(k, commandLine.Argument, StringComparison.OrdinalIgnoreCase)));
				}
				if (provider == null)
				{
					writer.WriteError(string.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineUnknownArgument, commandLine.Argument));
					WriteUsage(output, providers);
					return 1;
				}
				provider.Output = writer;
				if (commandLine.IsHelpRequested)
				{
					WriteHelp(output, commandLine.Argument, provider);
					return 0;
				}
				foreach (ICommandLineOption option in commandLine.Options)
				{
					provider.ReadOption(commandLine.Argument, option);
				}
				return provider.DoWork(commandLine);
			}
			catch (Exception ex)
			{
				Exception inner = Unwrap(ex);
				writer.WriteError(inner.Message);
				Tracer.WriteException(ex);
				var commandLineException = inner as CommandLineException;
				return commandLineException != null ? commandLineException.ExitCode : 1;
			}
		}

		private static Exception Unwrap(Exception ex)
		{
			while (true)
			{
				var aggregate = ex as AggregateException;
				if (aggregate != null && aggregate.InnerExceptions.Count == 1)
				{
					ex = aggregate.InnerException;
					continue;
				}
				var invocation = ex as TargetInvocationException;
				if (invocation != null && invocation.InnerException != null)
				{
					ex = invocation.InnerException;
					continue;
				}
				return ex;
			}
		}

		private void WriteUsage(TextWriter output, IDictionary<string, ICommandLineProvider> providers)
		{
			output.WriteLine(string.Format(CultureInfo.CurrentCulture, ShellSR.CommandLineUsage, Path.GetFileName(Environment.GetCommandLineArgs()[0])));
			if (providers.Count == 0)
			{
				output.WriteLine(ShellSR.CommandLineNoProviders);
				return;
			}
			output.WriteLine(ShellSR.CommandLineArguments);
			foreach (ICommandLineProvider provider in providers.Values.Distinct())
			{
				foreach (KeyValuePair<string, string> argument in provider.GetArgumentsDescription())
				{
					output.WriteLine("  /{0,-20} {1}", argument.Key, argument.Value);
				}
			}
			output.Flush();
		}

		private static void WriteHelp(TextWriter output, string argument, ICommandLineProvider provider)
		{
			if (!string.IsNullOrEmpty(provider.OperationDescription))
			{
				output.WriteLine(provider.OperationDescription);
				output.WriteLine();
			}
			output.WriteLine(ShellSR.CommandLineArguments);
			foreach (KeyValuePair<string, string> item in provider.GetArgumentsDescription())
			{
				output.WriteLine("  /{0,-20} {1}", item.Key, item.Value);
			}
			output.WriteLine();
			output.WriteLine(ShellSR.CommandLineOptions);
			foreach (KeyValuePair<string, string> item in provider.GetOptionsDescription(argument, CommandLineOutputFormatType.Console))
			{
				output.WriteLine("  /{0,-20} {1}", item.Key, item.Value);
			}
			output.Flush();
		}

		private void ActiveDocument_Update(ICommand command, ref CommandStatus status, object parameter)
		{
			command.Visible = true;
			command.Enabled = ServiceManager.Documents.ActiveDocument != null;
		}

		private void Open_Exec(ICommand command, ref CommandStatus status, object parameter)
		{
			string fileName = parameter as string;
			if (fileName == null)
			{
				using (var dialog = new OpenFileDialog())
				{
					dialog.Filter = ((DocumentService)ServiceManager.Documents).GetOpenFilter();
					if (dialog.ShowDialog(ServiceManager.MainWindow) != DialogResult.OK)
					{
						return;
					}
					fileName = dialog.FileName;
				}
			}
			OpenFile(fileName, null);
		}

		private void Save_Exec(ICommand command, ref CommandStatus status, object parameter)
		{
			IDocument document = ServiceManager.Documents.ActiveDocument;
			if (document != null)
			{
				((DocumentService)ServiceManager.Documents).SaveDocument(document, false);
			}
		}

		private void SaveAs_Exec(ICommand command, ref CommandStatus status, object parameter)
		{
			IDocument document = ServiceManager.Documents.ActiveDocument;
			if (document != null)
			{
				((DocumentService)ServiceManager.Documents).SaveDocument(document, true);
			}
		}

		private void SaveAll_Exec(ICommand command, ref CommandStatus status, object parameter)
		{
			foreach (IDocument document in ServiceManager.Documents.Documents.Where(d => d.Modified))
			{
				((DocumentService)ServiceManager.Documents).SaveDocument(document, false);
			}
		}

		private void Close_Exec(ICommand command, ref CommandStatus status, object parameter)
		{
			ServiceManager.Documents.CloseDocument(ServiceManager.Documents.ActiveDocument, SaveOptions.PromptSave);
		}

		private void Options_Exec(ICommand command, ref CommandStatus status, object parameter)
		{
			using (var dialog = new OptionsForm())
			{
				dialog.ShowDialog(ServiceManager.MainWindow);
			}
		}

		private void ResetLayout_Exec(ICommand command, ref CommandStatus status, object parameter)
		{
			ResetLayout();
		}

		/// <summary>
		/// Puts the tool windows back as the default layout has them.
		/// </summary>
		protected virtual void ResetLayout()
		{
		}

		private void About_Exec(ICommand command, ref CommandStatus status, object parameter)
		{
			string version = ProductInfo?.Version?.ToString() ?? string.Empty;
			ServiceManager.Messages.ShowMessage(ServiceManager.MainWindow, InitParameters.ApplicationName + Environment.NewLine + GlossaryRes.Version + " " + version);
		}

		private string RestoreDirectory
		{
			get { return Path.Combine(GetDirectory(ShellDirectoryType.User), "Restore"); }
		}

		private bool RestoreEnabled
		{
			get
			{
				IOptionGroup group = ServiceManager.Options.GetOptionGroup("RestoreDocuments");
				return ServiceManager.Features.IsAvailable("RestoreDocuments") && group != null
					&& (!group.IsOptionSupported("RestoreDocuments") || Equals(group.GetValue("RestoreDocuments"), true));
			}
		}

		/// <summary>
		/// Writes restore copies of the open documents that keep them (new, unsaved ones); a
		/// timer of the main window calls it. The list file holds "original|copy" lines.
		/// </summary>
		public void SaveRestoreCopies()
		{
			if (!RestoreEnabled)
			{
				return;
			}
			string directory = RestoreDirectory;
			Directory.CreateDirectory(directory);
			var lines = new List<string>();
			int index = 0;
			foreach (IDocument document in ServiceManager.Documents.Documents)
			{
				var restorable = document as IRestorableDocument;
				if (restorable == null || !document.Modified)
				{
					continue;
				}
				string copy = Path.Combine(directory, "restore" + (++index) + Path.GetExtension(document.Moniker));
				try
				{
					if (restorable.SaveForRestore(copy))
					{
						lines.Add(document.Moniker + "|" + copy);
					}
				}
				catch (Exception ex)
				{
					ServiceManager.TraceException(this, ex);
				}
			}
			File.WriteAllLines(Path.Combine(directory, "restore.lst"), lines);
		}

		private void ClearRestoreCopies()
		{
			try
			{
				if (Directory.Exists(RestoreDirectory))
				{
					Directory.Delete(RestoreDirectory, true);
				}
			}
			catch (IOException ex)
			{
				Tracer.WriteException(ex);
			}
		}

		/// <summary>
		/// Opens again the documents that had restore copies when the shell last stopped without
		/// unloading.
		/// </summary>
		private void RestoreDocuments()
		{
			string list = Path.Combine(RestoreDirectory, "restore.lst");
			if (!RestoreEnabled || !File.Exists(list))
			{
				return;
			}
			var documents = (DocumentService)ServiceManager.Documents;
			foreach (string line in File.ReadAllLines(list))
			{
				string[] parts = line.Split('|');
				if (parts.Length != 2)
				{
					continue;
				}
				foreach (IDocumentFactory factory in documents.GetFactories(Path.GetExtension(parts[0])))
				{
					try
					{
						string view = null;
						IDocument document = factory.CreateDocument(parts[0], ref view, true, System.Text.Encoding.UTF8, null, null, factory.CreateDocData());
						var restorable = document as IRestorableDocument;
						if (restorable == null)
						{
							continue;
						}
						restorable.RestoreDocument(parts[0], parts[1]);
						ServiceManager.Windows.CreateDocumentWindow(document);
						break;
					}
					catch (Exception ex)
					{
						ServiceManager.TraceException(this, ex);
					}
				}
			}
			ClearRestoreCopies();
		}

		/// <summary>
		/// Sends trace lines to the Output tool window.
		/// </summary>
		private sealed class OutputTraceListener : TraceListener
		{
			private readonly System.Text.StringBuilder text = new System.Text.StringBuilder();
			private TextBox box;

			public Form Form { get; set; }

			public Control CreateControl()
			{
				box = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, WordWrap = false, Font = new System.Drawing.Font(FontFamily(), 9f) };
				lock (text)
				{
					box.Text = text.ToString();
				}
				return box;
			}

			private static System.Drawing.FontFamily FontFamily()
			{
				return System.Drawing.FontFamily.GenericMonospace;
			}

			public override void Write(string message)
			{
				Append(message);
			}

			public override void WriteLine(string message)
			{
				Append(message + Environment.NewLine);
			}

			private void Append(string message)
			{
				lock (text)
				{
					text.Append(message);
					if (text.Length > 200000)
					{
						text.Remove(0, text.Length - 200000);
					}
				}
				TextBox target = box;
				if (target == null || target.IsDisposed || !target.IsHandleCreated)
				{
					return;
				}
				if (target.InvokeRequired)
				{
					target.BeginInvoke(new Action(() => target.AppendText(message)));
				}
				else
				{
					target.AppendText(message);
				}
			}
		}
	}
}
