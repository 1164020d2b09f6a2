/*
 * Flattens document options and a GenerationModel into serializable settings. These are the text
 * and style fields from the generation model, the output file options, the connection list as
 * Server elements, and format-specific options. Both constructors copy the generation-model fields
 * through InitFromGenerationModel. Only the internal one also fills Servers and the file options.
 * The parameterless one leaves Servers null and takes defaults from a new GenerationModel.
 * FormatOptions is typed as object and holds a PdfOptionsSerializationModel only for PDF output,
 * and null for other formats.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Devart.SytaTor.Documenter.Interfaces;
using Devart.SytaTor.Documenter.ViewModel.Data;
using Documenter.Html;

namespace Devart.SytaTor.Documenter.Serialization
{
	[Serializable]
	public class SettingsSerializationModel
	{
		#region Constructors

		public SettingsSerializationModel()
		{
			// Used by XmlSerializer and by SerializationModel when a document lacks properties;
			// the defaults come from a fresh GenerationModel.
			InitFromGenerationModel(new GenerationModel());
		}

		internal SettingsSerializationModel(DocumentOptions properties, GenerationModel generationModel)
		{
			Servers = new List<ConnectionSerializationModel>();
			foreach (IDataConnection connection in properties.Connections)
			{
				Servers.Add(new ConnectionSerializationModel(connection));
			}

			InitFromGenerationModel(generationModel);

			// FileFormat must be assigned before CreateFormatOptionsSerializationModel runs,
			// because that method reads this property and not its argument's format.
			FileName = properties.GenerationOptions.FileName;
			FileFormat = properties.GenerationOptions.FileFormat;
			OpenAfterGeneration = properties.GenerationOptions.OpenAfterGeneration;
			AppendTimestamp = properties.GenerationOptions.AppendTimestamp;
			FormatOptions = CreateFormatOptionsSerializationModel(properties.GenerationOptions.FormatOptions);
		}
		#endregion

		#region Properties

		public string Autor { get; set; }
		public string Copyright { get; set; }
		public string CreatedDateFormat { get; set; }
		public string Description { get; set; }
		public Boolean EnableBreadcrumbs { get; set; }
		public string Header { get; set; }
		public string Title { get; set; }
		public string TitleImage { get; set; }
		public string Style { get; set; }

		public string FileName { get; set; }

		public FileFormat FileFormat { get; set; }

		/// <summary>
		/// Declared as object so it can hold different option types; the serializer has to be told
		/// about PdfOptionsSerializationModel for it to be written.
		/// </summary>
		public object FormatOptions { get; set; }

		public Boolean OpenAfterGeneration { get; set; }

		public Boolean AppendTimestamp { get; set; }


		#endregion


		[XmlArrayItem("Server")]
		public List<ConnectionSerializationModel> Servers
		{
			get;
			set;
		}

		#region Methods


		private void InitFromGenerationModel(GenerationModel generationModel)
		{
			Autor = generationModel.Author;
			Copyright = generationModel.Copyright;
			CreatedDateFormat = generationModel.CreatedDateFormat;
			Description = generationModel.Description;
			EnableBreadcrumbs = generationModel.EnableBreadcrumbs;
			Header = generationModel.Header;
			Title = generationModel.Title;
			TitleImage = generationModel.TitleImage;
			Style = generationModel.Style;
		}

		/// <summary>
		/// For PDF output it expects the option group to be a PdfExportOptions, and the cast throws
		/// otherwise; for any other format it returns null.
		/// </summary>
		private object CreateFormatOptionsSerializationModel(IGenerationFormatOptions optionGroup)
		{
			if (FileFormat == FileFormat.Pdf)
				return new PdfOptionsSerializationModel((PdfExportOptions)optionGroup);
			return null;
		}
		#endregion

	}
}
