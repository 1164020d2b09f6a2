// Stand-in for the maker's Studio shell main window (Devart.Shell.UI): Windows Forms menus built
// from the registered commands, document windows as tabs, tool windows below (or among the
// documents when tabbed), a status bar, and the options dialog.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell.Common.OptionGroup;

namespace Devart.Shell.UI
{
	public class MainForm : Form, IWindowHost
	{
		private static readonly string[] CategoryOrder = { "File", "Edit", "View", "Project", "Database", "Tools", "Window", "Help" };

		private readonly ShellBase shell;
		private readonly MenuStrip menu;
		private readonly TabControl documentTabs;
		private readonly TabControl toolTabs;
		private readonly SplitContainer split;
		private readonly ToolStripStatusLabel status;
		private readonly Timer restoreTimer;
		private bool syncingTabs;

		public MainForm(ShellBase shell)
		{
			this.shell = shell;
			Size = new Size(1100, 750);
			StartPosition = FormStartPosition.CenterScreen;
			BackColor = ServiceManager.VisualStyle.GetColor(SkinColors.MainWindowBg);
			Icon icon = null;
			try
			{
				icon = shell.ProductInfo?.Icon;
			}
			catch (Exception)
			{
			}
			if (icon != null)
			{
				Icon = icon;
			}

			menu = new MenuStrip { Dock = DockStyle.Top };
			documentTabs = new TabControl { Dock = DockStyle.Fill };
			toolTabs = new TabControl { Dock = DockStyle.Fill };
			split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
			split.Panel1.Controls.Add(documentTabs);
			split.Panel2.Controls.Add(toolTabs);
			split.Panel2Collapsed = true;
			var statusStrip = new StatusStrip();
			status = new ToolStripStatusLabel { Text = "Ready", Spring = true, TextAlign = ContentAlignment.MiddleLeft };
			statusStrip.Items.Add(status);

			Controls.Add(split);
			Controls.Add(statusStrip);
			Controls.Add(menu);
			MainMenuStrip = menu;

			documentTabs.SelectedIndexChanged += (s, e) => ActivateSelected(documentTabs);
			toolTabs.SelectedIndexChanged += (s, e) => ActivateSelected(toolTabs);
			documentTabs.MouseUp += DocumentTabs_MouseUp;

			restoreTimer = new Timer { Interval = 60000 };
			restoreTimer.Tick += (s, e) => SaveRestoreCopies();
			restoreTimer.Start();
		}

		public MenuStrip CommandMenu
		{
			get { return menu; }
		}

		public TabControl DocumentTabs
		{
			get { return documentTabs; }
		}

		public TabControl ToolTabs
		{
			get { return toolTabs; }
		}

		public void ShowStatus(string text)
		{
			status.Text = text;
		}

		private void SaveRestoreCopies()
		{
			try
			{
				IOptionGroup group = ServiceManager.Options.GetOptionGroup("RestoreDocuments");
				if (group != null && group.IsOptionSupported("AutoSaveInterval"))
				{
					int seconds = Convert.ToInt32(group.GetValue("AutoSaveInterval"), CultureInfo.InvariantCulture);
					restoreTimer.Interval = Math.Max(5, seconds) * 1000;
				}
				shell.SaveRestoreCopies();
			}
			catch (Exception ex)
			{
				ServiceManager.TraceException(this, ex);
			}
		}

		/// <summary>
		/// One menu per command category (File first, Help last), holding the commands that have a
		/// text, in the order they were added; Exit ends the File menu.
		/// </summary>
		public void BuildMenus()
		{
			menu.Items.Clear();
			IList<ICommand> commands = ServiceManager.Commands.Commands.Where(c => !string.IsNullOrEmpty(c.Text) && !string.IsNullOrEmpty(c.Category)).ToList();
			List<string> categories = commands.Select(c => c.Category).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
			if (!categories.Contains("File", StringComparer.OrdinalIgnoreCase))
			{
				categories.Insert(0, "File");
			}
			categories = categories
				.OrderBy(c =>
				{
					int index = Array.FindIndex(CategoryOrder, o => string.Equals(o, c, StringComparison.OrdinalIgnoreCase));
					return index < 0 ? 45 : index * 10;
				})
				.ThenBy(c => categories.IndexOf(c))
				.ToList();
			foreach (string category in categories)
			{
				var top = new ToolStripMenuItem(category) { Name = "menu" + category };
				foreach (ICommand command in commands.Where(c => string.Equals(c.Category, category, StringComparison.OrdinalIgnoreCase)))
				{
					ICommand target = command;
					var item = new ToolStripMenuItem(command.Text) { Tag = command, ToolTipText = command.ToolTip, Name = command.Group + "." + command.Name };
					item.Click += (s, e) => Invoke(target);
					top.DropDownItems.Add(item);
				}
				if (string.Equals(category, "File", StringComparison.OrdinalIgnoreCase))
				{
					if (top.DropDownItems.Count > 0)
					{
						top.DropDownItems.Add(new ToolStripSeparator());
					}
					var exit = new ToolStripMenuItem("Exit") { Name = "Exit" };
					exit.Click += (s, e) => Close();
					top.DropDownItems.Add(exit);
				}
				top.DropDownOpening += (s, e) => UpdateItems(top);
				menu.Items.Add(top);
			}
		}

