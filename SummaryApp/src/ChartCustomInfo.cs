using Syncfusion.UI.Xaml.Charts;
using System.Collections.Generic;
using System.Windows;

namespace SummaryApp
{
    /// <summary>
    /// What the raw-data crosshair shows for the point under the mouse.
    /// </summary>
    public class RawChartCustomInfo : ChartPointInfo
    {
        public string LabelX { get; set; }
        public string LabelY { get; set; }
        public string ValueX { get; set; }
        public string ValueY { get; set; }
        public List<double> YValues { get; set; }
        public List<string> LabelYValues { get; set; }
        public Visibility Visibility { get; set; }
    }

    /// <summary>
    /// The same for the standard-deviation crosshair.
    /// </summary>
    public class StandardDeviationChartCustomInfo : RawChartCustomInfo
    {
    }
}
