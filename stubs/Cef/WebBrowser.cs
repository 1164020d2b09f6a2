// Stand-in for Devart.Cef.WebBrowser (the maker's Windows Forms control that embeds Chromium).
// There is no renderer: the control holds the HTML it is given and keeps the .NET handlers that the
// page's script would call. A test (or any caller) fires such a handler with RaiseEvent, asks for a
// custom-scheme URL with RequestResource, and reads the scripts sent with ExecuteJavaScript.
// As in Chromium, LoadEnd comes after LoadString returns: it is posted to the control's message loop
// (when the control has a window handle) or raised by CompleteLoad. The documenter relies on this:
// DocumentPresenter loads the page first and binds its commands afterwards, and CommandsBinding
// registers its handlers on LoadEnd.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Devart.Cef
{
  public class WebBrowser : Control
  {
    private readonly object sync = new object();
    private readonly Dictionary<string, List<EventHandler<HandlerEventArgs>>> handlers =
      new Dictionary<string, List<EventHandler<HandlerEventArgs>>>(StringComparer.Ordinal);
    private readonly List<string> schemes = new List<string>();
    private readonly List<string> scripts = new List<string>();
    private bool loadPending;

    /// <summary>Raised once a page given to LoadString has loaded.</summary>
    public event EventHandler<LoadEndEventArgs> LoadEnd;

    /// <summary>Raised for a URL of a scheme and domain registered with RegisterSchemeHandler.</summary>
    public event EventHandler<ProcessRequestEventArgs> SchemeHandlerRequest;

    /// <summary>Raised after the browser was recreated; its page and page handlers are gone then.</summary>
    public event EventHandler Recreated;

    /// <summary>The HTML of the current page ("" when none).</summary>
    public string Html { get; private set; } = string.Empty;

    /// <summary>The URL the current page was loaded as, or null when none.</summary>
    public string Url { get; private set; }

    /// <summary>True after CloseBrowser until the next LoadString.</summary>
    public bool IsClosed { get; private set; }

    /// <summary>True while a LoadString has not been followed by LoadEnd yet.</summary>
    public bool IsLoadPending
    {
      get { lock (sync) return loadPending; }
    }

    /// <summary>Every script passed to ExecuteJavaScript, oldest first.</summary>
    public IList<string> ExecutedScripts
    {
      get { lock (sync) return scripts.ToArray(); }
    }

    /// <summary>Shows the given HTML as a page with the given URL; LoadEnd follows (see the file header).</summary>
    public void LoadString(string html, string url = null)
    {
      lock (sync)
      {
        Html = html ?? string.Empty;
        Url = url ?? "about:blank";
        IsClosed = false;
        loadPending = true;
      }
      PostCompleteLoad();
    }

    /// <summary>
    /// Finishes a pending load by raising LoadEnd. Returns false when no load is pending.
    /// A test without a message loop calls this after LoadString.
    /// </summary>
    public bool CompleteLoad()
    {
      lock (sync)
      {
        if (!loadPending)
          return false;
        loadPending = false;
      }
      LoadEnd?.Invoke(this, new LoadEndEventArgs());
      return true;
    }

    /// <summary>Registers the .NET handler that the page calls by this name (e.g. "onClick").</summary>
    public void AddEventHandler(string name, EventHandler<HandlerEventArgs> handler)
    {
      if (name == null)
        throw new ArgumentNullException(nameof(name));
      if (handler == null)
        throw new ArgumentNullException(nameof(handler));
      lock (sync)
      {
        List<EventHandler<HandlerEventArgs>> list;
        if (!handlers.TryGetValue(name, out list))
        {
          list = new List<EventHandler<HandlerEventArgs>>();
          handlers.Add(name, list);
        }
        if (!list.Contains(handler))
          list.Add(handler);
      }
    }

    /// <summary>Removes the handlers registered by this name; an unknown name is ignored.</summary>
    public void RemoveEventHandler(string name)
    {
      if (name == null)
        return;
      lock (sync)
        handlers.Remove(name);
    }

    /// <summary>Removes every page handler (LoadEnd, SchemeHandlerRequest and Recreated subscribers and scheme registrations stay).</summary>
    public void ClearEvents()
    {
      lock (sync)
        handlers.Clear();
    }

    /// <summary>Lets requests for scheme://domain/... reach SchemeHandlerRequest.</summary>
    public void RegisterSchemeHandler(string scheme, string domain)
    {
      if (string.IsNullOrEmpty(scheme))
        throw new ArgumentNullException(nameof(scheme));
      string prefix = scheme + "://" + (domain ?? string.Empty);
      lock (sync)
      {
        if (!schemes.Exists(s => string.Equals(s, prefix, StringComparison.OrdinalIgnoreCase)))
          schemes.Add(prefix);
      }
    }

    /// <summary>Sends a script to the page. No script engine runs here: the script is recorded in ExecutedScripts.</summary>
    public void ExecuteJavaScript(string script)
    {
      lock (sync)
        scripts.Add(script);
    }

    /// <summary>Closes the page: it is dropped, a pending LoadEnd is cancelled and page events no longer fire until the next LoadString.</summary>
    public void CloseBrowser()
    {
      lock (sync)
      {
        Html = string.Empty;
        Url = null;
        loadPending = false;
        IsClosed = true;
      }
    }

    /// <summary>
    /// Fires the handlers registered by this name as the page would, with the given values
    /// (CommandsBinding reads the element id from the first). Returns false when none is registered
    /// or the browser is closed.
    /// </summary>
    public bool RaiseEvent(string name, params string[] parameters)
    {
      EventHandler<HandlerEventArgs>[] list;
      lock (sync)
      {
        List<EventHandler<HandlerEventArgs>> registered;
        if (IsClosed || name == null || !handlers.TryGetValue(name, out registered) || registered.Count == 0)
          return false;
        list = registered.ToArray();
      }
      HandlerEventArgs e = new HandlerEventArgs(name, parameters);
      foreach (EventHandler<HandlerEventArgs> handler in list)
        handler(this, e);
      return true;
    }

    /// <summary>
    /// Requests a URL as the page would for a resource. For a registered scheme and domain it raises
    /// SchemeHandlerRequest and returns the Response set by the handler (null when none answered);
    /// for any other URL it returns null without raising the event.
    /// </summary>
    public byte[] RequestResource(string url)
    {
      if (string.IsNullOrEmpty(url) || !IsRegisteredUrl(url))
        return null;
      ProcessRequestEventArgs e = new ProcessRequestEventArgs(url);
      SchemeHandlerRequest?.Invoke(this, e);
      return e.Response;
    }

    /// <summary>Simulates Chromium recreating the browser: the page and page handlers are lost, then Recreated is raised.</summary>
    public void Recreate()
    {
      lock (sync)
      {
        Html = string.Empty;
        Url = null;
        loadPending = false;
        handlers.Clear();
      }
      Recreated?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      PostCompleteLoad();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        lock (sync)
        {
          handlers.Clear();
          loadPending = false;
        }
      }
      base.Dispose(disposing);
    }

    private bool IsRegisteredUrl(string url)
    {
      lock (sync)
      {
        foreach (string prefix in schemes)
        {
          if (url.Length >= prefix.Length
              && string.Compare(url, 0, prefix, 0, prefix.Length, StringComparison.OrdinalIgnoreCase) == 0
              && (url.Length == prefix.Length || url[prefix.Length] == '/'))
            return true;
        }
        return false;
      }
    }

    private void PostCompleteLoad()
    {
      if (!IsLoadPending || !IsHandleCreated || IsDisposed)
        return;
      try
      {
        BeginInvoke(new MethodInvoker(() => CompleteLoad()));
      }
      catch (InvalidOperationException)
      {
        // The handle went away in between; CompleteLoad can still be called directly.
      }
    }
  }
}
