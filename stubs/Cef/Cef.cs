// Stand-in for Devart.Cef.Cef (the maker's wrapper around the Chromium Embedded Framework runtime).
// No Chromium engine exists here: Start only records its arguments and reports success, Shutdown
// records that the runtime stopped. Neither writes files or starts processes.
using System;

namespace Devart.Cef
{
  public sealed class Cef
  {
    private static readonly Cef instance = new Cef();
    private readonly object sync = new object();

    private Cef()
    {
    }

    public static Cef Instance
    {
      get { return instance; }
    }

    /// <summary>True between a successful Start and the next Shutdown.</summary>
    public bool IsStarted { get; private set; }

    /// <summary>The folder passed to the last Start (where the engine's files would be).</summary>
    public string LocationPath { get; private set; }

    /// <summary>The log file passed to the last Start; the stand-in never writes it.</summary>
    public string LogFile { get; private set; }

    /// <summary>
    /// Starts the (absent) engine. Returns false only when no location folder is given,
    /// as the engine could not be found then; otherwise true.
    /// </summary>
    public bool Start(string locationPath, string logFile)
    {
      lock (sync)
      {
        if (string.IsNullOrEmpty(locationPath))
          return false;
        LocationPath = locationPath;
        LogFile = logFile;
        IsStarted = true;
        return true;
      }
    }

    /// <summary>Stops the engine; harmless when it is not running (CefHost calls it from Dispose and its finalizer).</summary>
    public void Shutdown()
    {
      lock (sync)
      {
        IsStarted = false;
      }
    }
  }
}
