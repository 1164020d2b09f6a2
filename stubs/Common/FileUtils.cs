// Stand-in for the maker's file helpers (Devart.Shell.Common.Utils.FileUtils).
using System.IO;
using System.Linq;

namespace Devart.Shell.Common.Utils
{
	public static class FileUtils
	{
		/// <summary>
		/// True when the path has no invalid characters and can be made absolute.
		/// </summary>
		public static bool IsFileOrFolderPathValid(string path)
		{
			if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
			{
				return false;
			}
			try
			{
				string fileName = Path.GetFileName(Path.GetFullPath(path));
				return fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The printable characters a file name (or, with folder set, a path) may not hold.
		/// </summary>
		public static string GetInvalidCharsString(bool folder)
		{
			char[] chars = folder ? Path.GetInvalidPathChars() : Path.GetInvalidFileNameChars();
			return string.Join(" ", chars.Where(c => !char.IsControl(c)));
		}

		public static string GetTempFolderPath(bool create)
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			if (create)
			{
				Directory.CreateDirectory(path);
			}
			return path;
		}
	}
}
