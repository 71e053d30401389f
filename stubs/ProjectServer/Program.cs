// Part of the Project Server stand-in: a small HTTP server on 127.0.0.1 that answers what EltaVo's MPPCentral asks of
// Project Server 2003 (under /projectserver), Project Server 2007/2010 (under /pwa) and Project Online (under /sites/pwa),
// serving the plans (Microsoft Project XML files) of a folder. Usage: mono ProjectServer.exe [port] [plans folder].
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace ProjectServerStandIn
{
    /// <summary>ProjectServer.settings: key=value lines, # comments; relative paths are taken from the file's folder.</summary>
    internal sealed class Settings
    {
        public int Port = 8090;
        public string Plans = "plans";
        public string Odbc = "";
        public readonly Dictionary<string, string> Users = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static Settings Load(string[] args)
        {
            Settings s = new Settings();
            string path = Environment.GetEnvironmentVariable("PROJECTSERVER_SETTINGS");
            if (string.IsNullOrEmpty(path)) path = Find(AppDomain.CurrentDomain.BaseDirectory);
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            if (path != null)
            {
                folder = Path.GetDirectoryName(Path.GetFullPath(path));
                foreach (string raw in File.ReadAllLines(path))
                {
                    string line = raw.Trim();
                    int eq = line.IndexOf('=');
                    if (line.Length == 0 || line.StartsWith("#") || eq < 0) continue;
                    string key = line.Substring(0, eq).Trim().ToLowerInvariant();
                    string value = line.Substring(eq + 1).Trim();
                    if (key == "port") s.Port = int.Parse(value);
                    else if (key == "plans") s.Plans = value;
                    else if (key == "odbc") s.Odbc = value;
                    else if (key == "user")
                    {
                        int colon = value.IndexOf(':');
                        if (colon > 0) s.Users[value.Substring(0, colon)] = value.Substring(colon + 1);
                    }
                }
            }
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PROJECTSERVER_PORT");
            if (!string.IsNullOrEmpty(port)) s.Port = int.Parse(port);
            string plans = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("PROJECTSERVER_PLANS");
            if (!string.IsNullOrEmpty(plans)) s.Plans = Path.GetFullPath(plans);
            else s.Plans = Path.GetFullPath(Path.Combine(folder, s.Plans));
            return s;
        }

        private static string Find(string dir)
        {
            while (!string.IsNullOrEmpty(dir))
            {
                string candidate = Path.Combine(dir, "ProjectServer.settings");
                if (File.Exists(candidate)) return candidate;
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return null;
        }

        /// <summary>True for a known user with that password; a DOMAIN\ prefix of the name is ignored.</summary>
        public bool Check(string user, string password)
        {
            if (user == null) return false;
            int slash = user.LastIndexOf('\\');
            if (slash >= 0) user = user.Substring(slash + 1);
            string expected;
            return user.Length > 0 && Users.TryGetValue(user, out expected) && expected == (password ?? "");
        }
    }

    internal static class Program
    {
        public static Settings Settings;
        public static PlanStore Plans;

        private static void Main(string[] args)
        {
            Settings = Settings.Load(args);
            Plans = new PlanStore(Settings.Plans);
            HttpListener listener = new HttpListener();
            // Every flavour is served over plain HTTP, and only on the loopback address. Project
            // Online itself accepts only HTTPS.
            listener.Prefixes.Add("http://127.0.0.1:" + Settings.Port + "/");
            listener.Start();
            Console.WriteLine("Project Server stand-in on http://127.0.0.1:" + Settings.Port + "/ serving " + Settings.Plans);
            Console.WriteLine("  Project Server 2003: /projectserver   2007/2010: /pwa   Project Online: /sites/pwa");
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
                string path = context.Request.Url.AbsolutePath.ToLowerInvariant();
                bool handled =
                    (path.StartsWith(Server2003.Base + "/") && Server2003.Handle(context, path.Substring(Server2003.Base.Length))) ||
                    (path.StartsWith(Psi.Base + "/") && Psi.Handle(context, path.Substring(Psi.Base.Length))) ||
                    Online.Handle(context, path);
                if (!handled) Http.Text(context, 404, "text/plain", "Not found: " + context.Request.Url.AbsolutePath);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try { Http.Text(context, 500, "text/plain", ex.Message); } catch (Exception) { }
            }
        }
    }

    /// <summary>Small helpers to read requests and write answers.</summary>
    internal static class Http
    {
        public static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        public static string Body(HttpListenerContext context)
        {
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public static void Text(HttpListenerContext context, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        public static void Xml(HttpListenerContext context, int status, XElement element)
        {
            Text(context, status, "text/xml; charset=utf-8",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + element.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>The operation element inside a SOAP 1.1 request body.</summary>
        public static XElement SoapOperation(HttpListenerContext context)
        {
            XElement envelope = XElement.Parse(Body(context));
            foreach (XElement body in envelope.Elements())
            {
                if (body.Name.LocalName == "Body")
                {
                    foreach (XElement op in body.Elements()) return op;
                }
            }
            throw new InvalidOperationException("No SOAP body.");
        }

        public static string Arg(XElement operation, string name)
        {
            foreach (XElement e in operation.Elements())
            {
                if (e.Name.LocalName == name) return e.Value;
            }
            return "";
        }

        public static void SoapReply(HttpListenerContext context, XElement content)
        {
            Xml(context, 200, new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XElement(Soap + "Body", content)));
        }

        public static void SoapFault(HttpListenerContext context, string message)
        {
            Xml(context, 500, new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XElement(Soap + "Body", new XElement(Soap + "Fault",
                    new XElement("faultcode", "soap:Server"), new XElement("faultstring", message)))));
        }

        /// <summary>The user and password of an HTTP Basic Authorization header, or null.</summary>
        public static string[] BasicCredentials(HttpListenerContext context)
        {
            string header = context.Request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
            string decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            int colon = decoded.IndexOf(':');
            return colon < 0 ? null : new string[] { decoded.Substring(0, colon), decoded.Substring(colon + 1) };
        }

        /// <summary>Answers 401 with a Basic challenge, which makes a client with Credentials send them.</summary>
        public static void Challenge(HttpListenerContext context)
        {
            // Only Basic is offered here. A Project Server 2007/2010 site under IIS Windows
            // authentication asks for NTLM or Negotiate instead.
            context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"Project Server\"");
            Text(context, 401, "text/plain", "Unauthorized");
        }

        public static string NewToken()
        {
            return Guid.NewGuid().ToString("D").ToUpperInvariant();
        }
    }
}
