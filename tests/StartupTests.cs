using System.IO;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Repository;
using Documenter.Tests.Support;
using Xunit;

namespace Documenter.Tests
{
	[Collection("Shell")]
	public class StartupTests
	{
		[Fact]
		public void StartedShellHoldsBothDocumenterModules()
		{
			TestShell.Start();
			foreach (System.Guid provider in new[] { Constants.MySqlProviderId, Constants.OracleProviderId })
			{
				IIocContainer container = ServiceManager.GetContainer(provider);
				// Each provider's container has to resolve both documenter services.
				Assert.NotNull(container.Resolve<DocModelDirector>(new TextCache(null)));
				Assert.NotNull(container.Resolve<IServerReaderProvider>("DocumenterReaderProvider"));
			}
		}

		[Fact]
		public void DocumentWithoutConnectionOrProjectEndsWithCode12()
		{
			var error = new StringWriter();
			// Giving /document alone must fail, and the error text must name both options the run
			// could use.
			int code = TestShell.Start().RunCommandLine(new[] { "/document" }, TextWriter.Null, error);
			Assert.Equal(12, code);
			Assert.Contains("connection", error.ToString());
			Assert.Contains("projfile", error.ToString());
		}
	}
}
