/*
 * Drives the viewer's tool page methods, one session per test, and checks the rows, dialogs and
 * packets the site sends back. Each test first calls Open, which loads tViews.aspx, then asks for
 * LogOn and then OpenFile, so the session holds a plan before any tool runs. A test then calls a
 * tool and reads its effect by switching the upper view and taking cell 2 of each row. Names and
 * Highlighted are readers built on that switch, and Timescale reads the timescale dialog. Switch
 * asserts that the packet has no error, so a failing switch fails the test at that call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace ProjectViewer.Tests
{
  /// <summary>The viewer's tools on the open plan: filter, sort, outline, find, pages; zoom, timescale, layout; information, options, language, theme, about.</summary>
  [Collection("site")]
  public class ToolsJobsTests
  {
    /// <summary>
    /// View name used by most calls; Cells takes cell 2 as the task name, which holds for this
    /// view's row layout.
    /// </summary>
    private const string Gantt = "Gantt Chart";
    private readonly SiteFixture _site;
    public ToolsJobsTests(SiteFixture site) { _site = site; }

    /// <summary>
    /// Reuses the client it is given, such as one that already carries the PIN cookie, or makes a
    /// new one. The plan is resolved under tests/data, so plan may name a subfolder file such as
    /// views/Twelve.xml. The LogOn answer is not checked here.
    /// </summary>
    private SiteClient Open(SiteClient c = null, string plan = "Sample.xml")
    {
      c = c ?? new SiteClient(_site);
      c.Open(Path.Combine(SiteFixture.Root, "tests", "data", plan));
      c.Call("tViews.aspx", "LogOn");
      c.Packet("OpenFile");
      return c;
    }

    /// <summary>
    /// A plain cast: anything that is not a string-keyed dictionary throws InvalidCastException.
    /// </summary>
    private static Dictionary<string, object> D(object o) { return (Dictionary<string, object>)o; }

    /// <summary>The view as the page shows it after a tool: its rows' cells (the task name is cell 2 in the Gantt chart).</summary>
    private static Dictionary<string, object> Switch(SiteClient c, string view)
    {
      // Switching asks the site to render the view again, so the packet shows the filters, sorts
      // and options set by earlier calls in the same session.
      var packet = c.Packet("SwitchUpperView", new { viewName = view });
      Assert.False((bool)packet["Error"], (string)packet["ErrorMessage"]);
      return packet;
    }

    private static List<Dictionary<string, object>> Cells(SiteClient c, string view = Gantt)
    {
      // Each row's Cells array is indexed at 2; a row with fewer than three cells would throw.
      return ((object[])Switch(c, view)["rows"]).Select(r => D(((object[])D(r)["Cells"])[2])).ToList();
    }

    private static string[] Highlighted(SiteClient c)
    {
      // A cell counts only when its background-color is exactly "#FFFF00". Any other spelling of
      // the same colour does not match, and results keep row order.
      return Cells(c).Where(cell => (string)D(cell["Style"])["background-color"] == "#FFFF00").Select(cell => (string)cell["Content"]).ToArray();
    }

    private static string[] Names(SiteClient c, string view = Gantt)
    {
      return Cells(c, view).Select(cell => (string)cell["Content"]).ToArray();
    }

    private static Dictionary<string, string> Timescale(SiteClient c, string view = Gantt)
    {
      // Keeps only the keys that end in "Value", which drops the dialog's other fields. Each value
      // is cast to string.
      return c.Packet("InitTimeScaleDialog", new { viewName = view }).Where(p => p.Key.EndsWith("Value")).ToDictionary(p => p.Key, p => (string)p.Value);
    }

    [Fact]
    public void FilterJobShowsOrHighlightsTheTasksThatPass()
    {
      using (var c = Open())
      {
        // The menu action is compared as the exact script-call text the page would run.
        var menu = ((object[])c.Packet("GetFilterMenuItems", new { currentViewName = Gantt, parentIndicator = "" })["menuItems"]).Select(D).ToList();
        Assert.Contains(menu, m => (string)m["action"] == "SwitchToFilter(\"Milestones\",true)");
        Assert.Contains("Overallocated Resources", (object[])c.Packet("InitMoreFiltersDialog")["ResourceFilters"]);

        c.Packet("FilterBy", new { viewName = Gantt, filterName = "Milestones" });
        // The Milestones filter leaves a single row.
        Assert.Equal(new[] { "Release" }, Names(c));

        c.Packet("FilterAndHighlight", new { viewName = Gantt, filterName = "Critical", highlight = true });
        // Highlighting keeps all 7 rows and marks only the critical ones, 6 here.
        Assert.Equal(7, Names(c).Length);
        Assert.Equal(new[] { "Design", "Requirements", "Specification", "Build", "Implementation", "Release" }, Highlighted(c));
        // Another highlight drops the marks of the one before, and a plain filter filters again.
        c.Packet("FilterAndHighlight", new { viewName = Gantt, filterName = "Milestones", highlight = true });
        Assert.Equal(new[] { "Release" }, Highlighted(c));
        c.Packet("FilterAndHighlight", new { viewName = Gantt, filterName = "Milestones", highlight = false });
        Assert.Equal(new[] { "Release" }, Names(c));
      }
    }

    [Fact]
    public void InteractiveFiltersAskForValuesFilterOrHighlightAndRefuseValuesThatDoNotParse()
    {
      using (var c = Open())
      {
        // A filter whose name ends in "..." does not filter yet: it answers with HasDialog and two
        // value requests, one for each date.
        var dialog = c.Packet("FilterBy", new { viewName = Gantt, filterName = "Date Range..." });
        Assert.True((bool)dialog["HasDialog"]);
        Assert.Equal(2, ((object[])dialog["FiltersRequestValues"]).Length);
        // Both dates parse, so only tasks within the range stay.
        Assert.False((bool)c.Packet("ApplyInteractiveFilterValues", new { values = new[] { "01/15/2024", "01/20/2024" }, viewName = Gantt, filterName = "Date Range..." })["Error"]);
        Assert.Equal(new[] { "Build", "Implementation", "Testing" }, Names(c));

        var bad = c.Packet("ApplyInteractiveFilterValues", new { values = new[] { "someday", "01/20/2024" }, viewName = Gantt, filterName = "Date Range..." });
        // One value that does not parse rejects the whole call with this exact text, including the
        // space before the comma.
        Assert.Equal("Invalid values , cannot apply filter", bad["ErrorMessage"]);

        // The values of the highlight's dialog highlight; those of the plain filter's dialog (below) filter again.
        c.Packet("FilterAndHighlight", new { viewName = Gantt, filterName = "Using Resource...", highlight = true });
        // These values belong to the highlight dialog opened above, so they highlight and leave
        // all 7 rows shown.
        c.Packet("ApplyInteractiveFilterValues", new { values = new[] { "Bob" }, viewName = Gantt, filterName = "Using Resource..." });
        Assert.Equal(7, Names(c).Length);
        Assert.Equal(new[] { "Implementation" }, Highlighted(c));
        var entry = D(((object[])c.Packet("FilterBy", new { viewName = Gantt, filterName = "Using Resource..." })["FiltersRequestValues"])[0]);
        // The combo lists the plan's resources in this order.
        Assert.Equal(new object[] { "Alice", "Bob", "Paper", "Travel" }, (object[])entry["ComboEntries"]);
        c.Packet("ApplyInteractiveFilterValues", new { values = new[] { "Bob" }, viewName = Gantt, filterName = "Using Resource..." });
        // The same value sent after a plain FilterBy filters, leaving two rows.
        Assert.Equal(new[] { "Build", "Implementation" }, Names(c));
      }
    }

    [Fact]
    public void SortJobSortsByTheMenuOrTheDialog()
    {
      using (var c = Open())
      {
        // The second menu item (index 1) carries SortByField(1).
        Assert.Equal("SortByField(1)", D(((object[])c.Packet("GetSortMenuItems", new { ViewName = Gantt })["menuItems"])[1])["action"]);
        // A view the plan doesn't have: the task items, none checked.
        var unknown = ((object[])c.Packet("GetSortMenuItems", new { ViewName = "No Such View" })["menuItems"]).Select(D).ToArray();
        Assert.Equal("SortByField(0)", unknown[0]["action"]);
        Assert.DoesNotContain(unknown, m => (bool)m["isChecked"]);
        c.Packet("SortByField", new { sortBy = 1, viewName = Gantt });
        // Against the plan order checked at the end of this test, this sort only moves Testing
        // ahead of Implementation.
        Assert.Equal(new[] { "Design", "Requirements", "Specification", "Build", "Testing", "Implementation", "Release" }, Names(c));

        Assert.Contains("value='Text1 (Phase)'", (string)c.Packet("InitSortDialog", new { viewName = Gantt })["ListBoxAsString"]);
        // The ascending flags are strings, and "0" sorts the first criterion descending. This
        // gives reverse alphabetical names, with keepOutline false letting summaries mix with
        // their subtasks.
        c.Packet("SortByOptions", new { keepOutline = false, isAscending1 = "0", isAscending2 = "1", isAscending3 = "1", criteria1 = "Task Name", criteria2 = "", criteria3 = "", viewName = Gantt });
        Assert.Equal(new[] { "Testing", "Specification", "Requirements", "Release", "Implementation", "Design", "Build" }, Names(c));
        var dialog = c.Packet("InitSortDialog", new { viewName = Gantt });
        Assert.Equal("Task Name", dialog["SelectedValue1"]);
        // The dialog reports the keepOutline false just sent.
        Assert.False((bool)dialog["HasKeepOutline"]);
        // Without the outline, summaries can't collapse.
        Assert.True((bool)c.Packet("GridRowCollapse", new { id = 1, viewName = Gantt })["Error"]);
        // Clearing the first criterion removes the sort.
        c.Packet("SortByOptions", new { keepOutline = true, isAscending1 = "1", isAscending2 = "1", isAscending3 = "1", criteria1 = "", criteria2 = "", criteria3 = "", viewName = Gantt });
        // An empty first criterion clears the sort even though the others are sent: SelectedValue1
        // comes back null and plan order returns.
        Assert.Null(c.Packet("InitSortDialog", new { viewName = Gantt })["SelectedValue1"]);
        Assert.Equal(new[] { "Design", "Requirements", "Specification", "Build", "Implementation", "Testing", "Release" }, Names(c));
      }
    }

    [Fact]
    public void OutlineLevelFindTaskGoToAndPages()
    {
      using (var c = Open())
      {
        // Switches to the Gantt chart before the outline call; the names it returns are not
        // checked.
        Names(c);
        c.Packet("ShowOutlineLevel", new { level = 1 });
        // Level 1 keeps only the top-level rows.
        Assert.Equal(new[] { "Design", "Build", "Release" }, Names(c));
        c.Packet("ShowOutlineLevel", new { level = 1000 });
        // A level deeper than the plan shows every task again, 7 rows.
        Assert.Equal(7, Names(c).Length);

        Assert.Equal("Name", c.Packet("InitFindTaskDialog")["Name"]);
        // what is the text and look the field searched; text is the comparison, down the direction
        // and match case sensitivity. lastId is the task after which the search starts.
        var find = new Dictionary<string, object> { { "what", "I" }, { "look", "Name" }, { "text", "contains" }, { "down", true }, { "match", false }, { "lastId", 2 } };
        Assert.Equal(3, c.Call("tViews.aspx", "FindTaskId", find));
        find["down"] = false; find["lastId"] = 5;
        // Searching up from task 5 finds task 4.
        Assert.Equal(4, c.Call("tViews.aspx", "FindTaskId", find));
        find["match"] = true;
        // With case matched, no earlier task has a capital I, so the answer is 0.
        Assert.Equal(0, c.Call("tViews.aspx", "FindTaskId", find));
        find["what"] = "two teams"; find["look"] = "Notes"; find["down"] = true; find["match"] = false; find["lastId"] = 0;
        // The search can run over the Notes field; starting from 0 takes in the plan's first task.
        Assert.Equal(5, c.Call("tViews.aspx", "FindTaskId", find));
        find["what"] = "i"; find["look"] = "Name"; find["text"] = "does not contain";
        // "does not contain" with i returns 7, the first task whose name has no i.
        Assert.Equal(7, c.Call("tViews.aspx", "FindTaskId", find));

        Assert.Equal("Go To", c.Packet("InitGoToDialog")["Name"]);
        // The site's settings show the views whole (Pagination_Enabled No): no pages.
        Assert.Equal(0, c.Packet("PaginationModel")["totalPages"]);
      }
    }

    [Fact]
    public void PagesCountTheRowsTheFilteredViewShows()
    {
      // Settings are given after the callback as name/value pairs, and this client carries the PIN
      // cookie those settings need.
      _site.WithSettings(() =>
      {
        using (var c = Open(new SiteClient(_site).WithPin(), Path.Combine("views", "Twelve.xml")))
        {
          Assert.Equal(5, Names(c).Length);
          // With a page size of 5, the view shows 5 rows and the model counts 3 pages.
          Assert.Equal(3, c.Packet("PaginationModel")["totalPages"]);
          c.Packet("FilterBy", new { viewName = Gantt, filterName = "Milestones" });
          Assert.Equal(new[] { "Launch" }, Names(c));
          // The page count follows the filtered rows: one row gives 1 page.
          Assert.Equal(1, c.Packet("PaginationModel")["totalPages"]);
        }
      }, "Pagination_Enabled", "Yes", "Pagination_TasksPageSize", "5");
    }

    [Fact]
    public void ZoomJobStepsTheTimescaleAndTheNetworkDiagramsPercent()
    {
      using (var c = Open())
      {
        Assert.True((bool)c.Packet("ViewHasZoom", new { viewName = "Network Diagram" })["HasZoomOut"]); // no percent kept yet: 100
        var has = c.Packet("ViewHasZoom", new { viewName = Gantt });
        // The Gantt chart starts with zoom out available and zoom in not.
        Assert.False((bool)has["HasZoomIn"]);
        Assert.True((bool)has["HasZoomOut"]);
        // Reused for the later calls, with only the changed keys set again.
        var zoom = new Dictionary<string, object> { { "zoomIn", false }, { "zoomOut", true }, { "selectionNumber", 0 }, { "selectionArgument", "" }, { "selectionCount", "" }, { "viewName", Gantt }, { "width", 720 } };
        c.Packet("ZoomTo", zoom);
        Assert.True((bool)c.Packet("ViewHasZoom", new { viewName = Gantt })["HasZoomIn"]);
        var tiers = Timescale(c);
        // One step out coarsens every tier; the bottom unit goes from the 1 seen at the start of
        // the next test to 2.
        Assert.Equal(new[] { "2", "3", "5" }, new[] { tiers["BottomTierUnitsValue"], tiers["MiddleTierUnitsValue"], tiers["TopTierUnitsValue"] });

        Switch(c, "Network Diagram");
        zoom["viewName"] = "Network Diagram"; zoom["zoomIn"] = true; zoom["zoomOut"] = false;
        c.Packet("ZoomTo", zoom);
        // Zooming in once from the default 100 percent keeps 150.
        Assert.Equal(150, c.Packet("InitZoomPacket")["Zoom"]);
        // Both direction flags are now false, so only the selection fields are left to set the
        // zoom; the test expects 200.
        zoom["zoomIn"] = false; zoom["selectionNumber"] = 7; zoom["selectionCount"] = "300";
        c.Packet("ZoomTo", zoom);
        Assert.Equal(200, c.Packet("InitZoomPacket")["Zoom"]);

        zoom["viewName"] = "No such view";
        // An unknown view name answers with Error rather than failing the request.
        Assert.True((bool)c.Packet("ZoomTo", zoom)["Error"]);
      }
    }

    [Fact]
    public void TimescaleAndLayoutDialogsChangeTheView()
    {
      using (var c = Open())
      {
        // The default bottom tier unit.
        Assert.Equal("1", Timescale(c)["BottomTierUnitsValue"]);
        // Units are sent as numbers in the page's own numbering, counts beside them.
        var values = new Dictionary<string, object> { { "tiers", 3 }, { "size", 150 }, { "middleUnits", 2 }, { "middleUnitsCount", 1 }, { "bottomUnits", 5 }, { "bottomUnitsCount", 2 }, { "topUnits", 8 }, { "topUnitsCount", 1 }, { "viewName", Gantt } };
        c.Packet("UpdateTimescaleValues", values);
        // The dialog lists units from 0 (Hours): the middle tier, finer than the bottom one, takes the bottom's.
        var tiers = Timescale(c);
        // bottomUnits 5 reads back as 4 and topUnits 8 as 7, one lower in the dialog. middleUnits
        // 2 would be finer than the bottom tier, so it reads back as the bottom's 4, and
        // bottomUnitsCount 2 is kept.
        Assert.Equal(new[] { "3", "150", "4", "2", "4", "7" }, new[] { "NumberOfTiersValue", "TimescaleSizeValue", "BottomTierUnitsValue", "BottomTierUnitsCountValue", "MiddleTierUnitsValue", "TopTierUnitsValue" }.Select(k => tiers[k]));

        Names(c);
        // allwaysRollup is spelled as the page method expects. The model reports 5 for the
        // barHeight 18 sent, and hideRollup is not read back.
        c.Call("tViews.aspx", "SetLayoutParameters", new { linkType = 0, dateFormat = 3, barHeight = 18, allwaysRollup = true, hideRollup = false, roundBars = true, showSplits = false });
        var layout = c.Packet("LayoutModel");
        Assert.Equal(new object[] { 0, 3, 5, true, true, false }, new[] { "selectedLinkType", "selectedDateFormat", "selectedBarHeight", "allwaysRollupCheckBoxChecked", "roundBarsCheckBoxChecked", "showSplitsCheckBoxChecked" }.Select(k => layout[k]));

        Switch(c, "Team Planner");
        // The Team Planner has its own layout method; its setting reads back through the same
        // LayoutModel.
        c.Call("tViews.aspx", "SetLayoutParametersTeamPlanner", new { showUnassignedTasks = false, showUnscheduledTasks = true });
        Assert.False((bool)c.Packet("LayoutModel")["showUnassignedCheckBoxChecked"]);
      }
    }

    [Fact]
    public void ProjectInformationPropertiesAndStatistics()
    {
      using (var c = Open())
      {
        var info = c.Packet("ProjectInformation");
        // Project dates come back as MM/dd/yyyy.
        Assert.Equal(new object[] { "01/08/2024", "01/23/2024", "01/12/2024", "Standard" }, new[] { info["StartDate"], info["FinishDate"], info["StatusDate"], info["Calendar"] });
        var file = c.Packet("GetFilePropertiesPacket");
        Assert.Equal(new object[] { "Sample Project", "Test Author", "Maria Manager", "Velvario Test" }, new[] { file["FileName"], file["AuthorValue"], file["ManagerValue"], file["CompanyValue"] });
        var stats = c.Packet("GetProjectStatisticsPacket");
        // Values come with the default formats. Percent complete is 4.4 of 11 days, 40%, and work
        // 28 of 98 hrs, 29%; actual plus remaining gives the current total in both cases.
        Assert.Equal(new object[] { "1/8/24", "1/23/24", "11 days", "4.4 days", "6.6 days", "40%", "98 hrs", "28 hrs", "70 hrs", "29%", "$5,350.00" },
          new[] { "StartCurrent", "FinishCurrent", "DurationCurrent", "DurationActual", "DurationRemaining", "DurationValue", "WorkCurrent", "WorkActual", "WorkRemaining", "WorkValue", "CostCurrent" }.Select(k => stats[k]));
      }
    }

    [Fact]
    public void OptionsLanguageThemeFullScreenAndAbout()
    {
      using (var c = Open())
      {
        var general = D(c.Packet("OptionsModel")["generalSettingsTabPacket"]);
        // The default currency before SetOptions.
        Assert.Equal(new object[] { "USD", "$", "2" }, new[] { general["selectedCurrencyName"], general["currencySymbolText"], general["currencyDigitsText"] });
        // Most choices are indexes into the options lists; CurrencySymbol and DecimalDigits are
        // strings.
        var options = new Dictionary<string, object> { { "Language", "English" }, { "DateFormatIndex", 4 }, { "CurrencyIndex", 6 }, { "CurrencyPlacementIndex", 1 }, { "CurrencySymbol", "€" }, { "DecimalDigits", "0" },
          { "DaysUnitsIndex", 0 }, { "HoursUnitsIndex", 2 }, { "AddSpaceBeforeLabel", false }, { "IndentName", true }, { "ShowSummaryTasks", false }, { "ShowOutlineNumber", true }, { "Username", "Tester" }, { "UserAccount", 1 } };
        // The page method answers false for this set of options.
        Assert.False((bool)c.Call("tViews.aspx", "SetOptions", new { options }));
        // ShowSummaryTasks false removes the summary rows, and ShowOutlineNumber prefixes each
        // name with its outline number.
        Assert.Equal(new[] { "1.1 Requirements", "1.2 Specification", "2.1 Implementation", "2.2 Testing", "3 Release" }, Names(c));
        var stats = c.Packet("GetProjectStatisticsPacket");
        // The new date format, the day and hour labels without a space, and the symbol placed
        // after the amount with 0 digits all apply to the statistics.
        Assert.Equal(new object[] { "January 8, 2024", "11d", "98hours", "5,350€" }, new[] { stats["StartCurrent"], stats["DurationCurrent"], stats["WorkCurrent"], stats["CostCurrent"] });
        Assert.Equal("Tester", D(c.Packet("OptionsModel")["advancedTabPacket"])["usernameText"]);

        // Only English is offered, and choosing it again is not an error.
        Assert.Equal(new object[] { "English" }, (object[])c.Packet("ChangeLanguageDialog")["Languages"]);
        Assert.False((bool)c.Packet("ChangeLanguageTo", new { lang = "English" })["Error"]);
        Assert.Equal("ENG", c.Call("tViews.aspx", "ShortLanguage"));

        // An unknown theme is refused by name in the message.
        Assert.Equal("Unknown theme \"Neon\".", c.Packet("ChangeTheme", new { themeName = "Neon" })["ErrorMessage"]);
        c.Packet("ChangeTheme", new { themeName = "XPBlue" });
        // The chosen theme changes the path that Initialize reports to the page.
        Assert.Equal("Themes/XPBlue/", c.Packet("Initialize")["themePath"]);
        // The timescale header colour follows the theme.
        Assert.Equal("#C3DAF9", c.Packet("InitTimeScaleDialog", new { viewName = Gantt })["HeaderRGB"]);

        Assert.Equal("Press F11 to switch full screen mode on or off.", c.Packet("FullScreenDialog")["SuccessMessage"]);
        Assert.Equal("Project Viewer 365 for Web", c.Packet("AboutModel")["productName"]);
      }
    }
  }
}
