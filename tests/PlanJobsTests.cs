/*
 * These tests drive the desktop page tViews.aspx and the pages next to it, for jobs on an open
 * plan: mailing a view or a share link, editing in update mode, comparing with an uploaded
 * version, following links between projects, resource pools and subprojects. Open loads a plan
 * from tests/data through the mppfile query and then fetches the OpenFile packet. Upload posts a
 * file's bytes to Files/Uploader1.ashx and opens whatever path the handler answers; this is how a
 * pending compare, link or pool upload gets its second plan. Mail tests start a MailSink and read
 * its Maildir after the page reports the mail as sent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using MimeKit;
using Xunit;

namespace ProjectViewer.Tests
{
  /// <summary>Jobs on the open plan: e-mail, update mode, compare, links between projects, subprojects.</summary>
  [Collection("site")]
  public class PlanJobsTests
  {
    private readonly SiteFixture _site;
    public PlanJobsTests(SiteFixture site) { _site = site; }

    private static string Data(string name) { return Path.Combine(SiteFixture.Root, "tests", "data", name); }

    /// <summary>
    /// Debian's SMTP sink (python3-aiosmtpd) on the port of the site's settings (web.config SMTPServerPort on
    /// 127.0.0.1), keeping the mail it receives in a Maildir.
    /// </summary>
    private sealed class MailSink : IDisposable
    {
      /// <summary>
      /// A new folder for each sink, so one test never sees another test's mail.
      /// </summary>
      private readonly string _dir = Path.Combine(Path.GetTempPath(), "velvario-mail-" + Guid.NewGuid().ToString("N"));
      private readonly Process _server;

      public MailSink()
      {
        var config = XDocument.Load(Path.Combine(SiteFixture.Root, "Velvario.Web", "src", "web.config"));
        // The port is the value of the first <add> element keyed SMTPServerPort in the site's
        // web.config. First throws if that element is missing.
        int port = int.Parse(config.Descendants("add").First(e => (string)e.Attribute("key") == "SMTPServerPort").Attribute("value").Value);
        // -n stops aiosmtpd from switching user, -l binds it to loopback on the site's port, and
        // -c selects the Mailbox handler with the Maildir folder as its argument.
        _server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + port + " -c aiosmtpd.handlers.Mailbox " + _dir) { UseShellExecute = false });
        // Waits up to 100 tries, 100 ms apart (about 10 s), for the port to accept connections;
        // the result is not checked.
        Listening(port, 100);
      }

      public MimeMessage[] Received
      {
        // The Mailbox handler delivers into new/, which may not exist before the first mail. Each
        // read loads the files again, so the count reflects everything received so far.
        get { return Directory.Exists(Path.Combine(_dir, "new")) ? Directory.GetFiles(Path.Combine(_dir, "new")).Select(f => MimeMessage.Load(f)).ToArray() : new MimeMessage[0]; }
      }

      public void Dispose()
      {
        // The process is killed and waited for before the folder is deleted, so nothing is still
        // writing into it.
        _server.Kill();
        _server.WaitForExit();
        if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
      }
    }

    /// <summary>
    /// Tries a TCP connection to loopback; a refused connection is swallowed. The loop's increment
    /// step sleeps 100 ms after each failure, so even tries = 1 waits once before returning false.
    /// </summary>
    private static bool Listening(int port, int tries)
    {
      for (int i = 0; i < tries; i++, Thread.Sleep(100))
      {
        try { new TcpClient("127.0.0.1", port).Close(); return true; }
        catch (SocketException) { }
      }
      return false;
    }

    private SiteClient Open(string plan, string query = "")
    {
      var c = new SiteClient(_site);
      // The OpenFile packet is fetched before any test call, after the page has loaded the plan.
      Assert.Equal(HttpStatusCode.OK, c.Get("tViews.aspx?mppfile=" + Uri.EscapeDataString(Data(plan)) + query).StatusCode);
      c.Packet("OpenFile");
      return c;
    }

    /// <summary>Sends a plan as the browser's upload does, then opens what the upload answered.</summary>
    private void Upload(SiteClient c, string plan)
    {
      // The body is the raw file bytes, not a multipart form. .Result blocks until the handler
      // answers.
      var sent = c.Http.PostAsync(_site.BaseUrl + "Files/Uploader1.ashx", new ByteArrayContent(File.ReadAllBytes(Data(plan)))).Result;
      // The handler's answer text is used as the path to open for this client.
      c.Open(sent.Content.ReadAsStringAsync().Result);
    }

    private static IEnumerable<Dictionary<string, object>> Items(object list) { return ((object[])list).Cast<Dictionary<string, object>>(); }

    private static string[] Texts(Dictionary<string, object> row) { return Items(row["Cells"]).Select(x => (string)x["Content"]).ToArray(); }

    /// <summary>The header and the rows of the Task Sheet as the grid shows them.</summary>
    private static List<string[]> TaskSheet(SiteClient c)
    {
      var view = c.Packet("SwitchUpperView", new { viewName = "Task Sheet" });
      return new[] { Texts((Dictionary<string, object>)view["header"]) }.Concat(Items(view["rows"]).Select(Texts)).ToList();
    }

    /// <summary>The name of the mail's PDF attachment and its first bytes, or null.</summary>
    private static string Pdf(MimeMessage mail)
    {
      // Only the first PDF part is considered.
      var part = mail.Attachments.OfType<MimePart>().FirstOrDefault(p => p.ContentType.MimeType == "application/pdf");
      if (part == null) return null;
      var content = new MemoryStream();
      part.Content.DecodeTo(content);
      // The first five bytes of a PDF are its "%PDF-" header. For example, the result is "Sample
      // Project_Gantt Chart.pdf %PDF-".
      return part.FileName + " " + Encoding.ASCII.GetString(content.ToArray(), 0, 5);
    }

    [Fact]
    public void EmailSendsTheViewAsPdfAndNoLinkForAPlanOnTheServer()
    {
      using (var mail = new MailSink())
      using (var c = Open("Sample.xml"))
      {
        // For a plan opened from a path on the server, both share calls refuse with the same
        // message.
        Assert.Equal("Links cannot be shared for files opened from this location.", c.Call("tViews.aspx", "ShareLink"));
        Assert.Equal("Links cannot be shared for files opened from this location.", c.Call("tViews.aspx", "EmailLink"));
        Assert.Contains("alert('The email has been sent.')", c.GetText("Print/SendEmail.aspx?mppfile=&emailaddress=team@example.com"));
        // Single fails if the sink got no mail or more than one.
        var sent = mail.Received.Single();
        Assert.Equal("team@example.com", sent.To.ToString());
        Assert.Equal("Project Viewer 365 - Sample Project - Gantt Chart", sent.Subject);
        Assert.Contains("the <I>Gantt Chart</I> view from the file <I>Sample Project</I>", sent.HtmlBody);
        Assert.Equal("Sample Project_Gantt Chart.pdf %PDF-", Pdf(sent));
        // A wrong address: the page shows why, nothing is sent.
        Assert.Contains("not in the form required for an e-mail address", c.GetText("Print/SendEmail.aspx?mppfile=&emailaddress=team"));
        // After the invalid address, the sink still holds only the first mail.
        Assert.Single(mail.Received);
      }
    }

    [Fact]
    public void EmailLinkMailsTheShareLinkOfAPlanFromTheCloud()
    {
      // The cloud stand-in at web.config's CloudStorageServer, started here unless it runs already.
      Process cloud = Listening(8091, 1) ? null : Process.Start(new ProcessStartInfo("mono",
        Path.Combine(SiteFixture.Root, "stubs", "CloudStorage", "bin", "Debug", "net48", "CloudStorage.exe") + " 8091 " + Data("")) { UseShellExecute = false });
      try
      {
        Assert.True(Listening(8091, 100));
        using (var mail = new MailSink())
        using (var c = new SiteClient(_site))
        using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
        {
          c.Get("tViews.aspx");
          // The answer is an authorize URL; only its path and query are kept, so the request goes
          // to the local server on 8091.
          string authorize = new Uri((string)c.Call("tViews.aspx", "SetOneDriveAccountType", new { accountType = "business", action = "open" })).PathAndQuery;
          // The site's return address is escaped and appended after the query, and the sign-in
          // form is posted. Redirects are not followed, so the Location header can be read.
          var signIn = browser.PostAsync("http://127.0.0.1:8091" + authorize + Uri.EscapeDataString(_site.BaseUrl + "tViews.aspx"),
            new FormUrlEncodedContent(new Dictionary<string, string> { { "user", "planner" }, { "password", "Velvario1" } })).Result;
          // Location's path and query, without the leading slash, are requested relative to the
          // site, which completes the sign-in for this client.
          c.Get(signIn.Headers.Location.PathAndQuery.Substring(1));
          c.Call("tViews.aspx", "OpenCloudDocument", new { cloud = "onedrive", fileId = "/Sample.xml" });
          // The share link is built from the account kind and the escaped file ID "/Sample.xml".
          string link = _site.BaseUrl + "tViews.aspx?mppFile=OneDrive(business)://%2FSample.xml";
          Assert.Equal(link, c.Call("tViews.aspx", "ShareLink"));
          Assert.Equal(link, c.Call("tViews.aspx", "EmailLink"));
          Assert.Contains("alert('The email has been sent.')", c.GetText("Print/SendEmail.aspx?mppfile=&emailaddress=guest@example.com"));
          var sent = mail.Received.Single();
          Assert.Equal("Project Viewer 365 - Sample Project", sent.Subject);
          Assert.Contains("You are invited to view this project:<br><br><a href='" + link + "'>Sample Project</a>", sent.HtmlBody);
          // The mobile link is the same link pointing at pViews.
          Assert.Contains("<a href='" + link.Replace("tViews", "pViews") + "'>open the project in the mobile viewer", sent.HtmlBody);
          // A link mail carries no PDF.
          Assert.Null(Pdf(sent));
        }
      }
      finally
      {
        // Only a process this test started is stopped.
        if (cloud != null) { cloud.Kill(); cloud.WaitForExit(); }
      }
    }

    [Fact]
    public void UpdateModeEditsTheTaskSheetAndMailsTheSummaryOfChanges()
    {
      using (var mail = new MailSink())
      using (var c = Open("Sample.xml"))
      {
        Assert.Equal("true", c.Call("tViews.aspx", "IsEditable"));
        Assert.Equal("Task Sheet", c.Call("tViews.aspx", "UpdateMessage"));
        Assert.Equal("false", c.Call("tViews.aspx", "ChangesWereMade"));
        // The cell ID joins a task ID and a field number. The sheet check below shows 14 as the
        // task name and 32 as % Complete for task 3.
        c.Call("tViews.aspx", "SetFieldValue", new { id = "3Cell14", info = "Functional specification" });
        c.Call("tViews.aspx", "SetFieldValue", new { id = "3Cell32", info = "75%" });
        Assert.Equal("true", c.Call("tViews.aspx", "ChangesWereMade"));
        var sheet = TaskSheet(c);
        Assert.Equal(new[] { "Task Name", "% Complete" }, new[] { sheet[0][2], sheet[0][6] });
        // sheet[3] is the third task row, because row 0 is the header.
        Assert.Equal(new[] { "Functional specification", "75%" }, new[] { sheet[3][2], sheet[3][6] });

        Assert.Equal("Email Summary of Changes", c.Packet("EmailChangesSummaryDialog")["titleLabel"]);
        Assert.Equal(true, c.Call("tViews.aspx", "SendEmailChangesSummary", new { content = "Specification renamed", recipients = "lead@example.com" }));
        // The recipients are remembered, and the dialog lists them when it is opened again.
        Assert.Equal("lead@example.com", c.Packet("EmailChangesSummaryDialog")["recipientsList"]);
        // With a summary pending, the SendEmail page mails the summary instead of the view: the
        // subject says "was updated" and there is no PDF.
        Assert.Contains("alert('The email has been sent.')", c.GetText("Print/SendEmail.aspx?mppfile=&emailaddress=lead@example.com"));
        var sent = mail.Received.Single();
        Assert.Equal("Project Viewer 365 - Sample Project was updated", sent.Subject);
        Assert.Contains("The following changes were made to the project:<br><br>Specification renamed", sent.HtmlBody);
        Assert.Null(Pdf(sent));
      }
    }

    [Fact]
    public void UpdateModeRulesAndDiscardingTheSummary()
    {
      using (var mail = new MailSink())
      using (var c = new SiteClient(_site))
      {
        // No plan open: nothing to update or save.
        Assert.StartsWith(":This project is open read-only.", (string)c.Call("tViews.aspx", "UpdateMessage"));
        Assert.Equal("This project cannot be saved: it is open read-only.", c.Call("tViews.aspx", "IsEditable"));
        c.Open(Data("Sample.xml"));
        // UpdateMessage is called once before editing, the same order the other update test uses.
        c.Call("tViews.aspx", "UpdateMessage");
        // An unknown task changes nothing; a % Complete over 100 is not taken.
        c.Call("tViews.aspx", "SetFieldValue", new { id = "99Cell14", info = "Lost" });
        Assert.Equal("false", c.Call("tViews.aspx", "ChangesWereMade"));
        // 150% is refused, so ChangesWereMade stays false and the sheet keeps 50%.
        c.Call("tViews.aspx", "SetFieldValue", new { id = "3Cell32", info = "150%" });
        Assert.Equal("false", c.Call("tViews.aspx", "ChangesWereMade"));
        Assert.Equal("50%", TaskSheet(c)[3][6]);
        // Leaving update mode gives the Task Sheet its Entry table again.
        c.Call("Views.aspx", "SetOnTaskUpdate", new { value = false });
        Assert.Equal(new[] { "Task Name", "Duration", "Start", "Finish", "Predecessors", "Resource Names" }, TaskSheet(c)[0].Skip(2));
        // A discarded summary is not sent: the next mail is the view with its PDF.
        c.Call("tViews.aspx", "SendEmailChangesSummary", new { content = "Draft", recipients = "" });
        c.Call("tViews.aspx", "DiscardEmailChangesSummary");
        c.GetText("Print/SendEmail.aspx?mppfile=&emailaddress=lead@example.com");
        Assert.Equal("Project Viewer 365 - Sample Project - Task Sheet", mail.Received.Single().Subject);
        Assert.Equal("Sample Project_Task Sheet.pdf %PDF-", Pdf(mail.Received.Single()));
      }
    }

    [Fact]
    public void CompareShowsWhatTheSecondPlanChanged()
    {
      using (var c = Open("Sample.xml"))
      {
        Assert.Equal("Compare Project Versions", c.Packet("CompareLanguage")["Title"]);
        // Compare is started on the Entry table, and the next upload becomes the previous version.
        c.Packet("StartUploadingCompare", new { table = "Entry" });
        Upload(c, "Sample2.xml");
        // CompareReport answers with the name of the view that shows the result.
        Assert.Equal("Task Sheet", c.Call("tViews.aspx", "CompareReport"));
        c.Packet("StopUploadingCompare");
        var sheet = TaskSheet(c);
        // Each field appears as a Current and Previous pair, and the last column holds the change
        // mark.
        Assert.Equal(new[] { "Task Name (Current)", "Task Name (Previous)", "Duration (Current)", "Duration (Previous)" }, sheet[0].Skip(2).Take(4));
        Assert.Equal("Change", sheet[0].Last());
        // Rows are found by ID in cell 0. Task 3 was renamed between the two plans.
        Assert.Equal(new[] { "Specification", "Functional specification", "Changed" }, new[] { sheet.Single(r => r[0] == "3")[2], sheet.Single(r => r[0] == "3")[3], sheet.Single(r => r[0] == "3").Last() });
        Assert.Equal(new[] { "5 days", "6 days", "Changed" }, new[] { sheet.Single(r => r[0] == "5")[4], sheet.Single(r => r[0] == "5")[5], sheet.Single(r => r[0] == "5").Last() });
        // An unchanged task has an empty Change cell.
        Assert.Equal("", sheet.Single(r => r[0] == "2").Last());
        // The page header still names the first plan after the compare.
        Assert.Equal("Sample Project", c.Packet("OpenFile")["pageHeader"]);
        // Compare given up: the plan sent next is opened as the plan.
        c.Packet("StartUploadingCompare", new { table = "Entry" });
        c.Packet("StopUploadingCompare");
        Upload(c, "Links.xml");
        Assert.Equal("Links Plan", c.Packet("OpenFile")["pageHeader"]);
      }
      using (var c = new SiteClient(_site))
      {
        // Compare365.aspx answers the same language packet without any plan open.
        Assert.Equal(HttpStatusCode.OK, c.Get("Compare365.aspx").StatusCode);
        Assert.Equal("Compare Project Versions", ((Dictionary<string, object>)c.Call("Compare365.aspx", "CompareLanguage"))["Title"]);
      }
    }

    [Fact]
    public void LinksBetweenProjectsTakeTheOtherPlansValues()
    {
      using (var c = Open("Links.xml"))
      {
        // Reads the dialog again on every call and joins each link's Task and Differeces values.
        Func<string, string[]> links = tab => Items(((Dictionary<string, object>)c.Call("tViews.aspx", "LinksBetweenProjectDialog"))[tab]).Select(l => l["Task"] + ":" + l["Differeces"]).ToArray();
        // The other project is not on the server: the links are listed without differences.
        Assert.Equal(new[] { "Specification:" }, links("Predecessors"));
        Assert.Equal(new[] { "Release:" }, links("Succesors"));
        // A predecessors upload is started, and the next file sent is taken as the other plan.
        c.Call("tViews.aspx", "StartUploadingLinksPool", new { type = "predecessors", value = "1" });
        Upload(c, "Sample2.xml");
        // The upload leaves Links Plan as the open plan.
        Assert.Equal("Links Plan", c.Packet("OpenFile")["pageHeader"]);
        Assert.Equal(new[] { "Specification:Name" }, links("Predecessors"));
        Assert.Equal(new[] { "Release:Start, Finish" }, links("Succesors"));
        c.Call("tViews.aspx", "LinksBetweenProjectAcceptAll");
        // After accepting, the predecessor carries the other plan's name and shows no differences.
        Assert.Equal(new[] { "Functional specification:" }, links("Predecessors"));
        var sheet = TaskSheet(c);
        // Column 4 of the Entry table is Start, so row 3 shows the start date taken from the other
        // plan.
        Assert.Equal(new[] { "Functional specification", "1/24/24" }, new[] { sheet[1][2], sheet[3][4] });
        // No resource pool: the dialog names none.
        Assert.Equal(false, c.Packet("OpenFile")["hasResourcePool"]);
        // With no pool, ResourcePoolName is null.
        Assert.Null(((Dictionary<string, object>)c.Call("tViews.aspx", "OpenResourcePool"))["ResourcePoolName"]);
      }
    }

    [Fact]
    public void ResourcePoolOpensFromTheServerOrByUploadAndBringsInTheOtherProjectsWork()
    {
      // Resource Usage: its rows, then Dana's first six days from Sunday 7th ("!" overallocated).
      Func<SiteClient, string[]> usage = c =>
      {
        var view = c.Packet("SwitchUpperView", new { viewName = "Resource Usage" });
        return Items(view["leftViewRows"]).Select(r => Texts(r)[1] + " " + Texts(r)[2]).Concat(Items(Items(view["rightViewRows"]).First()["Cells"]).Take(6)
          .Select(x => x["Content"] + ("Red".Equals(((Dictionary<string, object>)x["Style"])["color"]) ? "!" : ""))).ToArray();
      };
      var alone = new[] { "Dana 40 hrs", "Build 40 hrs", "", "8 hrs", "8 hrs", "8 hrs", "8 hrs", "8 hrs" };
      // With the pool, a Review row of 16 hrs comes in, and days 3 and 4 double to 16 hrs and are
      // flagged. That makes 3 rows and 6 cells, against 2 rows and 6 cells alone.
      var pooled = new[] { "Dana 56 hrs", "Build 40 hrs", "Review 16 hrs", "", "8 hrs", "8 hrs", "16 hrs!", "16 hrs!", "8 hrs" };
      using (var c = Open("pool/Sharer.xml"))
      {
        // LogOn is sent before the pool calls in both halves of this test.
        c.Packet("LogOn");
        Assert.Equal(true, c.Packet("OpenFile")["hasResourcePool"]);
        var dialog = c.Packet("OpenResourcePool");
        Assert.Equal("This project shares resources from a resource pool.", dialog["Message1"]);
        // The dialog names Pool.xml in the plan's own folder, joined with a backslash.
        Assert.Equal(Path.GetDirectoryName(Data("pool/Sharer.xml")) + "\\Pool.xml", dialog["ResourcePoolName"]);
        Assert.Equal(alone, usage(c));
        // The pool lies next to Sharer.xml on the server, so it loads without an upload.
        Assert.False((bool)c.Packet("StartUploadingResourcePool")["Error"]);
        Assert.Equal("Sharer Plan", c.Packet("OpenFile")["pageHeader"]);
        Assert.Equal(pooled, usage(c));
        // After Skip(2), cells 0, 4 and 6 are kept.
        Assert.Equal(new[] { "Dana", "Pool", "$50.00/hr" }, Texts(Items(c.Packet("SwitchUpperView", new { viewName = "Resource Sheet" })["rows"]).First()).Skip(2).Where((x, i) => i == 0 || i == 4 || i == 6));
        Assert.Equal(true, Items(c.Packet("SwitchUpperView", new { viewName = "Resource Graph" })["resources"]).First()["IsOverllocated"]);
        var peaks = Items(c.Packet("GetResourceAllocation", new { viewname = "Resource Graph", uniqueId = 1 })["Allocations"]).Select(a => a["ColumnIndex"] + ":" + a["PeakUnits"]);
        // Columns 3 and 4 peak at 200, matching the two overallocated 16-hour days.
        Assert.Equal(new[] { "1:100", "2:100", "3:200", "4:200", "5:100" }, peaks);
      }
      // Elsewhere the pool isn't found: the search's answer, then the pool the user sends.
      string folder = Path.Combine(Path.GetTempPath(), "pool-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      File.Copy(Data("pool/Sharer.xml"), Path.Combine(folder, "Sharer.xml"));
      try
      {
        using (var c = new SiteClient(_site))
        {
          c.Open(Path.Combine(folder, "Sharer.xml"));
          c.Packet("LogOn");
          Assert.Equal(folder + "\\Pool.xml", c.Packet("OpenResourcePool")["ResourcePoolName"]);
          var missing = c.Packet("StartUploadingResourcePool");
          // The error names the missing Pool.xml, and the usage stays as without the pool.
          Assert.Equal(new object[] { true, "Could not find file \"" + Path.Combine(folder, "Pool.xml") + "\"" }, new[] { missing["Error"], missing["ErrorMessage"] });
          Assert.Equal(alone, usage(c));
          // The uploaded pool then brings in the same pooled usage as on the server.
          Upload(c, "pool/Pool.xml");
          Assert.Equal("Sharer Plan", c.Packet("OpenFile")["pageHeader"]);
          Assert.Equal(pooled, usage(c));
        }
      }
      finally { Directory.Delete(folder, true); }
    }

    [Fact]
    public void SubprojectsComeBelowTheirTaskWhenTheirFileIsFound()
    {
      // The extra query parameter passSub3 is passed along with the plan.
      using (var c = Open("Master.xml", "&passSub3=secret"))
      {
        // The rows from Sample down to Release come from the inserted plan, placed below its task;
        // Missing is the last row, with nothing below it.
        Assert.Equal(new[] { "Kickoff", "Sample", "Design", "Requirements", "Specification", "Build", "Implementation", "Testing", "Release", "Missing" },
          TaskSheet(c).Skip(1).Select(r => r[2]));
      }
    }
  }
}
