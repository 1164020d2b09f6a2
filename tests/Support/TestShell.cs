using System;
using System.IO;
using Devart.Shell;
using Devart.Shell.Studio;
using Xunit;

namespace Documenter.Tests.Support
{
	/// <summary>
	/// Creates the Studio shell as Startup does once the licence check has passed, without a window,
	/// with its settings in a temporary folder. The shell is process-wide, so the tests that use it
	/// run one at a time.
	/// </summary>
	public static class TestShell
	{
		private static ShellBase shell;

		public static string UserDirectory { get; private set; }

		public static ShellBase Start()
		{
			if (shell == null)
			{
				StartNew(null);
			}
			return shell;
		}

		/// <summary>
		/// Starts a new shell whose settings hold the given Shell options (name, value pairs).
		/// </summary>
		public static ShellBase StartNew(params string[] shellOptions)
		{
			UserDirectory = Path.Combine(Path.GetTempPath(), "documenter-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(UserDirectory);
			if (shellOptions != null)
			{
				var options = new System.Text.StringBuilder("<options><group name=\"Shell\">");
				for (int i = 0; i < shellOptions.Length; i += 2)
				{
					options.AppendFormat("<option name=\"{0}\">{1}</option>", shellOptions[i], shellOptions[i + 1]);
				}
				File.WriteAllText(Path.Combine(UserDirectory, "options.xml"), options.Append("</group></options>").ToString());
			}
			var parameters = new StudioInitParameters(new global::Documenter.DocumenterProductInfo());
			parameters.MainFormCaption = parameters.ApplicationName;
			parameters.UI.MenuFileNew = false;
			parameters.UserDirectory = UserDirectory;
			shell = new App.Studio.MainShell(parameters);
			shell.Initialize();
			return shell;
		}

		public static string NewFolder()
		{
			string path = Path.Combine(Path.GetTempPath(), "documenter-out-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}
	}

	[CollectionDefinition("Shell", DisableParallelization = true)]
	public class ShellCollection
	{
	}
}
