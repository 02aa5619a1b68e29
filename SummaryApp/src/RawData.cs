using System;

namespace SummaryApp
{
    /// <summary>
    /// One sample value stamped with an absolute time.
    /// </summary>
    public class RawData
    {
        public RawData() { }
        public double YValue { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
