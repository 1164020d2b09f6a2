using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using Devart.Cef;
using Devart.Shell;

namespace Devart.SytaTor.Documenter.Presenter
{
    internal class BrowserResourceResolver
    {
        public BrowserResourceResolver(WebBrowser browser)
        {
            browser.RegisterSchemeHandler("app", "sytator");
            browser.SchemeHandlerRequest += WebBrowser_SchemeHandlerRequest;
        }

        /// <summary>
        /// Optional last-resort folder for LoadFileResource; only the final URL segment is looked
        /// up there, and the folder is ignored while null or empty.
        /// </summary>
        public string ProbingPath { get; set; }

        private void WebBrowser_SchemeHandlerRequest(object sender, ProcessRequestEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Url))
                return;
            var bareUrl = HttpUtility.UrlDecode(e.Url.Substring(@"app://sytator".Length + 1));
            // Only file resources get a response here; for any other path e.Response is left as is
            // and subscribers decide what to do with the path.
            if (IsFileResource(bareUrl))
                e.Response = LoadFileResource(bareUrl);
            else
                ResolveResource?.Invoke(this, new EventArgs<string>(bareUrl));
        }

        private bool IsFileResource(string resourceFile)
        {
            // Paths with characters invalid for a file path are routed to ResolveResource rather
            // than to disk.
            if (resourceFile.IndexOfAny(Path.GetInvalidPathChars()) > 0)
                return false;
            var extension = Path.GetExtension(resourceFile)?.ToLower();
            return String.Equals(extension, ".png", StringComparison.OrdinalIgnoreCase)
                   || String.Equals(extension, ".jpg", StringComparison.OrdinalIgnoreCase)
                   || String.Equals(extension, ".jpeg", StringComparison.OrdinalIgnoreCase)
                   || String.Equals(extension, ".gif", StringComparison.OrdinalIgnoreCase)
                   || String.Equals(extension, ".css", StringComparison.OrdinalIgnoreCase)
                   || String.Equals(extension, ".js", StringComparison.OrdinalIgnoreCase)
                   || String.Equals(extension, ".eot", StringComparison.OrdinalIgnoreCase)
                   || String.Equals(extension, ".svg", StringComparison.OrdinalIgnoreCase)
                   || String.Equals(extension, ".ttf", StringComparison.OrdinalIgnoreCase)
                   || String.Equals(extension, ".woff", StringComparison.OrdinalIgnoreCase);
        }

        private byte[] LoadFileResource(string bareUrl)
        {
            var currentAssemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var localPath = Path.Combine(currentAssemblyFolder, "Html", bareUrl);
            if (File.Exists(localPath))
                return File.ReadAllBytes(localPath);
            // The resource and probing lookups use only the last segment, so "fonts/x.woff" is
            // searched as "x.woff"; the first manifest resource name that contains it as a
            // substring wins.
            var fileName = bareUrl.Split('/').Last();
            var assembly = Assembly.GetExecutingAssembly();
            var resource = assembly.GetManifestResourceNames().FirstOrDefault(r => r.Contains(fileName));
            if (!string.IsNullOrEmpty(resource))
            {
                using (var s = assembly.GetManifestResourceStream(resource))
                {
                    var buf = new byte[s.Length];
                    s.Read(buf, 0, buf.Length);
                    return buf;
                }
            }

            if (!string.IsNullOrEmpty(ProbingPath))
            {
                var probingPath = Path.Combine(ProbingPath, fileName);
                if (File.Exists(probingPath))
                    return File.ReadAllBytes(probingPath);
            }

            // Null when no source has the file; it is assigned to e.Response unchanged.
            return null;
        }

        public event EventHandler<EventArgs<string>> ResolveResource;
    }
}
