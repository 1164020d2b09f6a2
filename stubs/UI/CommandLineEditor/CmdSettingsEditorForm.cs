// Stand-in for the maker's command-line settings editor dialog (Devart.SytaTor.Wizards): a Windows
// Forms dialog that lists a command's attributes (options) with a check box to switch each on and
// an editor for its value (text, a list, or text with a "..." dialog button), and shows the command
// text built from them as they change. It can copy the text or save it as a batch file.
// Controls are named so that a test can drive the form without showing it: "check_<key>",
// "value_<key>", "browse_<key>", "commandText". Without an interactive shell ShowDialog writes the
// command text to the message output instead of showing the dialog.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;

namespace Devart.SytaTor.Wizards
{
	public class CmdSettingsEditorForm : Form
	{
		private const int RowHeight = 28;

		private readonly IIocContainer container;
		private readonly int kind;
		private readonly Panel attributesPanel;
		private readonly TextBox commandText;
		private readonly Label errorLabel;
		private readonly Label commandLabel;
		private readonly List<AttributeRow> rows = new List<AttributeRow>();
		private readonly ToolTip toolTip = new ToolTip();
		private CmdEditorBuilder builder;
		private string helpKeyword;
		private bool refreshing;

		/// <param name="container">The container of the provider the command belongs to.</param>
		/// <param name="kind">A number the caller gives the kind of command by (3000 for the
		/// documentation); kept, but it does not change the dialog.</param>
		/// <param name="title">What the command does, shown in the caption.</param>
		public CmdSettingsEditorForm(IIocContainer container, int kind, string title)
		{
			this.container = container;
			this.kind = kind;

			Text = string.IsNullOrEmpty(title) ? "Command Line" : title + " - Command Line";
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(640, 560);
			MinimumSize = new Size(480, 420);
			KeyPreview = true;

			var header = new Label
			{
				Name = "header",
				Text = "Select the options of the command line and their values:",
				Dock = DockStyle.Top,
				Height = 28,
				TextAlign = ContentAlignment.MiddleLeft,
				Padding = new Padding(8, 0, 0, 0)
			};
			attributesPanel = new Panel { Name = "attributesPanel", Dock = DockStyle.Fill, AutoScroll = true, BorderStyle = BorderStyle.FixedSingle };

			var bottom = new Panel { Name = "bottomPanel", Dock = DockStyle.Bottom, Height = 200, Padding = new Padding(8) };
			commandLabel = new Label { Name = "commandLabel", Text = "Command line:", Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleLeft };
			commandText = new TextBox
			{
				Name = "commandText",
				Multiline = true,
				ReadOnly = true,
				WordWrap = true,
				ScrollBars = ScrollBars.Vertical,
				Dock = DockStyle.Fill,
				Font = new Font(FontFamily.GenericMonospace, 9f)
			};
			errorLabel = new Label { Name = "errorLabel", Dock = DockStyle.Bottom, Height = 20, ForeColor = Color.Firebrick, TextAlign = ContentAlignment.MiddleLeft };
			var buttons = new FlowLayoutPanel { Name = "buttonsPanel", Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(0, 6, 0, 0) };
			var closeButton = new Button { Name = "closeButton", Text = "Close", DialogResult = DialogResult.Cancel, Width = 90 };
			var saveButton = new Button { Name = "saveButton", Text = "Save...", Width = 90 };
			var copyButton = new Button { Name = "copyButton", Text = "Copy", Width = 90 };
			saveButton.Click += (sender, e) => SaveCommandFile();
			copyButton.Click += (sender, e) => CopyCommandText();
			buttons.Controls.Add(closeButton);
			buttons.Controls.Add(saveButton);
			buttons.Controls.Add(copyButton);
			bottom.Controls.Add(commandText);
			bottom.Controls.Add(commandLabel);
			bottom.Controls.Add(errorLabel);
			bottom.Controls.Add(buttons);

			Controls.Add(attributesPanel);
			Controls.Add(bottom);
			Controls.Add(header);
			CancelButton = closeButton;
		}

