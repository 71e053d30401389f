/*
 * These tests drive the phone page pViews.aspx on the running site shared through the "site"
 * collection. Open sends a mobile User-Agent and loads Sample.xml through the mppfile query. Each
 * test then calls page methods through SiteClient.Call and reads each answer as a dictionary. Rows
 * switches the upper view and flattens the packet into the cell texts of each row, so the checks
 * compare plain strings. Sorting, outline level, filter and zoom stay set for the client between
 * calls, so the order of calls within a test matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace ProjectViewer.Tests
{
  /// <summary>The phone page pViews.aspx and its page methods.</summary>
  [Collection("site")]
  public class PhoneJobsTests
  {
    /// <summary>
    /// The upperView name every switch passes, and the view Rows reads when no other view is named.
    /// </summary>
    private const string Home = "PDefault View";
    private readonly SiteFixture _site;
    public PhoneJobsTests(SiteFixture site) { _site = site; }

    private SiteClient Open()
    {
      var c = new SiteClient(_site);
      // Set before the first request, so every request from this client carries a mobile browser's
      // User-Agent. The first test checks for the android_theme body class.
      c.Http.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0 (Linux; Android 10) Mobile");
      // The plan is named by its full file-system path, so it is escaped for the query string.
      c.Get("pViews.aspx?mppfile=" + Uri.EscapeDataString(Path.Combine(SiteFixture.Root, "tests", "data", "Sample.xml")));
      return c;
    }

    /// <summary>
    /// Casts a page method's answer to a dictionary; an answer of any other shape throws
    /// InvalidCastException.
    /// </summary>
    private static Dictionary<string, object> P(SiteClient c, string method, object args = null)
    {
      return (Dictionary<string, object>)c.Call("pViews.aspx", method, args);
    }

    private static Dictionary<string, object> Switch(SiteClient c, string view, string pixelsPerRow = "30")
    {
      // resetFilter is false, so a filter set by an earlier call still applies after the switch;
      // the filter checks below rely on this.
      return P(c, "SwitchUpperView", new { upperView = Home, viewName = view, pixelsPerRow, resetFilter = false });
    }

    /// <summary>The rows of a phone view, each as the texts of its cells.</summary>
    private static string[][] Rows(SiteClient c, string view = Home)
    {
      var packet = Switch(c, view);
      // Error is checked first, with ErrorMessage as the failure text, so a bad view fails here
      // rather than on a missing rows key.
      Assert.False((bool)packet["Error"], (string)packet["ErrorMessage"]);
      return ((object[])packet["rows"]).Select(r => ((object[])((Dictionary<string, object>)r)["Cells"]).Select(cell => (string)((Dictionary<string, object>)cell)["Content"]).ToArray()).ToArray();
    }

    [Fact]
    public void PhonePageShowsThePlanAndItsOwnViews()
    {
      using (var c = Open())
      {
        string page = c.GetText("pViews.aspx");
        Assert.Contains("<body class=\"android_theme\">", page);
        Assert.Contains("<span id=\"ProjectTitle\">Sample Project</span>", page);
        Assert.Contains("Duration 11 days</span>", page);

        var home = Rows(c);
        // Skip(2) passes over the first two cells of each row; the task name and its resource text
        // follow.
        Assert.Equal(new[] { "Design", "Summary task" }, home[0].Skip(2).Take(2));
        Assert.Equal(new[] { "Specification", "Alice[50%],Paper[5 reams]" }, home[2].Skip(2).Take(2));
        Assert.Equal(new[] { "Release", "No resource assigned" }, home[6].Skip(2).Take(2));
        Assert.Equal(new[] { "1", "Design", "80%", "5 days" }, Rows(c, "PTask Sheet")[0].Take(4));
        Assert.Equal("Alice", Switch(c, "Resource Sheet")["Name"]);
        // The second calendar day lists its tasks as "name ; duration".
        Assert.Contains("Requirements ; 3 days", (object[])((Dictionary<string, object>)((object[])Switch(c, "Calendar")["days"])[1])["tasks"]);

        // An unknown view comes back as an ErrorMessage inside the packet, not as a failed
        // request.
        Assert.Contains("international view name not found", (string)Switch(c, "Nope")["ErrorMessage"]);
      }
    }

    [Fact]
    public void TaskDetailsShowOneTask()
    {
      using (var c = Open())
      {
        var task = P(c, "GetTaskDetails", new { taskID = 5, viewName = Home });
        // The notes keep their line break as "\n".
        Assert.Equal(new object[] { "Implementation", "01/17/2024", "01/23/2024", "5 days", "Bob,Travel", "3FS+1 day", "Build the product.\nTwo teams work on it." },
          new[] { "TaskName", "Start", "Finish", "Duration", "Resources", "Predecessors", "Notes" }.Select(k => task[k]));
        Assert.Equal("None", P(c, "GetTaskDetails", new { taskID = 2, viewName = Home })["Predecessors"]);
        // An unknown task ID gives an empty name with Error false, so it is not reported as an
        // error.
        var none = P(c, "GetTaskDetails", new { taskID = 99, viewName = Home });
        Assert.Equal("", none["TaskName"]);
        Assert.False((bool)none["Error"]);
      }
    }

    [Fact]
    public void OptionsSortFilterAndShowOutlineLevels()
    {
      using (var c = Open())
      {
        Assert.Equal("Sort by", P(c, "GetLanguageItems")["SortBy"]);
        // With isAscending 0 the rows come back in descending order of field 8; the row order
        // below is the result.
        P(c, "SortByField", new { sortBy = 8, isAscending = 0, viewName = Home });
        Assert.Equal(new[] { "Release", "Design", "Specification", "Requirements", "Build", "Testing", "Implementation" }, Rows(c).Select(r => r[2]));
        // Field code 42 is not recognised, and the answer carries this message.
        Assert.Equal("Sort criteria not identified!!", P(c, "SortByField", new { sortBy = 42, isAscending = 0, viewName = Home })["ErrorMessage"]);
        // Sorted again, ascending on field 4, before the outline and filter checks.
        P(c, "SortByField", new { sortBy = 4, isAscending = 1, viewName = Home });

        P(c, "ShowOutlineLevel", new { level = 1 });
        Assert.Equal(new[] { "Design", "Build", "Release" }, Rows(c).Select(r => r[2]));
        // Level 10 brings back every task before the filters are tried.
        P(c, "ShowOutlineLevel", new { level = 10 });

        P(c, "FilterBy", new { viewName = Home, filterName = "Milestones" });
        Assert.Equal(new[] { "Release" }, Rows(c).Select(r => r[2]));
        // An interactive filter answers HasDialog, and its values are then given through
        // ApplyInteractiveFilterValues.
        Assert.True((bool)P(c, "FilterBy", new { viewName = Home, filterName = "Date Range..." })["HasDialog"]);
        P(c, "ApplyInteractiveFilterValues", new { values = new[] { "01/15/2024", "01/20/2024" }, viewName = Home, filterName = "Date Range..." });
        Assert.Equal(new[] { "Build", "Implementation", "Testing" }, Rows(c).Select(r => r[2]));
        // Values that are not dates are refused with Error true.
        Assert.True((bool)P(c, "ApplyInteractiveFilterValues", new { values = new[] { "someday", "x" }, viewName = Home, filterName = "Date Range..." })["Error"]);
      }
    }

    [Fact]
    public void ZoomSetsTheGanttTimescale()
    {
      using (var c = Open())
      {
        Assert.Equal("Entire project", P(c, "GetLanguageItemsZoomToDialog")["EntireProject"]);
        // A dictionary instead of an anonymous object, so the same arguments can be changed and
        // sent again below.
        var zoom = new Dictionary<string, object> { { "zoomIn", false }, { "zoomOut", false }, { "selectionNumber", 6 }, { "selectionArgument", "" }, { "selectionCount", "1" }, { "viewName", "Gantt Chart" }, { "width", 720 } };
        P(c, "ZoomTo", zoom);
        var ts = P(c, "InitTimeScaleDialog", new { viewName = "Gantt Chart" });
        // A short plan: two-week columns under months (the dialog counts units from 0, Hours).
        Assert.Equal(new object[] { "2", "2", "4" }, new[] { ts["BottomTierUnitsValue"], ts["BottomTierUnitsCountValue"], ts["MiddleTierUnitsValue"] });
        // The taskbar answer includes an entry for task 5 with a width.
        Assert.Contains("TaskId=5&Width=", (string)c.Call("pViews.aspx", "GetTaskbars", new { viewname = "Gantt Chart", pixelsPerRow = "30" }));

        zoom["selectionNumber"] = 3; zoom["selectionCount"] = "many";
        // "many" cannot be parsed as a number, and the .NET FormatException message comes back as
        // ErrorMessage.
        Assert.Equal("Input string was not in a correct format.", P(c, "ZoomTo", zoom)["ErrorMessage"]);
      }
    }
  }
}
