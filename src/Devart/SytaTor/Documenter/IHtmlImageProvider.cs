namespace Devart.SytaTor.Documenter
{
	/// <summary>
	/// Gives the icon file name (in the images folder of the HTML resources) of an object type.
	/// </summary>
	public interface IHtmlImageProvider
	{
		string GetImage(string objectType);
	}
}
