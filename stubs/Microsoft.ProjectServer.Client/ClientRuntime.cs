// Stand-in for the SharePoint client object model (Microsoft.SharePoint.Client): only the members EltaVo calls.
// It speaks a plain XML protocol of its own with the Project Server stand-in (stubs/ProjectServer), see Protocol below.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Client
{
    /// <summary>Holds the web request that ExecuteQuery is about to send.</summary>
    public class WebRequestExecutor
    {
        internal WebRequestExecutor(HttpWebRequest request)
        {
            WebRequest = request;
        }

        public HttpWebRequest WebRequest { get; private set; }
    }

    public class WebRequestEventArgs : EventArgs
    {
        public WebRequestEventArgs(WebRequestExecutor executor)
        {
            WebRequestExecutor = executor;
        }

        public WebRequestExecutor WebRequestExecutor { get; private set; }
    }

    /// <summary>Thrown when the server answers a query with an error.</summary>
    public class ServerException : Exception
    {
        public ServerException(string message) : base(message) { }
    }

    /// <summary>Thrown when a property is read that no query has loaded.</summary>
    public class PropertyOrFieldNotInitializedException : InvalidOperationException
    {
        public PropertyOrFieldNotInitializedException(string name)
            : base("The property or field '" + name + "' has not been initialized. It has not been requested or the request has not been executed.") { }
    }

    /// <summary>Thrown when a collection is enumerated before it was loaded.</summary>
    public class CollectionNotInitializedException : InvalidOperationException
    {
        public CollectionNotInitializedException()
            : base("The collection has not been initialized. It has not been requested or the request has not been executed.") { }
    }

    /// <summary>
    /// Queues Load calls and sends them together on ExecuteQuery as
    /// <c>POST {Url}/_vti_bin/client.svc/ProcessQuery</c> with the body
    /// <c>&lt;Request&gt;&lt;Load Path="projects"/&gt;...&lt;/Request&gt;</c>.
    /// The answer is <c>&lt;Response ServerVersion="..."&gt;</c> with one <c>Object</c> or <c>Collection</c>
    /// element per load (attribute Path), each object holding <c>Property</c> elements
    /// (Name, Type = String|Int32|Double|Decimal|Boolean|DateTime|Guid|TimeSpan|Object|Null), or an <c>Error</c> element.
    /// </summary>
    public class ClientRuntimeContext
    {
        private readonly List<ClientObject> pending = new List<ClientObject>();

        public ClientRuntimeContext(string webFullUrl)
        {
            if (webFullUrl == null) throw new ArgumentNullException("webFullUrl");
            Url = webFullUrl.TrimEnd('/');
        }

        public string Url { get; private set; }

        /// <summary>The server's version, known after the first ExecuteQuery.</summary>
        public Version ServerVersion { get; private set; }

        public event EventHandler<WebRequestEventArgs> ExecutingWebRequest;

        /// <summary>
        /// Takes no retrieval expressions, unlike the client object model's Load, which also
        /// accepts lambdas naming the properties to fetch; here the Property elements the server
        /// sends back decide what gets loaded.
        /// </summary>
        public void Load<T>(T clientObject) where T : ClientObject
        {
            if (clientObject == null) throw new ArgumentNullException("clientObject");
            if (!pending.Contains(clientObject)) pending.Add(clientObject);
        }

        public void ExecuteQuery()
        {
            List<ClientObject> loads = new List<ClientObject>(pending);
            pending.Clear();

            XElement body = new XElement("Request");
            foreach (ClientObject o in loads) body.Add(new XElement("Load", new XAttribute("Path", o.Path)));
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(SaveOptions.DisableFormatting));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url + "/_vti_bin/client.svc/ProcessQuery");
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.CookieContainer = new CookieContainer();
            EventHandler<WebRequestEventArgs> handler = ExecutingWebRequest;
            if (handler != null) handler(this, new WebRequestEventArgs(new WebRequestExecutor(request)));

            request.ContentLength = bytes.Length;
            using (Stream s = request.GetRequestStream()) s.Write(bytes, 0, bytes.Length);

            XElement response;
            using (HttpWebResponse answer = (HttpWebResponse)request.GetResponse())
            using (Stream s = answer.GetResponseStream())
            {
                response = XElement.Load(s);
            }

            XAttribute version = response.Attribute("ServerVersion");
            if (version != null) ServerVersion = new Version(version.Value);

            XElement error = response.Element("Error");
            if (error != null) throw new ServerException(error.Value);

            foreach (ClientObject o in loads)
            {
                XElement result = null;
                foreach (XElement e in response.Elements())
                {
                    XAttribute path = e.Attribute("Path");
                    if (path != null && path.Value == o.Path) { result = e; break; }
                }
                if (result == null) throw new ServerException("No answer for " + o.Path);
                o.Fill(result);
            }
        }
    }

    public class ClientContext : ClientRuntimeContext
    {
        private Web web;

        public ClientContext(string webFullUrl) : base(webFullUrl) { }

        public Web Web
        {
            get
            {
                if (web == null) web = ClientObject.Create<Web>(this, "web");
                return web;
            }
        }
    }

    /// <summary>An object on the server, named by its path, with the properties a query brought back.</summary>
    public class ClientObject
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly Dictionary<string, ClientObject> children = new Dictionary<string, ClientObject>();

        public ClientRuntimeContext Context { get; private set; }

        internal string Path { get; private set; }

        /// <summary>True when the server said the object does not exist, null until it was loaded.</summary>
        public bool? ServerObjectIsNull { get; private set; }

        public bool IsPropertyAvailable(string propertyName)
        {
            return values.ContainsKey(propertyName);
        }

        internal static T Create<T>(ClientRuntimeContext context, string path) where T : ClientObject, new()
        {
            T o = new T();
            o.Context = context;
            o.Path = path;
            return o;
        }

        protected T GetValue<T>(string name)
        {
            object value;
            if (!values.TryGetValue(name, out value)) throw new PropertyOrFieldNotInitializedException(name);
            return (T)value;
        }

        /// <summary>A related object at Path/segment; filled when the server sent it along, loadable otherwise.</summary>
        protected T GetChild<T>(string name, string segment) where T : ClientObject, new()
        {
            ClientObject child;
            if (!children.TryGetValue(name, out child))
            {
                child = Create<T>(Context, Path + "/" + segment);
                children[name] = child;
                object value;
                if (values.TryGetValue(name, out value)) child.Fill((XElement)value);
            }
            return (T)child;
        }

        internal virtual void Fill(XElement element)
        {
            if (element.Name.LocalName == "Null")
            {
                ServerObjectIsNull = true;
                return;
            }
            ServerObjectIsNull = false;
            foreach (XElement p in element.Elements("Property"))
            {
                string name = (string)p.Attribute("Name");
                string type = (string)p.Attribute("Type");
                if (type == "Object" || type == "Null")
                {
                    XElement inner = p.Elements().FirstOrDefault();
                    values[name] = inner ?? new XElement("Null");
                    children.Remove(name);
                }
                else
                {
                    values[name] = Convert(type, p.Value);
                }
            }
        }

        private static object Convert(string type, string text)
        {
            switch (type)
            {
                case "String": return text;
                case "Int32": return XmlConvert.ToInt32(text);
                case "Double": return XmlConvert.ToDouble(text);
                case "Decimal": return XmlConvert.ToDecimal(text);
                case "Boolean": return XmlConvert.ToBoolean(text);
                case "DateTime": return DateTime.ParseExact(text, "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
                case "Guid": return new Guid(text);
                case "TimeSpan": return XmlConvert.ToTimeSpan(text);
            }
            throw new ServerException("Unknown property type " + type);
        }
    }

    /// <summary>A server collection; its items come back when the collection itself is loaded.</summary>
    public class ClientObjectCollection<T> : ClientObject, IEnumerable<T> where T : ClientObject, new()
    {
        private List<T> items;

        public bool AreItemsAvailable
        {
            get { return items != null; }
        }

        internal override void Fill(XElement element)
        {
            base.Fill(element);
            items = new List<T>();
            foreach (XElement e in element.Elements("Object"))
            {
                T item = Create<T>(Context, (string)e.Attribute("Path"));
                item.Fill(e);
                items.Add(item);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            if (items == null) throw new CollectionNotInitializedException();
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Web has no members in this stub, unlike the client object model's Web, which exposes
    /// properties such as Title and Url and related objects such as CurrentUser.
    /// </summary>
    public class Web : ClientObject
    {
    }

    public class User : ClientObject
    {
        public string Title { get { return GetValue<string>("Title"); } }
    }
}
