/*
 * Reports one step's progress to the console output under a fixed name. StartProgress prints the
 * name once and sets the message; each assignment to CurrentValue writes that message with a
 * percentage. SetMessage(Exception) prints the error and marks the step failed, which makes
 * FinishProgress skip the completion message.
 */
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.Shell;
using System;
using System.Threading;

namespace Documenter.Html
{
    internal class ConsoleProgress : IProgress
    {
        #region Fields
        private int currentValue;
        private bool started;
        private string message;
        private string name;
        private bool failed;
        private IOutput output;
        private CancellationTokenSource cancellationTokenSource;
        private CancellationToken cancellationToken;
        private int maxValue;
        private int startValue;
        #endregion

        #region Constructors
        public ConsoleProgress(string name, IOutput output)
        {
            Guard.ArgumentNotNullOrEmpty(name, "name");
            Guard.ArgumentNotNull(output, "output");
            this.name = name;
            this.output = output;
            cancellationTokenSource = new CancellationTokenSource();
            // The token comes from this instance's own cancellation source.
            CancellationToken = cancellationTokenSource.Token;
        }
        #endregion

        #region Properties
        public CancellationToken CancellationToken
        {
            get
            {
                return cancellationToken;
            }
            set
            {
                cancellationToken = value;
            }
        }

        public int CurrentValue
        {
            get
            {
                return currentValue;
            }
            set
            {
                currentValue = value;
                WriteProgress();
            }
        }

        public int MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;

            }
        }

        public int StartValue
        {
            get
            {
                return startValue;
            }
            set
            {
                startValue = value;

            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Assigning MaxValue to CurrentValue writes the final 100.00% line.
        /// </summary>
        public void FinishProgress()
        {
            if (!failed)
            {
                SetMessage(DocumenterSR.CommandLineProgressCompleted);
                CurrentValue = MaxValue;
            }
        }

        public void SetMessage(Exception exception)
        {
            failed = true;
            output.WriteError(exception.Message);
        }

        public void SetMessage(string text)
        {
            message = text;
            output.WriteProgress(text, name);
        }

        public void StartProgress(string text)
        {
            // The name is printed and the failed flag reset only on the first call; later calls
            // only change the message.
            if (!started)
            {
                failed = false;
                started = true;
                output.WriteMessage(name);
            }
            SetMessage(text);
        }

        private void WriteProgress()
        {
            // The percentage is 100 when MaxValue is 0 or CurrentValue equals it, otherwise 100 *
            // current / max with two decimals: 3 of 8 gives 37.50. StartValue plays no part.
            output.WriteProgress($"{message} {((MaxValue == 0 || currentValue == MaxValue) ? 100d : 100d * currentValue / MaxValue):F2}%", name);
        }
        #endregion
    }
}
