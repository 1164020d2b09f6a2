using System;
using MySqlConnector;

namespace Documenter.Tests.Support
{
	/// <summary>
	/// A database with one commented table on the local MariaDB server, made under the given name
	/// and dropped when disposed.
	/// </summary>
	public sealed class SmallDatabase : IDisposable
	{
		public SmallDatabase(string name)
		{
			Name = name;
			Execute("DROP DATABASE IF EXISTS " + name);
			Execute("CREATE DATABASE " + name);
			Execute("CREATE TABLE " + name + ".items (id INT NOT NULL PRIMARY KEY, label VARCHAR(50) COMMENT 'What the item is called')");
		}

		public string Name { get; private set; }

		public void Dispose()
		{
			Execute("DROP DATABASE IF EXISTS " + Name);
		}

		private static void Execute(string sql)
		{
			using (var connection = new MySqlConnection(ShopDatabase.Server))
			{
				connection.Open();
				using (MySqlCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;
					command.ExecuteNonQuery();
				}
			}
		}
	}
}
