using System.Windows.Forms;

namespace Documenter.Html
{
	/// <summary>
	/// Hosts the page preview's browser; while a long operation runs, its progress control is shown
	/// in the browser's place.
	/// </summary>
	internal class BrowserHost : UserControl
	{
		private Control shownControl;

		public BrowserHost()
		{
			Browser = new Devart.Cef.WebBrowser { Dock = DockStyle.Fill };
			Controls.Add(Browser);
		}

		public Devart.Cef.WebBrowser Browser { get; private set; }

		public DocumentPresenter Presenter { get; private set; }

		/// <summary>
		/// The HTML of the page shown.
		/// </summary>
		public string Source
		{
			get { return Browser.Html; }
			set { Browser.LoadString(value, "app://sytator/page.html"); }
		}

		/// <summary>
		/// Sets the presenter that fills the browser.
		/// </summary>
		public void SetPresenter(DocumentPresenter presenter)
		{
			Presenter = presenter;
		}

		/// <summary>
		/// Shows the control (the progress of a long operation) over the browser.
		/// </summary>
		public void Show(Control control)
		{
			if (shownControl != control)
			{
				Hide();
				shownControl = control;
				control.Dock = DockStyle.Fill;
				Controls.Add(control);
				control.BringToFront();
			}
			control.Visible = true;
			Browser.Visible = false;
		}

		/// <summary>
		/// Takes the shown control away and shows the browser again.
		/// </summary>
		public new void Hide()
		{
			if (shownControl != null)
			{
				Controls.Remove(shownControl);
				shownControl = null;
			}
			Browser.Visible = true;
		}
	}
}
