using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Repository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Documenter.Html
{
  /// <summary>
  /// Defines a component that provides an access to a server with reference to object repository.
  /// </summary>
  internal sealed class ObjectRepositoryController : IDisposable, IErrorHandler
  {
    /// <summary>
    /// Variable to use for async filling
    /// </summary>
    private IObjectRepository fillRepository;

    /// <summary>
    /// This store a root model
    /// </summary>
    private IObjectRepository modelRepository;

    /// <summary>
    /// Reference to connection support object
    /// </summary>
    private IDataConnectionSupport connectionSupport;

    /// <summary>
    /// Container for get references
    /// </summary>
    private IIocContainer container = null;

    /// <summary>
    /// Synchronization raw access to the database.
    /// </summary>
    private int rawAccessCount = 0;

    /// <summary>
    /// Synchronization access to the model
    /// </summary>
    private int modelAccessCount = 0;

    /// <summary>
    /// Model chaged?
    /// </summary>
    private bool modelChanged = true;

    /// <summary>
    /// Synchro object.
    /// </summary>
    private object syncRoot = new object();

    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectRepositoryController"/> class.
    /// </summary>
    /// <param name="container">The container.</param>
    /// <param name="support">The support.</param>
    /// <exception cref="InvalidOperationException">The connection is not specified.</exception>
    public ObjectRepositoryController(IIocContainer container, IDataConnectionSupport support)
    {
      if (support == null)
      {
        throw new InvalidOperationException("The connection is not specified.");
      }

      this.container = container;
      this.connectionSupport = support;

      var source = container.Resolve<IDbObjectSourceConnection>("ServerSource", support, string.Empty);
      RepositoryOptions options = new RepositoryOptions(source);
      options.ErrorHandler = this;
      options.DetectDependencies = true;
      this.fillRepository = container.Resolve<IObjectRepository>(options);

      var mapper = container.Resolve<IServerObjectMapper>(source);
      mapper.ReaderProvider = container.Resolve<IServerReaderProvider>("DocumenterReaderProvider");
      this.fillRepository.Mapper = mapper;
    }

    /// <summary>
    /// Gets the data connection support.
    /// </summary>
    /// <returns>The data connection support.</returns>
    public IDataConnectionSupport GetConnectionSupport()
    {
      return connectionSupport;
    }

    /// <summary>
    /// Returns connection controller status.
    /// </summary>
    public bool HasActiveOperations()
    {
      return rawAccessCount > 0 || modelAccessCount > 0;
    }

    /// <summary>
    /// Asynchronous fills document repository structure with values.
    /// </summary>
    /// <param name="progress">Fill progress.</param>
    public async Task<IDbObjectModel> GetServerModelAsync(IProgress progress)
    {
      // Only one server fill may run at a time; a second caller finds the counter already at 1 and
      // is rejected.
      if (1 == Interlocked.Exchange(ref rawAccessCount, 1))
      {
        AlreadyRunningException exAlreadyRunning = new AlreadyRunningException();
        progress.SetMessage(exAlreadyRunning);
        throw exAlreadyRunning;
      }

      if (connectionSupport.DataConnection == null)
      {
        var exNoConnection = new InvalidOperationException(DocumenterSR.ErrorConnectionNotSpecified);
        progress.SetMessage(exNoConnection);
        Interlocked.Exchange(ref rawAccessCount, 0);
        throw exNoConnection;
      }

      try
      {
        await fillRepository.FillAsync(progress);
        // The filled repository becomes the model repository, so DescribeObjectAsync can reuse it
        // without filling again.
        modelRepository = this.fillRepository;
        modelChanged = false;
      }
      catch (Exception exception) when (exception is OperationCanceledException || exception is DbException)
      {
        ServiceManager.Messages?.ShowError(null, exception);
        Interlocked.Exchange(ref rawAccessCount, 0);
        // A cancellation that wraps a database error is rethrown as the database error, so callers
        // see the real cause.
        throw exception is OperationCanceledException && exception.InnerException is DbException ? exception.InnerException : exception;
      }

      IDbObjectModel result;

      try
      {
        progress.CancellationToken.ThrowIfCancellationRequested();
        result = this.fillRepository.GetRootObjects(DbObjectType.Server).First();
      }
      finally
      {
        // The counter is reset even if GetRootObjects throws; otherwise every later fill would be
        // rejected as already running.
        Interlocked.Exchange(ref rawAccessCount, 0);
      }

      return result;
    }

    /// <summary>
    /// Asynchronous finds database by name.
    /// </summary>
    /// <param name="rootObject">Name of database for searching.</param>
    /// <param name="rootObjectType">Type of object to search.</param>
    /// <param name="progress">Describe progress.</param>
    public async Task<IDbObjectModel> DescribeObjectAsync(string rootObject, DbObjectType rootObjectType, IProgress progress)
    {
      Tracer.WriteInfoLine("ObjectRepositoryController.DescribeAsync started");

      try
      {
        // Waits in 500 ms steps until this call is the only raw access; the increment is undone
        // before each wait so other callers can get in.
        while (Interlocked.Increment(ref rawAccessCount) > 1)
        {
          // Wait a moment before trying again
          Interlocked.Decrement(ref rawAccessCount);

          await Task.Factory.StartNew(() =>
          {
            Thread.Sleep(500);
          });
        }

        lock (syncRoot)
        {
          // The repository is rebuilt here after ReleaseOperation or a failed lookup has disposed
          // it, and is marked changed so it is filled before use.
          if (modelRepository == null)
          {
            var source = container.Resolve<IDbObjectSourceConnection>("ServerSource", connectionSupport, string.Empty);
            RepositoryOptions options = new RepositoryOptions(source);
            options.ErrorHandler = this;
            options.DetectDependencies = true;
            modelRepository = container.Resolve<IObjectRepository>(options);

            var mapper = container.Resolve<IServerObjectMapper>(source);
            mapper.ReaderProvider = container.Resolve<IServerReaderProvider>("DocumenterReaderProvider");
            modelRepository.Mapper = mapper;

            modelChanged = true;
          }

          // Counted under the lock so ReleaseOperation cannot dispose the repository while this
          // call is using it; each call must be paired with one ReleaseOperation.
          modelAccessCount++;
        }

        if (modelChanged)
        {
          await modelRepository.FillAsync(null);
        }

        progress.CancellationToken.ThrowIfCancellationRequested();

        var rootObjects = modelRepository.GetRootObjects(DbObjectType.Server);

        if (rootObjects.Count == 0)
        {
          // Dropping the repository makes the next call build and fill a fresh one instead of
          // reusing the empty result.
          modelRepository = null;
          throw new MessageException(string.Format(DocumenterSR.ErrorServerModelNotFound, rootObject));
        }

        IList<IDbObjectModel> listOfMembers = 
          rootObjects.First().Members.GetMembersOfType(rootObjectType);

        container.Resolve<ISchemaObjectNameConverter>();
        IDbObjectModel rootDbObjectModel = null;

        for (int i = 0; i < listOfMembers.Count; i++)
        {
          // A match on either the valid name or the UID is accepted, both compared
          // case-sensitively; the first match wins.
          if (string.Equals(listOfMembers[i].ModelName.ValidName, rootObject, StringComparison.Ordinal) ||
            string.Equals(listOfMembers[i].UID, rootObject, StringComparison.Ordinal))
          {
            rootDbObjectModel = listOfMembers[i];
            rootDbObjectModel.Name = listOfMembers[i].Name;
            break;
          }
        }

        if (rootDbObjectModel == null)
        {
          throw new MessageException(string.Format(DocumenterSR.ErrorDatabaseModelNotFound, rootObject));
        }

        await modelRepository.LoadUpAsync(new List<ModelLoadUpInfo> { new ModelLoadUpInfo(rootDbObjectModel) }, progress);

        progress.CancellationToken.ThrowIfCancellationRequested();

        return rootDbObjectModel;
      }
      catch (OperationCanceledException)
      {
        throw;
      }
      catch (Exception)
      {
        // If cancellation was requested, any failure is reported as cancellation instead of the
        // underlying error.
        progress.CancellationToken.ThrowIfCancellationRequested();
        throw;
      }
      finally
      {
        // Pairs with the successful increment in the wait loop, so it runs on every exit path.
        Interlocked.Decrement(ref rawAccessCount);
      }
    }

    public void Dispose()
    {
      if (this.fillRepository != null)
      {
        if (this.modelRepository == this.fillRepository)
        {
          this.modelRepository = null;
        }

        this.fillRepository.Dispose();
        this.fillRepository = null;
      }

      if (this.modelRepository != null)
      {
        this.modelRepository.Dispose();
        this.modelRepository = null;
      }
    }

    /// <summary>
    /// This did when signall come from bg thread
    /// </summary>
    internal void ReleaseOperation()
    {
      // The repository is released only when no raw access and no model access is left.
      lock (syncRoot)
      {
        modelAccessCount--;

        if (modelRepository != null && rawAccessCount == 0 && modelAccessCount == 0)
        {
          if (modelRepository != fillRepository)
          {
            modelRepository.Dispose();
          }

          modelRepository = null;
        }
      }
    }

    /// <summary>
    /// Called by nested repository controller when a non-critical error occurs. 
    /// </summary>
    /// <param name="exception">An exception.</param>
    /// <param name="category"><see cref="Devart.Shell.ErrorCategory"/>.</param>
    /// <returns>true if non-critical error occurs.</returns>
    bool IErrorHandler.ProcessException(Exception exception, ErrorCategory category)
    {
      // Database, invalid-operation and System.Data null-reference errors are all treated as
      // connection errors.
      if (exception is DbException)
      {
        return ProcessException(exception, true);
      }

      if (exception.InnerException is DbException)
      {
        return ProcessException(exception, true);
      }

      if (exception is InvalidOperationException)
      {
        return ProcessException(exception, true);
      }

      if (exception is NullReferenceException)
      {
        return exception.Source == "System.Data" ? ProcessException(exception, true) : false;
      }

      return exception is MessageException ? ProcessException(exception, false) : false;
    }

    /// <summary>
    /// Process exception.
    /// </summary>
    /// <param name="exception">Error occurred.</param>
    /// <param name="isConnectionError">Implemetation can alert on this flag.</param>
    private bool ProcessException(Exception exception, bool isConnectionError)
    {
      if (exception == null)
      {
        return true;
      }

      // Returns true, meaning the error can be passed over, only when it is neither fatal for the
      // connection nor a connection error.
      return !(this.connectionSupport.IsFatalError(exception) | isConnectionError);
    }
  }
}
