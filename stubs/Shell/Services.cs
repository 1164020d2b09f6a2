// Stand-in for the maker's Studio shell services (Devart.Shell): messages, images, cross-thread
// calls, wait cursor, visual style, recent files, notifications, features and modules. Without a
// main window (console runs, tests) messages go to the error stream and questions take their
// default answer, so nothing blocks.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Devart.Shell
{
	public enum MessageIcon
	{
		None,
		Information,
		Question,
		Exclamation,
		Warning,
		Error,
	}

	public interface IMessageService
	{
		string DefaultCaption { get; }

		void ShowError(IWin32Window owner, string message);

		void ShowError(IWin32Window owner, Exception exception);

		void ShowWarning(IWin32Window owner, string message);

		void ShowMessage(IWin32Window owner, string message);

		/// <summary>
		/// Shows text with the given buttons and returns the index of the button chosen.
		/// </summary>
		int ShowMessage(IWin32Window owner, string text, string caption, string[] buttons, int defaultButton, int cancelButton, MessageIcon icon);

		/// <summary>
		/// Asks a yes/no question; format and args give the text.
		/// </summary>
		bool AskQuestion(IWin32Window owner, string format, params object[] args);
	}

	/// <summary>
	/// Shows messages in dialogs when Interactive is on (the shell turns it on with its main
	/// window), otherwise writes them to Output (the error stream) and takes the default answer.
	/// </summary>
	public class MessageService : IMessageService
	{
		private TextWriter output;

		public bool Interactive { get; set; }

		/// <summary>
		/// Where messages go when not interactive; the error stream when not set.
		/// </summary>
		public TextWriter Output
		{
			get { return output ?? Console.Error; }
			set { output = value; }
		}

		public string DefaultCaption
		{
			get
			{
				IProductInfo productInfo = ServiceManager.Shell?.ProductInfo;
				string title = productInfo == null ? null : SafeTitle(productInfo);
				return string.IsNullOrEmpty(title) ? "Documenter" : title;
			}
		}

		private static string SafeTitle(IProductInfo productInfo)
		{
			try
			{
				return productInfo.GetString(ProductInfoString.Title);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public void ShowError(IWin32Window owner, string message)
		{
			Show(owner, message, MessageBoxIcon.Error, "Error");
		}

		public void ShowError(IWin32Window owner, Exception exception)
		{
			ShowError(owner, exception == null ? string.Empty : exception.Message);
		}

		public void ShowWarning(IWin32Window owner, string message)
		{
			Show(owner, message, MessageBoxIcon.Warning, "Warning");
		}

		public void ShowMessage(IWin32Window owner, string message)
		{
			Show(owner, message, MessageBoxIcon.Information, "Message");
		}

		public int ShowMessage(IWin32Window owner, string text, string caption, string[] buttons, int defaultButton, int cancelButton, MessageIcon icon)
		{
			if (!Interactive)
			{
				Write(icon.ToString(), (caption == null ? string.Empty : caption + ": ") + text + Answer(buttons, defaultButton));
				return defaultButton;
			}
			using (var form = new ButtonsMessageForm(text, caption ?? DefaultCaption, buttons ?? new[] { "OK" }, defaultButton, cancelButton, icon))
			{
				form.ShowDialog(owner ?? ServiceManager.MainWindow);
				return form.Choice;
			}
		}

		public bool AskQuestion(IWin32Window owner, string format, params object[] args)
		{
			string text = args == null || args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args);
			if (!Interactive)
			{
				Write("Question", text + " (answered Yes)");
				return true;
			}
			return MessageBox.Show(owner ?? ServiceManager.MainWindow, text, DefaultCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		private static string Answer(string[] buttons, int index)
		{
			return buttons != null && index >= 0 && index < buttons.Length ? " (answered " + buttons[index] + ")" : string.Empty;
		}

		private void Show(IWin32Window owner, string message, MessageBoxIcon icon, string kind)
		{
			if (!Interactive)
			{
				Write(kind, message);
				return;
			}
			MessageBox.Show(owner ?? ServiceManager.MainWindow, message, DefaultCaption, MessageBoxButtons.OK, icon);
		}

		private void Write(string kind, string message)
		{
			Trace.WriteLine(kind + ": " + message);
			Output.WriteLine(kind + ": " + message);
		}

		private sealed class ButtonsMessageForm : Form
		{
			public ButtonsMessageForm(string text, string caption, string[] buttons, int defaultButton, int cancelButton, MessageIcon icon)
			{
				Text = caption;
				FormBorderStyle = FormBorderStyle.FixedDialog;
				StartPosition = FormStartPosition.CenterParent;
				MinimizeBox = false;
				MaximizeBox = false;
				ShowInTaskbar = false;
				AutoSize = true;
				AutoSizeMode = AutoSizeMode.GrowAndShrink;
				Choice = cancelButton;
				var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 1, Dock = DockStyle.Fill, Padding = new Padding(12) };
				layout.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(480, 0), Margin = new Padding(0, 0, 0, 12) });
				var row = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
				for (int i = buttons.Length - 1; i >= 0; i--)
				{
					int index = i;
					var button = new Button { Text = buttons[i], AutoSize = true };
					button.Click += (s, e) =>
					{
						Choice = index;
						Close();
					};
					row.Controls.Add(button);
					if (i == defaultButton)
					{
						AcceptButton = button;
					}
					if (i == cancelButton)
					{
						CancelButton = button;
					}
				}
				layout.Controls.Add(row);
				Controls.Add(layout);
			}

			public int Choice { get; private set; }
		}
	}

	/// <summary>
	/// Colours of the shell's visual style.
	/// </summary>
	public enum SkinColors
	{
		Text,
		Dark,
		Separator,
		FormTabActivePage,
		HintColor,
		MainWindowBg,
		MainWindowCornerText,
		ProductBlue,
		ProductGreen,
		ProductOrange,
		ProductRed,
		BaseColorDP,
		BaseColorML,
		BaseColorNQ,
		BaseColorZC,
	}

	public interface IVisualStyleService
	{
		event EventHandler StyleChanged;

		string StyleName { get; }

		Color GetColor(SkinColors color);

		void SetStyle(string styleName);
	}

	/// <summary>
	/// A light and a dark palette; changing the style tells the subscribers.
	/// </summary>
	public class VisualStyleService : IVisualStyleService
	{
		private static readonly Dictionary<SkinColors, Color> light = new Dictionary<SkinColors, Color>
		{
			{ SkinColors.Text, Color.FromArgb(30, 30, 30) },
			{ SkinColors.Dark, Color.FromArgb(64, 64, 64) },
			{ SkinColors.Separator, Color.FromArgb(204, 206, 219) },
			{ SkinColors.FormTabActivePage, Color.White },
			{ SkinColors.HintColor, Color.FromArgb(128, 128, 128) },
			{ SkinColors.MainWindowBg, Color.FromArgb(238, 238, 242) },
			{ SkinColors.MainWindowCornerText, Color.FromArgb(100, 100, 100) },
			{ SkinColors.ProductBlue, Color.FromArgb(0, 122, 204) },
			{ SkinColors.ProductGreen, Color.FromArgb(77, 168, 74) },
			{ SkinColors.ProductOrange, Color.FromArgb(235, 137, 0) },
			{ SkinColors.ProductRed, Color.FromArgb(209, 52, 56) },
			{ SkinColors.BaseColorDP, Color.FromArgb(0, 122, 204) },
			{ SkinColors.BaseColorML, Color.FromArgb(77, 168, 74) },
			{ SkinColors.BaseColorNQ, Color.FromArgb(235, 137, 0) },
			{ SkinColors.BaseColorZC, Color.FromArgb(209, 52, 56) },
		};

		public event EventHandler StyleChanged;

		public string StyleName { get; private set; } = "Light";

		public Color GetColor(SkinColors color)
		{
			Color value;
			if (!light.TryGetValue(color, out value))
			{
				value = Color.Gray;
			}
			if (StyleName == "Dark")
			{
				value = Color.FromArgb(255 - value.R, 255 - value.G, 255 - value.B);
			}
			return value;
		}

		public void SetStyle(string styleName)
		{
			if (StyleName != styleName)
			{
				StyleName = styleName;
				StyleChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public interface IImageService
	{
		ImageList ImageList { get; }

		Image GetImage(int imageId);

		Image GetImage(int imageId, SkinColors color);

		int GetImageIndex(int imageId);

		string GetXaml(int imageId, SkinColors color);
	}

	/// <summary>
	/// The shell's image library stand-in: each image id gets a small drawn glyph of its own colour
	/// (no artwork ships with the program); the image list holds the ones asked for by index.
	/// </summary>
	public class ImageService : IImageService
	{
		private readonly Dictionary<int, int> indexes = new Dictionary<int, int>();
		private ImageList imageList;

		public ImageList ImageList
		{
			get
			{
				if (imageList == null)
				{
					imageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
				}
				return imageList;
			}
		}

		public Image GetImage(int imageId)
		{
			return Draw(imageId, ColorOf(imageId));
		}

		public Image GetImage(int imageId, SkinColors color)
		{
			return Draw(imageId, ServiceManager.VisualStyle == null ? ColorOf(imageId) : ServiceManager.VisualStyle.GetColor(color));
		}

		public int GetImageIndex(int imageId)
		{
			lock (indexes)
			{
				int index;
				if (!indexes.TryGetValue(imageId, out index))
				{
					ImageList.Images.Add(GetImage(imageId));
					index = ImageList.Images.Count - 1;
					indexes.Add(imageId, index);
				}
				return index;
			}
		}

		public string GetXaml(int imageId, SkinColors color)
		{
			Color c = ServiceManager.VisualStyle == null ? ColorOf(imageId) : ServiceManager.VisualStyle.GetColor(color);
			return string.Format(CultureInfo.InvariantCulture,
				"<Canvas xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" Width=\"16\" Height=\"16\" Tag=\"{0}\">" +
				"<Rectangle Canvas.Left=\"1\" Canvas.Top=\"1\" Width=\"14\" Height=\"14\" RadiusX=\"3\" RadiusY=\"3\" Fill=\"#FF{1:X2}{2:X2}{3:X2}\" /></Canvas>",
				imageId, c.R, c.G, c.B);
		}

		private static Color ColorOf(int imageId)
		{
			int hash = (imageId * 2654435761u).GetHashCode();
			return Color.FromArgb(255, 60 + (hash & 0x7F), 60 + ((hash >> 8) & 0x7F), 60 + ((hash >> 16) & 0x7F));
		}

		private static Image Draw(int imageId, Color color)
		{
			var bitmap = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(bitmap))
			using (var brush = new SolidBrush(color))
			using (var pen = new Pen(ControlPaint.Dark(color)))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.Clear(Color.Transparent);
				g.FillRectangle(brush, 2, 2, 12, 12);
				g.DrawRectangle(pen, 2, 2, 11, 11);
			}
			return bitmap;
		}
	}

	/// <summary>
	/// Runs calls on the main window's thread when there is one; without a window, calls run on
	/// the calling thread.
	/// </summary>
	public class SyncInvoker : ISynchronizeInvoke
	{
		private sealed class Done : IAsyncResult
		{
			public object Result;

			public object AsyncState { get; set; }

			public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);

			public bool CompletedSynchronously
			{
				get { return true; }
			}

			public bool IsCompleted
			{
				get { return true; }
			}
		}

		private static ISynchronizeInvoke Target
		{
			get
			{
				Form form = ServiceManager.MainWindow;
				return form != null && form.IsHandleCreated && !form.IsDisposed ? form : null;
			}
		}

		public bool InvokeRequired
		{
			get
			{
				ISynchronizeInvoke target = Target;
				return target != null && target.InvokeRequired;
			}
		}

		public IAsyncResult BeginInvoke(Delegate method, object[] args)
		{
			ISynchronizeInvoke target = Target;
			if (target != null)
			{
				return target.BeginInvoke(method, args);
			}
			return new Done { Result = method.DynamicInvoke(args) };
		}

		public object EndInvoke(IAsyncResult result)
		{
			var done = result as Done;
			if (done != null)
			{
				return done.Result;
			}
			return Target.EndInvoke(result);
		}

		public object Invoke(Delegate method, object[] args)
		{
			ISynchronizeInvoke target = Target;
			if (target != null && target.InvokeRequired)
			{
				return target.Invoke(method, args);
			}
			return method.DynamicInvoke(args);
		}
	}

	public interface IWaitService
	{
		bool IsWaiting { get; }

		void Start();

		void Stop();
	}

	/// <summary>
	/// Nested Start/Stop pairs; the main window shows the wait cursor while any is open.
	/// </summary>
	public class WaitService : IWaitService
	{
		private int depth;

		public bool IsWaiting
		{
			get { return depth > 0; }
		}

		public void Start()
		{
			if (Interlocked.Increment(ref depth) == 1)
			{
				SetCursor(true);
			}
		}

		public void Stop()
		{
			if (depth > 0 && Interlocked.Decrement(ref depth) == 0)
			{
				SetCursor(false);
			}
		}

		private static void SetCursor(bool wait)
		{
			Form form = ServiceManager.MainWindow;
			if (form != null && !form.IsDisposed && !form.InvokeRequired)
			{
				form.UseWaitCursor = wait;
			}
		}
	}

	public interface IRecentFilesService
	{
		string[] RecentFiles { get; }

		void AddFile(string fileName);
	}

	/// <summary>
	/// The most recent files first, at most ten, kept in a text file when the shell gives one.
	/// </summary>
	public class RecentFilesService : IRecentFilesService
	{
		private readonly List<string> files = new List<string>();

		public string StorePath { get; private set; }

		public string[] RecentFiles
		{
			get { return files.ToArray(); }
		}

		public void Load(string storePath)
		{
			StorePath = storePath;
			files.Clear();
			if (storePath != null && File.Exists(storePath))
			{
				files.AddRange(File.ReadAllLines(storePath).Where(l => l.Length > 0).Take(10));
			}
		}

		public void AddFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return;
			}
			files.RemoveAll(f => string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase));
			files.Insert(0, fileName);
			if (files.Count > 10)
			{
				files.RemoveRange(10, files.Count - 10);
			}
			if (StorePath != null)
			{
				try
				{
					File.WriteAllLines(StorePath, files);
				}
				catch (IOException ex)
				{
					Tracer.WriteException(ex);
				}
			}
		}
	}

	public class NotificationInfo
	{
		public string Caption { get; set; }

		public string Text { get; set; }

		public Image Image { get; set; }

		/// <summary>
		/// Milliseconds before the notice hides by itself; 0 keeps it.
		/// </summary>
		public int AutoHideDelay { get; set; }

		/// <summary>
		/// Milliseconds to wait before showing.
		/// </summary>
		public int BeforeShowDelay { get; set; }

		/// <summary>
		/// Called with the name of the item the user clicked.
		/// </summary>
		public Action<string> ItemClick { get; set; }
	}

	public interface INotificationService
	{
		/// <summary>
		/// Shows a notice (the name is the maker's spelling).
		/// </summary>
		void ShowNotivication(NotificationInfo notification);

		IList<NotificationInfo> Shown { get; }
	}

	/// <summary>
	/// Notices go to the main window's status bar when there is one, and to the trace otherwise.
	/// </summary>
	public class NotificationService : INotificationService
	{
		private readonly List<NotificationInfo> shown = new List<NotificationInfo>();

		public IList<NotificationInfo> Shown
		{
			get { return shown; }
		}

		public void ShowNotivication(NotificationInfo notification)
		{
			if (notification == null)
			{
				return;
			}
			shown.Add(notification);
			Tracer.WriteInfoLine("Notification: {0}: {1}", notification.Caption, notification.Text);
			var form = ServiceManager.MainWindow as UI.MainForm;
			if (form != null)
			{
				form.ShowStatus(notification.Caption + ": " + notification.Text);
			}
		}
	}

	/// <summary>
	/// Opens an address in the system's browser.
	/// </summary>
	public class OpenUrlCommand
	{
		public OpenUrlCommand(string url, string source)
		{
			Url = url;
			Source = source;
		}

		public string Url { get; }

		public string Source { get; }

		public void Execute(object parameter)
		{
			if (string.IsNullOrEmpty(Url))
			{
				return;
			}
			try
			{
				Process.Start(Url);
			}
			catch (Exception ex)
			{
				ServiceManager.TraceException(this, ex);
			}
		}
	}

	/// <summary>
	/// Marker for the analytics service the Studio asks for at start; the stand-in has none.
	/// </summary>
	public interface IAnalyticsService
	{
	}

	public interface IFeaturesContainer
	{
		void AddFeature(string name);
	}

	public interface IFeatureService
	{
		bool IsAvailable(string name);
	}

	/// <summary>
	/// The features the shell and the program add at start; a name not added is not available.
	/// </summary>
	public class FeatureService : IFeatureService, IFeaturesContainer
	{
		private readonly HashSet<string> features = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public void AddFeature(string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				features.Add(name);
			}
		}

		public void RemoveFeature(string name)
		{
			features.Remove(name);
		}

		public bool IsAvailable(string name)
		{
			return string.IsNullOrEmpty(name) || features.Contains(name);
		}

		public IEnumerable<string> Features
		{
			get { return features.ToArray(); }
		}
	}

	public interface IModuleService
	{
		bool IsModuleRegistered(Guid moduleId);

		IEnumerable<IModule> Modules { get; }
	}

	/// <summary>
	/// The module ids the shell found ([Module] classes whose feature is available) and the module
	/// objects it made.
	/// </summary>
	public class ModuleService : IModuleService
	{
		private readonly HashSet<Guid> ids = new HashSet<Guid>();
		private readonly List<IModule> modules = new List<IModule>();

		public bool IsModuleRegistered(Guid moduleId)
		{
			return ids.Contains(moduleId);
		}

		public IEnumerable<IModule> Modules
		{
			get { return modules.ToArray(); }
		}

		public void RegisterModule(Guid moduleId, IModule module)
		{
			ids.Add(moduleId);
			if (module != null)
			{
				modules.Add(module);
			}
		}
	}

	public interface IUIShell
	{
		/// <summary>
		/// Opens a file in the editor its document factory gives, and shows it when show is set.
		/// </summary>
		IDocument OpenEditor(string fileName, string view, Guid editorFactoryId, IHierarchy hierarchy, INode item, IPropertyProvider docData, bool show);
	}

	public class UIShellService : IUIShell
	{
		public IDocument OpenEditor(string fileName, string view, Guid editorFactoryId, IHierarchy hierarchy, INode item, IPropertyProvider docData, bool show)
		{
			return ((DocumentService)ServiceManager.Documents).OpenDocument(fileName, view, editorFactoryId, show);
		}
	}

	/// <summary>
	/// Writes shell errors to the trace.
	/// </summary>
	public static class ErrorReporter
	{
		public static void LogMessage(string message)
		{
			Tracer.WriteErrorLine(message);
		}
	}
}

