/*
 * Editor factory that recognises ".ddoc" files and opens them as DocumenterDocument instances. The
 * lowercase extension is taken only when the moniker names a file, so non-file monikers never
 * match. Only the "Design" view is supported, and an empty view is set to it. Documents use the
 * container resolved for the provider GUID given at construction, are loaded unless createNew is
 * set, and are disposed if building or loading throws.
 */
using System.IO;
using System;
using System.Text;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Documenter.Html;
using IDocument = Devart.Shell.IDocument;
using IHierarchy = Devart.Shell.IHierarchy;

namespace Devart.SytaTor.Documenter
{
  public class DocumentFactory : IDocumentFactory
  {
    private Guid _providerGuid;

    public DocumentFactory(Guid provider)
    {
      this._providerGuid = provider;
    }

    #region IDocumentFactory Members

    public Type GetDocumentType(string moniker)
    {
      string ext = string.Empty;

      if (ServiceManager.Documents.IsFileDocument(moniker))
      {
        ext = Path.GetExtension(moniker).ToLower();
      }

      if (ext == ".ddoc")
      {
        return typeof(DocumenterDocument);
      }

      return null;
    }

    public bool IsDocumentViewSupported(string moniker, string view)
    {
      // A null view gives false, and the match is ordinal, so "design" is rejected.
      return view?.Equals("Design", StringComparison.Ordinal) == true;
    }

    public IPropertyProvider CreateDocData()
    {
      return new BaseDocData()
      {
        Provider = this._providerGuid
      };
    }

    public IDocument CreateDocument(
      string moniker,
      ref string view,
      bool createNew,
      Encoding encoding,
      IHierarchy hierarchy,
      INode item,
      IPropertyProvider docData,
      bool isModal)
    {
      string ext = string.Empty;

      if (ServiceManager.Documents.IsFileDocument(moniker))
      {
        ext = Path.GetExtension(moniker).ToLower();
      }

      IDocument working = null;

      try // Consider: file may be locked
      {
        if (ext == ".ddoc")
        {
          // view is a ref parameter, so a caller that passed null or empty gets "Design" back.
          if (string.IsNullOrEmpty(view))
          {
            view = "Design";
          }

          working =
            new DocumenterDocument(ServiceManager.GetContainer(this._providerGuid), moniker, view)
            {
              EditorFactoryId = GetType().GUID,
            };

          if (!createNew)
          {
            working.Load(moniker);
          }
        }
      }
      catch
      {
        // A half-built document is disposed before the original exception is rethrown; other
        // extensions simply return null.
        if (working is IDisposable disp)
        {
          disp.Dispose();
        }

        throw;
      }

      return working;
    }

    public IDocument CreateDocument(
      string moniker,
      ref string view,
      bool createNew,
      Encoding encoding,
      IHierarchy hierarchy,
      INode item,
      IPropertyProvider docData)
    {
      return this.CreateDocument(
        moniker,
        ref view,
        createNew,
        encoding,
        hierarchy,
        item,
        docData,
        false);
    }

    #endregion IDocumentFactory Members
  }
}
