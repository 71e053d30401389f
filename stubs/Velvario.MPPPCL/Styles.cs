#pragma warning disable
namespace Velvario.MPPPCL.Mpp
{
    public class Anon_ProgressLines_ProgressLinesDateDisplay {  // name unknown: anonymous type of a member
        public global::Velvario.MPPPCL.Mpp.MPPFont Label { get; set; }
        public bool Show { get; set; }
    }
    public class BarStyleGanttChart {
        public bool Bar_Bottom { get; set; }
        public bool Bar_Inside { get; set; }
        public bool Bar_Left { get; set; }
        public bool Bar_Right { get; set; }
        public bool Bar_Top { get; set; }
        public int Bar_Type { get; set; }
        public int Color_RGB { get; set; }
        public int End_Color { get; set; }
        public int End_Shape { get; set; }
        public int End_Type { get; set; }
        public int Middle_Color { get; set; }
        public int Middle_Pattern { get; set; }
        public int Middle_Shape { get; set; }
        public int Start_Color { get; set; }
        public int Start_Shape { get; set; }
        public int Start_Type { get; set; }
        public int Style_From { get; set; }
        public long Style_HideForTasks { get; set; }
        public int Style_Row { get; set; }
        public int Style_ShowForTasks { get; set; }
        public int Style_To { get; set; }
    }
    public class BarStyleGanttChartEx {
        public bool Bar_Bottom { get; set; }
        public bool Bar_Inside { get; set; }
        public bool Bar_Left { get; set; }
        public bool Bar_Right { get; set; }
        public bool Bar_Top { get; set; }
        public int Bar_Type { get; set; }
        public int Color_RGB { get; set; }
        public int End_Color { get; set; }
        public int End_Shape { get; set; }
        public int End_Type { get; set; }
        public int Middle_Color { get; set; }
        public int Middle_Pattern { get; set; }
        public int Middle_Shape { get; set; }
        public int Start_Color { get; set; }
        public int Start_Shape { get; set; }
        public int Start_Type { get; set; }
    }
    public class BarStyleTeamPlanner {
        public int Bar_Type { get; set; }
        public int Border_Color { get; set; }
        public int Fill_Color { get; set; }
    }
    public class BarStyleTeamPlannerEx : global::Velvario.MPPPCL.Mpp.BarStyleTeamPlanner {
        public BarStyleTeamPlannerEx(int p0, int p1) { }
    }
    public class BarStyleTimeline {
        public BarStyleTimeline(int p0, int p1, global::Velvario.MPPPCL.Mpp.TextStyleEx p2) { }
    }
    public class DrawBackground {
        public DrawBackground(global::Velvario.MPPPCL.Mpp.ViewData p0, global::Velvario.MPPPCL.Mpp.Timescale p1, System.DateTime p2, System.DateTime p3, System.Windows.Forms.Panel p4, int p5, int p6) { }
        public void Draw(System.Drawing.Graphics p0, bool p1) { }
        public int mUnitSize { get; set; }
    }
    public class DrawHeader {
        public DrawHeader(global::Velvario.MPPPCL.Mpp.ViewData p0, global::Velvario.MPPPCL.Mpp.Timescale p1, System.DateTime p2, System.DateTime p3, object p4, int p5, int p6) { }
        public void Draw(System.Drawing.Graphics p0, bool p1) { }
        public int mUnitSize { get; set; }
    }
    public class Drawing {
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Coordinates { get; set; }
        public int Fill_Color { get; set; }
        public int Fill_Pattern { get; set; }
        public int Line_Color { get; set; }
        public int Line_Line { get; set; }
        public int Orientation { get; set; }
        public double SizeHeight { get; set; }
        public double SizeWidth { get; set; }
        public string Text { get; set; }
        public int Type { get; set; }
        public enum ShapeTypes { kLine, kArrow, kOval, kRect, kPolygon, kArc, kText }
    }
    public class GraphicalIndicators {
        public int GetImageID(global::Velvario.MPPPCL.Mpp.Task p0) { throw null; }
    }
    public class MPPBackground {
        public global::Velvario.MPPPCL.Mpp.MPPColor BackColor { get; set; }
        public global::Velvario.MPPPCL.Mpp.MPPColor ForeColor { get; set; }
        public int Pattern { get; set; }
    }
    public class MPPColor {
        public static global::Velvario.MPPPCL.Mpp.MPPColor FromArgb(int p0) { throw null; }
        public int ToArgb() { throw null; }
    }
    public class MPPColors {
        public static global::Velvario.MPPPCL.Mpp.MPPColor GetColor(int p0, bool p1) { throw null; }
    }
    public class MPPFont {
        public MPPFont(string p0, float p1, global::Velvario.MPPPCL.Mpp.MPPFontStyle p2) { }
        public System.Drawing.FontFamily Name { get; set; }
        public float Size { get; set; }
        public global::Velvario.MPPPCL.Mpp.MPPFontStyle Style { get; set; }
    }
    public enum MPPFontStyle { __Unused }
    public class MPPPageSetup {
    }
    public class MPPPageSetupFooter {
    }
    public class MPPPageSetupHeader {
    }
    public class MPPPoint {
        public MPPPoint(int p0, int p1) { }
        public int X { get; set; }
        public int Y { get; set; }
    }
    public class ProgressLineDataItem {
        public System.DateTime Data { get; set; }
        public int Left { get; set; }
        public string Title { get; set; }
        public global::Velvario.MPPPCL.Mpp.ProgressLineDataItem.ProgressLineType Type { get; set; }
        public bool Visible { get; set; }
        public enum ProgressLineType { Current }
    }
    public class ProgressLines {
        public global::Velvario.MPPPCL.Support.Collections.SortedList ProgressLineDates { get; set; }
        public global::Velvario.MPPPCL.Mpp.Anon_ProgressLines_ProgressLinesDateDisplay ProgressLinesDateDisplay { get; set; }
        public object ProgressLinesLineStyle { get; set; }
        public global::Velvario.MPPPCL.Mpp.ProgressLinesRelationTo ProgressLinesRelationTo { get; set; }
        public global::Velvario.MPPPCL.Mpp.ProgressLinesType ProgressLinesType { get; set; }
    }
    public class ProgressLinesLineStyle {
        public bool ColorRGB { get; set; }
        public static global::Velvario.MPPPCL.Mpp.MPPColor GetColor(int p0, object p1) { throw null; }
        public int LineColorCurrent { get; set; }
        public int LinePointColorAllOther { get; set; }
        public int LineTypeCurrent { get; set; }
        public enum LinePointShapeEnum { cNone, cSolidLine, cDashLine1, cDashLine2, cDashLine3, cDashLine4 }
    }
    public class ProgressLinesRelationTo {
        public global::Velvario.MPPPCL.Mpp.ProgressLinesRelationTo.ValueEnum Value { get; set; }
        public enum ValueEnum { TSB }
    }
    public class ProgressLinesType {
        public global::Velvario.MPPPCL.Mpp.ProgressLinesType.TypeEnum Type { get; set; }
        public enum TypeEnum { cAtAnyDate, cAtADate, cBetweenDates, cBetweenDatesWithDropLines }
    }
}