namespace Devart.Shell
{
	using Microsoft.Win32;

	/// <summary>
	/// The product's registry key under the current user.
	/// </summary>
	public static class RegistryAccess
	{
		public static RegistryKey OpenProductKey(IProductInfo product, bool writable)
		{
			string name = null;
			try
			{
				name = product?.GetString(ProductInfoString.ProductRegistryKeyName);
				if (string.IsNullOrEmpty(name))
				{
					name = product?.GetString(ProductInfoString.ProductName);
				}
			}
			catch (Exception)
			{
			}
			string path = @"Software\Devart\" + (string.IsNullOrEmpty(name) ? "Documenter" : name);
			return writable ? Registry.CurrentUser.CreateSubKey(path) : Registry.CurrentUser.OpenSubKey(path, false);
		}
	}

	/// <summary>
	/// The shell-wide event aggregator.
	/// </summary>
	public static class EventAggregatorAccess
	{
		public static IEventAggregator GetInstance()
		{
			return ServiceManager.Events;
		}
	}

	public class ItemClickedPayload
	{
		public IProductInfo Product { get; private set; }

		public void SetProduct(IProductInfo product)
		{
			Product = product;
		}
	}

	/// <summary>
	/// Published when the user clicks an item of a notice.
	/// </summary>
	public class ItemClickedEvent : CompositePresentationEvent<ItemClickedPayload>
	{
	}
}
