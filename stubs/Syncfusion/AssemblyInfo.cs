// Stand-in for the Syncfusion WPF controls: the XAML namespace the app's pages use, and the
// busy-indicator namespace the app imports without using anything from it.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Charts")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Controls.Notification")]

namespace Syncfusion.SfBusyIndicator.WPF
{
    internal class NamespaceMarker
    {
    }
}
