/*
 * Runs the site's cloud-storage flows end to end against a local server process that answers each
 * provider's sign-in and file requests. CloudStorageFixture copies the sample plans into a
 * temporary folder, starts that server under mono on the port named in web.config, polls until it
 * answers, and removes both on dispose. Every test in CloudJobsTests shares the one fixture
 * instance. Each test opens a SiteClient session, signs in by posting the login form to the server
 * and replaying its redirect into the site, then calls page methods to list, open, save, share and
 * sign out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace ProjectViewer.Tests
{
  /// <summary>
  /// Starts the cloud stand-in (stubs/CloudStorage, built with the tests) with mono on the port of web.config's
  /// CloudStorageServer, which the site calls, serving a temporary copy of the sample plans (plus team/Later.xml).
  /// </summary>
  public sealed class CloudStorageFixture : IDisposable
  {
    /// <summary>
    /// Read from the web.config add element whose key is CloudStorageServer; First throws if no
    /// such key exists. The tests append "logout" straight onto this value, so it has to end with a
    /// slash.
    /// </summary>
    public readonly string Url = XDocument.Load(Path.Combine(SiteFixture.Root, "Velvario.Web", "src", "web.config")).Descendants("add")
      .First(e => (string)e.Attribute("key") == "CloudStorageServer").Attribute("value").Value;
    /// <summary>
    /// A new folder for each fixture instance, named with a hyphen-free GUID, so separate runs
    /// never share plan files.
    /// </summary>
    public readonly string Plans = Path.Combine(Path.GetTempPath(), "CloudJobsTests-" + Guid.NewGuid().ToString("N"));
    private readonly Process _server;

    public CloudStorageFixture()
    {
      // Creating the team subfolder also creates Plans itself, which the copies below need.
      Directory.CreateDirectory(Path.Combine(Plans, "team"));
      // Sample.sql is copied as well, so the listing test can show that files other than plans are
      // left out.
      foreach (string plan in new[] { "Sample.xml", "Sample2.xml", "Sample.sql" })
        File.Copy(Path.Combine(SiteFixture.Root, "tests", "data", plan), Path.Combine(Plans, plan));
      // A copy under team/ gives the listing a folder, and gives the open tests a plan one level
      // down.
      File.Copy(Path.Combine(Plans, "Sample2.xml"), Path.Combine(Plans, "team", "Later.xml"));
      string exe = Path.Combine(SiteFixture.Root, "stubs", "CloudStorage", "bin", "Debug", "net48", "CloudStorage.exe");
      // Arguments in order: the quoted executable path, the port taken from Url, then the quoted
      // plans folder. Setting UseShellExecute to false makes Process.Start run mono directly and
      // return its process.
      _server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + new Uri(Url).Port + " \"" + Plans + "\"") { UseShellExecute = false });
      using (var client = new HttpClient())
      {
        // At most 60 tries, 500 ms apart, so about 30 seconds in all; the loop stops early if the
        // process exits. The sleep sits in the increment clause, so it runs only after a try has
        // failed.
        for (int i = 0; i < 60 && !_server.HasExited; i++, Thread.Sleep(500))
        {
          // A successful GET of logout proves the server is listening, and the constructor
          // returns. A refused connection comes out of .Result as an AggregateException, which is
          // swallowed so the loop can try again.
          try { if (client.GetAsync(Url + "logout").Result.IsSuccessStatusCode) return; } catch (AggregateException) { }
        }
      }
      // Cleans up here before throwing, because an object whose constructor throws is never
      // created, so nothing would call Dispose on it.
      Dispose();
      throw new InvalidOperationException("the cloud stand-in did not start on " + Url);
    }

    public void Dispose()
    {
      // Kills the process only if it is still running; the wait below is capped at 10 seconds.
      if (!_server.HasExited) _server.Kill();
      _server.WaitForExit(10000);
      // An IOException is ignored, and DirectoryNotFoundException derives from it, so a folder
      // that is already gone does not fail disposal.
      try { Directory.Delete(Plans, true); } catch (IOException) { }
    }
  }

  /// <summary>Cloud storage: sign-in through each provider's OAuth return, the file picker, open, save back and share links.</summary>
  [Collection("site")]
  public class CloudJobsTests : IClassFixture<CloudStorageFixture>, IClassFixture<ProjectServerFixture>
  {
    private readonly SiteFixture _site;
    private readonly CloudStorageFixture _cloud;
    /// <summary>
    /// The SharePoint site address, built from the project server fixture's base address plus
    /// /sites/pwa; the SharePoint calls pass it as the site the user picks.
    /// </summary>
    private readonly string _sharePointSite;

    /// <summary>
    /// xUnit supplies site from the "site" collection fixture and the other two from the class
    /// fixtures.
    /// </summary>
    public CloudJobsTests(SiteFixture site, CloudStorageFixture cloud, ProjectServerFixture server)
    {
      _site = site;
      _cloud = cloud;
      _sharePointSite = server.BaseUrl + "/sites/pwa";
    }

    /// <summary>
    /// Each call makes a new session with a desktop user agent and loads the page first, so later
    /// page-method calls run in a session that already has that page open.
    /// </summary>
    private SiteClient Browser(string page = "tViews.aspx")
    {
      var client = new SiteClient(_site);
      client.Http.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (Windows NT 10.0)");
      client.Get(page);
      return client;
    }

    /// <summary>
    /// The browser's part: the provider's authorize address (its path and query on the stand-in), with the site's
    /// page as redirect_uri; posts the sign-in form and comes back to the site with the code, which the site trades.
    /// </summary>
    private void SignIn(SiteClient client, string authorize, string page = "tViews.aspx", string user = "planner")
    {
      // Keeps only the path and query of the provider's real authorize address, with the escaped
      // site page appended, and puts them on the local server's root. For example, the Dropbox
      // address becomes Url's host followed by
      // /1/oauth2/authorize?state=dropbox&redirect_uri=<escaped BaseUrl + page>.
      var address = new Uri(new Uri(_cloud.Url), new Uri(authorize + Uri.EscapeDataString(_site.BaseUrl + page)).PathAndQuery);
      var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "user", user }, { "password", "Velvario1" } });
      // Redirects are turned off so the Location header can be read instead of followed.
      using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
      {
        Uri back = http.PostAsync(address, form).Result.Headers.Location;
        Assert.StartsWith(_site.BaseUrl + page + "?code=", back.AbsoluteUri);
        // The session's own client follows the code link, so the code reaches the site inside that
        // session. The site must answer by redirecting to the bare page, with the code dropped
        // from the query.
        var answer = client.Http.GetAsync(back).Result;
        Assert.Equal(HttpStatusCode.Redirect, answer.StatusCode);
        Assert.Equal(_site.BaseUrl + page, answer.Headers.Location.AbsoluteUri);
      }
    }

    /// <summary>
    /// Casts a page method's result to its dictionary; a result of any other shape throws
    /// InvalidCastException.
    /// </summary>
    private static Dictionary<string, object> D(object value) { return (Dictionary<string, object>)value; }

    [Fact]
    public void EachProviderSignsInListsOpensAndSignsOut()
    {
      // cloud, page, the authorize address (null: the site gives it), the cloud the plan's location then shows
      var providers = new[]
      {
        new[] { "dropbox", "tViews.aspx", "https://www.dropbox.com/1/oauth2/authorize?state=dropbox&redirect_uri=", "Dropbox" },
        new[] { "box", "pViews.aspx", "https://www.box.com/api/oauth2/authorize?state=box&redirect_uri=", "Box" },
        new[] { "basecamp", "tViews.aspx", "https://launchpad.37signals.com/authorization/new?type=web_server&state=basecamp&redirect_uri=", "Basecamp" },
        new[] { "onedrive", "tViews.aspx", "https://login.live.com/oauth20_authorize.srf?state=onedrive&redirect_uri=", "OneDrive" },
        new[] { "onedrive", "tViews.aspx", null, "OneDrive" },
        new[] { "sharepoint", "tViews.aspx", null, "SharePoint" },
      };
      // Each row gets its own session, so sign-in state from one provider cannot leak into the
      // next.
      foreach (var p in providers)
      {
        using (var client = Browser(p[1]))
        {
          var cloud = new { cloud = p[0] };
          Assert.Equal(false, client.Call(p[1], "IsAuthCloud", cloud));
          string authorize = p[2];
          // For OneDrive, the account type decides the address. "regular" gets back an empty
          // string, so the row's own address is kept. "business" gets back the site's address,
          // which replaces the null in that row.
          if (p[0] == "onedrive")
          {
            Assert.Equal("Work or school account (OneDrive for Business)", D(client.Call(p[1], "OneDriveChooseAccount"))["LabelOneDriveBusinessDescription"]);
            string given = (string)client.Call(p[1], "SetOneDriveAccountType", new { accountType = authorize == null ? "business" : "regular", action = "open" });
            Assert.Equal(authorize == null ? "https://login.microsoftonline.com/common/oauth2/authorize?response_type=code&client_id=&redirect_uri=" : "", given);
            authorize = authorize ?? given;
          }
          // For SharePoint, the site hands back the authorize address once it is given the site
          // URL.
          if (p[0] == "sharepoint")
            authorize = (string)client.Call(p[1], "SetSharepointUrlAndAction", new { url = _sharePointSite, action = "open" });
          SignIn(client, authorize, p[1]);
          Assert.Equal(true, client.Call(p[1], "IsAuthCloud", cloud));
          Assert.Equal("planner", D(client.Call(p[1], "GetFilePickerLabels", new { cloudService = p[0] }))["UsernameLabel"]);
          // Lists the root with no folder and no extension filter, keeping only each item's Id.
          var items = ((IEnumerable)client.Call(p[1], "ListFilesInFolder", new { cloud = p[0], folderId = (string)null, extensions = (string[])null })).Cast<object>().Select(i => D(i)["Id"]);
          Assert.Equal(new[] { "/team/", "/Sample.xml", "/Sample2.xml" }, items); // the plans and folders, not Sample.sql
          Assert.Equal(false, D(client.Call(p[1], "OpenCloudDocument", new { cloud = p[0], fileId = "/team/Later.xml" }))["Error"]);
          // extraInfo names the cloud the open plan came from, which is the row's fourth column.
          Assert.Equal(p[3], D(client.Call(p[1], "CanQuickSave"))["extraInfo"]);
          // SignOut answers with the server's logout address, the same address the fixture polls.
          Assert.Equal(_cloud.Url + "logout", client.Call(p[1], "SignOut", new { cloudService = p[0] }));
          Assert.Equal(false, client.Call(p[1], "IsAuthCloud", cloud));
        }
      }
    }

    [Fact]
    public void GoogleDriveOpenWithSignsInThroughDotNetOpenAuthAndOpensTheFile()
    {
      using (var client = Browser())
      {
        // A state query shaped like a Google Drive "open with" request: the action, a list of file
        // ids and a user id. The site answers by redirecting to the bare page.
        var page = client.Get("tViews.aspx?state=" + Uri.EscapeDataString("{\"action\":\"open\",\"ids\":[\"/Sample2.xml\"],\"userId\":\"1\"}"));
        Assert.EndsWith("/tViews.aspx", page.Headers.Location.OriginalString);
        // Loading the page again then redirects to Google's authorize address, which carries the
        // redirect_uri itself.
        string authorize = client.Get("tViews.aspx").Headers.Location.AbsoluteUri;
        Assert.StartsWith("https://accounts.google.com/o/oauth2/auth?prompt=select_account&response_type=code&client_id=&redirect_uri=", authorize);
        var address = new Uri(new Uri(_cloud.Url), new Uri(authorize).PathAndQuery);
        using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
        {
          var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "user", "planner" }, { "password", "Velvario1" } });
          // Here the site answers the returning code with 200 OK rather than with the redirect
          // that SignIn expects.
          Assert.Equal(HttpStatusCode.OK, client.Http.GetAsync(http.PostAsync(address, form).Result.Headers.Location).Result.StatusCode);
        }
        Assert.Equal(true, client.Call("tViews.aspx", "IsAuthCloud", new { cloud = "googledrive" }));
        // OpenFile reports the file named in the state, so the pending open ran after sign-in.
        Assert.Equal("Sample2.xml", client.Packet("OpenFile")["mppFileName"]);
        // The share link holds the cloud prefix and the escaped file id.
        Assert.Equal(_site.BaseUrl + "tViews.aspx?mppFile=GoogleDrive://%2FSample2.xml", client.Call("tViews.aspx", "ShareLink"));
      }
    }

    [Fact]
    public void SavedCloudPlanReadsBackWithTheChangeThroughItsShareLink()
    {
      string link;
      using (var client = Browser())
      {
        SignIn(client, "https://www.dropbox.com/1/oauth2/authorize?state=dropbox&redirect_uri=");
        Assert.Equal(false, D(client.Call("tViews.aspx", "OpenCloudDocument", new { cloud = "dropbox", fileId = "/Sample.xml" }))["Error"]);
        client.Packet("OpenFile");
        // Switching the table gives the save a visible change to write.
        client.Packet("SwitchToTable", new { tableName = "Cost", viewName = "Gantt Chart" });
        Assert.Equal("Saving the project...", client.Packet("CanQuickSave")["SuccessMessage"]);
        var saved = client.Packet("QuickSaveDoc"); // as mpp: the replacement library writes Project XML
        Assert.Equal(false, saved["Error"]);
        Assert.Equal("The project has been saved.", saved["SuccessMessage"]);
        // Reads the server's copy on disk, proving the quick save reached the cloud.
        Assert.Contains("Table=\"kTable_Cost\"", File.ReadAllText(Path.Combine(_cloud.Plans, "Sample.xml")));
        client.Packet("SwitchToTable", new { tableName = "Tracking", viewName = "Gantt Chart" });
        // A second change, written back with an explicit overwrite as xml.
        saved = client.Packet("SaveCloudOverwriteDocument", new { cloud = "dropbox", name = "Sample Project", fileId = "/Sample.xml", saveType = "xml" });
        Assert.Equal("Project Viewer 365 - Sample.xml (dropbox)", saved["pageTitle"]);
        link = (string)client.Call("tViews.aspx", "ShareLink");
        Assert.Equal(_site.BaseUrl + "tViews.aspx?mppFile=Dropbox://%2FSample.xml", link);
        // Once the user is signed out of the plan's cloud, no share link can be made.
        client.Call("tViews.aspx", "SignOut", new { cloudService = "dropbox" });
        Assert.Equal("", client.Call("tViews.aspx", "SignOut", new { cloudService = "onedrive" })); // not signed in there
        Assert.Equal("Links cannot be shared for files opened from this location.", client.Call("tViews.aspx", "ShareLink"));
      }
      // A fresh session opens the link's path, as a new visitor would.
      using (var client = Browser(link.Substring(_site.BaseUrl.Length)))
      {
        var init = client.Packet("Initialize");
        Assert.Equal("Dropbox", init["cloudLocation"]);
        SignIn(client, "https://www.dropbox.com/1/oauth2/authorize?redirect_uri="); // no state: the session's cloud
        Assert.Equal(false, D(client.Call("tViews.aspx", "OpenCloudDocument", new { cloud = "Dropbox", fileId = init["sharedFileId"] }))["Error"]);
        client.Packet("OpenFile");
        // The first task table listed is Tracking, so the overwrite was saved and read back.
        Assert.Equal("Tracking", ((object[])client.Packet("MoreTablesDialog", new { viewName = "Gantt Chart" })["TaskTables"])[0]);
      }
    }

    [Fact]
    public void SharePointSignsInByClaimsAndItsShareLinkNamesTheSite()
    {
      string link;
      using (var client = Browser())
      {
        // Unlike IsAuthCloud, this method answers with strings: "false", the site URL, or "true".
        Assert.Equal("false", client.Call("tViews.aspx", "IsAuthSharepoint"));
        string authorize = (string)client.Call("tViews.aspx", "SetSharepointUrlAndAction", new { url = _sharePointSite, action = "open" });
        Assert.Equal(_sharePointSite, client.Call("tViews.aspx", "IsAuthSharepoint")); // known site, not signed in
        SignIn(client, authorize);
        Assert.Equal("true", client.Call("tViews.aspx", "IsAuthSharepoint"));
        Assert.Equal(true, client.Call("tViews.aspx", "SharepointAuth", new { username = ProjectServerFixture.OnlineUser, password = ProjectServerFixture.Password }));
        // A refused sign-in surfaces from client.Call as an InvalidOperationException carrying the
        // site's message.
        var refused = Assert.Throws<InvalidOperationException>(() => client.Call("tViews.aspx", "SharepointAuth", new { username = ProjectServerFixture.OnlineUser, password = "wrong" }));
        Assert.Contains("Authentication Failure", refused.Message);
        client.Call("tViews.aspx", "OpenCloudDocument", new { cloud = "sharepoint", fileId = "/Sample2.xml" });
        link = (string)client.Call("tViews.aspx", "ShareLink");
        // A SharePoint link includes the site address before the file path.
        Assert.Equal(_site.BaseUrl + "tViews.aspx?mppFile=SharePoint://" + _sharePointSite + "://Sample2.xml", link);
        // The older SharePoint model is signed in by nothing in the site: its open and save answer an error.
        Assert.Equal(true, client.Packet("OpenSharepointDocument", new { fileId = "/Sample2.xml" })["Error"]);
        Assert.Equal(true, client.Packet("SaveSharepointDocument", new { name = "Sample2", saveType = "xml" })["Error"]);
      }
      using (var client = Browser(link.Substring(_site.BaseUrl.Length)))
      {
        // The link alone gives the new session the site before anyone signs in.
        Assert.Equal(_sharePointSite, client.Call("tViews.aspx", "IsAuthSharepoint"));
        SignIn(client, "https://login.microsoftonline.com/common/oauth2/authorize?redirect_uri=");
        Assert.Equal(false, D(client.Call("tViews.aspx", "OpenCloudDocument", new { cloud = "sharepoint", fileId = client.Packet("Initialize")["sharedFileId"] }))["Error"]);
        Assert.Equal("SharePoint", client.Packet("CanQuickSave")["extraInfo"]);
      }
    }

    [Fact]
    public void CloudMistakesReachTheUser()
    {
      using (var client = Browser())
      {
        // Listing Box before signing in returns a single item whose Name carries the service's
        // error.
        var items = (object[])client.Call("tViews.aspx", "ListFilesInFolder", new { cloud = "box", folderId = "/", extensions = new[] { ".xml" } });
        Assert.Contains("invalid_token", (string)D(Assert.Single(items))["Name"]); // not signed in: the service's answer
        client.Open(Path.Combine(SiteFixture.Root, "tests", "data", "Sample.xml"));
        // A plan opened from a local path gets this message instead of a cloud save.
        Assert.Equal("Your changes are kept while the project is open. Save the project to keep them.", client.Packet("CanQuickSave")["SuccessMessage"]);
        Assert.Equal("Links cannot be shared for files opened from this location.", client.Call("tViews.aspx", "ShareLink"));
        SignIn(client, "https://www.box.com/api/oauth2/authorize?state=box&redirect_uri=", user: "viewer"); // may read, not save
        // A file that does not exist is reported as a permission problem.
        Assert.Equal("You do not have permission to view this file on box.", client.Packet("OpenCloudDocument", new { cloud = "box", fileId = "/Missing.xml" })["ErrorMessage"]);
        Assert.Equal(false, client.Packet("OpenCloudDocument", new { cloud = "box", fileId = "/Sample2.xml" })["Error"]);
        // The viewer account can open the plan, but saving it back is refused with 403.
        var saved = client.Packet("SaveCloudOverwriteDocument", new { cloud = "box", name = "Sample2", fileId = "/Sample2.xml", saveType = "xml" });
        Assert.Contains("(403) Forbidden", (string)saved["ErrorMessage"]);
      }
    }
  }
}
