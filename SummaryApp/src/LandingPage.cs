/*
 * Start screen control whose buttons switch the main content grid to a report editor, open web
 * pages or sibling applications, and show the current workspace name. A static flag shared by all
 * instances means the administrator warning can appear only on the first construction in the
 * process. IsAdministrator checks the Windows role of the current user token.
 */
using VelleRel;
using TELLEMEX;
using PDFReportGenerator;
using SummaryApp.Utility;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;

namespace SummaryApp
{
    public partial class LandingPage : UserControl
    {
        /// <summary>
        /// Static, so rebuilding the page while navigating does not repeat the warning.
        /// </summary>
        static bool FirstLoad = true;
        public LandingPage()
        {
            this.InitializeComponent();
            if (MainWindowProperties.CurrentWorkspace != null)
                this.txt_CurrentWorkspace.Text = MainWindowProperties.CurrentWorkspace.Name;

            Application.Current.MainWindow.Title = "NeuroMap Reports (v1.1)";

            if (FirstLoad && !IsAdministrator())
                HelpBox.NoAdminPrivelages();

            FirstLoad = false;
        }

        public void clk_OpenClinicalAsssessment(object sender, EventArgs e)
        {
            // Clearing first leaves exactly one view in the grid.
            MainWindowProperties.ContentGrid.Children.Clear();
            MainWindowProperties.ContentGrid.Children.Add(new ClinicalAssessment());
        }

        public void clk_OpenSportsPerformance(object sender, EventArgs e)
        {
            MainWindowProperties.ContentGrid.Children.Clear();
            MainWindowProperties.ContentGrid.Children.Add(new SportsPerformance());
        }

        private void OpenWebsite(String url)
        {
            // Hands the URL to the shell, which opens it with the default handler.
            Process.Start(url);
        }

        public void clk_OpenEvrelixWebsite(object sender, EventArgs e)
        {
            OpenWebsite("http://www.vendor.example");
        }

        public void clk_OpenEvrelixTwitter(object sender, EventArgs e)
        {
            OpenWebsite("https://twitter.com/vendor_company/");
        }

        public void clk_OpenEvrelixFacebook(object sender, EventArgs e)
        {
            OpenWebsite("https://www.facebook.com/vendor_company/");
        }
        public void clk_OpenEvrelixLinkedIn(object sender, EventArgs e)
        {
            OpenWebsite("https://www.linkedin.com/company/vendor_company");
        }

        public void clk_OpenWorkspaceManager(object sender, EventArgs e)
        {
            // Calls the manager's load handler directly, passing null for sender and arguments.
            control_WorkspaceManager.clk_LoadWorkspace(null, null);
        }

        public void evt_CloseWorkspaceManager(object sender, RoutedEventArgs e)
        {
            this.popup_WorkspaceManager.IsOpen = false;
        }

        private void evt_WorkspaceChanged(object sender, RoutedEventArgs e)
        {
            // With no workspace, a fixed label is shown instead of a name.
            if (MainWindowProperties.CurrentWorkspace == null)
            {
                this.txt_CurrentWorkspace.Text = "No Workspace Selected";
                return;
            }

            this.txt_CurrentWorkspace.Text = MainWindowProperties.CurrentWorkspace.Name;
        }

        private void evt_OpenNeuroMap(object sender, EventArgs e)
        {
            // Sibling applications are located relative to the parent of the working directory,
            // not the executable's folder; any launch failure shows a missing-software message.
            String pth = Directory.GetParent(Directory.GetCurrentDirectory()).FullName;
            try
            {
                Process.Start(pth + "/Neuromap/Neuromap.exe");
            }
            catch
            {
                HelpBox.NoSoftware();
            };
        }
        private void evt_OpenNMExplorer(object sender, EventArgs e)
        {
            String pth = Directory.GetParent(Directory.GetCurrentDirectory()).FullName;
            try
            {
                Process.Start(pth + "/Neuromap Explorer/Neuromap Explorer.exe");
            }
            catch
            {
                HelpBox.NoSoftware();
            }
        }
        /// <summary>
        /// True when the current Windows identity belongs to the built-in Administrators role.
        /// </summary>
        public static bool IsAdministrator()
        {
            WindowsIdentity current = WindowsIdentity.GetCurrent();
            WindowsPrincipal windowsPrincipal = new WindowsPrincipal(current);
            return windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
