/*
 * Hosts a documentation project as a shell document. It builds the controller and design view,
 * writes the project as XML, and on load rebuilds connections, include selections, generation
 * options and cover-page settings. Loading goes through LoadDocumentFile, which fills a
 * DocumentOptions and a pending GenerationModel by reference. Initialize then either has the
 * controller reload the model or shows the no-connections state. Cover-page settings stay in the
 * pending GenerationModel only until a model is assigned; after that GetGenerationModel reads them
 * from the model's CoverPage property. Save commands go through a command helper that shows them
 * disabled while the controller reports progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.Serialization;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using Document = Devart.Shell.Common.Document.Document;

namespace Documenter.Html
{
    internal class DocumenterDocument : Document, IPersistFileFormat, IRestorableDocument, IErrorProvider, ICommandTarget
    {
        private IIocContainer _container;
        private DocumentOptions _properties;
        private Devart.SytaTor.Documenter.DocModel _model;
        /// <summary>
        /// Holds cover-page settings read from a file while no model exists yet. The Model setter
        /// copies them into the model and then sets this field back to null.
        /// </summary>
        private Devart.SytaTor.Documenter.GenerationModel _generationModel;
        private DocumentController _controller;
        private DesignView _view;
        /// <summary>
        /// Maps node uids to included flags. The constructor seeds it with the cover page, and each
        /// load clears it and refills it from the file.
        /// </summary>
        private IncludeSelection _includeSelection;

        /// <summary>
        /// Appends the documenter file filter and reports its index as the chosen format. For
        /// example, if the list already holds two filters, adding this one makes three and c
        /// becomes 2.
        /// </summary>
        public override void GetFormatList(IList b, ref Int32 c)
        {
            b.Add(DocumenterSR.DocumenterDocumentFileFilter);

            c = (b.Count-1);
        }

        /// <summary>
        /// The controller saves its state first so that the XML written next holds the current
        /// edits. With saveCopy true the file is written, but the file name, the new flag and the
        /// modified flag stay unchanged.
        /// </summary>
        public override void Save(string targetFilePath, Int32 formatIndex, Boolean saveCopy)
        {
            Tracer.WriteInfoLine("DataGen Document: Save '{0}'", targetFilePath);

            DocumentController dataGeneratorPort = GetController();

            dataGeneratorPort.Save();

            SaveDocument(targetFilePath);

            if (saveCopy == false)
            {
                base.IsNew =  false;

                // The document is renamed only when saving to a different path. The window is told
                // about the state change only when the document is already unmodified and has a
                // window.
                if (targetFilePath != FileName)
                {
                    SetFileName(targetFilePath);

                    name = Path.GetFileName(targetFilePath);
                    
                    if (Modified == false && base.Window != null)
                    {
                        base.Window.OnDocumentStateChanged();
                    }
                }
                
                SetModified(false);
            }
        }

        /// <summary>
        /// Name is set before Initialize because Initialize passes Name on to LoadDocumentFile,
        /// which puts it into the connection-not-found message.
        /// </summary>
        public override void Load(string b)
        {
            Tracer.WriteInfoLine("DataGen Document: Load '{0}'", b);

            Name = Path.GetFileName(b);
            
            Initialize(b);

            base.IsNew = false;
            SetModified(false);
        }


        /// <summary>
        /// Writes indented UTF-8 XML. The using block closes the file even when serialization
        /// throws.
        /// </summary>
        private void SaveDocument(string filePath)
        {
            DocumentSerializer serializer = DocumentSerializer.Instance();
            using (var w = new XmlTextWriter(filePath, Encoding.UTF8))
            {
                w.Formatting = Formatting.Indented;
                serializer.WriteDocument(w, this);
            }
        }

        /// <summary>
        /// b is the file path and c the container id that every saved server's provider must match.
        /// e is a preset dialog answer; when it is null the user is asked. i is the document name
        /// used in messages, and m is the include selection, which is cleared and refilled. n and o
        /// receive the results. If the reader returns a null model, m, n and o are left as passed
        /// in.
        /// </summary>
        public static void LoadDocumentFile(string b, Guid c, Nullable<DialogChoice> e, string i, IncludeSelection m, ref DocumentOptions n, ref GenerationModel o)
        {
            Guard.ArgumentNotNullOrEmpty(b, "fileName");

            DocumentSerializer document = DocumentSerializer.Instance();

            SerializationModel model = null;

            try
            {
                using (var reader = new XmlTextReader(b, new StreamReader(b)))
                {
                    // A null resolver stops the reader from resolving external resources such as
                    // DTDs while parsing.
                    reader.XmlResolver = null;
                    model = document.ReadDocument(reader);
                }
            }
            catch (XmlSerializationException ex)
            {
                // Serialization failures become a MessageException that carries the file name and
                // the failing line number, and it keeps the inner exception.
                throw new MessageException(string.Format(CultureInfo.CurrentCulture, DocumenterSR.InvalidDdocDocumentFile, Path.GetFileName(b), ex.LineNumber), ex.InnerException);
            }

            if (model != null)
            {

                // A single server saved under a different provider id rejects the whole file. The
                // message names the product registered for that provider's container.
                if (model.Settings.Servers != null && model.Settings.Servers.Any(s => s.Provider != c))
                {
                    IProductInfo productInfo = ServiceManager.GetContainer(c).Resolve<IProductInfo>();
                    throw new MessageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.DocumentUnknownProvider, productInfo.GetString(ProductInfoString.Title)));
                }

                var connectionExists = false;

                var connections = new List<ConnectionEntry>();

                // Each saved server becomes an entry that pairs its model with the live connection
                // matched by connection string, name and category. The connection is null when no
                // match is found, and connectionExists is then set.
                foreach (ConnectionSerializationModel connectionModel in model.Settings.Servers ?? Enumerable.Empty<ConnectionSerializationModel>())
                {
                    IDataConnection connection = ServiceManager.GetService<IDataConnectionService>().FindConnection(c, connectionModel.ConnectionString, connectionModel.ConnectionName, connectionModel.CategoryId);
                    connections.Add(new ConnectionEntry(connectionModel, connection));
                    if (connection == null)
                    {
                        connectionExists = true;
                    }
                }

                // Connections that were found are gathered first, so the picker below can offer
                // them alongside the others.
                var connectionList = new List<IDataConnection>(connections.Count);

                foreach (ConnectionEntry entry in connections)
                {
                    if (entry.GetConnection() != null)
                    {
                        connectionList.Add(entry.GetConnection());
                    }
                }

                if (connectionExists)
                {
                    // Each unmatched entry takes its answer from e, or else from a three-button
                    // dialog whose first button is the default and whose third is the cancel
                    // choice. Cancel skips only this entry; later missing entries are still
                    // handled.
                    foreach (ConnectionEntry entry in connections)
                    {
                        if (entry.GetConnection() == null)
                        {
                            string msg = string.Format(DbStringsRes.ConnectionNotFoundText, i, entry.GetModel().ConnectionString, string.Empty);
                            DialogChoice choice = e.HasValue ? e.Value : (DialogChoice)ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner, msg, DbStringsRes.ConnectionNotFound, new string[]
                            {
								DbStringsRes.CreateNewConnectionButton,
								DbStringsRes.ChooseExistingConnectionButton,
								GlossaryRes.CancelButton
                            }, 0, 2, MessageIcon.Question);

                            switch (choice)
                            {
                                case DialogChoice.Cancel:
                                    continue;
                                case DialogChoice.CreateNew:
                                    // Builds a new connection from the saved category, string and
                                    // name, and appends it to the list.
                                    connectionList.Add(SytaTorUtils.CreateConnection(c, entry.GetModel().CategoryId, i, entry.GetModel().ConnectionString, entry.GetModel().ConnectionName, ConnectionCreationOptions.Default));
                                    break;
                                case DialogChoice.ChooseExisting:
                                    {
                                        ConnectionListViewModel viewModel = ConnectionListViewModel.Create(ServiceManager.GetContainer(c), connectionList.ToArray());
                                        if (new ConnectionPickerForm(viewModel, null).ShowDialog(ServiceManager.MainWindow) != DialogResult.Cancel)
                                        {
                                            // When the picker is confirmed, its included
                                            // connections replace the whole list, so any
                                            // connection left unselected there is dropped.
                                            connectionList = new List<IDataConnection>(viewModel.GetIncludedConnections());
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                }

                // The options are built from the final connection list, which may be empty if
                // every missing connection was cancelled.
                n = new DocumentOptions(connectionList, null);
                m.Clear();
                var utils = ServiceManager.GetContainer(c).Resolve<DocModelUtils>();
                foreach (IncludedSerializationModel included in model.IncludedSection)
                {
                    // Each saved uid goes through ValidateUidForDocModlel before it is stored. The
                    // DocModelUtils version returns the uid unchanged, but the method is virtual.
                    m.Add(utils.ValidateUidForDocModlel(included.Uid), included.Included);
                }

                n.GenerationOptions.FileName = model.Settings.FileName;
                n.GenerationOptions.FileFormat = model.Settings.FileFormat;
                n.GenerationOptions.OpenAfterGeneration = model.Settings.OpenAfterGeneration;
                n.GenerationOptions.AppendTimestamp = model.Settings.AppendTimestamp;

                // When the file has no format options, the defaults of the new DocumentOptions
                // stay in place.
                if (model.Settings.FormatOptions != null)
                {
                    n.GenerationOptions.FormatOptions.LoadFrom(model.Settings.FormatOptions);
                }

                // A fresh GenerationModel receives the cover-page settings. It stays pending in
                // the caller's field until a model is assigned.
                o = new GenerationModel();
                o.Author = model.Settings.Autor;
                o.Copyright = model.Settings.Copyright;
                o.CreatedDateFormat = model.Settings.CreatedDateFormat;
                o.Description = model.Settings.Description;
                o.EnableBreadcrumbs = model.Settings.EnableBreadcrumbs;
                o.Header = model.Settings.Header;
                o.Title = model.Settings.Title;
                o.TitleImage = model.Settings.TitleImage;
                o.Style = model.Settings.Style;
            }
        }

        /// <summary>
        /// Results go straight into _properties and _generationModel. The model is reloaded only
        /// when at least one connection survived; otherwise the UI shows the no-connections state.
        /// </summary>
        private void Initialize(string b)
        {
            LoadDocumentFile(b, GetContainerId(), null, Name, GetIncludeSelection(), ref _properties, ref _generationModel);
            
            if ((Properties != null) && (Properties.Connections.Length > 0))
            {
                GetController().ReloadModel();
            }
            else
            {
                GetController().UpdateUiState(StartupState.NoConnections);
            }
        }

        /// <summary>
        /// Copies the cover-page fields from c into b one by one and leaves c unchanged. Both
        /// arguments must be non-null.
        /// </summary>
        public static void CopyGenerationModel(GenerationModel b, GenerationModel c)
        {
            b.Author = c.Author;
            b.Copyright = c.Copyright;
            b.CreatedDateFormat = c.CreatedDateFormat;
            b.Description = c.Description;
            b.EnableBreadcrumbs = c.EnableBreadcrumbs;
            b.Header = c.Header;
            b.Title = c.Title;
            b.Style = c.Style;
            b.TitleImage = c.TitleImage;
        }

        /// <summary>
        /// b is preferred: when it exists it is loaded like a normal file, so the name is set and
        /// the document is unmodified and not new. Otherwise c is only initialized, and the new and
        /// modified flags keep their current values.
        /// </summary>
        public void RestoreDocument(string b, string c)
        {
            if (File.Exists(b))
            {
                Load(b);
            }
            else if (File.Exists(c))
            {
                Initialize(c);
            }
        }

        /// <summary>
        /// Only a document that is still new is written to b. The return value tells the caller
        /// whether a restore file was written.
        /// </summary>
        public bool SaveForRestore(string b)
        {
            if (IsNew)
            {
                SaveDocument(b);
            }

            return IsNew;
        }

        /// <summary>
        /// Order matters here. The include selection exists before the controller, the controller
        /// is built before the view it is passed to, and the command helper is created before
        /// commands are registered. The document ends modified, so a new project counts as unsaved.
        /// </summary>
        public DocumenterDocument(IIocContainer container, String fileName, String storageName)
            :
            base(null, null, storageName)
        {
            Tracer.WriteInfoLine("DocumenterDocument: Create.");

            this._container = container;

            SetFileName(fileName);
            base.IsNew = true;
            SetIncludeSelection(new IncludeSelection());
            
            // Seeds the selection so the cover page is included by default, under the key
            // "Root[Project].CoverPage[CoverPage]".
            GetIncludeSelection().Add(string.Format("{0}.{1}[{2}]", "Root[Project]", "CoverPage", "CoverPage"), true);

            SetController(new DocumentController(this));

            SetView(new DesignView(GetController()));
            GetController().SetRibbonState(GetView());

            GetView().Document = this;

            // Registers the design view as this document's single visible view, with image index
            // -1.
            DocumentView view = new DocumentView("Design",
                                                                        GlossaryRes.Design,
                                                                        "DataGenerator",
                                                                        "DataGeneration",
                                                                        -1);

            view.Control = GetView();
            view.Visible = true;
            base.RegisterView(view);
            
            
            _commandTargetHelper = new CommandTargetHelper();
            RegisterDocumenterCommands();
            
            GetController().BuildViews();
            
            
            SetModified(true);
        }

        public Devart.SytaTor.Documenter.DocModel Model
        {
            get { return this._model; }
            // Setting a model moves any pending cover-page settings from the loaded file into the
            // model's CoverPage property, then drops the pending copy. Later reads then go through
            // the model. A reloaded model keeps the cover page of the model it replaces.
            internal set { this._generationModel = this._generationModel ?? this._model?.GetPropertyValue<GenerationModel>("CoverPage");
                this._model = value;

                if (this._generationModel != null)
                {
                    CopyGenerationModel(GetGenerationModel(), this._generationModel);
                    this._generationModel = null;
                }
            }
        }

        /// <summary>
        /// Before a model exists this returns the pending copy, which may be null. Afterwards it
        /// reads the CoverPage property from the model, so both paths serve the same settings.
        /// </summary>
        public Devart.SytaTor.Documenter.GenerationModel GetGenerationModel()
        {
            if (Model == null)
            {
                return this._generationModel;
            }

            return Model.GetPropertyValue<GenerationModel>("CoverPage");
        }

        public DocumentOptions Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }

        public override Int32 ImageId
        {
            get { return 3000; }
        }

        public override bool CanUndo
        {
            get { return false; }
        }

        public override bool CanRedo
        {
            get { return false; }
        }
        
        /// <summary>
        /// Gets the IIocContainer instance associated with the Document.
        /// </summary>
        public IIocContainer GetContainer()
        {
            return _container;
        }
        
        public DocumentController GetController()
        {
            return _controller;
        }

        private void SetController(DocumentController value)
        {
            _controller = value;
        }
        
        public DesignView GetView()
        {
            return _view;
        }

        private void SetView(DesignView value)
        {
            _view = value;
        }
        
        public IncludeSelection GetIncludeSelection()
        {
            return _includeSelection;
        }

        private void SetIncludeSelection(IncludeSelection value)
        {
            _includeSelection = value;
        }
        
        /// <summary>
        /// Gets an Id associated with the Document.
        /// </summary>
        /// <returns>An Id of the Document.</returns>
        public Guid GetContainerId()
        {
            return _container.Id;
        }
        
        /// <summary>
        /// Gets a value indicating whether the Document has been disposed.
        /// </summary>
        /// <returns>True, if the Document is disposed; false otherwise.</returns>
        public Boolean IsDisposed()
        {
            return Disposed;
        }
        
        /// <summary>
        /// Returns error associated with this line or NULL.
        /// </summary>
        /// <param name="category">Error category</param>
        /// <param name="description">Error description</param>
        /// <param name="help">Help hint</param>
        /// <param name="tag">Error-specific information</param>
        /// <returns>IError instance</returns>
        IError IErrorProvider.AddError(ErrorCategory category, string description, string help, object tag)
        {
            // This document does not accept new errors; any attempt throws NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Whether the specified IError object can be navigated.
        /// </summary>
        bool IErrorProvider.CanNavigate(IError error)
        {
            return false;
        }

        /// <summary>
        /// Navigate to the specified IError object.
        /// </summary>
        void IErrorProvider.NavigateToError(IError error)
        {
        }

        /// <summary>
        /// Raised when an IError is removed from the error provider.
        /// </summary>
        void IErrorProvider.OnRemoveError(IError error)
        {
        }

        /// <summary>
        /// ICommandTarget implementation
        /// </summary>
        public CommandStatus InvokeCommand(ICommand command, object arg)
        {
            return _commandTargetHelper.InvokeCommand(command, arg);
        }

        /// <summary>
        /// ICommandTarget implementation
        /// </summary>
        public CommandStatus UpdateCommand(ICommand command, object arg)
        {
            return _commandTargetHelper.UpdateCommand(command, arg);
        }
        
        public void RegisterCommandHandlers(string commandName, string commandSet, CommandHandler defCommand, CommandHandler updateCommand)
        {
            _commandTargetHelper.RegisterCommandHandlers(commandName, commandSet, defCommand, updateCommand);
        }
        
        /// <summary>
        /// Gets the ShortcutContext associated with the Document.
        /// </summary>
        public string ShortcutContext
        {
            get { return null; }
        }
        
        /// <summary>
        /// Releases all Document resources.
        /// </summary>
        /// <param name="disposing">True if reclaim managed and unmanaged resources, otherwise false.</param>
        protected override void Dispose(Boolean disposing)
        {
            // Managed cleanup disposes the controller. It removes errors under this document's
            // moniker only when an error list service is available.
            if (disposing)
            {
                IsDisposing = true;
                GetController().Dispose();
                
                var errorService = ServiceManager.TryGetService<IErrorListService>();
                if (errorService != null)
                {
                    errorService.RemoveErrors(base.Moniker);
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The view's flag is updated before the base state so that both agree. The view must
        /// already be set, which the constructor does before it first calls this.
        /// </summary>
        public override void SetModified(Boolean b)
        {
            GetView().Modified = b;
            
            base.SetModified(b);
        }
        
        /// <summary>
        /// A method that is called when the Document is closed.
        /// </summary>
        public override void OnClose()
        {
            // The controller's tree is refreshed before the base close runs.
            GetController().RefreshTree();
            base.OnClose();
        }
        
        /// <summary>
        /// Wrapper for the property FileName.
        /// </summary>
        /// <param name="value">New file name.</param>
        internal void SetFileName(string value)
        {
            // Name is recomputed from the path only when the path actually changes.
            if (this.FileName != value)
            {
                this.FileName = value;
                this.Name = Path.GetFileName(FileName);
            }
        }

        /// <summary>
        /// Each save command is registered with QueryCommandHandler as its default handler and
        /// DocumentCommandHandler as its update handler.
        /// </summary>
        private void RegisterDocumenterCommands()
        {
            RegisterCommandHandlers("Save", "Standard", QueryCommandHandler, DocumentCommandHandler);
            RegisterCommandHandlers("SaveAll", "Standard", QueryCommandHandler, DocumentCommandHandler);
            RegisterCommandHandlers("SaveAs", "Standard", QueryCommandHandler, DocumentCommandHandler);
        }

        /// <summary>
        /// Reports NotSupported for every invocation.
        /// </summary>
        private void QueryCommandHandler(ICommand args, ref CommandStatus status, object userData)
        {
            status = CommandStatus.NotSupported;
        }

        /// <summary>
        /// Provides command handling for documenter service.
        /// </summary>
        /// <param name="command">Command object.</param>
        /// <param name="status">Command execution status.</param>
        /// <param name="userData">Additional information.</param>
        private void DocumentCommandHandler(ICommand command, ref CommandStatus status, object userData)
        {
            // With no progress active the command is reported as NotSupported. During progress it
            // stays visible but disabled and is marked Handled, so saving is unavailable while
            // progress runs.
            if (GetController().IsProgressActive() == false)
            {
                status = CommandStatus.NotSupported;
                return;
            }

            command.Visible = true;
            command.Enabled = false;
            

            status = CommandStatus.Handled;
        }

        /// <summary>
        /// Represents the command target helper.
        /// </summary>
        private CommandTargetHelper _commandTargetHelper;

        /// <summary>
        /// Pairs a saved server model with the live connection found for it, which is null when no
        /// match exists. It lets the loader ask about missing connections after all lookups are
        /// done.
        /// </summary>
        private class ConnectionEntry
        {
            private Devart.SytaTor.Documenter.Serialization.ConnectionSerializationModel model;
            private Devart.SytaTor.IDataConnection connection;

            public ConnectionEntry(Devart.SytaTor.Documenter.Serialization.ConnectionSerializationModel b, Devart.SytaTor.IDataConnection c)
            {
                SetModel(b);
                SetConnection(c);
            }

            public Devart.SytaTor.Documenter.Serialization.ConnectionSerializationModel GetModel()
            {
                return model;
            }

            public void SetModel(Devart.SytaTor.Documenter.Serialization.ConnectionSerializationModel b)
            {
                model = b;
            }

            public Devart.SytaTor.IDataConnection GetConnection()
            {
                return connection;
            }

            public void SetConnection(Devart.SytaTor.IDataConnection b)
            {
                connection = b;
            }
        }
    }
}
