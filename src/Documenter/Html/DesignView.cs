using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor;

namespace Documenter.Html
{
	/// <summary>
	/// The design view of a documentation project: a tool bar with the project's commands over the
	/// object tree and the page preview.
	/// </summary>
	internal class DesignView : UserControl
	{
		private readonly DocumentController controller;
		private readonly SplitContainer split;
		private readonly ToolStripButton generateButton;
		private readonly ToolStripButton refreshButton;
		private readonly ToolStripButton connectionsButton;
		private readonly ToolStripComboBox styleBox;
		private bool selectingStyle;

		public DesignView(DocumentController controller)
		{
			this.controller = controller;
			// Sized before the distance is set (a new split is too narrow to take it); the tree keeps
			// its width when the view is resized.
			split = new SplitContainer { Width = 1000, SplitterDistance = 280, FixedPanel = FixedPanel.Panel1, Dock = DockStyle.Fill };
			var bar = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
			generateButton = new ToolStripButton(DocumenterSR.GenerateDocumetation, null, (s, e) => controller.ShowDocumentationWizard()) { Enabled = false };
			refreshButton = new ToolStripButton("Refresh", null, (s, e) => controller.ReloadAsync()) { Enabled = false };
			connectionsButton = new ToolStripButton("Connections", null, (s, e) => PublishModelLoaded());
			styleBox = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Enabled = false };
			styleBox.SelectedIndexChanged += OnStyleSelected;
			bar.Items.AddRange(new ToolStripItem[] { generateButton, refreshButton, connectionsButton, new ToolStripLabel("Style:"), styleBox });
			Controls.Add(split);
			Controls.Add(bar);
		}

		public DocumenterDocument Document { get; set; }

		public bool Modified { get; set; }

		/// <summary>
		/// Places a pane of the view: the first is the object tree, the second the page preview.
		/// </summary>
		public void AddPane(Control pane)
		{
			(split.Panel1.Controls.Count == 0 ? split.Panel1 : split.Panel2).Controls.Add(pane);
		}

		/// <summary>
		/// Enables the Generate command.
		/// </summary>
		public void SetGenerateEnabled(bool enabled)
		{
			generateButton.Enabled = enabled;
		}

		/// <summary>
		/// Enables the Refresh command.
		/// </summary>
		public void SetRefreshEnabled(bool enabled)
		{
			refreshButton.Enabled = enabled;
		}

		/// <summary>
		/// Enables the Connections command.
		/// </summary>
		public void SetConnectionsEnabled(bool enabled)
		{
			connectionsButton.Enabled = enabled;
		}

		/// <summary>
		/// Enables the style gallery.
		/// </summary>
		public void SetStyleGalleryEnabled(bool enabled)
		{
			styleBox.Enabled = enabled;
		}

		/// <summary>
		/// Fills the style gallery and selects the project's style.
		/// </summary>
		public void FillStyleGallery(string styleName)
		{
			selectingStyle = true;
			try
			{
				styleBox.Items.Clear();
				styleBox.Items.AddRange(controller.GetStyleFiles().Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray());
				styleBox.SelectedItem = styleBox.Items.Cast<string>().FirstOrDefault(n => string.Equals(n, styleName, StringComparison.OrdinalIgnoreCase));
			}
			finally
			{
				selectingStyle = false;
			}
		}

		/// <summary>
		/// A new project asks for its connections once its view is shown.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (Document != null && Document.IsNew && Document.Properties == null)
			{
				BeginInvoke(new Action(PublishModelLoaded));
			}
		}

		private void PublishModelLoaded()
		{
			controller.EventAggregator().GetEvent<ModelLoadedEvent>().Publish(Document);
		}

		private void OnStyleSelected(object sender, EventArgs e)
		{
			if (!selectingStyle && styleBox.SelectedItem != null)
			{
				controller.ApplyStyle((string)styleBox.SelectedItem);
			}
		}
	}
}
