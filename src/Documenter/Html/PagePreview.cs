/*
 * Tracks and displays progress for documentation preview work, and builds the preview HTML.
 * ProgressPresenter owns one ProgressControl bound to a single BindingList of task rows. It
 * refills that list for three kinds of work: connection loading (a SingleDocumentProgress per
 * connection), per-model metadata retrieval (a ProgressReporter kept in a dictionary keyed by
 * model uid) and generation (a DocumentGenerationProgress with one row per model plus five fixed
 * steps). Each Begin* call clears the shared rows, adds the new ones, shows the control through
 * the included section and returns IProgress objects, which update their rows through
 * ServiceManager.SyncInvoke and cancel through their own CancellationTokenSource.
 * DocumentGenerator turns a doc model, or no model, into an HTML string by running a page builder
 * into a memory stream.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.UI;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.Presenter;
using Devart.SytaTor.Repository;
using System.IO;

namespace Documenter.Html
{
  #region ProgressPresenter

  /// <summary>
  /// The presenter and its control point at each other: the constructor sets the control's
  /// Presenter to this instance and wires the control's OK click to OkPreview.
  /// </summary>
  internal class ProgressPresenter : IProgressControlPresenter, IDisposable
  {
    /// <summary>
    /// Keyed by the string from GetModelUid, with one reporter for each model whose metadata
    /// retrieval was started and not yet removed. Models without a uid all share the empty-string
    /// key.
    /// </summary>
    private Dictionary<string, ProgressReporter> documenterLongTimeOperations;
    /// <summary>
    /// This is the only list the control shows. Every Begin*, Show and Reset method clears and
    /// refills this same instance rather than replacing it, so the binding never has to be redone.
    /// </summary>
    private BindingList<TaskViewModel> taskViewModelList;
    
    private IDocumentContent _includedSection;
    /// <summary>
    /// Set by BeginGeneration and cleared by CompleteProgress. While it is set, both Cancel and
    /// CancelAll cancel it as well.
    /// </summary>
    private DocumentGenerationProgress generationTask;
    /// <summary>
    /// Set by BeginConnections and cleared by ResetTasks.
    /// </summary>
    private SingleDocumentProgress[] loadLongTimeOperationList;
    private IEventAggregator _events;
    private ProgressControl progressControl;
    
    public ProgressPresenter(IDocumentContent includedSection, IEventAggregator events)
    {
      _includedSection = includedSection;
      _events = events;

      taskViewModelList = new BindingList<TaskViewModel>();
      
      SetControl(new ProgressControl());
      GetControl().Presenter = this;

      documenterLongTimeOperations = new Dictionary<string, ProgressReporter>();

      GetControl().OkClick += OkPreview;
    }

    /// <summary>
    /// Returns the same list instance the Begin* methods refill, so row changes show up without
    /// rebinding.
    /// </summary>
    public BindingList<TaskViewModel> DataSource
    {
      get { return this.taskViewModelList; }
    }

    #region Methods

    /// <summary>
    /// CancelAll runs first because it writes to the control, which is disposed and dropped right
    /// after. The dictionary is nulled at the end, so members that read it must not be called after
    /// Dispose.
    /// </summary>
    public void Dispose()
    {
      CancelAll();
      if(GetControl() != null)
      {
        GetControl().Dispose();
        SetControl(null);
      }

      if (documenterLongTimeOperations != null)
      {
        foreach (ProgressReporter operation in documenterLongTimeOperations.Values)
        {
          if (operation != null)
            operation.Dispose();
        }
        documenterLongTimeOperations = null;
      }
    }

    internal ProgressControl GetControl()
    {
      return progressControl;
    }

    private void SetControl(ProgressControl control)
    {
      progressControl = control;
    }

    public bool HasDocument(DocModel model)
    {
      // True from BeginMetadataProgress until the model's operation is removed by Cancel,
      // RemoveDocument or a later BeginMetadataProgress.
      return documenterLongTimeOperations.ContainsKey(GetModelUid(model));
    }

    public bool IsHostActive()
    {
      return _includedSection.AllDocumentationIsAdded();
    }

    /// <summary>
    /// Throws InvalidOperationException when no operation is registered for the model, so callers
    /// check HasDocument first. The uid goes into Tag, which Cancel later uses to find the
    /// operation, and Cancel is enabled only while that operation's token is not cancelled.
    /// </summary>
    public void ShowDocument(DocModel docModel)
    {
      ProgressReporter longTimeOperation;
      if (documenterLongTimeOperations.TryGetValue(GetModelUid(docModel), out longTimeOperation))
      {
        // If the operation's first row is already in the shared list, its rows are already on
        // screen, so the control is only re-shown and nothing is rebuilt.
        if (taskViewModelList.Contains(longTimeOperation.GetTasks().FirstOrDefault()))
        {
          _includedSection.ShowBrowser(GetControl());
          return;
        }

        // The try/finally keeps BeginUpdate and EndUpdate paired even if ShowBrowser throws.
        GetControl().BeginUpdate();
        try
        {
          GetControl().Tag = GetModelUid(docModel);
          GetControl().CancelEnabled = !longTimeOperation.CancellationToken.IsCancellationRequested;
          this.taskViewModelList.Clear();
          this.taskViewModelList.AddRange(longTimeOperation.GetTasks());
          _includedSection.ShowBrowser(GetControl());
        }
        finally
        {
          GetControl().EndUpdate();
        }
      }
      else
      {
        throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// Cancels every registered metadata operation, the current generation and each connection
    /// load, whatever is currently shown. Cancel is disabled first so the button cannot fire again
    /// during the sweep.
    /// </summary>
    public void CancelAll()
    {
      GetControl().CancelEnabled = false;
      foreach (KeyValuePair<string, ProgressReporter> operation in documenterLongTimeOperations)
      {
        operation.Value.Cancel();
      }

      if (generationTask != null)
      {
        generationTask.Cancel();
      }

      if (loadLongTimeOperationList != null)
      {
        foreach (SingleDocumentProgress progress in loadLongTimeOperationList)
        {
          progress.Cancel();
        }
      }
    }

    /// <summary>
    /// Skipping is not offered by this presenter, so the call always throws.
    /// </summary>
    public void Skip()
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Two modes are chosen by the shown rows. While any row is InProgress, it cancels the
    /// operation named by Tag plus any generation and connection loads. Otherwise, if the tagged
    /// operation already has a Cancelled row, a second click dismisses it: the operation is dropped
    /// from the dictionary and the rows are cleared.
    /// </summary>
    public void Cancel()
    {
      if (taskViewModelList.Any(i => i.Status == TaskState.InProgress))
      {
        GetControl().CancelEnabled = false;
        
        if (documenterLongTimeOperations.Count > 0)
        {
          // The Tag may name an operation that was already dismissed or removed; then there is
          // nothing registered to cancel for it.
          var shownUid = GetControl().Tag as string;
          ProgressReporter shownOperation;
          if (shownUid != null && documenterLongTimeOperations.TryGetValue(shownUid, out shownOperation))
            shownOperation.Cancel();
        }

        if (generationTask != null)
        {
          generationTask.Cancel();
        }

        if (loadLongTimeOperationList != null)
        {
          foreach (SingleDocumentProgress progress in loadLongTimeOperationList)
          {
            progress.Cancel();
          }
        }
      }
      else if(IsCancelled(GetControl().Tag as string))
      {
        documenterLongTimeOperations.Remove(GetControl().Tag as string);
        GetControl().BeginUpdate();
        try
        {
          taskViewModelList.Clear();
          _includedSection.RefreshBrowser();
        }
        finally
        {
          GetControl().EndUpdate();
        }
      }
    }

    /// <summary>
    /// The control is hidden only once it has a parent, which it gets when ShowBrowser has placed
    /// it. Before that, the call does nothing.
    /// </summary>
    public void HideControl()
    {
      if (GetControl().Parent != null)
      {
        GetControl().Visible = false;
      }
    }

    /// <summary>
    /// Checks whether any long time operation was cancelled
    /// </summary>
    public bool HasErrors(IDocModel docModel = null)
    {
      // With no model, only the rows currently shown are checked, not every registered operation.
      if (docModel == null)
        return IsCancelled(null);

      ProgressReporter documenterLongTimeOperation;
      // With a model, only that model's operation is checked. A model with no registered operation
      // counts as having no errors.
      if (documenterLongTimeOperations.TryGetValue(GetModelUid(docModel), out documenterLongTimeOperation))
      {
        foreach (var vm in documenterLongTimeOperation.GetTasks())
        {
          if (vm.Status == TaskState.Cancelled)
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// A null tag scans the shown rows. A known tag scans that operation's own rows, whether or not
    /// they are shown. An unknown tag gives false.
    /// </summary>
    private bool IsCancelled(string tag)
    {
      if (tag == null)
      {
        for (int i = 0; i < taskViewModelList.Count;i++)
        {
          if (taskViewModelList[i].Status == TaskState.Cancelled)
            return true;
        }
        return false;
      }

      ProgressReporter longTimeOperation;
      if (documenterLongTimeOperations.TryGetValue(tag, out longTimeOperation))
      {
        foreach (var vm in longTimeOperation.GetTasks())
        {
          if (vm.Status == TaskState.Cancelled)
            return true;
        }
        return false;
      }

      return false;
    }

    /// <summary>
    /// Counts only metadata operations. A running generation or connection load does not make this
    /// false.
    /// </summary>
    public bool IsEmpty()
    {
      return documenterLongTimeOperations.Count == 0;
    }

    /// <summary>
    /// Creates one SingleDocumentProgress per connection in input order, so the returned array
    /// lines up with connections by index. An empty array still shows the control with no rows. The
    /// Cancel button is hidden while loading.
    /// </summary>
    internal IProgress[] BeginConnections(IDataConnection[] connections)
    {
      loadLongTimeOperationList = new SingleDocumentProgress[connections.Length];
      
      GetControl().CancelVisible = false;

      GetControl().Title = DocumenterSR.Loading;

      GetControl().BeginUpdate();
      try
      {
        this.taskViewModelList.Clear();
        for (int i = 0; i < connections.Length; i++)
        {
          var loadLongTimeOperation = new SingleDocumentProgress(connections[i].Name);
          this.taskViewModelList.Add(loadLongTimeOperation.GetTask());
          loadLongTimeOperationList[i] = loadLongTimeOperation;
        }
      }
      finally
      {
        GetControl().EndUpdate();
      }

      _includedSection.ShowBrowser(GetControl());

      return loadLongTimeOperationList;
    }

    /// <summary>
    /// An earlier operation for the same uid that ended with a Cancelled row is dropped first so
    /// the uid can be registered again. If a non-cancelled operation for the uid is still
    /// registered, Dictionary.Add throws ArgumentException.
    /// </summary>
    internal IProgress BeginMetadataProgress(DocModel docModel)
    {
      string uid = GetModelUid(docModel);
      
      if (IsCancelled(uid))
      {
        documenterLongTimeOperations.Remove(uid);
      }
      
      GetControl().CancelVisible = true;
      GetControl().CancelEnabled = true;
      
      GetControl().Title = DocumenterSR.RetrievingMetadata;
      // Tag names the shown operation, which Cancel and ShowDocument rely on.
      GetControl().Tag = uid;
      GetControl().BeginUpdate();

      ProgressReporter longTimeOperation;
      try
      {
        taskViewModelList.Clear();

        longTimeOperation = new ProgressReporter(docModel.Name);
        for (int i = 0; i < longTimeOperation.GetTasks().Length; i++)
        {
          taskViewModelList.Add(longTimeOperation.GetTasks()[i]);
        }
        documenterLongTimeOperations.Add(uid, longTimeOperation);
      }
      finally
      {
        GetControl().EndUpdate();
      }
      _includedSection.ShowBrowser(GetControl());
      
      return longTimeOperation;
    }

    /// <summary>
    /// Leaves the metadata dictionary and Tag untouched and replaces generationTask. For example,
    /// two models give 2 + 5 = 7 rows.
    /// </summary>
    internal IProgress BeginGeneration(IEnumerable<IDocModel> docModels)
    {
      GetControl().CancelVisible = true;
      GetControl().CancelEnabled = true;

      GetControl().Title = DocumenterSR.Generating;
      GetControl().BeginUpdate();

      DocumentGenerationProgress generationProgress;
      try
      {
        this.taskViewModelList.Clear();

        generationProgress = new DocumentGenerationProgress(docModels);
        for (int i = 0; i < generationProgress.GetTasks().Length; i++)
        {
          this.taskViewModelList.Add(generationProgress.GetTasks()[i]);
        }
        generationTask = generationProgress;
      }
      finally
      {
        GetControl().EndUpdate();
      }
      _includedSection.ShowBrowser(GetControl());

      return generationProgress;
    }

    /// <summary>
    /// Clears the rows and forgets the connection loads. Metadata operations and generationTask are
    /// kept.
    /// </summary>
    internal void ResetTasks()
    {
      GetControl().BeginUpdate();
      try
      {
        taskViewModelList.Clear();
        _includedSection.RefreshBrowser();
        loadLongTimeOperationList = null;
      }
      finally
      {
        GetControl().EndUpdate();
      }
    }

    /// <summary>
    /// When exactly one operation is registered, it is removed and the rows are cleared
    /// unconditionally. Otherwise the uid must be registered, since the indexer throws
    /// KeyNotFoundException, and rows are cleared only when the removed operation's first row is
    /// the one currently shown.
    /// </summary>
    internal void RemoveDocument(DocModel model)
    {
      if (documenterLongTimeOperations.Count == 1)
      {
        documenterLongTimeOperations.Remove(GetModelUid(model));

        GetControl().BeginUpdate();
        try
        {
          taskViewModelList.Clear();
          _includedSection.RefreshBrowser();
        }
        finally
        {
          GetControl().EndUpdate();
        }

      }
      else
      {
        var uid = GetModelUid(model);

        var removeTask = documenterLongTimeOperations[uid].GetTasks().FirstOrDefault();

        documenterLongTimeOperations.Remove(uid);

        if (taskViewModelList.Contains(removeTask))
        {
          taskViewModelList.Clear();
          _includedSection.RefreshBrowser();
        }
      }
    }

    /// <summary>
    /// Dropping generationTask means later Cancel and CancelAll calls no longer reach the finished
    /// generation. Cancel is re-enabled and the OK button is shown.
    /// </summary>
    internal void CompleteProgress()
    {
      generationTask = null;

      GetControl().CancelEnabled = true;
      GetControl().SetOkVisible();
    }

    /// <summary>
    /// Clears the rows and connection loads, then publishes RefreshRequestedEvent with this
    /// presenter as the payload.
    /// </summary>
    private void OkPreview(object sender, System.EventArgs e)
    {
      ResetTasks();
      _events.GetEvent<RefreshRequestedEvent>().Publish(this);
    }
    #endregion
    #region Private members
    /// <summary>
    /// A null uid is mapped to the empty string so it can still serve as a dictionary key.
    /// </summary>
    string GetModelUid(IDocModel docModel)
    {
      return UidHelper.CreateUid(docModel) ?? "";
    }
    #endregion

  }
  #endregion

  #region DocumentGenerationProgress

  /// <summary>
  /// Drives a list of rows by position. currentTaskPosition starts at 0 and each FinishProgress
  /// moves it forward, while start, message, exception and value updates all act on the current
  /// row. Public methods forward to private handlers through ServiceManager.SyncInvoke, using
  /// delegates created once in the constructor.
  /// </summary>
  internal class DocumentGenerationProgress : IProgress, IDisposable
  {
    private int currentTaskPosition;

    private TaskViewModel[] taskViewModelList;

    private Action<string> invokeStartProgress;
    private MethodInvoker invokeFinishProgress;
    private Action<string> invokeSetMessage;
    private Action<Exception> invokeSetEx;
    private Action<ProgressValue> setProgressValue;//max, current position and min
    private CancellationTokenSource cancellationTokenSource;
    private CancellationToken cancellationToken;
    private int currentValue;
    private int maxValue;
    private int startValue;
    private readonly Image completedImage;
    private readonly Image error;
    private Image inProgress;

    public DocumentGenerationProgress(IEnumerable<IDocModel> docModels)
    {
      completedImage = ServiceManager.Images.GetImage(70);
      error = ServiceManager.Images.GetImage(20);
      inProgress = UiUtils.LoadingCircle;

      this.taskViewModelList = GetViewModels(docModels);

      this.invokeStartProgress = InvokeStartProgress;
      this.invokeFinishProgress = InvokeFinishProgress;
      this.invokeSetMessage = InvokeSetMessage;
      this.invokeSetEx = InvokeSetEx;
      this.setProgressValue = SetProgressValue;

      cancellationTokenSource = new CancellationTokenSource();
      CancellationToken = cancellationTokenSource.Token;
    }

    public TaskViewModel[] GetTasks()
    {
      return taskViewModelList;
    }

    #region Methods
    public CancellationToken CancellationToken
    {
      get { return cancellationToken; }
      set
      {
        cancellationToken = value;
      }
    }

    /// <summary>
    /// An update is sent only when the value changes, and it packs MaxValue and StartValue as they
    /// are at that moment, so set them first. Example: Max 10, Start 0, then Current 3 gives the
    /// row Minimum 0, Maximum 10 and Position 3; setting 3 again sends nothing.
    /// </summary>
    public int CurrentValue
    {
      get { return this.currentValue; }
      set
      {
        if (currentValue != value)
        {
          currentValue = value;
          var progressValue = new ProgressValue();
          progressValue.Max = this.MaxValue;
          progressValue.Min = this.StartValue;            
          progressValue.Position = currentValue;

          ServiceManager.SyncInvoke.Invoke(setProgressValue, new object[] {progressValue});
        }
      }
    }

    public int MaxValue
    {
      get { return this.maxValue; }
      set { maxValue = value; }
    }

    public int StartValue
    {
      get { return this.startValue; }
      set { this.startValue = value; }
    }

    #endregion
    public void Cancel()
    {
      cancellationTokenSource.Cancel();
    }

    /// <summary>
    /// The null check makes a second Dispose do nothing.
    /// </summary>
    public void Dispose()
    {
      if(cancellationTokenSource != null)
      {
        Cancel();
        cancellationTokenSource.Dispose();
        cancellationTokenSource = null;
      }
    }

    public void FinishProgress()
    {
      ServiceManager.SyncInvoke.Invoke(invokeFinishProgress, null);
    }

    public void SetMessage(string value)
    {
      ServiceManager.SyncInvoke.Invoke(invokeSetMessage, new object[] { value });
    }

    public void SetMessage(Exception value)
    {
      ServiceManager.SyncInvoke.Invoke(invokeSetEx, new object[] { value });
    }

    public void StartProgress(string value)
    {
      ServiceManager.SyncInvoke.Invoke(invokeStartProgress, new object[] { value });
    }

    #region Private methods
    /// <summary>
    /// Rows for the model names come first, in enumeration order, followed by five fixed steps
    /// ending with Completed. The capacity of 5 is only the initial size.
    /// </summary>
    private TaskViewModel[] GetViewModels(IEnumerable<IDocModel> docModels)
    {
      var tasks = new List<TaskViewModel>(5);
      foreach (IDocModel docModel in docModels)
      {
        tasks.Add(new TaskViewModel { Description = docModel.Name });
      }
      tasks.Add(new TaskViewModel { Description = DocumenterSR.BuildDocument });
      tasks.Add(new TaskViewModel { Description = DocumenterSR.BuildDocumentDependencies });
      tasks.Add(new TaskViewModel { Description = DocumenterSR.ApplyDocumentSettings });
      tasks.Add(new TaskViewModel { Description = DocumenterSR.GenerateDocumetation });
      tasks.Add(new TaskViewModel { Description = DocumenterSR.Completed });

      return tasks.ToArray();
    }

    private void InvokeStartProgress(string message)
    {
      taskViewModelList[currentTaskPosition].Status = TaskState.InProgress;
      taskViewModelList[currentTaskPosition].Image = inProgress;
      taskViewModelList[currentTaskPosition].ProgressDescription = message;  
    }

    /// <summary>
    /// A row already marked Cancelled by InvokeSetEx keeps its error state. Otherwise it is
    /// finished with GetState's result. The position advances but stops at the last index, so extra
    /// FinishProgress calls finish the last row again.
    /// </summary>
    private void InvokeFinishProgress()
    {
      TaskViewModel task = taskViewModelList[currentTaskPosition];
      if (task.Status != TaskState.Cancelled)
      {
        task.ProgressDescription = string.Empty;
        task.Status = GetState();
        task.Image = (task.Status == TaskState.Completed) ? completedImage : error;
      }

      if (currentTaskPosition < taskViewModelList.Length - 1)
        currentTaskPosition += 1;
    }

    private void InvokeSetMessage(string message)
    {
      taskViewModelList[currentTaskPosition].ProgressDescription = message;
    }

    /// <summary>
    /// Marks the current row Cancelled with the exception message and does not advance the
    /// position. The next FinishProgress keeps that state and moves on.
    /// </summary>
    private void InvokeSetEx(Exception ex)
    {
      TaskViewModel task = taskViewModelList[currentTaskPosition];
      task.ProgressDescription = ex.Message;
      task.Status = TaskState.Cancelled;
      task.Image = error;
    }

    private void SetProgressValue(ProgressValue progressValue)
    {
      TaskViewModel task = taskViewModelList[currentTaskPosition];
      task.Maximum = progressValue.Max;
      task.Minimum = progressValue.Min;
      task.Position = progressValue.Position;
    }

    /// <summary>
    /// Only the last row reflects earlier failures. Example: one model gives 6 rows; if row 2 was
    /// cancelled, finishing rows 0 to 4 gives Completed for each one not itself cancelled, and
    /// finishing row 5 finds row 2 and gives Cancelled with the error image.
    /// </summary>
    TaskState GetState()
    {
      if (currentTaskPosition == taskViewModelList.Length - 1)
      {
        foreach (var vm in taskViewModelList)
        {
          if (vm.Status == TaskState.Cancelled)
            return TaskState.Cancelled;
        }
      }
      return TaskState.Completed;
    }
    
    #endregion

    
  }

  #endregion

  #region SingleDocumentProgress

  /// <summary>
  /// Presents one connection as a single row through the same IProgress surface, without positions.
  /// CurrentValue, MaxValue and StartValue only store values and never update the row.
  /// </summary>
  internal class SingleDocumentProgress: IProgress, IDisposable
  {
    private TaskViewModel taskViewModel;

    private Action<string> invokeStartProgress;
    private MethodInvoker invokeFinishProgress;
    private Action<string> invokeSetMessage;
    private Action<Exception> invokeSetEx;

    private CancellationTokenSource cancellationTokenSource;
    private CancellationToken cancellationToken;

    private int currentValue;
    private int maxValue;
    private int startValue;

    private readonly Image completedImage;
    private readonly Image error;
    private Image inProgress;

    public SingleDocumentProgress(string connectionName)
    {
      completedImage = ServiceManager.Images.GetImage(70);
      error = ServiceManager.Images.GetImage(20);

      inProgress = UiUtils.LoadingCircle;

      taskViewModel = new TaskViewModel();
      taskViewModel.Description = connectionName;

      this.invokeStartProgress = InvokeStartProgress;
      this.invokeFinishProgress = InvokeFinishProgress;
      this.invokeSetMessage = InvokeSetMessage;
      this.invokeSetEx = InvokeSetEx;

      cancellationTokenSource = new CancellationTokenSource();
      CancellationToken = cancellationTokenSource.Token;
    }

    #region Properties

    public TaskViewModel GetTask()
    {
      return taskViewModel;
    }
    
    public CancellationToken CancellationToken
    {
      get { return cancellationToken; }
      set { cancellationToken = value; }
    }

    public int CurrentValue
    {
      get { return this.currentValue; }
      set { this.currentValue = value; }
    }

    public int MaxValue
    {
      get { return this.maxValue; }
      set { this.maxValue = value; }
    }

    public int StartValue
    {
      get { return this.startValue; }
      set { this.startValue = value; }
    }

    #endregion

    #region Methods

    public void Cancel()
    {
      cancellationTokenSource.Cancel();
    }

    public void Dispose()
    {
      if (cancellationTokenSource != null)
      {
        Cancel();
        cancellationTokenSource.Dispose();
        cancellationTokenSource = null;
      }
    }

    public void FinishProgress()
    {
      ServiceManager.SyncInvoke.Invoke(invokeFinishProgress, null);
    }

    public void SetMessage(string value)
    {
      ServiceManager.SyncInvoke.Invoke(invokeSetMessage, new object[] { value });
    }

    public void SetMessage(Exception value)
    {
      ServiceManager.SyncInvoke.Invoke(invokeSetEx, new object[] { value });
    }

    public void StartProgress(string value)
    {
      ServiceManager.SyncInvoke.Invoke(invokeStartProgress, new object[] { value });
    }

    #endregion
        
    private void InvokeStartProgress(string message)
    {
      taskViewModel.Status = TaskState.InProgress;
      taskViewModel.Image = inProgress;
      taskViewModel.ProgressDescription = message;
    }

    /// <summary>
    /// Unlike the generation progress, finishing always sets Completed, even after InvokeSetEx
    /// marked the row Cancelled.
    /// </summary>
    private void InvokeFinishProgress()
    {
      taskViewModel.ProgressDescription = string.Empty;
      taskViewModel.Status = TaskState.Completed;
      
      taskViewModel.Image = completedImage;
    }

    private void InvokeSetMessage(string message)
    {
      taskViewModel.ProgressDescription = message;
    }

    private void InvokeSetEx(Exception ex)
    {
      taskViewModel.ProgressDescription = ex.Message;
      taskViewModel.Status = TaskState.Cancelled;
      taskViewModel.Image = error;
    }
  }

  #endregion

  #region DocumentGenerator

  /// <summary>
  /// Builds preview HTML strings. The constructor resolves the view-model factory and the icon
  /// provider from the container and hands the factory the controller's event aggregator. One
  /// ResourceReferenceResolver is shared by every build.
  /// </summary>
  internal class DocumentGenerator
  {
    private IViewModelFactory viewModelFactory;
    private IIocContainer locator;
    private ResourceReferenceResolver imageRepository;
    private IHtmlImageProvider iconProvider;

    public DocumentGenerator(IIocContainer locator, DocumentController controller)
    {
      this.locator = locator;
      
      viewModelFactory = locator.Resolve<IViewModelFactory>();
      viewModelFactory.Events = controller.EventAggregator();

      imageRepository = new ResourceReferenceResolver();
      iconProvider = locator.Resolve<IHtmlImageProvider>();

      // Every page built here resolves its resources and links against this base path.
      imageRepository.SetBasePath("app://sytator");
    }
    #region Methods

    /// <summary>
    /// A null model produces the cover page from the generation settings. Any other model produces
    /// its object page.
    /// </summary>
    public string GenerateDocument(IDocModel model, GenerationModel generationModel)
    {
      if (model == null)
        return GetEmptyDocHtml(generationModel);
      return GetModelHtml(model, generationModel);
    }

    /// <summary>
    /// A model whose ObjectType is "CoverPage" must be a GenerationModel, or the cast throws
    /// InvalidCastException. All other models go to the factory, and the result is cast to
    /// ViewModelBase.
    /// </summary>
    public ViewModelBase CreateViewModel(IDocModel docModel, IIncludedSection includedSection)
    {
      if(docModel.ObjectType=="CoverPage")
      {
        var coverPageModel = (GenerationModel)docModel;
        return new GenerationViewModel(coverPageModel);
      }
      return (ViewModelBase)viewModelFactory.CreateViewModel(docModel, includedSection);
    }

    #endregion

    #region Private members

    /// <summary>
    /// The page is written into a memory stream and flushed so buffered text reaches the stream.
    /// The stream is then rewound to 0 and read back inside the using block, before disposing the
    /// writer closes it. Writer and reader both use their default UTF-8 encoding, so the text
    /// round-trips.
    /// </summary>
    private string GetModelHtml(IDocModel model, GenerationModel generationModel)
    {
      var memoryStream = new MemoryStream(1000);
      string result = string.Empty;
      using (var streamWriter = new StreamWriter(memoryStream))
      {
        CreateDocument(model, generationModel, streamWriter);
        streamWriter.Flush();

        memoryStream.Position = 0;
        result = new StreamReader(memoryStream).ReadToEnd();
      }
      return result;
    }

    /// <summary>
    /// Same write, flush, rewind and read-back pattern as GetModelHtml, but for the cover page.
    /// </summary>
    private string GetEmptyDocHtml(GenerationModel generationModel)
    {
      var memoryStream = new MemoryStream(1000);
      string result = string.Empty;
      using (var streamWriter = new StreamWriter(memoryStream))
      {
        CreateEmptyDocument(streamWriter, generationModel);
        streamWriter.Flush();

        memoryStream.Position = 0;
        result = new StreamReader(memoryStream).ReadToEnd();
      }
      return result;
    }
    /// <summary>
    /// Copies the cover fields from the generation settings onto the builder and turns on
    /// interactive mode.
    /// </summary>
    void CreateEmptyDocument(StreamWriter output, GenerationModel model)
    {
      var htmlViewGenerator = new DocumentPageBuilder();
      htmlViewGenerator.SetResources(imageRepository);
      htmlViewGenerator.Title = model.Title;
      htmlViewGenerator.TitleImage = model.TitleImage;
      htmlViewGenerator.Header = model.Header;
      htmlViewGenerator.SetAuthor(model.Author);
      htmlViewGenerator.Copyright = model.Copyright;
      htmlViewGenerator.CreatedDateFormat = model.CreatedDateFormat;
      htmlViewGenerator.SetSubtitle(model.Style);
      htmlViewGenerator.SetInteractive(true);
      htmlViewGenerator.Build(output);
    }
    void CreateDocument(IDocModel model, GenerationModel generationModel, StreamWriter output)
    {
      var html = new ContentSectionBuilder(locator);
      html.SetResources(imageRepository);
      html.SetImageProvider(iconProvider);
      html.SetScriptBuilder(new SqlScriptBuilder(locator, model.GetServer()));
      html.SetIncludable(true);
      html.Model = model;

      var htmlViewGenerator = new PageBuilder();
      htmlViewGenerator.SetLinkResolver(imageRepository);
      htmlViewGenerator.SetIsEditMode(true);
      htmlViewGenerator.Autor = generationModel.Author;
      htmlViewGenerator.Copyright = generationModel.Copyright;
      // The footer shows the current local time formatted with CreatedDateFormat. An invalid
      // format string makes ToString throw FormatException.
      htmlViewGenerator.SetFooterText(DateTime.Now.ToString(generationModel.CreatedDateFormat));
      htmlViewGenerator.Title = model.DisplayName;      
      htmlViewGenerator.TitleImage = iconProvider.GetImage(model.ObjectType);
      htmlViewGenerator.EnableBreadcrumbs = generationModel.EnableBreadcrumbs;
      htmlViewGenerator.Header = generationModel.Header;
      htmlViewGenerator.SetBaseStyle(generationModel.Style);
      htmlViewGenerator.SetDocModels(DocumentUtils2.GetAncestorChain(model));
      htmlViewGenerator.SetContent(html);

      htmlViewGenerator.Build(output);
    }
        
    #endregion
  }
  #endregion
}
