/*
 * Formats messages as time, source name and text, and sends them through System.Diagnostics.Trace
 * so they reach whatever listeners are attached. Initialize sets the source on every call but sets
 * the log path only on the first. The static constructor guarantees non-null fields before any
 * call. A nested scope class can attach an appending UTF-8 file listener for its lifetime.
 */
namespace TraceLogging {
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;

    internal class TraceLogger {
        private static string logFilePath;

        private static object syncRoot;

        private static string source;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize(string directory, string sourceName) {
            TraceLogger.source = sourceName;
            // The path starts empty, so only the first call fixes it; later calls change just the
            // source name.
            if (string.IsNullOrEmpty(TraceLogger.logFilePath)) {
                TraceLogger.logFilePath = Path.Combine(directory, yIhJRHq0kRnUUMKjhiS.vcVjh1qu8o4EWWVnVMX.fNtR7HIxZ9(4954));
                TraceLogger.WriteInfo(yIhJRHq0kRnUUMKjhiS.vcVjh1qu8o4EWWVnVMX.fNtR7HIxZ9(4986) + DateTime.Now.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteInfo(string message) {
            // Serialises writers so that concurrent threads issue whole lines one at a time.
            lock (TraceLogger.syncRoot) {
                Trace.TraceInformation(DateTime.Now.ToShortTimeString() + yIhJRHq0kRnUUMKjhiS.vcVjh1qu8o4EWWVnVMX.fNtR7HIxZ9(5004) + TraceLogger.source + yIhJRHq0kRnUUMKjhiS.vcVjh1qu8o4EWWVnVMX.fNtR7HIxZ9(5004) + message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteError(string message) {
            lock (TraceLogger.syncRoot) {
                Trace.TraceError(DateTime.Now.ToShortTimeString() + yIhJRHq0kRnUUMKjhiS.vcVjh1qu8o4EWWVnVMX.fNtR7HIxZ9(5004) + TraceLogger.source + yIhJRHq0kRnUUMKjhiS.vcVjh1qu8o4EWWVnVMX.fNtR7HIxZ9(5004) + message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TraceLogger() {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static TraceLogger() {
            TraceLogger.logFilePath = string.Empty;
            TraceLogger.syncRoot = new object();
            TraceLogger.source = string.Empty;
        }

        private class FileTraceListenerScope : IDisposable {
            private TextWriterTraceListener listener;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public FileTraceListenerScope(string path) {
                try {
                    // Append mode creates a missing file and writes at its end; FileShare.Read
                    // lets others read the file while it stays open.
                    this.listener = new TextWriterTraceListener(new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read), Encoding.UTF8));
                    Trace.Listeners.Add(this.listener);
                    Trace.AutoFlush = true;
                } catch {
                    // On any failure no listener is kept, so Dispose does nothing and tracing goes
                    // on without the file.
                    this.listener = null;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Dispose() {
                if (this.listener != null) {
                    Trace.Listeners.Remove(this.listener);
                    this.listener.Dispose();
                }
            }
        }
    }
}
