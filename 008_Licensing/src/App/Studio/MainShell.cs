namespace App.Studio
{
	using  Devart.Shell;
	using  Devart.Shell.Studio;
	using  System;
	using  Devart.SytaTor;
	
	
	/// <summary>
	/// Runs the studio shell for this product. It starts Cef when the shell is constructed and adds
	/// the shell features. It registers the New Object, Start Page and trial commands. On first
	/// idle it opens the files passed in or runs the Shell StartupAction, checking the license
	/// along the way. A nested command filter, added when the shell starts, disables commands while
	/// the product is unlicensed and is switched by LicenseInfoEvent. m_CanCleanupShell records
	/// whether OnUnload has run since first idle, so Dispose calls OnUnload itself if it has not.
	/// </summary>
	internal class MainShell : StudioShell
	{
		private App.Cef.CefHost m_CefHost;
		private bool m_CanCleanupShell;
		private UnlicensedCommandFilter m_ProxyShellCommandTarget;

		public MainShell (StudioInitParameters e) : base (e)
		{
			// The Cef cache and log folder is the shell's user directory. A failed Cef start
			// throws OperationCanceledException out of this constructor.
			m_CefHost = new App.Cef.CefHost (GetDirectory (ShellDirectoryType.User));
		}

		/// <summary>
		/// OnUnload runs before base disposal when it has not already run, and Cef is shut down
		/// only after the base shell is disposed.
		/// </summary>
		public override void Dispose ()
		{
			if (!m_CanCleanupShell)
			{
				OnUnload ();
			}

			base.Dispose ();
			if (m_CefHost != null)
			{
				m_CefHost.Dispose ();
			}
		}

		protected override void OnStarting ()
		{
			base.OnStarting ();
			ServiceManager.Globals ["HideNavigationBarOptions"] = true;
		}

		/// <summary>
		/// Shows the wait indicator while it runs. The finally block stops the indicator even if
		/// the command throws.
		/// </summary>
		protected virtual void LoadLastProject ()
		{
			ServiceManager.Wait.Start ();
			try
			{
				ICommandService commands = ServiceManager.Commands;
				// Builds the name "RecentProject0" in the group "Project". It invokes that command
				// only when the command exists, its update reports Enabled and the command itself
				// is enabled.
				ICommand cmd = commands.FindCommand ("RecentProject" + 0.ToString (), "Project");
				if (cmd != null && commands.UpdateCommand (cmd, null) == CommandStatus.Enabled && cmd.Enabled)
				{
					// load last project
					commands.InvokeCommand (cmd, null);
				}
			}
			finally
			{
				ServiceManager.Wait.Stop ();
			}
		}

		protected override StudioUserSettingsController CreateSettingsController ()
		{
			StudioInitParameters p = (StudioInitParameters) InitParameters;
			// Passes the default layout resource from the init parameters, which Startup sets to
			// DefaultLayout.xml in its own assembly, so a layout reset can restore it.
			return new App.Settings.StudioSettingsController () {DefaultLayoutResourceAssembly = p.DefaultLayoutResourceAssembly, DefaultLayoutResourceName = p.DefaultLayoutResourceName, };
		}

		protected override void InitializeFeatures (IFeaturesContainer container)
		{
			base.InitializeFeatures (container);
			container.AddFeature ("Options");
			container.AddFeature ("Output");
			container.AddFeature ("ErrorList");
			container.AddFeature ("WebBrowser");
			container.AddFeature ("Shortcuts");
			container.AddFeature ("TextEditorAdvancedFontsColors");
			container.AddFeature ("FindReplace");
			container.AddFeature ("RestoreDocuments");
			container.AddFeature ("Notification");
			container.AddFeature ("SqlDocumentsOptions");
			container.AddFeature ("StartPage");
			StudioIntegration.FeatureRegistry.Instance.glfOysYWHZ (container);
		}

		/// <summary>
		/// Works in this order: activate the Explorer window, show the start page if needed, then
		/// either open the given files or run the startup action, obtain the analytics service and
		/// finally check for data connections.
		/// </summary>
		protected override void OnFirstIdle ()
		{
			StartActivatedWindows ();
			// Open last solution or start with new query
			dd.StartupAction action = (dd.StartupAction) ServiceManager.Options.GetValue ("Shell", "StartupAction");

			if (ServiceManager.Features.IsAvailable ("StartPage"))
			{
				// When the AlwaysShowStartPageAtStartup feature is available, it overrides the
				// stored option with StartPage for this start only; the stored value is not
				// changed.
				if (ServiceManager.Features.IsAvailable ("AlwaysShowStartPageAtStartup"))
				{
					action = dd.StartupAction.StartPage;
				}
				if (action == dd.StartupAction.StartPage)
				{
					IToolWindow toolWindow = ServiceManager.Windows.FindToolWindow (Devart.SytaTor.ToolWindows.StartPage);
					if (toolWindow != null)
					{
						toolWindow.Tabbed = true;
						toolWindow.Activate ();
					}
				}
			}

			// Files passed on the command line take the place of the startup action. The license
			// is validated only for each file that fails to open.
			if (FilesToOpen != null && FilesToOpen.Count > 0)
			{
				action = dd.StartupAction.None;
				foreach (string fileName in FilesToOpen)
				{
					if (!OpenFile (fileName, null))
					{
						var pi = ProductInfo as ILicenseInfo;
						if (pi != null)
						{
							pi.ValidateLicense (true);
						}
					}
				}
			}
			else
				for (;;)
				{
					// The license is validated on every pass except for the two compare actions.
					// The loop runs at most twice. For example, with a stored StartPage and the
					// default StartPage, the first pass is unhandled because the switch has no
					// StartPage case, the default equals the action, and the loop ends. With a
					// stored unhandled value and a different default, the default is saved and
					// tried on the second pass, which either handles it or finds it equal to the
					// default and ends.
					if (action != dd.StartupAction.DataCompare && action != dd.StartupAction.DatabaseComparison)
					{
						var pi = ProductInfo as ILicenseInfo;
						if (pi != null)
						{
							pi.ValidateLicense (true);
						}
					}
					bool handled = true;
					switch (action)
					{
						case dd.StartupAction.None:
							break;
						case dd.StartupAction.LastProject:
							// The last project is loaded only when the projects module is
							// registered; either way the action counts as handled.
							if (ServiceManager.Modules.IsModuleRegistered (Devart.SytaTor.CommonModules.ProjectsGuid))
								LoadLastProject ();
							break;
						case dd.StartupAction.NewSqlDocument:
							ServiceManager.Wait.Start ();
							try
							{
								ServiceManager.Commands.InvokeCommand ("NewSql", "Standard", null);
							}
							finally
							{
								ServiceManager.Wait.Stop ();
							}
							break;
						case dd.StartupAction.NewQuery:
							ServiceManager.Wait.Start ();
							try
							{
								ServiceManager.Commands.InvokeCommand ("NewQuery", "Standard", null);
							}
							finally
							{
								ServiceManager.Wait.Stop ();
							}
							break;
						case dd.StartupAction.DataCompare:
							ServiceManager.Wait.Start ();
							try
							{
								ServiceManager.Commands.InvokeCommand ("DataComparison", this.CompareCommandGroup, null);
							}
							finally
							{
								ServiceManager.Wait.Stop ();
							}
							break;
						case dd.StartupAction.DatabaseComparison:
							ServiceManager.Wait.Start ();
							try
							{
								ServiceManager.Commands.InvokeCommand ("SchemaComparison", this.CompareCommandGroup, null);
							}
							finally
							{
								ServiceManager.Wait.Stop ();
							}
							break;
						default:
							handled = false;
							break;
					}

					if (handled)
					{
						break;
					}

					// An unhandled action is replaced by the option's default, which is also
					// written back to the options, so the next start begins with the default.
					dd.StartupAction defAction = (dd.StartupAction) ServiceManager.Options.GetDefaultValue (
						"Shell", "StartupAction");
					if (defAction == action)
					{
						break;
					}
					action = defAction;
					ServiceManager.Options.SetValue ("Shell", "StartupAction", action);
				}

			// The returned service is discarded; the call only makes sure the analytics service is
			// obtained before connections are checked.
			ServiceManager.GetService<IAnalyticsService> ();
			CheckDataConnections ();
		}

		protected virtual string CompareCommandGroup
		{
			get { return "DatabaseCompare"; }
		}

		protected virtual void CheckDataConnections ()
		{
			// The user is prompted only when the connection service exists and holds no
			// connections.
			var iDataConnectionService = ServiceManager.TryGetService<IDataConnectionService> ();
			if ((iDataConnectionService != null) && (iDataConnectionService.Count == 0))
			{
				PromptForConnection (iDataConnectionService);
			}
		}

		protected virtual void PromptForConnection (IDataConnectionService dataConnectionService)
		{
			dataConnectionService.PromptAndAddConnection (Guid.Empty, true);
		}

		public override void InitializeCommands ()
		{
			base.InitializeCommands ();
			// Runs after the base commands are added and before this class adds its own commands.
			cw.CommandBootstrap.pj ();
			ICommandBarService commandBars = ServiceManager.CommandBars;
			ICommandService commands = ServiceManager.Commands;
			Devart.SytaTor.Trial.TrialUI.SetupUI (2010, true);

			if (ServiceManager.Features.IsAvailable ("StartPage"))
			{
				commands.AddCommand ("ShowStartPage", "Standard", "View", ShellSR.ViewStartPageCmdText, ShellSR.ViewStartPageCmdTooltip, 23);
			}

			// This condition must match the one in RegisterCommandHandlers, because handlers are
			// registered there only for commands added here. IsNewObjectAllowed returns true for
			// these names only in a stand-alone IDE.
			if (ServiceManager.Features.IsAvailable ("DbObjectEditors") && IsNewObjectAllowed ("NewObject", "Standard"))
			{
				commands.AddCommand ("NewObject", "Standard", "File", StudioSR.NewObjectCmdText, StudioSR.NewObjectCmdToolTip, 802, CommandBehaviour.RegardLicenseState);
				commands.AddCommand ("NewObjectNew", "Standard", "File", Devart.SytaTor.SR.NewObjectNewCmdText, Devart.SytaTor.SR.NewObjectNewCmdToolTip, 802, CommandBehaviour.RegardLicenseState);
				commands.AddCommand ("NewObjectPopup", "Standard", null, null, null, -1);
				commandBars.AddBarControl (CommandBarControlType.Command, "NewObjectNew", "Standard", "CRDatabaseMenu", 120);
				// This drop-down on the standard toolbar opens "PopupNewObject", a command bar
				// that is created on the next line and holds the NewObject command.
				commandBars.AddBarControl(CommandBarControlType.SubItem, "NewObject", "Standard", "ToolbarStandard", 530, "PopupNewObject");
				commandBars.AddCommandBar (CommandBarType.Ribbon, "PopupNewObject", null, null, 0, false, "NewObjectPopup", "Standard", Guid.Empty);
				commandBars.AddBarControl (CommandBarControlType.Command, "NewObject", "Standard", "PopupNewObject", 1010);
			}
		}

		protected override void RegisterCommandHandlers ()
		{
			base.RegisterCommandHandlers ();
			cw.CommandBootstrap.pk (this);
			if (ServiceManager.Features.IsAvailable ("DbObjectEditors") && IsNewObjectAllowed ("NewObject", "Standard"))
			{
				RegisterCommandHandlers ("NewObject", "Standard", m_NewObject_Exec, m_NewObject_Update);
				RegisterCommandHandlers ("NewObjectNew", "Standard", m_NewObject_Exec, m_NewObject_Update);
			}
			// ShowStartPage gets its exec handler whether or not the StartPage feature added the
			// command, and it has no update handler.
			RegisterCommandHandlers ("ShowStartPage", "Standard", m_ShowStartPage_Exec, null);

			Devart.SytaTor.Trial.TrialUI.RegisterCommandHandlers (this);
		}

		protected override void OnStarted ()
		{
			// The license filter is added and subscribed to license events before the base
			// start-up runs.
			ApplyShellSettings ();
			base.OnStarted ();
		}

		protected virtual bool IsNewObjectAllowed (string cmdName, string cmdGroup)
		{
			// Returns true for any name that does not start with "NewObject", in any case. For
			// "NewObject" or "NewObjectNew" it returns true only when the IDE type is Stand_Alone.
			return !cmdName.StartsWith ("NewObject", StringComparison.OrdinalIgnoreCase) || ServiceManager.Shell.IdeType == IdeType.Stand_Alone;
		}

		protected override void OnUnload ()
		{
			this.m_CanCleanupShell = true;
			base.OnUnload ();
		}

		protected override void CheckUpdates_Update (ICommand cmd, ref CommandStatus status, object parameter)
		{
			cmd.Visible = true;
			// The Check Updates command stays visible but is disabled while an update check is
			// already running.
			cmd.Enabled = !UpdateHelper.CheckUpdatesStarted;
		}

		private void ApplyShellSettings ()
		{
			// Adds the filter to the command service with Enabled set to true, so commands are
			// filtered until a license event reports the product as licensed.
			m_ProxyShellCommandTarget = new UnlicensedCommandFilter (this.ProductInfo);
			((IFilterCommands) ServiceManager.Commands).AddCommandsFilter (m_ProxyShellCommandTarget);
			ServiceManager.Events.GetEvent<LicenseInfoEvent>().Subscribe (OnLicenseInfoChanged);
			m_ProxyShellCommandTarget.Enabled = true;
		}

		private void OnLicenseInfoChanged (LicenseInfoEventArgs e)
		{
			// A licensed state turns the filter off, and an unlicensed state turns it on again.
			m_ProxyShellCommandTarget.Enabled = !e.IsLicensed;
		}

		private void StartActivatedWindows()
		{
			// Resets the flag so that Dispose calls OnUnload unless an unload happens later.
			m_CanCleanupShell = false;
			// Activates Explorer only when no window is active and Explorer is visible, not
			// auto-hidden and not tabbed.
			if (ServiceManager.Windows != null && ServiceManager.Windows.ActiveWindow == null)
			{
				IToolWindow projectWindow = ServiceManager.Windows.FindToolWindow (Devart.SytaTor.ToolWindows.Explorer);
				if (projectWindow != null && projectWindow.Visible && !projectWindow.AutoHides && !projectWindow.Tabbed)
				{
					ServiceManager.Windows.ActiveWindow = projectWindow;
				}
			}
		}

		private static void m_ShowStartPage_Exec (ICommand cmd, ref CommandStatus status, object parameter)
		{
			IToolWindow toolWindow = ServiceManager.Windows.FindToolWindow (Devart.SytaTor.ToolWindows.StartPage);
			if (toolWindow != null)
			{
				toolWindow.Activate ();
			}
		}

		private static void m_NewObject_Exec (ICommand cmd, ref CommandStatus status, object parameter)
		{
			// Uses the current connection. If there is none, it asks the user and opens the
			// add-connection prompt. If the user declines, or the prompt returns no connection, it
			// returns without changing status.
			IDataConnection connection = SytaTorUtils.GetCurrentConnection (true);
			if (connection == null)
			{
				if (ServiceManager.Messages.AskQuestion (null, StudioSR.ConnectionRequired))
					connection = ServiceManager.GetService <IDataConnectionService> ().PromptAndAddConnection (Guid.Empty, true);
				if (connection == null)
					return;
			}
			connection.ConnectionSupport.CreateDatabaseObject ();
			status = CommandStatus.Enabled;
		}

		private static void m_NewObject_Update (ICommand cmd, ref CommandStatus status, object parameter)
		{
			// Both New Object commands are always visible and enabled whenever these handlers are
			// registered.
			cmd.Visible = cmd.Enabled = true;
			status = CommandStatus.Enabled;
		}

		/// <summary>
		/// Command target that, while Enabled, reports Enabled for every command and clears
		/// cmd.Enabled in UpdateCommand. While not Enabled, it returns NotSupported and leaves the
		/// command untouched. RegisterCommandHandlers ignores its arguments.
		/// </summary>
		private class UnlicensedCommandFilter : ICommandTarget
		{
			private IProductInfo m_ProductInfo;
			private bool m_Enabled;

			public UnlicensedCommandFilter (IProductInfo productInfo)
			{
				m_ProductInfo = productInfo;
			}

			public string ShortcutContext
			{
				get { return string.Empty; }
			}

			public bool Enabled
			{
				get
				{
					return m_Enabled;
				}
				internal set
				{
					m_Enabled = value;
				}
			}

			public void RegisterCommandHandlers (string cmdName,
			                                     string cmdGroup,
			                                     CommandHandler execHandler,
			                                     CommandHandler updateHandler)
			{
			}

			/// <summary>
			/// Returns a status only; it never runs the command itself.
			/// </summary>
			public CommandStatus InvokeCommand (ICommand cmd, object parameter)
			{
				if (!Enabled)
				{
					return CommandStatus.NotSupported;
				}
				return CommandStatus.Enabled;
			}

			public CommandStatus UpdateCommand (ICommand cmd, object parameter)
			{
				if (!Enabled)
				{
					return CommandStatus.NotSupported;
				}
				cmd.Enabled = false;
				return CommandStatus.Enabled;
			}
		}
	}
}
