/*
 * Holds the PDF paper kind, paper size, orientation and font scale copied from PdfExportOptions,
 * for storage in a saved document.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using Documenter.Html;

namespace Devart.SytaTor.Documenter.Serialization
{
	[Serializable]
	public class PdfOptionsSerializationModel
	{
		#region Constructors

		/// <summary>
		/// Starts from a new PdfExportOptions, so a deserialized element that lacks a field keeps
		/// that default instead of zero.
		/// </summary>
		public PdfOptionsSerializationModel() : this(new PdfExportOptions())
		{
		}

		internal PdfOptionsSerializationModel(PdfExportOptions pdfOptions)
		{
			PaperKind = pdfOptions.Paper;
			PaperSize = pdfOptions.Size;
			Landscape = pdfOptions.Landscape;
			FontScale = pdfOptions.FontScale;
		}
		#endregion

		#region PdfOptions

		public PaperKind PaperKind { get; set; }
		public SizeF PaperSize { get; set; }
		public bool Landscape { get; set; }
		public int FontScale { get; set; }

		#endregion
	}
}
