/*
 * Builds the documenter shell for the integration host by taking the DTE2 automation object from
 * the service provider and pairing it with default product info.
 */
using Devart.Shell;

using Devart.SytaTor.Integration;

using Devart.SytaTor.Integration.Interfaces;

using ProductInfoBinding;

namespace Devart.SytaTor.Documenter.Integration
{
    public class DocumenterIntegrationModule : IntegrationModuleBase
    {
        protected override ShellBase CreateShell(IIntegratedServiceProvider serviceProvider)
        {
            EnvDTE80.DTE2 dte = serviceProvider.GetService<EnvDTE80.DTE2>();
            AddInInitParameters initParams = new AddInInitParameters(new ProductInfoDefault(), dte);
            return new DocumenterShell(initParams);
        }

        /// <summary>
        /// Adds no entries; the Documenter command is registered by
        /// DocumenterShell.InitializeCommands.
        /// </summary>
        protected override void FillCommandMap(CommandMap commandMap)
        {
        }
    }
}
