using System.Threading.Tasks;

namespace Devart.SytaTor.Wcf
{
	/// <summary>
	/// The documenter as a feature that an add-in in another host program asks for through COM:
	/// document a database of the server the connection string names.
	/// </summary>
	public interface IDocumenterFeature
	{
		Task GenerateDocumentation(string connectionString, string database);
	}
}
