using System.ServiceModel;

namespace Devart.SytaTor.Wcf.Documenter
{
	/// <summary>
	/// The documenter program's WCF contract that the add-in's COM service calls: open a
	/// documentation project for a database of the server the connection string names.
	/// </summary>
	[ServiceContract]
	public interface IWcfDocumenterFeature
	{
		[OperationContract]
		void GenerateDocumentation(string connectionString, string database);
	}
}
