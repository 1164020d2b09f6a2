using System.IO;
using App.Oracle.Metadata;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.SchemaTools;
using Documenter.Tests.Support;
using Xunit;

namespace Documenter.Tests
{
	/// <summary>
	/// The options of Oracle scripts as the shell shows and keeps them.
	/// </summary>
	[Collection("Shell")]
	public class OracleOptionTests
	{
		[Fact]
		public void TablespacesCanBeChangedOnlyWhilePhysicalAttributesAreIncluded()
		{
			// Each test starts a new shell, because the tests change the shared option groups.
			TestShell.StartNew(null);
			Assert.Contains(((OptionService)ServiceManager.Options).Pages, page => page.Id == "PageDdlOptions" && page.Name == "Generate DDL / General");
			var editor = new OptionGroupEditor { Group = ServiceManager.Options.GetOptionGroup("OracleGenerateScriptAs") };
			Assert.True((bool)editor.Group.GetValue("FormatDdlText"));
			Assert.True(editor.IsOptionEnabled("IncludeTablespaces"));

			// SetOptionValue returns true when the value is taken.
			Assert.True(editor.SetOptionValue("IncludePhysicalAttributesClause", false));

			// Once physical attributes are left out, the tablespace option is disabled and refuses
			// a new value: the call returns false and the stored value stays true.
			Assert.False(editor.IsOptionEnabled("IncludeTablespaces"));
			Assert.False(editor.SetOptionValue("IncludeTablespaces", false));
			Assert.True((bool)editor.Group.GetValue("IncludeTablespaces"));
			// The change is already written to the user's options.xml, not only held in memory.
			Assert.Contains("IncludePhysicalAttributesClause", File.ReadAllText(Path.Combine(TestShell.UserDirectory, "options.xml")));
		}

		[Fact]
		public void LeavingOutTheConnectCommandLeavesOutItsPassword()
		{
			TestShell.StartNew(null);
			var editor = new OptionGroupEditor { Group = ServiceManager.Options.GetOptionGroup("OracleSchemaExportWizard") };
			editor.SetOptionValue("WritePasswordForConnectCommand", true);

			// Leaving out the connect command clears and disables the password option that was set
			// just before, and leaving out DROP leaves a create-only script type.
			editor.SetOptionValue("IncludeConnectCommand", false);
			editor.SetOptionValue("IncludeDrop", false);

			Assert.False((bool)editor.Group.GetValue("WritePasswordForConnectCommand"));
			Assert.False(editor.IsOptionEnabled("WritePasswordForConnectCommand"));
			Assert.Equal(GeneateScriptType.ScriptCreateOnly, editor.Group.GetValue("GeneateScriptType"));
		}

		[Fact]
		public void DocumenterScriptOptionsKeepTheUsersChoicesAndAlwaysPrefixTheSchema()
		{
			TestShell.StartNew(null);
			IOptionGroup group = ServiceManager.Options.GetOptionGroup("OracleGenerateScriptAs");
			// The schema prefix is turned off here, yet it is expected on after
			// TuneDocModelSqlScriptOption; the other values show what the comparison options hold
			// for the documenter.
			group.SetValue("UseSchemaNamePrefix", false);
			group.SetValue("IncludeConstraints", false);

			ISchemaComparisonOptions options = ((SchemaExportOptionGroup)group).CreateComparisonOptions();
			new OracleDocModelUtils(ServiceManager.GetContainer(Constants.OracleProviderId)).TuneDocModelSqlScriptOption(options);

			var values = (IOptionGroup)options;
			Assert.True((bool)values.GetValue("UseSchemaNamePrefix"));
			Assert.True((bool)values.GetValue("ExcludeComments"));
			Assert.True((bool)values.GetValue("IgnoreForeignKeys"));
			Assert.True((bool)values.GetValue("FormatDdlText"));
			// The comparison options used for the documenter must not carry IncludeUseDatabase at
			// all.
			Assert.DoesNotContain("IncludeUseDatabase", values.OptionNames);
		}
	}
}
