// Stand-in for EvoPdf (third-party HTML-to-PDF renderer that no registry serves): writes a Document as a
// real PDF file with PDFsharp 6.2.4. Each page gets its size, the text and rules laid out on it, the
// document footer template at the bottom of its drawable area, and link annotations for its internal
// links; the bookmarks become the PDF outline, and the viewer page mode is set.
namespace EvoPdf
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using PdfSharp.Drawing;
	using PdfSharp.Pdf;

	internal static class PdfWriter
	{
		public static void Write(Document document, string fileName)
		{
			FontProvider.EnsureResolver();
			using (var pdf = new PdfDocument())
			{
				pdf.PageMode = document.ViewerPreferences.PageMode == ViewerPageMode.UseOutlines ? PdfPageMode.UseOutlines : PdfPageMode.UseNone;
				var written = new Dictionary<PdfPage, PdfSharp.Pdf.PdfPage>();
				var numbers = new Dictionary<PdfPage, int>();

				foreach (PdfPage page in document.Pages)
				{
					PdfSharp.Pdf.PdfPage target = pdf.AddPage();
					target.Width = XUnit.FromPoint(page.Width);
					target.Height = XUnit.FromPoint(page.Height);
					written[page] = target;
					numbers[page] = written.Count;

					double left = Math.Max(0, page.Margins.Left);
					double top = Math.Max(0, page.Margins.Top);
					using (XGraphics gfx = XGraphics.FromPdfPage(target))
					{
						foreach (PlacedItem item in page.Items)
						{
							Draw(gfx, item, left, top);
						}

						DrawFooter(gfx, document.Footer, page, left, top);
					}
				}

				foreach (PdfPage page in document.Pages)
				{
					double left = Math.Max(0, page.Margins.Left);
					double top = Math.Max(0, page.Margins.Top);
					foreach (InternalLinkElement link in page.Links)
					{
						int number;
						PdfPage destination = link.LinkDestination?.DestPage;
						if (destination == null || !numbers.TryGetValue(destination, out number))
						{
							continue;
						}

						RectangleF r = link.LinkRectangle;
						// PDF annotation rectangles are in default page space: origin at the bottom left.
						var rect = new XRect(left + r.X, page.Height - (top + r.Y) - r.Height, r.Width, r.Height);
						written[page].AddDocumentLink(new PdfRectangle(rect), number);
					}
				}

				AddOutlines(pdf.Outlines, document.Bookmarks, written);
				pdf.Save(fileName);
			}
		}

		private static void Draw(XGraphics gfx, PlacedItem item, double left, double top)
		{
			if (item.Kind == HtmlLayout.ItemKind.Rule)
			{
				var pen = new XPen(item.Color, item.Thickness > 0 ? item.Thickness : 0.5);
				gfx.DrawLine(pen, left + item.X, top + item.Y, left + item.X + item.Width, top + item.Y);
				return;
			}

			if (string.IsNullOrEmpty(item.Text) || item.Font == null)
			{
				return;
			}

			// The point is on the text baseline (XStringFormats.Default is base line, left).
			gfx.DrawString(item.Text, item.Font.Font, new XSolidBrush(item.Color), left + item.X, top + item.Y);
		}

		private static void DrawFooter(XGraphics gfx, Template footer, PdfPage page, double left, double top)
		{
			if (footer == null || footer.Elements.Count == 0 || footer.Height <= 0)
			{
				return;
			}

			double footerTop = top + page.DrawableHeight - footer.Height;
			foreach (HtmlToPdfElement element in footer.Elements)
			{
				HtmlLayout.Result result = element.LayoutTemplate(page.DrawableWidth, footer.Height);
				var items = new List<PlacedItem>();
				double y = element.Y;
				foreach (HtmlLayout.Line line in result.Lines)
				{
					if (y + line.Height > footer.Height + 0.01 && y > element.Y)
					{
						break;
					}

					HtmlLayout.Place(line, element.X, y, items);
					y += line.Height;
				}

				foreach (PlacedItem item in items)
				{
					Draw(gfx, item, left, footerTop);
				}
			}
		}

		private static void AddOutlines(PdfOutlineCollection outlines, IEnumerable<Bookmark> bookmarks, Dictionary<PdfPage, PdfSharp.Pdf.PdfPage> written)
		{
			foreach (Bookmark bookmark in bookmarks)
			{
				PdfSharp.Pdf.PdfPage target;
				PdfPage page = bookmark.Destination?.DestPage;
				if (page == null || !written.TryGetValue(page, out target))
				{
					// A bookmark without a page of this document cannot be written; its children go up a level.
					AddOutlines(outlines, bookmark.Children, written);
					continue;
				}

				PdfOutline outline = outlines.Add(bookmark.Text, target, true);
				AddOutlines(outline.Outlines, bookmark.Children, written);
			}
		}
	}
}
