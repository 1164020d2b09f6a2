/*
 * Backs the documentation generation options dialog. One working GenerationOptions object, built
 * from the document's, is shared by the HTML, PDF and Markdown option view models, so edits stay
 * off the document until the generate command runs. That command's can-execute check validates the
 * selected format's target path and may ask before overwriting. Its execute step applies that
 * format's settings and copies the working options onto the document. A second command opens a
 * command-line editor filled from the document and the dialog's current, unsaved values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.CommadLineSettingsEditor;
using Devart.SytaTor.Documenter.ConsoleMode;
using Devart.SytaTor.Documenter.Model;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Wizards;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Documenter.Html
{
	internal class DocumenterOptionsViewModel : ViewModelBase
	{
		private readonly DocumenterDocument document;
		private GenerationOptions _options;
		private DirectoryOptionsViewModel optionHtml;
		private PdfOptionsViewModel optionPdf;
		private MarkdownOptionsViewModel optionMarkDown;
		private ICommand generateCommand;
		private ICommand commandLineCommand;
		/// <summary>
		/// Set only by OnSave, so it stays false until the first save.
		/// </summary>
		private bool optionsChanged;

		public DocumenterOptionsViewModel(DocumenterDocument project)
		{
			document = project;
			_options = new GenerationOptions(project.Properties.GenerationOptions);
			optionHtml = new DirectoryOptionsViewModel(project, _options);
			optionPdf = new PdfOptionsViewModel(project, _options);
			optionMarkDown = new MarkdownOptionsViewModel(project, _options);

			generateCommand = new RelayCommand(OnSave, OnCanSave);
			commandLineCommand = new CommandLineEditorCommand(project, _options, this);
		}

		public FileFormat SelectedFormat
		{
			get { return _options.FileFormat; }
			set
			{
				// Writes straight into the shared working options, so the command-line editor sees
				// a new format before any save.
				if (_options.FileFormat != value)
				{
					_options.FileFormat = value;
					OnPropertyChanged(nameof(SelectedFormat));
				}
			}
		}

		public DirectoryOptionsViewModel GetDirectoryOptions()
		{
			return optionHtml;
		}

		public PdfOptionsViewModel GetPdfOptions()
		{
			return optionPdf;
		}

		public MarkdownOptionsViewModel GetMarkdownOptions()
		{
			return optionMarkDown;
		}

		public ICommand GetGenerateCommand()
		{
			return generateCommand;
		}

		public ICommand GetCommandLineCommand()
		{
			return commandLineCommand;
		}

		public bool GetOptionsChanged()
		{
			return optionsChanged;
		}

		/// <summary>
		/// Serves as the generate command's can-execute check, and each call can show an error or a
		/// question dialog. For the selected format it returns false on an invalid path. When
		/// timestamps are off and the target already exists, it returns the user's answer;
		/// otherwise it returns true. Any format other than PDF and Markdown is checked as an HTML
		/// folder.
		/// </summary>
		private bool OnCanSave()
		{
			if (SelectedFormat == FileFormat.Pdf)
			{
				if (!FileUtils.IsFileOrFolderPathValid(GetPdfOptions().FileName))
				{
					ServiceManager.Messages.ShowError(null, string.Format(CultureInfo.CurrentCulture, ErrorsRes.FileNameHasInvalidCharacters, FileUtils.GetInvalidCharsString(false)));
					return false;
				}

				// PDF names are held without an extension, so the file checked is the name plus
				// ".pdf".
				if (!GetPdfOptions().GetGenerationOptionsViewModel().AppendTimestamp && File.Exists(GetPdfOptions().FileName + ".pdf"))
				{
					return ServiceManager.Messages.AskQuestion(null, UtilsSR.ConfirmFileReplace, GetPdfOptions().FileName);
				}
			}
			else if (SelectedFormat == FileFormat.Markdown)
			{
				if (!FileUtils.IsFileOrFolderPathValid(GetMarkdownOptions().Directory))
				{
					ServiceManager.Messages.ShowError(null, string.Format(CultureInfo.CurrentCulture, ErrorsRes.InvalidFolderName, FileUtils.GetInvalidCharsString(true)));
					return false;
				}

				if (!GetMarkdownOptions().GetGenerationOptionsViewModel().AppendTimestamp && Directory.Exists(GetMarkdownOptions().Directory))
				{
					return ServiceManager.Messages.AskQuestion(null, UtilsSR.ConfirmReplaceExistingFolder, GetMarkdownOptions().Directory);
				}
			}
			else
			{
				if (!FileUtils.IsFileOrFolderPathValid(GetDirectoryOptions().Directory))
				{
					ServiceManager.Messages.ShowError(null, string.Format(CultureInfo.CurrentCulture, ErrorsRes.InvalidFolderName, FileUtils.GetInvalidCharsString(true)));
					return false;
				}

				if (!GetDirectoryOptions().GetGenerationOptionsViewModel().AppendTimestamp && Directory.Exists(GetDirectoryOptions().Directory))
				{
					return ServiceManager.Messages.AskQuestion(null, UtilsSR.ConfirmReplaceExistingFolder, GetDirectoryOptions().Directory);
				}
			}
			return true;
		}

		/// <summary>
		/// Writes only the selected format's settings into the shared options. It then compares
		/// them with the document's current options and stores them there, so GetOptionsChanged
		/// reports whether saving changed anything.
		/// </summary>
		private void OnSave()
		{
			if (SelectedFormat == FileFormat.Html)
				GetDirectoryOptions().ApplyOptions();
			else if (SelectedFormat == FileFormat.Markdown)
				GetMarkdownOptions().ApplyOptions();
			else if (SelectedFormat == FileFormat.Pdf)
				GetPdfOptions().ApplyPdfOptions();

			GenerationOptions newOptions = document.Properties.GenerationOptions;
			// The comparison must come before CopyFrom; after it, the two would always match.
			optionsChanged = !_options.Equals(newOptions);
			newOptions.CopyFrom(_options);
		}

		#region CommandLineEditorCommand
		private class CommandLineEditorCommand : CommandBase
		{
			private readonly DocumenterDocument document;
			private readonly GenerationOptions options;
			private readonly DocumenterOptionsViewModel owner;

			public CommandLineEditorCommand(DocumenterDocument document, GenerationOptions options, DocumenterOptionsViewModel owner)
			{
				this.document = document;
				this.options = options;
				this.owner = owner;
			}

			/// <summary>
			/// Disabled when no container is found or when the container has no
			/// DocumenterCmdEditorBuilder registration.
			/// </summary>
			public override bool CanExecute(object parameter)
			{
				IIocContainer container = GetContainer();
				if (container == null || !container.IsRegistered<DocumenterCmdEditorBuilder>())
				{
					return false;
				}
				return base.CanExecute(parameter);
			}

			private IIocContainer GetContainer()
			{
				// A document without its own container id falls back to the first database
				// provider's Guid.
				Guid project = document.GetContainerId();
				if (project == Guid.Empty)
				{
					IDatabaseProvider databaseProvider = ServiceManager.GetService<IDatabaseProviderService>()[0];
					if (databaseProvider != null)
					{
						project = databaseProvider.Guid;
					}
				}
				return ServiceManager.Container[project];
			}

			public override void Execute(object parameter)
			{
				base.Execute(parameter);
				IIocContainer container = GetContainer();

				List<string> selectedDataBases = new List<string>();
				CmdSettingsEditorForm editor = new CmdSettingsEditorForm(container, 3000, UISR.Documentation);

				IDataConnectionSupport dataConnectionSupport = null;

				// Database names are gathered only for a document with exactly one connection, and
				// only from include-selection entries that are switched on.
				if (document.Properties.Connections.Length == 1)
				{
					dataConnectionSupport = document.Properties.Connections[0].ConnectionSupport;

					string beginMarker = ".Database[";
					char endMarker = ']';

					foreach (KeyValuePair<string, bool> kVP in document.GetIncludeSelection())
					{
						if (!kVP.Value)
							continue;

						// The name is the text between ".Database[" and the next ']'. Example: key
						// "Srv.Database[Sales].Tables" gives "Sales". A key with no closing
						// bracket adds nothing, and a repeated name is added once.
						int beginIndex = kVP.Key.IndexOf(beginMarker);
						if (beginIndex != -1)
						{
							beginIndex += beginMarker.Length;
							for (int i = beginIndex; i < kVP.Key.Length; i++)
							{
								if (kVP.Key[i] == endMarker)
								{
									string dataBase = kVP.Key.Substring(beginIndex, i - beginIndex);
									if (!selectedDataBases.Contains(dataBase))
									{
										selectedDataBases.Add(dataBase);
									}
									break;
								}
							}
						}
					}
				}
				var settings = container.Resolve<DocumenterCommandLineParameters>();

				// A saved project is passed by its file name, and its connection, databases and
				// title details stay null. A new project has no file, so those details are passed
				// explicitly. Databases becomes an empty string when none were selected.
				// Breadcrumbs is passed in both cases.
				settings.ProjFile = document.IsNew ? null : document.FileName;
				settings.Connection = !document.IsNew ? null : dataConnectionSupport;
				settings.Databases = !document.IsNew ? null : (selectedDataBases.Count == 0 ? "" : string.Join(", ", selectedDataBases.ToArray()));
				settings.DocumentFormat = options.FileFormat;
				// Output paths come from the option view models' current text, not from the saved
				// options. PDF adds the ".pdf" extension that the file name field leaves out.
				if (options.FileFormat == FileFormat.Html)
					settings.OutputFile = owner.GetDirectoryOptions().Directory;
				if (options.FileFormat == FileFormat.Pdf)
					settings.OutputFile = owner.GetPdfOptions().FileName + ".pdf";
				if (options.FileFormat == FileFormat.Markdown)
					settings.OutputFile = owner.GetMarkdownOptions().Directory;

				settings.Author = !document.IsNew ? null : document.GetGenerationModel().Author;
				settings.Copyright = !document.IsNew ? null : document.GetGenerationModel().Copyright;
				settings.Breadcrumbs = document.GetGenerationModel().EnableBreadcrumbs;
				settings.Created = !document.IsNew ? null : document.GetGenerationModel().CreatedDateFormat;
				settings.DocLogo = !document.IsNew ? null : document.GetGenerationModel().TitleImage;
				settings.DocTitle = !document.IsNew ? null : document.GetGenerationModel().Title;
				settings.DocDescription = !document.IsNew ? null : document.GetGenerationModel().Description;

				var cmdUIEditor = container.Resolve<DocumenterCmdEditorBuilder>(settings);
				editor.Initialize(cmdUIEditor);
				editor.SetHelpKeyword(DbHelpKeywords.IndexManagerCommandLine);
				editor.ShowDialog();
			}
		}
		#endregion
	}
}
