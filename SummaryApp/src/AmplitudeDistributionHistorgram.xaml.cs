/*
 * Builds a zoomable, pannable histogram of peak MUAP amplitudes from a list of bar-plot points,
 * coloured with the app's shared chart brushes. The constructor does all the work. It finds the
 * data's X range, widens it to include zero and pads it by two on each side. It then sets both
 * chart axes and binds the series to the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Charts;

namespace SummaryApp
{
    /// <summary>
    /// Interaction logic for AmplitudeDistributionHistorgram.xaml
    /// </summary>
    public partial class AmplitudeDistributionHistorgram : UserControl
    {
        /// <summary>
        /// Both start at 0, so the range computed below always includes zero.
        /// </summary>
        double _Xmin_hist1;
        double _Xmax_hist1;

        double _Xmin_hist2;
        double _Xmax_hist2;

        public AmplitudeDistributionHistorgram(List<BarPlotModel> histogramData)
        {
            InitializeComponent();

            var clrModel = new ChartColorModel() { CustomBrushes = MainWindowProperties.ChartBrushes };

            this.plot_DistributionHistogram.Palette = ChartColorPalette.Custom;
            this.plot_DistributionHistogram.ColorModel = clrModel;

            var zoomBehavior = new ChartZoomPanBehavior()
            {
                EnableMouseWheelZooming = true,
                EnablePanning = true,
                ZoomMode = ZoomMode.XY,
                ResetOnDoubleTap = true,
            };

            this.chart_Main.Behaviors.Add(zoomBehavior);

            // Min and Max throw InvalidOperationException on an empty list, so the caller must
            // pass at least one point.
            double xmin1 = histogramData.Select(item => item.XValue).Min();
            double xmax1 = histogramData.Select(item => item.XValue).Max();

            // Keeps the smaller of the data minimum and the field. For X values 1.3 to 4.8 this
            // gives 0 and 4.8.
            _Xmin_hist1 = (xmin1 < _Xmin_hist1) ? xmin1 : _Xmin_hist1;
            _Xmax_hist1 = (xmax1 > _Xmax_hist1) ? xmax1 : _Xmax_hist1;

            // Padding by 2 then rounding gives -2 and 7 for that example. Math.Round rounds halves
            // to even.
            this.axis_Primary.Minimum = Math.Round(_Xmin_hist1 - 2);
            this.axis_Primary.Maximum = Math.Round(_Xmax_hist1 + 2);

            this.chart_Main.PrimaryAxis = new NumericalAxis()
            {
                ShowGridLines = true,
                RangePadding = NumericalPadding.Normal,
                Minimum = Math.Round(_Xmin_hist1 - 2),
                Maximum = Math.Round(_Xmax_hist1 + 2),
                FontSize = 14,
                Header = "Peak MUAP Amplitude(mV)",
            };

            this.chart_Main.SecondaryAxis = new NumericalAxis()
            {
                ShowGridLines = true,
                RangePadding = NumericalPadding.Auto,
                Header = "Number of Motor Units",
                FontSize = 14,
            };

            this.plot_DistributionHistogram.EnableAnimation = true;
            this.plot_DistributionHistogram.ItemsSource = histogramData;
            this.plot_DistributionHistogram.ShowTooltip = true;
            this.plot_DistributionHistogram.XBindingPath = "XValue";
            this.plot_DistributionHistogram.YBindingPath = "YValue";
            this.plot_DistributionHistogram.ShowNormalDistributionCurve = false;
            this.plot_DistributionHistogram.IsSortData = true;
            this.plot_DistributionHistogram.SortBy = SortingAxis.X;
            // Groups the sorted X values into bins 0.1 wide.
            this.plot_DistributionHistogram.HistogramInterval = 0.1;
        }
    }
}
