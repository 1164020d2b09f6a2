using System.IO;
using System.Linq;
using Devart.SytaTor.Documenter;
using Documenter.Html;

namespace Devart.SytaTor.Documenter.Markdown
{
	/// <summary>
	/// Writes the cover page (startpage.md) as DocumentPageBuilder does for HTML: the header text,
	/// the logo, the title and the description, then the footer. Since Markdown has no tree frame,
	/// the page also lists the top-level pages (the server list and its servers) as links.
	/// </summary>
	internal class CoverPageBuilder : IElementBuilder
	{
		private bool m_isTrial;
		private TrialBanner m_trialBanner;
		private FooterTemplate m_footer;
		private PageRegistry m_linkManager;

		public string Title { get; set; }

		public string Description { get; set; }

		/// <summary>
		/// The logo file name, in the images folder of the output.
		/// </summary>
		public string TitleImage { get; set; }

		/// <summary>
		/// Text shown at the top of the page, written as given.
		/// </summary>
		public string Header { get; set; }

		/// <summary>
		/// Sets whether the documentation is made by a trial version.
		/// </summary>
		/// <param name="value">Whether the product is a trial</param>
		public void Sj6(bool value)
		{
			m_isTrial = value;
		}

		/// <summary>
		/// Gets whether the documentation is made by a trial version.
		/// </summary>
		public bool jjx()
		{
			return m_isTrial;
		}

		/// <summary>
		/// Sets the notice written at the top of a trial cover page.
		/// </summary>
		/// <param name="value">The trial notice</param>
		public void Sj2(TrialBanner value)
		{
			m_trialBanner = value;
		}

		/// <summary>
		/// Sets the footer.
		/// </summary>
		/// <param name="value">The footer</param>
		public void SetFooter(FooterTemplate value)
		{
			m_footer = value;
		}

		/// <summary>
		/// Sets the page registry that the logo and the page links are resolved through.
		/// </summary>
		/// <param name="value">The page registry</param>
		public void SetLinkManager(PageRegistry value)
		{
			m_linkManager = value;
		}

		/// <summary>
		/// Writes the cover page.
		/// </summary>
		/// <param name="writer">Output stream</param>
		public void Build(TextWriter writer)
		{
			// The cover page is in the output folder itself, so links are resolved from there.
			if (m_linkManager != null)
				m_linkManager.SetCurrentPage(null);

			if (!string.IsNullOrEmpty(Header))
			{
				writer.WriteLine(Header);
				writer.WriteLine();
			}

			if (jjx() && m_trialBanner != null)
				m_trialBanner.Build(writer);

			string logo = MarkdownText.Image(Title, m_linkManager == null ? null : m_linkManager.GetUrl(TitleImage));
			if (logo.Length > 0)
			{
				writer.WriteLine(logo);
				writer.WriteLine();
			}

			if (!string.IsNullOrEmpty(Title))
			{
				writer.WriteLine("# " + MarkdownText.Escape(Title));
				writer.WriteLine();
			}

			MarkdownText.WriteParagraph(writer, Description);

			if (m_linkManager != null)
				WriteContents(writer);

			if (m_footer != null)
				m_footer.Build(writer);
		}

		/// <summary>
		/// Lists each top-level page with a link, and below a list page its included objects
		/// that have pages.
		/// </summary>
		private void WriteContents(TextWriter writer)
		{
			bool any = false;
			foreach (IDocModel model in m_linkManager.GetTopLevelModels())
			{
				writer.WriteLine("- " + MarkdownText.Link(model.DisplayName, m_linkManager.GetUrl(model, true)));
				any = true;

				IDocModelCollection collection = model as IDocModelCollection;
				if (collection == null)
					continue;

				foreach (IDocModel item in collection.GetIncludedObjects())
				{
					string url = m_linkManager.GetUrl(item, true);
					if (url != null)
						writer.WriteLine("  - " + MarkdownText.Link(item.DisplayName, url));
				}
			}
			if (any)
				writer.WriteLine();
		}
	}
}
