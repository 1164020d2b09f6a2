using Devart.Shell;
using Documenter.Tests.Support;
using Xunit;

namespace Documenter.Tests
{
	[Collection("Shell")]
	public class StudioShellTests : System.IDisposable
	{
		/// <summary>
		/// The other tests get a shell as the program has it after its check, not the started,
		/// unlicensed one these tests leave.
		/// </summary>
		public void Dispose()
		{
			TestShell.StartNew(null);
		}

		[Theory]
		[InlineData("StartPage", true)]
		[InlineData("None", false)]
		public void StartupActionFromTheOptionsShowsOrHidesTheStartPage(string action, bool shown)
		{
			TestShell.StartNew("StartupAction", action).StartWithoutWindow();
			var startPage = (IStudioToolWindow)ServiceManager.Windows.FindToolWindow(ShellToolWindows.StartPage);
			Assert.Equal(shown, startPage.Visibility != WindowVisibility.Hidden);
		}

		[Fact]
		public void CommandsStayDisabledUntilTheProductIsLicensed()
		{
			ShellBase shell = TestShell.StartNew(null);
			shell.StartWithoutWindow();
			ICommand command = ServiceManager.Commands.FindCommand("Documenter", "Documenter");
			ServiceManager.Commands.UpdateCommand(command, null);
			Assert.False(command.Enabled);

			ServiceManager.Events.GetEvent<LicenseInfoEvent>().Publish(new LicenseInfoEventArgs(shell.ProductInfo, true));
			ServiceManager.Commands.UpdateCommand(command, null);
			Assert.True(command.Enabled);
		}
	}
}
