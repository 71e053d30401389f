/*
 * Checks on the shared running site that Default.aspx comes from ASP.NET, shown by its
 * X-AspNet-Version header, and that web.config and the built assembly are refused.
 */
using System.Net;
using System.Net.Http;
using Xunit;

namespace ProjectViewer.Tests
{
  [Collection("site")]
  public class SiteStartTests
  {
    private readonly SiteFixture _site;
    public SiteStartTests(SiteFixture site) { _site = site; }

    [Fact]
    public void StartServesTheSiteThroughAspNetAndKeepsItsSettingsPrivate()
    {
      using (var client = new HttpClient())
      {
        var page = client.GetAsync(_site.BaseUrl + "Default.aspx").Result;
        Assert.True(page.Headers.Contains("X-AspNet-Version"));
        // A bare HttpClient sends no PIN cookie, so both refusals are what any visitor gets.
        Assert.Equal(HttpStatusCode.Forbidden, client.GetAsync(_site.BaseUrl + "web.config").Result.StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, client.GetAsync(_site.BaseUrl + "bin/Velvario.Web.dll").Result.StatusCode);
      }
    }
  }
}
