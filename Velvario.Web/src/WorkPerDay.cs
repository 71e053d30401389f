/*
 * Pairs a date with a decimal work amount, both held in public mutable fields.
 */
using System;
using System.Web.SessionState;

namespace Velvario.Web
{
    public class WorkPerDay
    {
        public DateTime day;
        public decimal work;
        /// <summary>
        /// Leaves day at DateTime.MinValue and work at zero until they are assigned.
        /// </summary>
        public WorkPerDay()
        {
        }
        public WorkPerDay(DateTime current, decimal wk)
        {
            day = current;
            work = wk;
        }
    }
}
