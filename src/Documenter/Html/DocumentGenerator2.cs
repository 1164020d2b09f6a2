/*
 * Abstract base for generators that write one page per documentation model. Subclasses supply
 * GenerateDocument, GenerateModel and Finish. The base runs generation on a background task, sizes
 * the progress bar, and registers each model's relative .html path with the
 * ResourceReferenceResolver that a subclass sets through SetWriter.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Repository;

namespace Documenter.Html
{
	internal abstract class DocumentGenerator2 : DocumentFormatBase
	{
		private ResourceReferenceResolver m_writer;
		public abstract void GenerateDocument(IDocModel documenterModel, IProgress progress);
		public abstract void Finish();
		protected abstract void GenerateModel(DocModel docModel, GenerationModel generationModel);

		protected ResourceReferenceResolver GetWriter()
		{
			return m_writer;
		}

		protected void SetWriter(ResourceReferenceResolver writer)
		{
			m_writer = writer;
		}

		public Task GenerateAsync(IDocModel documenterModel, IProgress progress)
		{
			// StartNew runs GenerateDocument on a thread-pool thread, so the caller's await does
			// not block while pages are written.
			return Task.Factory.StartNew(() => GenerateDocument(documenterModel, progress));
		}

		protected void ProcessModel(DocModel docModel, GenerationModel generationModel, IProgress progress)
		{
			progress.CurrentValue++;
			progress.SetMessage(string.Format(DocumenterSR.GenerationProgress, docModel.DisplayName));
			GenerateModel(docModel, generationModel);
		}

		protected void CalculateProgressMax(IEnumerable<IDocModel> documenterModels, GenerationModel generationModel, IProgress progress)
		{
			// Total steps: one for the cover page when it is included, one per included top-level
			// model, and one for each model that VisitModels reaches below it.
			progress.MaxValue = 0;
			if (generationModel.Included)
			{
				++progress.MaxValue;
			}
			var childCount = 0;
			foreach (DocModel model in documenterModels)
			{
				if (!model.Included) continue;
				childCount++;
				if (childCount > 0)
				{
					progress.MaxValue++;
				}
				DocumentUtils2.VisitModels(model, generationModel, progress, CountModel);
			}
		}

		protected void CountModel(DocModel docModel, GenerationModel generationModel, IProgress progress)
		{
			progress.MaxValue++;
		}

		protected void WriteModel(DocModel docModel, GenerationModel generationModel, IProgress progress)
		{
			// Needs SetWriter to have been called first, because the writer field starts out null.
			GetWriter().RegisterReference(docModel, BuildHref(docModel));
		}

		private string BuildHref(DocModel docModel)
		{
			// A model with child collections gets its own folder, so its page sits next to its
			// children's folders.
			bool hasChildren = docModel is DocModelCollection || docModel.Members.Any(m => m.Value is DocModelCollection);
			StringBuilder sb = new StringBuilder(20);
			if (hasChildren)
				sb.Append(DocumentUtils2.SanitizeName(docModel.Name) + Path.DirectorySeparatorChar);
			// Walks up through the owners to the model whose ObjectType is "Root", putting each
			// sanitized name in front. Example on Windows: Orders has children and is owned by
			// dbo, which is owned by db1, which is owned by Root; this gives
			// db1\dbo\Orders\Orders.html. Without children it gives db1\dbo\Orders.html.
			for (IDocModel parent = docModel.Owner; parent.ObjectType != "Root"; parent = parent.Owner)
				sb.Insert(0, DocumentUtils2.SanitizeName(parent.Name) + Path.DirectorySeparatorChar);
			sb.Append(DocumentUtils2.SanitizeName(docModel.Name) + ".html");
			return sb.ToString();
		}
	}
}
