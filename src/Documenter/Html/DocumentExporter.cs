/*
 * Turns a documentation document into output files. ExportAsync turns off the view's connections
 * and checks each database chosen for documentation. It then has the describer load their details
 * and calls GenerateDocumentAsync, which picks an HTML, PDF or Markdown generator from the
 * generation options and runs it. Connections are turned back on whatever the outcome.
 */
using Devart.SytaTor.Documenter.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.Repository;
using System.Threading.Tasks;
using Devart.SytaTor.Documenter;
using Devart.Shell;

namespace Documenter.Html
{
	internal class DocumentExporter
	{
		/// <summary>
		/// Container passed to every generator created in GetVisitor, and used to resolve
		/// DocModelUtils.
		/// </summary>
		private IIocContainer m_container;
		public DocumentExporter(IIocContainer container)
		{
			m_container = container;
		}

		async public Task GenerateDocumentAsync(DocModel docModel, GenerationOptions generationOptions, IProgress progress)
		{
			DocumentFormatBase visitor = GetVisitor(generationOptions);
			progress.CancellationToken.ThrowIfCancellationRequested();
			try
			{
				await visitor.GenerateAsync(docModel, progress);
			}
			finally
			{
				// Runs even when generation fails or is cancelled, so the progress display is
				// always reset and closed.
				progress.StartProgress(string.Empty);
				progress.FinishProgress();
			}
			// Checked again after generation because a generator may catch cancellation itself and
			// return normally; without this check Finish would still run for a cancelled run.
			progress.CancellationToken.ThrowIfCancellationRequested();
			visitor.Finish();
		}

		public async Task ExportAsync(DocumenterDocument document, DescriberController describer, IProgress progress)
		{
			try
			{
				document.GetView().SetConnectionsEnabled(false);
				IEnumerable<IDocModel> databases = DocModelUtils.GetDatabasesForDocumentation(document.Model);
				DocModelUtils utils = m_container.Resolve<DocModelUtils>();
				foreach (IDocModel model in databases)
				{
					string message;
					// The first invalid model stops the export with its validation message before
					// any describing starts.
					if (utils.IsValidDocModel(model, out message))
						continue;
					throw new Devart.Shell.MessageException(message);
				}

				await describer.DescribeAsync(databases.ToArray(), document.GetIncludeSelection(), progress);
				progress.CancellationToken.ThrowIfCancellationRequested();

				await GenerateDocumentAsync(document.Model, document.Properties.GenerationOptions, progress);
			}
			catch (OperationCanceledException error)
			{
				// Reports the cancellation through the progress before passing it on to the
				// caller.
				progress.SetMessage(error);
				throw;
			}
			finally
			{
				document.GetView().SetConnectionsEnabled(true);
			}
		}

		private DocumentFormatBase GetVisitor(GenerationOptions generationOptions)
		{
			switch (generationOptions.FileFormat)
			{
				case FileFormat.Html:
					return new HtmlDocumentationGenerator(m_container, generationOptions);
				case FileFormat.Pdf:
					return new PdfDocumentationGenerator(m_container, generationOptions);
				case FileFormat.Markdown:
					return new MarkdownGenerator(m_container, generationOptions);
				// Any other format value ends with an ArgumentException.
				default: throw new ArgumentException("Not supported", "format");
			}
		}
	}
}
