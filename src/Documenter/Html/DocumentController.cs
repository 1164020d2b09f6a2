/*
 * Coordinates one documenter document's window: it builds the tree and browser panes, loads the
 * documentation model from the document's connections, tracks describing and generation progress,
 * and enables ribbon commands and the tree through a small startup state machine. The constructor
 * subscribes handlers on a per-controller event aggregator and hooks connection-removal events
 * from the data connection service, or waits until that service is created. Loading runs
 * LoadDocumentModel, then LoadModelAsync, then a tree rebuild, while tree check changes are
 * written into the document's include selection. BuildViews and SetRibbonState must run before
 * loading or any state change, since those paths use the tree controller, document presenter and
 * ribbon they supply.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.Model;
using Devart.SytaTor.Documenter.ViewModel;
using Devart.SytaTor.Repository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Documenter.Html
{
	internal class DocumentController : IDisposable
	{
		private DocumenterDocument currentDocument;

		/// <summary>
		/// Created by BuildViews; set to null once Dispose has disposed it.
		/// </summary>
		private TreeController treeController;

		private DocumentPresenter documentPresenter;

		/// <summary>
		/// Created lazily by LoadDocumentModel when the document has connections, so many methods
		/// check it for null.
		/// </summary>
		private ProgressPresenter progressPresenter;

		/// <summary>
		/// Created on the first load and cleared in DisposeAfterCancellation.
		/// </summary>
		private ITextCache textCache;

		/// <summary>
		/// Created once by the first LoadModelAsync call and reused by later loads and by exports.
		/// </summary>
		private DescriberController describerController;

		private IEventAggregator eventAggregator;

		/// <summary>
		/// Supplied from outside through SetRibbonState; UpdateUiState dereferences it without a
		/// null check.
		/// </summary>
		private DesignView ribbonState;

		public DocumentController(DocumenterDocument document)
		{
			Guard.ArgumentNotNull(document, "document");
			currentDocument = document;
			// If the service already exists its removal events are hooked now; otherwise
			// Svc_ServiceCreated hooks them when the service appears and then detaches itself.
			IDataConnectionService service = ServiceManager.TryGetService<IDataConnectionService>();
			if (service != null)
			{
				service.ConnectionRemoving += Svc_ConnectionRemoving;
				service.ConnectionRemoved += Svc_ConnectionRemoved;
			}
			else
			{
				ServiceManager.ServiceCreated += Svc_ServiceCreated;
			}
			// Each controller has its own aggregator, so these events stay local to this document;
			// the progress presenter later receives the same instance.
			SetEventAggregator(new Devart.Shell.EventAggregator());
			EventAggregator().GetEvent<TreeNodeSelectedEvent>().Subscribe(new Action<TreeNodeViewModel>(UpdateSelectedObjectCheckedState), ThreadOption.PublisherThread, true);
			EventAggregator().GetEvent<TreeNodesLoadedEvent>().Subscribe(new Action<IEnumerable<TreeNodeViewModel>>(SelectedObjectsChanged), ThreadOption.PublisherThread, true);
			EventAggregator().GetEvent<StatusMessageEvent>().Subscribe(new Action<string>(NavigateTo), ThreadOption.PublisherThread, true);
			EventAggregator().GetEvent<ModelLoadedEvent>().Subscribe(new Action<DocumenterDocument>(ShowConnectionDialog), ThreadOption.PublisherThread, true);
			EventAggregator().GetEvent<RefreshRequestedEvent>().Subscribe(new Action<object>(OnRefreshRequested), ThreadOption.PublisherThread, true);
		}

		public IEventAggregator EventAggregator()
		{
			return eventAggregator;
		}

		private void SetEventAggregator(IEventAggregator value)
		{
			eventAggregator = value;
		}

		public IIocContainer GetContainer()
		{
			return currentDocument.GetContainer();
		}

		public DesignView GetRibbonState()
		{
			return ribbonState;
		}

		public void SetRibbonState(DesignView value)
		{
			ribbonState = value;
		}

		public bool IsProgressActive()
		{
			// Reports false until LoadDocumentModel has created the progress presenter.
			return progressPresenter?.IsHostActive() ?? false;
		}

		/// <summary>
		/// Holds the last state passed to UpdateUiState; LoadDocumentAsync reads it so it switches
		/// to Ready only if describing is still the current state.
		/// </summary>
		private StartupState CurrentState { get; set; }

		public void Dispose()
		{
			EventAggregator().GetEvent<TreeNodeSelectedEvent>().Unsubscribe(new Action<TreeNodeViewModel>(UpdateSelectedObjectCheckedState));
			EventAggregator().GetEvent<TreeNodesLoadedEvent>().Unsubscribe(new Action<IEnumerable<TreeNodeViewModel>>(SelectedObjectsChanged));
			EventAggregator().GetEvent<StatusMessageEvent>().Unsubscribe(new Action<string>(NavigateTo));
			EventAggregator().GetEvent<ModelLoadedEvent>().Unsubscribe(new Action<DocumenterDocument>(ShowConnectionDialog));
			ServiceManager.ServiceCreated -= Svc_ServiceCreated;
			IDataConnectionService service = ServiceManager.TryGetService<IDataConnectionService>();
			if (service != null)
			{
				service.ConnectionRemoving -= Svc_ConnectionRemoving;
				service.ConnectionRemoved -= Svc_ConnectionRemoved;
			}
			// DisposeAfterCancellation is async void: if progress is running it returns at its
			// first await, so the tree controller below is disposed before the presenters are.
			DisposeAfterCancellation();
			treeController?.Dispose();
			treeController = null;
		}

		public void RefreshTree()
		{
			if (documentPresenter != null)
			{
				// Only acts once BuildViews has created the document presenter.
				documentPresenter.CloseBrowser2();
			}
		}

		public void ReloadModel()
		{
			LoadDocumentModel();
		}

		public void SetModel(DocModel model)
		{
			// The same instance is redrawn with RefreshModel; a different one is assigned.
			// Requires BuildViews to have run.
			if (documentPresenter.Model == model)
			{
				documentPresenter.RefreshModel();
			}
			else
			{
				documentPresenter.Model = model;
			}
			if (model != null)
			{
				// A non-null model moves to Ready only when no progress document is still pending;
				// a null model means NoConnections.
				if (progressPresenter != null && progressPresenter.IsEmpty())
				{
					UpdateUiState(StartupState.Ready);
				}
			}
			else
			{
				UpdateUiState(StartupState.NoConnections);
			}
		}

		public void BuildViews()
		{
			Devart.SytaTor.Documenter.Views.TreeView treeView = new Devart.SytaTor.Documenter.Views.TreeView();
			treeView.Controller = treeController = new TreeController(GetContainer(), treeView, this);
			// Layout is suspended while the properties are set and resumed without a layout pass;
			// the tree pane is added before the browser pane.
			treeView.SuspendLayout();
			treeView.Margin = new Padding(0);
			treeView.TabIndex = 1;
			treeView.Dock = DockStyle.Fill;
			currentDocument.GetView().AddPane(treeView);
			treeView.ResumeLayout(performLayout: false);
			BrowserHost view = new BrowserHost();
			view.SetPresenter(documentPresenter = new DocumentPresenter(view, currentDocument));
			view.SuspendLayout();
			view.Margin = new Padding(0);
			view.TabIndex = 1;
			view.Dock = DockStyle.Fill;
			currentDocument.GetView().AddPane(view);
			view.ResumeLayout(performLayout: false);
		}

		public string[] GetStyleFiles()
		{
			// Returns every file in the Html/styles/bootstrap folder next to the executing
			// assembly; throws if that folder is absent.
			return Directory.GetFiles(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Html", "styles", "bootstrap"));
		}

		public async Task LoadDocumentAsync(DocModel model)
		{
			Tracer.WriteInfoLine("LoadDatabase started");
			if (model == null)
			{
				Tracer.WriteErrorLine("Model is null");
			}
			RemoveDatabaseErrors(model.Name);
			// One progress entry per model; the finally block removes it again.
			IProgress progress = progressPresenter.BeginMetadataProgress(model);
			try
			{
				UpdateUiState(StartupState.Describing);
				Tracer.WriteErrorLine("Model Name: " + model.Name);
				Tracer.WriteErrorLine("Model Type: " + model.ObjectType);
				await describerController.DescribeAsync(new IDocModel[1] { model }, currentDocument.GetIncludeSelection(), progress);
				// A cancellation during describing surfaces here as an exception, so the include
				// selection below is not updated.
				progress.CancellationToken.ThrowIfCancellationRequested();
				// Describing ticks a database the selection does not name; that tick is written
				// into the include selection, as for preselected databases, so it persists.
				currentDocument.GetIncludeSelection().Add(UidHelper.CreateUid(model), model.Included);
			}
			catch (Exception)
			{
				// Diagnostic tracing only; the original exception is rethrown unchanged.
				if (progressPresenter == null)
				{
					Tracer.WriteErrorLine("ProgressPresenter is null");
				}
				if (describerController == null)
				{
					Tracer.WriteErrorLine("DescriberController is null");
				}
				if (currentDocument == null)
				{
					Tracer.WriteErrorLine("Document is null");
				}
				throw;
			}
			finally
			{
				if (progressPresenter != null)
				{
					// Errors reported for this model while not cancelled show the error list and
					// reach callers as an OperationCanceledException.
					if (!progress.CancellationToken.IsCancellationRequested && progressPresenter.HasErrors(model))
					{
						ActivateErrorList();
						throw new OperationCanceledException();
					}
					progressPresenter.RemoveDocument(model);
					// Ready is restored only when no documents remain in progress and no other
					// state, such as Cancelling, has taken over.
					if (progressPresenter.IsEmpty() && CurrentState == StartupState.Describing)
					{
						UpdateUiState(StartupState.Ready);
					}
				}
			}
		}

		public async Task<DocModel> LoadModelAsync(DocumenterDocument document, ITextCache cache)
		{
			// Clears earlier errors for this document so only errors from this load remain listed.
			ServiceManager.ErrorList.RemoveErrors(document.Moniker);
			IDataConnection[] connections = document.Properties.Connections;
			if (describerController == null)
			{
				describerController = new DescriberController(document.GetContainer(), cache);
				describerController.ErrorOccurred += Describer_ErrorRaised;
			}
			// Controllers are created per connection and receive one progress entry each from
			// BeginConnections.
			describerController.CreateControllers(connections);
			IProgress[] progress = progressPresenter.BeginConnections(connections);
			try
			{
				return await describerController.BuildModelAsync(document.GetIncludeSelection(), progress);
			}
			finally
			{
				if (progressPresenter != null)
				{
					// On errors the tasks are left in place and the error list is shown; otherwise
					// the progress tasks are reset.
					if (progressPresenter.HasErrors(null))
					{
						ActivateErrorList();
					}
					else
					{
						progressPresenter.ResetTasks();
					}
				}
			}
		}

		/// <summary>
		/// Also handles ModelLoadedEvent; events for another document are ignored, and a null
		/// document means the current one.
		/// </summary>
		public void ShowConnectionDialog(DocumenterDocument document)
		{
			if (document != null && document != currentDocument)
			{
				return;
			}
			ConnectionListViewModel connectionList = ConnectionListViewModel.Create(ServiceManager.GetContainer(currentDocument.GetContainerId()), currentDocument.Properties?.Connections);
			ConnectionPickerForm form = new ConnectionPickerForm(connectionList, currentDocument);
			if (form.ShowDialog(ServiceManager.MainWindow) != DialogResult.Cancel)
			{
				IEnumerable<IDataConnection> connections = connectionList.GetIncludedConnections();
				// A new document gets default options and a file name built from its connections;
				// an existing one keeps its GenerationOptions.
				if (currentDocument.Properties == null)
				{
					SetConnections(connections);
					if (connections.Any())
					{
						currentDocument.SetFileName(CreateMoniker(connections));
					}
				}
				else
				{
					SetConnections(connectionList.GetIncludedConnections(), currentDocument.Properties.GenerationOptions);
				}
			}
			// Runs even when the dialog is cancelled, so the ribbon always reflects whether
			// connections exist.
			if (currentDocument.Properties == null || currentDocument.Properties.Connections.Length == 0)
			{
				UpdateUiState(StartupState.NoConnections);
			}
			else
			{
				UpdateUiState(StartupState.Ready);
			}
		}

		/// <summary>
		/// Async void: it cancels and waits for running progress, disables the tree, blanks the
		/// page and starts a reload that is not awaited.
		/// </summary>
		public async void ReloadAsync()
		{
			if (IsProgressActive())
			{
				await CancelProgressAsync();
			}
			treeController.SetTreeEnabled(false);
			documentPresenter.ShowBlankPage();
			LoadDocumentModel();
		}

		/// <summary>
		/// Like ReloadAsync, but leaves the page as it is, passes the initial databases on and
		/// renames the document after its connections.
		/// </summary>
		public async void InitializeAsync(string[] initialDatabases = null)
		{
			if (IsProgressActive())
			{
				await CancelProgressAsync();
			}
			treeController.SetTreeEnabled(false);
			LoadDocumentModel(initialDatabases, setDocumentMoniker: true);
		}

		public void ApplyStyle(string style)
		{
			// For example, style "flatly" is stored as "bootstrap/flatly.css", a path relative to
			// the Html folder that GetStyleFiles lists.
			currentDocument.GetGenerationModel().Style = string.Format(CultureInfo.InvariantCulture, "bootstrap/{0}.css", style);
			currentDocument.SetModified(true);
			documentPresenter.RefreshModel();
		}

		public async void ShowDocumentationWizard()
		{
			// Generating locks the ribbon while the options dialog is open; cancelling the dialog
			// returns to Ready.
			UpdateUiState(StartupState.Generating);
			DocumenterOptionsDialog dialog = new DocumenterOptionsDialog();
			dialog.SetViewModel(new DocumenterOptionsViewModel(currentDocument));
			if (dialog.ShowDialog() != DialogResult.OK)
			{
				UpdateUiState(StartupState.Ready);
				return;
			}
			DocumentExporter exporter = new DocumentExporter(GetContainer());
			if (dialog.GetViewModel().GetOptionsChanged())
			{
				currentDocument.SetModified(true);
			}
			IEnumerable<IDocModel> databasesForDocumentation = DocModelUtils.GetDatabasesForDocumentation(currentDocument.Model);
			try
			{
				IProgress progress = progressPresenter.BeginGeneration(databasesForDocumentation);
				await exporter.ExportAsync(currentDocument, describerController, progress);
			}
			catch (OperationCanceledException)
			{
				UpdateUiState(StartupState.Cancelling);
			}
			finally
			{
				if (progressPresenter != null)
				{
					if (progressPresenter.HasErrors(null))
					{
						ActivateErrorList();
					}
					// Progress is completed in every case, after the error list has been shown if
					// any errors were reported.
					progressPresenter.CompleteProgress();
				}
			}
		}

		/// <summary>
		/// Records the state and sets every ribbon command and the tree for it; an unlisted state
		/// throws NotSupportedException.
		/// </summary>
		public void UpdateUiState(StartupState state)
		{
			CurrentState = state;
			switch (state)
			{
			case StartupState.Ready:
				GetRibbonState().SetGenerateEnabled(CanGenerate());
				GetRibbonState().SetRefreshEnabled(true);
				GetRibbonState().SetConnectionsEnabled(true);
				// The style gallery is enabled only when no progress host is active.
				GetRibbonState().SetStyleGalleryEnabled(progressPresenter != null && !progressPresenter.IsHostActive());
				treeController?.SetTreeEnabled(true);
				break;
			case StartupState.Cancelling:
				GetRibbonState().SetGenerateEnabled(false);
				GetRibbonState().SetRefreshEnabled(false);
				GetRibbonState().SetConnectionsEnabled(false);
				GetRibbonState().SetStyleGalleryEnabled(false);
				treeController?.SetTreeEnabled(false);
				// The blank page is shown only once BuildViews has run.
				if (treeController != null)
				{
					documentPresenter.ShowBlankPage();
				}
				break;
			case StartupState.Loading:
			case StartupState.Generating:
				GetRibbonState().SetGenerateEnabled(false);
				GetRibbonState().SetRefreshEnabled(false);
				GetRibbonState().SetConnectionsEnabled(false);
				GetRibbonState().SetStyleGalleryEnabled(false);
				treeController?.SetTreeEnabled(false);
				break;
			// While describing, the tree and generation stay usable but refresh and connection
			// changes are locked so the connection set cannot change mid-describe.
			case StartupState.Describing:
				GetRibbonState().SetGenerateEnabled(CanGenerate());
				GetRibbonState().SetRefreshEnabled(false);
				GetRibbonState().SetConnectionsEnabled(false);
				GetRibbonState().SetStyleGalleryEnabled(true);
				treeController?.SetTreeEnabled(true);
				break;
			case StartupState.NoConnections:
				GetRibbonState().SetGenerateEnabled(false);
				GetRibbonState().SetRefreshEnabled(false);
				GetRibbonState().SetConnectionsEnabled(true);
				GetRibbonState().SetStyleGalleryEnabled(false);
				treeController?.SetTreeEnabled(false);
				break;
			default:
				throw new NotSupportedException("Unknown state.");
			}
		}

		internal void Save()
		{
			// Publishes with a null payload; this controller does not subscribe to the event
			// itself.
			EventAggregator().GetEvent<SettingsChangedEvent>().Publish(null);
		}

		private async Task CancelProgressAsync(bool updateState = true)
		{
			if (updateState)
			{
				UpdateUiState(StartupState.Cancelling);
			}
			if (progressPresenter != null)
			{
				progressPresenter.CancelAll();
			}
			// Polls at most 20 times at 500 ms each, so it waits about 10 seconds at most before
			// returning even if progress is still active.
			int attempt = 0;
			while (IsProgressActive() && attempt++ < 20)
			{
				// The sleep runs inside an awaited task, so the caller is not blocked while
				// waiting.
				await Task.Factory.StartNew(delegate
				{
					Thread.Sleep(500);
				});
			}
		}

		/// <summary>
		/// Presenters and caches are released only after any running progress has been cancelled.
		/// </summary>
		private async void DisposeAfterCancellation()
		{
			if (IsProgressActive())
			{
				await CancelProgressAsync(updateState: false);
			}
			Tracer.WriteInfoLine("DisposeAfterCancellation");
			if (describerController != null)
			{
				describerController.DisposeControllers();
				describerController = null;
			}
			if (progressPresenter != null)
			{
				progressPresenter.Dispose();
				progressPresenter = null;
			}
			if (documentPresenter != null)
			{
				documentPresenter.Dispose();
				documentPresenter = null;
			}
			if (textCache != null)
			{
				textCache.Clear();
				textCache = null;
			}
		}

		/// <summary>
		/// A node still in progress shows its progress view; otherwise progress is hidden and the
		/// browser shows the node's model.
		/// </summary>
		private void UpdateSelectedObjectCheckedState(TreeNodeViewModel node)
		{
			if (node == null)
			{
				return;
			}
			DocModel docModel = node.DocModel;
			if (progressPresenter.HasDocument(docModel))
			{
				progressPresenter.ShowDocument(docModel);
				return;
			}
			progressPresenter.HideControl();
			documentPresenter.Model = docModel;
		}

		private void SelectedObjectsChanged(IEnumerable<TreeNodeViewModel> nodes)
		{
			// The first node is treated as the root of the change, and its subtree's entries are
			// rewritten.
			TreeNodeViewModel treeNodeViewModel = nodes.FirstOrDefault();
			if (treeNodeViewModel == null)
			{
				return;
			}
			foreach (TreeNodeViewModel item in nodes)
			{
				// Any state other than Unchecked, including Indeterminate, counts as Checked.
				item.Checked = item.CheckState != CheckState.Unchecked;
			}
			// Drops the root's entry and every entry whose key starts with its Uid, so no stale
			// descendant choices survive.
			currentDocument.GetIncludeSelection().Remove(treeNodeViewModel.Uid);
			foreach (string key in IncludeMapExtensions.KeysStartingWith(currentDocument.GetIncludeSelection(), treeNodeViewModel.Uid))
			{
				currentDocument.GetIncludeSelection().Remove(key);
			}
			bool fullyChecked = treeNodeViewModel.CheckState == CheckState.Checked;
			currentDocument.GetIncludeSelection().Add(treeNodeViewModel.Uid, fullyChecked);
			// Only a full check adds explicit entries for the databases under the root; a partial
			// check leaves them without entries.
			if (fullyChecked)
			{
				foreach (TreeNodeViewModel child in GetAllChildren(treeNodeViewModel))
				{
					currentDocument.GetIncludeSelection().Add(child.Uid, fullyChecked);
				}
			}
			currentDocument.SetModified(true);
			if (progressPresenter != null && progressPresenter.IsEmpty())
			{
				UpdateUiState(StartupState.Ready);
			}
		}

		/// <summary>
		/// Collects database nodes under a root: for the Servers list, each server's Databases list
		/// children; for a Server, its Databases list children; for a Databases list, its own
		/// children; anything else yields nothing.
		/// </summary>
		private static IEnumerable<TreeNodeViewModel> GetAllChildren(TreeNodeViewModel root)
		{
			if (root.DocModel.ObjectType == "List" && root.DocModel.Name == "Servers")
			{
				foreach (TreeNodeViewModel node in root.Nodes)
				{
					foreach (TreeNodeViewModel node2 in node.Nodes)
					{
						if (!IsDatabaseListNode(node2))
						{
							continue;
						}
						foreach (TreeNodeViewModel node3 in node2.Nodes)
						{
							yield return node3;
						}
					}
				}
				yield break;
			}
			if (root.DocModel.ObjectType == "Server")
			{
				foreach (TreeNodeViewModel node4 in root.Nodes)
				{
					if (!IsDatabaseListNode(node4))
					{
						continue;
					}
					foreach (TreeNodeViewModel node5 in node4.Nodes)
					{
						yield return node5;
					}
				}
				yield break;
			}
			if (!IsDatabaseListNode(root))
			{
				yield break;
			}
			foreach (TreeNodeViewModel node6 in root.Nodes)
			{
				yield return node6;
			}
		}

		/// <summary>
		/// True only for a List node named Databases.
		/// </summary>
		private static bool IsDatabaseListNode(TreeNodeViewModel root)
		{
			if (root.DocModel.ObjectType == "List")
			{
				return root.DocModel.Name == "Databases";
			}
			return false;
		}

		/// <summary>
		/// Generation needs a loaded model, no active progress host and at least one server under
		/// the model's Servers member marked Included.
		/// </summary>
		private bool CanGenerate()
		{
			if (progressPresenter == null || currentDocument.Model == null)
			{
				return false;
			}
			if (progressPresenter.IsHostActive())
			{
				return false;
			}
			return currentDocument.Model.GetMemberValue<IEnumerable<IDocModel>>("Servers").Any((IDocModel s) => ((IIncludable)s).Included);
		}

		private void SetConnections(IEnumerable<IDataConnection> connections, GenerationOptions options = null)
		{
			// Properties are replaced wholesale, and the reload starts without being awaited.
			currentDocument.Properties = new DocumentOptions(connections, options);
			ReloadAsync();
		}

		private void NavigateTo(string details)
		{
			treeController.NavigateTo(details);
		}

		private bool ConfirmConnectionRemoval(string details)
		{
			// Returns true only when the first button, Yes, is chosen.
			return ServiceManager.Messages.ShowMessage(null, new StringBuilder(128).AppendFormat(DocumenterSR.ConnectionIsUsedInDocument, currentDocument.Name).AppendLine().Append(details)
				.ToString(), ServiceManager.Messages.DefaultCaption, new string[2]
			{
				GlossaryRes.YesButton,
				GlossaryRes.NoButton
			}, 0, 0, MessageIcon.Exclamation) == 0;
		}

		private void Svc_ServiceCreated(Guid serviceType, object service)
		{
			if (service is IDataConnectionService connectionService)
			{
				connectionService.ConnectionRemoving += Svc_ConnectionRemoving;
				connectionService.ConnectionRemoved += Svc_ConnectionRemoved;
				ServiceManager.ServiceCreated -= Svc_ServiceCreated;
			}
		}

		/// <summary>
		/// For each of this document's connections being removed while progress runs, the user is
		/// asked; No cancels the removal, Yes cancels progress first.
		/// </summary>
		private async void Svc_ConnectionRemoving(object sender, ConnectionsCancelEventArgs e)
		{
			if (currentDocument.Properties == null)
			{
				return;
			}
			IDataConnection[] connections = currentDocument.Properties.Connections;
			foreach (IDataConnection item in connections)
			{
				if (!e.Connections.Contains(item) || !IsProgressActive())
				{
					continue;
				}
				if (!ConfirmConnectionRemoval(DocumenterSR.ContinueRemovingConnection))
				{
					e.Cancel = true;
					break;
				}
				if (IsProgressActive())
				{
					await CancelProgressAsync();
				}
			}
		}

		private void Svc_ConnectionRemoved(object sender, IDataConnection connection)
		{
			if (currentDocument.Properties == null)
			{
				return;
			}
			if (currentDocument.IsDisposed())
			{
				return;
			}
			// The connection list is copied; a connection that is not part of this document
			// changes nothing.
			List<IDataConnection> connections = new List<IDataConnection>(currentDocument.Properties.Connections);
			if (!connections.Remove(connection))
			{
				return;
			}
			// Removing the last connection clears the document and closes it without saving.
			if (connections.Count == 0)
			{
				currentDocument.Properties = null;
				documentPresenter.ShowBlankPage();
				treeController.ClearTree();
				UpdateUiState(StartupState.NoConnections);
				ServiceManager.Documents.CloseDocument(currentDocument, SaveOptions.NoSave);
			}
			else
			{
				SetConnections(connections, currentDocument.Properties.GenerationOptions);
				if (currentDocument.Properties == null || currentDocument.Properties.Connections.Length == 0)
				{
					UpdateUiState(StartupState.NoConnections);
				}
				else
				{
					UpdateUiState(StartupState.Ready);
				}
			}
		}

		/// <summary>
		/// Async void: callers cannot await the load, and its result shows only through the UI
		/// state set in finally.
		/// </summary>
		private async void LoadDocumentModel(string[] initialDatabases = null, bool setDocumentMoniker = false)
		{
			UpdateUiState(StartupState.Loading);
			try
			{
				if (textCache == null)
				{
					textCache = new TextCache(GetContainer().Resolve<IProductInfo>());
				}
				if (currentDocument.Properties == null || currentDocument.Properties.Connections.Length == 0)
				{
					// With no connections, loading is skipped; finally then sets NoConnections.
					return;
				}
				if (progressPresenter == null)
				{
					progressPresenter = new ProgressPresenter(documentPresenter, EventAggregator());
				}
				currentDocument.Model = await LoadModelAsync(currentDocument, textCache);
				// Reads the Servers member from the model; the result is null when the model has
				// no such member.
				DocModelCollection servers = (DocModelCollection)currentDocument.Model.Members?.FirstOrDefault((IProperty p) => p.Name == "Servers")?.Value;
				// The title defaults to the first server's name only when none is set.
				if (string.IsNullOrEmpty(currentDocument.GetGenerationModel().Title))
				{
					currentDocument.GetGenerationModel().Title = servers?.Objects?.FirstOrDefault()?.Name;
				}
				if (servers.Objects.Count() > 0)
				{
					treeController.RebuildTree(currentDocument.Model, currentDocument.Properties.Connections, initialDatabases);
					GetRibbonState().FillStyleGallery(Path.GetFileNameWithoutExtension(currentDocument.GetGenerationModel().Style));
					// With initial databases, the tree's checked nodes are written into the
					// include selection so the preselection persists.
					if (initialDatabases != null)
					{
						foreach (TreeNodeViewModel item in treeController.GetCheckedNodes())
						{
							currentDocument.GetIncludeSelection().Add(UidHelper.CreateUid(item.DocModel), item.Checked);
						}
					}
				}
			}
			catch (OperationCanceledException)
			{
			}
			finally
			{
				// Ready requires the tree to report itself enabled and a model to be present;
				// otherwise the state becomes NoConnections.
				UpdateUiState((treeController != null && treeController.IsTreeEnabled() && currentDocument.Model != null) ? StartupState.Ready : StartupState.NoConnections);
				if (setDocumentMoniker && currentDocument.Properties != null && currentDocument.Properties.Connections.Any())
				{
					currentDocument.SetFileName(CreateMoniker(currentDocument.Properties.Connections));
				}
			}
		}

		private void OnRefreshRequested(object parameter)
		{
			// Reloads the browser with the tree's current selection; SetModel redraws it if the
			// model is unchanged.
			SetModel(treeController.GetSelectedDocModel());
		}

		/// <summary>
		/// A connection whose server reports no ServerName uses its connection name: servers "srv1"
		/// and connection "dev" give "srv1_dev_", trimmed to "srv1_dev" before the extension is
		/// applied. Both callers check that connections exist, so there is a separator to trim.
		/// </summary>
		private string CreateMoniker(IEnumerable<IDataConnection> connections)
		{
			StringBuilder stringBuilder = new StringBuilder(20);
			foreach (IDataConnection connection in connections)
			{
				IServerInformation serverInformation = connection.ConnectionSupport.ServerInformation;
				string serverName = string.Empty;
				if (serverInformation.IsPropertySupported("ServerName"))
				{
					serverName = (string)serverInformation.GetProperty("ServerName");
				}
				if (string.IsNullOrEmpty(serverName))
				{
					serverName = connection.Name;
				}
				stringBuilder.Append(serverName).Append("_");
			}
			stringBuilder.Remove(stringBuilder.Length - 1, 1);
			return DocumentUtils.GenerateMoniker(stringBuilder.ToString(), ".ddoc");
		}

		private void Describer_ErrorRaised(object sender, EventArgs<Exception> e)
		{
			Tracer.WriteException(e.Value);
			// Errors are tagged with the document's moniker, the same value LoadModelAsync passes
			// to RemoveErrors on the next load.
			ServiceManager.ErrorList.Add(new ShellError(ErrorCategory.Error, e.Value)
			{
				ErrorProvider = currentDocument,
				Moniker = currentDocument.Moniker
			});
		}

		private void RemoveDatabaseErrors(string databaseName)
		{
			// Only shell errors wrapping a DocumenterException whose database name matches
			// ordinally, so case counts, are removed.
			ServiceManager.ErrorList.RemoveErrors((Predicate<IError>)((IError error) => error is ShellError shellError && shellError.GetException() is DocumenterException exception && string.Equals(databaseName, exception.DatabaseName, StringComparison.Ordinal)));
		}

		private void ActivateErrorList()
		{
			// Skipped while the shell is unloading or when the error list has no window.
			if (ServiceManager.ErrorList.Window != null && !ServiceManager.IsUnloading)
			{
				ServiceManager.ErrorList.Window.Activate();
			}
		}
	}
}
