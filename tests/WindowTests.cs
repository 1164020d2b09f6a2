using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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
				DocumenterDocument document = NewProject(ShopDatabase.Server);
				try
				{
					TreeList tree = WindowDriver.Find<TreeList>(document.GetView());
					TreeListNode database = null;
					WindowDriver.Pump(() => (database = tree.FindNode(n => Model(n).Name == shop.Name)) != null && tree.Enabled, "the databases");
					database.Expanded = true;
					TreeListNode orders = null;
					WindowDriver.Pump(() => (orders = tree.FindNode(n => Model(n).Name == "orders")) != null, "the tables");
					tree.FocusedNode = orders;
					Devart.Cef.WebBrowser browser = WindowDriver.Find<Devart.Cef.WebBrowser>(document.GetView());
					Assert.Contains("customer_id", browser.Html);
					Assert.Contains("Who placed the order", browser.Html);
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
				DocumenterDocument document = NewProject(shop.ConnectionString);
				try
				{
					TreeList tree = WindowDriver.Find<TreeList>(document.GetView());
					TreeListNode database = null;
					WindowDriver.Pump(() => (database = tree.FindNode(n => Model(n).Name == shop.Name)) != null && tree.Enabled, "the databases");
					database.Expanded = true;
					TreeListNode orders = null;
					WindowDriver.Pump(() => (orders = tree.FindNode(n => Model(n).Name == "orders")) != null, "the tables");
					tree.FocusedNode = orders;
					Devart.Cef.WebBrowser browser = WindowDriver.Find<Devart.Cef.WebBrowser>(document.GetView());
					browser.CompleteLoad();
					string key = Regex.Match(browser.Html, "id=\"btnSave_(Property_Description[0-9-]+)\"").Groups[1].Value;

					Assert.True(browser.RaiseEvent("textChanged", key, "Orders, paid or not"));
					Assert.True(browser.RaiseEvent("onClick", "btnSave_" + key));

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
					WindowDriver.Pump(() => tree.Enabled && tree.FindNode(n => Model(n).Name == other.Name) != null, "the databases");
					foreach (string name in new[] { shop.Name, other.Name })
					{
						TreeListNode node = tree.FindNode(n => Model(n).Name == name);
						tree.FocusedNode = node;
						node.Checked = true;
						WindowDriver.Pump(() => document.GetIncludeSelection().Any(p => p.Value && p.Key.EndsWith(".Database[" + name + "]")), "the check box of " + name);
					}
					var options = new DocumenterOptionsViewModel(document);
					string output = TestShell.NewFolder();
					options.GetDirectoryOptions().Directory = output;
					messages.Output = text;
					options.GetCommandLineCommand().Execute(null);
					messages.Output = null;

					var error = new StringWriter();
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

		/// <summary>
		/// The arguments of a command text as a shell passes them: split at blanks outside quotes,
		/// quotes removed.
		/// </summary>
		private static string[] Arguments(string text)
		{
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
			document.GetController().ReloadAsync();
			return document;
		}

		private static TreeNodeViewModel Model(TreeListNode node)
		{
			return (TreeNodeViewModel)node.Tag;
		}
	}
}
