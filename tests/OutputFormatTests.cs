using System.IO;
using System.Linq;
using Documenter.Tests.Support;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Documenter.Tests
{
	[Collection("Shell")]
	public class OutputFormatTests
	{
		[Fact]
		public void MarkdownPagesHoldTheTableAndLinkToIt()
		{
			using (var shop = new ShopDatabase())
			{
				string output = TestShell.NewFolder();
				// Exit code 0 means the run succeeded. Document passes the output folder as
				// /outputfile.
				Assert.Equal(0, Document(shop, output, "/documentformat:markdown"));

				// The database page may sit in a nested folder, so all levels are searched. Single
				// fails if there is no such page or more than one.
				string database = Directory.GetFiles(output, shop.Name + ".md", SearchOption.AllDirectories).Single();
				string tables = File.ReadAllText(Path.Combine(Path.GetDirectoryName(database), "Tables", "Tables.md"));
				Assert.Contains("(Tables/Tables.md)", File.ReadAllText(database));
				Assert.Contains("(orders.md)", tables);
				string orders = File.ReadAllText(Path.Combine(Path.GetDirectoryName(database), "Tables", "orders.md"));
				Assert.Contains("Orders placed by customers", orders);
				Assert.Contains("|customer_id|int(11)|", orders);
				Assert.Contains("Who placed the order", orders);
			}
		}

		[Fact]
		public void PdfHoldsTheTableAndABookmarkPerObject()
		{
			using (var shop = new ShopDatabase())
			{
				// A script token longer than a line is split across lines.
				shop.Execute("ALTER TABLE customers ADD website VARCHAR(200) COMMENT 'https://example.com/" + new string('w', 130) + "'");
				string file = Path.Combine(TestShell.NewFolder(), "shop.pdf");
				Assert.Equal(0, Document(shop, file, "/documentformat:pdf"));

				PdfDocument pdf = PdfReader.Open(file, PdfDocumentOpenMode.Import);
				// Bookmarks are nested below the database. Flatten walks every level so that each
				// object's bookmark is found.
				var titles = pdf.Outlines.SelectMany(Flatten).Select(o => o.Title).ToList();
				foreach (string name in new[] { shop.Name, "orders", "customers", "big_orders", "add_order", "order_count", "orders_total", "purge_orders" })
				{
					Assert.Contains(name, titles);
				}
			}
		}

		private static System.Collections.Generic.IEnumerable<PdfOutline> Flatten(PdfOutline outline)
		{
			return new[] { outline }.Concat(outline.Outlines.SelectMany(Flatten));
		}

		/// <summary>
		/// Console and error text are thrown away; only the exit code is returned.
		/// </summary>
		private static int Document(ShopDatabase shop, string output, string format)
		{
			return TestShell.Start().RunCommandLine(new[]
			{
				"/document", "/connection:" + ShopDatabase.Server, "/database:" + shop.Name, "/outputfile:" + output, format,
			}, TextWriter.Null, TextWriter.Null);
		}
	}
}
