/*
 * Builds this module's command and menu layout in the shell and connects commands to their
 * handlers. RegisterCommands adds commands through the command service and places controls on bars
 * through the command bar service, and many placements depend on feature availability checks.
 * BindCommandHandlers then wires three command ids on a target to the private static handlers. The
 * handlers either open a new SQL editor or query builder document in a window, or show a
 * not-supported message.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.ExceptionReporting;
using Devart.SytaTor.MySql;
using Devart.SytaTor.MySql.Monitor;
using Devart.SytaTor.MySql.SchemaCompare;
using Devart.SytaTor.MySql.Studio;
using Devart.SytaTor.MySql.VisualQueryBuilder;
using Devart.Shell;
using Devart.Utils;
#endregion

namespace StudioCommands
{
    /// <summary>
    /// Module instruments commands.
    /// </summary>
	internal partial class CommandRegistrar
    {
        /// <summary>
        /// The private constructor keeps outside code from creating instances, so the class is used
        /// only through its static members.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private CommandRegistrar()
        {
        }

        /// <summary>
        /// Registers module commands.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterCommands()
        {
            // Both services are read once from ServiceManager, and every registration below goes
            // through these two locals.
            Devart.Shell.ICommandService commands = ServiceManager.Commands;
            Devart.Shell.ICommandBarService bars = ServiceManager.CommandBars;

            // handling new SQL editor with from database connection
            commands.AddCommand(StandardIdNames.ConnectionNewSqlEditor, MySqlToolbarName, CommandCategoryName,
                Devart.SytaTor.StudioSR.NewSqlEditorCmdText2, 
                Devart.SytaTor.StudioSR.NewSqlEditorCmdToolTip, 800);

            // handling new QB with from database connection (QB only for appropriate providers)
            if (ServiceManager.Features.IsAvailable(Devart.Shell.FeatureMarkers.Other.VisualQueryBuilder))
            {
                // This registration uses the same VisualQueryBuilder check that guards its handler
                // in BindCommandHandlers, so the command and its handler are added together.
                commands.AddCommand(StandardIdNames.ConnectionNewQueryBuilder, MySqlToolbarName, CommandCategoryName,
                    Devart.SytaTor.SR.NewQueryBuilderNewCmdText, Devart.SytaTor.StudioSR.NewQueryBuilderToolCmdTooltip, 1900);
            }

            // The group command has no category, text or tooltip, and takes -1 where the commands
            // above take 800 and 1900. Its handler is bound in BindCommandHandlers.
            commands.AddCommand(StandardIdNames.ConnectionCmdGroup, MySqlToolbarName, null, null, null, -1);
           
            // The main menu bar is added here, and the controls added further down target it by
            // MainMenuName.
            bars.AddCommandBar(Devart.Shell.CommandBarType.MainMenu, MainMenuName, Devart.SytaTor.StudioSR.Standard, null, 10, true);

            // The last number is the item's position in its parent, so 1010, 3020, 3025 and 3030
            // set the order of these four items.
            bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.BarFile, MySqlToolbarName, MenuBarName, 1010);
            bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.BarView, MySqlToolbarName, MenuBarName, 3020);
            bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.BarSearch, MySqlToolbarName, MenuBarName, 3025);
            bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.BarDebugger, MySqlToolbarName, MenuBarName, 3030);
            
            // Each optional item below is placed only when its feature marker reports it is
            // available; otherwise the item is skipped with no fallback.
            if (ServiceManager.Features.IsAvailable(Devart.Shell.FeatureMarkers.Database.Object.Table))
                bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.BarTable, CommandBarTableName, StandardIdNames.BarDatabase, 1010);

            if (ServiceManager.Features.IsAvailable(Devart.Shell.FeatureMarkers.Other.Monitor))
                bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.BarProcessManager, CommandBarGeneratorName, StandardIdNames.BarDatabase, 1040);

            if (ServiceManager.Features.IsAvailable(Devart.Shell.FeatureMarkers.Other.BackupRestore))
                bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.DatabaseBackup, CommandBarGeneratorName, StandardIdNames.BarDatabase, 1530);

            // The server item goes into two parents, the database bar at 510 and the database menu
            // at 505.
            bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.DatabaseServer, CommandBarGeneratorName, CommandBarDatabaseName, 510);
            bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.DatabaseServer, CommandBarGeneratorName, StandardIdNames.DatabaseMenuDb, 505);

            // Unlike the other checks, this one passes a command id as the feature key.
            if (ServiceManager.Features.IsAvailable(StandardIdNames.DatabaseCommandCmpGroup))
            {
                bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.DatabaseCommandCmpGroup, CommandBarGeneratorName, CommandBarDatabaseName, 520);
                bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.DatabaseCommandCmpGroup, CommandBarGeneratorName, StandardIdNames.DatabaseMenuDb, 520);
            }

            // This adds the context bar that the database-bar placements above and below target by
            // CommandBarDatabaseName, under DatabaseBarParentName at position 540.
            bars.AddCommandBar(Devart.Shell.CommandBarType.Context, CommandBarDatabaseName, Devart.SytaTor.StudioSR.DatabaseBar_DisplayName, DatabaseBarParentName, 540, true);

            // With both positions held in locals, the SQL editor and query builder entries sit
            // side by side at 510 and 520, and each starts a separator group.
            int sqlEditorPos = 510;
            int queryBuilderPos = 520;
            bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.ConnectionNewSqlEditor, MySqlToolbarName, MainMenuName, sqlEditorPos, Devart.Shell.CommandBarItemFlags.Separator);
            if (ServiceManager.Features.IsAvailable(Devart.Shell.FeatureMarkers.Other.VisualQueryBuilder))
            {
                bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.ConnectionNewQueryBuilder, MySqlToolbarName, MainMenuName, queryBuilderPos, Devart.Shell.CommandBarItemFlags.Separator);

                // The NewQueryBuilder item needs the query builder feature and at least one of the
                // Sql or VisualQueryBuilder document features.
                if (ServiceManager.Features.IsAvailable(Devart.Shell.FeatureMarkers.Database.Document.Sql) || ServiceManager.Features.IsAvailable(Devart.Shell.FeatureMarkers.Database.Document.VisualQueryBuilder))
                {
                    bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.NewQueryBuilder, MySqlToolbarName, MainMenuName, 540);
                }
            }

            // The recent-files entry is a Control rather than a Button and gets its own control
            // name.
            bars.AddBarControl(Devart.Shell.CommandBarControlType.Control, StandardIdNames.BarFileMru, MySqlToolbarName, MainMenuName, 1010, CommandBarFileMruName);
            bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.ToolsCustomizeIde, MySqlToolbarName, MainMenuName, 1020);
            bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.ToolsOptions, MySqlToolbarName, MainMenuName, 1030);
            bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, MySqlExceptionReporter.CommandId, MySqlToolbarName, MainMenuName, 1510);

            bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.ConnectionDisconnect, MySqlToolbarName, MainMenuName, 1520);

            bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.ConnectionConnect, MySqlToolbarName, MainMenuName, 1530);

            // The run and pause update entries are List controls with named instances at 2010 and
            // 2020.
            bars.AddBarControl(Devart.Shell.CommandBarControlType.List, StandardIdNames.ActivityRunUpdate, MySqlToolbarName, MainMenuName, 2010, RunUpdateControlName);

            bars.AddBarControl(Devart.Shell.CommandBarControlType.List, StandardIdNames.ActivityPauseUpdate, MySqlToolbarName, MainMenuName, 2020, PauseUpdateControlName);

            // Exactly one branch runs. When either the data generator or the compare tools are
            // available, the SQL editor goes into the File New bar at 420; otherwise the Window
            // bar is placed under Help at 1010.
            if (ServiceManager.Features.IsAvailable(Devart.Shell.FeatureMarkers.Other.DataGenerator) || ServiceManager.Features.IsAvailable(Devart.Shell.FeatureMarkers.Other.CompareTools))
            {
                bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.ConnectionNewSqlEditor, MySqlToolbarName, StandardIdNames.BarFileNew, 420);
            }
            else
            {
                bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.BarWindow, MySqlToolbarName, StandardIdNames.BarHelp, 1010);
            }

            // The About item under Help depends on the query builder feature, not on a separate
            // marker.
            if (ServiceManager.Features.IsAvailable(Devart.Shell.FeatureMarkers.Other.VisualQueryBuilder))
            {
                bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.ViewAbout, MySqlToolbarName, StandardIdNames.BarHelp, 1020);
            }

            if (ServiceManager.Features.IsAvailable(Devart.Shell.FeatureMarkers.Other.ApplicationUpdate))
            {
                bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.ViewApplicationUpdate, MySqlToolbarName, StandardIdNames.BarDatabase, 900);
            }

            if (ServiceManager.Features.IsAvailable(Devart.Shell.FeatureMarkers.Other.ActivationDialog))
            {
                bars.AddBarControl(Devart.Shell.CommandBarControlType.Button, StandardIdNames.ViewActivate, CommandBarGeneratorName, CommandBarDatabaseName, 2515);
            }
        }

        /// <summary>
        /// Handlers are bound for the same ids that RegisterCommands adds, and the query builder
        /// handler is bound only when the query builder feature is available.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BindCommandHandlers(Devart.Shell.ICommandTarget target)
        {
            target.RegisterCommandHandlers(StandardIdNames.ConnectionNewSqlEditor, MySqlToolbarName, ConnectionNewSqlEditor, null);
            if (ServiceManager.Features.IsAvailable(Devart.Shell.FeatureMarkers.Other.VisualQueryBuilder))
            {
                target.RegisterCommandHandlers(StandardIdNames.ConnectionNewQueryBuilder, MySqlToolbarName, ConnectionNewQueryBuilder, null);
            }

            target.RegisterCommandHandlers(StandardIdNames.ConnectionCmdGroup, MySqlToolbarName, CmdDatabaseConvert, null);
        }

        /// <summary>
        /// Handles the creation of a new document with SQL editor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ConnectionNewSqlEditor(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object param)
        {
            // The new editor inherits a connection only when the active document's window is also
            // the active window and that document is an ISqlDocument; in every other case it
            // starts unconnected.
            Devart.SytaTor.ISqlDocument current = null;
            if (ServiceManager.Documents.ActiveDocument != null && ServiceManager.Windows.ActiveWindow == ServiceManager.Documents.ActiveDocument.Window)
                current = ServiceManager.Documents.ActiveDocument as Devart.SytaTor.ISqlDocument;

            // The moniker is built from an empty name and the "SQLEditor" kind, and the same
            // string is passed as the document type.
            var newDoc = ServiceManager.Documents.CreateDocument(Devart.SytaTor.DocumentUtils.GenerateSqlMoniker(string.Empty, "SQLEditor"), "SQLEditor");
            // The direct casts assume the created document implements ISqlDocument; if it does
            // not, an InvalidCastException is thrown before any window opens.
            if (current != null)
            {
                ((Devart.SytaTor.ISqlDocument)newDoc).ConnectionSupport = current.ConnectionSupport;
                ((Devart.SytaTor.ISqlDocument) newDoc).DatabaseName = current.DatabaseName;
            }

            // The window is created after the connection and database name are copied, so it opens
            // with them already set.
            ServiceManager.Windows.CreateDocumentWindow(newDoc);
        }

        /// <summary>
        /// Handles the creation of the new document with QB.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ConnectionNewQueryBuilder(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object param)
        {
            // No connection is copied here, so a query builder document always starts without the
            // active document's connection.
            var newDoc = ServiceManager.Documents.CreateDocument(Devart.SytaTor.DocumentUtils.GenerateSqlMoniker(string.Empty, "VisualQueryBuilder"), "VisualQueryBuilder");
            ServiceManager.Windows.CreateDocumentWindow(newDoc);
        }

        /// <summary>
        /// Reports that the feature is not supported.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CmdDatabaseConvert(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object param)
        {
            // The group command ignores its arguments and status and only shows the
            // feature-not-supported message.
            Devart.SytaTor.SytaTorUtils.ShowNotSupportedMessage(Devart.Shell.ErrorsRes.FeatureNotSupported);
        }
    }
}
