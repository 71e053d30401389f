using System;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.Print.Gantt_Chart
{
    /// <summary>
    /// Sizes and steps of the Gantt chart's timescale, shared by the pages, the handlers and the
    /// drawing of the timescale (DrawHeader) and background (DrawBackground), so that bars and
    /// tiers line up. One label of the bottom tier is (unitSize &gt; 0 ? unitSize : the unit's base
    /// width) * size / percent pixels wide and spans count units; the dates are stepped with the
    /// replacement library's timescale arithmetic.
    /// </summary>
    public static class GanttUnit
    {
        /// <summary>
        /// Pixels per day. <paramref name="sameAsMiddle"/> tells that the bottom tier repeats the
        /// middle one; it is drawn as the same cells, so it does not change the width.
        /// </summary>
        public static float GetStep(UnitsTypes units, int size, int count, bool sameAsMiddle, int percent, int unitSize = -1)
        {
            return (float)(LabelWidth(units, size, percent, unitSize) / (TimescaleMath.NominalDays(units) * Math.Max(1, count)));
        }

        /// <summary>Width in pixels of one unit of the bottom tier (truncated, or rounded up).</summary>
        public static int GetUnitSize(UnitsTypes units, int size, bool sameAsMiddle, int percent, bool roundUp = false, int unitSize = -1)
        {
            double width = LabelWidth(units, size, percent, unitSize);
            return roundUp ? (int)Math.Ceiling(width) : (int)width;
        }

        static double LabelWidth(UnitsTypes units, int size, int percent, int unitSize)
        {
            int width = unitSize > 0 ? unitSize : TimescaleMath.BaseWidth(units);
            return width * (double)(size > 0 ? size : 100) / (percent > 0 ? percent : 100);
        }

        /// <summary>True when a label of the first tier (units, count) fits in one of the second.</summary>
        public static bool Compare(UnitsTypes units1, int count1, UnitsTypes units2, int count2)
        {
            return TimescaleMath.NominalDays(units1) * Math.Max(1, count1) <= TimescaleMath.NominalDays(units2) * Math.Max(1, count2);
        }

        /// <summary><paramref name="date"/> moved on by <paramref name="count"/> units.</summary>
        public static DateTime AddUnit(DateTime date, UnitsTypes units, int count)
        {
            return TimescaleMath.Add(date, units, count);
        }

        /// <summary>Start of the unit that holds <paramref name="date"/> (weekStart 0 = Sunday, yearStartMonth 1 = January).</summary>
        public static DateTime SetStart(DateTime date, UnitsTypes units, int yearStartMonth, int weekStart)
        {
            return TimescaleMath.StartOf(date, units, weekStart, yearStartMonth);
        }

        /// <summary>Whole units from the unit holding <paramref name="from"/> to the one holding <paramref name="to"/>.</summary>
        public static int UnitsDif(DateTime from, DateTime to, UnitsTypes units)
        {
            return TimescaleMath.UnitsBetween(from, to, units, 0, 1);
        }
    }
}
