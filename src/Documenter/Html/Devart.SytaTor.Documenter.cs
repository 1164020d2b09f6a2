/*
 * Turns a documentation model either into one PDF file or into a folder of linked HTML pages, and
 * declares the event types that carry status, settings, refresh, selection and load notifications.
 * Both generators follow the same sequence in GenerateDocument. They check the output path and
 * copy the bundled "Html" resource folder. They register the cover page reference and size the
 * progress bar. They then write a page for each included server and its descendants through the
 * base WriteModel callback, and finish with a second pass through ProcessModel. The PDF generator
 * converts each written HTML page into a page of one shared Document as it goes, wiring internal
 * links and nested bookmarks through dictionaries keyed by reference URL, and saves the file at
 * the end. The HTML generator places pages in folders that follow their reference paths and adds a
 * framed tree-view entry page.
 */
namespace Documenter.Html
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using System.Threading.Tasks;
	using EvoPdf;
	using Devart.SytaTor.Documenter;
	using Devart.SytaTor.Documenter.Html;
	using Devart.SytaTor.Documenter.Model;
	using Devart.SytaTor.Documenter.ViewModel;
	using Devart.SytaTor.Repository;
	using Devart.SytaTor.Utils;
	using Devart.Shell;
	using Devart.Shell.Common.Utils;
	
	/// <summary>
	/// Provides the PDF document generation.
	/// </summary>
	internal class PdfDocumentationGenerator : DocumentGenerator2
	{
		/// <summary>
		/// Provides the PDF document generation.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		/// <param name="options">The options.</param>
		public PdfDocumentationGenerator(Devart.Shell.IIocContainer serviceProvider, GenerationOptions options)
		{
			this.options = options;
			this.container = serviceProvider;
			this.fileName = options.FileName;
			// A value of 100 means unscaled output; any other value makes the generator write and
			// attach scale.css.
			this.scalePercent = ((PdfExportOptions)options.FormatOptions).GetScalePercent();
			if (options.AppendTimestamp && !string.IsNullOrEmpty(this.fileName))
			{
				if (string.IsNullOrEmpty(options.FileName))
				{
					this.fileName = null;
					return;
				}
				
				// The timestamp goes between the name and the extension, so report.pdf becomes
				// report_yyyy-MM-dd_HH-mm-ss.pdf with the current local time; InvariantCulture
				// keeps the digits and separators independent of the user's culture.
				this.fileName = Path.Combine(Path.GetDirectoryName(options.FileName), string.Format("{0}{1}{2}", Path.GetFileNameWithoutExtension(options.FileName), DateTime.Now.ToString("_yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture), Path.GetExtension(options.FileName)));
			}
		}
		
		/// <summary>
		/// Opens the generated document if requested.
		/// </summary>
		/// <inheritdoc/>
		public override void Finish()
		{
			// The file exists only after a successful Save, so a cancelled or failed run opens
			// nothing.
			if (this.options.OpenAfterGeneration && File.Exists(this.fileName))
			{
				DocumentUtils2.OpenFile(this.fileName);
			}
		}
		
		/// <summary>
		/// Generates the documentation.
		/// </summary>
		/// <param name="model">The documentation model.</param>
		/// <param name="progress">The progress.</param>
		public override void GenerateDocument(IDocModel model, IProgress progress)
		{
			progress.StartProgress(Devart.SytaTor.DocumenterSR.Generating);
			try
			{
				GenerationModel coverPage = model.GetPropertyValue<GenerationModel>("CoverPage");
				this.imageProvider = this.container.Resolve<IHtmlImageProvider>();
				if (!FileUtils.IsFileOrFolderPathValid(this.fileName))
				{
					throw new DocumenterException(Devart.SytaTor.DocumenterSR.ErrorDocumentationPathInvalid);
				}
				
				try
				{
					// The temporary HTML folder sits beside the target PDF; a bare file name with
					// no directory falls back to the system temp folder.
					string installPath = Path.GetDirectoryName(this.fileName);
					if (string.IsNullOrEmpty(installPath))
					{
						installPath = FileUtils.GetTempFolderPath(true);
					}
					this.tempDirectory = Path.Combine(installPath, TempFolderName);
					if (!Directory.Exists(this.tempDirectory))
					{
						Directory.CreateDirectory(this.tempDirectory);
					}
					
					// Copying the bundled styles, scripts and images into the temporary folder
					// lets the generated pages resolve their relative resource references against
					// it; existing files are overwritten.
					DocumentUtils2.CopyDirectory(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Html"), this.tempDirectory, true);
					// A custom title image is copied into images so the cover page can refer to it
					// by file name alone, as WriteCoverPage does; the default logo is already in
					// the copied resources.
					if (coverPage.TitleImage != GenerationModel.ProjectLogoDefault && File.Exists(coverPage.TitleImage))
					{
						File.Copy(coverPage.TitleImage, Path.Combine(this.tempDirectory, "images", Path.GetFileName(coverPage.TitleImage)), true);
					}
					
					// The trial watermark image is written to images/Trial.png, where the page
					// templates can pick it up.
					if (Devart.Shell.ProductInfoExtensions.IsTrial(ServiceManager.Shell.ProductInfo))
					{
						using (Bitmap watermark = WatermarkImageGenerator.Generate(Color.Gray))
						{
							watermark.Save(Path.Combine(this.tempDirectory, "images", "Trial.png"));
						}
					}
				}
				catch (IOException innerEx)
				{
					// Any IO failure while preparing the folder is reported as an invalid
					// documentation path, with the original exception kept as inner exception.
					throw new DocumenterException(Devart.SytaTor.DocumenterSR.ErrorDocumentationPathInvalid, innerEx);
				}
				// This must run before any page is built, because GenerateModel and WriteCoverPage
				// link scale.css whenever the scale is not 100.
				this.WriteScaleStyle(this.tempDirectory);
				this.SetWriter(new ResourceReferenceResolver());
				
				// The reference writer resolves links against the temporary folder, given as an
				// absolute URI string.
				this.GetWriter().SetBasePath(new Uri(this.tempDirectory).ToString());
				// The root model and the cover page share startpage.html, so a link to either
				// lands on the cover page.
				this.GetWriter().RegisterReference(model, string.Format("startpage.html"));
				this.GetWriter().RegisterReference(coverPage, string.Format("startpage.html"));
				DocModelCollection servers = model.GetMemberValue<DocModelCollection>("Servers");
				progress.CurrentValue = 0;
				progress.StartValue = 0;
				this.CalculateProgressMax(servers, coverPage, progress);
				foreach (DocModel server in servers)
				{
					// Cancellation is checked between servers; the OperationCanceledException it
					// throws is caught below and reported rather than rethrown.
					progress.CancellationToken.ThrowIfCancellationRequested();
					if (server.Included)
					{
						this.WriteModel(server, coverPage, progress);
						
						// The server itself is written first, then VisitModels applies the same
						// callback to the server's descendants.
						DocumentUtils2.VisitModels(server, coverPage, progress, this.WriteModel);
					}
				}
				
				// footer.html is the page that AddPdfPage loads into the document-wide footer
				// template.
				var footerBuilder = new FooterBuilder();
				using (StreamWriter writer = File.CreateText(Path.Combine(this.tempDirectory, "footer.html")))
				{
					footerBuilder.Autor = coverPage.Author;
					footerBuilder.Copyright = coverPage.Copyright;
					footerBuilder.SetCreated(DateTime.Now.ToString(coverPage.CreatedDateFormat));
					
					footerBuilder.WritePage(writer, coverPage.Style, this.GetWriter());
				}
				
				if (coverPage.Included)
				{
					this.WriteCoverPage(coverPage);
				}
				
				// Second pass: the server collection, then each included server and its subtree,
				// go through the base ProcessModel in the same order as the write pass.
				this.ProcessModel(servers, coverPage, progress);
				foreach (DocModel server in servers)
				{
					progress.CancellationToken.ThrowIfCancellationRequested();
					if (server.Included)
					{
						this.ProcessModel(server, coverPage, progress);
						
						DocumentUtils2.VisitModels(server, coverPage, progress, this.ProcessModel);
					}
				}
				
				// Clearing the page and bookmark maps keeps stale entries out of a later run on
				// the same instance.
				this.pages.Clear();
				this.bookmarks.Clear();
				
				Directory.Delete(this.tempDirectory, true);
				
				this.document.Save(this.fileName);
				this.document.Close();
			}
			catch (PdfDocumentException ex)
			{
				// Errors from the PDF library are shown on the progress display, then wrapped so
				// callers see only DocumenterException.
				progress.SetMessage(ex);
				
				throw new DocumenterException(ex);
			}
			catch (DocumenterException ex)
			{
				progress.SetMessage(ex);
				
				throw;
			}
			catch (Exception ex)
			{
				// A cancelled run is reported and then returns normally, without saving the PDF;
				// the finally block still ends the progress display.
				if (ex is TaskCanceledException || ex is OperationCanceledException)
				{
					progress.SetMessage(ex);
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
		
		/// <summary>
		/// Saves the document model.
		/// </summary>
		/// <param name="docModel">The document model.</param>
		/// <param name="generationModel">The generation model.</param>
		/// <inheritdoc/>
		protected override void GenerateModel(DocModel docModel, GenerationModel generationModel)
		{
			// The HTML page is written to the temporary folder under the sanitized model name. The
			// writer is disposed before AddPdfPage runs, which reads that same file back, so the
			// content is flushed by the time it is converted.
			using (StreamWriter writer = this.CreatePageWriter(docModel, this.tempDirectory))
			{
				var htmlContentProvider = new ContentSectionBuilder(this.container);
				htmlContentProvider.SetImageProvider(this.imageProvider);
				htmlContentProvider.SetResources(this.GetWriter());
				htmlContentProvider.SetScriptBuilder(new WrappedSqlScriptBuilder(this.container, docModel));
				htmlContentProvider.Model = docModel;
				// Expandable sections, scripts, the page footer and page actions are all turned
				// off; the PDF footer comes from footer.html instead.
				htmlContentProvider.SetExpandable(false);
				htmlContentProvider.SetScriptEnabled(false);
				
				PageBuilder pageBuilder = new PageBuilder();
				pageBuilder.SetLinkResolver(this.GetWriter());
				pageBuilder.SetShowFooter(false);
				pageBuilder.Autor = generationModel.Author;
				pageBuilder.Copyright = generationModel.Copyright;
				pageBuilder.SetShowActions(false);
				pageBuilder.SetFooterText(DateTime.Now.ToString(generationModel.CreatedDateFormat));
				pageBuilder.Title = docModel.DisplayName;
				pageBuilder.TitleImage = this.imageProvider.GetImage(docModel.ObjectType);
				pageBuilder.EnableBreadcrumbs = generationModel.EnableBreadcrumbs;
				pageBuilder.Header = generationModel.Header;
				pageBuilder.SetBaseStyle(generationModel.Style);
				pageBuilder.SetDocModels(DocumentUtils2.GetAncestorChain(docModel));
				pageBuilder.SetContent(htmlContentProvider);
				
				// pdf.css is linked on every content page, and scale.css only when WriteScaleStyle
				// has produced it.
				pageBuilder.Styles.Add("Format/pdf.css");
				if (this.scalePercent != 100)
				{
					pageBuilder.Styles.Add("scale.css");
				}
				
				pageBuilder.Build(writer);
			}
			
			this.AddPdfPage(docModel);
		}
		
		private const string TempFolderName = ".temp";
		
		private IIocContainer container;
		private string tempDirectory;
		/// <summary>
		/// Set once the footer template has been added, so the template is created only for the
		/// first page.
		/// </summary>
		private bool footerAdded;
		private int scalePercent;
		private string fileName;
		private GenerationOptions options;
		private IHtmlImageProvider imageProvider;
		private Document document;
		/// <summary>
		/// Maps each model's reference URL to its PDF page, so later links to that URL can point
		/// straight at the page.
		/// </summary>
		private Dictionary<string, PdfPage> pages = new Dictionary<string, PdfPage>();
		/// <summary>
		/// Maps reference URLs to bookmarks so that a child model's bookmark can nest under its
		/// owner's bookmark.
		/// </summary>
		private Dictionary<string, Bookmark> bookmarks = new Dictionary<string, Bookmark>();
		/// <summary>
		/// Links found on a page whose target has not been rendered yet, keyed by target href and
		/// resolved in AddPdfPage when that page arrives.
		/// </summary>
		private Dictionary<string, List<InternalLinkElement>> pendingLinks = new Dictionary<string, List<InternalLinkElement>>();
		
		private delegate void PageGenerationAction(DocModel docModel, GenerationModel generationModel, IProgress progress);
		
		private void WriteScaleStyle(string target)
		{
			if (this.scalePercent == 100)
			{
				return;
			}
			
			try
			{
				using (StreamWriter writer = File.CreateText(Path.Combine(target, "styles", "scale.css")))
				{
					// The 14px base font is scaled linearly; for example, 120 percent gives 14 *
					// 120 / 100 = 16.8px. InvariantCulture keeps "." as the decimal separator that
					// CSS expects.
					float fontSize = 14f * this.scalePercent / 100f;
					writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "html, body {{ font-size: {0}px; }}", fontSize));
				}
			}
			catch
			{
			}
		}
		
		private void AddPdfPage(DocModel docModel)
		{
			const int defPageFooterHeight = 30;
			const int pageViewerWidth = 1100, pageViewerHeight = 768;
			
			bool isRoot = docModel is GenerationModel;
			// This must match the file name CreatePageWriter gave the page: the sanitized model
			// name plus ".html" in the temporary folder.
			string path = Path.Combine(this.tempDirectory, DocumentUtils2.SanitizeName(docModel.Name) + ".html");
			
			// The document is created lazily on the first page, and it opens with the outline
			// (bookmark) panel shown.
			if (this.document == null)
			{
				this.document = new Document();
				this.document.ViewerPreferences.PageMode = ViewerPageMode.UseOutlines;
				this.document.LicenseKey = "<EVOPDF_LICENSE_KEY>";
			}
			
			string url = this.GetWriter().GetReference(docModel);
			string ownerUrl = docModel.Owner == null ? string.Empty : this.GetWriter().GetReference(docModel.Owner);
			
			PdfExportOptions pdfFormatOptions = (PdfExportOptions)this.options.FormatOptions;
			// Page size, margins and orientation come from the PDF export options, with 20 points
			// taken off the bottom margin.
			var page = this.document.AddPage(new PdfPageSize(pdfFormatOptions.GetPageSize().Width, pdfFormatOptions.GetPageSize().Height), new Margins(pdfFormatOptions.GetMargins().Left, pdfFormatOptions.GetMargins().Right, pdfFormatOptions.GetMargins().Top, pdfFormatOptions.GetMargins().Bottom - 20f), pdfFormatOptions.IsLandscape() ? PdfPageOrientation.Landscape : PdfPageOrientation.Portrait);
			
			// The page is registered before its own links are processed, so a page linking to
			// itself resolves at once.
			this.pages[url] = page;
			
			// Earlier pages may have queued links to this URL; they are pointed at this page now
			// and the queue entry is dropped.
			if (this.pendingLinks.ContainsKey(url))
			{
				foreach (InternalLinkElement link in this.pendingLinks[url])
				{
					link.LinkDestination.DestPage = page;
				}
				
				this.pendingLinks.Remove(url);
			}
			
			Uri baseUrl = new Uri(this.tempDirectory, UriKind.Absolute);
			if (!this.footerAdded)
			{
				this.document.AddFooterTemplate(defPageFooterHeight);
				
				var footer = new HtmlToPdfElement(Path.Combine(this.tempDirectory, "footer.html"));
				footer.FitHeight = true;
				footer.HtmlViewerWidth = pageViewerWidth;
				this.document.Footer.AddElement(footer);
				
				this.footerAdded = true;
			}
			
			// The HTML is read from the file and converted with the temporary folder as base URL,
			// so relative styles and images resolve there.
			var htmlToPdfElement = new HtmlToPdfElement(0, 0, 0, 0, File.ReadAllText(path), baseUrl.ToString());
			htmlToPdfElement.HtmlViewerWidth = pageViewerWidth;
			htmlToPdfElement.ConversionDelay = 0;
			// Only the cover page (a GenerationModel) gets a fixed viewer height: 768 in landscape
			// or 1536 in portrait, minus the 30-unit footer, giving 738 or 1506.
			if (isRoot)
			{
				htmlToPdfElement.HtmlViewerHeight = pdfFormatOptions.IsLandscape() ? pageViewerHeight : pageViewerHeight * 2;
				htmlToPdfElement.HtmlViewerHeight -= defPageFooterHeight;
			}
			else
			{
				htmlToPdfElement.BottomSpacing = 10;
			}
			
			// Table rows are kept whole rather than split across page breaks, and automatic
			// bookmarks are off because the bookmark tree is built explicitly below.
			htmlToPdfElement.AvoidHtmlElementsBreakSelectors = new string[] { "tr" };
			htmlToPdfElement.PdfBookmarkOptions.AutoBookmarksEnabled = false;
			
			var destination = new ExplicitDestination(page);
			// A model becomes a top-level bookmark when it has no owner or its owner got no
			// bookmark; otherwise it nests under the owner's bookmark.
			if (string.IsNullOrEmpty(ownerUrl) || !this.bookmarks.ContainsKey(ownerUrl))
			{
				this.bookmarks[url] = this.document.AddBookmark(docModel.Name, destination);
			}
			else
			{
				this.bookmarks[url] = this.document.AddBookmark(docModel.Name, destination, this.bookmarks[ownerUrl]);
			}
			
			page.AddElement(htmlToPdfElement);
			
			// Element mappings are read after the element is added to the page. Each mapped
			// element becomes a clickable rectangle: only its first PDF rectangle is used, and the
			// link is placed on the page that rectangle lies on.
			foreach (HtmlElementMapping item in htmlToPdfElement.HtmlElementsMappingOptions.HtmlElementsMappingResult)
			{
				RectangleF rectangleF = item.PdfRectangles[0].Rectangle;
				var dest = new ExplicitDestination(page);
				var intLink = new InternalLinkElement(rectangleF, dest);
				
				// The href acts as a lookup key, so it has to use the same form as the references
				// GetReference returns.
				string href = item.HtmlElementAttributes["href"];
				if (this.pages.TryGetValue(href, out PdfPage linkedPage))
				{
					intLink.LinkDestination.DestPage = linkedPage;
				}
				else
				{
					// If the target page is not rendered yet, the link is queued under its href
					// and gets its destination when that page is added.
					List<InternalLinkElement> pendingForHref;
					if (this.pendingLinks.ContainsKey(href))
					{
						pendingForHref = this.pendingLinks[href];
					}
					else
					{
						pendingForHref = new List<InternalLinkElement>();
						this.pendingLinks.Add(href, pendingForHref);
					}
					
					pendingForHref.Add(intLink);
				}
				
				item.PdfRectangles[0].PdfPage.AddElement(intLink);
			}
		}
		
		/// <summary>
		/// Builds the cover from the generation model's title, description, image and author; only
		/// scale.css is added, not pdf.css. The page then goes through AddPdfPage, where being a
		/// GenerationModel gives it the fixed cover height.
		/// </summary>
		private void WriteCoverPage(GenerationModel generationModel)
		{
			using (StreamWriter writer = this.CreatePageWriter(generationModel, this.tempDirectory))
			{
				DocumentPageBuilder cover = new DocumentPageBuilder();
				
				cover.SetResources(this.GetWriter());
				cover.Title = generationModel.Title;
				cover.Description = generationModel.Description;
				cover.SetFooterShown(false);
				cover.TitleImage = Path.GetFileName(generationModel.TitleImage);
				cover.Header = generationModel.Header;
				cover.SetAuthor(generationModel.Author);
				cover.SetSubtitle(generationModel.Style);
				cover.Copyright = generationModel.Copyright;
				cover.CreatedDateFormat = generationModel.CreatedDateFormat;
				
				if (this.scalePercent != 100)
				{
					cover.Styles.Add("scale.css");
				}
				
				cover.Build(writer);
			}
			
			this.AddPdfPage(generationModel);
		}
		
		private StreamWriter CreatePageWriter(DocModel docModel, string target)
		{
			// Pages are written flat into the target folder, named after the sanitized model name.
			return File.CreateText(Path.Combine(target, DocumentUtils2.SanitizeName(docModel.Name) + ".html"));
		}
	}
	
	/// <summary>
	/// HTML Document generator.
	/// </summary>
	internal class HtmlDocumentationGenerator : DocumentGenerator2
	{
		/// <summary>
		/// HTML Document generator.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		/// <param name="options">The options.</param>
		public HtmlDocumentationGenerator(IIocContainer serviceProvider, GenerationOptions options)
		{
			this.options = options;
			this.container = serviceProvider;
			
			this.outputPath = options.FileName;
			if (options.AppendTimestamp && !string.IsNullOrEmpty(this.outputPath))
			{
				// The timestamp is appended to the output folder name, for example docs becomes
				// docs_yyyy-MM-dd_HH-mm-ss.
				this.outputPath = options.FileName + DateTime.Now.ToString("_yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);
			}
		}
		
		private FormatOptions formatOptions;
		
		/// <summary>
		/// Gets the format options.
		/// </summary>
		/// <returns>The format options.</returns>
		public FormatOptions GetProgressReporter()
		{
			return this.formatOptions;
		}
		
		/// <summary>
		/// Sets the format options.
		/// </summary>
		/// <param name="value">The format options.</param>
		public void SetProgressReporter(FormatOptions value)
		{
			this.formatOptions = value;
		}
		
		/// <summary>
		/// Opens the generated main page if requested.
		/// </summary>
		/// <inheritdoc/>
		public override void Finish()
		{
			// main.html is the framed entry page written by WriteTreeView.
			if (this.options.OpenAfterGeneration && Directory.Exists(this.outputPath))
			{
				DocumentUtils2.OpenFile(Path.Combine(this.outputPath, "main.html"));
			}
		}
		
		/// <summary>
		/// Generates the documentation.
		/// </summary>
		/// <param name="model">The documentation model.</param>
		/// <param name="progress">The progress.</param>
		public override void GenerateDocument(IDocModel model, IProgress progress)
		{
			progress.StartProgress(Devart.SytaTor.DocumenterSR.Generating);
			try
			{
				GenerationModel coverPage = model.GetPropertyValue<GenerationModel>("CoverPage");
				this.SetWriter(new ResourceReferenceResolver());
				this.imageProvider = this.container.Resolve<IHtmlImageProvider>();
				// Unlike the PDF generator, an empty path is rejected here, and a bare drive root
				// must exist (see IsOutputPathValid).
				if (!this.IsOutputPathValid(this.outputPath))
				{
					throw new DocumenterException(Devart.SytaTor.DocumenterSR.ErrorDocumentationPathInvalid);
				}
				
				try
				{
					if (!Directory.Exists(this.outputPath))
					{
						Directory.CreateDirectory(this.outputPath);
					}
					DocumentUtils2.CopyDirectory(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Html"), this.outputPath, true);
					if (coverPage.TitleImage != GenerationModel.ProjectLogoDefault && File.Exists(coverPage.TitleImage))
					{
						File.Copy(coverPage.TitleImage, Path.Combine(this.outputPath, "images", Path.GetFileName(coverPage.TitleImage)), true);
					}
				}
				catch (IOException innerEx)
				{
					throw new DocumenterException(Devart.SytaTor.DocumenterSR.ErrorDocumentationPathInvalid, innerEx);
				}
				
				if (ServiceManager.Shell.ProductInfo.IsTrial())
				{
					using (Bitmap watermark = WatermarkImageGenerator.Generate(Color.LightGray))
					{
						watermark.Save(Path.Combine(this.outputPath, "images", "Trial.png"));
					}
				}
				
				// Without an included cover page, startpage.html is never registered, and
				// main.html gets an empty data source.
				if (coverPage.Included)
				{
					this.GetWriter().RegisterReference(model, string.Format("startpage.html"));
					this.GetWriter().RegisterReference(coverPage, string.Format("startpage.html"));
				}
				
				DocModelCollection servers = model.GetMemberValue<DocModelCollection>("Servers");
				progress.CurrentValue = 0;
				progress.StartValue = 0;
				this.CalculateProgressMax(servers, coverPage, progress);
				// The server collection gets its own page before the servers themselves are
				// written.
				this.WriteModel(servers, coverPage, progress);
				
				foreach (DocModel server in servers)
				{
					progress.CancellationToken.ThrowIfCancellationRequested();
					if (server.Included)
					{
						this.WriteModel(server, coverPage, progress);
						
						DocumentUtils2.VisitModels(server, coverPage, progress, this.WriteModel);
					}
				}
				
				if (coverPage.Included)
				{
					this.WriteCoverPage(coverPage);
				}
				// The tree view and frame page are written after all content pages, so every
				// reference they link to is already registered.
				this.WriteTreeView(coverPage, servers);
				
				this.ProcessModel(servers, coverPage, progress);
				foreach (DocModel server in servers)
				{
					progress.CancellationToken.ThrowIfCancellationRequested();
					if (server.Included)
					{
						this.ProcessModel(server, coverPage, progress);
						
						DocumentUtils2.VisitModels(server, coverPage, progress, this.ProcessModel);
					}
				}
			}
			catch (DocumenterException ex)
			{
				progress.SetMessage(ex);
				
				throw;
			}
			catch (Exception ex)
			{
				if (ex is TaskCanceledException || ex is OperationCanceledException)
				{
					progress.SetMessage(ex);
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
		
		/// <summary>
		/// Saves the document model.
		/// </summary>
		/// <param name="docModel">The document model.</param>
		/// <param name="generationModel">The generation model.</param>
		/// <inheritdoc/>
		protected override void GenerateModel(DocModel docModel, GenerationModel generationModel)
		{
			// The base path is cleared so the reference used for the file location is relative to
			// the output root. It is then set to the page's climb-back path, so links on the page
			// resolve from the page's own folder.
			this.GetWriter().SetBasePath(string.Empty);
			using (StreamWriter writer = this.CreatePageWriter(docModel, this.outputPath))
			{
				this.GetWriter().SetBasePath(this.GetRelativeBasePath(docModel));
				var htmlContentProvider = new ContentSectionBuilder(this.container);
				htmlContentProvider.SetImageProvider(this.imageProvider);
				htmlContentProvider.SetResources(this.GetWriter());
				htmlContentProvider.SetScriptBuilder(new SqlScriptBuilder(this.container, docModel));
				htmlContentProvider.Model = docModel;
				// The HTML output keeps scripts enabled, unlike the PDF output.
				htmlContentProvider.SetScriptEnabled(true);
				
				var pageBuilder = new PageBuilder();
				pageBuilder.SetLinkResolver(this.GetWriter());
				pageBuilder.Autor = generationModel.Author;
				pageBuilder.Copyright = generationModel.Copyright;
				pageBuilder.SetFooterText(DateTime.Now.ToString(generationModel.CreatedDateFormat));
				pageBuilder.Title = docModel.DisplayName;
				pageBuilder.TitleImage = this.imageProvider.GetImage(docModel.ObjectType);
				pageBuilder.EnableBreadcrumbs = generationModel.EnableBreadcrumbs;
				pageBuilder.Header = generationModel.Header;
				pageBuilder.SetBaseStyle(generationModel.Style);
				pageBuilder.SetDocModels(DocumentUtils2.GetAncestorChain(docModel));
				pageBuilder.SetContent(htmlContentProvider);
				pageBuilder.Build(writer);
			}
		}
		
		private void WriteTreeView(GenerationModel generationModel, DocModelCollection docModelCollection)
		{
			using (StreamWriter writer = File.CreateText(Path.Combine(this.outputPath, "treeview.html")))
			{
				var treeview = new TreeViewPageBuilder();
				treeview.SetGenerationModel(generationModel);
				treeview.Servers = docModelCollection;
				treeview.SetOutputDirectory(this.outputPath);
				// The tree links open in the frame named DATA, which matches DataFrameName on
				// main.html, so clicking a node loads the page beside the tree.
				treeview.SetLinkTarget("DATA");
				treeview.SetResourceResolver(this.GetWriter());
				treeview.SetMainStyleName(generationModel.Style);
				treeview.SetImageProvider(this.imageProvider);
				treeview.Build(writer);
			}
			
			using (StreamWriter writer = File.CreateText(Path.Combine(this.outputPath, "main.html")))
			{
				var mainpage = new ContainerPageTemplate();
				mainpage.Title = generationModel.Title;
				// The right-hand frame starts on the cover page when it is included, and otherwise
				// starts empty.
				mainpage.DataSource = generationModel.Included ? this.GetWriter().GetReference(generationModel) : string.Empty;
				mainpage.DataFrameName = "DATA";
				mainpage.TreeSource = "treeview.html";
				
				mainpage.Build(writer);
			}
		}
		
		private void WriteCoverPage(GenerationModel generationModel)
		{
			// The cover page sits at the output root, so resources are referenced with no relative
			// prefix.
			this.GetWriter().SetBasePath(string.Empty);
			using (StreamWriter writer = this.CreatePageWriter(generationModel, this.outputPath))
			{
				DocumentPageBuilder cover = new DocumentPageBuilder();
				
				cover.SetResources(this.GetWriter());
				cover.Title = generationModel.Title;
				cover.Description = generationModel.Description;
				cover.TitleImage = Path.GetFileName(generationModel.TitleImage);
				cover.Header = generationModel.Header;
				cover.SetAuthor(generationModel.Author);
				cover.SetSubtitle(generationModel.Style);
				cover.Copyright = generationModel.Copyright;
				cover.CreatedDateFormat = generationModel.CreatedDateFormat;
				
				cover.Build(writer);
			}
		}
		
		private string GetRelativeBasePath(DocModel docModel)
		{
			// A model that is a collection, or that owns a collection member, gets its page inside
			// its own folder, which needs one extra ".." step.
			bool hasSubnode = docModel is DocModelCollection || docModel.Members.Any(m => m.Value is DocModelCollection);
			IDocModel owner = docModel.Owner;
			
			var pathBuilder = new StringBuilder(10);
			
			// One ".." is added per owner level until an owner with ObjectType "Root" is reached.
			// For example, with owner chain server then Root, this gives ".."; if the model also
			// has a collection member, it gives "../..".
			while (owner.ObjectType != "Root")
			{
				if (pathBuilder.Length > 0)
				{
					pathBuilder.Append("/");
				}
				
				pathBuilder.Append("..");
				
				owner = owner.Owner;
			}
			
			if (hasSubnode)
			{
				if (pathBuilder.Length > 0)
				{
					pathBuilder.Append("/");
				}
				
				pathBuilder.Append("..");
			}
			
			return pathBuilder.ToString();
		}
		
		private StreamWriter CreatePageWriter(DocModel docModel, string target)
		{
			// The reference is split on the directory separator. Every part except the last
			// becomes a nested folder created under target, and the last part is the file name;
			// for "a/b/c.html" with "/" as separator, the folders a and a/b are created and c.html
			// is opened.
			var parts = this.GetWriter().GetReference(docModel).Split(Path.DirectorySeparatorChar);
			string outputDirectory = target;
			
			for (int i = 0; i < parts.Length - 1; i++)
			{
				string folder = parts[i];
				outputDirectory = Path.Combine(outputDirectory, folder);
				
				if (!Directory.Exists(outputDirectory))
				{
					Directory.CreateDirectory(outputDirectory);
				}
			}
			
			return File.CreateText(Path.Combine(outputDirectory, parts[parts.Length - 1]));
		}
		
		private IIocContainer container;
		private GenerationOptions options;
		private IHtmlImageProvider imageProvider;
		private string outputPath;
		
		private bool IsOutputPathValid(string path)
		{
			// Null, empty, or paths that FileUtils rejects fail at once.
			if (string.IsNullOrEmpty(path) || !FileUtils.IsFileOrFolderPathValid(path))
			{
				return false;
			}

			string root = Path.GetPathRoot(path);
			// A bare root such as a drive letter passes only if a drive with exactly that name is
			// present on the machine; any other path passes.
			if (root == path)
			{
				foreach (DriveInfo drive in DriveInfo.GetDrives())
				{
					if (drive.Name == root)
					{
						return true;
					}
				}
				
				return false;
			}
			
			return true;
		}
	}

	/// <summary>
	/// The status message event.
	/// </summary>
	internal class StatusMessageEvent : Devart.Shell.CompositePresentationEvent<string>
	{
	}
	
	/// <summary>
	/// The settings change event.
	/// </summary>
	internal class SettingsChangedEvent : Devart.Shell.CompositePresentationEvent<object>
	{
	}

	/// <summary>
	/// The refresh request event.
	/// </summary>
	internal class RefreshRequestedEvent : Devart.Shell.CompositePresentationEvent<object>
	{
	}
	
	/// <summary>
	/// The object selection event.
	/// </summary>
	internal class ObjectSelectedEvent : Devart.Shell.CompositePresentationEvent<ObjectViewModel> {}
	
	/// <summary>
	/// The tree nodes loaded event.
	/// </summary>
	internal class TreeNodesLoadedEvent: Devart.Shell.CompositePresentationEvent<IEnumerable<TreeNodeViewModel>> {}
	
	/// <summary>
	/// The tree node selection event.
	/// </summary>
	internal class TreeNodeSelectedEvent: Devart.Shell.CompositePresentationEvent<TreeNodeViewModel> {}

	/// <summary>
	/// The model loaded event.
	/// </summary>
	internal class ModelLoadedEvent : Devart.Shell.CompositePresentationEvent<DocumenterDocument>
	{
	}
}
