/*
 * Adds a "permissions" switch to the SQL Server documenter's command-line settings editor. The
 * builder appends the switch's view model, supplies its display name, keeps it enabled, and
 * creates the SQL-specific model. The model chooses the SQL generator and, when refreshing
 * parameters, copies the switch's enabled status into the `Permissions` flag of
 * `SqlDocumenterCommandLineParameters`.
 */
using System.Collections.Generic;
using Devart.SytaTor.Documenter.ConsoleMode;
using Devart.SytaTor.DataExport.ConsoleMode;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;
using Devart.Shell;

namespace Devart.SytaTor.Documenter.CommadLineSettingsEditor
{
	/// <summary>
	/// Editor model that carries the permissions switch between the editor's attribute states and
	/// the SQL documenter parameters.
	/// </summary>
	public class SqlDocumenterCmdEditorBuilderModel : DocumenterCmdEditorBuilderModel
	{
		public SqlDocumenterCmdEditorBuilderModel(IIocContainer container, SqlDocumenterCommandLineParameters parameters)
			: base(container, parameters)
		{
		}

		protected override DocumenterCommandLineGenerator CreateGenerator(IIocContainer container, DocumenterCommandLineParameters parameters)
		{
			// The `as` cast gives null when the parameters are of another type, and that null is
			// what the generator receives.
			return new SqlDocumenterCommandLineGenerator(container, parameters as SqlDocumenterCommandLineParameters);
		}

		/// <summary>
		/// Runs the base refresh first, then reads the "permissions" entry of
		/// `AttributesToEnabledStatus` into the SQL-specific flag.
		/// </summary>
		protected override void UpdateParams()
		{
			base.UpdateParams();
      (Parameters as SqlDocumenterCommandLineParameters).Permissions = AttributesToEnabledStatus["permissions"];
    }
		
		protected override bool GetAttributesEnableStatus(KeyValuePair<string, bool> element)
		{
			// The "permissions" key always counts as enabled, whatever the base check returns for
			// it.
			return base.GetAttributesEnableStatus(element) || (element.Key == "permissions");
		}
	}
	public class SqlDocumenterCmdEditorBuilder : DocumenterCmdEditorBuilder
	{
		public SqlDocumenterCmdEditorBuilder(IIocContainer container, DocumenterCommandLineParameters parameters) : base(container, parameters)
		{
		}

		protected override IList<CmdAttributeViewModel> BuildAttributesViewModel()
		{
			var result = base.BuildAttributesViewModel();

			// Added after the base attributes, so the permissions entry comes last in the returned
			// list.
			result.Add(GetAttributeViewModel("permissions", null, false, true));
			
			return result;
		}

		protected override string GetAttributeName(string attributeKey)
		{
			if (attributeKey == "permissions")
			{
				return SqlDocumenterSR.DocumenterCmdEditor_Permissions;
			}
			
			return base.GetAttributeName(attributeKey);
		}

		protected override void InitializeModel(BaseCommandLineParameters parameters)
		{
			// The direct cast throws `InvalidCastException` unless the parameters are
			// `SqlDocumenterCommandLineParameters`.
			Model = new SqlDocumenterCmdEditorBuilderModel(Container, (SqlDocumenterCommandLineParameters)parameters);
		}

		protected override bool GetAttributeEnabledStatus(string attributeKey)
		{
      // The permissions attribute is always reported as enabled; every other key falls through to
      // the base rule.
      if (attributeKey == "permissions")
			{
				return true;
			}
			return base.GetAttributeEnabledStatus(attributeKey);
		}
	}
}
