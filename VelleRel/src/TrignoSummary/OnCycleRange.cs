/*
 * Holds the start and end times of one on-cycle; the constructor sets both, only subclasses can
 * change them later, and nothing checks their order.
 */
using System;

namespace VelleRel.TrignoSummary
{
    /// <summary>
    /// 用于存放oncycle start和end 时间
    /// </summary>
    public class OnCycleRange
    {
        public DateTime Start
        {
            get;
            protected set;
        }

        public DateTime End
        {
            get;
            protected set;
        }

        public OnCycleRange(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }
    }
}
