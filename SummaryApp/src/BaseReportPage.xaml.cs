/*
 * Hosts a report page that loads a .tellemex recording, builds a firing-rates chart and MUAP shape
 * plots from it, and restores saved intervals from the current workspace. Each XAML-wired evt_
 * handler checks its preconditions and then calls a virtual hook, and most of those hooks have
 * empty base bodies. Loading runs in this order: file dialog, workspace-settings lookup, then the
 * LoadTELLEMEX hook. ProcessTELLEMEXFile builds the model and charts and remembers the last file
 * that charted, so a bad file falls back to it. Saved intervals are replayed by placing the
 * chart's rectangle annotation and then firing the add and lock hooks, in that order.
 */
using VelleRel;
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using Microsoft.Win32;
using System.Windows.Threading;

namespace SummaryApp
{
    public partial class BaseReportPage : UserControl
    {
        // Data Members ----------------------------------------------------------
        public TELLEMEXDataModel                                                           DataModel;
        /// <summary>
        /// Reset to a new empty list each time a file charts successfully.
        /// </summary>
        public List<Dictionary<string, List<string>>>                                  OutputImagesDictionaries;
        /// <summary>
        /// Both peak lists are replaced with new empty lists on every successful load, so an
        /// earlier file's values never carry over.
        /// </summary>
        public List<List<double>>                                                      AllPeakFRs  = new List<List<double>>();
        public List<List<double>>                                                      AllPeakAmps = new List<List<double>>();
        /// <summary>
        /// File name only, without its directory, taken from the last file that charted.
        /// </summary>
        public string                                                                  CurrentFileName;
        public FiringRatesChart                                                        MainChart;
        /// <summary>
        /// Saved workspace entry whose path matches the opened file, or null when none matched. Its
        /// AccuracyThreshold and Intervals drive ProcessTELLEMEXFile.
        /// </summary>
        public GroupFile                                                               CurrentFileWorkspaceSettings;
        /// <summary>
        /// Filled through the out parameter of the MUAPShapesChart constructor on each load.
        /// </summary>
        public Dictionary<int, List<float>>                                            MUAPAmplitudeData;
        /// <summary>
        /// Reset to 0 on each successful load.
        /// </summary>
        public int                                                                     CurrentIntervalIndex;
        /// <summary>
        /// Path and settings of the last file whose chart built; a later file that fails reloads
        /// it. Both are null until the first success.
        /// </summary>
        private string                                                                 LastSuccessfullyOpenedFile;
        private GroupFile                                                              LastSuccessfulWorkspaceSettings;

        // Constructor -----------------------------------------------------------
        public BaseReportPage(string WindowTitle)
        {
            InitializeComponent();

            // This needs MainWindowProperties.CurrentWorkspace to be set before the page is built.
            // It is read here without the null check used in evt_LoadTELLEMEX.
            this.txt_SelectedWorkspaceName.Text = MainWindowProperties.CurrentWorkspace.Name;
            App.Current.MainWindow.Title        = WindowTitle;
            // Loaded fires again whenever the page re-enters the visual tree, and each time it
            // opens the file dialog.
            this.Loaded                        += BaseReportPage_Loaded;
        }



        // Loaded, automatically prompt user to load a file
        #region Loaded

        // Loaded ---------------------------------------
        void BaseReportPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Prompt User to Open a TELLEMEX file
            evt_LoadTELLEMEX(null, null);
        }

        #endregion


        // Child Events ----------------------------------------------------------
        #region ChildEvents

        public void evt_IntervalSelected(object sender, MouseEventArgs e)
        {
            // With nothing selected, SelectedItem is null and IndexOf returns -1, so the handler
            // stops before the cast.
            if (this.intervalListBox.Items.IndexOf(this.intervalListBox.SelectedItem) < 0)
                return;

            var intervalRange     = (IntervalRange)this.intervalListBox.SelectedItem;

            // Recolours every entry's items: the chosen interval's items turn PaleVioletRed and
            // all others return to LightSteelBlue. If the interval has no entry, this step is
            // skipped and the colours stay as they were.
            if (MainChart.ListBoxTable.ContainsKey(intervalRange))
                foreach (var data in MainChart.ListBoxTable)
                {
                    var color = Brushes.LightSteelBlue;
                    if (data.Key == intervalRange)
                        color = Brushes.PaleVioletRed;

                    foreach (var s in data.Value)
                        s.Background = color;
                }

            // The hook runs after recolouring, even when the interval had no table entry.
            IntervalSelected();
        }
        public virtual void IntervalSelected()
        { }

