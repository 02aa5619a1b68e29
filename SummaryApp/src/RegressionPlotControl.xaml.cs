/*
 * Shows one scatter series per interval on the regression chart. AddLine pairs amplitudes with
 * firing rates by position, gives the series a trendline with default settings, adds it to the
 * chart and records it under its interval. RemoveLine uses that record to take the same series off
 * again.
 */
using Syncfusion.UI.Xaml.Charts;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace SummaryApp
{
    /// <summary>
    /// One scatter series per interval: the motor units' (amplitude, firing rate) points with an
    /// exponential trendline.
    /// </summary>
    public partial class RegressionPlotControl : UserControl
    {
        /// <summary>
        /// Dictionary.Add throws on an interval that is already present, so each interval has at
        /// most one series here.
        /// </summary>
        private Dictionary<IntervalRange, ScatterSeries> Lines = new Dictionary<IntervalRange, ScatterSeries>();

        public ObservableCollection<ChartSeries> ScatterSeries
        {
            get { return plot_RegressionPlot.Series; }
        }

        public RegressionPlotControl()
        {
            InitializeComponent();
        }

        public void AddLine(string label, IntervalRange irange, List<double> amplitudes, List<double> firingRates)
        {
            // Zip stops at the shorter list, so 5 amplitudes and 4 firing rates give 4 points.
            ScatterSeries series = new ScatterSeries
            {
                ItemsSource = amplitudes.Zip(firingRates, (amplitude, firingRate) => new BarPlotModel { XValue = amplitude, YValue = firingRate }).ToList(),
                XBindingPath = "XValue",
                YBindingPath = "YValue",
                Label = label
            };
            series.Trendlines.Add(new Trendline());
            plot_RegressionPlot.Series.Add(series);
            Lines.Add(irange, series);
        }

        public void RemoveLine(IntervalRange irange)
        {
            // An interval that was never added throws KeyNotFoundException from this lookup before
            // the chart changes.
            plot_RegressionPlot.Series.Remove(Lines[irange]);
            Lines.Remove(irange);
        }
    }
}
