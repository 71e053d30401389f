using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace ProjectViewer.Tests
{
  /// <summary>Starts the site with 003_VelvarioWeb/run (already built) on a free port, once for all tests.</summary>
  public sealed class SiteFixture : IDisposable
  {
    public readonly string BaseUrl;
    public static readonly string Root = FindRoot();
    private readonly Process _site;

    public SiteFixture()
    {
      int port = 18000 + new Random().Next(1000);
      BaseUrl = "http://127.0.0.1:" + port + "/";
      var psi = new ProcessStartInfo("bash", Path.Combine(Root, "003_VelvarioWeb", "run")) { UseShellExecute = false };
      psi.EnvironmentVariables["NO_BUILD"] = "1";
      psi.EnvironmentVariables["PORT"] = port.ToString();
      _site = Process.Start(psi);
      using (var client = new HttpClient())
      {
        for (int i = 0; i < 120; i++)
        {
          try
          {
            if (client.GetAsync(BaseUrl + "Default.aspx").Result.Headers.Contains("X-AspNet-Version")) return;
          }
          catch (Exception) { }
          Thread.Sleep(500);
        }
      }
      throw new InvalidOperationException("the site did not start on " + BaseUrl);
    }

    public void Dispose()
    {
      Process.Start("kill", "-TERM " + _site.Id).WaitForExit();
      _site.WaitForExit(10000);
    }

    private static string FindRoot()
    {
      string dir = AppDomain.CurrentDomain.BaseDirectory;
      while (!File.Exists(Path.Combine(dir, "Directory.Build.props"))) dir = Path.GetDirectoryName(dir);
      return dir;
    }
  }

  [CollectionDefinition("site")]
  public class SiteCollection : ICollectionFixture<SiteFixture> { }
}
