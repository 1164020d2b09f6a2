/*
 * Studio package for the product that extends the base package with its own commands, services,
 * command handlers and features, reports IsX86 as false and supplies its compare command group
 * name. When loading the last project, it reopens the first recent file that still exists and has
 * the supported extension.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.Shell.Studio;

namespace StudioIntegration
{
	[Guid("011FC400-086D-48E2-A9C1-C015EA7FD660")]
	[Module("011FC400-086D-48E2-A9C1-C015EA7FD660", true)]
	internal sealed class StudioPackage : StudioBase.StudioPackageBase
	{
		public StudioPackage(StudioInitParameters parameters)
			: base(parameters)
		{
		}

		public override bool IsX86
		{
			get { return false; }
		}

		protected override string CompareCommandGroup
		{
			get { return StringTable.Lookup.aJmUkwYbrL(17772); }
		}

		/// <summary>
		/// The base setup runs first; then an option is switched off only if its group supports it,
		/// the ServiceSetup and ProductSetup calls run in this order, and two buttons go onto the
		/// same bar, the second with BeginGroup.
		/// </summary>
		public override void InitializeCommands()
		{
			base.InitializeCommands();

			IOptionGroup optionGroup = ServiceManager.Options.GetOptionGroup(StringTable.Lookup.aJmUkwYbrL(5320));
			if (optionGroup.IsOptionSupported(StringTable.Lookup.aJmUkwYbrL(5334)))
			{
				optionGroup.SetValue(StringTable.Lookup.aJmUkwYbrL(5334), false);
			}

			ServiceSetup.Instance.gULMSniNdS();
			ServiceSetup.Instance.ovWMpnt3A1();
			ServiceSetup.Instance.pF6MctB4h5();
			ServiceSetup.Instance.LJtMlEbRrP();
			ProductSetup.Instance.aMuMI1tO5A();

			ICommandBarService commandBars = ServiceManager.CommandBars;
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.Lookup.aJmUkwYbrL(8602), StringTable.Lookup.aJmUkwYbrL(8602), StringTable.Lookup.aJmUkwYbrL(2354), 320, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.Lookup.aJmUkwYbrL(8602), StringTable.Lookup.aJmUkwYbrL(8602), StringTable.Lookup.aJmUkwYbrL(1148), 505, CommandBarItemFlags.BeginGroup);
		}

		/// <summary>
		/// This override and InitializeFeatures both call the base first, then hand the package or
		/// the container to a singleton registry.
		/// </summary>
		protected override void RegisterCommandHandlers()
		{
			base.RegisterCommandHandlers();
			CommandRegistry.Instance.wD1OuBvucw(this);
		}

		protected override void InitializeFeatures(IFeaturesContainer container)
		{
			base.InitializeFeatures(container);
			FeatureRegistry.Instance.glfOysYWHZ(container);
		}

		/// <summary>
		/// The extension match ignores case; a name with no extension yields an empty string and
		/// fails.
		/// </summary>
		internal static bool IsSupportedFile(string fileName)
		{
			return Path.GetExtension(fileName).Equals(StringTable.Lookup.aJmUkwYbrL(13112), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Recent files are scanned in list order and only the first that exists and passes
		/// IsSupportedFile is opened; a null list or no match opens nothing.
		/// </summary>
		protected override void LoadLastProject()
		{
			IRecentFilesService recentFilesService = ServiceManager.GetService<IRecentFilesService>();
			if (recentFilesService.RecentFiles != null)
			{
				for (int i = 0; i < recentFilesService.RecentFiles.Length; i++)
				{
					string fileName = recentFilesService.RecentFiles[i];
					if (File.Exists(fileName) && IsSupportedFile(fileName))
					{
						ServiceManager.UIShell.OpenEditor(fileName, null, Guid.Empty, null, null, null, true);
						return;
					}
				}
			}
		}
	}
}
