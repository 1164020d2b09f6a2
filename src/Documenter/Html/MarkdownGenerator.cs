/*
 * Writes the documentation as a folder of Markdown files. GenerateDocument checks and creates the
 * output folder, prepares images, then makes two passes over the same model tree. The first pass
 * registers a relative .md path for each included model in a PageRegistry. The second pass writes
 * the pages, so links can point to pages that are written later. The cover page, when included, is
 * registered as startpage.md and written between the passes, and Finish opens the folder on
 * request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.Markdown;
using Devart.SytaTor.Repository;
using Devart.Shell;
using Devart.SytaTor.Documenter.Model;

namespace Documenter.Html
{
	class MarkdownGenerator : DocumentFormatBase
	{
		private IIocContainer m_container;
		private GenerationOptions m_generationOptions;
		private ImageCopier m_imageProvider;
		private TemplateSettings m_template;
		private string m_directoryName;
		private PageRegistry m_linkManager;

		public MarkdownGenerator(IIocContainer container, GenerationOptions generationOptions)
		{
			m_generationOptions = generationOptions;
			m_container = container;
			// Output root. With AppendTimestamp a local-time suffix in the form
			// _yyyy-MM-dd_HH-mm-ss is added, unless the file name is empty.
			m_directoryName = generationOptions.FileName;
			if (generationOptions.AppendTimestamp && !String.IsNullOrEmpty(m_directoryName))
				m_directoryName = generationOptions.FileName + DateTime.Now.ToString("_yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);
		}

		public TemplateSettings GetTemplate()
		{
			return m_template;
		}

		public void SetTemplate(TemplateSettings template)
		{
			m_template = template;
		}

		public void Finish()
		{
			// Does nothing when the folder was never created, for example when the path check
			// failed.
			if (m_generationOptions.OpenAfterGeneration && Directory.Exists(m_directoryName))
				SytaTorUtils.ShellOpenDirectory(m_directoryName,
					new List<string>() { Path.Combine(m_directoryName, "startpage.md") });
		}

		public Task GenerateAsync(IDocModel documenterModel, IProgress progress)
		{
			return Task.Factory.StartNew(() => GenerateDocument(documenterModel, progress));
		}

		public void GenerateDocument(IDocModel documenterModel, IProgress progress)
		{
			progress.StartProgress(DocumenterSR.Generating);

			try
			{
				// Checked before anything is created on disk; an invalid path ends the run with a
				// DocumenterException.
				if (!IsPathValid(m_directoryName))
					throw new DocumenterException(DocumenterSR.ErrorDocumentationPathInvalid);

				GenerationModel generationModel = documenterModel.GetPropertyValue<GenerationModel>("CoverPage");

				m_linkManager = new PageRegistry();
				m_imageProvider = new ImageCopier(m_container.Resolve<IHtmlImageProvider>());

				try
				{

					if (!Directory.Exists(m_directoryName))
						Directory.CreateDirectory(m_directoryName);

					m_imageProvider.PrepareImageDirectory(m_directoryName, generationModel.TitleImage);
				}
				catch (IOException error)
				{
					throw new DocumenterException(DocumenterSR.ErrorDocumentationPathInvalid, error);
				}

				if (generationModel.Included)
				{
					// Both the document model and the cover-page model map to startpage.md, so a
					// link to either one leads to the cover page. The format call has no
					// placeholders and returns the name unchanged.
					m_linkManager.RegisterPage(documenterModel, string.Format("startpage.md", new object[] { }));

					m_linkManager.RegisterPage(generationModel, string.Format("startpage.md", new object[] { }));
				}

				//for content page
				DocModelCollection serverRoot = documenterModel.GetMemberValue<DocModelCollection>("Servers");

				progress.CurrentValue = 0;
				progress.StartValue = 0;

				// The maximum counts only the models that VisitModels reaches below each included
				// server.
				CalculateGenerationParams(serverRoot, generationModel, progress);

				// First pass: the server collection, each included server and everything below it
				// are registered before any page is written, since CreateWriter looks up every
				// file path in the registry.
				ProcessServerCollection(serverRoot, generationModel, progress);
				foreach (DocModel model in serverRoot)
				{
					progress.CancellationToken.ThrowIfCancellationRequested();

					if (!model.Included)
						continue;

					ProcessServerCollection(model, generationModel, progress);
					DocumentUtils2.VisitModels(model, generationModel, progress, ProcessServerCollection);
				}

				//GENERATE INDEX PAGE
				if (generationModel.Included)
				{
					GenerateIndex(generationModel);
				}

				// Second pass, in the same order as the first, writing one file per model.
				StartGeneratingContent(serverRoot, generationModel, progress);
				foreach (DocModel model in serverRoot)
				{
					progress.CancellationToken.ThrowIfCancellationRequested();
					if (!model.Included)
						continue;
					StartGeneratingContent(model, generationModel, progress);
					DocumentUtils2.VisitModels(model, generationModel, progress, StartGeneratingContent);
				}
			}
			catch (DocumenterException error)
			{
				progress.SetMessage(error);
				throw;
			}
			catch (Exception error)
			{
				// Cancellation is reported and then swallowed, so the method returns normally.
				// Other exceptions propagate, and a DocumenterException is reported first.
				if (error is TaskCanceledException || error is OperationCanceledException)
				{
					progress.SetMessage(error);
				}
				else
				{
					throw;
				}
			}
			finally
			{
				progress.FinishProgress();
			}
		}

		private void CalculateGenerationParams(IEnumerable<IDocModel> documenterModels, GenerationModel generationModel, IProgress progress)
		{
			progress.MaxValue = 0;

			foreach (DocModel model in documenterModels)
			{
				if (!model.Included)
					continue;

				DocumentUtils2.VisitModels(model, generationModel, progress, CalculateDocumentParams);
			}
		}

		private void ProcessServerCollection(DocModel docModel, GenerationModel generationModel, IProgress progress)
		{
			m_linkManager.RegisterPage(docModel, BuildHref(docModel));
		}

		private string BuildHref(DocModel docModel)
		{
			// Same scheme as the HTML path, but with '/' as separator and a .md extension. For
			// example, Orders with children under dbo and db1 gives db1/dbo/Orders/Orders.md.
			// CreateWriter splits on this same character, so the two must match.
			bool hasChildren = docModel is DocModelCollection || docModel.Members.Any(m => m.Value is DocModelCollection);
			StringBuilder sb = new StringBuilder(20);
			if (hasChildren)
				sb.Append(DocumentUtils2.SanitizeName(docModel.Name) + Path.AltDirectorySeparatorChar);
			for (IDocModel parent = docModel.Owner; parent.ObjectType != "Root"; parent = parent.Owner)
				sb.Insert(0, DocumentUtils2.SanitizeName(parent.Name) + Path.AltDirectorySeparatorChar);
			sb.Append(DocumentUtils2.SanitizeName(docModel.Name) + ".md");
			return sb.ToString();
		}

		private void CalculateDocumentParams(DocModel docModel, GenerationModel generationModel, IProgress progress)
		{
			progress.MaxValue++;
		}

		private void StartGeneratingContent(DocModel docModel, GenerationModel generationModel, IProgress progress)
		{
			progress.CurrentValue++;
			progress.SetMessage(string.Format(DocumenterSR.GenerationProgress, docModel.DisplayName));
			Document(docModel, generationModel);
		}

		private void Document(DocModel docModel, GenerationModel generationModel)
		{
			// The writer is disposed at the end of the block, which flushes the page to disk even
			// when building fails.
			using (var writer = CreateWriter(docModel, m_directoryName))
			{
				#region build body

				MarkdownPage body = new MarkdownPage(m_container);
				body.SetImageProvider(m_imageProvider);
				body.SetLinkManager(m_linkManager);
				body.Model = docModel;
				// Marks this model as the current page in the registry before the layout is built
				// with it.
				m_linkManager.SetCurrentPage(docModel);
				#endregion

				#region build layout

				MarkdownDocument layout = new MarkdownDocument();
				layout.pfE(Devart.Shell.ServiceManager.Shell.ProductInfo.IsTrial());
				if (layout.DfC())
					layout.Dfw(new TrialBanner());

				layout.Title = docModel.DisplayName;
				layout.TitleImage = m_imageProvider.GetImage(docModel.ObjectType);
				layout.EnableBreadcrumbs = generationModel.EnableBreadcrumbs;
				layout.Header = generationModel.Header;
				// The breadcrumb chain runs from the top ancestor down to this model.
				layout.SetBreadcrumbChain(DocumentUtils2.GetAncestorChain(docModel));

				layout.SetLinkManager(m_linkManager);

				layout.SetBody(body);

				layout.SetFooter(new FooterTemplate
				{
					Author = generationModel.Author,
					Copyright = generationModel.Copyright,
					CreatedDate = DateTime.Now.ToString(generationModel.CreatedDateFormat)
				});
				#endregion

				layout.Build(writer);
			}
		}
		private void GenerateIndex(GenerationModel generationModel)
		{
			using (var writer = CreateWriter(generationModel, m_directoryName))
			{
				CoverPageBuilder index = new CoverPageBuilder();
				index.Sj6(Devart.Shell.ServiceManager.Shell.ProductInfo.IsTrial());
				if (index.jjx())
					index.Sj2(new TrialBanner());
				index.Title = generationModel.Title;
				index.Description = generationModel.Description;
				// Only the file name from the title image path goes on the cover page.
				index.TitleImage = Path.GetFileName(generationModel.TitleImage);
				index.Header = generationModel.Header;

				FooterTemplate footer = new FooterTemplate();
				footer.Author = generationModel.Author;
				footer.Copyright = generationModel.Copyright;
				footer.CreatedDate = DateTime.Now.ToString(generationModel.CreatedDateFormat);
				index.SetFooter(footer);

				index.SetLinkManager(m_linkManager);
				index.Build(writer);
			}
		}

		private StreamWriter CreateWriter(DocModel docModel, string directoryName)
		{
			// Splits the registered URL on '/'. Every segment except the last becomes a nested
			// folder under the output root, created when missing, and the last segment is the file
			// name. File.CreateText overwrites any existing file.
			string path = m_linkManager.GetUrl(docModel, false);
			string[] paths = path.Split(new char[] { Path.AltDirectorySeparatorChar });
			string dirPath = directoryName;
			for (int i = 0; i < paths.Length - 1; i++)
			{
				string segmentDir = paths[i];
				dirPath = Path.Combine(dirPath, segmentDir);
				if (!Directory.Exists(dirPath))
					Directory.CreateDirectory(dirPath);
			}
			return File.CreateText(Path.Combine(dirPath, paths[paths.Length - 1]));
		}
		/// <summary>
		/// Check for valid path
		/// </summary>
		/// <param name="path">path</param>
		private bool IsPathValid(string path)
		{
			// A path is accepted only when it is non-empty, passes the shared path check, and
			// IsRoot returns true.
			return !String.IsNullOrEmpty(path) && Devart.Shell.Common.Utils.FileUtils.IsFileOrFolderPathValid(path) && IsRoot(path);
		}

		private bool IsRoot(string path)
		{
			// Any path that differs from its own root passes, such as C:\docs with root C:\. A
			// bare root such as C:\ passes only when a drive with exactly that name exists.
			var root = Path.GetPathRoot(path);
			if (root != path)
				return true;
			foreach (var drive in System.IO.DriveInfo.GetDrives())
			{
				if (drive.Name != root) continue;
				return true;
			}
			return false;
		}
	}
}
