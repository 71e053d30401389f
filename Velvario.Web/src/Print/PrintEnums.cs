namespace Velvario.Web.Print
{
    /// <summary>Which part of the timescale is printed: none, the whole project, or the dates given.</summary>
    public enum TimescaleType { None, All, Dates }

    /// <summary>Whether the print settings belong to a view or to a report.</summary>
    public enum SettingType { View, Report }

    /// <summary>Scaling of the printout; AdjustTo is the reports' name for Adjust (a percentage).</summary>
    public enum ScalingType { Default, Adjust, Fit, AdjustTo = Adjust }

    /// <summary>Frame around the page and its header and footer.</summary>
    public enum BordersType { Default, None }

    /// <summary>Where the calendar view prints its additional tasks.</summary>
    public enum AdditionalType { None, AfterEveryPage, AfterLastPage }

    /// <summary>Range of tasks or resources to print.</summary>
    public enum TRType { None }
}
