// Stand-in for the maker's command-line settings editor framework
// (Devart.SytaTor.UI.CommadLineSettingsEditor): the shared converters for the connection and
// password options, and the file and folder pickers the converters show.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
	/// <summary>
	/// The file and folder dialogs behind the "..." buttons.
	/// </summary>
	public static class CmdSettingsEditorUtils
	{
		/// <summary>
		/// Asks for a file, starting from the current path; args[0] is the dialog filter. The file
		/// need not exist (output files are picked this way too).
		/// </summary>
		public static bool GetOpenFileDialogValue(out object newValue, string currentValue, params object[] args)
		{
			newValue = null;
			using (var dialog = new OpenFileDialog())
			{
				dialog.CheckFileExists = false;
				dialog.CheckPathExists = false;
				string filter = args != null && args.Length > 0 ? args[0] as string : null;
				try
				{
					dialog.Filter = string.IsNullOrEmpty(filter) ? "All files (*.*)|*.*" : filter;
				}
				catch (ArgumentException)
				{
					dialog.Filter = "All files (*.*)|*.*";
				}
				if (!string.IsNullOrEmpty(currentValue))
				{
					try
					{
						string directory = Directory.Exists(currentValue) ? currentValue : Path.GetDirectoryName(currentValue);
						if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory))
						{
							dialog.InitialDirectory = directory;
						}
						if (!Directory.Exists(currentValue))
						{
							dialog.FileName = Path.GetFileName(currentValue);
						}
					}
					catch (ArgumentException)
					{
						// A path with invalid characters: start from the default folder.
					}
				}
				if (dialog.ShowDialog(ServiceManager.MainWindow) != DialogResult.OK)
				{
					return false;
				}
				newValue = dialog.FileName;
				return true;
			}
		}

		/// <summary>
		/// Asks for a folder, starting from the current one.
		/// </summary>
		public static bool GetFolderBrowserDialogValue(out object newValue, string currentValue)
		{
			newValue = null;
			using (var dialog = new FolderBrowserDialog())
			{
				dialog.ShowNewFolderButton = true;
				if (!string.IsNullOrEmpty(currentValue) && Directory.Exists(currentValue))
				{
					dialog.SelectedPath = currentValue;
				}
				if (dialog.ShowDialog(ServiceManager.MainWindow) != DialogResult.OK)
				{
					return false;
				}
				newValue = dialog.SelectedPath;
				return true;
			}
		}
	}

	/// <summary>
	/// The connection option: shown as the connection's name, picked from the connections of the
	/// Database Explorer (IDataConnectionService). A typed name or connection string selects the
	/// connection it matches; text that matches none leaves no connection.
	/// </summary>
	public class ConnectionAttributeDialogValueConverter : IAttributeDialogValueConverter
	{
		public bool GetDialogValue(out object newValue, CmdEditorBuilderModel model)
		{
			newValue = null;
			IDataConnectionService service = ServiceManager.TryGetService<IDataConnectionService>();
			if (service == null || service.Count == 0)
			{
				ServiceManager.Messages?.ShowMessage(ServiceManager.MainWindow, "There are no connections to choose from.");
				return false;
			}
			IDataConnectionSupport current = GetParameters(model).Connection;
			using (var form = new Form())
			using (var list = new ListBox())
			using (var ok = new Button())
			using (var cancel = new Button())
			{
				form.Text = "Select Connection";
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterParent;
				form.MinimizeBox = false;
				form.MaximizeBox = false;
				form.ShowInTaskbar = false;
				form.ClientSize = new Size(360, 260);
				list.Name = "connections";
				list.SetBounds(12, 12, 336, 200);
				for (int i = 0; i < service.Count; i++)
				{
					IDataConnection connection = service[i];
					list.Items.Add(new ConnectionItem(connection));
					if (current != null && ReferenceEquals(connection.ConnectionSupport, current))
					{
						list.SelectedIndex = i;
					}
				}
				if (list.SelectedIndex < 0)
				{
					list.SelectedIndex = 0;
				}
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.SetBounds(192, 224, 75, 24);
				cancel.Text = GlossaryRes.CancelButton;
				cancel.DialogResult = DialogResult.Cancel;
				cancel.SetBounds(273, 224, 75, 24);
				list.DoubleClick += (sender, e) => form.DialogResult = DialogResult.OK;
				form.Controls.AddRange(new Control[] { list, ok, cancel });
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				if (form.ShowDialog(ServiceManager.MainWindow) != DialogResult.OK || list.SelectedItem == null)
				{
					return false;
				}
				newValue = ((ConnectionItem)list.SelectedItem).Connection.ConnectionSupport;
				return true;
			}
		}

		public object GetValueFromModel(CmdEditorBuilderModel model)
		{
			IDataConnectionSupport support = GetParameters(model).Connection;
			if (support == null)
			{
				return null;
			}
			return support.DataConnection != null && !string.IsNullOrEmpty(support.DataConnection.Name)
				? support.DataConnection.Name
				: support.ConnectionString;
		}

		/// <summary>
		/// Takes a connection (IDataConnectionSupport or IDataConnection), or a name or connection
		/// string of a known connection; anything else clears the connection.
		/// </summary>
		public void SetValueToModel(CmdEditorBuilderModel model, object value)
		{
			ConnectableCommandLineParameters parameters = GetParameters(model);
			var support = value as IDataConnectionSupport;
			if (support == null && value is IDataConnection)
			{
				support = ((IDataConnection)value).ConnectionSupport;
			}
			if (support == null && value is string)
			{
				support = Find((string)value);
			}
			parameters.Connection = support;
		}

		private static ConnectableCommandLineParameters GetParameters(CmdEditorBuilderModel model)
		{
			var parameters = model.Parameters as ConnectableCommandLineParameters;
			if (parameters == null)
			{
				throw new InvalidOperationException("The command has no connection option.");
			}
			return parameters;
		}

		private static IDataConnectionSupport Find(string text)
		{
			IDataConnectionService service = ServiceManager.TryGetService<IDataConnectionService>();
			if (service == null || string.IsNullOrEmpty(text))
			{
				return null;
			}
			for (int i = 0; i < service.Count; i++)
			{
				IDataConnection connection = service[i];
				if (string.Equals(connection.Name, text, StringComparison.CurrentCultureIgnoreCase)
					|| string.Equals(connection.ConnectionString, text, StringComparison.OrdinalIgnoreCase))
				{
					return connection.ConnectionSupport;
				}
			}
			return null;
		}

		private sealed class ConnectionItem
		{
			public ConnectionItem(IDataConnection connection)
			{
				Connection = connection;
			}

			public IDataConnection Connection { get; }

			public override string ToString()
			{
				return Connection.Name + "  (" + Connection.DisplayConnectionString + ")";
			}
		}
	}

	/// <summary>
	/// The password option; the editor shows it masked.
	/// </summary>
	public class PasswordAttributeValueConverter : IAttributeValueConverter
	{
		public object GetValueFromModel(CmdEditorBuilderModel model)
		{
			var parameters = model.Parameters as ConnectableCommandLineParameters;
			return parameters != null ? parameters.Password : null;
		}

		public void SetValueToModel(CmdEditorBuilderModel model, object value)
		{
			var parameters = model.Parameters as ConnectableCommandLineParameters;
			if (parameters == null)
			{
				throw new InvalidOperationException("The command has no password option.");
			}
			parameters.Password = value as string;
		}
	}
}
