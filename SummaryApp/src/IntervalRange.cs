/*
 * Describes a labelled, indexed time interval from Begin to End. ToString returns an empty string,
 * not the label.
 */
using System;

namespace SummaryApp
{
    public class IntervalRange
    {
        public string IntervalLabel { get; set; }

        public TimeSpan Begin { get; set; }

        public int Index { get; set; }

        public TimeSpan End { get; set; }

        public override string ToString()
        {
            return "";
        }
    }
}
