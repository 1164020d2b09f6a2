using System;
using System.Windows.Forms;
using Devart.SytaTor.Documenter;

namespace Documenter.Html
{
	/// <summary>
	/// The documentation generation dialog: the output format, where the output goes, the
	/// generation options, the PDF page setup and the command-line editor.
	/// </summary>
	internal class DocumenterOptionsDialog : Form
	{
		private DocumenterOptionsViewModel viewModel;
		private readonly ComboBox formatBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
		private readonly TextBox pathBox = new TextBox { Width = 380 };
		private readonly CheckBox timestampBox = new CheckBox { Text = "Append timestamp", AutoSize = true };
		private readonly CheckBox openBox = new CheckBox { Text = "Open after generation", AutoSize = true };
		private readonly Button pageSetupButton = new Button { Text = "Page Setup...", AutoSize = true };

		public DocumenterOptionsDialog()
		{
			Text = "Generate Documentation";
			Width = 520;
			Height = 260;
			StartPosition = FormStartPosition.CenterParent;
			// Html and any format not listed fall to the default branch in the switches below,
			// which uses the directory options.
			formatBox.Items.AddRange(new object[] { FileFormat.Html, FileFormat.Pdf, FileFormat.Markdown });
			var generateButton = new Button { Text = "Generate", AutoSize = true };
			var commandLineButton = new Button { Text = "Save Command Line...", AutoSize = true };
			var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
			var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(8) };
			layout.Controls.AddRange(new Control[] { new Label { Text = "Format:", AutoSize = true }, formatBox, new Label { Text = "Output:", AutoSize = true }, pathBox, timestampBox, openBox, pageSetupButton });
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
			buttons.Controls.AddRange(new Control[] { cancelButton, generateButton, commandLineButton });
			Controls.Add(layout);
			Controls.Add(buttons);
			CancelButton = cancelButton;
			// SetViewModel must be called before the checkboxes or buttons are used. Only the
			// format and path handlers check for a null view model.
			formatBox.SelectedIndexChanged += (s, e) => OnFormatChanged();
			pathBox.TextChanged += (s, e) => ApplyPath();
			timestampBox.CheckedChanged += (s, e) => GetOptions().AppendTimestamp = timestampBox.Checked;
			openBox.CheckedChanged += (s, e) => GetOptions().OpenAfterGeneration = openBox.Checked;
			pageSetupButton.Click += (s, e) => viewModel.GetPdfOptions().GetPageSetupCommand().Execute(null);
			commandLineButton.Click += (s, e) => Run(viewModel.GetCommandLineCommand());
			generateButton.Click += (s, e) =>
			{
				// The dialog closes with OK only when the generate command could run. Otherwise it
				// stays open.
				if (Run(viewModel.GetGenerateCommand()))
				{
					DialogResult = DialogResult.OK;
				}
			};
		}

		/// <summary>
		/// Sets the options the dialog edits.
		/// </summary>
		public void SetViewModel(DocumenterOptionsViewModel value)
		{
			viewModel = value;
			// Selecting the item that is already selected raises no change event, so
			// OnFormatChanged is also called directly. When the event does fire, it runs twice
			// with the same result.
			formatBox.SelectedItem = value.SelectedFormat;
			OnFormatChanged();
		}

		/// <summary>
		/// The options the dialog edits.
		/// </summary>
		public DocumenterOptionsViewModel GetViewModel()
		{
			return viewModel;
		}

		private static bool Run(System.Windows.Input.ICommand command)
		{
			// True means Execute was called, not that it succeeded. When CanExecute is false,
			// nothing runs.
			if (!command.CanExecute(null))
			{
				return false;
			}
			command.Execute(null);
			return true;
		}

		private GenerationOptionsViewModel GetOptions()
		{
			switch (viewModel.SelectedFormat)
			{
				case FileFormat.Pdf: return viewModel.GetPdfOptions().GetGenerationOptionsViewModel();
				case FileFormat.Markdown: return viewModel.GetMarkdownOptions().GetGenerationOptionsViewModel();
				default: return viewModel.GetDirectoryOptions().GetGenerationOptionsViewModel();
			}
		}

		private void OnFormatChanged()
		{
			if (viewModel == null || formatBox.SelectedItem == null)
			{
				return;
			}
			// The format is stored before the path box is set. Setting Text raises TextChanged,
			// and ApplyPath writes the text back to the options of the selected format.
			viewModel.SelectedFormat = (FileFormat)formatBox.SelectedItem;
			switch (viewModel.SelectedFormat)
			{
				case FileFormat.Pdf: pathBox.Text = viewModel.GetPdfOptions().FileName; break;
				case FileFormat.Markdown: pathBox.Text = viewModel.GetMarkdownOptions().Directory; break;
				default: pathBox.Text = viewModel.GetDirectoryOptions().Directory; break;
			}
			// Setting Checked raises CheckedChanged, which writes the same value back to these
			// options.
			timestampBox.Checked = GetOptions().AppendTimestamp;
			openBox.Checked = GetOptions().OpenAfterGeneration;
			// Page setup applies only to PDF output.
			pageSetupButton.Enabled = viewModel.SelectedFormat == FileFormat.Pdf;
		}

		private void ApplyPath()
		{
			if (viewModel == null)
			{
				return;
			}
			switch (viewModel.SelectedFormat)
			{
				case FileFormat.Pdf: viewModel.GetPdfOptions().FileName = pathBox.Text; break;
				case FileFormat.Markdown: viewModel.GetMarkdownOptions().Directory = pathBox.Text; break;
				default: viewModel.GetDirectoryOptions().Directory = pathBox.Text; break;
			}
		}
	}
}
