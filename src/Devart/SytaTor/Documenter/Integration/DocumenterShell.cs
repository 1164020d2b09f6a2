/*
 * Adds a Documenter command to the database node's context menu in the object explorer and, when
 * it runs, asks a COM-hosted service to generate documentation for the selected database.
 * InitializeCommands registers the command. OnStarted binds its exec and update handlers and
 * places it in a submenu. The COM client is created on the first run and kept until Dispose. A
 * request flag, set by the async generation method and read by the update handler, disables the
 * command while a generation is being awaited.
 */
using System;

using Devart.Shell;

using Devart.SytaTor.Integration;
using Devart.SytaTor.Integration.Interfaces;

using System.Windows.Forms;
using System.Runtime.InteropServices;
using Devart.SytaTor.Wcf;

namespace Devart.SytaTor.Documenter.Integration
{
    [GuidAttribute("011FC400-086D-48E2-A9C1-C015EA7FD660")]
    [Module("011FC400-086D-48E2-A9C1-C015EA7FD660", true)]
    public class DocumenterShell : AddInShell
    {
        /// <summary>
        /// COM client created on the first Documenter execution and reused afterwards; null before
        /// that, after a failed creation and after Dispose.
        /// </summary>
        private DocumenterComClient feature;
        /// <summary>
        /// True while GenerateDocumentation awaits the service; Documenter_OnUpdate reads it to
        /// disable the command until the await ends.
        /// </summary>
        private bool request;

        public DocumenterShell(AddInInitParameters initParams)
            : base(initParams)
        {
        }

        protected override void InitializeFeatures(IFeaturesContainer features)
        {
            base.InitializeFeatures(features);
        }
        
        public override void Dispose()
        {
            if (feature != null)
            {
                feature.Dispose();
                // Clearing the reference keeps a second Dispose call from disposing the same
                // client again.
                feature = null;
            }

            base.Dispose();
        }

        public override void RegisterShortcuts(IShortcutRegistrator registrator)
        {
        }

        public override void InitializeCommands()
        {
            base.InitializeCommands();

            ICommandService commands = ServiceManager.Commands;

            commands.RegisterCommandGroup("Documenter", ShellConstants.ModuleIdShell);
            // Group "Documenter" and name "Documenter" are the pair that OnStarted and
            // RegisterCommandHandlers look the command up by, so all three places must use the
            // same strings.
            commands.AddCommand("Documenter", "Documenter", "Database", DocumenterSR.DocumenterCommandText, DocumenterSR.DocumenterCommandToolTipText, 3000, CommandBehaviour.None);
        }

        protected override void OnStarted()
        {
            base.OnStarted();

            RegisterCommandHandlers();

            var genImage = ServiceManager.Images.GetImage(10605);
            var dbserverMenuHandler = ServiceManager.GetService<IObjectExplorerMenuHandler>();
            // The item is added only for Database nodes, and the Documenter command becomes its
            // submenu entry.
            var menuItem = dbserverMenuHandler.AddMenuItem("Documenter", genImage, Devart.SytaTor.Integration.Interfaces.NodeType.Database, null);
            var documenterCommand = ServiceManager.Commands.FindCommand("Documenter", "Documenter");
            dbserverMenuHandler.AddSubMenuItem(menuItem, documenterCommand);
            dbserverMenuHandler.Start();
        }

        protected override bool IsRegisteredProduct(IProductInfo productInfo)
        {
            // Always reports the product as unregistered, whatever productInfo holds.
            return false;
        }

        private void RegisterCommandHandlers()
        {
            // Binds Documenter_OnExec and Documenter_OnUpdate to the command registered in
            // InitializeCommands.
            RegisterCommandHandlers("Documenter", "Documenter", Documenter_OnExec, Documenter_OnUpdate);
        }

        private void Documenter_OnExec(ICommand command, ref CommandStatus status, object pContext)
        {
            // If creating the client throws InvalidComObjectException, the message is shown and
            // the run ends with feature still null, so the next run tries again.
            if (feature == null)
            {
                try
                {
                    feature = new DocumenterComClient(new Guid("{DA43DA12-B043-4496-8824-48B4574418E5}"));
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException e)
                {
                    MessageBox.Show(e.Message);
                    return;
                }
            }

            // Uses the node currently selected in the explorer; with no selection, nothing is
            // generated.
            var node = ((IObjectExplorerHelper)ServiceManager.Container.Resolve<IExplorerService>()).GetSelectedNode();

            if (node != null)
                GenerateDocumentation(node.ConnectionString, node.DatabaseName);
        }

        private void Documenter_OnUpdate(ICommand command, ref CommandStatus status, object pContext)
        {
            command.Visible = true;
            // Greyed out while a request is pending; re-enabled when GenerateDocumentation's
            // finally block clears the flag.
            command.Enabled = !request;
            status = CommandStatus.Supported;
        }

        /// <summary>
        /// async void, so exceptions other than SytaTorServiceNotFound are not caught here and
        /// escape the awaiting code.
        /// </summary>
        private async void GenerateDocumentation(string connectionString, string database)
        {
            // feature is non-null here because Documenter_OnExec calls this only after the client
            // exists; the flag is set before the await and cleared in finally, even when the await
            // throws.
            var documenter = (IDocumenterFeature)feature.GetService();
            request = true;
            try
            {
                await documenter.GenerateDocumentation(connectionString, database);
            }
            catch (SytaTorServiceNotFound e)
            {
                MessageBox.Show(e.Message);
            }
            finally { request = false; }
        }
    }
}
