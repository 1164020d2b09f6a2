/*
 * Tracks a fixed list of four progress steps for a documentation run and exposes them as
 * TaskViewModel objects that callers read through GetTasks. Each public progress call is forwarded
 * through ServiceManager.SyncInvoke to a private handler, and every handler edits the task at
 * currentStep, which only OnFinishProgress moves forward. A step is driven by StartProgress, then
 * any SetMessage or CurrentValue updates, then FinishProgress; a SetMessage with an exception
 * marks the current step failed. Cancellation is exposed through a token tied to an owned source
 * that both Cancel and Dispose trigger.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Documenter.Presenter;
using Devart.SytaTor.Repository;
using Devart.SytaTor.UI;
using Devart.Shell;

namespace Documenter.Html
{
    internal class ProgressReporter : IProgress, IDisposable
    {
        /// <summary>
        /// Index into tasks of the step being reported; it starts at 0 and never exceeds
        /// tasks.Length - 1.
        /// </summary>
        private int currentStep;
        private TaskViewModel[] tasks;
        /// <summary>
        /// The handlers are created once in the constructor, so every SyncInvoke call passes a
        /// delegate whose parameter types match the object array it is given.
        /// </summary>
        private readonly Action<string> startProgressHandler;
        private readonly MethodInvoker finishProgressHandler;
        private readonly Action<string> setMessageHandler;
        private readonly Action<Exception> setErrorMessageHandler;
        private readonly Action<ProgressValue> setProgressValueHandler;
        private int currentValueField;
        private readonly Image completedImage;
        private readonly Image failedImage;
        private readonly Image runningImage;
        private CancellationTokenSource cancellationTokenSource;
        public ProgressReporter(string title)
        {
            this.completedImage = ServiceManager.Images.GetImage(70);
            this.failedImage = ServiceManager.Images.GetImage(20);
            this.runningImage = UiUtils.LoadingCircle;
            this.tasks = this.CreateTasks(title);
            this.startProgressHandler = this.OnStartProgress;
            this.finishProgressHandler = this.OnFinishProgress;
            this.setMessageHandler = this.OnSetMessage;
            this.setErrorMessageHandler = this.OnSetErrorMessage;
            this.setProgressValueHandler = this.OnSetProgressValue;
            this.cancellationTokenSource = new CancellationTokenSource();
            // The token is copied out once; assigning CancellationToken later detaches it from
            // Cancel and Dispose, which act only on the source.
            this.CancellationToken = this.cancellationTokenSource.Token;
        }

        public TaskViewModel[] GetTasks()
        {
            return this.tasks;
        }

        public CancellationToken CancellationToken { get; set; }

        public int CurrentValue
        {
            get
            {
                return this.currentValueField;
            }

            set
            {
                // Setting an equal value sends nothing, even after a step change, because
                // FinishProgress does not reset currentValueField.
                if (this.currentValueField == value)
                    return;
                this.currentValueField = value;
                // The bounds are read from MaxValue and StartValue at this moment, so set them
                // before moving CurrentValue. For example, StartValue 0, MaxValue 200 and
                // CurrentValue 50 give the current task Minimum 0, Maximum 200 and Position 50.
                ProgressValue progressValue = new ProgressValue()
                {
                    Max = this.MaxValue,
                    Min = this.StartValue,
                    Position = this.currentValueField
                };
                ServiceManager.SyncInvoke.Invoke(this.setProgressValueHandler, new object[]
                {
                    progressValue
                });
            }
        }
        public int MaxValue { get; set; }
        public int StartValue { get; set; }

        public void Cancel()
        {
            this.cancellationTokenSource.Cancel();
        }

        public void Dispose()
        {
            // A null source means Dispose already ran, so repeated calls do nothing.
            if (this.cancellationTokenSource == null)
                return;
            // Cancelling first signals any work observing the token before the source is disposed.
            this.Cancel();
            this.cancellationTokenSource.Dispose();
            this.cancellationTokenSource = null;
        }

        public void FinishProgress()
        {
            ServiceManager.SyncInvoke.Invoke(this.finishProgressHandler, null);
        }

        public void SetMessage(string message)
        {
            ServiceManager.SyncInvoke.Invoke(this.setMessageHandler, new object[]
            {
                message
            });
        }
        public void SetMessage(Exception exception)
        {
            ServiceManager.SyncInvoke.Invoke(this.setErrorMessageHandler, new object[]
            {
                exception
            });
        }
        public void StartProgress(string title)
        {
            ServiceManager.SyncInvoke.Invoke(this.startProgressHandler, new object[]
            {
                title
            });
        }

        private TaskViewModel[] CreateTasks(string title)
        {
            // Step 0 shows the caller's title and the other three use fixed DocumenterSR texts,
            // giving four steps that currentStep walks through in order.
            TaskViewModel[] steps = new TaskViewModel[4];
            steps[0] = new TaskViewModel
            {
                Description = title
            };
            steps[1] = new TaskViewModel
            {
                Description = DocumenterSR.BuildDocument
            };
            steps[2] = new TaskViewModel
            {
                Description = DocumenterSR.BuildDocumentDependencies
            };
            steps[3] = new TaskViewModel
            {
                Description = DocumenterSR.ApplyDocumentSettings
            };
            return steps;
        }

        private void OnStartProgress(string progressAction)
        {
            TaskViewModel taskViewModel = this.tasks[this.currentStep];
            taskViewModel.Status = TaskState.Running;
            taskViewModel.Image = this.runningImage;
            taskViewModel.ProgressDescription = progressAction;
        }

        private void OnFinishProgress()
        {
            TaskViewModel taskViewModel = this.tasks[this.currentStep];
            // A failed step keeps its error text and failed image, but finishing it still advances
            // to the next step.
            if (taskViewModel.Status != TaskState.Failed)
            {
                taskViewModel.ProgressDescription = string.Empty;
                taskViewModel.Status = TaskState.Completed;
                taskViewModel.Image = this.completedImage;
            }
            // The last step is never passed, so calls made after it finishes keep updating that
            // last task.
            if (this.currentStep < this.tasks.Length - 1)
                this.currentStep++;
        }

        private void OnSetMessage(string message)
        {
            this.tasks[this.currentStep].ProgressDescription = message;
        }

        private void OnSetErrorMessage(Exception exception)
        {
            TaskViewModel taskViewModel = this.tasks[this.currentStep];
            // Only this exception's own Message is shown, not the messages of its inner
            // exceptions.
            taskViewModel.ProgressDescription = exception.Message;
            taskViewModel.Status = TaskState.Failed;
            taskViewModel.Image = this.failedImage;
        }

        private void OnSetProgressValue(ProgressValue progressValue)
        {
            TaskViewModel taskViewModel = this.tasks[this.currentStep];
            taskViewModel.Maximum = progressValue.Max;
            taskViewModel.Minimum = progressValue.Min;
            taskViewModel.Position = progressValue.Position;
        }
    }
}
