/*
 * Drives the viewer's views through a client opened on one of three plan files, then checks the
 * packets, HTML fragments and images that come back. Each test opens its own client with Opened,
 * and the site keeps state between calls on that client: the current view, chosen table, inserted
 * or hidden columns and collapsed rows. The order of calls inside a test therefore matters.
 * Packets arrive as nested dictionaries and object arrays, which D, A, Cells and Rows cast and
 * flatten into string grids. Image handlers are fetched by URL and decoded into bitmaps so their
 * sizes and single pixels can be compared.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ProjectViewer.Tests
{
  /// <summary>The viewer's views, view switching and the information dialogs, run on an opened plan as the page's script does.</summary>
  [Collection("site")]
  public class ViewsJobsTests
  {
    /// <summary>
    /// Shared by every class in the "site" collection; xUnit runs the tests of one collection one
    /// at a time, so they never use it concurrently.
    /// </summary>
    private readonly SiteFixture _site;
    public ViewsJobsTests(SiteFixture site) { _site = site; }

    /// <summary>
    /// Sample backs most tests, Recurring holds a recurring task and overlapping assignments, and
    /// Derived leaves out values the site must compute.
    /// </summary>
    private static readonly string Sample = Path.Combine(SiteFixture.Root, "tests", "data", "Sample.xml");
    private static readonly string Recurring = Path.Combine(SiteFixture.Root, "tests", "data", "views", "Recurring.xml");
    private static readonly string Derived = Path.Combine(SiteFixture.Root, "tests", "data", "views", "Derived.xml");

    /// <summary>
    /// The caller owns the returned client and disposes it, which is why every test wraps it in a
    /// using block.
    /// </summary>
    private SiteClient Opened(string plan)
    {
      var client = new SiteClient(_site);
      client.Open(plan);
      // Failing here stops the test at the load instead of at a later, less telling assertion on
      // an empty view.
      Assert.False((bool)client.Packet("OpenFile")["Error"]);
      return client;
    }

    /// <summary>
    /// Both casts throw InvalidCastException if a packet has a different shape, which fails the
    /// test at that point.
    /// </summary>
    private static Dictionary<string, object> D(object o) { return (Dictionary<string, object>)o; }
    private static object[] A(object o) { return (object[])o; }
    /// <summary>
    /// Each row holds a "Cells" array of objects whose "Content" strings become one string array,
    /// so Rows(packet)[1][4] is the fifth cell of the second row.
    /// </summary>
    private static string[] Cells(object row) { return A(D(row)["Cells"]).Select(c => (string)D(c)["Content"]).ToArray(); }
    /// <summary>
    /// The key defaults to "rows"; the usage views keep their grids under "leftViewRows" and
    /// "rightViewRows" instead.
    /// </summary>
    private static string[][] Rows(Dictionary<string, object> packet, string key = "rows") { return A(packet[key]).Select(Cells).ToArray(); }

    private static Dictionary<string, object> Switch(SiteClient c, string view)
    {
      // The returned packet also carries the view's rows and header, so tests switch again after
      // any change to read the result.
      var packet = c.Packet("SwitchUpperView", new { viewName = view });
      Assert.False((bool)packet["Error"], view + ": " + packet["ErrorMessage"]);
      return packet;
    }

    /// <summary>
    /// Blocks on Result to read the body synchronously; the media type is checked before decoding
    /// so a wrong handler answer fails clearly.
    /// </summary>
    private static Bitmap Image(SiteClient c, string path, string type)
    {
      var answer = c.Get(path);
      Assert.Equal(type, answer.Content.Headers.ContentType.MediaType);
      return new Bitmap(new MemoryStream(answer.Content.ReadAsByteArrayAsync().Result));
    }

    /// <summary>
    /// Compares rows from inclusive to exclusive across a's full width, so b must be at least as
    /// wide as a and both at least "to" pixels tall.
    /// </summary>
    private static bool SameRows(Bitmap a, Bitmap b, int from, int to)
    {
      for (int y = from; y < to; y++)
        for (int x = 0; x < a.Width; x++)
          if (a.GetPixel(x, y) != b.GetPixel(x, y)) return false;
      return true;
    }

    [Fact]
    public void SwitchViewAndSplitWindow()
    {
      using (var c = Opened(Sample))
      {
        var more = A(c.Packet("MoreViewNames")["viewNames"]).Cast<string>().ToArray();
        // Assert.Subset checks that the thirteen listed names all appear among those offered; the
        // site may offer more.
        Assert.Subset(new HashSet<string>(more), new HashSet<string> { "Gantt Chart", "Task Sheet", "Resource Sheet", "Network Diagram", "Calendar", "Task Usage", "Resource Usage", "Resource Graph", "Team Planner", "Timeline", "Task Form", "Task Details", "Resource Form" });
        foreach (string view in more)
          Assert.Equal(view, Switch(c, view)["viewName"]);

        // The lower view follows the upper one: a resource view pairs with Resource Form and a
        // task view with Task Form.
        Assert.Equal(1, Switch(c, "Resource Sheet")["classType"]);
        Assert.Equal("Resource Form", c.Call("tViews.aspx", "GetLowerViewName"));
        Switch(c, "Gantt Chart");
        Assert.Equal("Task Form", c.Call("tViews.aspx", "GetLowerViewName"));
        var parameters = c.Packet("GetViewParameters", new { viewname = "Gantt Chart" });
        Assert.Equal("Gantt Chart", parameters["ViewName"]);
        // Only a lower bound is pinned, so the width may grow without breaking the test.
        Assert.True((int)parameters["Width"] >= 1200);

        c.Call("Views.aspx", "SetOnTaskUpdate", new { value = false });
        // An unknown view answers an error packet with the exact message rather than throwing.
        var unknown = c.Packet("SwitchUpperView", new { viewName = "No Such View" });
        Assert.True((bool)unknown["Error"]);
        Assert.Equal("The view name 'No Such View' does not exist in the file.", unknown["ErrorMessage"]);
        // The menu is still built when the current view is unknown, with no item checked for Gantt
        // Chart.
        var menu = A(c.Packet("GetViewMenuItems", new { currentViewName = "No Such View" })["menuItems"]).Select(D);
        Assert.Contains(menu, m => (string)m["id"] == "Gantt Chart_ViewMenuItem" && !(bool)m["isChecked"]);
        Assert.True((bool)c.Packet("GetViewParameters", new { viewname = "No Such View" })["Error"]);
      }
    }

    [Fact]
    public void GanttChartBarsLinksAndImages()
    {
      using (var c = Opened(Sample))
      {
        var rows = Rows(Switch(c, "Gantt Chart"));
        // The task name sits in the third cell, after two leading cells.
        Assert.Equal(new[] { "Design", "Requirements", "Specification", "Build", "Implementation", "Testing", "Release" }, rows.Select(r => r[2]));
        string bars = (string)c.Call("tViews.aspx", "GetTaskbars", new { viewname = "Gantt Chart" });
        // Splitting on the handler name yields one more piece than there are occurrences, so 8
        // pieces mean 7 bar images, one per task.
        Assert.Equal(7, bars.Split(new[] { "DrawTaskbarHandler.ashx?" }, System.StringSplitOptions.None).Length - 1);
        // Requirements has task id 2 and a bar 163 pixels wide with no offset in its query.
        Assert.Contains("TaskId=2&Width=163&Height=21&Rows=1&RowHeight=21&Offset=0", bars);
        Assert.Contains("left:-5px", bars);
        foreach (string page in new[] { "tViews.aspx", "Views.aspx" }) // one bar refreshed where the whole chart put it
        {
          var bar = D(c.Call(page, "GetTaskbar", new { viewname = "Gantt Chart", taskId = 2 }));
          // Both pages report the same width, draw offset 0 and offset -5 that the whole chart
          // placed with "left:-5px".
          Assert.Equal(new object[] { 163, 0, -5 }, new[] { bar["Width"], bar["DrawOffset"], bar["Offset"] });
        }
        string links = (string)c.Call("tViews.aspx", "GetLinks", new { viewname = "Gantt Chart" });
        Assert.Contains("class='GanttLink'", links);
        Assert.Contains("class='GanttLinkArrow'", links);

        // Requirements: a 3-day bar from the chart's start, drawn inside its row (blue, half of it black for the progress).
        using (var bar = Image(c, "Handlers/DrawTaskbarHandler.ashx?ViewName=Gantt+Chart&TaskId=2&Width=163&Height=21&Rows=1&RowHeight=21&Offset=0&MPPID=2", "image/gif"))
        {
          // The image has the size requested in the query, so the row height of 21 becomes the bar
          // image's height.
          Assert.Equal(new Size(163, 21), bar.Size);
          Assert.Equal(Color.Blue.ToArgb(), bar.GetPixel(30, 2).ToArgb());
          // Alpha 0 at x = 160 means that spot, within the last few of the 163 pixels, is
          // transparent.
          Assert.Equal(0, bar.GetPixel(160, 8).A);
        }
        // The timescale comes back as PNG while bars and background come back as GIF.
        using (var scale = Image(c, "Handlers/DrawTimescaleHandler.ashx?ViewName=Gantt+Chart&Width=600&Height=40", "image/png"))
          Assert.Equal(new Size(600, 40), scale.Size);
        using (var back = Image(c, "Handlers/DrawBackgroundHandler.ashx?ViewName=Gantt+Chart&Width=600&Height=5", "image/gif"))
        {
          Assert.Equal(new Size(600, 5), back.Size);
          // Saturday 13th and the holiday Monday 15th are grey, Friday 12th is not (24 pixels a day from Monday 8th).
          Assert.NotEqual(Color.White.ToArgb(), back.GetPixel(5 * 24 + 2, 1).ToArgb());
          // The three sample points are x = 122 (Saturday 13th), 170 (Monday 15th) and 98 (Friday
          // 12th), each two pixels into its day column.
          Assert.NotEqual(Color.White.ToArgb(), back.GetPixel(7 * 24 + 2, 1).ToArgb());
          Assert.Equal(Color.White.ToArgb(), back.GetPixel(4 * 24 + 2, 1).ToArgb());
        }
      }
    }

    [Fact]
    public void TimescaleWithThreeTiersTakesTheTopTierUnits()
    {
      using (var c = Opened(Sample))
      {
        // Everything but the top tier's unit is fixed, so the two images differ only in what TopU
        // changes.
        string tiers = "Handlers/DrawTimescaleHandler.ashx?ViewName=Gantt+Chart&Width=300&Height=60&Tiers=3&MiddleU=3&MiddleC=1&BottomU=2&BottomC=1&TopC=1&TopU=";
        using (var months = Image(c, tiers + "5", "image/png"))
        using (var weeks = Image(c, tiers + "3", "image/png"))
        {
          Assert.Equal(new Size(300, 60), months.Size);
          // The months and weeks images differ in the top 19 rows and match in rows 19 to 59, so
          // TopU only moves the top band.
          Assert.False(SameRows(months, weeks, 0, 19));
          Assert.True(SameRows(months, weeks, 19, 60));
        }
      }
    }

    [Fact]
    public void TaskSheetTablesColumnsAndCollapse()
    {
      using (var c = Opened(Sample))
      {
        // The Entry table shows one row per task, seven in all.
        Assert.Equal(7, Rows(Switch(c, "Task Sheet")).Length);
        var tables = c.Packet("MoreTablesDialog", new { viewName = "Task Sheet" });
        Assert.Contains("Cost", A(tables["TaskTables"]));
        Assert.Contains("Team Planner", A(tables["ResourceTables"]));
        // SwitchToTable answers nothing checked here; the change only shows once the view is
        // switched again.
        c.Packet("SwitchToTable", new { tableName = "Cost", viewName = "Task Sheet" });
        var cost = Switch(c, "Task Sheet");
        Assert.Equal("Fixed Cost", Cells(cost["header"])[2]);
        Assert.Equal("$1,200.00", Rows(cost)[1][4]);
        // An unknown table name leaves the Cost table in place instead of clearing it.
        c.Packet("SwitchToTable", new { tableName = "No Such Table", viewName = "Task Sheet" });
        Assert.Equal("Fixed Cost", Cells(Switch(c, "Task Sheet")["header"])[2]);
        // Returning to Entry before the column edits makes the header indexes below refer to the
        // Entry table.
        c.Packet("SwitchToTable", new { tableName = "Entry", viewName = "Task Sheet" });
        Switch(c, "Task Sheet");

        // Index -1 asks for insert mode, and the model maps each display name, such as "Text1 (
        // Phase )", to the field id 10051 passed to InsertColumn.
        var insert = c.Packet("InsertColumnModel", new { columnIndex = -1, afterIndex = 2 });
        Assert.True((bool)insert["insertMode"]);
        Assert.Equal(10051, D(insert["columnNames"])["Text1 ( Phase )"]);
        c.Call("tViews.aspx", "InsertColumn", new { insertMode = true, columnIndex = 10051, afertColumnIndex = 2, titleAlign = 1, dataAlign = 0, columnTitle = "", columnWidth = "x", wrapping = false });
        var inserted = Switch(c, "Task Sheet");
        // With an empty title the header shows the field's alias, inserted after Task Name at
        // index 3.
        Assert.Equal("Phase", Cells(inserted["header"])[3]);
        // Row 4 is Implementation, whose Phase value is Build.
        Assert.Equal("Build", Rows(inserted)[4][3]);
        // The hide model counts columns one lower than the header does, so Phase is 2 here and 3
        // in the header, and HideColumnAtIndex takes the model's index.
        Assert.Equal("Phase", A(c.Packet("HideColumnModel")["columns"])[2]);
        c.Call("tViews.aspx", "HideColumnAtIndex", new { columnIndex = 2 });
        Assert.Equal(new[] { "", "", "Task Name", "Duration", "Start", "Finish", "Predecessors", "Resource Names" }, Cells(Switch(c, "Task Sheet")["header"]));

        // Collapsing task 1 reports "2:3" in ErrorMessage and hides Requirements and
        // Specification; collapsing it again shows all seven rows.
        Assert.Equal("2:3", c.Packet("GridRowCollapse", new { id = 1, viewName = "Task Sheet" })["ErrorMessage"]);
        Assert.Equal(new[] { "Design", "Build", "Implementation", "Testing", "Release" }, Rows(Switch(c, "Task Sheet")).Select(r => r[2]));
        c.Packet("GridRowCollapse", new { id = 1, viewName = "Task Sheet" });
        Assert.Equal(7, Rows(Switch(c, "Task Sheet")).Length);
        // An unknown id answers a message naming the id.
        Assert.Equal("Cannot find task with id: 99.", c.Packet("GridRowCollapse", new { id = 99, viewName = "Task Sheet" })["ErrorMessage"]);
      }
    }

    [Fact]
    public void ResourceSheetCalendarAndNetworkDiagram()
    {
      using (var c = Opened(Sample))
      {
        var resources = Rows(Switch(c, "Resource Sheet"));
        Assert.Equal(new[] { "Alice", "Bob", "Paper", "Travel" }, resources.Select(r => r[2]));
        // The fourth cell holds the resource type, so work, material and cost resources are all
        // listed.
        Assert.Equal(new[] { "Work", "Work", "Material", "Cost" }, resources.Select(r => r[3]));

        var month = Switch(c, "Calendar");
        Assert.Equal("January", month["month"]);
        var days = A(month["days"]).Select(D).ToArray();
        // January is laid out as 35 day cells, five full weeks.
        Assert.Equal(35, days.Length);
        Assert.Equal(new object[] { "Requirements ; 3 days" }, A(days.First(d => (string)d["date"] == "8")["tasks"]));
        var february = c.Packet("ChangeCalendarViewPeriod", new { month = 2, year = 2024 });
        Assert.Equal("February", february["month"]);
        // The February grid starts on Sunday 28 January 2024, the Sunday before Thursday 1
        // February.
        Assert.Equal("01/28/2024", february["startDate"]);

        var boxes = A(Switch(c, "Network Diagram")["tasks"]).Select(D).ToArray();
        // Boxes are keyed by unique id, and 7 is absent from the list while 8 is present.
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 8 }, boxes.Select(t => (int)t["TaskUniqueId"]));
        // The fifth box sits in column 3 of the diagram.
        Assert.Equal(3, D(boxes[4]["Position"])["X"]);
        using (var box = Image(c, "Handlers/DrawNetworkDiagramHandler.ashx?TaskId=3&Width=260&Height=110&Zoom=100", "image/gif"))
          Assert.Equal(new Size(260, 110), box.Size);
        c.Packet("NetworkDiagramCollapse", new { id = 1, viewName = "Network Diagram" });
        // Collapsing task 1 drops boxes 2 and 3 from the next switch.
        Assert.Equal(new[] { 1, 4, 5, 6, 8 }, A(Switch(c, "Network Diagram")["tasks"]).Select(t => (int)D(t)["TaskUniqueId"]));
        Assert.True((bool)c.Packet("NetworkDiagramCollapse", new { id = 99, viewName = "Network Diagram" })["Error"]);
      }
    }

    [Fact]
    public void UsageViewsWithPeriodsAndResourceGraph()
    {
      using (var c = Opened(Sample))
      {
        var usage = Switch(c, "Task Usage");
        // The left grid interleaves tasks with their assignments, so Requirements is followed by
        // Alice.
        Assert.Equal(new[] { "Design", "Requirements", "Alice" }, Rows(usage, "leftViewRows").Take(3).Select(r => r[2]));
        Assert.Equal("8 hrs", Rows(usage, "rightViewRows")[2][0]);
        var first = A(c.Packet("GetUsageViewPeriods", new { viewName = "Task Usage", isNext = false, isPrevious = false, pivot = "" })["Items"]);
        // Periods are two weeks apart, starting 1/8/24 and 1/22/24.
        Assert.Equal(new object[] { "1/8/24", "1/22/24" }, first.Select(i => D(i)["Period"]));
        var next = A(c.Packet("GetUsageViewPeriods", new { viewName = "Task Usage", isNext = true, isPrevious = false, pivot = "1/8/24" })["Items"]);
        // Paging forward from 1/8/24 puts a "Previous" entry first, followed by the later period.
        Assert.Equal(new object[] { "Previous", "1/22/24" }, next.Select(i => D(i)["Period"]));
        // From Monday 22nd: Build holds Implementation's and Testing's 8 hours.
        var later = c.Packet("SwitchToUsagePeriod", new { viewName = "Task Usage", period = "1/22/24" });
        // Row 6 is Build, whose first two days sum its subtasks: 8 + 8 = 16 hours, then 8.
        Assert.Equal(new[] { "16 hrs", "8 hrs" }, Rows(later, "rightViewRows")[6].Take(2));
        // A period that is no date (the list's "Previous" entry) answers an error packet.
        Assert.True((bool)c.Packet("SwitchToUsagePeriod", new { viewName = "Task Usage", period = "Previous" })["Error"]);
        var resourceUsage = c.Packet("SwitchToUsagePeriod", new { viewName = "Resource Usage", period = "1/15/24" });
        // Bob's row is found by its second cell, because the left grid mixes resources and their
        // assignments.
        var bob = Rows(resourceUsage, "leftViewRows").Select(r => r[1]).ToList().IndexOf("Bob");
        // Columns run from Monday 15th, the holiday: blank on the 15th and 16th, 8 hours from the
        // 17th to the 19th, a blank weekend, then 8 hours on the 22nd and 23rd.
        Assert.Equal(new[] { "", "", "8 hrs", "8 hrs", "8 hrs", "", "", "8 hrs", "8 hrs", "" }, Rows(resourceUsage, "rightViewRows")[bob].Take(10));

        Switch(c, "Resource Graph");
        var alice = c.Packet("GetResourceAllocation", new { viewname = "Resource Graph", uniqueId = 1 });
        // Convert.ToDecimal accepts whatever numeric type PeakUnits arrives as; columns without
        // allocation are absent from the dictionary.
        var peaks = A(alice["Allocations"]).Select(D).ToDictionary(a => (int)a["ColumnIndex"], a => System.Convert.ToDecimal(a["PeakUnits"]));
        // Columns 3 and 4 drop to 50 units, and columns 11 and 14 are back at 100.
        Assert.Equal(new Dictionary<int, decimal> { { 0, 100 }, { 1, 100 }, { 2, 100 }, { 3, 50 }, { 4, 50 }, { 11, 100 }, { 14, 100 } }, peaks);
        Assert.True((bool)c.Packet("GetResourceAllocation", new { viewname = "Resource Graph", uniqueId = 99 })["Error"]);
      }
    }

    [Fact]
    public void ValuesThePlanLeavesOutAreDerived()
    {
      using (var c = Opened(Derived))
      {
        // Switches the table, then switches the view to read its rows, since SwitchToTable alone
        // returns no grid.
        System.Func<string, string, string[][]> table = (view, name) =>
        {
          c.Packet("SwitchToTable", new { tableName = name, viewName = view });
          return Rows(Switch(c, view));
        };
        // Design is done: 16 hours at $45/h. Build starts and finishes a day after its baseline, with 8 hours and $360 more.
        var cost = table("Task Sheet", "Cost");
        // Skip(7) starts at the eighth cell: 16 hours at $45 gives $720.00.
        Assert.Equal(new[] { "$720.00", "$0.00" }, cost[0].Skip(7));
        // Eight extra hours at $45 give $360.00 of cost over the baseline.
        Assert.Equal(new[] { "$360.00", "$0.00", "$720.00" }, cost[1].Skip(6));
        Assert.Equal(new[] { "1 day", "1 day" }, table("Task Sheet", "Variance")[1].Skip(6));
        Assert.Equal("8 hrs", table("Task Sheet", "Work")[1][4]);
        // Ann works 16 of her 40 hours, $720 of $1,800, and 150 % on June 12th and 13th.
        Assert.Equal(new[] { "$720.00", "$1,080.00" }, table("Resource Sheet", "Cost")[0].Skip(4));
        Assert.Equal("150%", table("Resource Sheet", "Summary")[0][4]);
        // 16 of 40 hours is 40 %.
        Assert.Equal("40%", table("Resource Sheet", "Work")[0][2]);
        // Single() also checks that the graph lists exactly one resource.
        Assert.True((bool)D(A(Switch(c, "Resource Graph")["resources"]).Single())["IsOverllocated"]);
      }
    }

    [Fact]
    public void TeamPlannerAndTimeline()
    {
      using (var c = Opened(Recurring))
      {
        Switch(c, "Team Planner");
        // Carol's two tasks overlap: the second goes on a line of its own, until her row is collapsed.
        System.Func<string> reviewTop = () => Regex.Match(A(c.Packet("GetTaskbarsTeamPlanner")["assignmentBars"]).Select(D)
          .Single(b => (int)b["TaskUniqueID"] == 6)["HTML"].ToString(), "top:(\\d+)px").Groups[1].Value;
        // 24 pixels puts the overlapping task on a second line; after collapsing Carol's row it
        // moves to 0.
        Assert.Equal("24", reviewTop());
        Assert.False((bool)c.Packet("TeamPlannerRowCollpase", new { id = 1, viewName = "Team Planner" })["Error"]);
        Assert.Equal("0", reviewTop());
        Assert.True((bool)c.Packet("TeamPlannerRowCollpase", new { id = 99, viewName = "Team Planner" })["Error"]);
        // Recurring's unassigned occurrence appears by name, while Sample's answer below is an
        // empty string.
        Assert.Contains(">Status meeting 1</div>", (string)c.Call("tViews.aspx", "GetUnassignedAssignments", new { heightOffset = 0 }));
      }
      using (var c = Opened(Sample))
      {
        Switch(c, "Team Planner");
        Assert.Equal("", c.Call("tViews.aspx", "GetUnassignedAssignments", new { heightOffset = 0 }));
      }
      using (var c = Opened(Sample))
      {
        Switch(c, "Timeline");
        var dialog = c.Packet("AddTasksToTimelineDialog");
        Assert.False((bool)dialog["Error"], (string)dialog["ErrorMessage"]);
        // Release appears in the dialog's JSON tree under key 7 and already selected.
        Assert.Contains("{ \"title\": \"Release\",\"key\": \"7\",\"select\": true", (string)dialog["TreeData"]);
        // Ids are joined with "#"; the bars below show only two tasks, so the entry "x" adds none.
        c.Call("tViews.aspx", "AddSelectedTasksToTimeline", new { idsString = "2#7#x" });
        var timeline = c.Packet("GetTaskbarsTimeline");
        // Task ids 2 and 7 give bars with unique ids 2 and 8.
        Assert.Equal(new[] { 2, 8 }, A(timeline["TimelineBars"]).Select(b => (int)D(b)["TaskUniqueId"]));
        // After the addition, the dialog's tree lists at least one task as unselected.
        Assert.Contains("\"select\": false", (string)c.Packet("AddTasksToTimelineDialog")["TreeData"]);
      }
    }

    [Fact]
    public void TaskFormDetailsAndResourceForm()
    {
      using (var c = Opened(Sample))
      {
        var design = Switch(c, "Task Form");
        // Design has no baseline, so both baseline dates read "N/A".
        Assert.Equal(new object[] { "Design", "N/A", "N/A" }, new[] { design["TaskName"], design["StartBaseline"], design["FinishBaseline"] });
        Assert.False((bool)design["EfortDriven"]); // Sample.xml's tasks are not effort driven
        // Asking for the task after id 0 returns Requirements, the next task in order.
        var second = c.Packet("GetTaskFormPacket", new { taskID = 0, isNext = true, viewName = "Task Form" });
        Assert.Equal("Requirements", second["TaskName"]);
        Assert.Equal("01/08/2024", second["StartBaseline"]);
        // Asking for the task after id 6 returns a packet with an empty name rather than an error.
        Assert.Equal("", c.Packet("GetTaskFormPacket", new { taskID = 6, isNext = true, viewName = "Task Form" })["TaskName"]);
        var release = c.Packet("GetTaskFormPacket2", new { taskID = 8, viewName = "Task Details" });
        Assert.Equal("Release", release["TaskName"]);
        // Release is the last task, so HasNext is false.
        Assert.False((bool)release["HasNext"]);

        var resources = A(c.Packet("GetTaskFormResourcesTable", new { taskId = 5 })["ResourceItems"]).Select(D).ToArray();
        Assert.Equal(new object[] { "Bob", "Travel" }, resources.Select(r => r["ResourceName"]));
        var pred = D(A(c.Packet("GetTaskFormPredecesorsTable", new { taskId = 5 })["PredecesorsItems"]).Single());
        Assert.Equal(new object[] { "Specification", "FS", "1 day" }, new[] { pred["PredecesorName"], pred["Type"], pred["Lag"] });
        Assert.Equal(new object[] { "SS", "FF" }, A(c.Packet("GetTaskFormSuccesorsTable", new { taskId = 5 })["SuccesorsItems"]).Select(s => D(s)["Type"]));
        Assert.Equal("01/17/2024", D(A(c.Packet("GetTaskFormResourceScheduleTable", new { taskId = 5 })["ResourceScheduleItems"])[0])["Start"]);
        Assert.Equal("40 hrs", D(A(c.Packet("GetTaskFormResourceWorkTable", new { taskId = 5 })["ResourceWorkItems"])[0])["RemainingWork"]);
        // The second resource's cost is a bare "500", without currency formatting.
        Assert.Equal("500", D(A(c.Packet("GetTaskFormResourceCostTable", new { taskId = 5 })["ResourceCostItems"])[1])["Cost"]);
        Assert.Equal("Build the product.\nTwo teams work on it.", c.Packet("GetTaskFormNotesTable", new { taskId = 5 })["Notes"]);

        Assert.Equal("Alice", Switch(c, "Resource Form")["Name"]);
        var bob = c.Packet("GetResourceFormPacket", new { resourceID = 0, isNext = true, viewName = "Resource Form" });
        // The resource after Alice is Bob, with his rate formatted per hour and his group.
        Assert.Equal(new object[] { "Bob", "$60.00/hr", "Build" }, new[] { bob["Name"], bob["StdRate"], bob["Group"] });
        Assert.Equal("Paper", c.Packet("GetResourceFormPacket2", new { resourceID = 3, viewName = "Resource Form" })["Name"]);
        Assert.Equal(new object[] { "Requirements", "Specification", "Testing" }, A(c.Packet("GetResourceFormResourceSchedule", new { resourceId = 1 })["ResourceScheduleItems"]).Select(i => D(i)["TaskName"]));
        // The second work item of resource 1 has 4 hours remaining.
        Assert.Equal("4 hrs", D(A(c.Packet("GetResourceFormResourceWork", new { resourceId = 1 })["ResourceWorkItems"])[1])["RemainngWork"]);
        Assert.Equal("$800.00", D(A(c.Packet("GetResourceFormResourceCost", new { resourceId = 1 })["ResourceCostItems"])[2])["Cost"]);
      }
    }

    [Fact]
    public void TaskResourceAssignmentAndRecurringInformationWithNotes()
    {
      using (var c = Opened(Recurring))
      {
        Assert.True((bool)c.Packet("TaskProperties", new { taskId = 1 })["IsRecurringTaskSummary"]);
        var recurring = c.Packet("RecurringTaskInformation", new { taskId = 1 });
        // The pattern, end-after count and start date describe the recurring summary task 1, whose
        // occurrences sit under it.
        Assert.Equal(new object[] { "Status meeting", "1 hr", 1, 3, true, "3/4/24", "Standard" },
          new[] { recurring["TaskName"], recurring["Duration"], recurring["SelectedPatternRadioButton"], recurring["EndAfterNumber"], recurring["EndAfterMode"], recurring["StartDateAsString"], recurring["Calendar"] });
        Assert.Equal(new object[] { 0 }, A(recurring["WeeklySelectedDaysOfTheWeek"]));
        // A task that is not a recurring summary answers "Invalid id!", a different message from
        // TaskProperties' "Invalid id".
        Assert.Equal("Invalid id!", c.Packet("RecurringTaskInformation", new { taskId = 5 })["ErrorMessage"]);

        var task = c.Packet("TaskProperties", new { taskId = 5 });
        Assert.Equal(new object[] { false, "Write report", "Draft first, then polish." }, new[] { task["IsRecurringTaskSummary"], task["Name"], task["Notes"] });
        // A date the plan doesn't hold (no deadline, As Soon As Possible, not started, no status date) is NA.
        Assert.Equal(new object[] { "03/04/2024", "NA", "NA" }, new[] { task["Start"], task["Deadline"], task["ConstraintDate"] });
        var info = c.Packet("ProjectInformation");
        // With no status date in the plan, StatusDate reads NA while StartDate comes from the
        // plan.
        Assert.Equal(new object[] { "03/04/2024", "NA" }, new[] { info["StartDate"], info["StatusDate"] });
        Assert.Equal("Invalid id", c.Packet("TaskProperties", new { taskId = 99 })["ErrorMessage"]);
        Assert.Equal("Works part time.", c.Packet("ResourceProperties", new { resourceId = 1 })["Notes"]);
        Assert.Equal("Invalid id", c.Packet("ResourceProperties", new { resourceId = 99 })["ErrorMessage"]);
        // Ids from 1: the unassigned tasks, then each resource's assignments after them.
        Assert.Equal("Status meeting 1", c.Packet("AssignmentProperties", new { assigmnetId = 1 })["Task"]);
        // Id 3 is Carol's Review assignment, which follows the unassigned occurrences in this
        // numbering.
        var assignment = c.Packet("AssignmentProperties", new { assigmnetId = 3 });
        Assert.Equal(new object[] { "Review", "Carol", "Carol leads the review." }, new[] { assignment["Task"], assignment["Resource"], assignment["Notes"] });
        Assert.Equal(new object[] { "03/06/2024", "NA", "NA" }, new[] { assignment["Start"], assignment["ActualStart"], assignment["ActualFinish"] });
        // The form's notes table returns the same notes as TaskProperties.
        Assert.Equal("Draft first, then polish.", c.Packet("GetTaskFormNotesTable", new { taskId = 5 })["Notes"]);
        Assert.Equal("Works part time.", c.Packet("GetResourceFormNotes", new { resourceId = 1 })["Notes"]);
      }
      using (var c = Opened(Sample))
      {
        var task = c.Packet("TaskProperties", new { taskId = 5 });
        // TaskProperties labels the field "Phase ( Text1 )", the reverse of the insert model's
        // "Text1 ( Phase )".
        Assert.Equal("Phase ( Text1 )", D(A(task["CustomFields"]).Single())["CustomFieldName"]);
        Assert.Equal("Build", D(A(task["CustomFields"]).Single())["Value"]);
        Assert.Equal(new object[] { "Bob", "Travel" }, A(task["Resources"]).Select(r => D(r)["ResourceName"]));
        var alice = c.Packet("AssignmentProperties", new { assigmnetId = 1 });
        // In Sample, assignment 1 is Alice on Requirements, 100% complete.
        Assert.Equal(new object[] { "Requirements", "Alice", "100%" }, new[] { alice["Task"], alice["Resource"], alice["WorkComplete"] });
      }
    }
  }
}
