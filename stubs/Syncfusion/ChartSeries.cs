// Stand-in for the Syncfusion WPF chart series: plain controls that keep their items and settings.
// DataCount and the exponential trendline are computed from the items through the binding paths.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syncfusion.UI.Xaml.Charts
{
    public class ChartSeries : Control
    {
        public IEnumerable ItemsSource { get; set; }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public string Label { get; set; }
        public bool EnableAnimation { get; set; }
        public ChartColorPalette Palette { get; set; }
        public ChartColorModel ColorModel { get; set; }

        public int DataCount
        {
            get { return ItemsSource == null ? 0 : ItemsSource.Cast<object>().Count(); }
        }

        /// <summary>
        /// The items' values at a binding path, as numbers.
        /// </summary>
        internal List<double> Values(string path)
        {
            return ItemsSource.Cast<object>().Select(item => System.Convert.ToDouble(item.GetType().GetProperty(path).GetValue(item))).ToList();
        }
    }

    public class FastLineSeries : ChartSeries
    {
        public Brush Interior { get; set; }
        public ChartLegendIcon LegendIcon { get; set; }
        public ChartAxis YAxis { get; set; }
    }

    public class HistogramSeries : ChartSeries
    {
        public bool ShowTooltip { get; set; }
        public bool ShowNormalDistributionCurve { get; set; }
        public bool IsSortData { get; set; }
        public SortingAxis SortBy { get; set; }
        public double HistogramInterval { get; set; }
    }

    public class ColumnSeries : ChartSeries
    {
    }

    public class ScatterSeries : ChartSeries
    {
        public ObservableCollection<Trendline> Trendlines { get; } = new ObservableCollection<Trendline>();

        public ScatterSeries()
        {
            Trendlines.CollectionChanged += (sender, e) =>
            {
                foreach (Trendline trendline in e.NewItems ?? new Trendline[0])
                {
                    trendline.Series = this;
                }
            };
        }
    }

    /// <summary>
    /// The exponential fit y = Intercept * e^(Slope * x) of its series' points, by least squares of
    /// ln y on x; NaN for fewer than two points.
    /// </summary>
    public class Trendline
    {
        internal ChartSeries Series;

        public ChartLegendIcon LegendIcon { get; set; }

        public double Slope
        {
            get { return Fit().R; }
        }

        public double Intercept
        {
            get { return Fit().A; }
        }

        private (double A, double R) Fit()
        {
            double[] x = Series.Values(Series.XBindingPath).ToArray();
            if (x.Length < 2)
            {
                return (double.NaN, double.NaN);
            }
            return MathNet.Numerics.Fit.Exponential(x, Series.Values(Series.YBindingPath).ToArray());
        }
    }
}
