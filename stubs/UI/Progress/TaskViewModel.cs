// Stand-in for the maker's progress view models (Devart.SytaTor.UI): one row of a progress list
// (TaskViewModel, its base ProgressItemViewModel), its state (TaskState) and a progress position
// (ProgressValue). The list is shown by Devart.SytaTor.Controls.ProgressControl.
using System.Drawing;
using Devart.Shell.Common;

namespace Devart.SytaTor.UI
{
	/// <summary>
	/// The state of one task in a progress list.
	/// </summary>
	public enum TaskState
	{
		/// <summary>Not started yet.</summary>
		Waiting = 0,

		InProgress = 1,

		/// <summary>
		/// Another name for InProgress: a running task is in progress (the documenter's metadata
		/// progress marks its tasks Running, and its presenter cancels tasks that are InProgress).
		/// </summary>
		Running = InProgress,

		Completed = 2,

		Cancelled = 3,

		Failed = 4
	}

	/// <summary>
	/// A position between Min and Max, handed from a worker to the UI thread.
	/// </summary>
	public class ProgressValue
	{
		public int Max { get; set; }

		public int Min { get; set; }

		public int Position { get; set; }
	}

	/// <summary>
	/// A row of a progress or status list: an image and change notification.
	/// </summary>
	public class ProgressItemViewModel : ViewModelBase
	{
		private Image image;

		public Image Image
		{
			get { return image; }
			set
			{
				if (image != value)
				{
					image = value;
					OnPropertyChanged("Image");
				}
			}
		}
	}

	/// <summary>
	/// One task of a progress list: what it is, its state, what it is doing now and how far it is.
	/// </summary>
	public class TaskViewModel : ProgressItemViewModel
	{
		private string description;
		private string progressDescription;
		private TaskState status;
		private int maximum;
		private int minimum;
		private int position;

		public string Description
		{
			get { return description; }
			set { Set(ref description, value, "Description"); }
		}

		public string ProgressDescription
		{
			get { return progressDescription; }
			set { Set(ref progressDescription, value, "ProgressDescription"); }
		}

		public TaskState Status
		{
			get { return status; }
			set
			{
				if (status != value)
				{
					status = value;
					OnPropertyChanged("Status");
				}
			}
		}

		public int Maximum
		{
			get { return maximum; }
			set { Set(ref maximum, value, "Maximum"); }
		}

		public int Minimum
		{
			get { return minimum; }
			set { Set(ref minimum, value, "Minimum"); }
		}

		public int Position
		{
			get { return position; }
			set { Set(ref position, value, "Position"); }
		}

		public override string ToString()
		{
			return Description ?? string.Empty;
		}

		private void Set<T>(ref T field, T value, string name)
		{
			if (!Equals(field, value))
			{
				field = value;
				OnPropertyChanged(name);
			}
		}
	}
}
