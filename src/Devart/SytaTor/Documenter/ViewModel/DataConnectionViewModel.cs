/*
 * Wraps one data connection as a selectable row. The row tracks whether the connection is
 * included, plus a status text and status image that show its server version, a loading state or
 * an error. Setting Included to true starts an asynchronous open when the connection is closed.
 * After the open finishes, ApplyConnectionState asks the provider's connection controller whether
 * the server is supported, then either shows the server version or marks the row unsupported and
 * excluded. A failed open also excludes the row and shows the joined exception messages. Images
 * come from the connection itself or, if it has none, from the shared image list by its icon
 * index.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text;
using System.Threading.Tasks;
using Devart.SytaTor.Controls;
using Devart.SytaTor.UI;
using Devart.Shell;

namespace Devart.SytaTor.Documenter.ViewModel
{
	public class DataConnectionViewModel : ProgressItemViewModel
	{
		#region Fields

		private Image _statusimage;

		private bool _included;

		private string _name;

		private string _status;

		private Image _image;

		private bool _isnotsupported;

		private IDataConnection _connection;

		#endregion

		#region Constructor

		public DataConnectionViewModel(IDataConnection connection)
		{
			Guard.ArgumentNotNull(connection, nameof(connection));

			Connection = connection;
			Name = connection.Name;
			SetImage(connection);
			// A closed connection leaves Status null until it is opened.
			if (connection.IsOpen)
				this.Status = connection.ConnectionSupport.ServerVersion;
		}

		#endregion

		#region Properties

		public bool Included
		{
			get
			{
				return _included;
			}
			set
			{
				if (_included != value)
				{
					_included = value;
					base.OnPropertyChanged("Included");

					// Only a change to true triggers an open, so setting Included back to false
					// after a failed or unsupported open does not start another one.
					if (_included)
					{
						ToggleConnectionTask();
					}
				}
			}
		}

		public Image TooltipImage
		{
			get { return _image; }
			private set
			{
				_image = value;
			}
		}

		public Image StatusImage
		{
			get { return _statusimage; }
			private set
			{
				if(_statusimage != value)
				{
					_statusimage = value;
					base.OnPropertyChanged("StatusImage");
				}

			}
		}

		public string Status
		{
			get { return _status; }
			set
			{
				if (_status != value)
				{
					_status = value;
					base.OnPropertyChanged("Status");
				}

			}
		}

		public string Name
		{
			get { return _name; }
			private set
			{
				if (_name != value)
				{
					_name = value;
					base.OnPropertyChanged("Name");
				}
			}
		}

		public bool IsNotSupported
		{
			get { return _isnotsupported; }
			set { _isnotsupported = value; }
		}

		public bool IsOpen
		{
			get { return Connection.IsOpen; }
		}

		public IDataConnection Connection
		{
			get { return _connection; }
			private set { _connection = value; }
		}

		#endregion

		#region Methods

		public static DataConnectionViewModel FromDataConnection(IDataConnection connection)
		{
			return new DataConnectionViewModel(connection);
		}

		public void Update()
		{
			Name = Connection.Name;
			SetImage(Connection);
		}

		internal static void ApplyConnectionState(DataConnectionViewModel model)
		{
			// The controller is resolved from the IoC container of the connection's own provider,
			// so support is judged per provider.
			IConnectionController controller = ServiceManager.GetContainer(model.Connection.Provider).Resolve<IConnectionController>();
			if (!controller.IsSupported(model.Connection))
			{
				model.Included = false;
				model.Status = DocumenterSR.ServerNotSupportedByCurrentVersionOfProduct;
				model.StatusImage = ServiceManager.Images.GetImage(20);
				model.IsNotSupported = true;
				return;
			}

			// Clearing the image removes the loading indicator that OpenConnectionAsync set before
			// opening.
			model.StatusImage = null;
			model.Status = model.Connection.ConnectionSupport.ServerVersion;
		}

		async private void ToggleConnectionTask()
		{
			// An already open connection needs no work; the row stays included with its current
			// status.
			if (!Connection.IsOpen)
				await OpenConnectionAsync(this);
		}

		public async Task OpenConnectionAsync(DataConnectionViewModel model)
		{
			model.StatusImage = UiUtils.LoadingCircle;
			model.Status = ControlsSR.Loading;
			// Open runs on a thread-pool task with the connection passed as state, so a slow
			// server does not block the caller while the row shows the loading image and text.
			var task = Task.Factory.StartNew((x) => ((IDataConnection)x).Open(), model.Connection);
			try
			{
				// Exceptions from the await are caught and dropped; the task's final status,
				// checked in the finally block, decides what the row shows.
				await task;
			}
			catch (Exception) { }
			finally
			{
				ServiceManager.GetContainer(model.Connection.Provider).Resolve<IConnectionController>();
				if (task.Status == TaskStatus.RanToCompletion)
				{
					ApplyConnectionState(model);
					SetImage(model.Connection);
				}
				else if (task.Status == TaskStatus.Faulted)
				{
					// A failed open unchecks the row without retrying, and the status lists every
					// inner error message.
					model.Included = false;
					model.StatusImage = ServiceManager.Images.GetImage(20);
					model.Status = AggregateToString(task.Exception);
				}
			}

		}

		static Image ColorConnectionIcon(Image icon)
		{
			// Width is doubled and height kept; the icon is drawn at the top-left of a new 32-bit
			// ARGB bitmap, so the right half stays empty.
			Bitmap result = new Bitmap(icon.Width * 2 /*double for including text*/, icon.Height,
				PixelFormat.Format32bppArgb);
			Graphics grDestination = Graphics.FromImage(result);
			grDestination.SmoothingMode = SmoothingMode.HighQuality;
			grDestination.DrawImage(icon, new Point(0, 0));
			grDestination.Dispose();
			return result;
		}

		string AggregateToString(AggregateException exception)
		{
			StringBuilder messageBuilder = new StringBuilder();

			for (int i = 0; i < exception.InnerExceptions.Count; i++)
			{
				messageBuilder.AppendLine(exception.InnerExceptions[i].Message);
			}

			// Trims the newline after the last message. Two inner exceptions with messages A and B
			// give A, a newline, then B; with no inner exceptions the builder is empty and the
			// result is an empty string.
			if (messageBuilder.Length > 0)
				messageBuilder.Remove(messageBuilder.Length - Environment.NewLine.Length, Environment.NewLine.Length);

			return messageBuilder.ToString();
		}

		#endregion

		#region Private Members

		private void SetImage(IDataConnection connection)
		{
			// A connection's own image is used as is for both properties; otherwise the list image
			// for its icon index goes to the tooltip and a widened copy of it goes to Image.
			Image = connection.Image != null ? connection.Image : ColorConnectionIcon(ServiceManager.Images.GetImage(connection.IconIndex, SkinColors.Dark));
			TooltipImage = connection.Image != null ? connection.Image : ServiceManager.Images.GetImage(connection.IconIndex, SkinColors.Dark);
		}

		#endregion

	}
}