        // ------------------------------
        public void evt_DeleteInterval(object sender, RoutedEventArgs e)
        {
            // This handler and the similar ones below only forward to a virtual hook with an empty
            // base body, so nothing happens unless a derived page overrides it.
            DeleteInterval();
        }
        public virtual void DeleteInterval()
        { }

        // ------------------------------
        public void evt_AddInterval(object sender, RoutedEventArgs e)
        {
            AddInterval();
        }
        public virtual void AddInterval()
        { }

        // ------------------------------
        public void evt_LockInterval(object sender, RoutedEventArgs e)
        {
            LockInterval();
        }
        public virtual void LockInterval()
        { }

        // ------------------------------
        public void evt_LoadTELLEMEX(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();

            openFileDlg.DefaultExt = ".tellemex";
            openFileDlg.Filter     = "TELLEMEX Files (*.tellemex)|*.tellemex";

            // ShowDialog returns null or false on cancel; only an explicit true continues.
            bool? result = openFileDlg.ShowDialog();

            if (result != true)
                return;

            string fileName = openFileDlg.FileName;

            // Check if the file exists in the workspace manager
            if (MainWindowProperties.CurrentWorkspace != null)
            {
                // Paths are compared with every backslash removed, e.g. "C:\Data\run.tellemex" becomes
                // "C:Datarun.tellemex". The match is case-sensitive, and with no match FirstOrDefault
                // gives null, so the file opens without saved settings.
                CurrentFileWorkspaceSettings = MainWindowProperties.CurrentWorkspace.Files.Where(x => x.FilePath.Replace("\\", "").Equals(fileName.Replace("\\", ""))).ToList().FirstOrDefault();
            }

            // Settings are looked up before the hook runs, so CurrentFileWorkspaceSettings already
            // matches the chosen file. With no current workspace, the previous value is kept.
            LoadTELLEMEX(fileName);
        }
        public virtual void LoadTELLEMEX(string filename)
        { }

        // ------------------------------
        public void evt_ExportPDF(object sender, RoutedEventArgs e)
        {
            // Export needs a loaded chart and at least one interval in the list.
            if (this.MainChart == null || this.intervalListBox.Items.Count == 0)
            {
                Utility.HelpBox.NoFileLoaded();
                return;
            }

            // The report-info popup opens before the ExportPDF hook runs; CancelPublish closes it.
            this.popup_ReportInfo.IsOpen = true;

            ExportPDF();
        }
        public virtual void ExportPDF()
        { }

        // ------------------------------
        public void evt_Publish(object sender, RoutedEventArgs e)
        {
            // Publish needs a loaded chart and at least one child in each bar chart container, and
            // each missing condition shows its own message.
            if (this.MainChart == null)
            {
                Utility.HelpBox.NoFileLoaded();
                return;
            }
            else if (this.barchartContainer.Children.Count == 0 || this.barchartContainer2.Children.Count == 0)
            {
                Utility.HelpBox.NoIntervalsSelected();
                return;
            }

            Publish();
        }
        public virtual void Publish()
        { }
        
        // ------------------------------
        public void evt_CancelPublish(object sender, RoutedEventArgs e)
        {
            CancelPublish();
        }
        public virtual void CancelPublish()
        {
            // Unlike the other hooks, this one has a base body, so an override that skips the base
            // call leaves the popup open.
            this.popup_ReportInfo.IsOpen = false;
        }

        // ------------------------------
        public void evt_WorkspaceChanged(object sender, RoutedEventArgs e)
        {
            WorkspaceChanged();
        }
        public virtual void WorkspaceChanged()
        { }

        // ------------------------------
        public void evt_CloseWorkspaceManager(object sender, RoutedEventArgs e)
        {
            CloseWorkspaceManager();
        }
        public virtual void CloseWorkspaceManager()
        { }

        #endregion



        // Methods ---------------------------------------------------------------
        private string GetStringFromIndex(int labelIndex)
        {
            // Converts a 1-based index to spreadsheet-style letters: 1→A, 26→Z, 27→AA. For 28,
            // modulo (27%26)=1 gives B and dividend becomes 1; then modulo 0 gives A and dividend
            // 0, so the result is AB. Zero or negative input returns an empty string.
            int dividend = labelIndex;
            string returnString = string.Empty;
            while (dividend > 0)
            {
                int modulo = (dividend - 1) % 26;
                returnString = Convert.ToChar(65 + modulo).ToString() + returnString;
                dividend = (dividend - modulo) / 26;
            }
            return returnString;
        }

