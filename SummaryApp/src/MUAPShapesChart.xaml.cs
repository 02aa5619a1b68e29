/*
 * Builds one small line chart per representative waveform of the named sensor, stacked in
 * fixed-height rows of grid_MUAPArea. It also returns those waveforms to the caller through the
 * out dictionary. A first pass copies each keyed waveform into plot points and tracks a single
 * minimum and maximum across all the waveforms. A second pass creates the charts with that shared
 * Y range, so the shapes compare on one scale. Colours come from MainWindowProperties.LineBrushes
 * by chart position.
 */
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SummaryApp
{
    public partial class MUAPShapesChart : System.Windows.Controls.UserControl
    {

        public List<SfChart> MUAPCharts;
        /// <summary>
        /// Both values start at 0, so the shared range always includes zero. Waveforms spanning 0.2
        /// to 1.5 give an axis from 0 to 1.5.
        /// </summary>
        double _Ymin_MUAP, _Ymax_MUAP;
        public MUAPShapesChart(TELLEMEXDataModel tellemexDataModel, out Dictionary<int, List<float>> MUAPAmplitudeData ,string SensorName)
        {
            InitializeComponent();
            MUAPCharts = new List<SfChart>();
            grid_MUAPArea.Children.Clear();
            // A sensor whose internal name matches must exist; otherwise FirstOrDefault yields
            // null and the property access throws NullReferenceException.
            Dictionary<int, List<float>> muapAmplitudeDict = tellemexDataModel.SensorDataList.Where(x => x.internalSensorName.Equals(SensorName)).FirstOrDefault().RepresentativeMUAPwaveform;
            MUAPAmplitudeData = new Dictionary<int, List<float>>();

            List<GenericViewModel> _MUAPSeries = new List<GenericViewModel>();

            foreach (KeyValuePair<int, List<float>> MUAPpair in muapAmplitudeDict)
            {
                List<float> amplitude_list = MUAPpair.Value;
                // The out dictionary stores the same list instances that are plotted, not copies.
                MUAPAmplitudeData.Add(MUAPpair.Key, amplitude_list);
                List<GenericPlotModel> _MUAPData = new List<GenericPlotModel>();
                for (int i = 0; i < amplitude_list.Count; i++)
                {
                    _Ymax_MUAP = amplitude_list[i] < _Ymax_MUAP ? _Ymax_MUAP : amplitude_list[i];
                    _Ymin_MUAP = amplitude_list[i] > _Ymin_MUAP ? _Ymin_MUAP : amplitude_list[i];
                    // X is the sample position within the waveform, starting at 0.
                    _MUAPData.Add(new GenericPlotModel { XValue = i, YValue = amplitude_list[i] });
                }
                _MUAPSeries.Add(new GenericViewModel() { Datas = _MUAPData});
            }
            int chartCount = _MUAPSeries.Count();
            for(int i = 0; i < chartCount; i++)
            {
                // Charts are labelled "MU 1", "MU 2" and so on by enumeration order, not by
                // dictionary key.
                SfChart chart = new SfChart
                {
                    SecondaryAxis = new NumericalAxis { Visibility = System.Windows.Visibility.Visible, ShowGridLines = false, Header = "MU " + (i + 1).ToString(), Minimum = _Ymin_MUAP, Maximum = _Ymax_MUAP, MaximumLabels=0},
                    PrimaryAxis=new NumericalAxis { Visibility=System.Windows.Visibility.Collapsed, ShowGridLines = false,MaximumLabels=0}
                };
                FastLineSeries fl = new FastLineSeries()
                {
                    ItemsSource = _MUAPSeries[i].Datas,
                    Interior= MainWindowProperties.LineBrushes[i],
                    XBindingPath = "XValue",
                    YBindingPath = "YValue",
                };
                chart.Series.Add(fl);
                // Each chart gets its own 80-pixel row, and row i holds chart i.
                grid_MUAPArea.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new System.Windows.GridLength(80, System.Windows.GridUnitType.Pixel) });
                grid_MUAPArea.Children.Add(chart);
                System.Windows.Controls.Grid.SetRow(chart, i);
                MUAPCharts.Add(chart);
            }
        }
    }
}
