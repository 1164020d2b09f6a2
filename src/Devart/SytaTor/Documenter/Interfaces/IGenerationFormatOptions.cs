namespace Devart.SytaTor.Documenter.Interfaces
{
	/// <summary>
	/// Options of one output format.
	/// </summary>
	public interface IGenerationFormatOptions
	{
		void LoadFrom(object source);
	}
}
