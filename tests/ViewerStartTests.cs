/*
 * Checks how a session reaches the viewer and how a plan gets into it. This covers the PIN form,
 * LogOn's licence-seat answer and the first packets, then several ways a plan arrives: URL with
 * password, upload handler, upload form, SOAP upload, web address and server folders. The
 * recent-files menu, new, close and log off are checked last. Sample.xml and Sample2.xml differ in
 * finish date, so FinishDate shows which plan the session holds after each step. Tests that need
 * settings run inside WithSettings and give their client the PIN cookie with WithPin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace ProjectViewer.Tests
{
  /// <summary>The viewer's start: the PIN page, the page and its first packets, opening a plan every way, recent files, new, close and log off.</summary>
  [Collection("site")]
  public class ViewerStartTests
  {
    private const string Pin = SiteFixture.Pin;
    private readonly SiteFixture _site;
    public ViewerStartTests(SiteFixture site) { _site = site; }

    /// <summary>
    /// Test plans live under tests/data in the repository root.
    /// </summary>
    private static string Data(string name) { return Path.Combine(SiteFixture.Root, "tests", "data", name); }

    /// <summary>
    /// Escaping keeps the path's backslashes, colons and spaces intact in the query.
    /// </summary>
    private static string Url(string plan) { return "tViews.aspx?mppfile=" + Uri.EscapeDataString(plan); }

    /// <summary>Sample2.xml finishes a day after Sample.xml: the plan in the session by its finish date.</summary>
    private static string FinishDate(SiteClient viewer) { return (string)viewer.Packet("ProjectInformation")["FinishDate"]; }

    /// <summary>
    /// Depth-first: returns the first item, in menu order, whose id matches, or null. Items without
    /// an id are skipped along with their submenus. A null submenuItems ends the descent, while an
    /// item with an id but no submenuItems key would throw.
    /// </summary>
    private static Dictionary<string, object> Find(object items, string id)
    {
      foreach (Dictionary<string, object> item in (IEnumerable)items)
      {
        if (!item.ContainsKey("id")) continue;
        var found = (string)item["id"] == id ? item : item["submenuItems"] == null ? null : Find(item["submenuItems"], id);
        if (found != null) return found;
      }
      return null;
    }

    private static string ViewState(string form)
    {
      // Takes the hidden __VIEWSTATE value from the form's HTML. When no match is found, the group
      // value is an empty string.
      return Regex.Match(form, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
    }

    private HttpResponseMessage PostPin(SiteClient viewer, string form, string pin, bool remember)
    {
      // The view state is sent back with the PIN so the page treats the post as its own postback.
      var fields = new Dictionary<string, string> { { "__VIEWSTATE", ViewState(form) }, { "PIN", pin } };
      // A checked checkbox posts "on"; leaving the field out means not remembered.
      if (remember) fields["remember"] = "on";
      return viewer.Http.PostAsync(_site.BaseUrl + "Default.aspx", new FormUrlEncodedContent(fields)).Result;
    }

    [Fact]
    public void PinPageLetsTheViewerOpenOnlyWithTheRightPin()
    {
      using (var anyone = new SiteClient(_site))
        Assert.EndsWith("tViews.aspx", anyone.Get("Default.aspx").Headers.Location.OriginalString);
      _site.WithSettings(() =>
      {
        using (var user = new SiteClient(_site))
        {
          // With the PIN required, asking for the viewer redirects to the PIN page.
          Assert.EndsWith("Default.aspx", user.Get(Url(Data("Sample2.xml"))).Headers.Location.OriginalString);
          string form = user.GetText("Default.aspx");
          Assert.Contains("name=\"PIN\"", form);
          Assert.DoesNotContain("Invalid PIN", form);
          // A wrong PIN shows the form again with the message.
          Assert.Contains("Invalid PIN", PostPin(user, form, "1111", false).Content.ReadAsStringAsync().Result);
          Assert.EndsWith("tViews.aspx", PostPin(user, form, Pin, true).Headers.Location.OriginalString);
          // Remember keeps the PIN in a cookie that later requests carry.
          Assert.Equal(Pin, user.Cookies.GetCookies(new Uri(_site.BaseUrl))["PIN"].Value);
          Assert.Equal(HttpStatusCode.OK, user.Get("tViews.aspx").StatusCode);
          // The plan asked for before the PIN page, Sample2.xml, is the one open after the PIN.
          Assert.Equal("01/24/2024", FinishDate(user));
          Assert.Equal("Gantt Chart", user.Packet("OpenFile")["upperView"]);
        }
        // A new client with the cookie goes straight through without the form.
        using (var back = new SiteClient(_site).WithPin())
          Assert.Equal(HttpStatusCode.OK, back.Get(Url(Data("Sample.xml"))).StatusCode);
      });
    }

    [Fact]
    public void ViewerStartsBehindTheLicenceSeatCheckWithItsMenusToolbarAndViewBar()
    {
      using (var viewer = new SiteClient(_site))
      {
        Assert.Contains("<h1>Sample Project</h1>", viewer.GetText(Url(Data("Sample.xml"))));
        var seat = viewer.Packet("LogOn");
        // With no free licence seat, LogOn answers with an error whose message is the licence
        // page's address.
        Assert.True((bool)seat["Error"]);
        Assert.Equal("Management/License.aspx", seat["ErrorMessage"]);
        Assert.Equal(HttpStatusCode.OK, viewer.Get("Management/License.aspx").StatusCode);

        // Initialize still answers without error after the refused LogOn.
        var start = viewer.Packet("Initialize");
        Assert.False((bool)start["Error"]);
        Assert.Equal("Themes/StandardRibbon/", start["themePath"]);
        var opened = viewer.Packet("OpenFile");
        var bar = ((object[])opened["viewBarItems"]).Cast<Dictionary<string, object>>().Select(v => (string)v["title"]).ToList();
        // The view bar starts with the Gantt chart and ends with More Views.
        Assert.Equal(new[] { "Gantt Chart", "More Views" }, new[] { bar.First(), bar.Last() });
        Assert.Contains("Resource Sheet", bar);
        Assert.Equal("Sample Project", opened["pageHeader"]);

        var menus = viewer.Packet("GetMenuItems")["menuItems"];
        Assert.True((bool)Find(menus, "TaskInformationMenuItem")["enabled"]);
        // On the Gantt chart, task information is enabled and resource information is not.
        Assert.False((bool)Find(menus, "ResourceInformationMenuItem")["enabled"]);
        Assert.Equal("ShowOpenSubmenu()", ((Dictionary<string, object>)((object[])viewer.Packet("GetToolbarItems")["toolbarItems"])[0])["action"]);
        Assert.True((bool)Find(viewer.Packet("GetViewMenuItems", new { currentViewName = "Gantt Chart" })["menuItems"], "Gantt Chart_ViewMenuItem")["isChecked"]);
        // Each string array holds language keys; toolbar and animated-menu entries pack several
        // keys separated by spaces.
        var menuText = viewer.Packet("InitMenuItems", new
        {
          toolBarTips = new[] { "kFile_Open" }, hpvToolbar = new[] { "kFile kFile_Open tbOpen" }, menuAllow = new string[0],
          projectSortLang = new[] { "kProject_Sort_StartDate" }, projectSortResLang = new string[0], animMenuKeys = new[] { "kFile_Open kFile_Close" }
        });
        Assert.Equal("Open", ((object[])menuText["TBTips"])[0]);
        Assert.Equal("English", menuText["LanguageName"]);
        Assert.Equal("by Start Date", ((Dictionary<string, object>)((object[])menuText["ProjectSortTaskLang"])[0])["one"]);
        Assert.Equal("by Priority", viewer.Packet("GetSubmenusNames")["sortByPriority"]);
        Assert.Equal("ENG", viewer.Call("tViews.aspx", "ShortLanguage"));
      }
    }

    [Fact]
    public void PlanInTheUrlOpensWithItsPasswordAndCheckPasswordOpensItAfterwards()
    {
      string plan = Path.Combine(Path.GetTempPath(), "ViewerStartProtected.xml");
      // Writes a copy of Sample2.xml with a password hash element placed before Title, so opening
      // it needs "secret".
      File.WriteAllText(plan, File.ReadAllText(Data("Sample2.xml")).Replace("<Title>", "<PasswordHash>" + EltaVo.MPPPassword.Hash("secret") + "</PasswordHash><Title>"));
      using (var viewer = new SiteClient(_site))
      {
        // The password comes in the query; the packet call below checks it opened.
        viewer.Get(Url(plan) + "&pass=secret&passSub1=none");
        Assert.False((bool)viewer.Packet("Initialize")["Error"]);
        Assert.Equal("01/24/2024", FinishDate(viewer));
      }
      using (var viewer = new SiteClient(_site))
      {
        viewer.Open(plan);
        // Without the password in the URL, Initialize refuses the plan.
        Assert.Equal("The password is not correct.", viewer.Packet("Initialize")["ErrorMessage"]);
        Assert.False((bool)viewer.Call("tViews.aspx", "CheckPassword", new { password = "wrong", formname = plan }));
        // A correct CheckPassword for the same path opens the plan in the session.
        Assert.True((bool)viewer.Call("tViews.aspx", "CheckPassword", new { password = "secret", formname = plan }));
        Assert.Equal("01/24/2024", FinishDate(viewer));
      }
    }

    [Fact]
    public void UploadedPlanOpensThroughTheHandlerTheFormAndTheWebService()
    {
      byte[] sample2 = File.ReadAllBytes(Data("Sample2.xml"));
      using (var viewer = new SiteClient(_site))
      {
        // An empty upload is answered with an empty body.
        Assert.Equal("", viewer.Http.PostAsync(_site.BaseUrl + "Files/Uploader1.ashx", new ByteArrayContent(new byte[0])).Result.Content.ReadAsStringAsync().Result);
        // The answer is an id ending in .mpp, which then opens like a path.
        string id = viewer.Http.PostAsync(_site.BaseUrl + "Files/Uploader1.ashx", new ByteArrayContent(sample2)).Result.Content.ReadAsStringAsync().Result;
        Assert.EndsWith(".mpp", id);
        viewer.Open(id);
        Assert.Equal(id, viewer.Packet("OpenFile")["mppFileName"]);
        Assert.Equal("01/24/2024", FinishDate(viewer));

        // Read once for its view state, reused by both posts.
        string form = viewer.GetText("CustomOpen.aspx");
        Func<string, HttpResponseMessage> postFile = name =>
        {
          // Part names are quoted as the form's fields expect in Content-Disposition.
          var fields = new MultipartFormDataContent { { new StringContent(ViewState(form)), "\"__VIEWSTATE\"" }, { new StringContent("Open"), "\"cmdSubmit\"" } };
          fields.Add(new ByteArrayContent(sample2), "\"txtMPPFile\"", "\"" + name + "\"");
          return viewer.Http.PostAsync(_site.BaseUrl + "CustomOpen.aspx", fields).Result;
        };
        // The file's name decides the outcome: a .xml name stays on the form, while a .mpp name
        // redirects to the viewer.
        Assert.Equal(HttpStatusCode.OK, postFile("Plan2.xml").StatusCode);
        Assert.EndsWith("tViews.aspx", postFile("Plan2.mpp").Headers.Location.OriginalString);
        Assert.Equal("Plan2.mpp", viewer.Packet("OpenFile")["mppFileName"]);
      }
      // Sends a hand-built SOAP envelope with the plan as base64 through a client without cookies.
      // It returns the text inside UploadFileResult, or an empty string when that element is
      // missing.
      Func<string, string> soapUpload = password =>
      {
        string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
          + "<UploadFile xmlns=\"http://uploader.example/webservices/\"><f>" + Convert.ToBase64String(sample2) + "</f><password>" + password + "</password></UploadFile></soap:Body></soap:Envelope>";
        var request = new StringContent(envelope, Encoding.UTF8, "text/xml");
        request.Headers.Add("SOAPAction", "\"http://uploader.example/webservices/UploadFile\"");
        using (var client = new HttpClient())
          return Regex.Match(client.PostAsync(_site.BaseUrl + "Files/Uploader.asmx", request).Result.Content.ReadAsStringAsync().Result, "<UploadFileResult>(.*)</UploadFileResult>").Groups[1].Value;
      };
      // Outside WithSettings, no uploader password is set, so every upload is refused.
      Assert.Equal("Please set the password first!", soapUpload("up"));
      _site.WithSettings(() =>
      {
        Assert.Equal("Incorrect password!", soapUpload("down"));
        string id = soapUpload("up");
        // UploaderCache YES: the plan is kept on disk, in the folder the site ships.
        string kept = Path.Combine(SiteFixture.Root, "Velvario.Web", "src", "Files", "Mpp", id);
        // The id is printed if the assertion fails.
        Assert.True(File.Exists(kept), id);
        using (var viewer = new SiteClient(_site).WithPin())
        {
          viewer.Open(id);
          Assert.Equal("01/24/2024", FinishDate(viewer));
        }
        File.Delete(kept);
      }, "UploaderPassword", "up", "UploaderCache", "YES");
    }

    [Fact]
    public void OpenUrlReadsThePlanAtAWebAddress()
    {
      // Port 0 lets the system pick a free port, which is released at once for HttpListener to
      // take.
      var free = new TcpListener(IPAddress.Loopback, 0);
      free.Start();
      string root = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
      free.Stop();
      var server = new HttpListener();
      server.Prefixes.Add(root);
      server.Start();
      // Serves Sample2.xml at one path and answers 404 with an empty body elsewhere. The loop ends
      // when Stop makes GetContext throw, which the catch swallows.
      new Thread(() =>
      {
        try
        {
          while (true)
          {
            var context = server.GetContext();
            byte[] body = context.Request.Url.AbsolutePath == "/plans/Sample2.xml" ? File.ReadAllBytes(Data("Sample2.xml")) : new byte[0];
            context.Response.StatusCode = body.Length > 0 ? 200 : 404;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
          }
        }
        catch (Exception) { }
      }) { IsBackground = true }.Start();
      try
      {
        using (var viewer = new SiteClient(_site))
        {
          viewer.Open(Data("Sample.xml"));
          Assert.False((bool)viewer.Packet("OpenUrl", new { urlAddress = root + "plans/Sample2.xml" })["Error"]);
          Assert.Equal("01/24/2024", FinishDate(viewer));
          var missing = viewer.Packet("OpenUrl", new { urlAddress = root + "plans/Missing.xml" });
          Assert.Contains("is not a Microsoft Project XML file", (string)missing["ErrorMessage"]);
          // A failed OpenUrl leaves the plan opened before it in the session.
          Assert.Equal("01/24/2024", FinishDate(viewer));
        }
      }
      finally
      {
        server.Stop();
      }
    }

    [Fact]
    public void ServerFolderListsTheServerLinksAndOpensAPlanFromThem()
    {
      string folder = Path.Combine(Path.GetTempPath(), "ViewerStartFolder");
      string plan = Path.Combine(folder, "Plan.mpp");
      // The folder holds a subfolder, a plan copied under a .mpp name and a text file.
      Directory.CreateDirectory(Path.Combine(folder, "Archive"));
      File.Copy(Data("Sample2.xml"), plan, true);
      File.WriteAllText(Path.Combine(folder, "Notes.txt"), "not a plan");
      _site.WithSettings(() =>
      {
        using (var viewer = new SiteClient(_site).WithPin())
        {
          viewer.Open(Data("Sample.xml"));
          var links = viewer.Packet("GetMppFolderPathPacket");
          Assert.Equal("Open from Server", links["MppFolderPath"]);
          // The links are listed in setting order, each with its icon below.
          Assert.Equal(new object[] { folder, plan }, links["MppPathOptions"]);
          Assert.Equal(new object[] { "Images/Folder.ico", "Images/ProjectViewer.ico" }, links["Icons"]);

          string rows = (string)viewer.Packet("BrowseMppFolder", new { path = folder })["Options"];
          Assert.Contains("id='" + Path.Combine(folder, "Archive") + "'", rows);
          Assert.Contains("id='" + plan + "'", rows);
          // Listing shows subfolders and plans but not other files; a folder that does not exist
          // answers with Error.
          Assert.DoesNotContain("Notes.txt", rows);
          Assert.True((bool)viewer.Packet("BrowseMppFolder", new { path = Path.Combine(folder, "Gone") })["Error"]);

          Assert.False((bool)viewer.Packet("OpenMppFile", new { path = plan })["Error"]);
          Assert.Equal("01/24/2024", FinishDate(viewer));
          Assert.True((bool)viewer.Packet("OpenMppFile", new { path = Path.Combine(folder, "Gone.mpp") })["Error"]);
          foreach (string page in new[] { "tViews.aspx", "Views.aspx" }) // nothing outside the server links
          {
            // Both pages refuse paths outside the configured links with the same message form.
            Assert.Equal("The path is not in a server folder: " + Path.GetTempPath(), ((Dictionary<string, object>)viewer.Call(page, "BrowseMppFolder", new { path = Path.GetTempPath() }))["ErrorMessage"]);
            Assert.Equal("The path is not in a server folder: " + Data("Sample.xml"), ((Dictionary<string, object>)viewer.Call(page, "OpenMppFile", new { path = Data("Sample.xml") }))["ErrorMessage"]);
          }
        }
      }, "ServerLink1", folder, "ServerLink2", plan);
    }

    /// <summary>Opens Sample.xml in a new session whose browser keeps the RecentFiles cookie (JSON, which System.Net.Cookie refuses, so sent by hand; the page reads it only from a browser it knows takes cookies).</summary>
    private void OpenWithRecentFiles(SiteClient viewer, string recentFiles)
    {
      // With UseCookies off, the handler leaves the hand-written Cookie header in place; the
      // User-Agent presents a browser.
      using (var browser = new HttpClient(new HttpClientHandler { UseCookies = false }))
      {
        var page = new HttpRequestMessage(HttpMethod.Get, _site.BaseUrl + Url(Data("Sample.xml")));
        page.Headers.Add("Cookie", "RecentFiles=" + recentFiles);
        page.Headers.Add("User-Agent", "Mozilla/5.0");
        // The session cookie the page sets is copied into the viewer's container, so later calls
        // continue the session that read RecentFiles.
        string session = string.Join(";", browser.SendAsync(page).Result.Headers.GetValues("Set-Cookie"));
        viewer.Cookies.Add(new Uri(_site.BaseUrl), new Cookie("ASP.NET_SessionId", Regex.Match(session, "ASP.NET_SessionId=([^;]+)").Groups[1].Value));
      }
    }

    [Fact]
    public void RecentFilesNewCloseAndLogOff()
    {
      using (var viewer = new SiteClient(_site))
      {
        // One cloud entry in the JSON the page reads.
        OpenWithRecentFiles(viewer, "[{\"Cloud\":\"Dropbox\",\"FileName\":\"Cloud plan.xml\",\"Url\":\"tViews.aspx?mppFile=Dropbox://7\"}]");
        var menus = viewer.Packet("GetMenuItems")["menuItems"];
        var recent = ((object[])Find(menus, "OpenRecent")["submenuItems"]).Cast<Dictionary<string, object>>().Single();
        Assert.Equal("Cloud plan.xml", recent["title"]);
        // The entry's action navigates to its stored Url.
        Assert.Equal("window.location.href=\"tViews.aspx?mppFile=Dropbox://7\";", recent["action"]);
        Assert.Equal("Exit(\"\")", Find(menus, "FileCloseMenuItem")["action"]);

        var created = viewer.Packet("NewFile");
        // NewFile makes an empty plan named Project1 shown in the Gantt chart.
        Assert.Equal(new object[] { "Project1", "Project1", "Gantt Chart" }, new[] { created["mppFileName"], created["pageHeader"], created["upperView"] });
        viewer.Open(Data("Sample2.xml"));
        Assert.Null(viewer.Call("tViews.aspx", "CloseFile"));
        // After Sample2.xml is opened and then closed, OpenFile brings back the Project1 made
        // before it.
        Assert.Equal("Project1", viewer.Packet("OpenFile")["mppFileName"]);
        // LogOut, like CloseFile, answers with a null "d".
        Assert.Null(viewer.Call("tViews.aspx", "LogOut", new { GUID = Guid.NewGuid().ToString() }));
      }
      using (var viewer = new SiteClient(_site))
      {
        OpenWithRecentFiles(viewer, "not-json");
        // A cookie that is not JSON yields an empty recent list rather than an error.
        Assert.Empty((object[])Find(viewer.Packet("GetMenuItems")["menuItems"], "OpenRecent")["submenuItems"]);
      }
    }
  }
}
