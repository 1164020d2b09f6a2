using System.Drawing;
using System.Drawing.Printing;
using Devart.SytaTor.Documenter.Interfaces;
using Devart.SytaTor.Documenter.Serialization;

namespace Documenter.Html
{
	/// <summary>
	/// The page settings of the PDF output: paper, orientation, margins (in points) and font scale (percent).
	/// </summary>
	internal class PdfExportOptions : IGenerationFormatOptions
	{
		/// <summary>
		/// Defaults to 36 points on every side, which is half an inch at 72 points per inch.
		/// </summary>
		private Margins margins = new Margins(36, 36, 36, 36);

		public PdfExportOptions()
		{
			SetPageSize(PaperKind.A4, false);
			FontScale = 100;
		}

		public PaperKind Paper { get; set; }

		/// <summary>
		/// The page size in points, portrait.
		/// </summary>
		public SizeF Size { get; set; }

		public bool Landscape { get; set; }

		public int FontScale { get; set; }

		public int GetScalePercent() => FontScale;

		public SizeF GetPageSize() => Size;

		public Margins GetMargins() => margins;

		public void SetMargins(Margins value) => margins = value;

		public bool IsLandscape() => Landscape;

		public bool GetLandscape() => Landscape;

		public PaperKind GetPaperKind() => Paper;

		public void SetPageSize(PaperKind kind, bool landscape)
		{
			Paper = kind;
			Landscape = landscape;
			// Size always holds the portrait dimensions in points, for example 595 x 842 for A4.
			// Orientation is stored only in Landscape.
			switch (kind)
			{
				case PaperKind.A3: Size = new SizeF(842, 1191); break;
				case PaperKind.A4: Size = new SizeF(595, 842); break;
				case PaperKind.A5: Size = new SizeF(420, 595); break;
				case PaperKind.Legal: Size = new SizeF(612, 1008); break;
				// Letter and every unlisted kind get 612 x 792.
				default: Size = new SizeF(612, 792); break;
			}
		}

		public void LoadFrom(object source)
		{
			var options = source as PdfExportOptions;
			if (options != null)
			{
				Paper = options.Paper;
				Size = options.Size;
				Landscape = options.Landscape;
				FontScale = options.FontScale;
				// Margins is a reference type. Cloning it keeps later edits to one options object
				// from showing up in the other.
				margins = (Margins)options.margins.Clone();
				return;
			}
			// A saved model sets only paper, size, orientation and scale, so margins keep their
			// current value. A source of any other type changes nothing.
			var saved = source as PdfOptionsSerializationModel;
			if (saved != null)
			{
				Paper = saved.PaperKind;
				Size = saved.PaperSize;
				Landscape = saved.Landscape;
				FontScale = saved.FontScale;
			}
		}

		public override bool Equals(object obj)
		{
			var other = obj as PdfExportOptions;
			return other != null && Paper == other.Paper && Size == other.Size && Landscape == other.Landscape
				&& FontScale == other.FontScale && margins.Equals(other.margins);
		}

		/// <summary>
		/// The hash uses only Size and FontScale. Objects that are equal under Equals still get
		/// equal hashes.
		/// </summary>
		public override int GetHashCode() => Size.GetHashCode() ^ FontScale;
	}
}
