using Devart.SytaTor.Documenter.Interfaces;
using Documenter.Html;

namespace Devart.SytaTor.Documenter.Model
{
	/// <summary>
	/// Where and in which format the documentation is written.
	/// </summary>
	public class GenerationOptions
	{
		public GenerationOptions()
		{
			FileName = string.Empty;
			FileFormat = FileFormat.Html;
			FormatOptions = new PdfExportOptions();
		}

		public GenerationOptions(GenerationOptions source)
			: this()
		{
			CopyFrom(source);
		}

		public string FileName { get; set; }

		public FileFormat FileFormat { get; set; }

		public bool AppendTimestamp { get; set; }

		public bool OpenAfterGeneration { get; set; }

		public IGenerationFormatOptions FormatOptions { get; set; }

		/// <summary>
		/// Copies the source's options into these, as the options dialog hands its edits to the project.
		/// </summary>
		public void CopyFrom(GenerationOptions source)
		{
			FileName = source.FileName;
			FileFormat = source.FileFormat;
			AppendTimestamp = source.AppendTimestamp;
			OpenAfterGeneration = source.OpenAfterGeneration;
			FormatOptions.LoadFrom(source.FormatOptions);
		}

		public override bool Equals(object obj)
		{
			var other = obj as GenerationOptions;
			return other != null && FileName == other.FileName && FileFormat == other.FileFormat
				&& AppendTimestamp == other.AppendTimestamp && OpenAfterGeneration == other.OpenAfterGeneration
				&& Equals(FormatOptions, other.FormatOptions);
		}

		public override int GetHashCode()
		{
			return (FileName ?? string.Empty).GetHashCode() ^ FileFormat.GetHashCode();
		}
	}
}
