/*
 * Registers a document factory for the MySQL provider that is bound to the .ddoc extension and the
 * documenter file filter.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumenterFactoryRegistration
{
    using Devart.SytaTor;
    using Devart.SytaTor.Documenter;
    using Devart.Shell;

    /// <summary>
    /// The factory attribute and the Guid attribute carry the same identifier, so both lookups
    /// resolve to this class.
    /// </summary>
    [DocumentFactory("D710C7F8-D88F-48F7-A8F5-E6442AD14B22", Feature = "Documenter")]
    [DocumentFactoryFilter(Name = "DocumenterDocumentFileFilter", Resource = typeof(DocumenterSR), Order = 8195, Usage = FilterUsages.Implicit)]
    [DocumentFactoryExtension(Extension = "ddoc", Order = 1234)]
    [Guid("D710C7F8-D88F-48F7-A8F5-E6442AD14B22")]
    internal class MySqlDocumentFactory : DocumentFactory
    {
        // Methods
        public MySqlDocumentFactory()
            : base(Devart.SytaTor.Constants.MySqlProviderId)
        {
        }
    }
}
