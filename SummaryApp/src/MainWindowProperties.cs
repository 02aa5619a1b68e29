using SummaryApp.Helper_Classes;
using Syncfusion.UI.Xaml.Charts;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace SummaryApp
{
    /// <summary>
    /// State shared by the pages: the grid every screen is shown in, the loaded workspace, the
    /// selected sensor, the channel name parts the charts filter on, and the chart colours.
    /// </summary>
    public static class MainWindowProperties
    {
        public static Grid ContentGrid;
        public static Group CurrentWorkspace;

        /// <summary>
        /// Set by the sensor selector: the sensor's internal name and its display name.
        /// </summary>
        public static string SENSOR_TAG;
        public static string SENSOR_NAME;

        public static readonly string EMG_TAG = "EMG";
        public static readonly string MUFR_TAG = "MUfiringrate";
        public static readonly string MUTS_TAG = "MUFR";

        /// <summary>
        /// The known colours as brushes, indexed by series and by motor unit.
        /// </summary>
        public static readonly List<Brush> LineBrushes = new ColorGenerator().KnownColors.Select(c => (Brush)new SolidColorBrush(c)).ToList();
        public static readonly List<Brush> ChartBrushes = LineBrushes;
        public static readonly ChartColorModel LineBrushModel = new ChartColorModel { CustomBrushes = LineBrushes };
    }
}
