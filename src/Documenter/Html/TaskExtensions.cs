/*
 * Waits for a task in 100 ms slices, pumping Windows Forms messages between them; faults surface
 * as AggregateException.
 */
using Devart.SytaTor;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Documenter.Html
{
    internal static class TaskExtensions
    {
        #region Methods
        internal static void WaitForTask(this Task task)
        {
            while (!task.Wait(100))
            {
                Application.DoEvents();
            }
        }
        #endregion
    }
}
