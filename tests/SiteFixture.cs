/*
 * Starts the site once for the "site" test collection by running Velvario.Web/run through bash
 * with NO_BUILD and a chosen PORT, then polls Default.aspx until ASP.NET answers. WithSettings
 * rewrites web.config around a test body. It waits for Default.aspx to answer 200 before running
 * the body and 302 after the file is restored. Dispose sends SIGTERM to the started process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace ProjectViewer.Tests
{
  /// <summary>Starts the site with Velvario.Web/run (already built) on a free port, once for all tests.</summary>
  public sealed class SiteFixture : IDisposable
  {
    /// <summary>The PIN that WithSettings asks for (SiteClient.WithPin).</summary>
    public const string Pin = "2468";
    public readonly string BaseUrl;
    public static readonly string Root = FindRoot();
    private readonly Process _site;

    public SiteFixture()
    {
      // Next(1000) yields 0 to 999, so the port lies between 18000 and 18999.
      int port = 18000 + new Random().Next(1000);
      BaseUrl = "http://127.0.0.1:" + port + "/";
      var psi = new ProcessStartInfo("bash", Path.Combine(Root, "Velvario.Web", "run")) { UseShellExecute = false };
      psi.EnvironmentVariables["NO_BUILD"] = "1";
      psi.EnvironmentVariables["PORT"] = port.ToString();
      _site = Process.Start(psi);
      using (var client = new HttpClient())
      {
        for (int i = 0; i < 120; i++)
        {
          try
          {
            // Errors while the server is still starting are swallowed; 120 tries 500 ms apart give
            // it about a minute.
            if (client.GetAsync(BaseUrl + "Default.aspx").Result.Headers.Contains("X-AspNet-Version")) return;
          }
          catch (Exception) { }
          Thread.Sleep(500);
        }
      }
      throw new InvalidOperationException("the site did not start on " + BaseUrl);
    }

    /// <summary>
    /// The site reads PINRequired and the other settings at its start: runs body with PINRequired on (PIN 2468) and the
    /// given settings (key, value, ...) in web.config, then puts it back. Each change restarts the site's application.
    /// </summary>
    public void WithSettings(Action body, params string[] settings)
    {
      string config = Path.Combine(Root, "Velvario.Web", "src", "web.config");
      string original = File.ReadAllText(config), text = original;
      // The PIN pair comes first, and settings must hold key, value pairs: an odd count makes
      // settings[i + 1] throw.
      settings = new[] { "PINRequired", "Yes", "PIN", Pin }.Concat(settings).ToArray();
      string added = "";
      for (int i = 0; i < settings.Length; i += 2)
      {
        string add = "<add key=\"" + settings[i] + "\" value=\"" + settings[i + 1] + "\" />";
        var existing = new Regex("<add key=\"" + settings[i] + "\" value=\"[^\"]*\" />");
        // A key already written in this exact add form gets its value replaced in place. A new
        // key, such as ("Theme", "Dark"), is gathered into added.
        if (existing.IsMatch(text)) text = existing.Replace(text, add); else added += add;
      }
      // New entries go right after the opening <appSettings> tag, which is found by its exact
      // text.
      text = text.Replace("<appSettings>", "<appSettings>" + added);
      try
      {
        File.WriteAllText(config, text);
        WaitForPinPage(HttpStatusCode.OK);
        body();
      }
      finally
      {
        // This runs even when body throws, so later tests get the original settings once
        // Default.aspx answers 302 Found again.
        File.WriteAllText(config, original);
        WaitForPinPage(HttpStatusCode.Found);
      }
    }

    private void WaitForPinPage(HttpStatusCode answer)
    {
      // Each try uses a fresh SiteClient without the PIN cookie; 240 tries 250 ms apart allow
      // about a minute.
      for (int i = 0; i < 240; i++, Thread.Sleep(250))
      {
        using (var probe = new SiteClient(this))
        {
          try { if (probe.Get("Default.aspx").StatusCode == answer) return; } catch (Exception) { }
        }
      }
      throw new TimeoutException("Default.aspx never answered " + answer);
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
