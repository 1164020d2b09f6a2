// Stand-in for the maker's data-layer utilities (Devart.SytaTor.SytaTorUtils): connection creation by
// provider, default folders, object-type display names.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Devart.SytaTor.MySql;

namespace Devart.SytaTor
{
	/// <summary>
	/// Makes IDataConnection objects for a provider id. MySQL and Oracle (over the catalog stand-in)
	/// are registered here; other providers register their factory with Register.
	/// </summary>
	public static class DataConnectionFactory
	{
		private static readonly Dictionary<Guid, Func<string, string, Guid, IDataConnection>> factories = new Dictionary<Guid, Func<string, string, Guid, IDataConnection>>();

		static DataConnectionFactory()
		{
			factories[Constants.MySqlProviderId] = (connectionString, name, category) => new MySqlDataConnection(connectionString, name, category);
			factories[Constants.OracleProviderId] = (connectionString, name, category) => new Devart.SytaTor.Oracle.OracleDataConnection(connectionString, name, category);
		}

		/// <summary>
		/// factory(connectionString, name, categoryId) makes a connection of the provider.
		/// </summary>
		public static void Register(Guid provider, Func<string, string, Guid, IDataConnection> factory)
		{
			lock (factories)
			{
				factories[provider] = factory;
			}
		}

		public static bool IsRegistered(Guid provider)
		{
			lock (factories)
			{
				return factories.ContainsKey(provider);
			}
		}

		public static IDataConnection Create(Guid provider, string connectionString, string name, Guid categoryId)
		{
			Func<string, string, Guid, IDataConnection> factory;
			lock (factories)
			{
				if (!factories.TryGetValue(provider, out factory))
				{
					return null;
				}
			}
			return factory(connectionString, name, categoryId);
		}
	}

	public static class SytaTorUtils
	{
		/// <summary>
		/// The connection the shell works with now (set by the shell); null when there is none.
		/// </summary>
		public static IDataConnection CurrentConnection { get; set; }

		/// <summary>
		/// Makes a connection of the provider (not opened); null when the provider has no factory
		/// or the connection string is empty. documentName names the document asking for it.
		/// </summary>
		public static IDataConnection CreateConnection(Guid provider, string documentName, string connectionString, string connectionName, ConnectionCreationOptions options)
		{
			return CreateConnection(provider, Guid.Empty, documentName, connectionString, connectionName, options);
		}

		public static IDataConnection CreateConnection(Guid provider, Guid categoryId, string documentName, string connectionString, string connectionName, ConnectionCreationOptions options)
		{
			if (string.IsNullOrEmpty(connectionString))
			{
				return null;
			}
			return DataConnectionFactory.Create(provider, connectionString, connectionName, categoryId);
		}

		/// <summary>
		/// The current connection; connectedOnly leaves out a connection that is not open.
		/// </summary>
		public static IDataConnection GetCurrentConnection(bool connectedOnly)
		{
			IDataConnection connection = CurrentConnection;
			if (connection != null && connectedOnly && !connection.IsOpen)
			{
				return null;
			}
			return connection;
		}

		/// <summary>
		/// The folder where a feature's files go by default: Documents\&lt;feature&gt;.
		/// </summary>
		public static string GetFeatureDefaultPath(string feature)
		{
			string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			if (string.IsNullOrEmpty(documents))
			{
				documents = Path.GetTempPath();
			}
			return Path.Combine(documents, feature ?? string.Empty);
		}

		/// <summary>
		/// Opens a folder in the desktop's file manager.
		/// </summary>
		public static void ShellOpenDirectory(string directory, IList<string> selectedFiles)
		{
			try
			{
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					string selected = selectedFiles == null ? null : selectedFiles.FirstOrDefault(File.Exists);
					Process.Start("explorer.exe", selected != null ? "/select,\"" + selected + "\"" : "\"" + directory + "\"");
				}
				else
				{
					Process.Start("xdg-open", "\"" + directory + "\"");
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("Cannot open " + directory + ": " + e.Message);
			}
		}

		public static void ShowNotSupportedMessage(string message)
		{
			Trace.WriteLine(message);
			try
			{
				System.Windows.Forms.MessageBox.Show(message, "Not supported", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
			}
			catch (Exception)
			{
				Console.Error.WriteLine(message);
			}
		}

		/// <summary>
		/// The display name of an object type: "Table" or, plural, "Tables"; "DatabaseRole" gives
		/// "Database Role(s)".
		/// </summary>
		public static string GetStringResourceByType(string typeName, bool plural)
		{
			if (string.IsNullOrEmpty(typeName))
			{
				return string.Empty;
			}
			StringBuilder words = new StringBuilder();
			for (int i = 0; i < typeName.Length; i++)
			{
				char c = typeName[i];
				if (i > 0 && char.IsUpper(c) && !char.IsUpper(typeName[i - 1]))
				{
					words.Append(' ');
				}
				words.Append(c);
			}
			string text = words.ToString();
			if (!plural)
			{
				return text;
			}
			if (text.EndsWith("x", StringComparison.Ordinal) || text.EndsWith("s", StringComparison.Ordinal) || text.EndsWith("ch", StringComparison.Ordinal))
			{
				return text + "es";
			}
			if (text.EndsWith("y", StringComparison.Ordinal) && text.Length > 1 && "aeiou".IndexOf(text[text.Length - 2]) < 0)
			{
				return text.Substring(0, text.Length - 1) + "ies";
			}
			return text + "s";
		}
	}
}
