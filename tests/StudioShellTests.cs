using System;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;
using Documenter.Html;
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
			// The option pair is written to options.xml before the shell reads its settings.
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
			// UpdateCommand refreshes Enabled before it is read.
			ServiceManager.Commands.UpdateCommand(command, null);
			Assert.False(command.Enabled);

			// A licence event with true is what enables the command.
			ServiceManager.Events.GetEvent<LicenseInfoEvent>().Publish(new LicenseInfoEventArgs(shell.ProductInfo, true));
			ServiceManager.Commands.UpdateCommand(command, null);
			Assert.True(command.Enabled);
		}

		[Fact]
		public void ConnectionAskedForAtStartIsOfferedToMySqlProjectsOnly()
		{
			ShellBase shell = TestShell.StartNew(null);
			WindowDriver.UseUiThread();
			shell.CreateMainWindow().Show();
			// The dialog is modal and blocks the start. It is answered from a timer that ticks in
			// its message loop, so the answer has to be set up first.
			IDisposable answer = WindowDriver.AnswerDialog("ConnectionDialog", dialog =>
			{
				TextBox[] boxes = WindowDriver.Descendants(dialog).OfType<TextBox>().ToArray();
				// The first text box takes the connection name and the second the connection
				// string, in the dialog's own order.
				boxes[0].Text = "Shop server";
				boxes[1].Text = ShopDatabase.Server;
				WindowDriver.Descendants(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
			});
			try
			{
				// The connection store of a new user is empty, so the start asks for a connection.
				shell.StartWithoutWindow();
				ServiceManager.Events.GetEvent<LicenseInfoEvent>().Publish(new LicenseInfoEventArgs(shell.ProductInfo, true));
				Assert.Equal(new[] { "Shop server" }, PickerRows("Documenter", "Documenter"));
				// The Oracle project is offered no connections because the only one in the store
				// is MySQL.
				Assert.Empty(PickerRows("NewOracleDocumentFactory", "Standard"));
			}
			finally
			{
				answer.Dispose();
			}
		}

		/// <summary>
		/// The connections the picker of a new project, made by the command, offers.
		/// </summary>
		private static string[] PickerRows(string commandName, string commandGroup)
		{
			string[] rows = null;
			IDisposable answer = WindowDriver.AnswerDialog("ConnectionPickerForm", picker =>
			{
				// Column 1 holds the connection name. Cancelling the picker leaves the new project
				// without a connection.
				rows = WindowDriver.Find<DataGridView>(picker).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value).ToArray();
				picker.DialogResult = DialogResult.Cancel;
			});
			try
			{
				ServiceManager.Commands.InvokeCommand(ServiceManager.Commands.FindCommand(commandName, commandGroup), null);
				var document = (DocumenterDocument)ServiceManager.Documents.ActiveDocument;
				// The picker shows from the message loop, so that loop has to run until the rows
				// have been read.
				WindowDriver.Pump(() => rows != null, "the connection picker");
				ServiceManager.Documents.CloseDocument(document, SaveOptions.NoSave);
				return rows;
			}
			finally
			{
				answer.Dispose();
			}
		}
	}
}