		/// <summary>
		/// Lists the builder's attributes and shows its command text.
		/// </summary>
		public void Initialize(CmdEditorBuilder builder)
		{
			Guard.ArgumentNotNull(builder, nameof(builder));
			this.builder = builder;
			attributesPanel.SuspendLayout();
			try
			{
				foreach (AttributeRow row in rows)
				{
					row.Detach();
				}
				rows.Clear();
				attributesPanel.Controls.Clear();
				int top = 4;
				foreach (CmdAttributeViewModel attribute in builder.BuildAttributes())
				{
					if (attribute == null || !attribute.IsVisible)
					{
						continue;
					}
					var row = new AttributeRow(this, attribute, top);
					rows.Add(row);
					top += RowHeight;
				}
			}
			finally
			{
				attributesPanel.ResumeLayout();
			}
			commandLabel.Text = "Command line (arguments of " + GetProgramFileName() + "):";
			RefreshAll(null);
		}

		/// <summary>
		/// Shows the dialog. Without an interactive shell (no main window: tests and tries) it is
		/// not shown: the command text goes to the message output, as the shell's messages do.
		/// </summary>
		public new DialogResult ShowDialog()
		{
			var messages = ServiceManager.Messages as MessageService;
			if (messages != null && !messages.Interactive)
			{
				messages.Output.WriteLine(commandText.Text);
				return DialogResult.Cancel;
			}
			return base.ShowDialog();
		}

