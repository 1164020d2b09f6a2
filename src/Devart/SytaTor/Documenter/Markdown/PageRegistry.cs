using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Devart.SytaTor.Documenter;

namespace Devart.SytaTor.Documenter.Markdown
{
	/// <summary>
	/// Keeps the path of every Markdown page below the output folder ('/' separators) and turns it
	/// into a link relative to the page being written.
	/// </summary>
	internal class PageRegistry : IUrlProvider
	{
		/// <summary>
		/// The folder below the output folder that holds the copied images.
		/// </summary>
		internal const string ImageFolder = "images";

		private readonly Dictionary<IDocModel, string> m_pages = new Dictionary<IDocModel, string>(new ReferenceComparer());
		private readonly List<IDocModel> m_models = new List<IDocModel>();
		private string m_currentPage;

		/// <summary>
		/// Registers the page path of a model, for example "Servers/localhost/localhost.md"; a
		/// second registration of the same model replaces the path.
		/// </summary>
		/// <param name="model">The model</param>
		/// <param name="path">The page path below the output folder</param>
		public void RegisterPage(IDocModel model, string path)
		{
			if (!m_pages.ContainsKey(model))
				m_models.Add(model);
			m_pages[model] = path;
		}

		/// <summary>
		/// Makes the model's page the page being written, so that later links are relative to its
		/// folder. A null or unregistered model stands for a page in the output folder itself.
		/// </summary>
		/// <param name="model">The model whose page is written next</param>
		public void SetCurrentPage(IDocModel model)
		{
			string path = null;
			if (model != null)
				m_pages.TryGetValue(model, out path);
			m_currentPage = path;
		}

		/// <summary>
		/// Gets the page path of a model, or null when it has no page. With relative set, the path
		/// is a link from the page being written, with the characters that break a Markdown link
		/// escaped; otherwise it is the file path below the output folder.
		/// </summary>
		/// <param name="model">The model</param>
		/// <param name="relative">Whether a link from the current page is wanted</param>
		public string GetUrl(IDocModel model, bool relative)
		{
			string path;
			if (model == null || !m_pages.TryGetValue(model, out path))
				return null;
			return relative ? MakeRelative(path) : path;
		}

		public string GetUrl(string image)
		{
			if (string.IsNullOrEmpty(image))
				return null;
			return MakeRelative(ImageFolder + "/" + image);
		}

		/// <summary>
		/// The registered models whose owner is the document root (the server list), in the
		/// order they were registered; the cover page lists them.
		/// </summary>
		public IEnumerable<IDocModel> GetTopLevelModels()
		{
			return m_models.Where(m => !(m is GenerationModel) && m.Owner != null && m.Owner.ObjectType == "Root");
		}

		/// <summary>
		/// Builds the link from the current page's folder to a path below the output folder; for
		/// example from "Servers/localhost/localhost.md" to "Servers/Servers.md" gives
		/// "../Servers.md".
		/// </summary>
		private string MakeRelative(string path)
		{
			string[] from = m_currentPage == null ? new string[0] : m_currentPage.Split('/');
			string[] to = path.Split('/');
			// The last segment of the current page is its file name, so only the ones before it
			// are folders.
			int fromFolders = from.Length == 0 ? 0 : from.Length - 1;
			int common = 0;
			while (common < fromFolders && common < to.Length - 1 && from[common] == to[common])
				common++;

			StringBuilder sb = new StringBuilder();
			for (int i = common; i < fromFolders; i++)
				sb.Append("../");
			for (int i = common; i < to.Length; i++)
			{
				if (i > common)
					sb.Append('/');
				sb.Append(EscapeSegment(to[i]));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Percent-encodes the characters that end or break a Markdown link target; names have
		/// already lost spaces and '#' (DocumentUtils2.SanitizeName).
		/// </summary>
		private static string EscapeSegment(string segment)
		{
			StringBuilder sb = new StringBuilder(segment.Length);
			foreach (char ch in segment)
			{
				switch (ch)
				{
					case '%':
					case ' ':
					case '(':
					case ')':
					case '[':
					case ']':
					case '<':
					case '>':
					case '|':
					case '\\':
					case '`':
						sb.Append('%').Append(((int)ch).ToString("X2"));
						break;
					default:
						sb.Append(ch);
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Compares models by reference, since DocModel hashes by Id and a collection by name.
		/// </summary>
		private class ReferenceComparer : IEqualityComparer<IDocModel>
		{
			public bool Equals(IDocModel x, IDocModel y)
			{
				return ReferenceEquals(x, y);
			}

			public int GetHashCode(IDocModel obj)
			{
				return RuntimeHelpers.GetHashCode(obj);
			}
		}
	}
}
