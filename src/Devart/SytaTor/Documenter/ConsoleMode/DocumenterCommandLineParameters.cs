/*
 * Holds the documenter's console settings as a plain set of read/write properties: project file,
 * database list, document format, cover-page texts, logo and breadcrumbs flag, on top of its base
 * class's connection parameters. No property validates or transforms its value; each getter
 * returns what was last set, unset strings read as null and Breadcrumbs as false.
 */
using Devart.SytaTor.Documenter;
using Devart.Shell;

namespace Devart.SytaTor.Documenter.ConsoleMode
{
	public class DocumenterCommandLineParameters : ConnectableCommandLineParameters
	{
		public string ProjFile
		{
			get
			{
				return projFile;
			}
			set
			{
				projFile = value;
			}
		}

		public string Databases
		{
			get
			{
				return databases;
			}
			set
			{
				databases = value;
			}
		}

		public FileFormat DocumentFormat
		{
			get
			{
				return documentFormat;
			}
			set
			{
				documentFormat = value;
			}
		}

		public string Author
		{
			get
			{
				return author;
			}
			set
			{
				author = value;
			}
		}

		public string Copyright
		{
			get
			{
				return copyright;
			}
			set
			{
				copyright = value;
			}
		}

		public string Created
		{
			get
			{
				return created;
			}
			set
			{
				created = value;
			}
		}

		public string DocLogo
		{
			get
			{
				return docLogo;
			}
			set
			{
				docLogo = value;
			}
		}

		public string DocTitle
		{
			get
			{
				return docTitle;
			}
			set
			{
				docTitle = value;
			}
		}

		public string DocDescription
		{
			get
			{
				return docDescription;
			}
			set
			{
				docDescription = value;
			}
		}

		public bool Breadcrumbs
		{
			get
			{
				return breadcrumbs;
			}
			set
			{
				breadcrumbs = value;
			}
		}

		public DocumenterCommandLineParameters()
		{
		}

		private string projFile;

		private string databases;

		private FileFormat documentFormat;

		private string author;

		private string copyright;

		private string created;

		private string docLogo;

		private string docTitle;

		private string docDescription;

		private bool breadcrumbs;
	}
}
