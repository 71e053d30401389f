/*
 * Carries the project statistics dialog to the page, all as text. The first block of fields holds
 * captions; the second holds the values for a grid of current, baseline, actual and remaining
 * figures for start, finish, duration, work and cost. The constructor only clears the inherited
 * error state, so every string stays null until the sender sets it.
 */
using System.Web;
using Velvario.Web.AJAX;

namespace Velvario.Web.AJAX
{
    /// <summary>
    /// Project statistics dialog: localized row and column captions and the project summary
    /// task's current, baseline, actual, remaining and variance values, all as display strings.
    /// </summary>
    public class ProjectStatisticsPacket : Packet
    {
        public string Statistics;
        public string RowActual;
        public string RowActual2;
        public string RowBaseline;
        public string RowBaseline2;
        public string RowCurrent;
        public string RowCurrent2;
        public string RowRemaining;
        public string RowVariance;
        public string ColumnCost;
        public string ColumnDuration;
        public string ColumnFinish;
        public string ColumnStart;
        public string ColumnWork;
        public string PercentComplete;
        public string Duration;
        public string Work;
        public string OkButton;

        /// <summary>
        /// Only start and finish have variance fields. Duration and work each have a separate Value
        /// field, and cost has none.
        /// </summary>
        public string StartActual;
        public string StartBaseline;
        public string StartCurrent;
        public string StartVariance;
        public string FinishActual;
        public string FinishBaseline;
        public string FinishCurrent;
        public string FinishVariance;
        public string DurationActual;
        public string DurationBaseline;
        public string DurationCurrent;
        public string DurationRemaining;
        public string DurationValue;
        public string WorkActual;
        public string WorkBaseline;
        public string WorkCurrent;
        public string WorkRemaining;
        public string WorkValue;
        public string CostActual;
        public string CostBaseline;
        public string CostCurrent;
        public string CostRemaining;

        public ProjectStatisticsPacket()
            : base()
        {
            Error = false;
            ErrorMessage = "";
        }
    }
}
