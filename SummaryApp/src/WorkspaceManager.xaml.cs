/*
 * Lets the user pick a workspace XML file and parses it with Workspace.Parse. It then publishes
 * the result to MainWindowProperties.CurrentWorkspace, raises WorkspaceChangedHandler and closes
 * itself through clk_CloseReport. If the dialog is cancelled or parsing fails, the previous
 * CurrentWorkspace is still published and both events still fire. Save only copies
 * CurrentWorkspace to the shared property, and create does nothing. The events are invoked without
 * null checks, so both need subscribers.
 */
using SummaryApp.Utility;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SummaryApp
{
    public partial class WorkspaceManager : UserControl
    {
        public event RoutedEventHandler WorkspaceChangedHandler;
        public event RoutedEventHandler CloseWorkspaceManagerEventHandler;

        public Group CurrentWorkspace;
        public WorkspaceManager()
        {
            InitializeComponent();
        }

        public void clk_LoadWorkspace(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension and default file extension 
            dlg.DefaultExt = ".xml";
            dlg.Filter = "Workspace Files (*.xml)|*.xml";

            // Display OpenFileDialog by calling ShowDialog method 
            Nullable<bool> result = dlg.ShowDialog();

            // Get the selected file name 
            if (result == true)
            {
                // Open document 
                string filename = dlg.FileName;
                try
                {
                    // On a parse failure a message is shown and CurrentWorkspace keeps its earlier
                    // value.
                    CurrentWorkspace = Workspace.Parse(filename);
                }
                catch
                {
                    HelpBox.InvalidFile();
                }
            }
            MainWindowProperties.CurrentWorkspace = CurrentWorkspace;
            WorkspaceChangedHandler(sender, e);
            // The close listener receives a null sender and null event arguments.
            clk_CloseReport(null, null);
        }
        public void clk_CreateWorkspace(object sender,EventArgs e)
        {
        }
        
        public void clk_CloseReport(object sender, RoutedEventArgs e)
        {
            CloseWorkspaceManagerEventHandler(sender, e);
        }

        public void clk_SaveWorkspace(object sender,EventArgs e)
        {
            MainWindowProperties.CurrentWorkspace = CurrentWorkspace;
        }
    }
}
