// Stand-in for SignalR 0.5 (namespace SignalR: PersistentConnection, IConnection, IRequest, RouteExtensions),
// which no registry serves; only the members the site calls. A persistent connection over plain HTTP, under the
// url it is mapped at (the site maps echo/{*operation}); answers are JSON:
//   {url}/negotiate                        -> {"ConnectionId":"<new id>"}
//   {url}/send?connectionId=ID (data=...)  -> the data is handed to OnReceivedAsync
//   {url}/poll?connectionId=ID             -> {"Messages":[...]}: what Connection.Send addressed to ID since the
//                                             last poll, waiting up to 5 s for the first one
//   {url}/abort?connectionId=ID            -> the connection is forgotten
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Routing;
using System.Web.Script.Serialization;

namespace SignalR
{
    /// <summary>The request that brought the data handed to OnReceivedAsync.</summary>
    public interface IRequest
    {
    }

    /// <summary>Sends a value to the connection whose id is the signal.</summary>
    public interface IConnection
    {
        Task Send(string signal, object value);
    }

    /// <summary>One HTTP call to a mapped connection type; a new instance serves each call.</summary>
    public abstract class PersistentConnection : IHttpHandler
    {
        private static readonly IConnection bus = new MessageBus();
        internal string operation;

        protected IConnection Connection { get { return bus; } }

        protected abstract Task OnReceivedAsync(IRequest request, string connectionId, string data);

        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            string id = context.Request["connectionId"];
            string answer = "{}";
            context.Response.ContentType = "application/json";
            if (operation != "negotiate" && !MessageBus.IsOpen(id))
            {
                context.Response.StatusCode = 400;
                context.Response.Write("{\"Error\":\"unknown operation or connection\"}");
                return;
            }
            switch (operation)
            {
                case "negotiate":
                    id = Guid.NewGuid().ToString();
                    MessageBus.Open(id);
                    answer = "{\"ConnectionId\":\"" + id + "\"}";
                    break;
                case "send":
                    Task task = OnReceivedAsync(new Request(), id, context.Request["data"] ?? "");
                    if (task != null)
                        task.Wait();
                    break;
                case "poll":
                    answer = "{\"Messages\":[" + string.Join(",", MessageBus.Take(id, TimeSpan.FromSeconds(5))) + "]}";
                    break;
                case "abort":
                    MessageBus.Close(id);
                    break;
            }
            context.Response.Write(answer);
        }

        private sealed class Request : IRequest
        {
        }
    }

    /// <summary>The mailboxes of the open connections, keyed by connection id, holding JSON values.</summary>
    internal class MessageBus : IConnection
    {
        private static readonly Dictionary<string, List<string>> boxes = new Dictionary<string, List<string>>();

        public Task Send(string signal, object value)
        {
            lock (boxes)
            {
                List<string> box;
                if (signal != null && boxes.TryGetValue(signal, out box))
                {
                    box.Add(new JavaScriptSerializer().Serialize(value));
                    Monitor.PulseAll(boxes);
                }
            }
            return Task.FromResult(0);
        }

        internal static void Open(string id)
        {
            lock (boxes)
                boxes[id] = new List<string>();
        }

        internal static bool IsOpen(string id)
        {
            lock (boxes)
                return id != null && boxes.ContainsKey(id);
        }

        internal static void Close(string id)
        {
            lock (boxes)
            {
                boxes.Remove(id);
                Monitor.PulseAll(boxes);
            }
        }

        /// <summary>Empties the mailbox of id, first waiting up to the timeout while it is empty.</summary>
        internal static List<string> Take(string id, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            TimeSpan left;
            lock (boxes)
            {
                List<string> box;
                while (boxes.TryGetValue(id, out box) && box.Count == 0 && (left = end - DateTime.UtcNow) > TimeSpan.Zero)
                    Monitor.Wait(boxes, left);
                List<string> taken = box == null ? new List<string>() : new List<string>(box);
                if (box != null)
                    box.Clear();
                return taken;
            }
        }
    }

    public static class RouteExtensions
    {
        /// <summary>Serves connections of type T at url, whose {*operation} names the call.</summary>
        public static void MapConnection<T>(this RouteCollection routes, string name, string url) where T : PersistentConnection, new()
        {
            routes.Add(name, new Route(url, new ConnectionRouteHandler<T>()));
        }

        private class ConnectionRouteHandler<T> : IRouteHandler where T : PersistentConnection, new()
        {
            public IHttpHandler GetHttpHandler(RequestContext requestContext)
            {
                return new T { operation = (string)requestContext.RouteData.Values["operation"] };
            }
        }
    }
}
