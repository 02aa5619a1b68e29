/*
 * Custom crosshair for a standard-deviation chart that shows one floating summary panel in place
 * of per-axis labels. Each mouse move maps the pointer to a whole data index on the first series.
 * It then fills a StandardDeviationChartCustomInfo with that item's XValue, the truncated Y value
 * and the base class's Y values at the index. The info is listed in an ItemsControl that
 * AttachElements places on the adorning canvas. The mouse handlers depend on that control having
 * been created first.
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
    public class StandardDeviationCrossHairBehavior : ChartCrossHairBehavior
    {
        /// <summary>
        /// Its ItemsSource is replaced with a fresh copy of PointInfos on each mouse move.
        /// </summary>
        public ItemsControl StandardDeviationSummaryControl;
        private int yCount;
        /// <summary>
        /// Most recent info, collapsed by OnMouseLeave.
        /// </summary>
        private StandardDeviationChartCustomInfo customInfo;
        /// <summary>
        /// Bound to the panel's Style property in AttachElements, so setting this in XAML styles
        /// the panel.
        /// </summary>
        public static readonly DependencyProperty StandardDeviationItemsStyleProperty =
DependencyProperty.Register("StandardDeviationItemsStyle", typeof(Style),
typeof(StandardDeviationCrossHairBehavior), new PropertyMetadata(null));
        /// <summary>
        /// Gets or sets the StandardDeviationPanel summary items style
        /// </summary>
        public Style StandardDeviationItemsStyle
        {
            get { return (Style)GetValue(StandardDeviationItemsStyleProperty); }
            set { SetValue(StandardDeviationItemsStyleProperty, value); }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Base handling runs first. Errors in the steps below, such as an empty Series list
            // making [0] throw, are caught and dropped.
            base.OnMouseMove(e);
            try
            {
                // The panel is made visible and the previous infos are cleared before the
                // activation check, so both happen even if the check then returns.
                StandardDeviationSummaryControl.Visibility = Visibility.Visible;
                if (this.PointInfos != null)
                    this.PointInfos.Clear();
                if (ChartArea == null || !IsActivated)
                    return;
                else
                {
                    // Only the first series is read. Reverse().ToList() makes a separate list, so
                    // clearing PointInfos on the next move does not empty what the panel is
                    // showing.
                    SetItemsSource(this.CurrentPoint, (ChartArea.Series.ToList())[0] as ISupportAxes2D);
                    if (base.PointInfos != null)
                        StandardDeviationSummaryControl.ItemsSource = base.PointInfos.Reverse().ToList();
                }
            }
            catch
            {

            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Hides the last info before base leave handling runs; the panel's visibility is left
            // as is.
            if (customInfo != null)
                customInfo.Visibility = Visibility.Collapsed;

            base.OnMouseLeave(e);
        }

        private void SetItemsSource(Point point, ISupportAxes2D series)
        {
            try
            {
                var _series = series as ChartSeries;
                // Both coordinates are truncated after conversion, so X becomes a whole index: a
                // pointer at 7.8 on the X axis selects item 7.
                var pointx  = Math.Truncate(this.ChartArea.PointToValue(series.ActualXAxis, point));
                var pointy  = Math.Truncate(this.ChartArea.PointToValue(series.ActualYAxis, point));


                if (_series != null)
                {
                    // Out-of-range positions add no info, so after the clear in OnMouseMove the
                    // list stays empty.
                    if (pointx >= 0 && pointx < _series.DataCount)
                    {
                        #region LIVE-SCRUBBING

                        // Create ToolTip Info Pairs (X , Y)
                        this.customInfo = new StandardDeviationChartCustomInfo()
                                          {
                                                LabelX = _series.Label,
                                                LabelY = this.ChartArea.SecondaryAxis.Header.ToString(),
                                          };

                        // ValueX is set only when ItemsSource is a List<StandardDeviationData>.
                        // XValue is narrowed to float and printed with the current culture, so 2.5
                        // shows as "2.5" or "2,5".
                        var source1 = _series.ItemsSource as List<StandardDeviationData>;

                        if (source1 != null)
                            this.customInfo.ValueX = ((float)source1[(int)pointx].XValue).ToString();

                        // Formatted with the axis LabelFormat, but taken from the truncated
                        // pointer position rather than the data, so 3.7 shows as 3.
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

            // The style is bound rather than copied, so changing StandardDeviationItemsStyle later
            // restyles the panel. Z-index 120 draws it above canvas children with lower indexes.
            StandardDeviationSummaryControl = new ItemsControl();
            Binding binding = new Binding { Source = this, Path = new PropertyPath("StandardDeviationItemsStyle") };
            StandardDeviationSummaryControl.SetBinding(ItemsControl.StyleProperty, binding);
            this.AdorningCanvas.Children.Add(StandardDeviationSummaryControl);
            Panel.SetZIndex(StandardDeviationSummaryControl, 120);
        }

        /// <summary>
        /// Set the StandardDeviationPanel summary control location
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
            // 30 puts the panel at 30 plus its width, while pointx 60 pins it to the clip rect's
            // left. Top is always the clip rect's top.
            var point = Math.Truncate(this.ChartArea.PointToValue(axes.ActualXAxis, new Point(StandardDeviationSummaryControl.ActualWidth, 0)));


            if (pointx < rect.Left + point)
            {
                Canvas.SetLeft(StandardDeviationSummaryControl, pointx + StandardDeviationSummaryControl.ActualWidth);
                Canvas.SetTop(StandardDeviationSummaryControl, ChartArea.SeriesClipRect.Top);
            }
            else
            {
                Canvas.SetLeft(StandardDeviationSummaryControl, ChartArea.SeriesClipRect.Left);
                Canvas.SetTop(StandardDeviationSummaryControl, ChartArea.SeriesClipRect.Top);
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