        /// <summary>
        /// Only after FiringRatesChart builds is the file recorded as last-successful, so the
        /// recursive retry in the catch always targets a file that charted before.
        /// </summary>
        public void ProcessTELLEMEXFile(string filename)
        {
            // Create New Data Model
            float AccuracyThreshold = CurrentFileWorkspaceSettings == null ? 0.0f : CurrentFileWorkspaceSettings.AccuracyThreshold;

            // The threshold falls back to 0 when the file has no workspace entry.
            this.DataModel          = new TELLEMEXDataModel(filename, AccuracyThreshold, null);
            
            // Generate Charts
            try
            {
                // A file that yields no chart throws here, and the catch treats any exception as
                // an invalid file.
                MainChart  = new FiringRatesChart(DataModel);
            }
            catch
            {

                // Notify & Retry
                Utility.HelpBox.InvalidFile();

                // DataModel has already been replaced with the failed file's model, so the last
                // file that produced a chart is reloaded with its own workspace settings. On a
                // first failure this is null and nothing is reloaded.
                CurrentFileWorkspaceSettings = LastSuccessfulWorkspaceSettings;
                if (LastSuccessfullyOpenedFile != null)
                    ProcessTELLEMEXFile(LastSuccessfullyOpenedFile);

                return;
            }

            // Made visible only once a chart has built.
            this.content_ListBoxArea.Visibility = Visibility.Visible;
            this.OutputImagesDictionaries       = new List<Dictionary<string, List<string>>>();

            this.LastSuccessfullyOpenedFile     = filename;
            this.LastSuccessfulWorkspaceSettings = CurrentFileWorkspaceSettings;
            this.CurrentFileName                = Path.GetFileName(filename);
            this.CurrentIntervalIndex           = 0;

            this.AllPeakFRs                     = new List<List<double>>();
            this.AllPeakAmps                    = new List<List<double>>();

            // Clear Lists
            this.barchartContainer.Children.Clear();
            // Both bar chart containers and the interval list are emptied so the old file's
            // intervals don't linger; evt_Publish checks these same containers.
            this.barchartContainer2.Children.Clear();
            this.intervalListBox.ItemsSource    = null;

            // Add Main Chart
            this.FiringRatesContainer.Children.Clear();
            this.FiringRatesContainer.Children.Add(MainChart);


            // Create MUAP Plots
            this.MUAPGridContainer.Children.Clear();
            // Also fills MUAPAmplitudeData through the out parameter, replacing the previous
            // file's amplitudes.
            MUAPShapesChart MUAPChart = new MUAPShapesChart(this.DataModel, out this.MUAPAmplitudeData, MainWindowProperties.SENSOR_TAG);
            this.MUAPGridContainer.Children.Add(MUAPChart);


            // Load Workspace Settings
            if (CurrentFileWorkspaceSettings != null)
            {
                // The workspace label now shows the settings entry's FileName, replacing the
                // workspace name set in the constructor.
                this.txt_SelectedWorkspaceName.Text = CurrentFileWorkspaceSettings.FileName;

                // Intervals are replayed only after the new chart is stored in MainChart, because
                // AddInterval moves that chart's rectangle annotation.
                foreach (var interval in CurrentFileWorkspaceSettings.Intervals)
                {
                    AddInterval(interval.StartTime, interval.StopTime);
                }
            }
        }

        private void AddInterval(double secondsStart, double secondsStop)
        {
            // Splits seconds into whole seconds and rounded milliseconds. For 12.3456, Floor gives
            // 12 and Round(345.6) gives 346, so X1 becomes 00:00:12.346. A fraction that rounds to
            // 1000 ms still works, because TimeSpan carries it over as a full second.
            int secondsInt1 = (int)Math.Floor(secondsStart);
            int millsInt1   = (int)Math.Round((secondsStart - secondsInt1) * 1000.0);

            int secondsInt2 = (int)Math.Floor(secondsStop);
            int millsInt2   = (int)Math.Round((secondsStop  - secondsInt2) * 1000.0);

            this.MainChart._RectAnnotation.X1 = new TimeSpan(0, 0, 0, secondsInt1, millsInt1);
            this.MainChart._RectAnnotation.X2 = new TimeSpan(0, 0, 0, secondsInt2, millsInt2);

            // The annotation is moved first, then the add and lock hooks run in that order, so an
            // override reading the annotation sees this saved interval just as if the user had
            // added and locked it.
            evt_AddInterval(null, null);
            evt_LockInterval(null, null);
        }

    }
}
