using System;
using System.IO;
using System.Net;

namespace EltaVo
{
    /// <summary>
    /// Opens and saves documents of a SharePoint Online site with the Office 365 claims cookies
    /// (MsOnlineClaimsHelper): a document is read with an HTTP GET of its address and saved with
    /// an HTTP PUT of the new content. A path may be a full address, a server-relative path
    /// ("/sites/pwa/Shared Documents/a.xml") or a path relative to the site
    /// ("/Shared Documents/a.xml" or "Shared Documents/a.xml"), escaped or not. An instance made
    /// without a site is not signed in; its GetDocument and UpdateDocument throw
    /// InvalidOperationException.
    /// </summary>
    [Serializable]
    public class SharepointOnline
    {
        /// <summary>The site the instance was made for; Url has no trailing slash.</summary>
        [Serializable]
        public class Site
        {
            public Site(string url)
            {
                Url = url.TrimEnd('/');
            }

            public string Url { get; private set; }
        }

        public SharepointOnline()
        {
        }

        public SharepointOnline(string url, string username, string password)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentException("No SharePoint site address given.", "url");
            }
            site = new Site(url);
            ClaimsHelper = new MsOnlineClaimsHelper(url, username, password);
        }

        public Site site { get; private set; }

        public MsOnlineClaimsHelper ClaimsHelper { get; private set; }

        /// <summary>The document's content in a MemoryStream at position 0.</summary>
        public Stream GetDocument(string path)
        {
            return StreamUtils.Download(Request(path, "GET"));
        }

        /// <summary>
        /// Writes the stream (from position 0) over the document; a refusal throws WebException.
        /// </summary>
        public void UpdateDocument(string path, Stream content)
        {
            HttpWebRequest request = Request(path, "PUT");
            byte[] data;
            using (MemoryStream copy = new MemoryStream())
            {
                if (content.CanSeek)
                {
                    content.Position = 0;
                }
                content.CopyTo(copy);
                data = copy.ToArray();
            }
            request.ContentType = "application/octet-stream";
            request.ContentLength = data.Length;
            using (Stream body = request.GetRequestStream())
            {
                body.Write(data, 0, data.Length);
            }
            using (request.GetResponse())
            {
            }
        }

        private HttpWebRequest Request(string path, string method)
        {
            if (site == null || ClaimsHelper == null)
            {
                throw new InvalidOperationException("Not signed in to a SharePoint Online site.");
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Address(path));
            request.Method = method;
            request.CookieContainer = ClaimsHelper.CookieContainer;
            return request;
        }

        /// <summary>
        /// The full address of a document path (see the class notes).
        /// </summary>
        private Uri Address(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("No document path given.", "path");
            }
            Uri absolute;
            if (Uri.TryCreate(path, UriKind.Absolute, out absolute) &&
                (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps))
            {
                return absolute;
            }
            Uri siteUri = new Uri(site.Url + "/");
            string sitePath = Uri.UnescapeDataString(siteUri.AbsolutePath);
            string plain = Uri.UnescapeDataString(path);
            if (plain.StartsWith("/") && sitePath != "/" && plain.StartsWith(sitePath, StringComparison.OrdinalIgnoreCase))
            {
                // Already server-relative: it starts with the site's own path.
                return new Uri(new Uri(siteUri.GetLeftPart(UriPartial.Authority)), plain);
            }
            return new Uri(siteUri, plain.TrimStart('/'));
        }
    }
}
