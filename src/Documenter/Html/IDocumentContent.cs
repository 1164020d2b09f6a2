using System.Windows.Forms;

namespace Documenter.Html
{
	/// <summary>
	/// The page area of a documentation project's window, which the progress control is shown over.
	/// </summary>
	internal interface IDocumentContent
	{
		void CloseBrowser2();

		void ShowBlankPage();

		bool AllDocumentationIsAdded();

		void ShowBrowser(Control parent);

		void RefreshBrowser();
	}
}
