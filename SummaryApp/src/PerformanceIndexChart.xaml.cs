/*
 * Shows one column per interval, each the mean of an exponential curve. CalculatePerformance
 * samples offset * exp(x * slope) for every slope and offset pair at PointsPerDataArea evenly
 * spaced x values from min upward. It averages each curve, overwrites the existing columns by
 * position and appends a new column from the last pair. It also maps the interval to that column,
 * so RemovePerformanceValue can drop it later. The last inputs are kept in fields.
 */
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace SummaryApp
{
    public partial class PerformanceIndexChart : UserControl
    {
        public ObservableCollection<PerformanceValue> PerformanceValues;
        /// <summary>
        /// This is static, so changing it alters the sampling density for every instance.
        /// </summary>
        public static int PointsPerDataArea = 1000;
        List<double> lastSlopes;
        List<double> lastOffsets;
        double lastMin;
        double lastMax;

        /// <summary>
        /// IntervalRange does not override Equals, so lookups need the same interval instance that
        /// was added.
        /// </summary>
        Dictionary<IntervalRange, PerformanceValue> SeriesAssociation;


        public PerformanceIndexChart()
        {
            InitializeComponent();
            SeriesAssociation = new Dictionary<IntervalRange, PerformanceValue>();
            PerformanceValues = new ObservableCollection<PerformanceValue>();
            plot_ColumnSeries.Palette = ChartColorPalette.Custom;
            plot_ColumnSeries.ColorModel = MainWindowProperties.LineBrushModel;
            plot_ParentChart.DataContext = this;
        }

        public void CalculatePerformance(string label, IntervalRange range, List<double> slopes, List<double> offsets, double max, double min)
        {
            //1) Perform calculation on each data point, 
            //2) add points to new "Data points" list
            //3)Calculate average 

            List<List<double>> sums = new List<List<double>>();

            // The samples run from min to max - step and never reach max. With min 0 and max 10,
            // step is 0.01 and the last x is 9.99.
            double step = (max - min) / PointsPerDataArea;
            for (int i = 0; i < slopes.Count; i++)
            {
                List<double> points = new List<double>();
                for (int j = 0; j < PointsPerDataArea; j++)
                {
                    // With slope 0 and offset 2, every sample is 2, so the average is 2.
                    double y = Math.Exp((min + (j) * step) * slopes[i]) * offsets[i];
                    points.Add(y);
                }
                sums.Add(points);
            }
            // There must be at least as many slopes as existing columns, or sums[i] throws
            // ArgumentOutOfRangeException. Offsets must be as long as slopes, and empty slopes
            // make Last() throw InvalidOperationException.
            for (int i = 0; i < PerformanceValues.Count; i++)
            {
                PerformanceValues[i].Performance = sums[i].Average();
            }
            PerformanceValue pv = new PerformanceValue();
            pv.Performance = sums.Last().Average();
            pv.Repetition = label;
            PerformanceValues.Add(pv);

            plot_ColumnSeries.EnableAnimation = true;
            plot_ColumnSeries.ItemsSource = PerformanceValues;
            lastSlopes = slopes;
            lastOffsets = offsets;
            lastMin = min;
            lastMax = max;
            // The column is appended before this Add, so reusing an interval throws
            // ArgumentException after the new column already appears.
            SeriesAssociation.Add(range, pv);
        }

        public void RemovePerformanceValue(IntervalRange irange)
        {
            try
            {
                // An interval that was never added throws KeyNotFoundException here, which is
                // swallowed, so removing it does nothing.
                PerformanceValues.Remove(SeriesAssociation[irange]);
            }
            catch
            {
                
            }
            try
            {
                SeriesAssociation.Remove(irange);
            }
            catch
            {

            }

        }
    }
}
