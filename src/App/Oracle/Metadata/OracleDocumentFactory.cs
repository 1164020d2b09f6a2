/*
 * Declares the Oracle documenter's document factory. The attributes bind it to a fixed GUID, the
 * Documenter feature, the .ddoc extension and a file filter used for new documents. The
 * constructor passes the Oracle provider id to the base factory.
 */
using System.Runtime.InteropServices;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Resources;
using Devart.Shell;

namespace App.Oracle.Metadata {

[DocumentFactory("D710C7F8-D88F-48F7-A8F5-E6442AD14B22", Feature = "Documenter"), DocumentFactoryExtension(Extension = "ddoc", Order = 256), DocumentFactoryFilter(Order = 8192, Name = "DocumenterDocumentFileFilter", Resource = typeof(DocumenterSR), Usage = FilterUsages.New), Guid("D710C7F8-D88F-48F7-A8F5-E6442AD14B22")]
internal class OracleDocumentFactory : DocumentFactory {

	public OracleDocumentFactory() : base(Constants.OracleProviderId) {
	}

}

}
