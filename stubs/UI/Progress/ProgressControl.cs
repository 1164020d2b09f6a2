// Stand-in for the maker's progress panel (Devart.SytaTor.Controls): a Windows Forms user control
// that shows a title, one row per task of its presenter's list (image, description, what the task
// does now, a progress bar while it runs) and Cancel / OK buttons.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.UI;

namespace Devart.SytaTor.Controls
{
	/// <summary>
	/// What a ProgressControl asks of the one who drives it.
	/// </summary>
	public interface IProgressControlPresenter
	{
		/// <summary>
		/// The tasks to show; the control follows the list's changes.
		/// </summary>
		BindingList<TaskViewModel> DataSource { get; }

		/// <summary>
		/// The Cancel button was pressed.
		/// </summary>
		void Cancel();

		/// <summary>
		/// Skip the current task (the control shows no Skip button; presenters may refuse).
		/// </summary>
		void Skip();
	}

	public class ProgressControl : UserControl
	{
		private const int RowHeight = 42;

		private readonly Label titleLabel;
		private readonly Panel tasksPanel;
		private readonly Button cancelButton;
		private readonly Button okButton;
		private readonly List<TaskRow> rows = new List<TaskRow>();
		private IProgressControlPresenter presenter;
		private BindingList<TaskViewModel> source;
		private int updateCount;
		private bool cancelEnabled = true;
		private bool cancelVisible = true;

		public ProgressControl()
		{
			BackColor = SystemColors.Window;
			Size = new Size(480, 320);

			titleLabel = new Label
			{
				Name = "titleLabel",
				Dock = DockStyle.Top,
				Height = 32,
				Font = new Font(Font.FontFamily, 11f, FontStyle.Bold),
				TextAlign = ContentAlignment.MiddleLeft,
				Padding = new Padding(8, 0, 0, 0)
			};
			tasksPanel = new Panel { Name = "tasksPanel", Dock = DockStyle.Fill, AutoScroll = true };
			var buttons = new FlowLayoutPanel
			{
				Name = "buttonsPanel",
				Dock = DockStyle.Bottom,
				Height = 36,
				FlowDirection = FlowDirection.RightToLeft,
				Padding = new Padding(4)
			};
			cancelButton = new Button { Name = "cancelButton", Text = "Cancel", Width = 80 };
			okButton = new Button { Name = "okButton", Text = "OK", Width = 80, Visible = false };
			cancelButton.Click += (sender, e) => presenter?.Cancel();
			okButton.Click += (sender, e) => OkClick?.Invoke(this, EventArgs.Empty);
			buttons.Controls.Add(cancelButton);
			buttons.Controls.Add(okButton);

			Controls.Add(tasksPanel);
			Controls.Add(buttons);
			Controls.Add(titleLabel);
		}

		/// <summary>
		/// The OK button was pressed (it shows after SetOkVisible).
		/// </summary>
		public event EventHandler OkClick;

		public IProgressControlPresenter Presenter
		{
			get { return presenter; }
			set
			{
				if (source != null)
				{
					source.ListChanged -= OnListChanged;
				}
				presenter = value;
				source = value?.DataSource;
				if (source != null)
				{
					source.ListChanged += OnListChanged;
				}
				RebuildRows();
			}
		}

		/// <summary>
		/// The heading; a new title starts a new run, so the OK button hides again.
		/// </summary>
		public string Title
		{
			get { return titleLabel.Text; }
			set
			{
				titleLabel.Text = value;
				SetOkVisible(false);
			}
		}

		public bool CancelEnabled
		{
			get { return cancelEnabled; }
			set
			{
				cancelEnabled = value;
				cancelButton.Enabled = value;
			}
		}

		public bool CancelVisible
		{
			get { return cancelVisible; }
			set
			{
				cancelVisible = value;
				cancelButton.Visible = value;
			}
		}

		/// <summary>
		/// Shows the OK button, which closes a finished run.
		/// </summary>
		public void SetOkVisible()
		{
			SetOkVisible(true);
		}

