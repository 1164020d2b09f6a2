// Stand-in for the maker's Studio shell document base (Devart.Shell.Common.Document): the base
// class of editor documents and the views they show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Devart.Shell.Common.Document
{
	/// <summary>
	/// One view of a document (for example its designer), shown in the document window.
	/// </summary>
	public class DocumentView
	{
		public DocumentView(string name, string caption, string commandContext, string uiContext, int imageIndex)
		{
			Name = name;
			Caption = caption;
			CommandContext = commandContext;
			UIContext = uiContext;
			ImageIndex = imageIndex;
		}

		public string Name { get; }

		public string Caption { get; }

		public string CommandContext { get; }

		public string UIContext { get; }

		public int ImageIndex { get; }

		public Control Control { get; set; }

		public bool Visible { get; set; }
	}

	/// <summary>
	/// Base of the shell's documents: name, file, new and modified state, views, close and dispose.
	/// </summary>
	public abstract class Document : IDocument, IDisposable
	{
		/// <summary>
		/// The document's name as shown on its window.
		/// </summary>
		protected string name;

		private readonly List<DocumentView> views = new List<DocumentView>();

		protected Document(IHierarchy hierarchy, INode item, string storageName)
		{
			Hierarchy = hierarchy;
			Item = item;
			StorageName = storageName;
		}

		public IHierarchy Hierarchy { get; }

		public INode Item { get; }

		/// <summary>
		/// The view the document was opened with.
		/// </summary>
		public string StorageName { get; }

		public virtual string Name
		{
			get { return name; }
			set
			{
				name = value;
				Window?.OnDocumentStateChanged();
			}
		}

		public string FileName { get; set; }

		public string Moniker
		{
			get { return FileName ?? name; }
		}

		public bool IsNew { get; set; }

		public bool Modified { get; private set; }

		public bool Disposed { get; private set; }

		public bool IsDisposing { get; protected set; }

		public Guid EditorFactoryId { get; set; }

		public IDocumentWindow Window { get; set; }

		public IList<DocumentView> Views
		{
			get { return views; }
		}

		public virtual int ImageId
		{
			get { return -1; }
		}

		public virtual bool CanUndo
		{
			get { return false; }
		}

		public virtual bool CanRedo
		{
			get { return false; }
		}

		public void RegisterView(DocumentView view)
		{
			if (view != null && !views.Contains(view))
			{
				views.Add(view);
			}
		}

		public virtual void SetModified(bool modified)
		{
			if (Modified != modified)
			{
				Modified = modified;
				Window?.OnDocumentStateChanged();
			}
		}

		/// <summary>
		/// Adds the file filters the document saves to and sets the default one.
		/// </summary>
		public virtual void GetFormatList(IList formats, ref int defaultFormatIndex)
		{
		}

		public virtual void Save(string fileName, int formatIndex, bool saveCopy)
		{
			throw new NotSupportedException("The document cannot be saved.");
		}

		public virtual void Load(string fileName)
		{
			throw new NotSupportedException("The document cannot be loaded.");
		}

		/// <summary>
		/// Called when the document's window closes, before the document is disposed.
		/// </summary>
		public virtual void OnClose()
		{
		}

		public void Dispose()
		{
			if (!Disposed)
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (DocumentView view in views)
				{
					view.Control?.Dispose();
				}
			}
			Disposed = true;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
