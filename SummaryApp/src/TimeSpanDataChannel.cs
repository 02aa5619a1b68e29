using System.Collections.Generic;

namespace SummaryApp
{
    /// <summary>
    /// One channel over elapsed time: its samples as read, and the points that are plotted.
    /// </summary>
    public class TimeSpanDataChannel
    {
        public string ChannelName { get; set; }
        public string Unit { get; set; }
        public double SampleRate { get; set; }
        public List<TimeSpanData> VisibleDatas { get; set; }
        public List<float> RawDatas { get; set; }
    }
}
