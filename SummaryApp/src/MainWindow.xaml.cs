using System;
using System.Windows;

namespace SummaryApp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml. Every screen is shown in its one grid, which the pages
    /// reach through MainWindowProperties.ContentGrid.
    /// </summary>
    public partial class MainWindow : Window
    {
        public static event RoutedEventHandler ContentRenderedEvent;

        public MainWindow()
        {
            InitializeComponent();
            grid_Content.LayoutUpdated += Window_ContentRendered;
            MainWindowProperties.ContentGrid = grid_Content;
            MainWindowProperties.ContentGrid.Children.Add(new LandingPage());
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            ContentRenderedEvent?.Invoke(this, new RoutedEventArgs());
        }
    }
}
