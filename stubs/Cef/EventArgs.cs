// Stand-in for the event argument classes of Devart.Cef (the maker's Chromium wrapper):
// LoadEndEventArgs (page load finished), HandlerEventArgs (a page event sent to a .NET handler
// registered with WebBrowser.AddEventHandler) and ProcessRequestEventArgs (a request for a URL of
// a custom scheme registered with WebBrowser.RegisterSchemeHandler).
using System;

namespace Devart.Cef
{
  /// <summary>Raised by WebBrowser.LoadEnd when a page given to LoadString has finished loading.</summary>
  public class LoadEndEventArgs : EventArgs
  {
  }

  /// <summary>A page event sent to the handler registered for its name.</summary>
  public class HandlerEventArgs : EventArgs
  {
    public HandlerEventArgs(string name, string[] parameters)
    {
      Name = name;
      Parameters = parameters ?? new string[0];
    }

    /// <summary>The handler (event) name, e.g. "onClick".</summary>
    public string Name { get; private set; }

    /// <summary>The values the page passed; callers read the element id from the first one.</summary>
    public string[] Parameters { get; private set; }
  }

  /// <summary>A request for a URL of a registered custom scheme; a handler answers by setting Response.</summary>
  public class ProcessRequestEventArgs : EventArgs
  {
    public ProcessRequestEventArgs(string url)
    {
      Url = url;
    }

    /// <summary>The full requested URL, e.g. "app://sytator/css/style.css".</summary>
    public string Url { get; private set; }

    /// <summary>The resource's bytes, or null when no handler could answer.</summary>
    public byte[] Response { get; set; }
  }
}
