using System;
using System.IO;
using System.Text.RegularExpressions;
using Devart.Cef;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Documenter.ViewModel;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Documenter.Html;
using Documenter.Tests.Support;
using Xunit;

namespace Documenter.Tests
{
	[Collection("Shell")]
	public class OracleTests
	{
		[Fact]
		public void OracleProjectShowsTheTablePageWithItsDependenciesTheScriptFollowsTheOptionsAndAColumnCommentIsSaved()
		{
			TestShell.Start();
			// The UI thread is set up before any window is shown.
			WindowDriver.UseUiThread();
			string catalog = Path.Combine(TestShell.NewFolder(), "catalog.json");
			// The catalog is copied so that the saved comment goes into this test's own copy,
			// which the last assertion reads, and not into the data file shipped with the tests.
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "oracle-hr-catalog.json"), catalog);
			IDataConnection connection = SytaTorUtils.CreateConnection(Constants.OracleProviderId, "doc", "Data Source=" + catalog + ";User Id=HR;Password=x", "HR", ConnectionCreationOptions.Default);
			connection.Open();
			SytaTorUtils.CurrentConnection = connection;
			IOptionGroup scriptOptions = ServiceManager.Options.GetOptionGroup("OracleGenerateScriptAs");
			// These options are set before the documenter opens, and the finally block restores
			// them so that later tests in the collection start from the defaults.
			scriptOptions.SetValue("IncludeConstraints", false);
			scriptOptions.SetValue("UseSchemaNamePrefix", false);
			try
			{
				ServiceManager.Commands.InvokeCommand(ServiceManager.Commands.FindCommand("Documenter", "Documenter"), null);
				var document = (DocumenterDocument)ServiceManager.Documents.ActiveDocument;
				document.Properties = new DocumentOptions(new[] { connection }, null);
				using (WindowDriver.Show(document.GetView()))
				{
					document.GetController().ReloadAsync();
					var tree = WindowDriver.Find<TreeList>(document.GetView());
					TreeListNode schema = null, table = null;
					// Waits until the schema node exists and the tree is enabled again after
					// loading; the text names what was awaited if the wait fails.
					WindowDriver.Pump(() => (schema = tree.FindNode(n => ((TreeNodeViewModel)n.Tag).Name == "HR" && ((TreeNodeViewModel)n.Tag).DocModel.ObjectType == "Database")) != null && tree.Enabled, "the schema");
					schema.Expanded = true;
					WindowDriver.Pump(() => (table = tree.FindNode(n => ((TreeNodeViewModel)n.Tag).Name == "EMP")) != null, "the tables");
					tree.FocusedNode = table;
					var browser = WindowDriver.Find<WebBrowser>(document.GetView());
					WindowDriver.Pump(() => browser.Html.Contains("DEPTNO"), "the table page");

					Assert.Contains("EMP_DEPT_FK", browser.Html);
					// IndexOf gives -1 when the section is missing, and Substring then throws, so
					// the test fails here.
					string dependsOn = browser.Html.Substring(browser.Html.IndexOf("id=\"DependsOn\"", StringComparison.Ordinal));
					Assert.Contains("DEPT", dependsOn);
					Assert.Contains("EMP_SEQ", dependsOn);
					// The script follows the shell's Oracle options; the documenter always prefixes the schema.
					string text = Regex.Replace(browser.Html, "<[^>]+>", string.Empty).Replace("&nbsp;", " ");
					string script = text.Substring(text.IndexOf("CREATE TABLE", StringComparison.Ordinal));
					// The schema prefix is expected even though UseSchemaNamePrefix was turned off
					// above; with IncludeConstraints off, no key clauses are expected.
					Assert.StartsWith("CREATE TABLE HR.EMP", script);
					Assert.DoesNotContain("FOREIGN KEY", script);
					Assert.DoesNotContain("PRIMARY KEY", script);
					// A column's description saved in the preview is written to that column.
					browser.CompleteLoad();
					// Takes the Model_ id of the first element after the ENAME cell. Singleline
					// lets .*? cross lines, and the lazy match stops at the nearest id.
					string key = Regex.Match(browser.Html, "<td>ENAME</td>.*?id=\"(Model_-?[0-9]+)\"", RegexOptions.Singleline).Groups[1].Value;
					Assert.True(browser.RaiseEvent("textChanged", key, "Employee name"));
					Assert.True(browser.RaiseEvent("onClick", "btnSave_" + key));
					WindowDriver.Pump(() => File.ReadAllText(catalog).Contains("COMMENT ON"), "the saved comment");
					Assert.Contains("COMMENT ON COLUMN HR.EMP.ENAME IS 'Employee name'", File.ReadAllText(catalog));
				}
				ServiceManager.Documents.CloseDocument(document, SaveOptions.NoSave);
			}
			finally
			{
				// Runs even when an assertion fails, so the changed options and the current
				// connection do not carry over to other tests.
				scriptOptions.SetDefaults();
				SytaTorUtils.CurrentConnection = null;
			}
		}
	}
}
