/*
 * Drives the site's print, export, report and dashboard pages over HTTP and checks what they
 * produce: page counts, form fields, PDF structure, file contents, and the darkness of pixels in
 * rendered page images. Viewing opens a sample plan, switches to a view and starts the print
 * engine. The tests then walk the pages a browser would: PrintFrames sets up the job, Actions.aspx
 * counts pages, PrintForm and PageSetup are read with Fields and posted back with Post, and
 * PrintPage renders each page. Page setup lives partly in posted forms and partly in cookies, so
 * tests set those cookies directly. Described turns a plan into text so downloads can be compared
 * with their source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Velvario.MPPPCL.Mpp;
using Xunit;

namespace ProjectViewer.Tests
{
  /// <summary>Print, preview and page setup; the exports; the reports and the dashboard.</summary>
  [Collection("site")]
  public class PrintJobsTests
  {
    private readonly SiteFixture _site;
    private readonly Uri _uri;
    /// <summary>
    /// _uri is the address that cookies set by the tests are bound to.
    /// </summary>
    public PrintJobsTests(SiteFixture site) { _site = site; _uri = new Uri(site.BaseUrl); }

    private static string Data(string name) { return Path.Combine(SiteFixture.Root, "tests", "data", name); }
    /// <summary>
    /// Pages receive the plan as its full escaped file path in the mppfile query.
    /// </summary>
    private static string Plan(string name) { return "?mppfile=" + Uri.EscapeDataString(Data(name)); }

    /// <summary>A session on the plan showing that view, with the print engine started as the print menu does.</summary>
    private SiteClient Viewing(string plan, string view)
    {
      var c = new SiteClient(_site);
      c.Open(Data(plan));
      c.Packet("OpenFile");
      Assert.False((bool)c.Packet("SwitchUpperView", new { viewName = view })["Error"]);
      // Posted by hand with an empty JSON body so the response's Set-Cookie headers can be read.
      var engine = c.Http.PostAsync(_site.BaseUrl + "tViews.aspx/InitializePrintEngine", new StringContent("{}", Encoding.UTF8, "application/json")).Result;
      // A4 at 96 dpi; a browser keeps the comma of the value, which this client's cookies split, so it is kept as a browser does.
      Assert.Contains("HPVPageSize=793,1122;", string.Join("\n", engine.Headers.GetValues("Set-Cookie")));
      c.Cookies.SetCookies(_uri, "HPVPageSize=793%2C1122; path=/");
      return c;
    }

    /// <summary>The form's fields as the browser sends them: text, checked radios and boxes, selected options, text areas.</summary>
    private static Dictionary<string, string> Fields(string html)
    {
      // Finds name="..." preceded by whitespace inside a tag and HTML-decodes its value; returns
      // null when the attribute is absent.
      Func<string, string, string> attr = (tag, name) => { var m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\""); return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null; };
      var fields = new Dictionary<string, string>();
      foreach (Match m in Regex.Matches(html, "<input[^>]*>"))
      {
        string type = attr(m.Value, "type"), name = attr(m.Value, "name");
        // Submit buttons and unnamed inputs are skipped. Text and hidden inputs are always kept;
        // any other input, such as a radio or checkbox, is kept only if its tag contains
        // "checked". A missing value becomes "on", which is what a browser sends for a checkbox.
        if (name != null && type != "submit" && (type == "text" || type == "hidden" || m.Value.Contains("checked")))
          fields[name] = attr(m.Value, "value") ?? "on";
      }
      // The non-greedy match takes one select at a time and requires name to be its first
      // attribute.
      foreach (Match m in Regex.Matches(html, "<select name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
      {
        var option = Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
        // Uses the selected option's value, or else the first option's value, which is what a
        // browser submits for a single select with nothing selected.
        fields[m.Groups[1].Value] = (option.Success ? option : Regex.Match(m.Groups[2].Value, "value=\"([^\"]*)\"")).Groups[1].Value;
      }
      foreach (Match m in Regex.Matches(html, "<textarea name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
        fields[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
      return fields;
    }

    private string Post(SiteClient c, string path, Dictionary<string, string> fields)
    {
      // Only values are encoded, with WebUtility.UrlEncode, so a space goes out as +; keys are
      // sent as they are.
      string body = string.Join("&", fields.Select(f => f.Key + "=" + WebUtility.UrlEncode(f.Value)));
      var answer = c.Http.PostAsync(_site.BaseUrl + path, new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
      // Returns the body whatever the status code.
      return answer.Content.ReadAsStringAsync().Result;
    }

    /// <summary>What the print dialog's query answers: the number of pages, or a message.</summary>
    private static string Action(SiteClient c, string query)
    {
      string text = c.GetText("Actions.aspx?action=" + query);
      // Removes everything from the doctype on, leaving the text written before the page markup.
      // For example, "3<!DOCTYPE html>…" becomes "3".
      return Regex.Replace(text, "<!DOCTYPE.*", "", RegexOptions.Singleline).Trim();
    }

    /// <summary>The pages of the view's PDF export (Print/PrintPDF.aspx).</summary>
    private static int PdfPages(SiteClient c, string plan)
    {
      var pdf = c.Get("Print/PrintPDF.aspx" + Plan(plan));
      Assert.Equal("application/pdf", pdf.Content.Headers.ContentType.MediaType);
      // Latin-1 maps each byte to exactly one char, so the binary PDF can be searched as text.
      string text = Encoding.GetEncoding("ISO-8859-1").GetString(pdf.Content.ReadAsByteArrayAsync().Result);
      Assert.StartsWith("%PDF-", text);
      // The \b stops /Pages from counting: after "Page" comes "s", a word character, so there is
      // no boundary there.
      return Regex.Matches(text, "/Type\\s*/Page\\b").Count;
    }

    private static Bitmap Image(SiteClient c, string path, string type)
    {
      var answer = c.Get(path);
      Assert.Equal(type, answer.Content.Headers.ContentType.MediaType);
      byte[] bytes = answer.Content.ReadAsByteArrayAsync().Result;
      // A GIF ends with its trailer byte 0x3B and a JPEG with the end-of-image marker FF D9, so a
      // truncated body fails this check.
      Assert.Equal(type == "image/gif" ? 0x3B : 0xD9, bytes[bytes.Length - 1]); // the image's trailer ends the answer
      return new Bitmap(new MemoryStream(bytes));
    }

    private static int Dark(Bitmap image, Rectangle area)
    {
      int n = 0;
      for (int x = area.Left; x < area.Right; x++)
        for (int y = area.Top; y < area.Bottom; y++)
          if (image.GetPixel(x, y).GetBrightness() < 0.4) n++;
      return n;
    }

    /// <summary>Where the right part of a footer prints, within margins of that many pixels.</summary>
    private static Rectangle FooterRight(Bitmap page, int margin) { return new Rectangle(page.Width - margin - 200, page.Height - margin - 30, 200, 30); }

    [Fact]
    public void GanttPrintKeepsThePageSetupAndPreviewsTheCountedPages()
    {
      using (var c = Viewing("Sample.xml", "Gantt Chart"))
      {
        Assert.False((bool)c.Packet("CheckDataForPrint")["Error"]);
        // Loading the frames page sets up the print job that the page count, form and images below
        // all rely on.
        Assert.Contains(" - Gantt Chart'", c.GetText("Print/PrintFrames.aspx" + Plan("Sample.xml")));
        int pages = int.Parse(Action(c, "querynumberofpages&timescale=0,0"));
        var print = Fields(c.GetText("Print/PrintForm.aspx" + Plan("Sample.xml")));
        // The form's default page range ends at the counted last page.
        Assert.Equal(pages.ToString(), print["TextBoxRangeTo"]);
        print["ButtonOk"] = "OK"; // the months of a posted-back form are not added again
        // Posting the form back must still leave exactly 12 month options in the dropdown.
        Assert.Equal(12, Regex.Matches(Regex.Match(Post(c, "Print/PrintForm.aspx" + Plan("Sample.xml"), print), "<select name=\"DropDownListTimescaleFromMonth\".*?</select>", RegexOptions.Singleline).Value, "<option").Count);
        // With html=1 the page lists one image link per page, numbered in order from 1 to pages.
        string images = c.GetText("Print/PrintImages.aspx?html=1&totalpages=" + pages + "&pages=1-" + pages);
        Assert.Equal(Enumerable.Range(1, pages).Select(i => i.ToString()), Regex.Matches(images, "PrintPage.aspx\\?index=(\\d+)").Cast<Match>().Select(m => m.Groups[1].Value));
        Bitmap page = Image(c, "Print/PrintPage.aspx?index=1", "image/gif");
        Assert.Equal(new Size(793, 1122), page.Size);
        // With the default setup the right footer area is blank.
        Assert.Equal(0, Dark(page, FooterRight(page, 96)));

        string setup = "Print/PageSetup.aspx" + Plan("Sample.xml");
        var form = Fields(c.GetText(setup));
        Assert.True(form["__VIEWSTATE"].Length > 0);
        form["TextBoxScaling"] = "80";
        form["TextAreaHeaderCenter"] = "Plan &[Project Title]";
        form["TextAreaFooterRight"] = "Page &[Page] of &[Pages]";
        // Removing the field unchecks the box, the way a browser leaves out an unchecked checkbox.
        form.Remove("CheckBoxPrintBlankPages");
        form["ButtonOk"] = "OK";
        // A successful OK answers with a script that closes the dialog.
        Assert.Contains("'CloseModalDialog'", Post(c, setup, form));
        form = Fields(c.GetText(setup));
        Assert.Equal("80", form["TextBoxScaling"]);
        // Only the start is compared, so the stored footer text may carry more after it.
        Assert.StartsWith("Page &[Page] of &[Pages]", form["TextAreaFooterRight"]);
        // Paper, orientation and margins are the page setup script's cookies.
        foreach (string cookie in new[] { "HPVPageSize=816%2C1056", "HPVPageOrientationLanscape=true", "HPVPageUnitsCentimeters=true", "HPVMarginsLeft=2" })
          c.Cookies.SetCookies(_uri, cookie + "; path=/");
        // The frames page is loaded again so the new cookies take effect in the print job.
        c.GetText("Print/PrintFrames.aspx" + Plan("Sample.xml"));
        int turned = int.Parse(Action(c, "querynumberofpages&timescale=0,0"));
        // The changed setup must fit the chart on fewer pages, and on at least one.
        Assert.InRange(turned, 1, pages - 1);
        Assert.Equal(turned.ToString(), Fields(c.GetText("Print/PrintForm.aspx" + Plan("Sample.xml")))["TextBoxRangeTo"]);
        Assert.Equal(turned, PdfPages(c, "Sample.xml"));
        page = Image(c, "Print/PrintPage.aspx?index=1", "image/gif");
        // In landscape the image comes out with the cookie's two numbers swapped, 1056 wide by 816
        // high.
        Assert.Equal(new Size(1056, 816), page.Size);
        Assert.True(Dark(page, FooterRight(page, 38)) > 0);
        // A left margin of 2 cm at 96 dpi is about 75.6 px, so column 76 holds content and column
        // 70 is still margin.
        Assert.True(page.GetPixel(76, 400).GetBrightness() < page.GetPixel(70, 400).GetBrightness(), "margin");

        // The space in the header text is escaped as %20 in the cookie.
        c.Cookies.SetCookies(_uri, "HPVRtfHeader_Center=My%20header; path=/");
        Bitmap header = Image(c, "Print/headerpreview.aspx?part=header", "image/jpeg"), footer = Image(c, "Print/headerpreview.aspx?part=footer", "image/jpeg");
        Assert.Equal(new Size(466, 70), header.Size);
        Assert.True(Dark(header, new Rectangle(0, 0, 466, 70)) > 0);
        // The header shows its cookie text, while the footer, which has none set, stays blank.
        Assert.Equal(0, Dark(footer, new Rectangle(0, 0, 466, 70)));
      }
    }

    [Fact]
    public void SheetUsageAndTeamPlannerPrintTheirRows()
    {
      // Each view is checked in a fresh session; the view's name is the failure message.
      foreach (string view in new[] { "Task Sheet", "Resource Usage", "Team Planner" })
        using (var c = Viewing("Sample.xml", view))
        {
          Assert.False((bool)c.Packet("CheckDataForPrint")["Error"]);
          Assert.Contains(" - " + view + "'", c.GetText("Print/PrintFrames.aspx" + Plan("Sample.xml")));
          Assert.InRange(int.Parse(Action(c, "querynumberofpages&timescale=0,0")), 1, 9);
          Bitmap page = Image(c, "Print/PrintPage.aspx?index=1", "image/gif");
          Assert.Equal(new Size(793, 1122), page.Size);
          // More than 500 dark pixels below the top margin means rows were printed.
          Assert.True(Dark(page, new Rectangle(96, 96, 601, 200)) > 500, view);
        }
    }

    [Fact]
    public void PrintAsksForAPlanWithRowsAndCheckedPagesAndDates()
    {
      using (var c = new SiteClient(_site))
      {
        Assert.Equal("Please open a project first, then try again!", c.Packet("CheckDataForPrint")["ErrorMessage"]);
        // With no page setup saved yet, the header preview is still served, but blank.
        Assert.Equal(0, Dark(Image(c, "Print/headerpreview.aspx?part=header", "image/jpeg"), new Rectangle(0, 0, 466, 70))); // no page setup yet: a blank preview
      }
      using (var c = Viewing("Master.xml", "Resource Sheet"))
      {
        // Master.xml's resource sheet has no rows to print.
        Assert.Equal("There is no data to print.", c.Packet("CheckDataForPrint")["ErrorMessage"]);
        Assert.Contains("alert(' There is no data to print. ' )", c.GetText("Print/PrintFrames.aspx" + Plan("Master.xml")));
      }
      using (var c = Viewing("Sample.xml", "Gantt Chart"))
      {
        c.GetText("Print/PrintFrames.aspx" + Plan("Sample.xml"));
        // The first date here is after the second, so the count is refused.
        Assert.Equal("The start date must be earlier than the finish date!", Action(c, "querynumberofpages&timescale=1,0,2024,1,19,2024,1,15"));
        Assert.InRange(int.Parse(Action(c, "querynumberofpages&timescale=1,1,2024,1,15,2024,1,19")), 1, 2);
        // Without onload, clearing the cache writes no script.
        Assert.DoesNotContain("alert(", c.GetText("Actions.aspx?action=clearprintcache"));
        Assert.Contains(">parent.CacheCleared()</SCRIPT>", c.GetText("Actions.aspx?action=clearprintcache&onload=parent.CacheCleared()"));
        // An onload value of alert('done') produces no script block at all.
        Assert.DoesNotContain("<SCRIPT", c.GetText("Actions.aspx?action=clearprintcache&onload=" + Uri.EscapeDataString("alert('done')")));
        // Print is not one of the actions this handler accepts.
        Assert.Contains("alert('Unknown action')", c.GetText("Actions.aspx?action=print"));
        // Pages out of range are left out; copies not collated repeat each page.
        Assert.Contains("var pages = [3, 3, 2, 2, 1, 1];", c.GetText("Print/PrintImages.aspx?totalpages=4&pages=3-1,9&copies=2&collate=0"));
      }
    }

    private static string Described(Stream plan)
    {
      // Loads the English language file that MPPFile takes as its lang argument.
      var lang = new Lang();
      using (var s = File.OpenRead(Path.Combine(SiteFixture.Root, "Velvario.Web", "src", "Languages", "English.lang")))
        lang.LoadLangFile(s);
      var file = new MPPFile(plan, "plan.xml", lang, false);
      // One |-joined line for each non-null task, then each resource and each assignment; two
      // plans give equal strings only when these fields all match.
      return string.Join("\n", file.AllTasks.Cast<Task>().Where(t => !t.IsNull).Select(t => string.Join("|", t.UniqueID, t.Name, t.Start, t.Finish, t.Duration, t.Work, t.Cost, t.PercentComplete, t.Predecessors, t.ResourceNames))
        .Concat(file.AllResources.Cast<Resource>().Select(r => string.Join("|", r.UniqueID, r.Name, r.Work, r.Cost)))
        .Concat(file.AllResourceAssignments.Cast<ResourceAssignment>().Select(a => string.Join("|", a.TaskUniqueId, a.ResourceUniqueID, a.Work, a.Start, a.Finish))));
    }

    [Fact]
    public void ExportsDownloadThePlanAsPdfProjectXmlCsvPresentationAndPicture()
    {
      using (var c = Viewing("Sample.xml", "Gantt Chart"))
      {
        // The PDF, the page-count method and the print dialog's query must all agree on the number
        // of pages.
        int pages = PdfPages(c, "Sample.xml");
        Assert.Equal(pages.ToString(), c.Call("tViews.aspx", "GetPDFPageCount"));
        Assert.Equal(pages.ToString(), Action(c, "querynumberofpages&timescale=0,0"));

        string plan = Described(File.OpenRead(Data("Sample.xml")));
        // Each entry is a fileType and the file name it should download as, split at the colon.
        foreach (var type in new[] { "XML:Sample.xml", "MPP:Sample.xml.mpp" })
        {
          var answer = c.Get("Handlers/FileDownloadHandler.ashx?fileType=" + type.Split(':')[0]);
          Assert.Contains("filename=\"" + type.Split(':')[1] + "\"", answer.Content.Headers.GetValues("Content-Disposition").First());
          // Each download is parsed again and must describe the same plan as the source file.
          Assert.Equal(plan, Described(answer.Content.ReadAsStreamAsync().Result));
        }

        // Removes the byte-order mark and the trailing line break, then splits the text into rows
        // on CRLF.
        string[] csv = c.GetText("Handlers/FileDownloadHandler.ashx?fileType=CSV").Trim('\uFEFF', '\r', '\n').Split(new[] { "\r\n" }, StringSplitOptions.None);
        Assert.Equal("ID,Task Name,Duration,Start,Finish,Predecessors,Resource Names", csv[0]);
        Assert.Equal(new[] { "Design", "Requirements", "Specification", "Build", "Implementation", "Testing", "Release" }, csv.Skip(1).Select(l => l.Split(',')[1]));
        // Row 5 is the fifth task; its resource list is quoted because it contains a comma.
        Assert.Equal("5,Implementation,5 days,1/17/24,1/23/24,3FS+1 day,\"Bob,Travel\"", csv[5]);

        string ppt = Encoding.GetEncoding("ISO-8859-1").GetString(c.Get("Handlers/FileDownloadHandler.ashx?fileType=PPT").Content.ReadAsByteArrayAsync().Result);
        // A presentation is a zip package: it starts with PK, and its entry names appear as plain
        // text in the zip headers.
        Assert.StartsWith("PK", ppt);
        Assert.Contains("[Content_Types].xml", ppt);
        Assert.Contains("ppt/presentation.xml", ppt);
        Assert.Contains("ppt/slides/slide1.xml", ppt);

        var png = new MemoryStream();
        // A 3×2 PNG, sent as a data URL.
        using (var picture = new Bitmap(3, 2)) picture.Save(png, ImageFormat.Png);
        string dataUrl = "data:image/png;base64," + Convert.ToBase64String(png.ToArray());
        c.Call("tViews.aspx", "UploadImage", new { imageData = dataUrl });
        // The download passes the data URL itself as fileType, and must return the uploaded bytes
        // unchanged, named after the plan plus .png.
        var image = c.Get("Handlers/FileDownloadHandler.ashx?fileType=" + Uri.EscapeDataString(dataUrl));
        Assert.Contains("filename=\"Sample.xml.png\"", image.Content.Headers.GetValues("Content-Disposition").First());
        Assert.Equal(png.ToArray(), image.Content.ReadAsByteArrayAsync().Result);
      }
    }

    [Fact]
    public void ReportDialogsNameTheReportsAndEachPrintsItsPages()
    {
      using (var c = Viewing("Sample.xml", "Gantt Chart"))
      {
        var main = c.Packet("InitReportsMainDialog");
        // Packet keys have no spaces; their labels do.
        Assert.Equal(new[] { "Overview", "Current Activities", "Costs", "Assignments", "Custom" }, new[] { "Overview", "CurrentActivities", "Costs", "Assignments", "Custom" }.Select(k => main[k]));
        Assert.Equal("Project Summary", c.Packet("InitReportsOverviewDialog")["ProjectSummary"]);
        Assert.Equal("Tasks In Progress", c.Packet("InitReportsCurrentActivitiesDialog")["TaskInProgress"]);
        Assert.Equal("Cash Flow", c.Packet("InitReportsCostsDialog")["CashFlow"]);
        Assert.Equal("Who Does What When", c.Packet("InitReportsAssignmentsDialog")["WhoDoesWhatWhen"]);
        Assert.Equal(new[] { "Alice", "Bob", "Paper", "Travel" }, ((IEnumerable)c.Packet("InitReportsToDoListDialog")["Resources"]).Cast<string>());
        var reports = ((IEnumerable)c.Packet("InitReportsCustomDialog")["ReportsList"]).Cast<string>().ToArray();
        Assert.Equal(new[] { "Project Summary", "Who Does What When", "Working Days" }, reports);
        foreach (string report in reports)
        {
          // Report=1 with a report name makes the frames page set up that report instead of the
          // view.
          string frames = c.GetText("Print/PrintFrames.aspx" + Plan("Sample.xml") + "&Report=1&ReportName=" + Uri.EscapeDataString(report));
          Assert.Contains(" - " + report + "'", frames);
          // The page count comes from the end of the form's default range.
          int pages = int.Parse(Fields(c.GetText("Print/PrintForm.aspx" + Plan("Sample.xml")))["TextBoxRangeTo"]);
          Assert.InRange(pages, 1, 3);
          for (int i = 1; i <= pages; i++)
          {
            Bitmap page = Image(c, "Print/PrintPage.aspx?index=" + i, "image/gif");
            Assert.Equal(new Size(793, 1122), page.Size);
            Assert.True(Dark(page, new Rectangle(96, 96, 601, 200)) > 500, report + " " + i);
          }
        }
        // At 400 % the day columns beside the wider task column need a third page; no day is left out.
        string whoDoesWhat = "Print/PrintFrames.aspx" + Plan("Sample.xml") + "&Report=1&ReportName=" + Uri.EscapeDataString(reports[1]);
        c.GetText(whoDoesWhat);
        var setup = Fields(c.GetText("Print/PageSetup.aspx" + Plan("Sample.xml")));
        setup["TextBoxScaling"] = "400";
        setup["ButtonOk"] = "OK";
        // Posting the page setup changes the scaling to 400 percent.
        Post(c, "Print/PageSetup.aspx" + Plan("Sample.xml"), setup);
        // Reloading the frames page rebuilds the report with the new scaling.
        c.GetText(whoDoesWhat);
        // Image fails unless page 3 comes back as a complete GIF.
        Image(c, "Print/PrintPage.aspx?index=3", "image/gif");
        // A report name not in the list gives the no-data alert.
        Assert.Contains("alert(' There is no data to print. ' )", c.GetText("Print/PrintFrames.aspx" + Plan("Sample.xml") + "&Report=1&ReportName=Gantt"));
      }
    }

    [Fact]
    public void DashboardSumsThePlanUp()
    {
      using (var c = Viewing("Sample.xml", "Gantt Chart"))
      {
        var stats = c.Packet("GetProjectStatisticsPacket");
        // The values are formatted strings, compared in key order. Actual 4.4 days plus remaining
        // 6.6 days makes 11 days, and 4.4 / 11 = 40%. Actual 28 hrs plus remaining 70 hrs makes 98
        // hrs, and 28 / 98 ≈ 28.6%, which rounds to 29%.
        Assert.Equal(new[] { "1/8/24", "1/23/24", "11 days", "4.4 days", "6.6 days", "40%", "98 hrs", "28 hrs", "70 hrs", "29%", "$5,350.00" },
          new[] { "StartCurrent", "FinishCurrent", "DurationCurrent", "DurationActual", "DurationRemaining", "DurationValue", "WorkCurrent", "WorkActual", "WorkRemaining", "WorkValue", "CostCurrent" }.Select(k => stats[k]));
      }
    }
  }
}
