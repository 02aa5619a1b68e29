using System.Collections.Generic;

namespace SummaryApp
{
    /// <summary>
    /// Histogram points with the X range shared by the histograms drawn so far.
    /// </summary>
    public class BarPlotViewModel
    {
        public List<BarPlotModel> Datas { get; set; }
        public double X_Min { get; set; }
        public double X_Max { get; set; }
    }
}
