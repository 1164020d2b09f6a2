namespace Devart.SytaTor.Documenter
{
	/// <summary>
	/// Gives the link to the page of a documentation model and to an image, as written in the
	/// page being generated.
	/// </summary>
	public interface IUrlProvider
	{
		/// <summary>
		/// The path of the model's page, or null when the model has no page. With relative set,
		/// the path is a link relative to the page being written; otherwise it is the path below
		/// the output folder.
		/// </summary>
		string GetUrl(IDocModel model, bool relative);

		/// <summary>
		/// The link to an image of the images folder, relative to the page being written, or null
		/// when no image is given.
		/// </summary>
		string GetUrl(string image);
	}
}