		/// <summary>
		/// Asks the command service for the state of each command of a menu.
		/// </summary>
		public void UpdateItems(ToolStripMenuItem top)
		{
			foreach (ToolStripItem item in top.DropDownItems)
			{
				var command = item.Tag as ICommand;
				if (command == null)
				{
					continue;
				}
				try
				{
					ServiceManager.Commands.UpdateCommand(command, null);
				}
				catch (Exception ex)
				{
					ServiceManager.TraceException(this, ex);
					command.Enabled = false;
				}
				item.Visible = command.Visible;
				item.Enabled = command.Enabled;
				item.Text = command.Text;
			}
		}

		private void Invoke(ICommand command)
		{
			try
			{
				ServiceManager.Commands.InvokeCommand(command, null);
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
			}
		}

		private void ActivateSelected(TabControl tabs)
		{
			if (syncingTabs || tabs.SelectedTab == null)
			{
				return;
			}
			var window = tabs.SelectedTab.Tag as IWindow;
			window?.Activate();
		}

		private void DocumentTabs_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Middle && e.Button != MouseButtons.Right)
			{
				return;
			}
			for (int i = 0; i < documentTabs.TabCount; i++)
			{
				if (documentTabs.GetTabRect(i).Contains(e.Location))
				{
					var window = documentTabs.TabPages[i].Tag as DocumentWindow;
					if (window != null)
					{
						window.Close();
					}
					else
					{
						(documentTabs.TabPages[i].Tag as ToolWindow)?.Hide();
					}
					return;
				}
			}
		}

		private static TabPage FindPage(TabControl tabs, object window)
		{
			return tabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Tag == window);
		}

		/// <summary>
		/// A new page of the window (its Tag) that shows the window's content.
		/// </summary>
		private static TabPage AddPage(TabControl tabs, object window, string caption, Control content)
		{
			var page = new TabPage(caption) { Tag = window };
			if (content != null)
			{
				content.Dock = DockStyle.Fill;
				page.Controls.Add(content);
			}
			tabs.TabPages.Add(page);
			return page;
		}

		private void Select(TabControl tabs, TabPage page)
		{
			syncingTabs = true;
			try
			{
				tabs.SelectedTab = page;
			}
			finally
			{
				syncingTabs = false;
			}
		}

		public void ShowToolWindow(ToolWindow window, bool activate)
		{
			TabControl tabs = window.Tabbed ? documentTabs : toolTabs;
			TabControl other = window.Tabbed ? toolTabs : documentTabs;
			TabPage stale = FindPage(other, window);
			if (stale != null)
			{
				other.TabPages.Remove(stale);
			}
			TabPage page = FindPage(tabs, window) ?? AddPage(tabs, window, window.Caption, window.Content);
			if (tabs == toolTabs && split.Panel2Collapsed)
			{
				split.Panel2Collapsed = false;
				split.SplitterDistance = Math.Max(50, (int)(split.Height * 0.7));
			}
			if (activate || tabs.TabCount == 1)
			{
				Select(tabs, page);
			}
		}

		public void HideToolWindow(ToolWindow window)
		{
			foreach (TabControl tabs in new[] { documentTabs, toolTabs })
			{
				TabPage page = FindPage(tabs, window);
				if (page != null)
				{
					page.Controls.Clear();
					tabs.TabPages.Remove(page);
				}
			}
			split.Panel2Collapsed = toolTabs.TabCount == 0;
		}

		public void ShowDocumentWindow(DocumentWindow window, bool activate)
		{
			TabPage page = FindPage(documentTabs, window) ?? AddPage(documentTabs, window, window.Caption, window.Content);
			if (activate)
			{
				Select(documentTabs, page);
			}
		}

		public void CloseDocumentWindow(DocumentWindow window)
		{
			TabPage page = FindPage(documentTabs, window);
			if (page != null)
			{
				page.Controls.Clear();
				documentTabs.TabPages.Remove(page);
				page.Dispose();
			}
		}

		public void UpdateDocumentWindow(DocumentWindow window)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action(() => UpdateDocumentWindow(window)));
				return;
			}
			TabPage page = FindPage(documentTabs, window);
			if (page != null)
			{
				page.Text = window.Caption;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				restoreTimer.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Tools / Options: the option groups and the option pages on the left, a group's options (name
	/// and value) or the page on the right; a group's controller decides what shows, is enabled and
	/// how a value is set.
	/// </summary>
	public class OptionsForm : Form
	{
		private readonly ListBox groups;
		private readonly DataGridView grid;
		private readonly List<string> refresh = new List<string>();
		private readonly Dictionary<OptionPageInfo, Control> pages = new Dictionary<OptionPageInfo, Control>();

		public OptionsForm()
		{
			Text = "Options";
			Size = new Size(760, 480);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			groups = new ListBox { Dock = DockStyle.Left, Width = 200, DisplayMember = "Name" };
			grid = new DataGridView
			{
				Dock = DockStyle.Fill,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				RowHeadersVisible = false,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
			};
			grid.Columns.Add("Name", "Option");
			grid.Columns.Add("Value", "Value");
			grid.Columns[0].ReadOnly = true;
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
			var close = new Button { Text = "Close", DialogResult = DialogResult.OK };
			buttons.Controls.Add(close);
			Controls.Add(grid);
			Controls.Add(groups);
			Controls.Add(buttons);
			AcceptButton = close;
			foreach (IOptionGroup group in ServiceManager.Options.Groups.OrderBy(g => g.Name))
			{
				groups.Items.Add(group);
			}
			foreach (OptionPageInfo page in (ServiceManager.Options as OptionService)?.Pages ?? new List<OptionPageInfo>())
			{
				groups.Items.Add(page);
			}
			groups.SelectedIndexChanged += (s, e) => Fill();
			grid.CellEndEdit += Grid_CellEndEdit;
			if (groups.Items.Count > 0)
			{
				groups.SelectedIndex = 0;
			}
		}

		private IOptionGroup Group
		{
			get { return groups.SelectedItem as IOptionGroup; }
		}

		/// <summary>
		/// Shows the selected page's control (made once) in place of the grid, or the grid.
		/// </summary>
		private void ShowPage(OptionPageInfo info)
		{
			foreach (Control control in pages.Values)
			{
				control.Visible = false;
			}
			grid.Visible = info == null;
			if (info == null)
			{
				return;
			}
			Control page;
			if (!pages.TryGetValue(info, out page))
			{
				try
				{
					page = info.CreatePage();
				}
				catch (Exception ex)
				{
					ServiceManager.Messages.ShowError(this, ex);
					page = new Label { Text = info.Name };
				}
				page.Dock = DockStyle.Fill;
				pages[info] = page;
				Controls.Add(page);
				page.BringToFront();
			}
			page.Visible = true;
		}

		private void Fill()
		{
			grid.Rows.Clear();
			ShowPage(groups.SelectedItem as OptionPageInfo);
			IOptionGroup group = Group;
			if (group == null)
			{
				return;
			}
			IOptionGroupController controller = OptionService.GetController(group);
			foreach (string name in group.OptionNames)
			{
				if (controller != null && !controller.IsVisible(null, group, name))
				{
					continue;
				}
				string caption = controller?.GetName(null, group, name) ?? Caption(group, name);
				object value = controller != null ? controller.GetValue(null, group, name) : group.GetValue(name);
				string text = controller?.GetDisplayText(null, group, name) ?? ValueText(value);
				int row = grid.Rows.Add(caption, text);
				grid.Rows[row].Tag = name;
				grid.Rows[row].ReadOnly = controller != null && !controller.IsEnabled(null, group, name);
			}
		}

		private static string Caption(IOptionGroup group, string name)
		{
			var baseGroup = group as OptionGroupBase;
			System.Reflection.MemberInfo member = baseGroup?.GetOptionMember(name);
			var attribute = member == null ? null : (StringResourceAttribute)Attribute.GetCustomAttribute(member, typeof(StringResourceAttribute));
			return attribute?.GetText() ?? name;
		}

		private static string ValueText(object value)
		{
			return value == null ? string.Empty : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
		}

		private void Grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			IOptionGroup group = Group;
			string name = grid.Rows[e.RowIndex].Tag as string;
			if (group == null || name == null)
			{
				return;
			}
			string text = Convert.ToString(grid.Rows[e.RowIndex].Cells[1].Value, CultureInfo.InvariantCulture);
			try
			{
				object current = group.GetValue(name);
				object value = current == null ? text : OptionGroupBase.Convert(text, current.GetType());
				IOptionGroupController controller = OptionService.GetController(group);
				refresh.Clear();
				if (controller == null)
				{
					group.SetValue(name, value);
				}
				else if (controller.OnValueChanging(null, group, name, value, refresh))
				{
					controller.SetValue(null, group, name, value, refresh);
				}
				(ServiceManager.Options as OptionService)?.Save();
			}
			catch (Exception ex)
			{
				ServiceManager.Messages.ShowError(this, ex);
			}
			BeginInvoke(new Action(Fill));
		}
	}
}
