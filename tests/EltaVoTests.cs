/*
 * These tests call the EltaVo library directly, without the site. Each test reads a plan from
 * tests/data through Open. On the first call, Open builds the static MPPFile.Global template under
 * a lock before it reads any plan. Each test then runs one drawing, measuring, sorting, linking or
 * subproject routine and checks what it produced. The drawing tests paint onto a Bitmap and
 * compare single pixels with colours taken from the bar style that StyleFor picks. The link and
 * subproject tests write an edited copy of Sample.xml into a new temp folder and delete that
 * folder in a finally block.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using EltaVo;
using Velvario.MPPPCL.Mpp;
using Xunit;

namespace ProjectViewer.Tests
{
  /// <summary>EltaVo's own jobs: drawing Gantt bars, label margins, name order, external links, subprojects.</summary>
  public class EltaVoTests
  {
    /// <summary>
    /// Guards the one-time build of MPPFile.Global, a static that every plan read by Open depends
    /// on. Concurrent callers therefore never build it twice and never read a plan while it is half
    /// set up.
    /// </summary>
    private static readonly object TemplateLock = new object();

    /// <summary>
    /// Loads the site's own English.lang from the repository, so keys such as kView_Gantt_Chart
    /// resolve to the view names the site itself uses. Each call returns a new Lang, and the file
    /// stream is closed once LoadLangFile has read it.
    /// </summary>
    private static Lang English()
    {
      var lang = new Lang();
      using (var s = File.OpenRead(Path.Combine(SiteFixture.Root, "Velvario.Web", "src", "Languages", "English.lang")))
        lang.LoadLangFile(s);
      return lang;
    }

    /// <summary>Reads a plan the way the site does: views, tables and bar styles from the template startENG.dat.</summary>
    private static MPPFile Open(string path, Lang lang)
    {
      // The lock also covers the plan read, so no plan is opened before Global has been assigned
      // by whichever thread got here first.
      lock (TemplateLock)
      {
        if (MPPFile.Global == null)
        {
          string template = Path.Combine(SiteFixture.Root, "stubs", "Velvario.MPPPCL", "startENG.dat");
          // The template gets its OptionsViewDate before Reprocess reads it again from a fresh
          // stream. Global is assigned last, so the null check above stays true until the template
          // is complete.
          var t = new MPPFile(template, 0, lang);
          t.OptionsViewDate = new OptionsViewDate(lang);
          t.Reprocess(StreamUtils.GetReadStream(template));
          MPPFile.Global = new GlobalXml(t);
        }
        // Each plan is read from its own stream, with its path passed alongside; the template is
        // not read again.
        return new MPPFile(StreamUtils.GetReadStream(path), path, lang, false);
      }
    }

    /// <summary>
    /// Paths are resolved against SiteFixture.Root, so the tests depend on the repository layout
    /// and not on the working directory.
    /// </summary>
    private static string Sample(string name)
    {
      return Path.Combine(SiteFixture.Root, "tests", "data", name);
    }

    private static string TempDir()
    {
      // A GUID in "N" format (32 hex digits, no hyphens) gives every test run its own folder; the
      // caller deletes it.
      string dir = Path.Combine(Path.GetTempPath(), "eltavo-tests-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      return dir;
    }

    private static BarStyleGanttChart StyleFor(ViewData view, Task task, Func<BarStyleGanttChart, bool> kind)
    {
      return view.BarStyles.Cast<BarStyleGanttChart>()
        .First(b => b.Style_Row == 0 && Task.CheckStyleGantt(task, b.Style_ShowForTasks, b.Style_HideForTasks) && kind(b));
    }

    /// <summary>
    /// The three bars are drawn on one bitmap, 30 px apart vertically. Each set of checks then
    /// finds its style again and recomputes the bar's pixel span, so the expected pixels follow the
    /// plan's dates rather than fixed numbers.
    /// </summary>
    [Fact]
    public void DrawBarPaintsTaskMilestoneAndSummaryInTheirStyleColoursAtTheirDates()
    {
      Lang lang = English();
      MPPFile file = Open(Sample("Sample.xml"), lang);
      ViewData view = file.Views[lang.ValueForKey("kView_Gantt_Chart")];
      var size = new SizeF(30f, 12f);   // 30 pixels a day, 12-pixel bars
      var background = Color.Thistle;
      using (var bmp = new Bitmap(700, 120))
      using (var g = Graphics.FromImage(bmp))
      {
        g.Clear(background);
        Task implementation = file.getTaskByID(5), release = file.getTaskByID(7), build = file.getTaskByID(4);
        var taskAt = new Point(10, 10);
        var milestoneAt = new Point(10, 40);
        var summaryAt = new Point(10, 70);
        // Only the task and the origin change between the three calls, so any difference in what
        // gets painted comes from the task and the style that applies to it.
        DrawTask.DrawBar(implementation, g, file, false, view, size, taskAt, 0, 0, true, 30f, true);
        DrawTask.DrawBar(release, g, file, false, view, size, milestoneAt, 0, 0, true, 30f, true);
        DrawTask.DrawBar(build, g, file, false, view, size, summaryAt, 0, 0, true, 30f, true);

        // Task: a full-height bar in the middle colour of its style, from start to finish.
        BarStyleGanttChart bar = StyleFor(view, implementation, b => b.Middle_Shape == 1);
        Color barColour = DrawShape.ScreenGantt.GetColor(bar.Middle_Color, bar.Color_RGB != 0);
        Assert.Equal(Color.Blue.ToArgb(), barColour.ToArgb());
        // x and y are shared by all three SetDrawStartFinish calls, and each call overwrites both.
        // The checks treat x as the left edge and y as the right edge, in pixels from the origin.
        double x = 0, y = 0;
        Assert.True(Task.SetDrawStartFinish(implementation, ref x, ref y, bar.Style_From, bar.Style_To, size.Width, true));
        // Points 2 px inside each end must carry the bar colour, and points 3 px before the start
        // and 1 px after the finish must be background. This pins both edges to within a few
        // pixels. For example, with x = 60 and y = 210 the bar is sampled at columns 72 and 218,
        // and the background at 67 and 221.
        Assert.Equal(barColour.ToArgb(), bmp.GetPixel(taskAt.X + (int)x + 2, taskAt.Y + 6).ToArgb());
        Assert.Equal(barColour.ToArgb(), bmp.GetPixel(taskAt.X + (int)y - 2, taskAt.Y + 1).ToArgb());
        Assert.Equal(background.ToArgb(), bmp.GetPixel(taskAt.X + (int)x - 3, taskAt.Y + 6).ToArgb());
        Assert.Equal(background.ToArgb(), bmp.GetPixel(taskAt.X + (int)y + 1, taskAt.Y + 6).ToArgb());

        // Milestone: a diamond in the start colour, centred on the date.
        BarStyleGanttChart diamond = StyleFor(view, release, b => b.Start_Shape == 3);
        Color diamondColour = DrawShape.ScreenGantt.GetColor(diamond.Start_Color, diamond.Color_RGB != 0);
        // If the diamond colour equalled the Thistle background, the pixel checks below would pass
        // even with nothing drawn.
        Assert.NotEqual(background.ToArgb(), diamondColour.ToArgb());
        Assert.True(Task.SetDrawStartFinish(release, ref x, ref y, diamond.Style_From, diamond.Style_To, size.Width, true));
        // The centre column at row 6 has the diamond's colour, while the point 5 px left at row 1,
        // a corner of its bounding box, stays background. A square shape would fill that corner.
        Assert.Equal(diamondColour.ToArgb(), bmp.GetPixel(milestoneAt.X + (int)x, milestoneAt.Y + 6).ToArgb());
        Assert.Equal(background.ToArgb(), bmp.GetPixel(milestoneAt.X + (int)x - 5, milestoneAt.Y + 1).ToArgb());

        // Summary: the top half of the row in its middle colour, the bottom half left free between the end shapes.
        BarStyleGanttChart summary = StyleFor(view, build, b => b.Middle_Shape == 2);
        Color summaryColour = DrawShape.ScreenGantt.GetColor(summary.Middle_Color, summary.Color_RGB != 0);
        Assert.True(Task.SetDrawStartFinish(build, ref x, ref y, summary.Style_From, summary.Style_To, size.Width, true));
        // Midpoint of the summary span. For example, x = 0 and y = 330 give column 10 + 165 = 175.
        int middle = summaryAt.X + (int)((x + y) / 2);
        Assert.Equal(summaryColour.ToArgb(), bmp.GetPixel(middle, summaryAt.Y + 2).ToArgb());
        // At row 9 the middle of the span is background, but the column at the finish carries the
        // end colour, so the end shape reaches below the half-height bar.
        Assert.Equal(background.ToArgb(), bmp.GetPixel(middle, summaryAt.Y + 9).ToArgb());
        Assert.Equal(DrawShape.ScreenGantt.GetColor(summary.End_Color, summary.Color_RGB != 0).ToArgb(),
          bmp.GetPixel(summaryAt.X + (int)y, summaryAt.Y + 9).ToArgb());
      }
    }

    /// <summary>
    /// Both lengths are recomputed for two tasks with a 1-pixel day. The right length is then
    /// checked against the formula worked out from the label's measured width.
    /// </summary>
    [Fact]
    public void ComputeBarTextLengthMakesRoomForTheRightLabelOfEachTask()
    {
      Lang lang = English();
      MPPFile file = Open(Sample("Sample.xml"), lang);
      ViewData view = file.Views[lang.ValueForKey("kView_Gantt_Chart")];
      Task requirements = file.getTaskByID(2), specification = file.getTaskByID(3);
      using (var bmp = new Bitmap(10, 10))
      using (var g = Graphics.FromImage(bmp))
      {
        var size = new SizeF(1f, view.MinRowHeight);   // 1 pixel a day: slack adds next to nothing
        foreach (Task t in new[] { requirements, specification })
        {
          // Both lengths are set to -1 before each call, so the values asserted below are the ones
          // this call writes.
          t.LeftBarTextLength = t.RightBarTextLength = -1;
          DrawTask.ComputeBarTextLength(t, file, g, size, 0, view.Name, lang, new Point(100, 100));
        }
        BarStyleGanttChart bar = StyleFor(view, requirements, b => b.Middle_Shape == 1);
        // The label text is read through the style's Bar_Right field, which is the same source the
        // length computation is checked against.
        string label = requirements.GetTaskFieldText(bar.Bar_Right, 0, lang);
        Assert.Equal("Alice", label);
        Font font = ConvertMPP.Font(view.TextStyles[9].CellFont);
        // Expected width = 2 px padding + the measured width (in the font of text style 9) plus
        // 3%, truncated. For example, a measured width of 30 px gives 2 + (int)30.9 = 32.
        Assert.Equal(2 + (int)(1.03 * g.MeasureString(label, font).Width), requirements.RightBarTextLength);
        Assert.Equal(2, requirements.LeftBarTextLength);   // no left label: the 2-pixel padding only
        Assert.True(specification.RightBarTextLength > requirements.RightBarTextLength);   // "Alice[50%],Paper[5 reams]"
        // The longer label gives a larger length, and that length stays at most 300 px.
        Assert.True(specification.RightBarTextLength <= 300);
      }
    }

    [Fact]
    public void NameComparerPutsTask2BeforeTask10()
    {
      // The expected order shows numbers compared by value, not character by character, and
      // letters compared without regard to case.
      var names = new[] { "Task 10", "task 1", "Task 2", "Task 1.5" };
      Array.Sort(names, new NameComparer());
      Assert.Equal(new[] { "task 1", "Task 1.5", "Task 2", "Task 10" }, names);
    }

    [Fact]
    public void ExternalTasksFollowsALinkIntoTheSecondPlanAndTakesItsDates()
    {
      string dir = TempDir();
      try
      {
        string other = Path.Combine(dir, "Sample2.xml");
        // The plan is copied into the temp folder because the placeholder below names the other
        // plan by its full path.
        File.Copy(Sample("Sample2.xml"), other);
        // Sample.xml plus a placeholder for task 5 of Sample2.xml, which the milestone Release waits for.
        string xml = File.ReadAllText(Sample("Sample.xml"));
        // ExternalTaskProject holds the other plan's path, a backslash, and task ID 5 in that
        // plan. The local dates written here (finish 23 Jan) are what the test expects to see
        // replaced.
        string placeholder =
          "<Task><UID>20</UID><ID>8</ID><Name>Implementation</Name><OutlineNumber>4</OutlineNumber><OutlineLevel>1</OutlineLevel>" +
          "<Start>2024-01-17T08:00:00</Start><Finish>2024-01-23T17:00:00</Finish><Duration>PT40H0M0S</Duration><DurationFormat>7</DurationFormat>" +
          "<Milestone>0</Milestone><Summary>0</Summary><ExternalTask>1</ExternalTask>" +
          "<ExternalTaskProject>" + other + "\\5</ExternalTaskProject></Task>";
        // Inserting just before the closing </Tasks> adds the task at the end of the list. The
        // search is ordinal, so culture cannot shift it.
        int tasksEnd = xml.IndexOf("</Tasks>", StringComparison.Ordinal);
        xml = xml.Substring(0, tasksEnd) + placeholder + xml.Substring(tasksEnd);
        // Finds the first PredecessorLink after Release's name, which relies on Release already
        // having one in Sample.xml. The new cross-project link to UID 20 goes in front of it.
        int releaseLinks = xml.IndexOf("<PredecessorLink>", xml.IndexOf("<Name>Release</Name>", StringComparison.Ordinal), StringComparison.Ordinal);
        xml = xml.Substring(0, releaseLinks) +
          "<PredecessorLink><PredecessorUID>20</PredecessorUID><Type>1</Type><CrossProject>1</CrossProject><LinkLag>0</LinkLag><LagFormat>7</LagFormat></PredecessorLink>" +
          xml.Substring(releaseLinks);
        string main = Path.Combine(dir, "Main.xml");
        File.WriteAllText(main, xml);

        Lang lang = English();
        MPPFile file = Open(main, lang);
        Task release = file.getTaskByID(7);
        Task external = file.getTaskByUniqueID(20);
        Assert.True(external.ExternalTask.Bool);
        // Before any external check, the placeholder still holds the finish written in Main.xml.
        Assert.Equal(new DateTime(2024, 1, 23, 17, 0, 0), external.Finish.Date);

        // With AutoAcceptExternalChanges on, ComputeExternalDifferences is expected to copy the
        // other plan's values into the placeholder, as the last assertion checks.
        file.ProjectHeader.AutoAcceptExternalChanges = true;
        ExternalTasks.ComputeExternalDifferences(file);

        // ExternalLinkedTasks is keyed by the ID of the local successor (Release, 7), not by the
        // placeholder's ID.
        Assert.True(file.ExternalLinkedTasks.ContainsKey(release.ID));
        var linked = (ExternalLinkedTask)file.ExternalLinkedTasks[release.ID];
        // Single also checks that exactly one external link was recorded for Release.
        Assert.Same(external, linked.ExternalLinks.Cast<ExternalLink>().Single().LocalTask);
        Assert.True(external.ExternalPredecessor);
        // Accepted from Sample2.xml, where Implementation runs a day longer.
        Assert.Equal(new DateTime(2024, 1, 24, 17, 0, 0), external.Finish.Date);
      }
      finally
      {
        // Recursive delete in finally, so the temp folder goes even when an assertion fails.
        Directory.Delete(dir, true);
      }
    }

    [Fact]
    public void MPPSubprojectFindsASubprojectFileMovedNextToItsParent()
    {
      string dir = TempDir();
      try
      {
        File.Copy(Sample("Sample2.xml"), Path.Combine(dir, "Sample2.xml"));
        // The inserted project was recorded in a folder that does not exist here.
        string recorded = Path.Combine(Path.GetTempPath(), "eltavo-gone-" + Guid.NewGuid().ToString("N"), "Sample2.xml");
        string xml = File.ReadAllText(Sample("Sample.xml"));
        string inserted =
          "<Task><UID>20</UID><ID>8</ID><Name>Inserted plan</Name><OutlineNumber>4</OutlineNumber><OutlineLevel>1</OutlineLevel>" +
          "<Start>2024-01-08T08:00:00</Start><Finish>2024-01-24T17:00:00</Finish><Milestone>0</Milestone><Summary>0</Summary>" +
          "<IsSubproject>1</IsSubproject><SubprojectName>" + recorded + "</SubprojectName></Task>";
        int tasksEnd = xml.IndexOf("</Tasks>", StringComparison.Ordinal);
        string main = Path.Combine(dir, "Main.xml");
        File.WriteAllText(main, xml.Substring(0, tasksEnd) + inserted + xml.Substring(tasksEnd));

        MPPFile file = Open(main, English());
        Task task = file.getTaskByUniqueID(20);
        // SubprojectFile is cleared before the lookup, so the result does not depend on anything
        // loading the plan stored there.
        task.SubprojectFile = null;

        FileInfo found = MPPSubproject.GetFileInfo(task);

        Assert.True(found.Exists);
        // The file is found in Main.xml's own folder, and SubPrjInfo.fileExists is updated to
        // match.
        Assert.Equal(Path.Combine(dir, "Sample2.xml"), found.FullName);
        Assert.True(task.SubPrjInfo.fileExists);
      }
      finally
      {
        Directory.Delete(dir, true);
      }
    }
  }
}
