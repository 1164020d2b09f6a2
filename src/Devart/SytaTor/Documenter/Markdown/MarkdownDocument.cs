using System.Collections.Generic;
using System.IO;
using Devart.SytaTor.Documenter;
using Documenter.Html;

namespace Devart.SytaTor.Documenter.Markdown
{
	/// <summary>
	/// Lays out one object's Markdown page as PageBuilder does for HTML: the header text, the
	/// breadcrumbs, the trial notice, the title with the object's icon, the content and the footer.
	/// </summary>
	internal class MarkdownDocument : IElementBuilder
	{
		private bool m_isTrial;
		private TrialBanner m_trialBanner;
		private IDocModel[] m_docModels;
		private PageRegistry m_linkManager;
		private IElementBuilder m_body;
		private FooterTemplate m_footer;

		public string Title { get; set; }

		/// <summary>
		/// The icon file name, in the images folder of the output.
		/// </summary>
		public string TitleImage { get; set; }

		public bool EnableBreadcrumbs { get; set; }

		/// <summary>
		/// Text shown at the top of every page, written as given.
		/// </summary>
		public string Header { get; set; }

		/// <summary>
		/// Sets whether the documentation is made by a trial version.
		/// </summary>
		/// <param name="value">Whether the product is a trial</param>
		public void pfE(bool value)
		{
			m_isTrial = value;
		}

		/// <summary>
		/// Gets whether the documentation is made by a trial version.
		/// </summary>
		public bool DfC()
		{
			return m_isTrial;
		}

		/// <summary>
		/// Sets the notice written at the top of a trial page.
		/// </summary>
		/// <param name="value">The trial notice</param>
		public void Dfw(TrialBanner value)
		{
			m_trialBanner = value;
		}

		/// <summary>
		/// Sets the breadcrumb chain, from the document root down to the page's own model
		/// (DocumentUtils2.GetAncestorChain).
		/// </summary>
		/// <param name="value">The ancestor chain</param>
		public void SetBreadcrumbChain(IDocModel[] value)
		{
			m_docModels = value;
		}

		/// <summary>
		/// Sets the page registry that breadcrumb and image links are resolved through.
		/// </summary>
		/// <param name="value">The page registry</param>
		public void SetLinkManager(PageRegistry value)
		{
			m_linkManager = value;
		}

		/// <summary>
		/// Sets the page content.
		/// </summary>
		/// <param name="value">The content writer</param>
		public void SetBody(MarkdownPage value)
		{
			m_body = value;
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
		/// Writes the page.
		/// </summary>
		/// <param name="writer">Output stream</param>
		public void Build(TextWriter writer)
		{
			if (!string.IsNullOrEmpty(Header))
			{
				writer.WriteLine(Header);
				writer.WriteLine();
			}

			if (EnableBreadcrumbs && m_docModels != null && m_docModels.Length > 0)
			{
				writer.WriteLine(BuildBreadcrumbs());
				writer.WriteLine();
			}

			if (DfC() && m_trialBanner != null)
				m_trialBanner.Build(writer);

			string image = m_linkManager == null ? null : m_linkManager.GetUrl(TitleImage);
			string icon = MarkdownText.Image(Title, image);
			writer.WriteLine("# " + (icon.Length == 0 ? string.Empty : icon + " ") + MarkdownText.Escape(Title));
			writer.WriteLine();

			if (m_body != null)
				m_body.Build(writer);

			if (m_footer != null)
				m_footer.Build(writer);
		}

		/// <summary>
		/// The breadcrumbs on one line, for example "[Project](../startpage.md) / [Servers](Servers.md)
		/// / localhost". The root and the models between link to their pages when they have one;
		/// the root has one only when the cover page is included. The last crumb, the page itself,
		/// is not linked.
		/// </summary>
		private string BuildBreadcrumbs()
		{
			List<string> crumbs = new List<string>(m_docModels.Length);
			for (int i = 0; i < m_docModels.Length; i++)
			{
				IDocModel model = m_docModels[i];
				bool last = i == m_docModels.Length - 1 && i > 0;
				string url = last || m_linkManager == null ? null : m_linkManager.GetUrl(model, true);
				crumbs.Add(MarkdownText.Link(model.DisplayName, url));
			}
			return string.Join(" / ", crumbs);
		}
	}
}
