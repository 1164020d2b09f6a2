// Stand-in for the maker's Studio shell (Devart.Shell.Studio): the stand-alone Studio host, its
// start parameters, the user settings controller (window layout and first tool window), the
// Shell option group base, and the Start Page tool window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Devart.Shell.Studio
{
	public class SplashSettings
	{
		public Image SplashLogo { get; set; }
	}

	public class StudioUIParameters
	{
		/// <summary>
		/// Whether the File menu offers "New" for the document factories.
		/// </summary>
		public bool MenuFileNew { get; set; } = true;
	}

	public class StudioInitParameters : ShellInitParameters
	{
		public StudioInitParameters(IProductInfo productInfo)
			: base(productInfo)
		{
		}

		public SplashSettings SplashSettings { get; } = new SplashSettings();

		/// <summary>
		/// The assembly holding the default window layout resource.
		/// </summary>
		public Assembly DefaultLayoutResourceAssembly { get; set; }

		public string DefaultLayoutResourceName { get; set; }

		public StudioUIParameters UI { get; } = new StudioUIParameters();
	}

	/// <summary>
	/// The Shell option group base: the options every Studio has.
	/// </summary>
	public class StudioShellOptionGroup : SimpleOptionGroup
	{
		public StudioShellOptionGroup()
		{
			AddOption("CheckUpdatesOnStartup", false);
			AddOption("EnableMainFormSkin", false);
			AddOption("UseEncodingFileDialog", false);
		}
	}

	/// <summary>
	/// The window layout: which tool windows show at start (from the default layout resource, an
	/// XML list &lt;layout&gt;&lt;window name="..." visible="true|false" active="true" /&gt;&lt;/layout&gt;,
	/// when the program has one) and which one is active first.
	/// </summary>
	public class StudioUserSettingsController
	{
		private readonly List<Tuple<string, bool, bool>> layout = new List<Tuple<string, bool, bool>>();
		private bool loaded;

		public Assembly DefaultLayoutResourceAssembly { get; set; }

		public string DefaultLayoutResourceName { get; set; }

		private void EnsureLayout()
		{
			if (loaded)
			{
				return;
			}
			loaded = true;
			Stream stream = null;
			if (DefaultLayoutResourceAssembly != null && !string.IsNullOrEmpty(DefaultLayoutResourceName))
			{
				string name = DefaultLayoutResourceAssembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(DefaultLayoutResourceName, StringComparison.OrdinalIgnoreCase));
				stream = name == null ? null : DefaultLayoutResourceAssembly.GetManifestResourceStream(name);
			}
			if (stream == null)
			{
				return;
			}
			using (stream)
			{
				var document = new XmlDocument();
				document.Load(stream);
				foreach (XmlElement window in document.DocumentElement.SelectNodes("window"))
				{
					layout.Add(Tuple.Create(window.GetAttribute("name"), window.GetAttribute("visible") != "false", window.GetAttribute("active") == "true"));
				}
			}
		}

		/// <summary>
		/// Shows the tool windows the layout shows; the window the layout marks active (or the
		/// first shown) is returned for activation.
		/// </summary>
		public virtual IToolWindow GetInitialToolWindow()
		{
			EnsureLayout();
			IToolWindow initial = null;
			foreach (Tuple<string, bool, bool> entry in layout)
			{
				var window = ServiceManager.Windows.FindToolWindow(entry.Item1) as IStudioToolWindow;
				if (window == null)
				{
					continue;
				}
				window.Visibility = entry.Item2 ? WindowVisibility.Visible : WindowVisibility.Hidden;
				if (entry.Item2 && (initial == null || entry.Item3))
				{
					initial = window;
				}
			}
			return initial;
		}

		/// <summary>
		/// Hides every tool window, then shows those of the default layout. True when done.
		/// </summary>
		public virtual bool ResetWindowsLayout()
		{
			EnsureLayout();
			foreach (IToolWindow window in ServiceManager.Windows.ToolWindows)
			{
				var studioWindow = window as IStudioToolWindow;
				if (studioWindow != null)
				{
					studioWindow.Visibility = WindowVisibility.Hidden;
				}
			}
			foreach (Tuple<string, bool, bool> entry in layout.Where(e => e.Item2))
			{
				ServiceManager.Windows.FindToolWindow(entry.Item1)?.ShowNoActivate();
			}
			return true;
		}
	}

	/// <summary>
	/// The stand-alone Studio: the shell with a settings controller, a Start Page (when the
	/// "StartPage" feature is on) and the check-for-updates command.
	/// </summary>
	public class StudioShell : ShellBase
	{
		private StudioUserSettingsController settingsController;

		public StudioShell(StudioInitParameters parameters)
			: base(parameters)
		{
		}

		/// <summary>
		/// Makes a plain Studio shell and runs it with the arguments; returns the exit code.
		/// </summary>
		public static int Run(StudioInitParameters parameters, string[] args)
		{
			using (var shell = new StudioShell(parameters))
			{
				return shell.Start(args);
			}
		}

		public StudioUserSettingsController SettingsController
		{
			get
			{
				if (settingsController == null)
				{
					settingsController = CreateSettingsController();
				}
				return settingsController;
			}
		}

		protected virtual StudioUserSettingsController CreateSettingsController()
		{
			var parameters = InitParameters as StudioInitParameters;
			return new StudioUserSettingsController
			{
				DefaultLayoutResourceAssembly = parameters?.DefaultLayoutResourceAssembly,
				DefaultLayoutResourceName = parameters?.DefaultLayoutResourceName,
			};
		}

		protected override void RegisterShellToolWindows(IWindowService windows)
		{
			if (ServiceManager.Features.IsAvailable("StartPage"))
			{
				IStudioToolWindow startPage = windows.RegisterToolWindow(ShellToolWindows.StartPage, "StartPage", "Start Page", () => new StartPageControl(this));
				((ToolWindow)startPage).Tabbed = true;
			}
		}

		protected override void OnWindowsReady()
		{
			IToolWindow initial = SettingsController.GetInitialToolWindow();
			initial?.Activate();
		}

		protected override void ResetLayout()
		{
			SettingsController.ResetWindowsLayout();
		}

		public override void InitializeCommands()
		{
			base.InitializeCommands();
			ServiceManager.Commands.AddCommand("CheckUpdates", "Standard", "Help", "Check for Updates", "Look for a newer version", 12);
		}

		protected override void RegisterCommandHandlers()
		{
			base.RegisterCommandHandlers();
			RegisterCommandHandlers("CheckUpdates", "Standard", CheckUpdates_Exec, CheckUpdates_Update);
		}

		protected virtual void CheckUpdates_Exec(ICommand command, ref CommandStatus status, object parameter)
		{
			ServiceManager.Messages.ShowMessage(ServiceManager.MainWindow, "No update service is set up for this installation.");
		}

		protected virtual void CheckUpdates_Update(ICommand command, ref CommandStatus status, object parameter)
		{
			command.Visible = true;
			command.Enabled = true;
		}
	}

	/// <summary>
	/// The Start Page: the product's name, New and Open, and the recent files.
	/// </summary>
	internal sealed class StartPageControl : UserControl
	{
		private readonly ShellBase shell;
		private readonly FlowLayoutPanel panel;

		public StartPageControl(ShellBase shell)
		{
			this.shell = shell;
			Dock = DockStyle.Fill;
			BackColor = ServiceManager.VisualStyle.GetColor(SkinColors.FormTabActivePage);
			panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, Padding = new Padding(24) };
			Controls.Add(panel);
			Fill();
			VisibleChanged += (s, e) =>
			{
				if (Visible)
				{
					Fill();
				}
			};
		}

		private void Fill()
		{
			panel.SuspendLayout();
			panel.Controls.Clear();
			panel.Controls.Add(new Label
			{
				Text = shell.InitParameters.ApplicationName,
				AutoSize = true,
				Font = new Font(Font.FontFamily, 18f, FontStyle.Bold),
				ForeColor = ServiceManager.VisualStyle.GetColor(SkinColors.ProductBlue),
				Margin = new Padding(0, 0, 0, 16),
			});
			panel.Controls.Add(Header("Start"));
			foreach (ICommand command in ServiceManager.Commands.Commands.Where(c => c.Group == "Standard" && c.Name.StartsWith("New", StringComparison.Ordinal) && !string.IsNullOrEmpty(c.Text)))
			{
				ICommand target = command;
				panel.Controls.Add(Link(command.Text, () => ServiceManager.Commands.InvokeCommand(target, null)));
			}
			ICommand open = ServiceManager.Commands.FindCommand("Open", "Standard");
			if (open != null)
			{
				panel.Controls.Add(Link(open.Text, () => ServiceManager.Commands.InvokeCommand(open, null)));
			}
			string[] recent = ServiceManager.TryGetService<IRecentFilesService>()?.RecentFiles ?? new string[0];
			if (recent.Length > 0)
			{
				panel.Controls.Add(Header("Recent"));
				foreach (string file in recent)
				{
					string path = file;
					panel.Controls.Add(Link(Path.GetFileName(path) + "  (" + path + ")", () => shell.OpenFile(path, null)));
				}
			}
			panel.ResumeLayout();
		}

		private Label Header(string text)
		{
			return new Label { Text = text, AutoSize = true, Font = new Font(Font.FontFamily, 12f, FontStyle.Bold), Margin = new Padding(0, 12, 0, 6) };
		}

		private static LinkLabel Link(string text, Action action)
		{
			var link = new LinkLabel { Text = text, AutoSize = true, Margin = new Padding(8, 2, 0, 2) };
			link.LinkClicked += (s, e) =>
			{
				try
				{
					action();
				}
				catch (Exception ex)
				{
					ServiceManager.HandleException(link, ex);
				}
			};
			return link;
		}
	}
}
