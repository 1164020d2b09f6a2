/*
 * Routes clicks on HTML elements in a Cef WebBrowser to ICommand objects, keyed by element id. Add
 * records entries with the event name "onClick". The first LoadEnd registers each distinct event
 * name once with the browser, and each raised event is matched back to a command by its name and
 * first parameter. Clear removes those handlers and entries, and lets the next LoadEnd register
 * again.
 */
using System;
using System.Windows.Input;
using Devart.Cef;
using Devart.SytaTor.Documenter;

namespace Devart.SytaTor.Documenter
{
  public class CommandsBinding : IDisposable
  {
    private WebBrowser _browser;
    private bool _isInitialized = false;

    private System.Collections.Generic.List<CommandEntry> _bindings = new System.Collections.Generic.List<CommandEntry>(10);
    /// <summary>
    /// Distinct event names passed to AddEventHandler, kept so that Clear removes exactly those.
    /// </summary>
    private System.Collections.Generic.List<string> _handlersRegistred = new System.Collections.Generic.List<string>(5);

    public CommandsBinding(WebBrowser browser)
    {
      _browser = browser;
      _browser.LoadEnd += OnBrowserLoadEnd;
    }

    public void Dispose()
    {
      this.Clear();
    }

    public void Clear()
    {
      foreach (string h in _handlersRegistred)
      {
        _browser.RemoveEventHandler(h);
      }
      _bindings.Clear();
      _handlersRegistred.Clear();
      _isInitialized = false;
    }

    public void Add(string itemId, ICommand command)
    {
      CommandEntry entry = new CommandEntry();
      entry.SetItemId(itemId);
      entry.SetCommand(command);
      // All entries share this name, so at most one browser handler is ever registered.
      entry.SetEventName("onClick");
      _bindings.Add(entry);
    }

    private void RegistreHandlers()
    {
      // register event
      foreach (CommandEntry item in _bindings)
      {
        if (!_handlersRegistred.Contains(item.GetEventName()))
        {
          _handlersRegistred.Add(item.GetEventName());
        }
      }

      foreach (string item in _handlersRegistred)
      {
        _browser.AddEventHandler(item, OnBrowserHandler);
      }
    }

    // event
    private void OnBrowserLoadEnd(object sender, LoadEndEventArgs e)
    {
      // Later loads skip registration, so only event names present at the first load after
      // construction or Clear get handlers.
      if (_isInitialized)
      {
        return;
      }

      _isInitialized = true;
      RegistreHandlers();
    }

    // handler - invoke command
    private void OnBrowserHandler(object sender, HandlerEventArgs e)
    {
      string eventName = e.Name;
      string id = e.Parameters[0];

      // The first event parameter is read as the element id. The earliest entry matching both id
      // and event name runs with that id, and an unknown id is ignored.
      CommandEntry command = System.Linq.Enumerable.FirstOrDefault(_bindings, p => p.GetItemId() == id && p.GetEventName() == eventName);
      if (command == null)
      {
        return;
      }

      command.GetCommand().Execute(id);
    }

    // registred items
    [System.Diagnostics.DebuggerDisplay("{DataSource} (Id = {ItemId}, Event={Event})")]
    private class CommandEntry
    {
      private string _itemId;
      private string _eventName;
      private ICommand _command;

      public string GetItemId()
      {
        return _itemId;
      }

      public void SetItemId(string itemId)
      {
        _itemId = itemId;
      }

      public string GetEventName()
      {
        return _eventName;
      }

      public void SetEventName(string eventName)
      {
        _eventName = eventName;
      }

      public ICommand GetCommand()
      {
        return _command;
      }

      public void SetCommand(ICommand command)
      {
        _command = command;
      }
    }
  }
}
