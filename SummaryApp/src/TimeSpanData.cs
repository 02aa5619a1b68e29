/*
 * Holds one sample value stamped with a TimeSpan offset.
 */
using System;

namespace SummaryApp
{
    public class TimeSpanData
    {
        public TimeSpanData() { }
        public double YValue { get; set; }
        public TimeSpan TimeStamp { get; set; }
    }
}
