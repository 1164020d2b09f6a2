using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Devart.SytaTor.Documenter.ViewModel;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace Documenter.Tests.Support
{
	/// <summary>
	/// Drives Windows Forms code on the test thread: the thread gets the Windows Forms
	/// synchronization context, so awaited work comes back to it, and Pump runs its messages until
	/// a condition holds.
	/// </summary>
	public static class WindowDriver
	{
		public static void UseUiThread()
		{
			if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
			{
				SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			}
		}

		/// <summary>
		/// Runs the thread's messages until the condition holds; fails after the timeout.
		/// </summary>
		public static void Pump(Func<bool> condition, string what, int timeoutSeconds = 60)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > timeoutSeconds)
				{
					throw new TimeoutException("Timed out waiting for " + what + ".");
				}
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// The node of the named object, once the tree shows it and takes input.
		/// </summary>
		public static TreeListNode WaitForNode(TreeList tree, string name)
		{
			TreeListNode node = null;
			Pump(() => tree.Enabled && (node = tree.FindNode(n => ((TreeNodeViewModel)n.Tag).Name == name)) != null, "the node " + name);
			return node;
		}

		/// <summary>
		/// Shows the control in a window of its own, as the main window shows a document.
		/// </summary>
		public static Form Show(Control control)
		{
			var form = new Form { Width = 1000, Height = 700 };
			control.Dock = DockStyle.Fill;
			form.Controls.Add(control);
			form.Show();
			return form;
		}

		/// <summary>
		/// Answers the dialog of the named form type once it is open (from the message loop that
		/// shows it); the timer returned is to be disposed of when the test ends.
		/// </summary>
		public static IDisposable AnswerDialog(string formTypeName, Action<Form> answer)
		{
			var timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				Form dialog = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType().Name == formTypeName && f.Visible);
				if (dialog != null)
				{
					timer.Stop();
					answer(dialog);
				}
			};
			timer.Start();
			return timer;
		}

		/// <summary>
		/// The control and all controls inside it.
		/// </summary>
		public static IEnumerable<Control> Descendants(Control control)
		{
			foreach (Control child in control.Controls)
			{
				yield return child;
				foreach (Control inner in Descendants(child))
				{
					yield return inner;
				}
			}
		}

		public static T Find<T>(Control control) where T : Control
		{
			return Descendants(control).OfType<T>().First();
		}
	}
}
