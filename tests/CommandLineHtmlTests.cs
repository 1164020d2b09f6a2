using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Documenter.Tests.Support;
using Xunit;

namespace Documenter.Tests
{
	/// <summary>
	/// xUnit never runs tests of one collection in parallel, so the test classes that start and
	/// change the shared shell run one after another.
	/// </summary>
	[Collection("Shell")]
	public class CommandLineHtmlTests
	{
		[Fact]
		public void DocumentCommandWritesHtmlOfTheDatabase()
		{
			using (var shop = new ShopDatabase())
			{
				// The default value holds markup, so the page has to show it escaped; the
				// DoesNotContain check below relies on this column.
				shop.Execute("ALTER TABLE orders ADD note VARCHAR(20) DEFAULT '<none>'");
				string output = TestShell.NewFolder();
				var error = new StringWriter();
				// Standard output is dropped; the error text is kept so that a non-zero code shows
				// why in the assertion message.
				int code = TestShell.Start().RunCommandLine(new[]
				{
					"/document", "/connection:" + ShopDatabase.Server, "/database:" + shop.Name, "/outputfile:" + output, "/doctitle:Shop Reference",
				}, TextWriter.Null, error);

				Assert.True(code == 0, error.ToString());
				string[] pages = Directory.GetFiles(output, "*.html", SearchOption.AllDirectories);
				// Single throws unless exactly one orders.html exists anywhere under the output
				// folder.
				string orders = File.ReadAllText(pages.Single(p => Path.GetFileName(p) == "orders.html"));
				Assert.Contains("customer_id", orders);
				Assert.Contains("Who placed the order", orders);
				Assert.Contains("Orders placed by customers", orders);
				Assert.Contains("fk_orders_customer", orders);
				// A value holding markup is shown as text.
				Assert.DoesNotContain("<none>", orders);
				string view = File.ReadAllText(pages.Single(p => Path.GetFileName(p) == "big_orders.html"));
				Assert.Contains("total", view);
				Assert.Contains("100", view);
				Assert.Contains("Shop Reference", File.ReadAllText(Path.Combine(output, "startpage.html")));
				// Every script and style a page links is in the output.
				foreach (string page in pages)
				{
					// Only relative links are checked: a value with ':' (such as an absolute URL)
					// or '#' does not match, and each path is resolved from the folder of the page
					// that links it.
					foreach (Match link in Regex.Matches(File.ReadAllText(page), "<(?:script|link) [^>]*(?:src|href)=\"([^\":#]+)\""))
					{
						Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(page), link.Groups[1].Value)), page + " links " + link.Groups[1].Value);
					}
				}
			}
		}

		/// <summary>
		/// Each option is added to the same base command, so the first case runs with no /database
		/// at all; an unknown database gives 108, while ALLDATABASES succeeds.
		/// </summary>
		[Theory]
		[InlineData("/documentformat:word", 15)]
		[InlineData("/database:nosuchdatabase", 108)]
		[InlineData("/database:ALLDATABASES", 0)]
		public void DocumentCommandOptionsGiveTheirCodes(string option, int expected)
		{
			int code = TestShell.Start().RunCommandLine(new[]
			{
				"/document", "/connection:" + ShopDatabase.Server, option, "/outputfile:" + TestShell.NewFolder(),
			}, TextWriter.Null, TextWriter.Null);
			Assert.Equal(expected, code);
		}
	}
}
