// Stand-in for the Syncfusion WPF chart: a plain control that holds its axes, series, annotations
// and behaviours. It has no plotting engine; Save writes a PNG of the control as WPF draws it.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Syncfusion.UI.Xaml.Charts
{
    public enum ZoomMode { XY }
    public enum NumericalPadding { Auto, Normal, Round }
    public enum AxisMode { Horizontal }
    public enum ChartColorPalette { Custom }
    public enum SortingAxis { X }
    public enum ChartLegendIcon { SeriesType }

    public class ChartBase : Control
    {
        public static readonly DependencyProperty RowProperty =
            DependencyProperty.RegisterAttached("Row", typeof(int), typeof(ChartBase), new PropertyMetadata(0));
        public static readonly DependencyProperty RowSpanProperty =
            DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(ChartBase), new PropertyMetadata(1));

        public static void SetRow(UIElement element, int value)
        {
            element.SetValue(RowProperty, value);
        }
    }

    public class ChartRowDefinition
    {
    }

    [ContentProperty("Series")]
    public class SfChart : ChartBase
    {
        public object Header { get; set; }
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();
        public ObservableCollection<ChartBehavior> Behaviors { get; } = new ObservableCollection<ChartBehavior>();
        public ObservableCollection<ChartAnnotation> Annotations { get; } = new ObservableCollection<ChartAnnotation>();
        public ObservableCollection<ChartRowDefinition> RowDefinitions { get; } = new ObservableCollection<ChartRowDefinition>();

        /// <summary>
        /// This stub returns the whole control, from 0, 0 to ActualWidth, ActualHeight; the
        /// Syncfusion chart gives only the area where its series are drawn, inside the axes.
        /// </summary>
        public Rect SeriesClipRect
        {
            get { return new Rect(0, 0, ActualWidth, ActualHeight); }
        }

        /// <summary>
        /// Without a plotting engine the axes have no pixel scale, so the value is the point's own
        /// coordinate along the axis's direction.
        /// </summary>
        public double PointToValue(ChartAxis axis, Point point)
        {
            return axis == PrimaryAxis ? point.X : point.Y;
        }

        /// <summary>
        /// A new chart with the same header, size, axes, series, annotations and behaviours.
        /// </summary>
        public object Clone()
        {
            SfChart chart = new SfChart { Header = Header, PrimaryAxis = PrimaryAxis, SecondaryAxis = SecondaryAxis, Width = Width, Height = Height, FontSize = FontSize };
            foreach (ChartSeries series in Series) chart.Series.Add(series);
            foreach (ChartAnnotation annotation in Annotations) chart.Annotations.Add(annotation);
            foreach (ChartBehavior behavior in Behaviors) chart.Behaviors.Add(behavior);
            foreach (ChartRowDefinition row in RowDefinitions) chart.RowDefinitions.Add(row);
            return chart;
        }

        /// <summary>
        /// Writes the chart as WPF draws it to a PNG file, at its set size when it has not been laid
        /// out.
        /// </summary>
        public void Save(string path)
        {
            if (ActualWidth == 0 || ActualHeight == 0)
            {
                Size size = new Size(double.IsNaN(Width) ? 1 : Width, double.IsNaN(Height) ? 1 : Height);
                Measure(size);
                Arrange(new Rect(size));
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Max(1, Math.Ceiling(ActualWidth)), (int)Math.Max(1, Math.Ceiling(ActualHeight)), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (FileStream stream = File.Create(path))
            {
                encoder.Save(stream);
            }
        }
    }

    public interface ISupportAxes
    {
        ChartAxis ActualXAxis { get; }
    }

    public interface ISupportAxes2D : ISupportAxes
    {
        ChartAxis ActualYAxis { get; }
    }

    public class LabelCreatedEventArgs : EventArgs
    {
    }

    public class ActualRangeChangedEventArgs : EventArgs
    {
    }

    public class ChartAxis : Control
    {
        public object Header { get; set; }
        public string LabelFormat { get; set; }
        public bool ShowGridLines { get; set; }
        public ObservableCollection<ChartStripLine> StripLines { get; } = new ObservableCollection<ChartStripLine>();

        /// <summary>
        /// This stub never raises LabelCreated or ActualRangeChanged, while the Syncfusion axis
        /// raises them as it creates labels and as its range changes, so handlers attached here
        /// never run.
        /// </summary>
        public event EventHandler<LabelCreatedEventArgs> LabelCreated;
        public event EventHandler<ActualRangeChangedEventArgs> ActualRangeChanged;
    }

    public class NumericalAxis : ChartAxis
    {
        public NumericalPadding RangePadding { get; set; }
        public double? Minimum { get; set; }
        public double? Maximum { get; set; }
        public int MaximumLabels { get; set; }
    }

    public class TimeSpanAxis : ChartAxis
    {
    }

    public class CategoryAxis : ChartAxis
    {
    }

    public class ChartStripLine
    {
        public string Label { get; set; }
        public VerticalAlignment LabelVerticalAlignment { get; set; }
        public double Start { get; set; }
        public double Width { get; set; }
        public object Tag { get; set; }
        public Brush Background { get; set; }
    }

    public class ChartColorModel
    {
        public System.Collections.Generic.List<Brush> CustomBrushes { get; set; }
    }
}
