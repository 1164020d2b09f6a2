/*
 * Edits the PDF output settings on the shared GenerationOptions. The file name is kept without an
 * extension while editing and gains ".pdf" when ApplyPdfOptions stores it with the PDF format. The
 * page setup command reads margins, paper kind and orientation from the options' PDF format
 * settings and shows them in a page setup form. It writes them back only when the form is
 * accepted.
 */
using System.Windows.Forms;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.Model;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using DevExpress.XtraPrinting;

using System.Drawing.Printing;
using System.Linq;
using System;

namespace Documenter.Html
{
	internal class PdfOptionsViewModel : ViewModelBase
	{
		private readonly GenerationOptions options;
		private string defaultPath;
		private string _fileName;
		private GenerationOptionsViewModel _generationOptions;
		private ICommand pageSetupCommand;

		public PdfOptionsViewModel(DocumenterDocument project, GenerationOptions options)
		{
			this.options = options;
			_generationOptions = new GenerationOptionsViewModel(options);

			string defaultPath = System.IO.Path.Combine(SytaTorUtils.GetFeatureDefaultPath("Documenter"),
					System.IO.Path.GetFileNameWithoutExtension(project.FileName));
			this.defaultPath = defaultPath;
			// Picks the starting name. An empty or invalid stored name uses the default path, and
			// a stored PDF name drops its extension. A stored name starting with the default path
			// also resets to the default. Any other stored name is treated as a folder and gets
			// the project name appended, e.g. "D:\Out" with project file Sales gives
			// "D:\Out\Sales".
			if (string.IsNullOrEmpty(options.FileName) || !FileUtils.IsFileOrFolderPathValid(options.FileName))
				FileName = this.defaultPath;
			else if (options.FileFormat == FileFormat.Pdf)
				FileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(options.FileName),
																   System.IO.Path.GetFileNameWithoutExtension(options.FileName));
			else if (options.FileName.StartsWith(defaultPath))
				FileName = this.defaultPath;
			else
				FileName = System.IO.Path.Combine(options.FileName, System.IO.Path.GetFileNameWithoutExtension(project.FileName));

			pageSetupCommand = new PageSetupCommand(options);
		}

		public GenerationOptionsViewModel GetGenerationOptionsViewModel()
		{
			return _generationOptions;
		}

		public string FileName
		{
			get
			{
				return _fileName;
			}
			set
			{
				if (_fileName != value)
				{
					_fileName = value;
					OnPropertyChanged(nameof(FileName));
				}
			}
		}

		public ICommand GetPageSetupCommand()
		{
			return pageSetupCommand;
		}

		public void ApplyPdfOptions()
		{
			options.FileFormat = FileFormat.Pdf;
			// ChangeExtension replaces any existing extension, so "D:\Out\Sales" becomes
			// "D:\Out\Sales.pdf".
			options.FileName = System.IO.Path.ChangeExtension(_fileName.Trim(), ".pdf");
			GetGenerationOptionsViewModel().RefreshOptions();
		}

		private class PageSetupCommand : ICommand
		{
			private readonly GenerationOptions _options;

			public PageSetupCommand(GenerationOptions options)
			{
				_options = options;
			}

			public event EventHandler CanExecuteChanged;

			public bool CanExecute(object parameter)
			{
				return true;
			}

			public void Execute(object parameter)
			{
				// The stored format options must be PDF export options, otherwise this cast
				// throws.
				PdfExportOptions formatOptions = (PdfExportOptions)_options.FormatOptions;

				PageSetupForm form = new PageSetupForm();
				form.SetMargins(formatOptions.GetMargins());

				// Working on a clone keeps the shared default page settings unchanged.
				PageSettings settings = (PageSettings)PageSettingsHelper.DefaultPageSettings.Clone();
				var paperSize = !settings.PrinterSettings.IsValid ? null : settings.PrinterSettings.PaperSizes.Cast<PaperSize>()
															 .FirstOrDefault(p => p.Kind == formatOptions.GetPaperKind());
				// Without a printer, or if the installed printer has no paper of the stored kind, its
				// default paper size is kept.
				if (paperSize != null)
					settings.PaperSize = paperSize;

				settings.Landscape = formatOptions.GetLandscape();
				// Without a printer (Mono) page settings cannot be read back: the form shows the
				// stored paper and orientation.
				if (settings.PrinterSettings.IsValid)
					form.SetPageSettings(settings);
				else
					form.SetPaper(formatOptions.GetPaperKind(), formatOptions.GetLandscape());
				// Cancelling the form leaves the stored margins and page size untouched.
				if (form.ShowDialog(ServiceManager.Windows.DialogOwner) == DialogResult.OK)
				{
					formatOptions.SetMargins(form.GetMargins());
					formatOptions.SetPageSize(form.GetPaperKind(), form.GetLandscape());
				}
			}
		}
	}
}
