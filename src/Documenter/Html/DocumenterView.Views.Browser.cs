/*
 * Shows a DocModel in an embedded browser. Setting Model builds a view model through
 * DocumentGenerator, renders it into the view and rebinds data and commands. Subscriptions to
 * object-selected and settings-changed events from the document's controller are made in the
 * constructor and removed in Dispose. The view is disabled while a binding runs. Edits to a
 * visible Description are saved through a description save controller and copied into the matching
 * DocModel, and a recreated browser re-renders the current model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.Presenter;
using Devart.SytaTor.Documenter.ViewModel;
using Devart.Shell;
using Devart.Shell.Common;

namespace Documenter.Html
{
	internal class DocumentPresenter : IDisposable, IDocumentContent
	{
		private DocModel dm;
		private ViewModelBase vm;
		private ResourceReferenceResolver referenceResolver;
		private BrowserResourceResolver resourceResolver;
		private bool suspended;

		#region ctor
		public DocumentPresenter(BrowserHost view, DocumenterDocument document)
		{
			View = view;
			Document = document;
			View.Browser.Recreated += Browser_Recreated;
			Generator = new DocumentGenerator(document.GetContainer(), document.GetController());
			DataBinding = new DataBinding(view.Browser);
			DataBinding.Started += Binding_Started;
			DataBinding.Finished += Binding_Finished;
			CommandsBinding = new CommandsBinding(view.Browser);
			referenceResolver = new ResourceReferenceResolver();
			referenceResolver.SetBasePath("app://sytator");
			resourceResolver = new BrowserResourceResolver(View.Browser);
			resourceResolver.ResolveResource += OnResourceResolve;
			// Object selection is handled on the UI thread, and settings changes on the
			// publisher's thread.
			document.GetController().EventAggregator().GetEvent<ObjectSelectedEvent>().Subscribe(OnEditorObject, ThreadOption.UIThread, true);
			document.GetController().EventAggregator().GetEvent<SettingsChangedEvent>().Subscribe(OnSaveDocumenterDocument, ThreadOption.PublisherThread, true);
		}

		private void Binding_Finished(object sender, EventArgs e)
		{
			Tracer.WriteLine("Binding_Finished");
			// Invoke runs the change on the control's own thread, whichever thread raised the
			// binding event.
			View.Invoke(new MethodInvoker(() => View.Enabled = true));
		}

		private void Binding_Started(object sender, EventArgs e)
		{
			Tracer.WriteLine("Binding_Started");
			View.Invoke(new MethodInvoker(() => View.Enabled = false));
		}
		#endregion

		#region IDisposable

		public void Dispose()
		{
			// DataBinding is nulled at the end, so a second Dispose does nothing.
			if (DataBinding != null)
			{
				Document.GetController().EventAggregator().GetEvent<ObjectSelectedEvent>().Unsubscribe(OnEditorObject);
				Document.GetController().EventAggregator().GetEvent<SettingsChangedEvent>().Unsubscribe(OnSaveDocumenterDocument);
				View.Browser?.ClearEvents();
				DataBinding.Dispose();
				DataBinding = null;
			}
		}
		#endregion

		#region properties
		public string GetMoniker()
		{
			return Document.Moniker;
		}

		private BrowserHost View { get; set; }
		private DocumenterDocument Document { get; set; }
		private DataBinding DataBinding { get; set; }
		private CommandsBinding CommandsBinding { get; set; }

		private DocumentGenerator Generator { get; set; }

		public DocModel Model
		{
			get { return dm; }
			set
			{
				// Assigning the same reference does nothing. RefreshModel clears dm first to force
				// a rebuild.
				if (dm == value)
					return;
				dm = value;
				if (vm != null)
				{
					// Detached so that changes on the old view model no longer mark the document
					// modified.
					vm.PropertyChanged -= OnPropertyChanged;
				}
				vm = Generator.CreateViewModel(dm, Document.GetIncludeSelection());
				vm.PropertyChanged += OnPropertyChanged;
				// BuildTitle renders the new view model through the generator, and the result
				// becomes the view's source.
				View.Source = BuildTitle();
				// Old browser handlers and bindings are cleared first. A view model that is not
				// IBindable is left with no bindings.
				View.Browser.ClearEvents();
				DataBinding.Clear();
				CommandsBinding.Clear();
				if (vm is IBindable d)
				{
					d.BindModel(DataBinding);
					d.BindCommands(CommandsBinding);
				}
			}
		}

		#endregion

		#region IDocumentContent

		public void CloseBrowser2()
		{
			View.Browser.CloseBrowser();
		}

		public void ShowBlankPage()
		{
			// Clearing dm means the next assignment rebuilds, even with the same model.
			dm = null;
			View.Browser.LoadString(string.Empty, "about:blank");
		}

		public bool AllDocumentationIsAdded()
		{
			return suspended;
		}

		public void ShowBrowser(Control parent)
		{
			// Set while the view is shown and reset by RefreshBrowser, and AllDocumentationIsAdded
			// returns it.
			suspended = true;
			View.Show(parent);
		}

		public void RefreshBrowser()
		{
			suspended = false;
			View.Hide();
		}
		#endregion

		internal void RefreshModel()
		{
			DocModel model = Model;
			// Clearing dm first lets the setter pass its equality check and rebuild the current
			// model.
			dm = null;
			Model = model;
		}

		internal string BuildTitle()
		{
			return Generator.GenerateDocument(vm as IDocModel, Document.GetGenerationModel());
		}

		#region event handlers, event publish
		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "TitleImage")
			{
				// Resources are then looked up in the directory that holds the title image.
				resourceResolver.ProbingPath = Path.GetDirectoryName(Document.GetGenerationModel().TitleImage);
			}
			Document.SetModified(true);
		}

		private void OnResourceResolve(object sender, EventArgs<string> e)
		{
			// Only resource names that start with "Root[" are forwarded, as status messages.
			if (e.Value.StartsWith("Root["))
			{
				Document.GetController().EventAggregator().GetEvent<StatusMessageEvent>().Publish(e.Value);
			}
		}

		private void Browser_Recreated(object sender, EventArgs e)
		{
			RefreshModel();
		}

		private void OnEditorObject(ObjectViewModel value)
		{
			IProperty description = value.GetMember("Description");
			// Nothing is saved unless the Description property is visible.
			if (!description.Visible)
				return;

			IDescriptionSaveController controller = Document.GetContainer().Resolve<IDescriptionSaveController>();

			// The connection is found through the server's "ConnectionName" Guid, and First throws
			// if no connection has that Id.
			Guid guid = value.Model.GetServer().GetPropertyValue<Guid>("ConnectionName");
			IDataConnection conn = Document.Properties.Connections.First(c => c.Id.Equals(guid));
			IDocModel selectedObject  = FindDMModel(value.Model, value);
			controller.Save(conn, selectedObject, description.Value.ToString());
			selectedObject.GetMember("Description").Value = description.Value.ToString();
		}

		private void OnSaveDocumenterDocument(object sender)
		{
			View.Browser.ExecuteJavaScript("window.saveState()");
		}

		/// <summary>
		/// Matches on Name and ObjectType: first main itself, then the first match in any
		/// list-valued member one level down. Anything deeper throws ArgumentException.
		/// </summary>
		private IDocModel FindDMModel(DocModel main, IDocModel current)
		{
			if (main.Name == current.Name && main.ObjectType == current.ObjectType)
			{
				return main;
			}

			foreach (var value in main.Members)
			{
				IList<IDocModel> models = value.Value as IList<IDocModel>;

				if (models != null)
				{
					var found = models.FirstOrDefault(m => m.ObjectType == current.ObjectType && m.Name == current.Name);
					if (found != null)
					{
						return found;
					}
				}
			}
			throw new ArgumentException("Cannot find nested object " + current.Name);
		}
		#endregion
	}
}
