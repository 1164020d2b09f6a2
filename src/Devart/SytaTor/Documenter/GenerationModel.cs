namespace Devart.SytaTor.Documenter
{
	/// <summary>
	/// The cover page of the documentation and the settings shared by every page.
	/// </summary>
	public class GenerationModel : DocModel
	{
		/// <summary>
		/// The logo shown when the user has chosen none; it ships with the HTML resources.
		/// </summary>
		public const string ProjectLogoDefault = "images/logo.svg";

		public GenerationModel()
			: base("CoverPage")
		{
			Name = "CoverPage";
			Title = string.Empty;
			Description = string.Empty;
			Header = string.Empty;
			Author = string.Empty;
			Copyright = string.Empty;
			CreatedDateFormat = "dd/MM/yyyy";
			TitleImage = ProjectLogoDefault;
			Style = "bootstrap/Default.css";
		}

		public string Title { get; set; }

		public string Description { get; set; }

		public string Header { get; set; }

		public string Author { get; set; }

		public string Copyright { get; set; }

		public string CreatedDateFormat { get; set; }

		public string TitleImage { get; set; }

		public string Style { get; set; }

		public bool EnableBreadcrumbs { get; set; }
	}
}