		/// <summary>
		/// Holds back the row updates until the matching EndUpdate.
		/// </summary>
		public void BeginUpdate()
		{
			updateCount++;
			tasksPanel.SuspendLayout();
		}

		public void EndUpdate()
		{
			if (updateCount == 0)
			{
				return;
			}
			updateCount--;
			tasksPanel.ResumeLayout();
			if (updateCount == 0)
			{
				RebuildRows();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && source != null)
			{
				source.ListChanged -= OnListChanged;
				source = null;
			}
			base.Dispose(disposing);
		}

		private void SetOkVisible(bool visible)
		{
			okButton.Visible = visible;
		}

		private void OnListChanged(object sender, ListChangedEventArgs e)
		{
			if (IsDisposed)
			{
				return;
			}
			if (IsHandleCreated && InvokeRequired)
			{
				BeginInvoke(new ListChangedEventHandler(OnListChanged), sender, e);
				return;
			}
			if (updateCount > 0)
			{
				return;
			}
			if (e.ListChangedType == ListChangedType.ItemChanged && e.NewIndex >= 0 && e.NewIndex < rows.Count
				&& source != null && e.NewIndex < source.Count && ReferenceEquals(rows[e.NewIndex].Task, source[e.NewIndex]))
			{
				rows[e.NewIndex].Refresh();
			}
			else
			{
				RebuildRows();
			}
		}

		private void RebuildRows()
		{
			tasksPanel.SuspendLayout();
			try
			{
				foreach (TaskRow row in rows)
				{
					tasksPanel.Controls.Remove(row.Panel);
					row.Panel.Dispose();
				}
				rows.Clear();
				if (source == null)
				{
					return;
				}
				for (int i = 0; i < source.Count; i++)
				{
					var row = new TaskRow(source[i], i, tasksPanel.ClientSize.Width);
					rows.Add(row);
					tasksPanel.Controls.Add(row.Panel);
				}
				if (source.Count == 0)
				{
					SetOkVisible(false);
				}
			}
			finally
			{
				tasksPanel.ResumeLayout();
			}
		}

		/// <summary>
		/// The controls of one task.
		/// </summary>
		private sealed class TaskRow
		{
			private readonly PictureBox image;
			private readonly Label description;
			private readonly Label progressDescription;
			private readonly ProgressBar progress;

			public TaskRow(TaskViewModel task, int index, int width)
			{
				Task = task;
				width = Math.Max(width, 200);
				Panel = new Panel
				{
					Name = "task" + index,
					Location = new Point(0, index * RowHeight),
					Size = new Size(width, RowHeight),
					Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top
				};
				image = new PictureBox { Name = "image", Location = new Point(8, 4), Size = new Size(16, 16), SizeMode = PictureBoxSizeMode.CenterImage };
				description = new Label { Name = "description", Location = new Point(30, 4), Size = new Size(width - 40, 16), AutoEllipsis = true, Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
				progressDescription = new Label { Name = "progressDescription", Location = new Point(30, 22), Size = new Size(width - 160, 16), AutoEllipsis = true, ForeColor = SystemColors.GrayText, Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
				progress = new ProgressBar { Name = "progress", Location = new Point(width - 126, 23), Size = new Size(116, 12), Anchor = AnchorStyles.Right | AnchorStyles.Top };
				Panel.Controls.AddRange(new Control[] { image, description, progressDescription, progress });
				Refresh();
			}

			public TaskViewModel Task { get; }

			public Panel Panel { get; }

			public void Refresh()
			{
				image.Image = Task.Image;
				description.Text = Task.Description ?? string.Empty;
				progressDescription.Text = Task.ProgressDescription ?? string.Empty;
				bool measured = Task.Status == TaskState.InProgress && Task.Maximum > Task.Minimum;
				progress.Visible = measured;
				if (measured)
				{
					int minimum = Math.Max(0, Task.Minimum);
					int maximum = Math.Max(minimum + 1, Task.Maximum);
					progress.Minimum = 0;
					progress.Maximum = maximum;
					progress.Minimum = minimum;
					progress.Value = Math.Min(maximum, Math.Max(minimum, Task.Position));
				}
			}
		}
	}
}
