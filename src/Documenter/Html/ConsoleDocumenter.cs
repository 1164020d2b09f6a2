/*
 * Drives one console documentation run, using a describer and an exporter from the provider's
 * service container. Either LoadProject or ConnectToDatabase fills documentOptions and builds the
 * model. SelectDatabases or SelectAllDatabases then picks databases under the model's Servers
 * member, records them in the shared IncludeSelection and describes each one.
 * GenerateDocumentation exports the model last. Every asynchronous step is awaited with
 * WaitForTask, and progress and errors go back through the CommandLineProvider.
 */
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.ConsoleMode;
using Devart.SytaTor.Documenter.Model;
using Devart.SytaTor.Repository;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Documenter.Html
{
    internal class ConsoleDocumenter
    {
        private DocumentOptions documentOptions;
        private DocModel model;
        private DescriberController describer;
        private ITextCache textCache;
        private IIocContainer container;
        /// <summary>
        /// Databases picked by the last Select call; null until then, which DoWorkInternal treats
        /// as nothing selected.
        /// </summary>
        private DocModel[] targetDatabases;
        /// <summary>
        /// Manual-reset handle that LoadProject waits on for each asynchronous connection open;
        /// openError carries a failure from the handler back to it.
        /// </summary>
        private EventWaitHandle openWaitHandle;
        private Exception openError;
        private CommandLineProvider commandLineProvider;
        /// <summary>
        /// Selection of model items by uid, shared by BuildModel, DescribeAsync and
        /// FilterDatabases; it starts empty and is filled by project loading or by this class.
        /// </summary>
        private IncludeSelection includedItems;

        public ConsoleDocumenter(Guid providerId, CommandLineProvider provider)
        {
            container = ServiceManager.GetContainer(providerId);
            textCache = new TextCache(container.Resolve<IProductInfo>());
            SetIncludedItems(new IncludeSelection());
            describer = new DescriberController(container, textCache);
            // Describer errors are traced and printed without stopping the run.
            describer.ErrorOccurred += delegate (object s, Devart.Shell.EventArgs<Exception> e)
            {
                provider.ReportError(e.Value);
            };
            openWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            commandLineProvider = provider;
        }

        public string GetDatabaseName()
        {
            // Needs documentOptions, so it is valid only after ConnectToDatabase or LoadProject;
            // after ConnectToDatabase the first connection is the one made from the connection
            // string.
            return documentOptions.Connections[0].ConnectionSupport.Database;
        }

        public Devart.SytaTor.Documenter.Model.GenerationOptions GetGenerationOptions()
        {
            return documentOptions.GenerationOptions;
        }

        public GenerationModel GetCoverPageModel()
        {
            // Needs the model built; these cover-page settings are the ones InitializeOptions
            // later overwrites.
            return model.GetPropertyValue<GenerationModel>("CoverPage");
        }

        public IncludeSelection GetIncludedItems()
        {
            return includedItems;
        }

        private void SetIncludedItems(IncludeSelection value)
        {
            includedItems = value;
        }

        public DocModel[] GetTargetDatabases()
        {
            return targetDatabases;
        }

        public void ConnectToDatabase(string connectionString)
        {
            // Creates a temporary connection from the connection string; a null result maps to
            // exit code 15.
            IDataConnection dataConnection = SytaTorUtils.CreateConnection(container.Id, string.Empty, connectionString, string.Empty, ConnectionCreationOptions.Temporary);
            if (dataConnection == null)
            {
                throw new CommandLineException(15, DbStringsRes.ConnectionNotFound);
            }
            dataConnection.SuppressConnectForm = true;
            // Opened synchronously here, unlike on the project path, so a DbException propagates
            // to DoWorkInternal.
            dataConnection.Open();
            List<IDataConnection> connections = new List<IDataConnection>
            {
                dataConnection
            };
            // Replaces any options a project load set, so this connection is the only one used
            // afterwards.
            documentOptions = new DocumentOptions(connections, null);
            BuildModel(connections.ToArray());
            // With an empty selection the cover page would be left out, so it is marked included
            // and its uid key is added; the interpolation makes that key
            // Root[Project].CoverPage[CoverPage].
            if (!GetIncludedItems().Any())
            {
                GetCoverPageModel().Included = true;
                GetIncludedItems().Add($"{"Root[Project]"}.{"CoverPage"}[{"CoverPage"}]", true);
            }
        }

        public void LoadProject(string fileName)
        {
            GenerationModel generationModel = null;
            try
            {
                // Fills documentOptions and generationModel by reference and may add stored
                // selections to includedItems; any failure becomes exit code 30 with the original
                // kept as inner exception.
                DocumenterDocument.LoadDocumentFile(fileName, container.Id, DialogChoice.None, Path.GetFileName(fileName), GetIncludedItems(), ref documentOptions, ref generationModel);
            }
            catch (Exception inner)
            {
                throw new CommandLineException(30, inner.Message, inner);
            }
            if (documentOptions.Connections.Count() == 0)
            {
                throw new CommandLineException(40, string.Format(DocumenterSR.ErrorConnectionNotSpecifiedCmd, fileName));
            }
            // Cleared before opening so an error from an earlier load is not rethrown; if several
            // opens fail, the last error is kept and thrown only after every connection has been
            // tried.
            openError = null;
            foreach (IDataConnection dataConnection in documentOptions.Connections)
            {
                if (!dataConnection.IsOpen)
                {
                    // Connections are opened one at a time; each wait blocks until
                    // OnConnectionOpened signals. Reset comes before OpenAsync, so a quick signal
                    // is not cleared.
                    dataConnection.ConnectionSupport.OpenAsyncCompleted += OnConnectionOpened;
                    openWaitHandle.Reset();
                    dataConnection.ConnectionSupport.OpenAsync();
                    openWaitHandle.WaitOne();
                }
            }
            if (openError != null)
            {
                throw openError;
            }
            // The model is built after all opens finish; the cover-page values saved in the
            // project are then copied into the new model.
            BuildModel(documentOptions.Connections);
            DocumenterDocument.CopyGenerationModel(GetCoverPageModel(), generationModel);
        }

        public void SelectAllDatabases()
        {
            // includeAll ignores the Included flags and takes every database found.
            targetDatabases = CollectDatabases(model, true);
            DescribeTargetDatabases();
        }

        public void SelectDatabases(string[] names)
        {
            // Null names keep only databases already marked included; a name list filters by name
            // and rewrites both the flags and the selection. Either way each target is then
            // described.
            targetDatabases = ((names == null) ? CollectDatabases(model, false) : FilterDatabases(model, GetIncludedItems(), names));
            DescribeTargetDatabases();
        }

        public void GenerateDocumentation()
        {
            DocumentExporter exporter = new DocumentExporter(container);
            // Blocks until export ends; a fault surfaces as AggregateException from Task.Wait,
            // which DoWorkInternal inspects.
            TaskExtensions.WaitForTask(exporter.GenerateDocumentAsync(model, documentOptions.GenerationOptions, commandLineProvider.CreateProgress(ProgressKind.Generate, null)));
        }

        private void BuildModel(IDataConnection[] connections)
        {
            describer.CreateControllers(connections);
            // One Server progress per connection, titled with that connection's name, is passed to
            // the model build.
            List<IProgress> progresses = new List<IProgress>(connections.Length);
            foreach (IDataConnection dataConnection in connections)
            {
                progresses.Add(commandLineProvider.CreateProgress(ProgressKind.Server, dataConnection.Name));
            }
            Task<DocModel> task = describer.BuildModelAsync(GetIncludedItems(), progresses.ToArray());
            TaskExtensions.WaitForTask(task);
            // The task has already completed, so GetResult returns the model without blocking.
            model = task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Walks the Servers member. A server entry that is itself a collection is read as a list
        /// of databases and the result is returned at once, without visiting later entries;
        /// otherwise the databases are the items of any collection-valued member of the server. The
        /// capacity of 5 is only an initial size.
        /// </summary>
        private static DocModel[] CollectDatabases(DocModel root, bool includeAll)
        {
            IEnumerable<IDocModel> memberValue = root.GetMemberValue<IEnumerable<IDocModel>>("Servers");
            List<DocModel> databases = new List<DocModel>(5);
            foreach (IDocModel docModel in memberValue)
            {
                DocModelCollection serverCollection = docModel as DocModelCollection;
                if (serverCollection != null)
                {
                    foreach (DocModel docModel2 in serverCollection)
                    {
                        if (docModel2.Included | includeAll)
                        {
                            databases.Add(docModel2);
                        }
                    }
                    return databases.ToArray();
                }
                foreach (IProperty property in docModel.Members)
                {
                    DocModelCollection docModelCollection = property.Value as DocModelCollection;
                    if (docModelCollection != null)
                    {
                        foreach (DocModel docModel3 in docModelCollection)
                        {
                            if (docModel3.Included | includeAll)
                            {
                                databases.Add(docModel3);
                            }
                        }
                    }
                }
            }
            return databases.ToArray();
        }

        private static DocModel[] FilterDatabases(DocModel root, IncludeSelection selection, string[] names)
        {
            // Wanted names are lower-cased, so matching is case-insensitive: hr selects a database
            // named HR. An empty set matches every database.
            HashSet<string> wantedNames = new HashSet<string>();
            if (names != null)
            {
                foreach (string name in names)
                {
                    wantedNames.Add(name.ToLowerInvariant());
                }
            }
            IEnumerable<IDocModel> memberValue = root.GetMemberValue<IEnumerable<IDocModel>>("Servers");
            List<DocModel> databases = new List<DocModel>(5);
            foreach (IDocModel docModel in memberValue)
            {
                ((IIncludable)docModel).Included = true;
                DocModelCollection docModelCollection = docModel as DocModelCollection;
                selection.Add(UidHelper.CreateUid(docModel), true);
                if (docModelCollection != null)
                {
                    foreach (DocModel docModel2 in docModelCollection)
                    {
                        if (wantedNames.Count == 0 || wantedNames.Contains(docModel2.Name.ToLowerInvariant()))
                        {
                            docModel2.Included = true;
                            selection.Add(UidHelper.CreateUid(docModel2), true);
                            databases.Add(docModel2);
                        }
                        else if (docModel2.Included)
                        {
                            docModel2.Included = false;
                            selection.Remove(UidHelper.CreateUid(docModel2));
                        }
                    }
                    // As in CollectDatabases, the first collection-shaped server ends the search.
                    return databases.ToArray();
                }
                foreach (IProperty property in docModel.Members)
                {
                    DocModelCollection docModelCollection2 = property.Value as DocModelCollection;
                    if (docModelCollection2 != null)
                    {
                        foreach (DocModel docModel3 in docModelCollection2)
                        {
                            if (wantedNames.Count == 0 || wantedNames.Contains(docModel3.Name.ToLowerInvariant()))
                            {
                                docModel3.Included = true;
                                selection.Add(UidHelper.CreateUid(docModel3), true);
                                databases.Add(docModel3);
                            }
                            else if (docModel3.Included)
                            {
                                docModel3.Included = false;
                                selection.Remove(UidHelper.CreateUid(docModel3));
                            }
                        }
                    }
                }
            }
            return databases.ToArray();
        }

        private void DescribeTargetDatabases()
        {
            // Databases are described one at a time, each with its own progress titled by
            // DatabaseLoading plus the database name.
            foreach (DocModel docModel in targetDatabases)
            {
                DescriberController controller = describer;
                IDocModel[] models = new DocModel[]
                {
                    docModel
                };
                TaskExtensions.WaitForTask(controller.DescribeAsync(models, GetIncludedItems(), commandLineProvider.CreateProgress(ProgressKind.Database, docModel.Name)));
            }
        }

        /// <summary>
        /// The error is stored before Set, so LoadProject sees it when it resumes.
        /// </summary>
        private void OnConnectionOpened(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // Exit code 40 matches the one DoWorkInternal returns for a failed direct
                // connection.
                openError = new CommandLineException(40, e.Error.Message);
            }
            openWaitHandle.Set();
        }
    }
}
