using System;
using MySqlConnector;

namespace Documenter.Tests.Support
{
	/// <summary>
	/// A small schema on the local MariaDB server (user documenter, made by .ci/run): two tables with
	/// a foreign key and comments, a view, a procedure, a function, a trigger and an event. Dropped
	/// when the tests are done.
	/// </summary>
	public sealed class ShopDatabase : IDisposable
	{
		/// <summary>
		/// There is no Database part here, so this string can also create and drop databases.
		/// </summary>
		public const string Server = "Server=localhost;Port=3306;User Id=documenter;Password=documenter";

		public ShopDatabase(string name = "doctest_shop")
		{
			Name = name;
			// Dropping first means a database left over from an aborted run does not make CREATE
			// fail.
			Execute("DROP DATABASE IF EXISTS " + Name);
			Execute("CREATE DATABASE " + Name);
			Execute(@"CREATE TABLE customers (id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
				name VARCHAR(100) NOT NULL COMMENT 'Full name of the customer') COMMENT='People who buy'");
			Execute(@"CREATE TABLE orders (id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
				customer_id INT NOT NULL COMMENT 'Who placed the order', total DECIMAL(10,2) NOT NULL DEFAULT 0,
				CONSTRAINT fk_orders_customer FOREIGN KEY (customer_id) REFERENCES customers (id),
				INDEX ix_orders_total (total)) COMMENT='Orders placed by customers'");
			Execute("CREATE VIEW big_orders AS SELECT id, total FROM orders WHERE total > 100");
			Execute("CREATE PROCEDURE add_order(IN p_customer INT, IN p_total DECIMAL(10,2)) INSERT INTO orders (customer_id, total) VALUES (p_customer, p_total)");
			Execute("CREATE FUNCTION order_count(p_customer INT) RETURNS INT READS SQL DATA RETURN (SELECT COUNT(*) FROM orders WHERE customer_id = p_customer)");
			Execute("CREATE TRIGGER orders_total BEFORE INSERT ON orders FOR EACH ROW SET NEW.total = ROUND(NEW.total, 2)");
			// The event is created DISABLE so that it never runs; it only needs to exist to be
			// documented.
			Execute("CREATE EVENT purge_orders ON SCHEDULE EVERY 1 DAY DISABLE DO DELETE FROM orders WHERE total = 0");
		}

		public string Name { get; private set; }

		public string ConnectionString
		{
			get { return Server + ";Database=" + Name; }
		}

		public void Execute(string sql)
		{
			// CREATE and DROP DATABASE run in the mysql system database, because Name may not
			// exist yet. All other statements run in Name, so unqualified object names land there.
			using (var connection = new MySqlConnection(Server + ";Database=" + (sql.StartsWith("CREATE DATABASE") || sql.StartsWith("DROP DATABASE") ? "mysql" : Name)))
			{
				connection.Open();
				using (MySqlCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;
					command.ExecuteNonQuery();
				}
			}
		}

		public object Scalar(string sql)
		{
			using (var connection = new MySqlConnection(ConnectionString))
			{
				connection.Open();
				using (MySqlCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;
					// This gives the first column of the first row, or null when there is no row.
					return command.ExecuteScalar();
				}
			}
		}

		public void Dispose()
		{
			Execute("DROP DATABASE IF EXISTS " + Name);
		}
	}
}
