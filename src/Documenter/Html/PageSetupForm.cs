using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace Documenter.Html
{
	/// <summary>
	/// The PDF page setup: paper, orientation and margins (in points).
	/// </summary>
	internal class PageSetupForm : Form
	{
		/// <summary>
		/// Only these five kinds can be shown. Any other kind coming from SetPaper is replaced by
		/// A4.
		/// </summary>
		private readonly ComboBox paperBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
		private readonly CheckBox landscapeBox = new CheckBox { Text = "Landscape", AutoSize = true };
		/// <summary>
		/// Each margin box allows whole numbers from 0 to 300, the NumericUpDown defaults plus this
		/// Maximum. SetMargins throws for any margin outside that range.
		/// </summary>
		private readonly NumericUpDown left = NewMargin(), right = NewMargin(), top = NewMargin(), bottom = NewMargin();

		public PageSetupForm()
		{
			Text = "Page Setup";
			Width = 320;
			Height = 330;
			StartPosition = FormStartPosition.CenterParent;
			paperBox.Items.AddRange(new object[] { PaperKind.A3, PaperKind.A4, PaperKind.A5, PaperKind.Letter, PaperKind.Legal });
			var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(8) };
			layout.Controls.AddRange(new Control[]
			{
				new Label { Text = "Paper:", AutoSize = true }, paperBox, landscapeBox,
				new Label { Text = "Margins (left, right, top, bottom):", AutoSize = true }, left, right, top, bottom,
			});
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
			buttons.Controls.AddRange(new Control[] { cancel, ok });
			Controls.Add(layout);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public void SetMargins(Margins margins)
		{
			left.Value = margins.Left;
			right.Value = margins.Right;
			top.Value = margins.Top;
			bottom.Value = margins.Bottom;
		}

		public Margins GetMargins()
		{
			// The boxes have no decimal places, so the int casts lose nothing.
			return new Margins((int)left.Value, (int)right.Value, (int)top.Value, (int)bottom.Value);
		}

		public void SetPageSettings(PageSettings settings)
		{
			SetPaper(settings.PaperSize.Kind, settings.Landscape);
		}

		public void SetPaper(PaperKind kind, bool landscape)
		{
			// A kind missing from the list falls back to A4. For example, Tabloid is shown as A4
			// and is saved as A4 if the dialog is confirmed.
			paperBox.SelectedItem = paperBox.Items.Cast<PaperKind>().Contains(kind) ? kind : PaperKind.A4;
			landscapeBox.Checked = landscape;
		}

		public PaperKind GetPaperKind()
		{
			// With nothing selected, A4 is reported, which matches the fallback in SetPaper.
			return paperBox.SelectedItem == null ? PaperKind.A4 : (PaperKind)paperBox.SelectedItem;
		}

		public bool GetLandscape()
		{
			return landscapeBox.Checked;
		}

		private static NumericUpDown NewMargin()
		{
			return new NumericUpDown { Maximum = 300, Width = 80 };
		}
	}
}
