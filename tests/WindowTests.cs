using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Devart.SytaTor.Documenter;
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
	public class WindowTests
	{
		[Fact]
		public void NewProjectShowsTheTreeAndATablePage()
		{
			TestShell.Start();
			WindowDriver.UseUiThread();
			using (var shop = new ShopDatabase())
			{
				// Because the connection string names no database, the tree lists every database
				// on the server.
				DocumenterDocument document = NewProject(ShopDatabase.Server);
				try
				{
					TreeList tree = WindowDriver.Find<TreeList>(document.GetView());
					TreeListNode database = WindowDriver.WaitForNode(tree, shop.Name);
					database.Expanded = true;
					TreeListNode orders = WindowDriver.WaitForNode(tree, "orders");
					tree.FocusedNode = orders;
					Devart.Cef.WebBrowser browser = WindowDriver.Find<Devart.Cef.WebBrowser>(document.GetView());
					// Focusing a node puts its page in the browser, and these checks read that
					// page.
					Assert.Contains("customer_id", browser.Html);
					Assert.Contains("Who placed the order", browser.Html);
					// The page above the servers has no server to take its script colours from.
					tree.FocusedNode = tree.FindNode(n => Model(n).Name == "Servers");
					// "MariaDB" is the connection name that NewProject gives.
					Assert.Contains("MariaDB", browser.Html);
				}
				finally
				{
					ServiceManager.Documents.CloseDocument(document, SaveOptions.NoSave);
				}
			}
		}

		[Fact]
		public void DescriptionEditedInThePreviewIsSavedToTheTable()
		{
			TestShell.Start();
			WindowDriver.UseUiThread();
			using (var shop = new ShopDatabase())
			{
				// This connection names the shop database, so DATABASE() in the check below refers
				// to it.
				DocumenterDocument document = NewProject(shop.ConnectionString);
				try
				{
					TreeList tree = WindowDriver.Find<TreeList>(document.GetView());
					TreeListNode database = WindowDriver.WaitForNode(tree, shop.Name);
					database.Expanded = true;
					TreeListNode orders = WindowDriver.WaitForNode(tree, "orders");
					tree.FocusedNode = orders;
					Devart.Cef.WebBrowser browser = WindowDriver.Find<Devart.Cef.WebBrowser>(document.GetView());
					// The page has to finish loading before its Html and element ids can be read.
					browser.CompleteLoad();
					// The key is the element id without the btnSave_ prefix, for example
					// Property_Description12-3.
					string key = Regex.Match(browser.Html, "id=\"btnSave_(Property_Description[0-9-]+)\"").Groups[1].Value;

					// Editing the text alone is not enough; the save button has to be clicked as
					// well.
					Assert.True(browser.RaiseEvent("textChanged", key, "Orders, paid or not"));
					Assert.True(browser.RaiseEvent("onClick", "btnSave_" + key));

					// The table comment is read only after the model holds the new description.
					WindowDriver.Pump(() => Model(orders).DocModel.GetMemberValue<string>("Description") == "Orders, paid or not", "the model");
					Assert.Equal("Orders, paid or not", shop.Scalar("SELECT TABLE_COMMENT FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'orders'"));
				}
				finally
				{
					ServiceManager.Documents.CloseDocument(document, SaveOptions.NoSave);
				}
			}
		}

		[Fact]
		public void CommandTextOfTheSettingsEditorDocumentsBothDatabases()
		{
			TestShell.Start();
			WindowDriver.UseUiThread();
			using (var shop = new ShopDatabase())
			using (var other = new ShopDatabase("doctest_shop2"))
			{
				DocumenterDocument document = NewProject(ShopDatabase.Server);
				var messages = (MessageService)ServiceManager.Messages;
				var text = new StringWriter();
				try
				{
					TreeList tree = WindowDriver.Find<TreeList>(document.GetView());
					// Once the other database's node has appeared, the tree holds both databases.
					WindowDriver.WaitForNode(tree, other.Name);
					foreach (string name in new[] { shop.Name, other.Name })
					{
						TreeListNode node = tree.FindNode(n => Model(n).Name == name);
						tree.FocusedNode = node;
						node.Checked = true;
						// Inclusion keys end in .Database[name]. Pump waits until the check has
						// reached the selection.
						WindowDriver.Pump(() => document.GetIncludeSelection().Any(p => p.Value && p.Key.EndsWith(".Database[" + name + "]")), "the check box of " + name);
					}
					var options = new DocumenterOptionsViewModel(document);
					string output = TestShell.NewFolder();
					options.GetDirectoryOptions().Directory = output;
					// The command writes its command text to the message output. That output is
					// captured here and reset to null afterwards, and again in finally.
					messages.Output = text;
					options.GetCommandLineCommand().Execute(null);
					messages.Output = null;

					var error = new StringWriter();
					// The captured text is split into arguments the way a shell would split them.
					// If the run fails, the message shows both the command text and the error.
					Assert.True(TestShell.Start().RunCommandLine(Arguments(text.ToString().Trim()), TextWriter.Null, error) == 0, text + Environment.NewLine + error);
					string[] tables = Directory.GetFiles(output, "orders.html", SearchOption.AllDirectories);
					Assert.Contains(tables, t => t.Contains(Path.DirectorySeparatorChar + shop.Name + Path.DirectorySeparatorChar));
					Assert.Contains(tables, t => t.Contains(Path.DirectorySeparatorChar + other.Name + Path.DirectorySeparatorChar));
				}
				finally
				{
					messages.Output = null;
					ServiceManager.Documents.CloseDocument(document, SaveOptions.NoSave);
				}
			}
		}

		[Fact]
		public void ExcludedTableAndSectionStayOutOfTheSavedProject()
		{
			TestShell.Start();
			WindowDriver.UseUiThread();
			using (var shop = new ShopDatabase())
			{
				DocumenterDocument document = NewProject(shop.ConnectionString);
				// The connection is kept so it can be put in the store for the command-line run,
				// because the saved project refers to it.
				IDataConnection connection = document.Properties.Connections[0];
				string project = Path.Combine(TestShell.NewFolder(), "shop.ddoc");
				try
				{
					TreeList tree = WindowDriver.Find<TreeList>(document.GetView());
					TreeListNode database = WindowDriver.WaitForNode(tree, shop.Name);
					database.Checked = true;
					tree.FocusedNode = database;
					database.Expanded = true;
					TreeListNode orders = WindowDriver.WaitForNode(tree, "orders");
					tree.FocusedNode = orders;
					orders.Checked = false;
					// A false Value means the table has been excluded.
					WindowDriver.Pump(() => document.GetIncludeSelection().Any(p => !p.Value && p.Key.EndsWith(".Table[orders]")), "the check box of orders");

					tree.FocusedNode = tree.FindNode(n => Model(n).Name == "Tables");
					Devart.Cef.WebBrowser browser = WindowDriver.Find<Devart.Cef.WebBrowser>(document.GetView());
					browser.CompleteLoad();
					string indexes = Regex.Match(browser.Html, "id=\"(Property_Indexes[0-9-]+)\"").Groups[1].Value;
					// The Indexes section starts switched on.
					Assert.Contains("updateToggle('" + indexes + "', 'True');", browser.ExecutedScripts);
					// This switches the Indexes section off for every table.
					Assert.True(browser.RaiseEvent("toggleChanged", indexes, "false"));
					document.Save(project, 0, false);
				}
				finally
				{
					ServiceManager.Documents.CloseDocument(document, SaveOptions.NoSave);
				}

				string output = TestShell.NewFolder();
				var error = new StringWriter();
				var store = (DataConnectionService)ServiceManager.GetService<IDataConnectionService>();
				store.Add(connection);
				try
				{
					Assert.True(TestShell.Start().RunCommandLine(new[] { "/document", "/projfile:" + project, "/outputfile:" + output }, TextWriter.Null, error) == 0, error.ToString());
				}
				finally
				{
					store.Remove(connection);
				}
				// The excluded table gets no page. The other table still has its Columns but no
				// Indexes section.
				Assert.Empty(Directory.GetFiles(output, "orders.html", SearchOption.AllDirectories));
				string customers = File.ReadAllText(Directory.GetFiles(output, "customers.html", SearchOption.AllDirectories).Single());
				Assert.Contains("Columns", customers);
				Assert.DoesNotContain("id=\"Indexes\"", customers);
			}
		}

		[Fact]
		public void CoverPageAndStyleEditedInTheWindowOutliveARefreshAndAreGeneratedFromTheDialog()
		{
			TestShell.Start();
			WindowDriver.UseUiThread();
			using (var shop = new ShopDatabase())
			{
				DocumenterDocument document = NewProject(shop.ConnectionString);
				string output = TestShell.NewFolder();
				IDisposable answer = null;
				try
				{
					TreeList tree = WindowDriver.Find<TreeList>(document.GetView());
					TreeListNode database = WindowDriver.WaitForNode(tree, shop.Name);
					tree.FocusedNode = database;
					database.Checked = true;
					tree.FocusedNode = tree.FindNode(n => Model(n).DocModel.ObjectType == "CoverPage");
					Devart.Cef.WebBrowser browser = WindowDriver.Find<Devart.Cef.WebBrowser>(document.GetView());
					browser.CompleteLoad();
					Assert.True(browser.RaiseEvent("textChanged", "Title", "Shop handbook"));
					// "Autor" is the field's key, spelled as it stands.
					Assert.True(browser.RaiseEvent("textChanged", "Autor", "Back end"));
					Assert.True(browser.RaiseEvent("textChanged", "Description", "For the counter staff.\n\nUpdated every week."));
					ToolStrip bar = WindowDriver.Find<ToolStrip>(document.GetView());
					// The chosen style shows up later as flatly.css in the start page.
					bar.Items.OfType<ToolStripComboBox>().Single().SelectedItem = "flatly";
					// A refresh reloads the model and keeps the edited cover page.
					bar.Items.OfType<ToolStripButton>().Single(b => b.Text == "Refresh").PerformClick();
					WindowDriver.Pump(() => tree.Enabled, "the reloaded tree");

					// The dialog gets the output folder and its Generate button is pressed.
					answer = WindowDriver.AnswerDialog("DocumenterOptionsDialog", dialog =>
					{
						WindowDriver.Find<TextBox>(dialog).Text = output;
						WindowDriver.Descendants(dialog).OfType<Button>().Single(b => b.Text == "Generate").PerformClick();
					});
					bar.Items.OfType<ToolStripButton>().Single(b => b.Text == "Generate Documentation").PerformClick();
					// Generation finishes after the click returns, so the test waits until a table
					// page has been written.
					WindowDriver.Pump(() => Directory.GetFiles(output, "orders.html", SearchOption.AllDirectories).Length > 0, "the documentation");
					string start = File.ReadAllText(Path.Combine(output, "startpage.html"));
					Assert.Contains("Shop handbook", start);
					Assert.Contains("Back end", start);
					Assert.Contains("Updated every week.", start);
					Assert.Contains("styles/bootstrap/flatly.css", start);
				}
				finally
				{
					answer?.Dispose();
					ServiceManager.Documents.CloseDocument(document, SaveOptions.NoSave);
				}
			}
		}

		/// <summary>
		/// The arguments of a command text as a shell passes them: split at blanks outside quotes,
		/// quotes removed.
		/// </summary>
		private static string[] Arguments(string text)
		{
			// For example, /a:"x y" /b gives "/a:x y" and "/b".
			return Regex.Matches(text, "(?:\"[^\"]*\"|[^ \"])+").Cast<Match>().Select(m => m.Value.Replace("\"", string.Empty)).ToArray();
		}

		private static DocumenterDocument NewProject(string connectionString)
		{
			ICommand command = ServiceManager.Commands.FindCommand("Documenter", "Documenter");
			ServiceManager.Commands.InvokeCommand(command, null);
			var document = (DocumenterDocument)ServiceManager.Documents.ActiveDocument;
			IDataConnection connection = SytaTorUtils.CreateConnection(Constants.MySqlProviderId, document.Name, connectionString, "MariaDB", ConnectionCreationOptions.Default);
			connection.Open();
			document.Properties = new DocumentOptions(new[] { connection }, null);
			WindowDriver.Show(document.GetView());
			// The reload is not awaited. Callers wait for the nodes they need with WaitForNode.
			document.GetController().ReloadAsync();
			return document;
		}

		private static TreeNodeViewModel Model(TreeListNode node)
		{
			return (TreeNodeViewModel)node.Tag;
		}
	}
}
