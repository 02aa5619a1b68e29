/*
 * Shows a motor-unit firing-rate chart and a raw EMG chart for one model, and lets the user mark a
 * time window and save labelled intervals from it. The constructor keeps channels whose device
 * code holds the sensor tag and adds one line series per channel. It then places two draggable
 * dashed lines around the middle of the recording and calls Lock_Click to draw a draggable
 * rectangle between them. Dragging either line or the rectangle updates the shared _LeftTimeSpan
 * and _RightTimeSpan, so the lines and the rectangle stay in step. Add_Click turns the rectangle's
 * span into an IntervalRange with a strip line on each chart, and Delete_Click removes one through
 * ListBoxTable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Syncfusion.UI.Xaml.Charts;

namespace SummaryApp
{
    /// <summary>
    /// Interaction logic for FiringRatesChart.xaml
    /// </summary>
    public partial class FiringRatesChart : UserControl
    {
        /// <summary>
        /// Left bound of the selection. It is written by the first line's drag handler and the
        /// rectangle's drag handler, and Lock_Click reads it to place the rectangle.
        /// </summary>
        public TimeSpan _LeftTimeSpan;
        /// <summary>
        /// Right bound of the selection, kept the same way as _LeftTimeSpan by the second line and
        /// the rectangle.
        /// </summary>
        public TimeSpan _RightTimeSpan;
        /// <summary>
        /// Intervals added so far. Add_Click binds this as the list box's items source on first
        /// use, and uses its count for default labels and for each interval's Index.
        /// </summary>
        public ObservableCollection<IntervalRange> _IntervalList = new ObservableCollection<IntervalRange>();
        /// <summary>
        /// The single selection rectangle on the firing-rate chart. Lock_Click replaces it, and
        /// Add_Click reads its X1 and X2.
        /// </summary>
        public RectangleAnnotation _RectAnnotation;
        public TELLEMEXDataModel model;
        /// <summary>
        /// Keeps channels whose name, before the first colon, contains sensor directly followed by
        /// a space. With sensor "ABC", "ABC 1" matches at index 0 because position 3 is a space,
        /// "ABC" fails because no character follows the match, and "ABCD 1" fails because 'D'
        /// follows. Assumes sensor is non-empty.
        /// </summary>
        private List<TimeSpanDataChannel> FilterForSensor(string sensor, List<TimeSpanDataChannel> channels)
        {
            List<TimeSpanDataChannel> trainingChannels = new List<TimeSpanDataChannel>();
            foreach (TimeSpanDataChannel tsdc in channels)
            {
                string[] Identifier = tsdc.ChannelName.Split(':');
                string DeviceCode;
                bool ValidChannel = false;
                if (Identifier[0].Contains(sensor))
                {
                    DeviceCode = Identifier[0];
                    for (int i = 0; i < DeviceCode.Length; i++)
                    {
                        if (DeviceCode[i] == sensor[0])
                        {
                            // Once a match would reach the end of the code there is no room for
                            // the trailing space, and every later position is closer to the end,
                            // so scanning stops here.
                            if (i + sensor.Length >= DeviceCode.Length)
                                break;
                            if (DeviceCode.Substring(i, sensor.Length).Equals(sensor))
                            {
                                if (DeviceCode[i + sensor.Length] == ' ')
                                {
                                    ValidChannel = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (ValidChannel)
                    {
                        trainingChannels.Add(tsdc);
                    }
                }
            }
            return trainingChannels;
        }
        public FiringRatesChart(TELLEMEXDataModel model)
        {
            InitializeComponent();
            this.model = model;
            // Maps each added interval to its two strip lines. It must exist before Add_Click or
            // Delete_Click runs.
            ListBoxTable = new Dictionary<IntervalRange, List<ChartStripLine>>();

            // EMG and MUFR channels are first narrowed by their own tag and by the sensor tag,
            // then by FilterForSensor. MUTS channels skip the sensor-tag prefilter, because
            // FilterForSensor checks for it anyway.
            List<TimeSpanDataChannel> EMGChannels = FilterForSensor(MainWindowProperties.SENSOR_TAG, 
                model.TimeSpanChannels.Where(t => t.ChannelName.Contains(MainWindowProperties.EMG_TAG)).
                    ToList().Where(t => t.ChannelName.Contains(MainWindowProperties.SENSOR_TAG)).ToList());
            List<TimeSpanDataChannel> MUFRChannels = FilterForSensor(MainWindowProperties.SENSOR_TAG, 
                model.TimeSpanChannels.Where(t => t.ChannelName.Contains(MainWindowProperties.MUFR_TAG)).
                    ToList().Where(t => t.ChannelName.Contains(MainWindowProperties.SENSOR_TAG)).ToList());
            List<TimeSpanDataChannel> MUTSChannels = FilterForSensor(MainWindowProperties.SENSOR_TAG,
                model.TimeSpanChannels.Where(t => t.ChannelName.Contains(MainWindowProperties.MUTS_TAG)).ToList());
            // Stays empty here, which makes targetIndex 0 in the loop below.
            List<TimeSpanDataChannel> MUMRChannels = new List<TimeSpanDataChannel>();

            //set chart behaviors to allow for panning and zooming 
            ChartZoomPanBehavior behavior = new ChartZoomPanBehavior
            {
                EnableMouseWheelZooming = true,
                EnablePanning = true,
                ZoomMode = ZoomMode.XY,
                ResetOnDoubleTap = true
            };
            // Only the firing-rate chart starts with a zoom/pan behaviour. The show methods move a
            // fresh one to whichever chart they make visible.
            plot_FiringRatePlot.Behaviors.Add(behavior);
            NumericalAxis secondaryAxis = new NumericalAxis
            {
                RangePadding = NumericalPadding.Round,
                LabelFormat = "n5",
                Visibility = Visibility.Visible
            };
            plot_RawDataPlot.SecondaryAxis = secondaryAxis;
            plot_FiringRatePlot.SecondaryAxis = new NumericalAxis
            {
                LabelFormat = "n1",
                Visibility = Visibility.Visible,
                Minimum = 0
            };

            //Create Charts for plating Generated Motor Unit Data
            for (int i = 0; i < 2; i++)
            {
                //decide which channels to plot
                int targetIndex = (MUMRChannels.Count > 0) ? 1 : 0;
                // With MUMRChannels empty, targetIndex is 0, so pass 0 adds the EMG series to the
                // raw chart and pass 1 adds the MUFR series to the firing-rate chart. A non-empty
                // list would swap which pass does which.
                if (i == targetIndex)
                {
                    int j = 1;
                    foreach (TimeSpanDataChannel channel in EMGChannels)
                    {
                        // The colour is chosen by how many series the chart already holds, so each
                        // channel takes the next brush. LineBrushes therefore needs at least as
                        // many entries as there are channels.
                        FastLineSeries series = new FastLineSeries()
                        {
                            ItemsSource = channel.VisibleDatas,
                            Label = "EMG " + j++,
                            XBindingPath = "TimeStamp",
                            YBindingPath = "YValue",
                            Interior = MainWindowProperties.LineBrushes[plot_RawDataPlot.Series.Count]
                        };
                        plot_RawDataPlot.Series.Add(series);
                    }
                }
                else if (i == 1 - targetIndex)
                {
                    int j = 1;
                    foreach (TimeSpanDataChannel channel in MUFRChannels)
                    {
                        FastLineSeries series = new FastLineSeries()
                        {
                            ItemsSource = channel.VisibleDatas,
                            Label = "MUFR " + j++,
                            XBindingPath = "TimeStamp",
                            YBindingPath = "YValue",
                            Interior = MainWindowProperties.LineBrushes[plot_FiringRatePlot.Series.Count]
                        };
                        plot_FiringRatePlot.Series.Add(series);
                    }
                }
            }

            // Half the last visible timestamp of the first channel. This throws if there are no
            // channels or that channel has no visible data. For example, 10.6 s gives 5.3,
            // truncated to 5, so the window runs from 4 s to 6 s. A recording under 1 s gives a
            // left bound of -1 s.
            double totalSeconds = model.TimeSpanChannels.First().VisibleDatas.Last().TimeStamp.TotalSeconds / 2;
            _LeftTimeSpan = new TimeSpan(0, 0, (int)totalSeconds - 1);
            _RightTimeSpan = new TimeSpan(0, 0, (int)totalSeconds + 1);
            // The vertical lines take X as milliseconds, whereas the rectangle takes TimeSpan
            // values.
            mufrIntervalSelector1 = new VerticalLineAnnotation
            {
                X1 = _LeftTimeSpan.TotalMilliseconds,
                Stroke = new SolidColorBrush(Colors.Green),
                StrokeThickness = 2,
                StrokeDashArray = new DoubleCollection(new double[] { 2, 2 }),
                ShowAxisLabel = false,
                CanDrag = true
            };
            // Detaching the handler before attaching it keeps it from being attached twice.
            mufrIntervalSelector1.DragCompleted -= VerticalLine_TimeSpan_DragCompleted;
            mufrIntervalSelector1.DragCompleted += VerticalLine_TimeSpan_DragCompleted;

            mufrIntervalSelector2 = new VerticalLineAnnotation
            {
                X1 = _RightTimeSpan.TotalMilliseconds,
                Stroke = new SolidColorBrush(Colors.Green),
                StrokeThickness = 2,
                StrokeDashArray = new DoubleCollection(new double[] { 2, 2 }),
                ShowAxisLabel = false,
                CanDrag = true
            };
            mufrIntervalSelector2.DragCompleted -= VerticalLine2_TimeSpan_DragCompleted;
            mufrIntervalSelector2.DragCompleted += VerticalLine2_TimeSpan_DragCompleted;
            plot_FiringRatePlot.Annotations.Add(mufrIntervalSelector1);
            plot_FiringRatePlot.Annotations.Add(mufrIntervalSelector2);
            // Draws the initial rectangle between the two lines.
            Lock_Click();
        }

        public void clk_ShowMUAPData(object sender, EventArgs e)
        {
            plot_RawDataPlot.Visibility = Visibility.Collapsed;
            // Only the visible chart carries a zoom/pan behaviour. Both charts' behaviours are
            // dropped and one fresh one is added to the shown chart.
            plot_RawDataPlot.Behaviors.Clear();
            plot_FiringRatePlot.Behaviors.Clear();

            plot_FiringRatePlot.Visibility = Visibility.Visible;
            ChartZoomPanBehavior behavior = new ChartZoomPanBehavior
            {
                EnableMouseWheelZooming = true,
                EnablePanning = true,
                ZoomMode = ZoomMode.XY,
                ResetOnDoubleTap = true
            };
            plot_FiringRatePlot.Behaviors.Add(behavior);
        }
        /// <summary>
        /// Mirror of clk_ShowMUAPData: hides the firing-rate chart and gives the raw chart the only
        /// zoom/pan behaviour.
        /// </summary>
        public void clk_ShowEMGData(object sender, EventArgs e)
        {
            plot_FiringRatePlot.Visibility = Visibility.Collapsed;
            plot_FiringRatePlot.Behaviors.Clear();
            plot_RawDataPlot.Behaviors.Clear();

            plot_RawDataPlot.Visibility = Visibility.Visible;
            ChartZoomPanBehavior behavior2 = new ChartZoomPanBehavior
            {
                EnableMouseWheelZooming = true,
                EnablePanning = true,
                ZoomMode = ZoomMode.XY,
                ResetOnDoubleTap = true
            };
            plot_RawDataPlot.Behaviors.Add(behavior2);
        }
        /// <summary>
        /// Keyed by IntervalRange. In each list, index 0 is the firing-rate strip line and index 1
        /// is the raw-data strip line, and Delete_Click relies on this order.
        /// </summary>
        public Dictionary<IntervalRange, List<ChartStripLine>> ListBoxTable;

        /// <summary>
        /// The cast needs the dragged line's X1 to arrive as a TimeSpan, or it throws
        /// InvalidCastException. Calling Lock_Click redraws the rectangle so its left edge meets
        /// the line.
        /// </summary>
        public void VerticalLine_TimeSpan_DragCompleted(object sender, AnnotationDragCompletedEventArgs e)
        {
            _LeftTimeSpan = (TimeSpan)e.NewValue.X1;
            Lock_Click();
        }

        /// <summary>
        /// Same as the left line's handler, but for the right bound.
        /// </summary>
        public void VerticalLine2_TimeSpan_DragCompleted(object sender, AnnotationDragCompletedEventArgs e)
        {
            _RightTimeSpan = (TimeSpan)e.NewValue.X1;
            Lock_Click();
        }
        /// <summary>
        /// Replaces the rectangle rather than moving it. The old one is removed if present, and a
        /// new one spans _LeftTimeSpan to _RightTimeSpan on X and 0 to 200 on Y, draggable only
        /// horizontally, with fresh handlers attached.
        /// </summary>
        public void Lock_Click()
        {
            if (_RectAnnotation != null)
            {
                if (plot_FiringRatePlot.Annotations.Contains(_RectAnnotation))
                {
                    plot_FiringRatePlot.Annotations.Remove(_RectAnnotation);
                }
            }
            _RectAnnotation = new RectangleAnnotation()
            {
                CanDrag = true,
                X1 = _LeftTimeSpan,
                X2 = _RightTimeSpan,
                Y1 = 0,
                Y2 = 200f,
                DraggingMode = AxisMode.Horizontal,
                Stroke = new SolidColorBrush(Colors.Green)
            };
            _RectAnnotation.DragCompleted += _RectAnnotation_DragCompleted;
            _RectAnnotation.MouseRightButtonUp += _RectAnnotation_MouseRightButtonUp;
            plot_FiringRatePlot.Annotations.Add(_RectAnnotation);
        }

        /// <summary>
        /// Right-clicking the rectangle adds an interval through the owning page. sp wins when both
        /// pages are set, and nothing happens when neither is.
        /// </summary>
        private void _RectAnnotation_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sp != null)
                sp.Add_Click(sender, e);
            else if (ca != null)
                ca.Add_Click(sender, e);
        }
        /// <summary>
        /// Moving the rectangle updates both bounds and moves the two lines to its edges, in
        /// milliseconds. The rectangle is not redrawn, because it is already in place.
        /// </summary>
        public void _RectAnnotation_DragCompleted(object sender, AnnotationDragCompletedEventArgs e)
        {
            _LeftTimeSpan = (TimeSpan)e.NewValue.X1;
            _RightTimeSpan = (TimeSpan)e.NewValue.X2;
            mufrIntervalSelector1.X1 = _LeftTimeSpan.TotalMilliseconds;
            mufrIntervalSelector2.X1 = _RightTimeSpan.TotalMilliseconds;
        }



        VerticalLineAnnotation mufrIntervalSelector1;
        VerticalLineAnnotation mufrIntervalSelector2;
        public SportsPerformance sp;
        public ClinicalAssessment ca;
        /// <summary>
        /// Saves the rectangle's current span as a new interval, marks it on both charts, and
        /// returns it along with the model's data for that span.
        /// </summary>
        public void Add_Click(string label, ListBox intervalListBox, out List<TimeSpanDataChannel> intervalData, out IntervalRange irange)
        {
            // On the first call, binds the list box to _IntervalList and empties the list so the
            // box starts blank.
            if (intervalListBox.ItemsSource == null)
            {
                _IntervalList.Clear();
                intervalListBox.ItemsSource = _IntervalList;
            }
            // Default labels count from zero, so with two intervals already listed the new one is
            // "Interval 2".
            if(label == null || label == "")
            {
                label = "Interval " + _IntervalList.Count;
            }
            // Orders the edges so Begin is never after End, whichever way the rectangle was
            // dragged. This keeps the strip width non-negative.
            TimeSpan Begin = ((TimeSpan)_RectAnnotation.X1 < (TimeSpan)_RectAnnotation.X2) ? (TimeSpan)_RectAnnotation.X1 : (TimeSpan)_RectAnnotation.X2;
            TimeSpan End = ((TimeSpan)_RectAnnotation.X1 < (TimeSpan)_RectAnnotation.X2) ? (TimeSpan)_RectAnnotation.X2 : (TimeSpan)_RectAnnotation.X1;
            irange = new IntervalRange()
            {
                IntervalLabel = label,
                Begin = Begin,
                End = End,
                Index = _IntervalList.Count
            };
            _IntervalList.Add(irange);

            // Each strip line belongs to one axis, so each chart gets its own line. Both cover
            // Begin to End in milliseconds.
            ChartStripLine stripLine1 = new ChartStripLine
            {
                LabelVerticalAlignment = VerticalAlignment.Top,
                Label = label,
                Start = Begin.TotalMilliseconds,
                Width = End.TotalMilliseconds - Begin.TotalMilliseconds,
                Tag = label,
                Background = System.Windows.Media.Brushes.LightSteelBlue
            };
            plot_FiringRatePlot.PrimaryAxis.StripLines.Add(stripLine1);
            ChartStripLine stripLine2 = new ChartStripLine
            {
                LabelVerticalAlignment = VerticalAlignment.Top,
                Label = label,
                Start = Begin.TotalMilliseconds,
                Width = End.TotalMilliseconds - Begin.TotalMilliseconds,
                Tag = label,
                Background = System.Windows.Media.Brushes.LightSteelBlue
            };
            plot_RawDataPlot.PrimaryAxis.StripLines.Add(stripLine2);
            intervalData = model.GetSelectedIntervalData(Begin, End, 0, null);
            // The list order here, firing-rate strip first and raw strip second, must match the
            // indexes Delete_Click uses.
            ListBoxTable.Add(irange, new List<ChartStripLine>() { stripLine1, stripLine2 });
        }
        /// <summary>
        /// Removes the list box's selected interval and both its strip lines and returns it, or
        /// returns null when nothing is selected.
        /// </summary>
        public void Delete_Click(ListBox intervalListBox, out IntervalRange irange)
        {
            // With no selection, SelectedItem is null and IndexOf returns -1, so the else branch
            // runs.
            if (intervalListBox.Items.IndexOf(intervalListBox.SelectedItem) >= 0)
            {
                irange = intervalListBox.SelectedItem as IntervalRange;
                plot_FiringRatePlot.PrimaryAxis.StripLines.Remove(ListBoxTable[irange][0]);
                plot_RawDataPlot.PrimaryAxis.StripLines.Remove(ListBoxTable[irange][1]);
                ListBoxTable.Remove(irange);
                _IntervalList.Remove(irange);
            }
            else
            {
                irange = null;
            }
        }
    }
}
