// Stand-in for the Syncfusion WPF busy indicator: a plain control that keeps its settings and
// draws nothing of its own.
using System.Windows.Controls;

namespace Syncfusion.Windows.Controls.Notification
{
    public enum AnimationTypes
    {
        DoubleCircle,
        Flower
    }

    public class SfBusyIndicator : Control
    {
        public bool IsBusy { get; set; }
        public object Header { get; set; }
        public AnimationTypes AnimationType { get; set; }
    }
}
