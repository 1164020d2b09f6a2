// Stand-in for EvoPdf (third-party HTML-to-PDF renderer that no registry serves): the document, its page
// settings, footer template and bookmarks, with the members that PdfDocumentationGenerator
// (src/Documenter/Html/Devart.SytaTor.Documenter.cs) calls. Save writes a real PDF through
// PDFsharp 6.2.4 (see PdfWriter.cs); the HTML is rendered as wrapped text (see HtmlToPdfElement.cs).
namespace EvoPdf
{
	using System;
	using System.Collections.Generic;

	/// <summary>Page orientation. Landscape puts the longer side of the page size across.</summary>
	public enum PdfPageOrientation
	{
		Portrait,
		Landscape,
	}

	/// <summary>How a PDF viewer opens the document.</summary>
	public enum ViewerPageMode
	{
		UseNone,
		UseOutlines,
	}

	/// <summary>A page size in points (1/72 inch).</summary>
	public class PdfPageSize
	{
		public PdfPageSize(float width, float height)
		{
			this.Width = width;
			this.Height = height;
		}

		public float Width { get; }

		public float Height { get; }
	}

	/// <summary>Page margins in points.</summary>
	public class Margins
	{
		public Margins(float left, float right, float top, float bottom)
		{
			this.Left = left;
			this.Right = right;
			this.Top = top;
			this.Bottom = bottom;
		}

		public float Left { get; }

		public float Right { get; }

		public float Top { get; }

		public float Bottom { get; }
	}

	/// <summary>Viewer settings written into the PDF catalog.</summary>
	public class ViewerPreferences
	{
		public ViewerPageMode PageMode { get; set; }
	}

	/// <summary>Thrown when the HTML cannot be loaded or the PDF cannot be written.</summary>
	public class PdfDocumentException : Exception
	{
		public PdfDocumentException(string message)
			: base(message)
		{
		}

		public PdfDocumentException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	/// <summary>An entry of the document outline (bookmark tree).</summary>
	public class Bookmark
	{
		internal Bookmark(string text, ExplicitDestination destination, Bookmark parent)
		{
			this.Text = text;
			this.Destination = destination;
			this.Parent = parent;
		}

		public string Text { get; }

		public ExplicitDestination Destination { get; }

		public Bookmark Parent { get; }

		internal List<Bookmark> Children { get; } = new List<Bookmark>();
	}

	/// <summary>
	/// A document-wide template (the footer): an area of the given height at the bottom of every page's
	/// drawable area. Its HTML is read when an element is added, because callers may delete the source files
	/// before saving.
	/// </summary>
	public class Template
	{
		internal Template(float height)
		{
			this.Height = height;
		}

		public float Height { get; }

		internal List<HtmlToPdfElement> Elements { get; } = new List<HtmlToPdfElement>();

		public void AddElement(HtmlToPdfElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException(nameof(element));
			}

			element.LoadHtml();
			this.Elements.Add(element);
		}
	}

	/// <summary>A PDF document built page by page and written by <see cref="Save"/>.</summary>
	public class Document
	{
		private readonly List<Bookmark> bookmarks = new List<Bookmark>();
		private bool closed;

		public Document()
		{
		}

		public ViewerPreferences ViewerPreferences { get; } = new ViewerPreferences();

		/// <summary>The licence key the caller hands over. The stand-in only holds it.</summary>
		public string LicenseKey { get; set; }

		/// <summary>The footer template, or null until <see cref="AddFooterTemplate"/> is called.</summary>
		public Template Footer { get; private set; }

		internal List<PdfPage> Pages { get; } = new List<PdfPage>();

		internal IList<Bookmark> Bookmarks => this.bookmarks;

		public Template AddFooterTemplate(float height)
		{
			this.Footer = new Template(Math.Max(0f, height));
			return this.Footer;
		}

		public PdfPage AddPage(PdfPageSize pageSize, Margins pageMargins, PdfPageOrientation pageOrientation)
		{
			this.CheckOpen();
			var page = new PdfPage(this, pageSize, pageMargins, pageOrientation);
			this.Pages.Add(page);
			return page;
		}

		public Bookmark AddBookmark(string text, ExplicitDestination destination)
		{
			return this.AddBookmark(text, destination, null);
		}

		public Bookmark AddBookmark(string text, ExplicitDestination destination, Bookmark parentBookmark)
		{
			this.CheckOpen();
			var bookmark = new Bookmark(text ?? string.Empty, destination, parentBookmark);
			if (parentBookmark == null)
			{
				this.bookmarks.Add(bookmark);
			}
			else
			{
				parentBookmark.Children.Add(bookmark);
			}

			return bookmark;
		}

		/// <summary>Writes the document as a PDF file.</summary>
		public void Save(string fileName)
		{
			this.CheckOpen();
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentNullException(nameof(fileName));
			}

			try
			{
				PdfWriter.Write(this, fileName);
			}
			catch (PdfDocumentException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException("The PDF document could not be saved: " + ex.Message, ex);
			}
		}

		/// <summary>Releases the pages. The document cannot be used afterwards.</summary>
		public void Close()
		{
			this.Pages.Clear();
			this.bookmarks.Clear();
			this.Footer = null;
			this.closed = true;
		}

		/// <summary>Inserts a page with the same settings right after <paramref name="page"/> (content flow).</summary>
		internal PdfPage InsertPageAfter(PdfPage page)
		{
			var next = new PdfPage(this, page.PageSize, page.Margins, page.Orientation);
			int index = this.Pages.IndexOf(page);
			this.Pages.Insert(index < 0 ? this.Pages.Count : index + 1, next);
			return next;
		}

		private void CheckOpen()
		{
			if (this.closed)
			{
				throw new ObjectDisposedException(nameof(Document));
			}
		}
	}
}
