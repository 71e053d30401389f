using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Script.Serialization;

namespace ProjectViewer.Tests
{
  /// <summary>One browser session on the running site: its cookies, page GETs and the page methods its script calls.</summary>
  public sealed class SiteClient : IDisposable
  {
    public readonly HttpClient Http;
    public readonly CookieContainer Cookies = new CookieContainer();
    private readonly string _base;
    private static readonly JavaScriptSerializer Json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

    public SiteClient(SiteFixture site)
    {
      _base = site.BaseUrl;
      Http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false });
      Http.Timeout = TimeSpan.FromMinutes(2);
    }

    /// <summary>The browser keeps the PIN cookie, as after typing SiteFixture.WithSettings' PIN.</summary>
    public SiteClient WithPin()
    {
      Cookies.Add(new Uri(_base), new Cookie("PIN", SiteFixture.Pin));
      return this;
    }

    /// <summary>GET of a site address (relative to the site's root); the response is not followed.</summary>
    public HttpResponseMessage Get(string path)
    {
      return Http.GetAsync(_base + path).Result;
    }

    public string GetText(string path)
    {
      return Get(path).Content.ReadAsStringAsync().Result;
    }

    /// <summary>Opens the viewer on a plan as the browser does (tViews.aspx?mppfile=...).</summary>
    public void Open(string planPath)
    {
      var page = Get("tViews.aspx?mppfile=" + Uri.EscapeDataString(planPath));
      if (page.StatusCode != HttpStatusCode.OK) throw new InvalidOperationException("tViews.aspx answered " + page.StatusCode);
    }

    /// <summary>POST page/Method with the arguments as JSON; returns the "d" of the answer (dictionaries, arrays, strings...).</summary>
    public object Call(string page, string method, object args = null)
    {
      var body = new StringContent(Json.Serialize(args ?? new Dictionary<string, object>()), Encoding.UTF8, "application/json");
      var answer = Http.PostAsync(_base + page + "/" + method, body).Result;
      string text = answer.Content.ReadAsStringAsync().Result;
      if (answer.StatusCode != HttpStatusCode.OK) throw new InvalidOperationException(method + ": " + answer.StatusCode + " " + text);
      return ((Dictionary<string, object>)Json.DeserializeObject(text))["d"];
    }

    /// <summary>A page method of tViews.aspx whose answer is a packet.</summary>
    public Dictionary<string, object> Packet(string method, object args = null)
    {
      return (Dictionary<string, object>)Call("tViews.aspx", method, args);
    }

    public void Dispose()
    {
      Http.Dispose();
    }
  }
}
