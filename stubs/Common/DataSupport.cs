// Stand-in for the maker's data-layer helpers (Devart.SytaTor): project file errors, document
// monikers, source decryption, connection categories and the shell's store of saved connections,
// which asks for a new one in the connection dialog (ConnectionDialog.cs).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Devart.Shell;

namespace Devart.SytaTor
{
	/// <summary>
	/// A project file that could not be read, with the line the reader stopped at.
	/// </summary>
	[Serializable]
	public class XmlSerializationException : Exception
	{
		public XmlSerializationException(Exception innerException, XmlReader reader)
			: base(innerException.Message, innerException)
		{
			var info = reader as IXmlLineInfo;
			LineNumber = info != null && info.HasLineInfo() ? info.LineNumber : 0;
		}

		public int LineNumber { get; private set; }
	}

	public static class DocumentUtils
	{
		/// <summary>
		/// A path in the feature's default folder for a new document named after the given text,
		/// not used by another file or open document: "name.ext", "name_2.ext", ...
		/// </summary>
		public static string GenerateMoniker(string name, string extension)
		{
			string folder = SytaTorUtils.GetFeatureDefaultPath("Documenter");
			string baseName = string.Concat(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
			for (int i = 1; ; i++)
			{
				string path = Path.Combine(folder, (i == 1 ? baseName : baseName + "_" + i) + extension);
				bool open = IsOpen(path);
				if (!File.Exists(path) && !open)
				{
					return path;
				}
			}
		}

		private static bool IsOpen(string moniker)
		{
			return ServiceManager.Documents != null && ServiceManager.Documents.Documents.Any(d => string.Equals(d.Moniker, moniker, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The name of a new unsaved document of the given kind: "SQLEditor1", "SQLEditor2", ...
		/// </summary>
		public static string GenerateSqlMoniker(string baseName, string kind)
		{
			for (int i = 1; ; i++)
			{
				string name = (string.IsNullOrEmpty(baseName) ? kind : baseName) + i;
				if (!IsOpen(name))
				{
					return name;
				}
			}
		}
	}

	/// <summary>
	/// Decrypts the source of encrypted objects; registered only by providers whose servers have them.
	/// </summary>
	public interface ISourceDecryptor
	{
		void Decrypt(IDataConnectionSupport connectionSupport, IDbObjectModel model);
	}

	public interface IImageCollection
	{
		int Count { get; }

		Image this[int index] { get; }

		ImageList Images { get; }
	}

	public interface ICategoryImageProvider
	{
		Image GetImage(Guid categoryId);

		IImageCollection GetImageList();
	}

	public interface ICategoryService
	{
		ICategoryImageProvider GetCategoryImageProvider(Guid providerId);
	}

	/// <summary>
	/// Connection categories are shown as coloured marks; a connection with no category has none.
	/// </summary>
	public class CategoryService : ICategoryService, ICategoryImageProvider, IImageCollection
	{
		private static readonly Color[] colors = { Color.SteelBlue, Color.SeaGreen, Color.DarkOrange, Color.IndianRed, Color.MediumPurple };
		private readonly ImageList images = new ImageList();
		private readonly Dictionary<Guid, int> indexes = new Dictionary<Guid, int>();

		public int Count
		{
			get { return images.Images.Count; }
		}

		public Image this[int index]
		{
			get { return images.Images[index]; }
		}

		public ImageList Images
		{
			get { return images; }
		}

		public ICategoryImageProvider GetCategoryImageProvider(Guid providerId)
		{
			return this;
		}

		public IImageCollection GetImageList()
		{
			return this;
		}

		public Image GetImage(Guid categoryId)
		{
			if (categoryId == Guid.Empty)
			{
				return null;
			}
			int index;
			if (!indexes.TryGetValue(categoryId, out index))
			{
				var mark = new Bitmap(16, 16);
				using (Graphics graphics = Graphics.FromImage(mark))
				using (var brush = new SolidBrush(colors[indexes.Count % colors.Length]))
				{
					graphics.FillRectangle(brush, 4, 4, 8, 8);
				}
				index = images.Images.Count;
				images.Images.Add(mark);
				indexes.Add(categoryId, index);
			}
			return images.Images[index];
		}
	}

	/// <summary>
	/// The shell's saved connections, kept in an XML file (provider, name, category and the
	/// connection string) so that a project finds its connections again in another run.
	/// </summary>
	public class DataConnectionService : IDataConnectionService
	{
		private readonly List<IDataConnection> connections = new List<IDataConnection>();
		private readonly string fileName;

		public DataConnectionService(string fileName)
		{
			this.fileName = fileName;
			if (File.Exists(fileName))
			{
				foreach (XElement item in XDocument.Load(fileName).Root.Elements("Connection"))
				{
					IDataConnection connection = DataConnectionFactory.Create((Guid)item.Attribute("Provider"), (string)item.Attribute("ConnectionString"), (string)item.Attribute("Name"), (Guid)item.Attribute("Category"));
					if (connection != null)
					{
						connections.Add(connection);
					}
				}
			}
		}

		public event EventHandler<ConnectionsCancelEventArgs> ConnectionRemoving;

		public event EventHandler<IDataConnection> ConnectionRemoved;

		public int Count
		{
			get { return connections.Count; }
		}

		public IDataConnection this[int index]
		{
			get { return connections[index]; }
		}

		/// <summary>
		/// The saved connection of the provider with the connection string (compared without the
		/// password) or, failing that, the name.
		/// </summary>
		public IDataConnection FindConnection(Guid provider, string connectionString, string name, Guid categoryId)
		{
			IEnumerable<IDataConnection> candidates = connections.Where(c => c.Provider == provider);
			return candidates.FirstOrDefault(c => string.Equals(c.DisplayConnectionString, connectionString, StringComparison.OrdinalIgnoreCase))
				?? candidates.FirstOrDefault(c => !string.IsNullOrEmpty(name) && c.Name == name);
		}

		/// <summary>
		/// Asks in the main window for a connection of the provider (any loaded provider for
		/// Guid.Empty), opens it when asked to and adds it; null when cancelled or without a window
		/// to ask in.
		/// </summary>
		public IDataConnection PromptAndAddConnection(Guid provider, bool open)
		{
			if (ServiceManager.MainWindow == null)
			{
				return null;
			}
			using (var dialog = new ConnectionDialog(provider, open))
			{
				if (dialog.ShowDialog(ServiceManager.MainWindow) != DialogResult.OK || dialog.Connection == null)
				{
					return null;
				}
				Add(dialog.Connection);
				return dialog.Connection;
			}
		}

		public void Add(IDataConnection connection)
		{
			connections.Add(connection);
			Save();
		}

		public bool Remove(IDataConnection connection)
		{
			var removing = new ConnectionsCancelEventArgs(new List<IDataConnection> { connection });
			ConnectionRemoving?.Invoke(this, removing);
			if (removing.Cancel || !connections.Remove(connection))
			{
				return false;
			}
			Save();
			ConnectionRemoved?.Invoke(this, connection);
			return true;
		}

		private void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
			new XDocument(new XElement("Connections", connections.Select(c => new XElement("Connection",
				new XAttribute("Provider", c.Provider), new XAttribute("Name", c.Name ?? string.Empty),
				new XAttribute("Category", c.CategoryId), new XAttribute("ConnectionString", c.ConnectionString))))).Save(fileName);
		}
	}
}
