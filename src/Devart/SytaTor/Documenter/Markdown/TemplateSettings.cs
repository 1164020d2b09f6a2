namespace Devart.SytaTor.Documenter.Markdown
{
	/// <summary>
	/// The page template of the Markdown output. MarkdownGenerator only keeps it (GetTemplate,
	/// SetTemplate); the pages are laid out by MarkdownDocument and CoverPageBuilder.
	/// </summary>
	internal class TemplateSettings
	{
	}
}
