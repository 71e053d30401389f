/*
 * Tests the site's server-backed jobs over HTTP: opening plans from an ODBC data source, logging
 * on to Project Server kinds served by ProjectServerFixture, licence checks, and the admin pages
 * that edit and test settings. Tests call page methods and packets through SiteClient. For
 * server-rendered forms, PostBack scrapes the page's current field values and posts them back with
 * overrides, as a browser would. The licence and admin tests compare web.config bytes before and
 * after. The admin test restores the file in a finally block and waits for the application
 * restart, so later tests see the original settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace ProjectViewer.Tests
{
  /// <summary>The jobs through servers, from the site's start: ODBC (MariaDB), Project Server (its stand-in), the licence and the admin pages.</summary>
  [Collection("site")]
  public class ServerJobsTests : IClassFixture<ProjectServerFixture>
  {
    private readonly SiteFixture _site;
    private readonly ProjectServerFixture _server;
    private static readonly string Data = Path.Combine(SiteFixture.Root, "tests", "data");
    private static readonly string WebConfig = Path.Combine(SiteFixture.Root, "Velvario.Web", "src", "web.config");

    public ServerJobsTests(SiteFixture site, ProjectServerFixture server) { _site = site; _server = server; }

    /// <summary>
    /// Casts a deserialized JSON object to its dictionary form; anything else throws
    /// InvalidCastException.
    /// </summary>
    private static Dictionary<string, object> D(object o) { return (Dictionary<string, object>)o; }

    /// <summary>
    /// Every viewer starts with a plan already open, so tests can check that a failed operation
    /// leaves that plan in place.
    /// </summary>
    private SiteClient Viewer(string plan = "Sample.xml")
    {
      var c = new SiteClient(_site);
      c.Open(Path.Combine(Data, plan));
      return c;
    }

    /// <summary>The values a browser posts for the page's form (text, hidden and password inputs, ticked boxes, chosen options, text areas), then the given name/value pairs.</summary>
    private HttpResponseMessage PostBack(SiteClient c, string path, params string[] fields)
    {
      // Fetches the page first so the post carries its current form state, hidden fields included.
      string html = c.GetText(path);
      var form = new Dictionary<string, string>();
      foreach (Match m in Regex.Matches(html, "<input ([^>]*)>"))
      {
        // Attributes are parsed only in name="value" form, and a duplicate attribute name makes
        // ToDictionary throw. An input without a type counts as text, and one without a name is
        // skipped. A checkbox is posted as "on" only when it carries a quoted checked attribute.
        var a = Regex.Matches(m.Groups[1].Value, "(\\w+)=\"([^\"]*)\"").Cast<Match>().ToDictionary(x => x.Groups[1].Value, x => WebUtility.HtmlDecode(x.Groups[2].Value));
        string type = a.ContainsKey("type") ? a["type"] : "text";
        if (!a.ContainsKey("name")) continue;
        if (type == "text" || type == "hidden" || type == "password") form[a["name"]] = a.ContainsKey("value") ? a["value"] : "";
        else if (type == "checkbox" && a.ContainsKey("checked")) form[a["name"]] = "on";
      }
      // A select is posted only if its chosen option is written with selected before value;
      // otherwise the field is left out.
      foreach (Match m in Regex.Matches(html, "<select name=\"(\\w+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
      {
        Match o = Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
        if (o.Success) form[m.Groups[1].Value] = o.Groups[1].Value;
      }
      foreach (Match m in Regex.Matches(html, "<textarea[^>]*name=\"(\\w+)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
      {
        // Text area content is HTML-decoded and trimmed before it is posted.
        form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value).Trim();
      }
      // Extra fields are name/value pairs that override scraped values; an odd count throws
      // IndexOutOfRangeException.
      for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
      return c.Http.PostAsync(_site.BaseUrl + path, new FormUrlEncodedContent(form)).Result;
    }

    private static string Text(HttpResponseMessage answer) { return answer.Content.ReadAsStringAsync().Result; }

    [Fact]
    public void OdbcOffersTheAllowedSourceListsItsProjectsAndOpensOne()
    {
      using (var c = Viewer())
      {
        var init = D(c.Call("tViews.aspx", "InitOpenODBC"));
        Assert.Equal(new object[] { "VelvarioSample" }, (object[])init["Options"]);
        Assert.Equal(new object[] { "DSN=VelvarioSample" }, (object[])init["DSN"]);
        // The connection string must match one the settings allow; the answer lists projects with
        // ID, name and owner.
        var list = D(c.Call("tViews.aspx", "ConnectToOdbc", new { connectionString = "DSN=VelvarioSample" }));
        Assert.False((bool)list["Error"]);
        var projects = ((object[])list["Projects"]).Select(D).ToList();
        Assert.Equal(new[] { "Sample", "Sample2" }, projects.Select(p => (string)p["ProjectName"]));
        Assert.All(projects, p => Assert.Equal("Test Author", p["Owner"]));
        // The ID comes from the listing rather than being hard-coded, then is used to open that
        // project.
        string id = (string)projects.Single(p => (string)p["ProjectName"] == "Sample2")["ID"];
        Assert.False((bool)D(c.Call("tViews.aspx", "OpenMppFromOdbc", new { id = id, dataSource = "DSN=VelvarioSample" }))["Error"]);
        // After the open, task 3 is the opened plan's task, with one predecessor and two resources
        // in this order.
        var task = c.Packet("TaskProperties", new { taskId = 3 });
        Assert.Equal("Functional specification", task["Name"]);
        Assert.Equal("Requirements", D(((object[])task["Predecesors"])[0])["TaskName"]);
        Assert.Equal(new[] { "Alice", "Paper" }, ((object[])task["Resources"]).Select(r => (string)D(r)["ResourceName"]));
        var info = c.Packet("ProjectInformation");
        Assert.Equal("01/08/2024", info["StartDate"]);
        Assert.Equal("01/24/2024", info["FinishDate"]);
      }
    }

    [Fact]
    public void OdbcRefusesSourcesTheSettingsDoNotAllowAndReportsWhatItCannotRead()
    {
      using (var c = Viewer())
      {
        // Each of the three strings must be refused with the same message and an empty project
        // list.
        foreach (string connection in new[] {
          "DRIVER={MariaDB Unicode};SERVER=localhost;DATABASE=velvario_msp;UID=velvario;PWD=velvario", // not a data source the settings name
          "DSN=VelvarioSample;DATABASE=mysql", // nothing but a user and password may be added
          "DSN=VelvarioSample;PWD=wrong" })
        {
          var list = D(c.Call("tViews.aspx", "ConnectToOdbc", new { connectionString = connection }));
          Assert.True((bool)list["Error"], connection);
          Assert.Equal("No connection to ODBC", list["ErrorMessage"]);
          Assert.Empty((object[])list["Projects"]);
        }
        // The data source is checked against the allowed list before the project id is looked up,
        // and each failure has its own message.
        var other = D(c.Call("tViews.aspx", "OpenMppFromOdbc", new { id = "1", dataSource = "DSN=Other" }));
        Assert.Equal("The data source is not allowed: DSN=Other", other["ErrorMessage"]);
        var missing = D(c.Call("tViews.aspx", "OpenMppFromOdbc", new { id = "9", dataSource = "DSN=VelvarioSample" }));
        Assert.Equal("The data source has no project 9.", missing["ErrorMessage"]);
        Assert.Equal("Specification", c.Packet("TaskProperties", new { taskId = 3 })["Name"]); // the open plan stays
      }
    }

    /// <summary>Options dialog (cookies), logon page, projects page, a project opened; then the same project by its ProjectServer:// address.</summary>
    [Fact]
    public void ProjectServerLogOnListsAndOpensProjectsFor2007AndProjectOnline()
    {
      // The same steps run for the 2007 path and the Online path, each with its own user.
      foreach (string[] s in new[] { new[] { "/pwa", ProjectServerFixture.User }, new[] { "/sites/pwa", ProjectServerFixture.OnlineUser } })
      {
        string url = _server.BaseUrl + s[0];
        using (var c = Viewer())
        {
          Assert.Equal("Valid", c.Call("tViews.aspx", "TestConnection", new { projectServerUrl = url }));
          // SetOptions stores the server URL and user name in the session, which is why the logon
          // page then shows both.
          c.Call("tViews.aspx", "SetOptions", new { options = new { Language = "English", CollaborateUsing = "1", ProjectServerUrl = url, UserAccount = 1, Username = s[1] } });
          string logon = c.GetText("MSPCentralLogon.aspx");
          Assert.Contains("Server: " + url, logon);
          Assert.Contains("value=\"" + s[1] + "\" name=\"txtUsername\"", logon);
          // The scraped username is kept and the password and button are added; success is a 302
          // redirect to the projects page.
          var answer = PostBack(c, "MSPCentralLogon.aspx", "txtPassword", ProjectServerFixture.Password, "btnGo", "OK");
          Assert.Equal(HttpStatusCode.Found, answer.StatusCode);
          Assert.Equal("/MSPCentralProjects.aspx", answer.Headers.Location.OriginalString);
          string projects = c.GetText("MSPCentralProjects.aspx");
          Assert.Contains(">Sample</a>", projects);
          Assert.Contains(">Sample2</a>", projects);
          // Asking for a project by name answers with a script that opens it, and the packets that
          // follow read that plan.
          Assert.Contains("<script>Open('MSPCID%3d(", c.GetText("MSPCentralProjects.aspx?project=Sample2"));
          Assert.Equal("Functional specification", c.Packet("TaskProperties", new { taskId = 3 })["Name"]);
          var gantt = c.Packet("SwitchUpperView", new { viewName = "Gantt Chart" });
          Assert.False((bool)gantt["Error"], (string)gantt["ErrorMessage"]);
          // Each Gantt row's task name is in its third cell, at index 2.
          Assert.Contains("Functional specification", ((object[])gantt["rows"]).Select(r => (string)D(((object[])D(r)["Cells"])[2])["Content"]));
          var info = c.Packet("ProjectInformation");
          Assert.Equal("01/08/2024", info["StartDate"]);
          Assert.Equal("01/24/2024", info["FinishDate"]);
          // Opening Sample by address replaces Sample2, so task 3 reads back as Sample's task.
          Assert.Contains("<title>Project Viewer 365 - MSPCID%3d(", c.GetText("tViews.aspx?mppfile=ProjectServer://Sample"));
          Assert.Equal("Specification", c.Packet("TaskProperties", new { taskId = 3 })["Name"]);
        }
      }
    }

    [Fact]
    public void ProjectServerRefusesAWrongPasswordAndWantsALogOnFirst()
    {
      string url = _server.BaseUrl + "/pwa";
      using (var c = Viewer())
      {
        // The /projectserver path fails because the full check also needs a project database the
        // server lacks.
        Assert.Equal("Database Error", c.Call("tViews.aspx", "TestConnection", new { projectServerUrl = _server.BaseUrl + "/projectserver" }));
        c.Call("tViews.aspx", "SetOptions", new { options = new { Language = "English", CollaborateUsing = "1", ProjectServerUrl = url, UserAccount = 1, Username = ProjectServerFixture.User } });
        // Without a logon, the address yields a logon page naming the project and no project id.
        string page = c.GetText("tViews.aspx?mppfile=ProjectServer://Sample2");
        Assert.Contains("<div id=\"MSPSProjectName\">Sample2</div>", page); // not logged on: the page asks for the logon
        Assert.DoesNotContain("MSPCID", page);
        var answer = PostBack(c, "MSPCentralLogon.aspx", "txtPassword", "not-the-password", "btnGo", "OK");
        // A wrong password re-renders the form with 200 instead of redirecting, and the original
        // plan stays open.
        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        Assert.Contains("name=\"txtPassword\"", Text(answer)); // the logon form again
        Assert.Equal("Specification", c.Packet("TaskProperties", new { taskId = 3 })["Name"]);
      }
    }

    [Fact]
    public void LicenceIsNeverValidAndNoKeyIsAccepted()
    {
      // These bytes are saved to prove that the licence attempts leave web.config unchanged.
      byte[] config = File.ReadAllBytes(WebConfig);
      using (var c = Viewer())
      {
        // Without a licence, the LogOn packet points at the licence page as its error.
        Assert.Equal("Management/License.aspx", c.Packet("LogOn")["ErrorMessage"]);
        var model = c.Packet("LicenseModel");
        Assert.StartsWith("No license", (string)model["licenseTypeLabel"]);
        Assert.Equal("There is no valid license for this viewer. Please enter a valid license key.", model["licenseErrorLabel"]);
        var key = c.Packet("ValidateLicenseKey", new { licenseKey = "ABCDE-12345-FGHIJ" });
        Assert.True((bool)key["Error"]);
        Assert.Equal("The license key is not valid.", key["licenseMessageLabel"]);
        Assert.Equal("Project Viewer 365 for Web", c.Packet("AboutModel")["productName"]);
        Assert.Contains("<span id=\"lblLicenseType\">nofile</span>", c.GetText("Management/License.aspx"));
        string answer = Text(PostBack(c, "Management/License.aspx", "tbKey", "ABCDE-12345-FGHIJ", "btnAccept", "OK"));
        Assert.Contains("<span id=\"lblNotValid\">The license key is not valid.</span>", answer);
        Assert.Contains("<span id=\"lblLicenseType\">Invalid license", answer);
      }
      Assert.Equal(config, File.ReadAllBytes(WebConfig));
    }

    /// <summary>
    /// Reloads web.config on each call so it sees writes made by the site. Single throws if the key
    /// is absent or repeated.
    /// </summary>
    private static string Setting(string key)
    {
      return XDocument.Load(WebConfig).Root.Element("appSettings").Elements("add").Single(a => (string)a.Attribute("key") == key).Attribute("value").Value;
    }

    /// <summary>Every write of web.config restarts the site's application at once (Mono): waits until a session opened before it is gone.</summary>
    private static void WaitForRestart(SiteClient probe)
    {
      // Tries up to 240 times at 250 ms, about a minute; a request that hits the restart throws
      // and is retried.
      for (int i = 0; i < 240; i++)
      {
        try
        {
          // An expired session on the probe means the application restarted and lost its in-memory
          // sessions.
          if ((bool)probe.Packet("ProjectInformation")["SessionExpired"]) return;
        }
        catch (Exception) { } // the request that met the restart
        Thread.Sleep(250);
      }
      throw new TimeoutException("the site did not restart after web.config changed");
    }

    [Fact]
    public void AdminPageShowsTheSettingsAndSavesAChangeBack()
    {
      byte[] config = File.ReadAllBytes(WebConfig);
      // The GUID makes the body unique, so reading it back proves this run's save.
      string body = "Sent from the admin test " + Guid.NewGuid().ToString("N");
      try
      {
        using (var admin = new SiteClient(_site))
        using (var probe = Viewer())
        {
          string page = admin.GetText("Admin/Default.aspx");
          Assert.Contains("value=\"" + Setting("MailSender") + "\" name=\"textMailFrom\"", page);
          Assert.Contains("value=\"" + Setting("Session_Timeout") + "\" name=\"textSessionTimeout\"", page);
          Assert.Contains("name=\"checkLoadSubprojects\" checked=\"checked\"", page); // LoadSubprojects Yes
          Assert.Contains("<option selected=\"selected\" value=\"English\">", page);
          // The page's script fills the allowed data sources in before posting.
          PostBack(admin, "Admin/Default.aspx", "textMailBody", body, "DSN", "radioAllowedDSN", "textAllow", Setting("ODBC_ALLOWED_DSN_LIST"), "btnOK", "Apply");
          WaitForRestart(probe);
          Assert.Equal(body, Setting("MailBody"));
          // Settings that were posted with their scraped values must come back unchanged after the
          // save.
          Assert.Equal("viewer@localhost", Setting("MailSender"));
          Assert.Equal("VelvarioSample", Setting("ODBC_ALLOWED_DSN_LIST"));
          Assert.Equal("", Setting("License_Key"));
          Assert.Contains(body + "</textarea>", admin.GetText("Admin/Default.aspx"));
        }
      }
      finally
      {
        // Restores only when the bytes differ, since every write restarts the application.
        if (!config.SequenceEqual(File.ReadAllBytes(WebConfig)))
        {
          // The probe's session is opened before the write so that it exists to expire on restart.
          using (var probe = Viewer())
          {
            File.WriteAllBytes(WebConfig, config);
            WaitForRestart(probe);
          }
        }
      }
    }

    [Fact]
    public void AdminConnectionTestAnswersForServerFoldersAndProjectServers()
    {
      using (var c = new SiteClient(_site))
      {
        // Posts back to the test page with the type and an escaped path, and returns the labelTest
        // span text; the result is empty if no span matches.
        Func<string, string, string> test = (type, path) =>
          Regex.Match(Text(PostBack(c, "Admin/TestConnection.aspx?type=" + type + "&path=" + Uri.EscapeDataString(path))), "<span id=\"labelTest\"[^>]*>([^<]*)").Groups[1].Value;
        Assert.Equal("The connection to the server link succeeded.", test("SL", Data));
        Assert.Equal("The connection to the server link succeeded.", test("SL", "file://" + Data));
        Assert.Equal("The connection to the server link failed.", test("SL", Path.Combine(Data, "nothing")));
        for (int i = 0; i < 3; i++) // each answer is closed: a third test still gets a connection
        {
          Assert.Equal("The connection to the Project Server succeeded.", test("PC", _server.BaseUrl + "/projectserver/"));
        }
        // Under the PC type, /pwa/ is reported as failed while /projectserver/ succeeds.
        Assert.Equal("The connection to the Project Server failed.", test("PC", _server.BaseUrl + "/pwa/"));
        Assert.Equal("The connection to the Project Server failed.", test("PC", "http://127.0.0.1:9/"));
      }
    }
  }
}
