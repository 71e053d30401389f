// Stand-in for the cloud storage services and their OAuth 2 sign-in (Dropbox, Box, Google Drive, OneDrive personal and
// business, SharePoint, Basecamp), which can't be had here: a small HTTP server on 127.0.0.1 that plays every provider
// for stubs/DorvaTix. Each provider's authorize page (signs in a user of the settings file and redirects back with a
// code) and token endpoint answer at the path of its real address; /storage/... serves the plans of a folder to the
// holder of a token; /logout signs the browser out. Usage: mono CloudStorage.exe [port] [plans folder].
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace CloudStorageStandIn
{
    /// <summary>CloudStorage.settings: key=value lines, # comments; relative paths are taken from the file's folder.</summary>
    internal sealed class Settings
    {
        public int Port = 8091;
        public string Plans = "plans";
        public readonly Dictionary<string, string> Users = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly HashSet<string> ReadOnly = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static Settings Load(string[] args)
        {
            Settings s = new Settings();
            string path = Environment.GetEnvironmentVariable("CLOUDSTORAGE_SETTINGS");
            for (string dir = AppDomain.CurrentDomain.BaseDirectory; string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(dir); dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar)))
            {
                if (File.Exists(Path.Combine(dir, "CloudStorage.settings"))) path = Path.Combine(dir, "CloudStorage.settings");
            }
            string folder = string.IsNullOrEmpty(path) ? AppDomain.CurrentDomain.BaseDirectory : Path.GetDirectoryName(Path.GetFullPath(path));
            foreach (string raw in string.IsNullOrEmpty(path) ? new string[0] : File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line.StartsWith("#") || eq < 0) continue;
                string key = line.Substring(0, eq).Trim().ToLowerInvariant();
                string value = line.Substring(eq + 1).Trim();
                int colon = value.IndexOf(':');
                if (key == "port") s.Port = int.Parse(value);
                else if (key == "plans") s.Plans = value;
                else if (key == "readonly") s.ReadOnly.Add(value);
                else if (key == "user" && colon > 0) s.Users[value.Substring(0, colon)] = value.Substring(colon + 1);
            }
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CLOUDSTORAGE_PORT");
            if (!string.IsNullOrEmpty(port)) s.Port = int.Parse(port);
            string plans = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("CLOUDSTORAGE_PLANS");
            s.Plans = Path.GetFullPath(!string.IsNullOrEmpty(plans) ? plans : Path.Combine(folder, s.Plans)).TrimEnd(Path.DirectorySeparatorChar);
            return s;
        }
    }

    /// <summary>Who a code or token was given to, and until when it holds.</summary>
    internal sealed class Grant
    {
        public string User, ClientId, RedirectUri;
        public DateTime Expires;
    }

    internal static class Program
    {
        private static Settings settings;
        private static readonly Dictionary<string, Grant> codes = new Dictionary<string, Grant>();
        private static readonly Dictionary<string, Grant> tokens = new Dictionary<string, Grant>();

        /// <summary>The path of each provider's authorize address, and the provider's name shown on the page.</summary>
        private static readonly Dictionary<string, string> AuthorizePaths = new Dictionary<string, string>
        {
            { "/1/oauth2/authorize", "Dropbox" }, { "/api/oauth2/authorize", "Box" }, { "/o/oauth2/auth", "Google" },
            { "/oauth20_authorize.srf", "Microsoft account" }, { "/common/oauth2/authorize", "Office 365" },
            { "/authorization/new", "Basecamp" },
        };

        private static readonly HashSet<string> TokenPaths = new HashSet<string>
        {
            "/1/oauth2/token", "/api/oauth2/token", "/o/oauth2/token", "/oauth20_token.srf", "/common/oauth2/token", "/authorization/token",
        };

        private static void Main(string[] args)
        {
            settings = Settings.Load(args);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + settings.Port + "/");
            listener.Start();
            Console.WriteLine("Cloud storage stand-in on http://127.0.0.1:" + settings.Port + "/ serving " + settings.Plans);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                string provider;
                // /logout only returns a page here. The stub keeps no browser session, so every
                // authorize visit shows the form again, whereas the real services remember a
                // signed-in browser.
                if (AuthorizePaths.TryGetValue(path, out provider)) Authorize(context, provider);
                else if (TokenPaths.Contains(path)) Token(context);
                else if (path == "/logout") Page(context, "Signed out", "<p>You are signed out.</p>");
                else if (path.StartsWith("/storage/")) Storage(context, path.Substring(9));
                else Answer(context, 404, "text/plain", "Not found: " + path);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try { Answer(context, 500, "text/plain", ex.Message); } catch (Exception) { }
            }
        }

        /// <summary>GET shows the sign-in form; POST checks it and sends the browser to redirect_uri with a code (and the state).</summary>
        private static void Authorize(HttpListenerContext context, string provider)
        {
            NameValueCollection query = context.Request.QueryString;
            // Any absolute redirect_uri is accepted, and client_id is only stored and never looked
            // up. The real providers turn away a redirect address that is not registered for the
            // client.
            string redirect = query["redirect_uri"];
            if (!Uri.IsWellFormedUriString(redirect, UriKind.Absolute))
            {
                Answer(context, 400, "text/plain", "redirect_uri is missing or not an absolute address.");
                return;
            }
            string message = "";
            if (context.Request.HttpMethod == "POST")
            {
                NameValueCollection form = HttpUtility.ParseQueryString(Body(context));
                string user = form["user"] ?? "", password;
                if (settings.Users.TryGetValue(user, out password) && password == (form["password"] ?? ""))
                {
                    string code = NewKey();
                    lock (codes) codes[code] = new Grant { User = user, ClientId = query["client_id"] ?? "", RedirectUri = redirect, Expires = DateTime.UtcNow.AddMinutes(10) };
                    context.Response.Redirect(redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + Uri.EscapeDataString(code)
                        + (query["state"] != null ? "&state=" + Uri.EscapeDataString(query["state"]) : ""));
                    context.Response.Close();
                    return;
                }
                message = "<p>The user name or password is wrong.</p>";
            }
            Page(context, "Sign in to " + provider, message + "<form method=\"post\" action=\"" + HttpUtility.HtmlAttributeEncode(context.Request.RawUrl)
                + "\"><p>User <input name=\"user\"></p><p>Password <input name=\"password\" type=\"password\"></p><p><input type=\"submit\" value=\"Sign in\"></p></form>");
        }

        /// <summary>Trades a code (once, with the redirect_uri and client_id it was given for) for an access token.</summary>
        private static void Token(HttpListenerContext context)
        {
            NameValueCollection form = HttpUtility.ParseQueryString(Body(context));
            string code = form["code"] ?? "";
            Grant grant;
            lock (codes)
            {
                if (codes.TryGetValue(code, out grant)) codes.Remove(code);
            }
            // No client_secret or other client credential is checked, where the real token
            // endpoints of these providers require the client to authenticate.
            if (grant == null || grant.Expires < DateTime.UtcNow || grant.RedirectUri != form["redirect_uri"] || grant.ClientId != (form["client_id"] ?? "")
                || (form["grant_type"] ?? "authorization_code") != "authorization_code")
            {
                Json(context, 400, new Dictionary<string, object> { { "error", "invalid_grant" } });
                return;
            }
            string token = NewKey();
            lock (tokens) tokens[token] = new Grant { User = grant.User, Expires = DateTime.UtcNow.AddHours(1) };
            // The answer carries no refresh_token, so a client must go through the sign-in again
            // after the hour, whereas the real providers can issue one.
            Json(context, 200, new Dictionary<string, object> { { "access_token", token }, { "token_type", "Bearer" }, { "expires_in", 3600 } });
        }

        /// <summary>The file calls: user, list?folder=, metadata?id=, permission?id=, content?id= (GET reads, PUT overwrites).</summary>
        private static void Storage(HttpListenerContext context, string call)
        {
            string header = context.Request.Headers["Authorization"] ?? "";
            Grant grant = null;
            lock (tokens)
            {
                if (header.StartsWith("Bearer ")) tokens.TryGetValue(header.Substring(7).Trim(), out grant);
            }
            if (grant == null || grant.Expires < DateTime.UtcNow)
            {
                context.Response.AddHeader("WWW-Authenticate", "Bearer error=\"invalid_token\"");
                Json(context, 401, new Dictionary<string, object> { { "error", "invalid_token" } });
                return;
            }
            if (call == "user")
            {
                Json(context, 200, new Dictionary<string, object> { { "name", grant.User } });
                return;
            }
            string id = context.Request.QueryString[call == "list" ? "folder" : "id"];
            string full = Resolve(string.IsNullOrEmpty(id) ? "/" : id);
            bool write = call == "content" && context.Request.HttpMethod == "PUT";
            if (call == "list" && full != null && Directory.Exists(full))
            {
                List<object> items = new List<object>();
                foreach (string dir in Directory.GetDirectories(full)) items.Add(Item(dir));
                foreach (string file in Directory.GetFiles(full)) items.Add(Item(file));
                Json(context, 200, items);
            }
            else if (full == null || (!File.Exists(full) && !(write && Directory.Exists(Path.GetDirectoryName(full)))))
            {
                Json(context, 404, new Dictionary<string, object> { { "error", "not_found" }, { "id", id } });
            }
            else if (call == "metadata") Json(context, 200, Item(full));
            else if (call == "permission") Json(context, 200, new Dictionary<string, object> { { "edit", CanEdit(grant.User, full) } });
            else if (write && !CanEdit(grant.User, full)) Json(context, 403, new Dictionary<string, object> { { "error", "read_only" }, { "id", id } });
            else if (write)
            {
                using (FileStream stream = File.Create(full)) context.Request.InputStream.CopyTo(stream);
                Json(context, 200, Item(full));
            }
            else if (call == "content")
            {
                byte[] data = File.ReadAllBytes(full);
                context.Response.ContentType = full.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? "application/xml" : "application/octet-stream";
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.OutputStream.Close();
            }
            else Answer(context, 404, "text/plain", "Not found: /storage/" + call);
        }

        /// <summary>The full path of an id ("/" is the plans folder), or null outside it.</summary>
        private static string Resolve(string id)
        {
            if (!id.StartsWith("/")) return null;
            string full = Path.GetFullPath(Path.Combine(settings.Plans, id.Trim('/').Replace('/', Path.DirectorySeparatorChar))).TrimEnd(Path.DirectorySeparatorChar);
            return full == settings.Plans || full.StartsWith(settings.Plans + Path.DirectorySeparatorChar) ? full : null;
        }

        /// <summary>A file's or folder's id ("/sub/", "/sub/plan.xml"), name and version (the hash of a file's contents).</summary>
        private static Dictionary<string, object> Item(string full)
        {
            bool folder = Directory.Exists(full);
            string id = full.Substring(settings.Plans.Length).Replace(Path.DirectorySeparatorChar, '/') + (folder ? "/" : "");
            string version = null;
            if (!folder)
            {
                using (SHA1 sha = SHA1.Create()) version = BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(full))).Replace("-", "");
            }
            return new Dictionary<string, object> { { "id", id.StartsWith("/") ? id : "/" + id }, { "name", Path.GetFileName(full) }, { "version", version } };
        }

        private static bool CanEdit(string user, string full)
        {
            return !settings.ReadOnly.Contains(user) && (!File.Exists(full) || (File.GetAttributes(full) & FileAttributes.ReadOnly) == 0);
        }

        private static string NewKey()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static string Body(HttpListenerContext context)
        {
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) return reader.ReadToEnd();
        }

        private static void Page(HttpListenerContext context, string title, string body)
        {
            Answer(context, 200, "text/html; charset=utf-8", "<!DOCTYPE html><html><head><title>" + title + "</title></head><body><h1>" + title + "</h1>" + body + "</body></html>");
        }

        private static void Json(HttpListenerContext context, int status, object value)
        {
            Answer(context, status, "application/json; charset=utf-8", new JavaScriptSerializer().Serialize(value));
        }

        private static void Answer(HttpListenerContext context, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }
    }
}
