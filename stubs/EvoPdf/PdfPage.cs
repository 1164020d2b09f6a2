// Stand-in for EvoPdf (third-party HTML-to-PDF renderer that no registry serves): pages, page elements,
// explicit destinations and internal links, as PdfDocumentationGenerator
// (src/Documenter/Html/Devart.SytaTor.Documenter.cs) uses them. Element coordinates are in
// points, with the origin at the top left corner of the page's drawable area (inside the margins).
namespace EvoPdf
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;

	/// <summary>Something that can be added to a page.</summary>
	public abstract class PageElement
	{
		internal abstract void AddTo(PdfPage page);
	}

	/// <summary>A page of a <see cref="Document"/>.</summary>
	public class PdfPage
	{
		internal PdfPage(Document document, PdfPageSize pageSize, Margins margins, PdfPageOrientation orientation)
		{
			this.Document = document;
			this.PageSize = pageSize ?? throw new ArgumentNullException(nameof(pageSize));
			this.Margins = margins ?? new Margins(0, 0, 0, 0);
			this.Orientation = orientation;

			float width = pageSize.Width;
			float height = pageSize.Height;
			// The size is given upright; landscape turns the longer side across.
			if (orientation == PdfPageOrientation.Landscape && width < height)
			{
				width = pageSize.Height;
				height = pageSize.Width;
			}

			this.Width = width;
			this.Height = height;
		}

		public Document Document { get; }

		public PdfPageSize PageSize { get; }

		public Margins Margins { get; }

		public PdfPageOrientation Orientation { get; }

		/// <summary>The page width in points, after the orientation is applied.</summary>
		internal float Width { get; }

		/// <summary>The page height in points, after the orientation is applied.</summary>
		internal float Height { get; }

		internal float DrawableWidth => Math.Max(1f, this.Width - Math.Max(0f, this.Margins.Left) - Math.Max(0f, this.Margins.Right));

		internal float DrawableHeight => Math.Max(1f, this.Height - Math.Max(0f, this.Margins.Top) - Math.Max(0f, this.Margins.Bottom));

		/// <summary>The height left for page content above the document footer.</summary>
		internal float ContentHeight => Math.Max(1f, this.DrawableHeight - (this.Document.Footer?.Height ?? 0f));

		/// <summary>Text and rules placed on this page, in drawable-area coordinates.</summary>
		internal List<PlacedItem> Items { get; } = new List<PlacedItem>();

		internal List<InternalLinkElement> Links { get; } = new List<InternalLinkElement>();

		public void AddElement(PageElement pageElement)
		{
			if (pageElement == null)
			{
				throw new ArgumentNullException(nameof(pageElement));
			}

			pageElement.AddTo(this);
		}
	}

	/// <summary>A place in the document: the top of a page.</summary>
	public class ExplicitDestination
	{
		public ExplicitDestination(PdfPage destPage)
		{
			this.DestPage = destPage;
		}

		public PdfPage DestPage { get; set; }
	}

	/// <summary>A clickable area that jumps to a destination in the same document.</summary>
	public class InternalLinkElement : PageElement
	{
		public InternalLinkElement(RectangleF linkRectangle, ExplicitDestination linkDestination)
		{
			this.LinkRectangle = linkRectangle;
			this.LinkDestination = linkDestination;
		}

		/// <summary>The clickable area in points, relative to the drawable area of the page it is added to.</summary>
		public RectangleF LinkRectangle { get; set; }

		public ExplicitDestination LinkDestination { get; set; }

		internal override void AddTo(PdfPage page)
		{
			page.Links.Add(this);
		}
	}
}
