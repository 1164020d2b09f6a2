using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Actions;
using Devart.SytaTor;
using Documenter.Html;
using Documenter.Tests.Support;
using Xunit;
using Xunit.Abstractions;

namespace Documenter.Tests
{
	[Collection("Shell")]
	public class ProjectFileTests
	{
		private readonly ITestOutputHelper log;

		public ProjectFileTests(ITestOutputHelper log)
		{
			this.log = log;
		}

		[Fact]
		public void Explore()
		{
			using (var first = new SmallDatabase("doctest_proj_a"))
			using (var second = new SmallDatabase("doctest_proj_b"))
			using (var other = new SmallDatabase("doctest_proj_c"))
			{
				TestShell.Start();
				IDataConnection connection = SytaTorUtils.CreateConnection(Constants.MySqlProviderId, string.Empty, ShopDatabase.Server, "doctest-mariadb", ConnectionCreationOptions.Default);
				ServiceManager.GetService<IDataConnectionService>().Add(connection);
				var documents = (DocumentService)ServiceManager.Documents;
				IDocumentFactory factory = documents.GetFactories("ddoc").OfType<DocumenterFactoryRegistration.MySqlDocumentFactory>().Single();
				log.WriteLine("factory " + factory.GetType().FullName + " sc=" + (System.Threading.SynchronizationContext.Current?.GetType().Name ?? "null"));
				var document = (DocumenterDocument)DocumentActions.New(factory, "ddoc");
				log.WriteLine("sc after=" + (System.Threading.SynchronizationContext.Current?.GetType().Name ?? "null") + " file=" + document.FileName);
				document.Properties = new DocumentOptions(new[] { connection }, null);
				document.GetController().InitializeAsync(new[] { first.Name, second.Name });
				DateTime end = DateTime.Now.AddSeconds(60);
				while (DateTime.Now < end && (document.Model == null || document.GetController().IsProgressActive()))
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(50);
				}
				for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
				log.WriteLine("model=" + (document.Model != null) + " file=" + document.FileName);
				foreach (var kv in document.GetIncludeSelection()) log.WriteLine(kv.Key + "=" + kv.Value);
				string project = Path.Combine(TestShell.NewFolder(), "shop.ddoc");
				document.Save(project, 0, false);
				log.WriteLine(File.ReadAllText(project));
				string output = TestShell.NewFolder();
				var error = new StringWriter();
				var outw = new StringWriter();
				int code = TestShell.Start().RunCommandLine(new[] { "/document", "/projfile:" + project, "/outputfile:" + output }, outw, error);
				log.WriteLine("code " + code + "\n" + outw + "\n" + error);
				foreach (string f in Directory.GetFiles(output, "*", SearchOption.AllDirectories).Where(f => !f.Contains("/scripts/") && !f.Contains("/styles/"))) log.WriteLine(f);
				ServiceManager.Documents.CloseDocument(document, SaveOptions.NoSave);
			}
		}
	}
}
