// Stand-in for the maker's Studio shell documents and windows (Devart.Shell): document factories
// found by attribute, open documents, document windows, tool windows, saving and closing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Devart.Shell.Common.Document;

namespace Devart.Shell
{
	public interface IPropertyProvider
	{
		bool IsPropertySupported(string propertyName);
	}

	/// <summary>
	/// The data a document factory hands to a new document: the provider it belongs to.
	/// </summary>
	public class BaseDocData : IPropertyProvider
	{
		public Guid Provider { get; set; }

		public bool IsPropertySupported(string propertyName)
		{
			return propertyName == "Provider";
		}
	}

	/// <summary>
	/// A tree (a project) a document may belong to.
	/// </summary>
	public interface IHierarchy
	{
		string Name { get; }
	}

	/// <summary>
	/// An item of a hierarchy.
	/// </summary>
	public interface INode
	{
		string Name { get; }
	}

	public interface IWindow
	{
		string Caption { get; }

		bool Visible { get; }

		void Activate();
	}

	public enum WindowVisibility
	{
		Visible,
		Hidden,
		AutoHide,
	}

	public interface IToolWindow : IWindow
	{
		Guid Id { get; }

		string Name { get; }

		bool Tabbed { get; set; }

		bool AutoHides { get; }

		void ShowNoActivate();

		void Hide();
	}

	public interface IStudioToolWindow : IToolWindow
	{
		WindowVisibility Visibility { get; set; }
	}

	public interface IDocumentWindow : IWindow
	{
		IDocument Document { get; }

		/// <summary>
		/// Tells the window that the document's name or modified state changed.
		/// </summary>
		void OnDocumentStateChanged();

		void Close();
	}

	public interface IDocument
	{
		string Name { get; }

		string FileName { get; }

		string Moniker { get; }

		bool IsNew { get; }

		bool Modified { get; }

		int ImageId { get; }

		IDocumentWindow Window { get; set; }

		IList<DocumentView> Views { get; }

		void Load(string fileName);

		void OnClose();
	}

	public interface IPersistFileFormat
	{
		/// <summary>
		/// Adds the file filters ("text|*.ext") the document saves to, and sets the default index.
		/// </summary>
		void GetFormatList(IList formats, ref int defaultFormatIndex);

		void Save(string fileName, int formatIndex, bool saveCopy);

		void Load(string fileName);
	}

	/// <summary>
	/// A document the shell keeps a copy of while it is unsaved, and gives back after a crash.
	/// </summary>
	public interface IRestorableDocument
	{
		void RestoreDocument(string fileName, string restoreFileName);

		bool SaveForRestore(string restoreFileName);
	}

	public interface IDocumentFactory
	{
		Type GetDocumentType(string moniker);

		bool IsDocumentViewSupported(string moniker, string view);

		IPropertyProvider CreateDocData();

		IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData, bool isModal);

		IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData);
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class DocumentFactoryAttribute : Attribute
	{
		public DocumentFactoryAttribute(string id)
		{
			Id = new Guid(id);
		}

		public Guid Id { get; }

		/// <summary>
		/// The feature the factory needs; the shell skips the factory while it is not available.
		/// </summary>
		public string Feature { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class DocumentFactoryExtensionAttribute : Attribute
	{
		/// <summary>
		/// The file extension, without the dot.
		/// </summary>
		public string Extension { get; set; }

		public int Order { get; set; }
	}

	public enum FilterUsages
	{
		/// <summary>
		/// The filter is used in the Open and Save dialogs only.
		/// </summary>
		Implicit,

		/// <summary>
		/// The filter also gives a File / New command.
		/// </summary>
		New,
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class DocumentFactoryFilterAttribute : Attribute
	{
		/// <summary>
		/// The name of the static string property of Resource that holds the filter
		/// ("text|*.ext").
		/// </summary>
		public string Name { get; set; }

		public Type Resource { get; set; }

		public int Order { get; set; }

		public FilterUsages Usage { get; set; }

		/// <summary>
		/// The filter text read from the resource class, or the name when it has no such string.
		/// </summary>
		public string GetFilter()
		{
			if (Resource != null && Name != null)
			{
				PropertyInfo property = Resource.GetProperty(Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
				string text = property?.GetValue(null) as string;
				if (text == null)
				{
					FieldInfo field = Resource.GetField(Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
					text = field?.GetValue(null) as string;
				}
				if (!string.IsNullOrEmpty(text))
				{
					return text;
				}
			}
			return Name;
		}
	}

	public enum SaveOptions
	{
		PromptSave,
		NoSave,
		SaveIfDirty,
	}

	/// <summary>
	/// What to do about a connection a project names that does not exist.
	/// </summary>
	public enum DialogChoice
	{
		None = -1,
		CreateNew = 0,
		ChooseExisting = 1,
		Cancel = 2,
	}

	/// <summary>
	/// A place that shows windows: the main window. Without a host, windows keep their state only.
	/// </summary>
	public interface IWindowHost
	{
		void ShowToolWindow(ToolWindow window, bool activate);

		void HideToolWindow(ToolWindow window);

		void ShowDocumentWindow(DocumentWindow window, bool activate);

		void CloseDocumentWindow(DocumentWindow window);

		void UpdateDocumentWindow(DocumentWindow window);
	}

	public class ToolWindow : IStudioToolWindow
	{
		private WindowVisibility visibility = WindowVisibility.Hidden;
		private Control content;

		public ToolWindow(Guid id, string name, string caption, Func<Control> createContent)
		{
			Id = id;
			Name = name;
			Caption = caption;
			CreateContent = createContent;
		}

		public Guid Id { get; }

		public string Name { get; }

		public string Caption { get; set; }

		public Func<Control> CreateContent { get; }

		/// <summary>
		/// The window's control, made when first asked for.
		/// </summary>
		public Control Content
		{
			get
			{
				if (content == null && CreateContent != null)
				{
					content = CreateContent();
				}
				return content;
			}
		}

		/// <summary>
		/// Shown among the documents (true) or in the tool window area (false).
		/// </summary>
		public bool Tabbed { get; set; }

		public bool AutoHides
		{
			get { return visibility == WindowVisibility.AutoHide; }
		}

		public bool Visible
		{
			get { return visibility != WindowVisibility.Hidden; }
		}

		public WindowVisibility Visibility
		{
			get { return visibility; }
			set
			{
				visibility = value;
				IWindowHost host = WindowService.Current?.Host;
				if (host != null)
				{
					if (value == WindowVisibility.Hidden)
					{
						host.HideToolWindow(this);
					}
					else
					{
						host.ShowToolWindow(this, false);
					}
				}
			}
		}

		public void Activate()
		{
			visibility = WindowVisibility.Visible;
			WindowService.Current?.OnActivated(this);
			WindowService.Current?.Host?.ShowToolWindow(this, true);
		}

		public void ShowNoActivate()
		{
			visibility = WindowVisibility.Visible;
			WindowService.Current?.Host?.ShowToolWindow(this, false);
		}

		public void Hide()
		{
			Visibility = WindowVisibility.Hidden;
		}

		public override string ToString()
		{
			return Caption;
		}
	}

	public class DocumentWindow : IDocumentWindow
	{
		public DocumentWindow(IDocument document)
		{
			Document = document;
		}

		public IDocument Document { get; }

		public string Caption
		{
			get { return (Document.Name ?? "Document") + (Document.Modified ? "*" : string.Empty); }
		}

		public bool Visible { get; internal set; }

		/// <summary>
		/// The control of the document's first visible view.
		/// </summary>
		public Control Content
		{
			get
			{
				DocumentView view = Document.Views.FirstOrDefault(v => v.Visible && v.Control != null) ?? Document.Views.FirstOrDefault(v => v.Control != null);
				return view?.Control;
			}
		}

		public void Activate()
		{
			WindowService.Current?.OnActivated(this);
			WindowService.Current?.Host?.ShowDocumentWindow(this, true);
		}

		public void OnDocumentStateChanged()
		{
			WindowService.Current?.Host?.UpdateDocumentWindow(this);
		}

		public void Close()
		{
			ServiceManager.Documents.CloseDocument(Document, SaveOptions.PromptSave);
		}

		public override string ToString()
		{
			return Caption;
		}
	}

	/// <summary>
	/// Well-known tool windows of the shell.
	/// </summary>
	public static class ShellToolWindows
	{
		public static readonly Guid StartPage = new Guid("A3C1E7B2-5D44-4F0E-8B21-7E9D3C6A1F01");
		public static readonly Guid Output = new Guid("A3C1E7B2-5D44-4F0E-8B21-7E9D3C6A1F02");
		public static readonly Guid ErrorList = new Guid("A3C1E7B2-5D44-4F0E-8B21-7E9D3C6A1F03");
		public static readonly Guid Explorer = new Guid("A3C1E7B2-5D44-4F0E-8B21-7E9D3C6A1F04");
	}

	public interface IWindowService
	{
		/// <summary>
		/// The window dialogs should use as owner.
		/// </summary>
		IWin32Window DialogOwner { get; }

		IWindow ActiveWindow { get; set; }

		IList<IToolWindow> ToolWindows { get; }

		IList<IDocumentWindow> DocumentWindows { get; }

		IToolWindow FindToolWindow(Guid id);

		IToolWindow FindToolWindow(string name);

		IStudioToolWindow RegisterToolWindow(Guid id, string name, string caption, Func<Control> createContent);

		IDocumentWindow CreateDocumentWindow(IDocument document);
	}

	public class WindowService : IWindowService
	{
		private readonly List<ToolWindow> toolWindows = new List<ToolWindow>();
		private readonly List<DocumentWindow> documentWindows = new List<DocumentWindow>();
		private IWindow active;

		internal static WindowService Current
		{
			get { return ServiceManager.Windows as WindowService; }
		}

		public IWindowHost Host { get; set; }

		public IWin32Window DialogOwner
		{
			get { return ServiceManager.MainWindow; }
		}

		public IWindow ActiveWindow
		{
			get { return active; }
			set
			{
				if (value != null)
				{
					value.Activate();
				}
				else
				{
					active = null;
				}
			}
		}

		public IList<IToolWindow> ToolWindows
		{
			get { return toolWindows.Cast<IToolWindow>().ToList(); }
		}

		public IList<IDocumentWindow> DocumentWindows
		{
			get { return documentWindows.Cast<IDocumentWindow>().ToList(); }
		}

		public IToolWindow FindToolWindow(Guid id)
		{
			return toolWindows.FirstOrDefault(w => w.Id == id);
		}

		public IToolWindow FindToolWindow(string name)
		{
			return toolWindows.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public IStudioToolWindow RegisterToolWindow(Guid id, string name, string caption, Func<Control> createContent)
		{
			var existing = (ToolWindow)FindToolWindow(id);
			if (existing != null)
			{
				return existing;
			}
			var window = new ToolWindow(id, name, caption, createContent);
			toolWindows.Add(window);
			return window;
		}

		public IDocumentWindow CreateDocumentWindow(IDocument document)
		{
			if (document == null)
			{
				return null;
			}
			var window = document.Window as DocumentWindow;
			if (window == null)
			{
				window = new DocumentWindow(document);
				document.Window = window;
				documentWindows.Add(window);
			}
			window.Visible = true;
			((DocumentService)ServiceManager.Documents).Track(document);
			window.Activate();
			return window;
		}

		internal void OnActivated(IWindow window)
		{
			active = window;
			var documentWindow = window as IDocumentWindow;
			if (documentWindow != null)
			{
				((DocumentService)ServiceManager.Documents).SetActive(documentWindow.Document);
			}
		}

		internal void RemoveDocumentWindow(DocumentWindow window)
		{
			documentWindows.Remove(window);
			window.Visible = false;
			if (active == window)
			{
				active = documentWindows.LastOrDefault();
				if (active != null)
				{
					((DocumentService)ServiceManager.Documents).SetActive(((DocumentWindow)active).Document);
				}
				else
				{
					((DocumentService)ServiceManager.Documents).SetActive(null);
				}
			}
			Host?.CloseDocumentWindow(window);
		}
	}

	public interface IDocumentService
	{
		IDocument ActiveDocument { get; }

		IList<IDocument> Documents { get; }

		bool IsFileDocument(string moniker);

		/// <summary>
		/// Makes a new document for the moniker through the factory that takes it; the caller shows
		/// it with Windows.CreateDocumentWindow.
		/// </summary>
		IDocument CreateDocument(string moniker, string view);

		/// <summary>
		/// Closes a document; with PromptSave the user may save it first or cancel (false).
		/// </summary>
		bool CloseDocument(IDocument document, SaveOptions options);
	}

	/// <summary>
	/// The registered document factories (by extension) and the open documents.
	/// </summary>
	public class DocumentService : IDocumentService
	{
		public sealed class FactoryEntry
		{
			public IDocumentFactory Factory;
			public DocumentFactoryAttribute Attribute;
			public List<DocumentFactoryExtensionAttribute> Extensions = new List<DocumentFactoryExtensionAttribute>();
			public List<DocumentFactoryFilterAttribute> Filters = new List<DocumentFactoryFilterAttribute>();
		}

		private readonly List<FactoryEntry> factories = new List<FactoryEntry>();
		private readonly List<IDocument> documents = new List<IDocument>();
		private IDocument active;
		private int newCounter;

		public IDocument ActiveDocument
		{
			get { return active; }
		}

		public IList<IDocument> Documents
		{
			get { return documents.ToArray(); }
		}

		public IList<FactoryEntry> Factories
		{
			get { return factories.ToArray(); }
		}

		public void RegisterFactory(IDocumentFactory factory)
		{
			Type type = factory.GetType();
			var entry = new FactoryEntry
			{
				Factory = factory,
				Attribute = type.GetCustomAttribute<DocumentFactoryAttribute>(false),
			};
			entry.Extensions.AddRange(type.GetCustomAttributes<DocumentFactoryExtensionAttribute>(false));
			entry.Filters.AddRange(type.GetCustomAttributes<DocumentFactoryFilterAttribute>(false));
			factories.Add(entry);
		}

		/// <summary>
		/// The factories that take files of the extension, in the order their extension
		/// attributes give.
		/// </summary>
		public IList<IDocumentFactory> GetFactories(string extension)
		{
			string ext = (extension ?? string.Empty).TrimStart('.');
			return factories
				.Select(f => new { f.Factory, Extension = f.Extensions.FirstOrDefault(e => string.Equals(e.Extension, ext, StringComparison.OrdinalIgnoreCase)) })
				.Where(f => f.Extension != null)
				.OrderBy(f => f.Extension.Order)
				.Select(f => f.Factory)
				.ToList();
		}

		/// <summary>
		/// The filters for the Open dialog, joined with '|'.
		/// </summary>
		public string GetOpenFilter()
		{
			var filters = factories.SelectMany(f => f.Filters).OrderBy(f => f.Order).Select(f => f.GetFilter()).Where(f => f != null && f.Contains("|")).Distinct().ToList();
			filters.Add("All files (*.*)|*.*");
			return string.Join("|", filters);
		}

		public bool IsFileDocument(string moniker)
		{
			return !string.IsNullOrEmpty(moniker) && moniker.IndexOf("://", StringComparison.Ordinal) < 0 && Path.HasExtension(moniker);
		}

		internal void Track(IDocument document)
		{
			if (!documents.Contains(document))
			{
				documents.Add(document);
			}
		}

		internal void SetActive(IDocument document)
		{
			active = document;
		}

		/// <summary>
		/// A moniker for a new document of the extension: Name1.ext, Name2.ext, ...
		/// </summary>
		public string GenerateNewMoniker(string baseName, string extension)
		{
			newCounter++;
			return baseName + newCounter + "." + (extension ?? string.Empty).TrimStart('.');
		}

		public IDocument CreateDocument(string moniker, string view)
		{
			foreach (IDocumentFactory factory in FactoriesFor(moniker))
			{
				string v = view != null && factory.IsDocumentViewSupported(moniker, view) ? view : null;
				IDocument document = factory.CreateDocument(moniker, ref v, true, Encoding.UTF8, null, null, factory.CreateDocData());
				if (document != null)
				{
					return document;
				}
			}
			Tracer.WriteErrorLine("No document factory takes '{0}'.", moniker);
			return null;
		}

		/// <summary>
		/// Makes a new document with a given factory and shows it.
		/// </summary>
		public IDocument NewDocument(IDocumentFactory factory, string moniker)
		{
			string view = null;
			IDocument document = factory.CreateDocument(moniker, ref view, true, Encoding.UTF8, null, null, factory.CreateDocData());
			if (document != null)
			{
				ServiceManager.Windows.CreateDocumentWindow(document);
			}
			return document;
		}

		/// <summary>
		/// Opens a file (or activates it when open). The factories that take its extension are
		/// tried in order; when all fail, the first error is thrown.
		/// </summary>
		public IDocument OpenDocument(string fileName, string view, Guid factoryId, bool show)
		{
			IDocument open = documents.FirstOrDefault(d => string.Equals(d.FileName, fileName, StringComparison.OrdinalIgnoreCase));
			if (open != null)
			{
				if (show)
				{
					ServiceManager.Windows.CreateDocumentWindow(open);
				}
				return open;
			}
			if (!File.Exists(fileName))
			{
				throw new FileNotFoundException("The file does not exist.", fileName);
			}
			Exception firstError = null;
			IEnumerable<IDocumentFactory> candidates = FactoriesFor(fileName);
			if (factoryId != Guid.Empty)
			{
				candidates = candidates.Where(f => factories.First(e => e.Factory == f).Attribute?.Id == factoryId || f.GetType().GUID == factoryId);
			}
			foreach (IDocumentFactory factory in candidates)
			{
				try
				{
					string v = view;
					IDocument document = factory.CreateDocument(fileName, ref v, false, Encoding.UTF8, null, null, factory.CreateDocData());
					if (document == null)
					{
						continue;
					}
					if (show)
					{
						ServiceManager.Windows.CreateDocumentWindow(document);
					}
					else
					{
						Track(document);
					}
					ServiceManager.TryGetService<IRecentFilesService>()?.AddFile(fileName);
					return document;
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
					firstError = firstError ?? ex;
				}
			}
			if (firstError != null)
			{
				throw firstError;
			}
			throw new NotSupportedException("No document factory opens '" + fileName + "'.");
		}

		private IEnumerable<IDocumentFactory> FactoriesFor(string moniker)
		{
			IList<IDocumentFactory> byExtension = GetFactories(Path.GetExtension(moniker));
			return byExtension.Concat(factories.Select(f => f.Factory).Where(f => !byExtension.Contains(f) && f.GetDocumentType(moniker) != null)).ToList();
		}

		/// <summary>
		/// Saves a document that persists to files; a new one (or saveAs) asks for a name when
		/// there is a main window and keeps its own name otherwise.
		/// </summary>
		public bool SaveDocument(IDocument document, bool saveAs)
		{
			var persist = document as IPersistFileFormat;
			if (persist == null)
			{
				return false;
			}
			var formats = new ArrayList();
			int formatIndex = 0;
			persist.GetFormatList(formats, ref formatIndex);
			string fileName = document.FileName;
			if ((document.IsNew || saveAs) && ServiceManager.MainWindow != null)
			{
				using (var dialog = new SaveFileDialog())
				{
					dialog.FileName = Path.GetFileName(fileName ?? document.Name);
					dialog.Filter = string.Join("|", formats.Cast<object>().Select(f => f.ToString()).Where(f => f.Contains("|")));
					dialog.FilterIndex = formatIndex + 1;
					if (dialog.ShowDialog(ServiceManager.MainWindow) != DialogResult.OK)
					{
						return false;
					}
					fileName = dialog.FileName;
					formatIndex = dialog.FilterIndex - 1;
				}
			}
			if (string.IsNullOrEmpty(fileName))
			{
				return false;
			}
			persist.Save(fileName, formatIndex, false);
			ServiceManager.TryGetService<IRecentFilesService>()?.AddFile(fileName);
			document.Window?.OnDocumentStateChanged();
			return true;
		}

		public bool CloseDocument(IDocument document, SaveOptions options)
		{
			if (document == null)
			{
				return true;
			}
			if (document.Modified && options != SaveOptions.NoSave)
			{
				bool save = options == SaveOptions.SaveIfDirty;
				if (options == SaveOptions.PromptSave && ServiceManager.MainWindow != null)
				{
					DialogResult answer = MessageBox.Show(ServiceManager.MainWindow, "Save changes to " + document.Name + "?", ServiceManager.Messages.DefaultCaption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (answer == DialogResult.Cancel)
					{
						return false;
					}
					save = answer == DialogResult.Yes;
				}
				if (save && !SaveDocument(document, false))
				{
					return false;
				}
			}
			document.OnClose();
			documents.Remove(document);
			var window = document.Window as DocumentWindow;
			if (window != null)
			{
				WindowService.Current?.RemoveDocumentWindow(window);
			}
			if (active == document)
			{
				active = null;
			}
			(document as IDisposable)?.Dispose();
			return true;
		}
	}
}
