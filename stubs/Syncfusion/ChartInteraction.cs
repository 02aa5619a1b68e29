// Stand-in for the Syncfusion WPF chart annotations and behaviours: they keep their settings and
// events for the app's code; without a plotting engine nothing drags, zooms or tracks the mouse.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Syncfusion.UI.Xaml.Charts
{
    public class ChartAnnotation : FrameworkElement
    {
        public object X1 { get; set; }
        public Brush Stroke { get; set; }
        public bool CanDrag { get; set; }

        public event EventHandler<AnnotationDragCompletedEventArgs> DragCompleted;
    }

    public class VerticalLineAnnotation : ChartAnnotation
    {
        public double StrokeThickness { get; set; }
        public DoubleCollection StrokeDashArray { get; set; }
        public bool ShowAxisLabel { get; set; }
    }

    public class RectangleAnnotation : ChartAnnotation
    {
        public object X2 { get; set; }
        public object Y1 { get; set; }
        public object Y2 { get; set; }
        public AxisMode DraggingMode { get; set; }
    }

    public class AnnotationPosition
    {
        public object X1 { get; set; }
        public object X2 { get; set; }
    }

    public class AnnotationDragCompletedEventArgs : EventArgs
    {
        public AnnotationPosition NewValue { get; set; }
    }

    public class ChartBehavior : DependencyObject
    {
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public bool EnableMouseWheelZooming { get; set; }
        public bool EnablePanning { get; set; }
        public ZoomMode ZoomMode { get; set; }
        public bool ResetOnDoubleTap { get; set; }
    }

    public class ChartPointInfo
    {
    }

    public class ChartCrossHairBehavior : ChartBehavior
    {
        protected SfChart ChartArea { get; set; }
        protected Canvas AdorningCanvas { get; set; }
        protected bool IsActivated { get; set; }
        protected Point CurrentPoint { get; set; }
        protected ObservableCollection<ChartPointInfo> PointInfos { get; } = new ObservableCollection<ChartPointInfo>();

        protected virtual void AttachElements()
        {
        }

        /// <summary>
        /// The base OnMouseMove does nothing in this stub, so an override that calls it draws no
        /// crosshair. In Syncfusion the base moves the crosshair lines and labels to the pointer.
        /// </summary>
        protected virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        protected virtual void OnMouseLeave(MouseEventArgs e)
        {
        }

        protected virtual void GenerateLabel(ChartPointInfo pointInfo, ChartAxis axis)
        {
        }

        /// <summary>
        /// The Y value of the series item at that index.
        /// </summary>
        protected List<double> GetYValuesBasedOnIndex(double index, ChartSeries series)
        {
            return new List<double> { series.Values(series.YBindingPath)[(int)index] };
        }
    }
}
