using System.Collections.Generic;
using System.IO;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.Model;
using Documenter.Html;
using Documenter.Tests.Support;
using Xunit;

namespace Documenter.Tests
{
	[Collection("Shell")]
	public class HtmlGenerationTests
	{
		[Fact]
		public void GeneratesLinkedPagesForAServerDatabaseAndTable()
		{
			// The shell is started before ServiceManager is asked for the MySQL container that the
			// generator takes.
			TestShell.Start();
			string output = TestShell.NewFolder();
			DocModel root = BuildModel();

			// FileName names the output folder; the pages are written in folders under it.
			var options = new GenerationOptions { FileName = output, FileFormat = FileFormat.Html };
			var generator = new HtmlDocumentationGenerator(ServiceManager.GetContainer(Constants.MySqlProviderId), options);
			generator.GenerateDocument(root, new ConsoleProgress("test", new TextOutput(TextWriter.Null, TextWriter.Null)));

			// The path follows the model chain: the Servers collection, server "localhost",
			// Databases, "shop", Tables and "orders".
			string table = Path.Combine(output, "Servers", "localhost", "Databases", "shop", "Tables", "orders.html");
			Assert.True(File.Exists(Path.Combine(output, "main.html")));
			Assert.True(File.Exists(Path.Combine(output, "startpage.html")));
			Assert.True(File.Exists(table), "the table page is written");
			string page = File.ReadAllText(table);
			Assert.Contains("customer_id", page);
			Assert.Contains("Orders placed by customers", page);
			string database = File.ReadAllText(Path.Combine(output, "Servers", "localhost", "Databases", "shop", "shop.html"));
			// The link is checked as the table's path from the output folder, not from the folder
			// of the database page.
			Assert.Contains("Servers/localhost/Databases/shop/Tables/orders.html", database);
			Assert.Contains("startpage.html", File.ReadAllText(Path.Combine(output, "main.html")));
		}

		/// <summary>
		/// Builds a root with a cover page and one server, holding one database, one table and two
		/// columns, without reading any database.
		/// </summary>
		private static DocModel BuildModel()
		{
			var root = new DocModel("Root") { Name = "Project" };
			var cover = new GenerationModel { Title = "Shop documentation", Owner = root };
			root.AddProperty(new Property("CoverPage", cover, false));

			var table = new DocModel("Table") { Name = "orders" };
			table.AddMember(new IncludableProperty("Description", "Orders placed by customers", PresentationType.Text, "Description"));
			var columns = new List<IDocModel>();
			foreach (string name in new[] { "id", "customer_id" })
			{
				var column = new DocModel("Column") { Name = name, Owner = table };
				column.AddProperty(new Property("ColumnName", name, PresentationType.Property, true, "Name"));
				column.AddProperty(new Property("DataType", "int", PresentationType.Property, true, "Data Type"));
				// An empty description is still added as a member, as a column read from a
				// database without a comment would have.
				column.AddMember(new Property("Description", string.Empty, PresentationType.Text, true, "Description"));
				columns.Add(column);
			}
			table.AddMember(new IncludableProperty("Columns", columns, PresentationType.Table, "Columns"));

			var database = new DocModel("Database") { Name = "shop" };
			AddCollection(database, "Tables", table);
			var server = new DocModel("Server") { Name = "localhost" };
			AddCollection(server, "Databases", database);
			var servers = new DocModelCollection { Name = "Servers", Owner = root };
			servers.AddObjects(new List<IDocModel> { server }, "Servers");
			root.AddMember(new Property("Servers", servers, PresentationType.ListOfIncluded, "Servers"));

			// The selection is applied only once the whole tree is built. The cover page hangs off
			// a property rather than a member, so it gets its own call.
			var selection = new IncludeSelection();
			cover.ApplyObjectsIncluded(selection);
			root.ApplyObjectsIncluded(selection);
			return root;
		}

		/// <summary>
		/// Wraps a single item in a collection named after the property, then adds that collection
		/// as an includable member of owner.
		/// </summary>
		private static void AddCollection(DocModel owner, string name, DocModel item)
		{
			var collection = new DocModelCollection { Name = name, Owner = owner };
			collection.AddObjects(new List<IDocModel> { item }, name);
			owner.AddMember(new IncludableProperty(name, collection, PresentationType.ListOfIncluded, name));
		}
	}
}
