/*
 * Option view models that edit a shared GenerationOptions: a general one for the timestamp and
 * open-after-generation flags, a folder-based one for HTML output, and a Markdown variant of it.
 * Each flag property writes through to the shared options at once. The output folder stays local
 * until ApplyOptions stores it.
 */
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.Model;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Documenter.Html
{
	internal class GenerationOptionsViewModel : ViewModelBase
	{
		private readonly GenerationOptions options;

		public GenerationOptionsViewModel(GenerationOptions options)
		{
			this.options = options;
		}

		public bool AppendTimestamp
		{
			get
			{
				return options.AppendTimestamp;
			}
			set
			{
				if (options.AppendTimestamp != value)
				{
					options.AppendTimestamp = value;
					OnPropertyChanged(nameof(AppendTimestamp));
				}
			}
		}

		public bool OpenAfterGeneration
		{
			get
			{
				return options.OpenAfterGeneration;
			}
			set
			{
				if (options.OpenAfterGeneration != value)
				{
					options.OpenAfterGeneration = value;
					OnPropertyChanged(nameof(OpenAfterGeneration));
				}
			}
		}

		public void RefreshOptions()
		{
			// Writes each flag back onto the options unchanged. ApplyOptions calls this after the
			// file name and format are stored.
			options.AppendTimestamp = options.AppendTimestamp;
			options.OpenAfterGeneration = options.OpenAfterGeneration;
		}
	}

	internal class MarkdownOptionsViewModel : DirectoryOptionsViewModel
	{
		public MarkdownOptionsViewModel(DocumenterDocument project, GenerationOptions options)
			: base(project, options)
		{
		}

		public override void ApplyOptions()
		{
			// The base call sets the format to HTML, so Markdown must be set after it.
			base.ApplyOptions();
			options.FileFormat = FileFormat.Markdown;
		}
	}

	internal class DirectoryOptionsViewModel : ViewModelBase
	{
		protected readonly GenerationOptions options;
		private string _directory;
		private GenerationOptionsViewModel _generationOptions;

		public DirectoryOptionsViewModel(DocumenterDocument project, GenerationOptions options)
		{
			this.options = options;
			_generationOptions = new GenerationOptionsViewModel(options);

			string defaultPath = System.IO.Path.Combine(SytaTorUtils.GetFeatureDefaultPath("Documenter"),
					System.IO.Path.GetFileNameWithoutExtension(project.FileName));
			// A stored name that is empty, invalid or lacks a directory part, such as
			// "Report.pdf", falls back to a default folder under the Documenter feature path,
			// named after the project file.
			if (string.IsNullOrEmpty(options.FileName) || !IsPathValid(options.FileName))
			{
				Directory = defaultPath;
				return;
			}

			if (options.FileFormat == FileFormat.Html || options.FileFormat == FileFormat.Markdown)
			{
				Directory = options.FileName;
			}
			else
			{
				// A name of any other format, such as PDF, loses its extension and becomes a
				// folder beside it: "C:\Docs\Report.pdf" gives "C:\Docs\Report".
				string parentDir = System.IO.Path.GetDirectoryName(options.FileName);
				Directory = System.IO.Path.Combine(parentDir, System.IO.Path.GetFileNameWithoutExtension(options.FileName));
			}
		}

		public GenerationOptionsViewModel GetGenerationOptionsViewModel()
		{
			return _generationOptions;
		}

		public string Directory
		{
			get
			{
				return _directory;
			}
			set
			{
				if (_directory != value)
				{
					_directory = value;
					OnPropertyChanged(nameof(Directory));
				}
			}
		}

		public virtual void ApplyOptions()
		{
			// The trimmed folder becomes the output name, and the format is set to HTML.
			options.FileName = _directory.Trim();
			options.FileFormat = FileFormat.Html;
			GetGenerationOptionsViewModel().RefreshOptions();
		}

		private bool IsPathValid(string path)
		{
			if (!FileUtils.IsFileOrFolderPathValid(path))
				return false;

			return !string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(options.FileName));
		}
	}
}
