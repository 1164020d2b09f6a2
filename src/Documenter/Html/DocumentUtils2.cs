/*
 * Static helpers shared by the documentation generators. They cover a depth-first walk over the
 * model tree that calls a visitor for each included collection and object, and name sanitizing for
 * file paths. They also build a root-first ancestor chain, open a generated file through the
 * shell, and copy directories recursively.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Repository;

namespace Documenter.Html
{
	internal static class DocumentUtils2
	{
		private static IEnumerable<char> s_invalidNameChars;

		static DocumentUtils2()
		{
			// Built once: the platform's invalid file-name characters plus '#' and space.
			s_invalidNameChars = new List<char>(Path.GetInvalidFileNameChars()) { '#', ' ' };
		}

		internal static void OpenFile(string fileName)
		{
			using (Process process = new Process())
			{
				process.StartInfo.FileName = fileName;
				try
				{
					process.Start();
				}
				catch (Win32Exception ex)
				{
					// One specific native error code shows the file name as the warning; any other
					// failure shows the exception message. Neither case rethrows.
					if (ex.NativeErrorCode == -2147221003)
						Devart.Shell.ServiceManager.Messages.ShowWarning((IWin32Window)null, fileName);
					else
						Devart.Shell.ServiceManager.Messages.ShowWarning((IWin32Window)null, ex.Message);
				}
			}
		}

		/// <summary>
		/// Replaces each disallowed character with an underscore, one for one, so "My Table#1"
		/// becomes "My_Table_1".
		/// </summary>
		internal static string SanitizeName(string name)
		{
			StringBuilder sb = new StringBuilder(name.Length);
			foreach (char ch in name)
			{
				if (s_invalidNameChars.Contains(ch))
					sb.Append("_");
				else
					sb.Append(ch);
			}
			return sb.ToString();
		}

		internal static IDocModel[] GetAncestorChain(IDocModel docModel)
		{
			List<IDocModel> chain = new List<IDocModel>();
			// Inserts each owner at the front, so for A owned by B owned by C (which has no owner)
			// the result is [C, B, A].
			for (IDocModel current = docModel; current.Owner != null; current = current.Owner)
				chain.Insert(0, current.Owner);
			chain.Add(docModel);
			return chain.ToArray();
		}

		internal static void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs)
		{
			DirectoryInfo source = new DirectoryInfo(sourceDirName);
			if (!source.Exists)
				throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);

			if (!Directory.Exists(destDirName))
				Directory.CreateDirectory(destDirName);

			// Files of the same name in the destination are overwritten.
			foreach (FileInfo file in source.GetFiles())
				file.CopyTo(Path.Combine(destDirName, file.Name), true);

			if (copySubDirs)
			{
				foreach (DirectoryInfo subDir in source.GetDirectories())
				{
					string destSubDir = Path.Combine(destDirName, subDir.Name);
					CopyDirectory(subDir.FullName, destSubDir, copySubDirs);
				}
			}
		}

		internal static void VisitModels(DocModel docModel, GenerationModel generationModel, IProgress progress, DocModelVisitor visitor)
		{
			foreach (IProperty member in docModel.Members)
			{
				progress.CancellationToken.ThrowIfCancellationRequested();
				DocModelCollection collection = member.Value as DocModelCollection;
				if (collection == null || !collection.Included)
					continue;

				// A collection goes to the visitor only when it holds objects. A grouping
				// collection with no objects of its own is instead walked through its members.
				if (((IDocModelCollection)collection).HasObjects())
					visitor(collection, generationModel, progress);

				if (collection.ObjectsCount == 0)
				{
					VisitModels(collection, generationModel, progress, visitor);
				}
				else
				{
					foreach (DocModel child in collection)
					{
						// Cancellation is checked before every member and every child, so a long
						// walk stops promptly; an excluded child is skipped together with its
						// whole subtree.
						progress.CancellationToken.ThrowIfCancellationRequested();
						if (!child.Included)
							continue;
						visitor(child, generationModel, progress);
						VisitModels(child, generationModel, progress, visitor);
					}
				}
			}
		}

		internal delegate void DocModelVisitor(DocModel docModel, GenerationModel generationModel, IProgress progress);
	}
}
