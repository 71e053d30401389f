using System;
using System.IO;
using System.Net;

namespace EltaVo
{
    /// <summary>
    /// Opens a plan, language or template file for reading, wherever it lives.
    /// </summary>
    public static class StreamUtils
    {
        /// <summary>
        /// Reads a local file, a UNC path, a file:// URI or an http(s) address whole into a
        /// MemoryStream positioned at 0, so the caller may keep it, seek in it and never has to
        /// close a file handle. Web addresses are fetched with the process's default credentials
        /// (intranet servers). A path written with backslashes is also tried with slashes where
        /// the system uses them. Missing files give FileNotFoundException, failed downloads
        /// WebException.
        /// </summary>
        public static Stream GetReadStream(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("No file path given.", "path");
            }

            string web = WebAddress(path);
            if (web != null)
            {
                return Download(web);
            }

            string local = path;
            Uri uri;
            if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(path, UriKind.Absolute, out uri))
            {
                local = uri.LocalPath;
            }
            if (!File.Exists(local) && Path.DirectorySeparatorChar == '/' && local.IndexOf('\\') >= 0)
            {
                // Paths built on Windows ("C:\plans\a.xml", "..\sub.xml") on a system with slashes.
                string slashed = local.Replace('\\', '/');
                if (File.Exists(slashed))
                {
                    local = slashed;
                }
            }
            return new MemoryStream(File.ReadAllBytes(local));
        }

        /// <summary>
        /// The address to download when the path is an http or https address, else null. The
        /// subproject code builds such paths through Path functions, which can leave backslashes
        /// or doubled slashes ("http:\\host\dir\a.xml", "http:////host//dir//a.xml"); they are
        /// put back into one plain URL.
        /// </summary>
        private static string WebAddress(string path)
        {
            int colon = path.IndexOf(':');
            if (colon <= 0)
            {
                return null;
            }
            string scheme = path.Substring(0, colon).ToLowerInvariant();
            if (scheme != "http" && scheme != "https")
            {
                return null;
            }
            string rest = path.Substring(colon + 1).Replace('\\', '/').TrimStart('/');
            while (rest.Contains("//"))
            {
                rest = rest.Replace("//", "/");
            }
            return scheme + "://" + rest;
        }

        private static Stream Download(string address)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
            request.UseDefaultCredentials = true;
            return Download(request);
        }

        /// <summary>The response's body read whole into a MemoryStream at position 0.</summary>
        internal static Stream Download(WebRequest request)
        {
            using (WebResponse response = request.GetResponse())
            using (Stream body = response.GetResponseStream())
            {
                MemoryStream copy = new MemoryStream();
                body.CopyTo(copy);
                copy.Position = 0;
                return copy;
            }
        }
    }
}
