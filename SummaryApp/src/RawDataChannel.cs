using System.Collections.Generic;

namespace SummaryApp
{
    /// <summary>
    /// One channel over absolute time: the points shown and the points as loaded.
    /// </summary>
    public class RawDataChannel
    {
        public string ChannelName { get; set; }
        public string Unit { get; set; }
        public List<RawData> Datas { get; set; }
        public List<RawData> OrgDatas { get; set; }
    }
}
