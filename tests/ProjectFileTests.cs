using System;
using System.IO;
using System.Linq;
using Devart.Shell;
using Devart.Shell.Actions;
using Devart.SytaTor;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Documenter.Html;
using Documenter.Tests.Support;
using DocumenterFactoryRegistration;
using Xunit;

namespace Documenter.Tests
{
	[Collection("Shell")]
	public class ProjectFileTests
	{
		[Fact]
		public void ProjectSavedFromTheWindowDocumentsItsDatabasesFromTheCommandLine()
		{
			using (var first = new SmallDatabase("doctest_proj_a"))
			using (var second = new SmallDatabase("doctest_proj_b"))
			using (var other = new SmallDatabase("doctest_proj_c"))
			{
				TestShell.Start();
				var store = (DataConnectionService)ServiceManager.GetService<IDataConnectionService>();
				IDataConnection connection = SytaTorUtils.CreateConnection(Constants.MySqlProviderId, string.Empty, ShopDatabase.Server, "doctest-mariadb", ConnectionCreationOptions.Default);
				// The saved project names this connection, so it must be in the store while the
				// project is built and run. The finally removes it so the shared shell keeps no
				// leftover connection.
				store.Add(connection);
				try
				{
					// As the window does: a new project, its connection chosen, one database checked, a
					// second one only expanded (which ticks it), saved.
					var documents = (DocumentService)ServiceManager.Documents;
					var document = (DocumenterDocument)DocumentActions.New(documents.GetFactories("ddoc").OfType<MySqlDocumentFactory>().Single(), "ddoc");
					document.Properties = new DocumentOptions(new[] { connection }, null);
					WindowDriver.UseUiThread();
					WindowDriver.Show(document.GetView());
					// Only the first database is passed in as checked; the second is ticked later
					// by being expanded.
					document.GetController().InitializeAsync(new[] { first.Name });
					var tree = WindowDriver.Find<TreeList>(document.GetView());
					TreeListNode database = WindowDriver.WaitForNode(tree, second.Name);
					database.Expanded = true;
					// Checked is read only once the children have loaded and the tree is enabled
					// again.
					WindowDriver.Pump(() => database.Nodes.Count > 0 && tree.Enabled, "the described database");
					Assert.True(database.Checked);
					string project = Path.Combine(TestShell.NewFolder(), "shop.ddoc");
					document.Save(project, 0, false);
					ServiceManager.Documents.CloseDocument(document, SaveOptions.NoSave);
					connection.Close();

					string output = TestShell.NewFolder();
					var error = new StringWriter();
					// Here the databases and the connection come from the saved project, not from
					// /connection and /database.
					int code = TestShell.Start().RunCommandLine(new[] { "/document", "/projfile:" + project, "/outputfile:" + output }, TextWriter.Null, error);

					Assert.True(code == 0, error.ToString());
					string databases = Path.Combine(output, "Servers", "doctest-mariadb", "Databases");
					// The third database was neither checked nor expanded, so it must be absent.
					// The folder names are sorted because GetDirectories gives no set order.
					Assert.Equal(new[] { first.Name, second.Name }, Directory.GetDirectories(databases).Select(Path.GetFileName).OrderBy(n => n));
					Assert.Contains("What the item is called", File.ReadAllText(Path.Combine(databases, first.Name, "Tables", "items.html")));
				}
				finally
				{
					store.Remove(connection);
				}
			}
		}

		[Fact]
		public void ProjectFileThatDoesNotExistGivesCode105()
		{
			int code = TestShell.Start().RunCommandLine(new[] { "/document", "/projfile:" + Path.Combine(TestShell.NewFolder(), "none.ddoc") }, TextWriter.Null, TextWriter.Null);
			// 105 is the exit code for a project file that does not exist.
			Assert.Equal(105, code);
		}

		/// <summary>
		/// A saved connection that is not in the store is skipped on the console, leaving none; one
		/// that is there but cannot be opened stops the run. Both end with code 40.
		/// </summary>
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ProjectWhoseConnectionIsMissingOrUnreachableGivesCode40(bool saved)
		{
			TestShell.Start();
			var store = (DataConnectionService)ServiceManager.GetService<IDataConnectionService>();
			// Port 1 is used so that the connection cannot be opened.
			IDataConnection connection = SytaTorUtils.CreateConnection(Constants.MySqlProviderId, string.Empty, "Server=127.0.0.1;Port=1;User Id=nobody", "doctest-unreachable", ConnectionCreationOptions.Default);
			if (saved)
			{
				store.Add(connection);
			}
			string project = Path.Combine(TestShell.NewFolder(), "far.ddoc");
			// The project is written by hand, using the same connection name, so it points at this
			// connection whether or not the store holds it.
			File.WriteAllText(project, "<SerializationModel><Settings><Servers><Server><Provider>" + Constants.MySqlProviderId + "</Provider><ConnectionString>"
				+ connection.DisplayConnectionString + "</ConnectionString><ConnectionName>doctest-unreachable</ConnectionName><CategoryId>"
				+ Guid.Empty + "</CategoryId></Server></Servers></Settings><IncludedSection /></SerializationModel>");
			try
			{
				Assert.Equal(40, TestShell.Start().RunCommandLine(new[] { "/document", "/projfile:" + project }, TextWriter.Null, TextWriter.Null));
			}
			finally
			{
				store.Remove(connection);
			}
		}
	}
}
