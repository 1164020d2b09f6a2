// Stand-in for the Studio's connection dialog (Devart.SytaTor): a plain form in the main window that
// asks for the provider (of the provider modules loaded), the connection's name and its connection
// string with the password, and makes the connection; OK opens it when asked to and stays on the form
// with the error when it cannot.
using System;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor
{
	internal sealed class ConnectionDialog : Form
	{
		private readonly ComboBox providerBox;
		private readonly TextBox nameBox;
		private readonly TextBox connectionStringBox;
		private readonly bool open;

		/// <summary>
		/// provider: the provider the connection must have, or Guid.Empty for any loaded one.
		/// </summary>
		public ConnectionDialog(Guid provider, bool open)
		{
			this.open = open;
			Text = "New Connection";
			Width = 560;
			Height = 190;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;

			IDatabaseProviderService providers = ServiceManager.TryGetService<IDatabaseProviderService>() ?? new DatabaseProviderService();
			providerBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", Dock = DockStyle.Fill };
			providerBox.Items.AddRange(Enumerable.Range(0, providers.Count).Select(i => providers[i]).Where(p => provider == Guid.Empty || p.Guid == provider).Cast<object>().ToArray());
			if (providerBox.Items.Count > 0)
			{
				providerBox.SelectedIndex = 0;
			}
			nameBox = new TextBox { Dock = DockStyle.Fill };
			connectionStringBox = new TextBox { Dock = DockStyle.Fill };

			var fields = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
			fields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			fields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			AddField(fields, "Provider:", providerBox);
			AddField(fields, "Name:", nameBox);
			AddField(fields, "Connection string:", connectionStringBox);

			var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
			var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
			buttons.Controls.Add(cancelButton);
			buttons.Controls.Add(okButton);
			AcceptButton = okButton;
			CancelButton = cancelButton;
			Controls.Add(fields);
			Controls.Add(buttons);
		}

		/// <summary>
		/// The connection made by OK; null when the dialog was cancelled.
		/// </summary>
		public IDataConnection Connection { get; private set; }

		private static void AddField(TableLayoutPanel fields, string label, Control editor)
		{
			fields.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
			fields.Controls.Add(editor);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			var provider = providerBox.SelectedItem as IDatabaseProvider;
			if (DialogResult == DialogResult.OK && provider != null)
			{
				IDataConnection connection = DataConnectionFactory.Create(provider.Guid, connectionStringBox.Text, nameBox.Text, Guid.Empty);
				try
				{
					if (open)
					{
						connection.Open();
					}
					Connection = connection;
				}
				catch (Exception ex)
				{
					e.Cancel = true;
					connection.Dispose();
					ServiceManager.Messages.ShowError(this, ex);
				}
			}
			base.OnFormClosing(e);
		}
	}
}
