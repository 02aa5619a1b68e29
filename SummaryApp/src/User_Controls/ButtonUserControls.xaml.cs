/*
 * Code-behind for a toolbar of buttons that passes most clicks on to the hosting view through
 * public events, leaving the actual work to whoever subscribes. Each forwarding handler raises its
 * event with this control as the sender, so subscribers see the toolbar rather than the individual
 * button. Two buttons act on their own: one swaps the main window's content grid back to a new
 * landing page, and one starts an external program found relative to the working directory.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.IO;
using SummaryApp.Utility;

namespace SummaryApp.User_Controls
{
    public partial class ButtonUserControls : UserControl
    {
        public ButtonUserControls()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Raised by SummaryClick, not by a method with a matching name.
        /// </summary>
        public event RoutedEventHandler LoadTELLEMEXClickEventHandler;
        public event RoutedEventHandler LockClickEventHandler;
        public event RoutedEventHandler AddClickEventHandler;
        public event RoutedEventHandler DeleteClickEventHandler;
        public event RoutedEventHandler ExportClickEventHandler;
        public event RoutedEventHandler LockWorkspaceClickHandler;

        private void SummaryClick(object sender, RoutedEventArgs e)
        {
            // With no subscriber attached the click is silently ignored; the same check guards
            // every forwarding handler below.
            if (LoadTELLEMEXClickEventHandler != null)
            {
                // Passing this instead of sender gives subscribers the control, while e still
                // carries the original routed-event details.
                LoadTELLEMEXClickEventHandler(this, e);
            }
        }

        private void LockClick(object sender, RoutedEventArgs e)
        {
            if (LockClickEventHandler != null)
            {
                LockClickEventHandler(this, e);
            }
        }

        private void AddClick(object sender, RoutedEventArgs e)
        {
            if (AddClickEventHandler != null)
            {
                AddClickEventHandler(this, e);
            }
        }

        private void DeleteClick(object sender, RoutedEventArgs e)
        {
            if (DeleteClickEventHandler != null)
            {
                DeleteClickEventHandler(this, e);
            }
        }

        private void ExportClick(object sender, RoutedEventArgs e)
        {
            if (ExportClickEventHandler != null)
            {
                ExportClickEventHandler(this, e);
            }
        }

        private void HelpClick(object sender, RoutedEventArgs e)
        {
        }

        private void clk_Return(object sender, RoutedEventArgs e)
        {
            // Clearing first leaves the landing page as the grid's only child; without it the old
            // content would stay stacked beneath the new page.
            MainWindowProperties.ContentGrid.Children.Clear();
            // A fresh LandingPage is built on every return, so no page state carries over from an
            // earlier visit.
            MainWindowProperties.ContentGrid.Children.Add(new LandingPage());
        }

        private void LockWorkspaceClick(object sender, RoutedEventArgs e)
        {
            if (LockWorkspaceClickHandler != null)
            {
                LockWorkspaceClickHandler(this, e);
            }
        }

        private void clk_OpenNeuromapDecomposition(object sender, EventArgs e)
        {
            // The path is built from the current working directory, not the executable's folder,
            // so it depends on where the process was started. A launch failure is reported as
            // missing software, as on the landing page.
            try
            {
                // Example: started from C:\App\bin, this runs C:\App\Neuromap\Neuromap.exe. If the
                // working directory is a drive root, GetParent returns null and the resulting
                // exception also lands in the catch below.
                Process.Start(Directory.GetParent(Directory.GetCurrentDirectory()).FullName + "/Neuromap/Neuromap.exe");
            }
            catch
            {
                HelpBox.NoSoftware();
            }
        }
    }
}
