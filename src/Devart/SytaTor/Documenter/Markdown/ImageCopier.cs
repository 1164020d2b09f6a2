using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Devart.SytaTor.Documenter;

namespace Devart.SytaTor.Documenter.Markdown
{
	/// <summary>
	/// Copies the images the Markdown pages show (the logo and the object-type icons) into the
	/// images folder of the output folder. The icons are taken from the images folder of the HTML
	/// resources next to the program, under the names the object-type image provider gives.
	/// </summary>
	internal class ImageCopier : IHtmlImageProvider
	{
		private readonly IHtmlImageProvider m_imageProvider;
		private readonly string m_sourceDirectory;
		private readonly Dictionary<string, bool> m_copied = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
		private string m_imageDirectory;

		public ImageCopier(IHtmlImageProvider imageProvider)
		{
			m_imageProvider = imageProvider;
			m_sourceDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Html", "images");
		}

		/// <summary>
		/// Makes the images folder in the output folder and copies the logo into it under its file
		/// name. The default logo comes from the HTML resources; a logo file that does not exist is
		/// not copied.
		/// </summary>
		/// <param name="directoryName">The output folder</param>
		/// <param name="titleImage">The logo file</param>
		public void PrepareImageDirectory(string directoryName, string titleImage)
		{
			m_imageDirectory = Path.Combine(directoryName, PageRegistry.ImageFolder);
			if (!Directory.Exists(m_imageDirectory))
				Directory.CreateDirectory(m_imageDirectory);

			if (string.IsNullOrEmpty(titleImage))
				return;

			string fileName = Path.GetFileName(titleImage);
			string source = titleImage == GenerationModel.ProjectLogoDefault ? Path.Combine(m_sourceDirectory, fileName) : titleImage;
			if (File.Exists(source))
			{
				File.Copy(source, Path.Combine(m_imageDirectory, fileName), true);
				m_copied[fileName] = true;
			}
		}

		/// <summary>
		/// Gets the icon file name of an object type (for example "table.svg"), copying the icon
		/// into the images folder on first use; null when the type has no icon file to copy.
		/// </summary>
		/// <param name="objectType">The object type</param>
		public string GetImage(string objectType)
		{
			if (m_imageProvider == null)
				return null;

			string image = m_imageProvider.GetImage(objectType);
			if (string.IsNullOrEmpty(image))
				return null;

			bool copied;
			if (!m_copied.TryGetValue(image, out copied))
			{
				string source = Path.Combine(m_sourceDirectory, image);
				copied = m_imageDirectory != null && File.Exists(source);
				if (copied)
					File.Copy(source, Path.Combine(m_imageDirectory, image), true);
				m_copied[image] = copied;
			}
			return copied ? image : null;
		}
	}
}
