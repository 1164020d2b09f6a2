/*
 * Binds the HTML documentation generation settings to a form. Each property forwards to the
 * wrapped GenerationModel and raises a change only when the value differs. The title image is kept
 * twice: the model holds the chosen file path, while TitleImage returns a resource reference built
 * from that file's name. BindModel and BindCommands connect named form elements to these
 * properties and to two commands, one that browses for an image and one that resets it to the
 * default logo.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Devart.SytaTor.Documenter;
using Devart.Shell;
using Devart.Shell.Common;

namespace Documenter.Html
{
	internal class GenerationViewModel : ViewModelBase, IBindable
	{
		#region Fields

		private string _technicalInfo = "";

		private GenerationModel _generationModel;

		private BrowseImageCommand _commandBrowse;
		private ClearImageCommand _commandClear;

		private ResourceReferenceResolver _resourceProvider = new ResourceReferenceResolver();

		#endregion Fields

		#region Constructors

		public GenerationViewModel(GenerationModel model)
		{
			// The base path must be set before the BuildPath call below, which derives the
			// displayed reference from the model's current title image.
			_resourceProvider.SetBasePath("app://sytator");

			_generationModel = model;
			// Only the file name is kept, so a model path such as C:\img\logo.png is resolved as
			// logo.png.
			this._technicalInfo = this._resourceProvider.BuildPath(ResourceType.Ref, Path.GetFileName(model.TitleImage));

			this._commandBrowse = new BrowseImageCommand(this);
			this._commandClear = new ClearImageCommand(this);
		}

		#endregion Constructors

		#region Properties

		public bool EnableBreadcrumbs
		{
			get { return _generationModel.EnableBreadcrumbs; }
			set
			{
				if (_generationModel.EnableBreadcrumbs != value)
				{
					_generationModel.EnableBreadcrumbs = value;
					this.OnPropertyChanged("EnableBreadcrumbs");
				}
			}
		}

		public string Title
		{
			get { return _generationModel.Title; }
			set
			{
				if (_generationModel.Title != value)
				{
					_generationModel.Title = value;

					this.OnPropertyChanged("Title");
				}
			}
		}

		public string TitleImage
		{
			get { return _technicalInfo; }
			set
			{
				// The test compares against the model's full path, not the stored reference, so
				// picking a same-named file from another folder still updates the model even
				// though the reference is unchanged.
				if (_generationModel.TitleImage != value)
				{
					_technicalInfo = _resourceProvider.BuildPath(ResourceType.Ref, Path.GetFileName(value));
					_generationModel.TitleImage = value;

					this.OnPropertyChanged("TitleImage");
				}
			}
		}

		public string Description
		{
			get { return _generationModel.Description; }
			set
			{
				if (_generationModel.Description != value)
				{
					_generationModel.Description = value;

					this.OnPropertyChanged("Description");
				}
			}
		}

		public string Header
		{
			get { return _generationModel.Header; }
			set
			{
				if (_generationModel.Header != value)
				{
					_generationModel.Header = value;

					this.OnPropertyChanged("Header");
				}
			}
		}

		public string Autor
		{
			get { return _generationModel.Author; }
			set
			{
				if (_generationModel.Author != value)
				{
					_generationModel.Author = value;

					// The event name must match the property name Autor, not the model's Author,
					// because bindings are made by this name.
					this.OnPropertyChanged("Autor");
				}
			}
		}

		public string CreatedDateFormat
		{
			get { return _generationModel.CreatedDateFormat; }
			set
			{
				if (_generationModel.CreatedDateFormat != value)
				{
					_generationModel.CreatedDateFormat = value;

					this.OnPropertyChanged("CreatedDateFormat");
				}
			}
		}
		
		public string Copyright
		{
			get { return _generationModel.Copyright; }
			set
			{
				if (_generationModel.Copyright != value)
				{
					_generationModel.Copyright = value;

					this.OnPropertyChanged("Copyright");
				}
			}
		}

		#endregion Properties

		#region DataBinding

		public void BindModel(DataBinding binding)
		{
			// Each call pairs a form element name with the same-named property here, so renaming a
			// property means changing its string here and in its setter's notification.
			DocumentBindingExtensions.BindToggle(binding, this, "EnableBreadcrumbs", "EnableBreadcrumbs");
			DocumentBindingExtensions.BindText(binding, this, "Autor", "Autor");
			DocumentBindingExtensions.BindText(binding, this, "Title", "Title");
			DocumentBindingExtensions.BindText(binding, this, "Description", "Description");
			DocumentBindingExtensions.BindText(binding, this, "Header", "Header");
			DocumentBindingExtensions.BindText(binding, this, "CreatedDateFormat", "CreatedDateFormat");
			DocumentBindingExtensions.BindText(binding, this, "Copyright", "Copyright");
			DocumentBindingExtensions.BindImage(binding, this, "TitleImage", "TitleImage");
		}

		public void BindCommands(CommandsBinding binding)
		{
			binding.Add("ButtonBrowse", this._commandBrowse);
			binding.Add("ButtonClear", this._commandClear);
		}

		#endregion DataBinding

		#region Inner Classes

		class BrowseImageCommand : ICommand
		{
			GenerationViewModel _model;

			public BrowseImageCommand(GenerationViewModel model)
			{
				_model = model;
			}

			public event EventHandler CanExecuteChanged;

			public bool CanExecute(object parameter)
			{
				return true;
			}

			public void Execute(object parameter)
			{
				OpenFileDialog dialog = new OpenFileDialog();
				dialog.Multiselect = false;
				// JPG, JPEG and PNG are offered first, with an all-files fallback so other files
				// can still be chosen.
				dialog.Filter = "(*.JPG;*.JPEG;*.PNG)|*.JPG;*.JPEG;*.PNG|All files (*.*)|*.*";

                // Cancelling leaves the title image as it was; OK goes through the TitleImage
                // setter, which updates both the model path and the reference.
                if (dialog.ShowDialog(ServiceManager.Windows.DialogOwner) == DialogResult.OK)
				{
					_model.TitleImage = dialog.FileName;
				}
			}
		}

		class ClearImageCommand : ICommand
		{
			GenerationViewModel _model;

			public ClearImageCommand(GenerationViewModel model)
			{
				_model = model;
			}

			public event EventHandler CanExecuteChanged;

			public bool CanExecute(object parameter)
			{
				return true;
			}

			public void Execute(object parameter)
			{
				// Resetting while the default is already set raises no change, because the setter
				// compares against the model.
				_model.TitleImage = GenerationModel.ProjectLogoDefault;
			}
		}

		#endregion Inner Classes
	}
}
