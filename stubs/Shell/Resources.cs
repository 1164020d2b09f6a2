// Stand-in for the maker's Studio shell resource strings (Devart.Shell ErrorsRes, GlossaryRes,
// ShellSR, StringsRes) with plain English texts, and its small utilities
// (Devart.Shell.Common.Utils.MiscUtils).
using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Devart.Shell
{
	public static class ErrorsRes
	{
		public static string CmdLineUnknownSwitch
		{
			get { return "Unknown or invalid command line option: /{0}."; }
		}

		public static string CmdLineRequiredOption
		{
			get { return "The required command line option /{0} is not specified."; }
		}

		public static string CmdLineUnknownArgument
		{
			get { return "Unknown command line argument: /{0}."; }
		}

		public static string FeatureNotSupported
		{
			get { return "This feature is not supported."; }
		}

		public static string FileNameHasInvalidCharacters
		{
			get { return "The file name is not valid. A file name cannot contain any of the following characters: {0}"; }
		}

		public static string FileNotExists
		{
			get { return "The file '{0}' does not exist."; }
		}

		public static string InvalidFolderName
		{
			get { return "The folder name is not valid. A folder name cannot contain any of the following characters: {0}"; }
		}
	}

	public static class GlossaryRes
	{
		public static string CancelButton
		{
			get { return "Cancel"; }
		}

		public static string Design
		{
			get { return "Design"; }
		}

		public static string General
		{
			get { return "General"; }
		}

		public static string NoButton
		{
			get { return "No"; }
		}

		public static string Version
		{
			get { return "Version"; }
		}

		public static string YesButton
		{
			get { return "Yes"; }
		}
	}

	public static class ShellSR
	{
		public static string ViewStartPageCmdText
		{
			get { return "Start Page"; }
		}

		public static string ViewStartPageCmdTooltip
		{
			get { return "Show the Start Page"; }
		}

		public static string ConnectionCommandLineParameterDescription
		{
			get { return "The connection string of the database server."; }
		}

		public static string PasswordCommandLineParameterDescription
		{
			get { return "The password for the connection (put into the connection string)."; }
		}

		public static string CommandLineUsage
		{
			get { return "Usage: {0} /<argument> [/<option>:<value> ...]"; }
		}

		public static string CommandLineArguments
		{
			get { return "Arguments:"; }
		}

		public static string CommandLineOptions
		{
			get { return "Options:"; }
		}

		public static string CommandLineNoProviders
		{
			get { return "No command line arguments are available."; }
		}
	}

	public static class StringsRes
	{
		public static string DevartCopyrightFormat
		{
			get { return "Copyright © 1997-{0} Devart. All rights reserved."; }
		}
	}
}

namespace Devart.Shell.Common.Utils
{
	public static class MiscUtils
	{
		/// <summary>
		/// True when the process runs as 32-bit.
		/// </summary>
		public static bool IsX86Edition
		{
			get { return IntPtr.Size == 4; }
		}

		/// <summary>
		/// A bitmap from the first manifest resource of the assembly whose name ends with the given
		/// name (case ignored); null when there is none.
		/// </summary>
		public static Bitmap GetBitmap(Assembly assembly, string resourceName)
		{
			if (assembly == null || string.IsNullOrEmpty(resourceName))
			{
				return null;
			}
			foreach (string name in assembly.GetManifestResourceNames())
			{
				if (name.EndsWith(resourceName, StringComparison.OrdinalIgnoreCase))
				{
					using (Stream stream = assembly.GetManifestResourceStream(name))
					{
						if (stream != null)
						{
							return new Bitmap(new Bitmap(stream));
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Escapes a string for a single-quoted SQL literal: backslashes and quotes are doubled.
		/// </summary>
		public static string EscapeString(string value)
		{
			return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
		}
	}
}
