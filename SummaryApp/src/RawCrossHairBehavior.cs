/*
 * Custom crosshair for a raw-data chart that replaces the default axis labels with a single
 * floating summary panel. On each mouse move it maps the pointer to a data index on the first
 * series. It then builds a RawChartCustomInfo holding the time stamp as mm:ss, the truncated Y
 * value and the base class's Y values at that index. The info is shown through an ItemsControl on
 * the adorning canvas. That control is created in AttachElements, and the mouse handlers rely on
 * it existing.
 */
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SummaryApp
{
    public class RawCrossHairBehavior : ChartCrossHairBehavior
    {
        /// <summary>
        /// Its items are rebuilt from PointInfos on every mouse move.
        /// </summary>
        public ItemsControl RawSummaryControl;
        private int yCount;
        /// <summary>
        /// Last info built, kept so OnMouseLeave can collapse it.
        /// </summary>
        private RawChartCustomInfo customInfo;
        /// <summary>
        /// Bound to the panel's Style in AttachElements, so a style set in XAML reaches the panel.
        /// </summary>
        public static readonly DependencyProperty RawSummaryItemsStyleProperty =
DependencyProperty.Register("RawSummaryItemsStyle", typeof(Style),
typeof(RawCrossHairBehavior), new PropertyMetadata(null));
        /// <summary>
        /// Gets or sets the RawPanel summary items style
        /// </summary>
        public Style RawSummaryItemsStyle
        {
            get { return (Style)GetValue(RawSummaryItemsStyleProperty); }
            set { SetValue(RawSummaryItemsStyleProperty, value); }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Base handling runs first. Any exception from the steps below, such as indexing an
            // empty Series list, is caught and ignored.
            base.OnMouseMove(e);
            try
            {
                // The panel is made visible and old point infos are cleared even when the check
                // below then returns early.
                RawSummaryControl.Visibility = Visibility.Visible;
                if (this.PointInfos != null)
                    this.PointInfos.Clear();
                if (ChartArea == null || !IsActivated)
                    return;
                else
                {
                    // Only the first series is inspected. The list is reversed and copied, so the
                    // panel keeps its items when PointInfos is cleared on the next move.
                    SetItemsSource(this.CurrentPoint, (ChartArea.Series.ToList())[0] as ISupportAxes2D);
                    if (base.PointInfos != null)
                        RawSummaryControl.ItemsSource = base.PointInfos.Reverse().ToList();
                }
            }
            catch
            {

            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Collapses the last info before base leave handling; the panel's own visibility is
            // not changed here.
            if (customInfo != null)
                customInfo.Visibility = Visibility.Collapsed;

            base.OnMouseLeave(e);
        }

        private void SetItemsSource(Point point, ISupportAxes2D series)
        {
            try
            {
                var _series = series as ChartSeries;
                // Pixel positions are mapped to axis values and truncated, so the X value doubles
                // as a whole data index: a pointer at x=41.7 reads item 41.
                var pointx  = Math.Truncate(this.ChartArea.PointToValue(series.ActualXAxis, point));
                var pointy  = Math.Truncate(this.ChartArea.PointToValue(series.ActualYAxis, point));


                if (_series != null)
                {
                    // Values outside 0..DataCount-1 add nothing, leaving PointInfos empty after
                    // the clear in OnMouseMove.
                    if (pointx >= 0 && pointx < _series.DataCount)
                    {
                        #region LIVE-SCRUBBING

                        // Create ToolTip Info Pairs (X , Y)
                        this.customInfo = new RawChartCustomInfo()
                                          {
                                                LabelX = _series.Label,
                                                LabelY = this.ChartArea.SecondaryAxis.Header.ToString(),
                                          };

                        // ValueX is set only when ItemsSource is a List<RawData>; the mm:ss format
                        // shows minutes and seconds of the time stamp, without hours.
                        var source1 = _series.ItemsSource as List<RawData>;

                        if (source1 != null)
                            this.customInfo.ValueX = source1[(int)pointx].TimeStamp.ToString("mm:ss");

                        // Uses the axis label format and current culture, but reads the pointer's
                        // truncated position rather than the data, so 12.9 shows as 12.
                        this.customInfo.ValueY = pointy.ToString(series.ActualYAxis.LabelFormat, System.Globalization.CultureInfo.CurrentCulture);
                        this.customInfo.YValues = this.GetYValuesBasedOnIndex(pointx, _series);                       // Y-Axis Points
                        this.yCount = this.customInfo.YValues.Count;
                        this.customInfo.LabelYValues = this.GetLabelYValues();
                        this.customInfo.Visibility = Visibility.Visible;
                        this.PointInfos.Add(this.customInfo);
                        // Positioned after the info is added, with the data index passed as its X.
                        PositionSummaryControl(pointx, _series);

                        #endregion
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns a one-item list holding "YValue" on every call.
        /// </summary>
        private List<string> GetLabelYValues()
        {
            List<string> labelYValues = new List<string>();

            labelYValues.Add("YValue");

            return labelYValues;
        }

        #region LIVE-SCRUBBING

        /// <summary>
        /// Method Uses to attach the custom summary panel
        /// </summary>
        protected override void AttachElements()
        {
            base.AttachElements();

            // The style is bound rather than copied, so later changes to RawSummaryItemsStyle
            // restyle the panel. Z-index 120 keeps it above adorning-canvas children with lower
            // indexes.
            RawSummaryControl = new ItemsControl();
            Binding binding = new Binding { Source = this, Path = new PropertyPath("RawSummaryItemsStyle") };
            RawSummaryControl.SetBinding(ItemsControl.StyleProperty, binding);
            this.AdorningCanvas.Children.Add(RawSummaryControl);
            Panel.SetZIndex(RawSummaryControl, 120);
        }

        /// <summary>
        /// Set the RawPanel summary control location
        /// </summary>
        private void PositionSummaryControl(double pointx, ChartSeries series)
        {
            Rect rect = ChartArea.SeriesClipRect;


            ISupportAxes axes = series as ISupportAxes;
            // Returns without moving the panel if the series has no axes.
            if (axes == null)
                return;
            // Converts the panel's pixel width to an X-axis value for comparison with the data
            // index. Example: with rect.Left 40 and a width worth 12, the threshold is 52. pointx
            // 30 places the panel at 30 plus its width, while pointx 60 pins it to the clip rect's
            // left. Top is always the clip rect's top.
            var point = Math.Truncate(this.ChartArea.PointToValue(axes.ActualXAxis, new Point(RawSummaryControl.ActualWidth, 0)));


            if (pointx < rect.Left + point)
            {
                Canvas.SetLeft(RawSummaryControl, pointx + RawSummaryControl.ActualWidth);
                Canvas.SetTop(RawSummaryControl, ChartArea.SeriesClipRect.Top);
            }
            else
            {
                Canvas.SetLeft(RawSummaryControl, ChartArea.SeriesClipRect.Left);
                Canvas.SetTop(RawSummaryControl, ChartArea.SeriesClipRect.Top);
            }
        }

        #endregion

        /// <summary>
        /// Method use to generate ChartCrossHairLabel for CrossHair
        /// </summary>
        protected override void GenerateLabel(ChartPointInfo pointInfo, ChartAxis axis)
        {
        }
    }
}
