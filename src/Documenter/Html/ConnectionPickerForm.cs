using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Documenter.Html
{
	/// <summary>
	/// Lets the user pick the connections a documentation project documents. Checking a connection
	/// opens it; Select is enabled once an included connection is open.
	/// </summary>
	internal class ConnectionPickerForm : Form
	{
		private readonly ConnectionListViewModel viewModel;
		private readonly Button selectButton;

		public ConnectionPickerForm(ConnectionListViewModel viewModel, DocumenterDocument document)
		{
			this.viewModel = viewModel;
			viewModel.SetDocumentController(this);
			Text = document == null ? "Select Connections" : "Select Connections: " + document.Name;
			Width = 560;
			Height = 360;
			StartPosition = FormStartPosition.CenterParent;

			var grid = new DataGridView
			{
				Dock = DockStyle.Fill,
				AutoGenerateColumns = false,
				AllowUserToAddRows = false,
				RowHeadersVisible = false,
				SelectionMode = DataGridViewSelectionMode.FullRowSelect,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
			};
			// The check box shows Included and a click toggles it in the model: the grid does not
			// edit the cell itself (Mono's grid does not commit a check box cell to its row).
			grid.Columns.Add(new DataGridViewCheckBoxColumn { DataPropertyName = "Included", HeaderText = string.Empty, FillWeight = 10, ReadOnly = true });
			grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Name", HeaderText = "Connection", ReadOnly = true, FillWeight = 50 });
			grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Status", HeaderText = "Status", ReadOnly = true, FillWeight = 40 });
			grid.CellContentClick += (s, e) => ToggleIncluded(e.ColumnIndex, e.RowIndex);
			grid.KeyDown += (s, e) => ToggleIncluded(e.KeyCode == Keys.Space && grid.CurrentCell != null ? 0 : -1, grid.CurrentCell?.RowIndex ?? -1);
			grid.DataSource = viewModel.Connections;

			selectButton = new Button { Text = "Select", DialogResult = DialogResult.OK, Enabled = viewModel.SelectButtonEnabled };
			var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
			buttons.Controls.Add(cancelButton);
			buttons.Controls.Add(selectButton);
			AcceptButton = selectButton;
			CancelButton = cancelButton;
			Controls.Add(grid);
			Controls.Add(buttons);
			viewModel.PropertyChanged += OnViewModelChanged;
		}

		/// <summary>
		/// Called when a connection is checked or unchecked; the Select state follows the model once
		/// the connection has opened.
		/// </summary>
		public async void ValidateInputsAsync()
		{
			await Task.Yield();
			selectButton.Enabled = viewModel.SelectButtonEnabled;
		}

		private void ToggleIncluded(int column, int row)
		{
			if (column == 0 && row >= 0 && row < viewModel.Connections.Count)
			{
				viewModel.Connections[row].Included = !viewModel.Connections[row].Included;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				viewModel.PropertyChanged -= OnViewModelChanged;
			}
			base.Dispose(disposing);
		}

		private void OnViewModelChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "SelectButtonEnabled")
			{
				selectButton.Enabled = viewModel.SelectButtonEnabled;
			}
		}
	}
}
