using System.Linq;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.Repository;
using Documenter.Html;
using Documenter.Tests.Support;
using Xunit;

namespace Documenter.Tests
{
	[Collection("Shell")]
	public class MySqlReadingTests
	{
		[Fact]
		public void RepositoryHoldsTheSchemaReadFromMariaDb()
		{
			TestShell.Start();
			using (var shop = new ShopDatabase())
			{
				shop.Execute("CREATE TABLE parts (id INT) PAGE_COMPRESSED=1 PAGE_COMPRESSION_LEVEL=5 PARTITION BY HASH(id) PARTITIONS 2");
				IDataConnection connection = SytaTorUtils.CreateConnection(Constants.MySqlProviderId, string.Empty, ShopDatabase.Server, "shop", ConnectionCreationOptions.Temporary);
				connection.Open();
				using (var controller = new ObjectRepositoryController(ServiceManager.GetContainer(Constants.MySqlProviderId), connection.ConnectionSupport))
				{
					IProgress progress = new ConsoleProgress("test", new TextOutput(System.IO.TextWriter.Null, null));
					IDbObjectModel server = controller.GetServerModelAsync(progress).GetAwaiter().GetResult();
					Assert.Contains(server.Members.GetMembersOfType(DbObjectType.Database), d => d.Name == shop.Name);

					var database = (MySqlDatabaseModel)controller.DescribeObjectAsync(shop.Name, DbObjectType.Database, progress).GetAwaiter().GetResult();
					var orders = (MySqlTableModel)database.Members.GetMembersOfType(DbObjectType.Table).Single(t => t.Name == "orders");
					Assert.Equal("Orders placed by customers", orders.Comment);
					// MariaDB lists "partitioned" before the page compression options.
					Assert.True(((MySqlTableModel)database.Members.GetMembersOfType(DbObjectType.Table).Single(t => t.Name == "parts")).IsPartitioned);
					var columns = orders.Members.GetMembersOfType(DbObjectType.Column).Cast<MySqlColumnModel>().ToList();
					Assert.Equal(new[] { "id", "customer_id", "total" }, columns.Select(c => c.Name));
					Assert.Equal("Who placed the order", columns[1].Description);
					Assert.Contains(orders.Members.GetMembersOfType(DbObjectType.UniqueKey), k => ((MySqlUniqueKeyModel)k).IsPrimary);
					Assert.Contains(database.Members.GetMembersOfType(DbObjectType.View), v => v.Name == "big_orders");
					var procedure = database.Members.GetMembersOfType(DbObjectType.Procedure).Single(p => p.Name == "add_order");
					Assert.Equal(2, procedure.Members.GetMembersOfType(DbObjectType.Parameter).Count);
					Assert.Contains(database.Members.GetMembersOfType(DbObjectType.Function), f => f.Name == "order_count");
					Assert.Contains(database.Members.GetMembersOfType(DbObjectType.Trigger), t => t.Name == "orders_total");
					Assert.Contains(database.Members.GetMembersOfType(DbObjectType.Event), e => e.Name == "purge_orders");
				}
			}
		}

		[Fact]
		public void ServerInformationReadsMariaDbVersionAndAccountsAsUserAtHost()
		{
			TestShell.Start();
			IDataConnection connection = SytaTorUtils.CreateConnection(Constants.MySqlProviderId, string.Empty, ShopDatabase.Server, "server", ConnectionCreationOptions.Temporary);
			connection.Open();
			IServerInformation information = connection.ConnectionSupport.ServerInformation;
			Assert.True(information.ServerVersionNumber >= 100000, "MariaDB 10.x is read past its 5.5.5- prefix");
			using (var controller = new ObjectRepositoryController(ServiceManager.GetContainer(Constants.MySqlProviderId), connection.ConnectionSupport))
			{
				IDbObjectModel server = controller.GetServerModelAsync(new ConsoleProgress("test", new TextOutput(System.IO.TextWriter.Null, null))).GetAwaiter().GetResult();
				Assert.Contains(server.Members.GetMembersOfType(DbObjectType.User), u => u.Name == "documenter" && ((MySqlUserModel)u).Host == "localhost");
			}
		}
	}
}