		/// <summary>
		/// The help topic of the command (F1). No help system ships with the program, so F1 names
		/// the topic.
		/// </summary>
		public void SetHelpKeyword(string keyword)
		{
			helpKeyword = keyword;
		}

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if (!string.IsNullOrEmpty(helpKeyword))
			{
				hevent.Handled = true;
				MessageBox.Show(this, "Help topic: " + helpKeyword, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			base.OnHelpRequested(hevent);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (AttributeRow row in rows)
				{
					row.Detach();
				}
				rows.Clear();
				toolTip.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Brings every row and the command text up to date with the model; the row being edited
		/// keeps its text as typed.
		/// </summary>
		private void RefreshAll(AttributeRow source)
		{
			if (refreshing)
			{
				return;
			}
			refreshing = true;
			try
			{
				foreach (AttributeRow row in rows)
				{
					row.Update(row != source);
				}
				try
				{
					commandText.Text = builder == null ? string.Empty : builder.GetCmdText();
					errorLabel.Text = string.Empty;
				}
				catch (Exception ex)
				{
					commandText.Text = string.Empty;
					errorLabel.Text = ex.Message;
				}
			}
			finally
			{
				refreshing = false;
			}
		}

		private void CopyCommandText()
		{
			if (string.IsNullOrEmpty(commandText.Text))
			{
				return;
			}
			try
			{
				Clipboard.SetText(GetProgramCall() + " " + commandText.Text);
			}
			catch (Exception ex)
			{
				errorLabel.Text = ex.Message;
			}
		}

		/// <summary>
		/// Saves a batch file that runs the program with the command text.
		/// </summary>
		private void SaveCommandFile()
		{
			using (var dialog = new SaveFileDialog())
			{
				string name = builder != null ? builder.Model.GetGeneratorType() : null;
				dialog.FileName = (string.IsNullOrEmpty(name) ? "command" : name) + ".bat";
				dialog.Filter = "Batch files (*.bat)|*.bat|All files (*.*)|*.*";
				if (dialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				File.WriteAllText(dialog.FileName, GetProgramCall() + " " + commandText.Text + Environment.NewLine, Encoding.Default);
			}
		}

		private static string GetProgramPath()
		{
			Assembly entry = Assembly.GetEntryAssembly();
			return entry != null ? entry.Location : Application.ExecutablePath;
		}

		private static string GetProgramFileName()
		{
			return Path.GetFileName(GetProgramPath());
		}

		private static string GetProgramCall()
		{
			return "\"" + GetProgramPath() + "\"";
		}

		/// <summary>
		/// The controls of one attribute: a check box with its name and, when it has a value, a
		/// text box or a list, and a "..." button for a dialog value.
		/// </summary>
		private sealed class AttributeRow
		{
			private readonly CmdSettingsEditorForm form;
			private readonly CmdAttributeViewModel attribute;
			private readonly CheckBox check;
			private readonly TextBox text;
			private readonly ComboBox list;
			private readonly Button browse;

			public AttributeRow(CmdSettingsEditorForm form, CmdAttributeViewModel attribute, int top)
			{
				this.form = form;
				this.attribute = attribute;
				Panel panel = form.attributesPanel;
				int width = Math.Max(panel.ClientSize.Width, 460);
				int indent = attribute.Parent != null ? 20 : 0;

				check = new CheckBox
				{
					Name = "check_" + attribute.Key,
					Text = attribute.Name,
					Location = new Point(8 + indent, top + 4),
					Size = new Size(190 - indent, 20),
					AutoEllipsis = true
				};
				form.toolTip.SetToolTip(check, "/" + attribute.Key);
				check.CheckedChanged += OnCheckedChanged;
				panel.Controls.Add(check);

				CmdAttributeValueViewModel value = attribute.ValueViewModel;
				if (value is CmdAttributeEnumerableValueViewModel)
				{
					list = new ComboBox
					{
						Name = "value_" + attribute.Key,
						DropDownStyle = ComboBoxStyle.DropDownList,
						Location = new Point(204, top + 2),
						Size = new Size(width - 220, 22),
						Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top
					};
					foreach (SourceItem item in ((CmdAttributeEnumerableValueViewModel)value).Source)
					{
						list.Items.Add(item);
					}
					list.SelectedIndexChanged += OnListChanged;
					panel.Controls.Add(list);
				}
				else if (value != null)
				{
					bool dialog = value is CmdAttributeDialogValueViewModel;
					text = new TextBox
					{
						Name = "value_" + attribute.Key,
						Location = new Point(204, top + 2),
						Size = new Size(width - 220 - (dialog ? 34 : 0), 22),
						Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top,
						ReadOnly = value.IsReadOnly,
						UseSystemPasswordChar = value.IsSecret
					};
					text.TextChanged += OnTextChanged;
					panel.Controls.Add(text);
					if (dialog)
					{
						browse = new Button
						{
							Name = "browse_" + attribute.Key,
							Text = "...",
							Location = new Point(width - 46, top + 1),
							Size = new Size(30, 24),
							Anchor = AnchorStyles.Right | AnchorStyles.Top
						};
						browse.Click += OnBrowse;
						panel.Controls.Add(browse);
					}
				}
			}

			/// <summary>
			/// Shows the attribute's state, and its value too when updateValue.
			/// </summary>
			public void Update(bool updateValue)
			{
				check.Checked = attribute.IsEnabled;
				check.Enabled = attribute.CanChange;
				bool on = attribute.IsEnabled;
				CmdAttributeValueViewModel value = attribute.ValueViewModel;
				if (list != null)
				{
					list.Enabled = on;
					if (updateValue)
					{
						list.SelectedItem = ((CmdAttributeEnumerableValueViewModel)value).SelectedItem;
					}
				}
				if (text != null)
				{
					text.Enabled = on;
					if (updateValue)
					{
						string current = value.Text;
						if (text.Text != current)
						{
							text.Text = current;
						}
					}
				}
				if (browse != null)
				{
					browse.Enabled = on;
				}
			}

			public void Detach()
			{
				check.CheckedChanged -= OnCheckedChanged;
				if (list != null)
				{
					list.SelectedIndexChanged -= OnListChanged;
				}
				if (text != null)
				{
					text.TextChanged -= OnTextChanged;
				}
				if (browse != null)
				{
					browse.Click -= OnBrowse;
				}
			}

			private void OnCheckedChanged(object sender, EventArgs e)
			{
				if (form.refreshing)
				{
					return;
				}
				attribute.IsEnabled = check.Checked;
				form.RefreshAll(null);
			}

			private void OnListChanged(object sender, EventArgs e)
			{
				if (form.refreshing || list.SelectedItem == null)
				{
					return;
				}
				Apply(() => ((CmdAttributeEnumerableValueViewModel)attribute.ValueViewModel).SelectedItem = (SourceItem)list.SelectedItem, null);
			}

			private void OnTextChanged(object sender, EventArgs e)
			{
				if (form.refreshing)
				{
					return;
				}
				Apply(() => attribute.ValueViewModel.Text = text.Text, this);
			}

			private void OnBrowse(object sender, EventArgs e)
			{
				bool picked = false;
				Apply(() => picked = ((CmdAttributeDialogValueViewModel)attribute.ValueViewModel).ShowDialog(), null);
				if (picked && !attribute.IsEnabled && attribute.CanChange)
				{
					attribute.IsEnabled = true;
					form.RefreshAll(null);
				}
			}

			/// <summary>
			/// Writes a value through the converter and refreshes the dialog; a converter that
			/// refuses the value shows its message.
			/// </summary>
			private void Apply(Action write, AttributeRow source)
			{
				try
				{
					write();
				}
				catch (Exception ex) when (ex is InvalidCastException || ex is ArgumentException || ex is InvalidOperationException || ex is NullReferenceException)
				{
					form.errorLabel.Text = ex.Message;
					return;
				}
				form.RefreshAll(source);
			}
		}
	}
}
