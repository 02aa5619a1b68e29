/*
 * Hosts a sports performance page that asks for a .tellemex file once loaded, lets the operator
 * pick a sensor, and then shows firing-rate and MUAP charts for that sensor. Each interval added
 * on the firing-rate chart produces one list of per-unit average firing rates and one list of peak
 * amplitudes. These are stored in AllAvgFRs and AllAvgAmps at the same index as that interval's
 * scatter series in the regression plot, and the performance index chart is recomputed from all
 * series' trendlines after each addition. Opening a file resets these lists, the label counter and
 * the lazily created charts, then replays any intervals saved in the matching workspace entry.
 * Publishing renders three charts to PNG files in a report folder and passes their paths to the
 * PDF generator.
 */
using VelleRel;
using Microsoft.Win32;
using PDFReportGenerator;
using Syncfusion.UI.Xaml.Charts;
using Syncfusion.Windows.Controls.Notification;
using SummaryApp.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace SummaryApp
{
    /// <summary>
    /// Interaction logic for SportsPerformance.xaml
    /// </summary>
    public partial class SportsPerformance : UserControl
    {
        /// <summary>
        /// Built from the opened file in processTELLEMEXData; Add_Click asks it for the active
        /// channels of the chosen sensor.
        /// </summary>
        private TELLEMEXDataModel _TellemexDataModel;
        /// <summary>
        /// A new modal sensor dialog is created for each opened file, and both of its event
        /// handlers close it.
        /// </summary>
        private SensorSelector sensorSelector;
        
        /// <summary>
        /// Place Charts to SourceDictionary and report generation.
        /// </summary>
        private Dictionary<string, SfChart> _ChartDictForReports;

        /// <summary>
        /// Name of the file used to generate the report
        /// </summary>
        private string _CurrentFileName;

        /// <summary>
        /// Created only in the constructor, and only when a workspace is open; ShowBusyIndicator
        /// places it into the BusyIndicator panel.
        /// </summary>
        SfBusyIndicator _busyIndicator;

        /// <summary>
        /// Page 1 Objects
        /// </summary>
        private FiringRatesChart MainChart;
        /// <summary>
        /// One inner list per interval, holding the average firing rate of each active unit; it is
        /// kept parallel to AllAvgAmps and to the regression plot's series, and
        /// FindPerformanceBoundary reads all three by the same index.
        /// </summary>
        public List<List<double>> AllAvgFRs = new List<List<double>>(); 
        /// <summary>
        /// Per-interval lists of each unit's peak absolute MUAP amplitude, kept parallel to
        /// AllAvgFRs; both are replaced with empty lists when a file loads.
        /// </summary>
        public List<List<double>> AllAvgAmps = new List<List<double>>(); 
        /// <summary>
        /// Created the first time performance values are computed after a load, and reset to null
        /// on each file load.
        /// </summary>
        PerformanceIndexChart performanceIndexChart;
        /// <summary>
        /// Created by CreateRegressionPlot on the first added interval; its series order defines
        /// the index into AllAvgAmps and AllAvgFRs.
        /// </summary>
        RegressionPlotControl regressionPlotControl;

        /// <summary>
        /// Number counter increased after every addition to keep label constant
        /// </summary>
        private int _currentIntervalLabel_int;
        /// <summary>
        /// Workspace entry whose path matches the opened file, or null; it supplies the accuracy
        /// threshold, the display name and the saved intervals.
        /// </summary>
        GroupFile CurrentFileWorkspaceSettings;
        /// <summary>
        /// Remembered after each successful load, so that if a later file's chart cannot be built
        /// the page reloads this file with its settings.
        /// </summary>
        string LastSuccessfullyOpenedFile;
        GroupFile LastSuccessfulWorkspaceSettings;
        public SportsPerformance()
        {
            this.InitializeComponent();
            // With an alternation count of two, each list item gets alternation index 0 or 1 for
            // alternating row styling.
            intervalListBox.AlternationCount = 2;
            if (MainWindowProperties.CurrentWorkspace != null)
            {
                txt_SelectedWorkspaceName.Text = MainWindowProperties.CurrentWorkspace.Name;
            }
            Application.Current.MainWindow.Title = "NeuroMap Reports: Sports Performance (v1.1)";

            if (MainWindowProperties.CurrentWorkspace != null)
            {
                CreateBusyIndicator();
            }
            // The file dialog opens through Summary_Click each time the control raises Loaded.
            this.Loaded += SportsPerformance_Loaded;
            
        }
        void SportsPerformance_Loaded(object sender, RoutedEventArgs e)
        {
            Summary_Click(null, null);
        }

        void CreateBusyIndicator()
        {
            _busyIndicator = new SfBusyIndicator();
            _busyIndicator.Header = "Loading...";
            _busyIndicator.AnimationType = AnimationTypes.Flower;
        }

        private void Summary_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            openTELLEMEXDataFile();
        }

        /// <summary>
        /// Used to refresh colors of stripLines within the main chart when a
        /// listbox item is selected.
        /// </summary>
        private void IntervalListBox_Selected(object sender, MouseButtonEventArgs e)
        {
            // IndexOf gives -1 when nothing is selected, so clicks that leave no selection change
            // no colours.
            if (intervalListBox.Items.IndexOf(intervalListBox.SelectedItem) >= 0)
            {
                IntervalRange selectedILabelBoxItem = (IntervalRange)intervalListBox.SelectedItem;

                //Find and change background color of stripLine in chart based on the Double clicked item
                if (MainChart.ListBoxTable.ContainsKey(selectedILabelBoxItem))
                {
                    // Every interval's strips are repainted, so the previously highlighted
                    // interval returns to LightSteelBlue in the same pass.
                    foreach (KeyValuePair<IntervalRange, List<ChartStripLine>> val in MainChart.ListBoxTable)
                    {
                        Brush brush = Brushes.LightSteelBlue;
                        if (val.Key == selectedILabelBoxItem)
                        {/* Found a index match; color the strip red*/
                            brush = Brushes.PaleVioletRed;
                        }
                        foreach (var line in val.Value)
                        {
                            line.Background = brush;
                        }
                    }
                }
            }
        }

        public void Add_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IntervalRange irange;
            // Without a loaded file there is no chart to take an interval from.
            if (MainChart == null)
            {
                HelpBox.NoFileLoaded();
                return;
            }
            else
            {
                // The counter only grows until the next file load, so labels are not reused after
                // a delete: the first interval is A and the 27th is AA.
                string _currentLabel = GetStringFromIndex(++_currentIntervalLabel_int);
                List<TimeSpanDataChannel> partialChannels;
                // The chart adds a listbox entry with this label and returns the channels for the
                // new range through partialChannels and the range itself through irange.
                MainChart.Add_Click(_currentLabel, this.intervalListBox, out partialChannels, out irange);
                var selectedChannels = _TellemexDataModel.GetActiveMUFRs(partialChannels, MainWindowProperties.SENSOR_TAG);
                List<double> avgAmps = new List<double>(selectedChannels.Count);
                List<double> avgFRs = new List<double>(selectedChannels.Count);
                Dictionary<int, float> peakAmpToMUAP = new Dictionary<int, float>();
                foreach (var selectedChannel in selectedChannels)
                {
                    // Takes the first character of the channel name's last space-separated word
                    // and subtracts 65 ('A'). A name ending in "B" gives index 1, and the
                    // amplitude dictionary is then read at key 2.
                    int MUAPIndex = selectedChannel.ChannelName.Split().Last().ToCharArray()[0] - 65;
                    // Enumerable.Average throws on an empty sequence, so each selected channel
                    // needs at least one value in the interval.
                    var avgFR = selectedChannel.RawDatas.Average();
                    // Peak absolute value of that unit's MUAP shape, taken from data filled in at
                    // file load rather than from the interval.
                    var maxAmp = MUAPAmplitudeData[MUAPIndex + 1].Select(x => Math.Abs(x)).Max();
                    avgAmps.Add(maxAmp);
                    avgFRs.Add(avgFR);
                }
                
                // Appended at the index the new regression series will take, which keeps the lists
                // aligned with ScatterSeries.
                AllAvgFRs.Add(avgFRs);
                AllAvgAmps.Add(avgAmps);

                CreateRegressionPlot(_currentLabel, irange, avgAmps, avgFRs);
                
                // The performance update is queued on the dispatcher, so the selection and strip
                // refresh at the end of this method run before it, while the regression series
                // added above is already present.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (performanceIndexChart == null)
                    {
                        barchartContainer2.Children.Clear();
                        performanceIndexChart = new PerformanceIndexChart();
                        barchartContainer2.Children.Add(performanceIndexChart);
                    }
                    List<double> Slopes = new List<double>();
                    List<double> Intercepts = new List<double>();
                    // Reads the first trendline of every series, so the index chart is recomputed
                    // from all intervals and not only the new one.
                    foreach (ScatterSeries series in regressionPlotControl.ScatterSeries)
                    {
                        Slopes.Add(series.Trendlines.First().Slope);
                        Intercepts.Add(series.Trendlines.First().Intercept);
                    }
                    double[] performanceBoundary = null;
                    try
                    {
                        performanceBoundary = FindPerformanceBoundary();
                    }
                    catch
                    {
                        // FindPerformanceBoundary throws when any interval's amplitude list is
                        // empty (First on an empty list). The lists just added are taken back out
                        // with the interval's regression line, so later boundary calculations skip
                        // it and the lists stay in step with the series; its list entry stays.
                        AllAvgFRs.Remove(avgFRs);
                        AllAvgAmps.Remove(avgAmps);
                        regressionPlotControl.RemoveLine(irange);
                        HelpBox.NoDataInInterval();
                        return;
                    }
                    // The boundary pair is the largest first amplitude and the smallest last
                    // firing rate across all intervals.
                    performanceIndexChart.CalculatePerformance(_currentLabel, irange, 
                        Slopes, Intercepts, performanceBoundary[0], performanceBoundary[1]);
                }));
                
            }
            // Selecting the new range and calling the handler directly colours its strips
            // PaleVioletRed and all other strips LightSteelBlue.
            intervalListBox.SelectedItem = irange;
            IntervalListBox_Selected(null, null);
        }

        private string GetStringFromIndex(int currentIntervalLabel_int)
        {
            /*This function converts an index into letters from A..Z,AA,AB,..AZ,BA,BB,...,BZ ...,ZA,..,ZZ,AAA, etc*/
            var dividend = currentIntervalLabel_int;
            // Trace for 28: modulo (27 % 26) = 1 gives 'B' and dividend becomes (28 - 1) / 26 = 1;
            // then modulo 0 gives 'A', so the result is "AB". Zero or a negative input returns an
            // empty string.
            var columnName = string.Empty;
            while (dividend > 0)
            {
                var modulo = (dividend - 1) % 26;
                // Letters are prepended because the least significant letter is produced first.
                columnName = Convert.ToChar(65 + modulo) + columnName;
                // Subtracting modulo before dividing handles numbering with no zero digit: for 26,
                // modulo 25 gives 'Z', then (26 - 25) / 26 = 0 ends the loop with "Z".
                dividend = (dividend - modulo) / 26;
            }

            return columnName;
        }

        public void Lock_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Locking is delegated to the chart; AddInterval calls this right after adding each
            // replayed interval.
            MainChart.Lock_Click();
        }
        public void Delete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Runs only while a listbox item is selected.
            if (intervalListBox.Items.IndexOf(intervalListBox.SelectedItem) >= 0)
            {
                IntervalRange irange;
                MainChart.Delete_Click(intervalListBox, out irange);
                // The returned range identifies the interval in each chart. Its amplitude and
                // firing-rate lists sit at the position of its series, which carries its label.
                // An interval with no data has no series and no lists left.
                int seriesIndex = regressionPlotControl.ScatterSeries.ToList().FindIndex(series => series.Label == irange.IntervalLabel);
                if (seriesIndex >= 0)
                {
                    AllAvgAmps.RemoveAt(seriesIndex);
                    AllAvgFRs.RemoveAt(seriesIndex);
                    regressionPlotControl.RemoveLine(irange);
                }
                // Runs even when no series matched, so the index chart drops the interval in
                // either case.
                performanceIndexChart.RemovePerformanceValue(irange);
            }

        }
        public void Lock_Workspace_Changes_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CurrentFileWorkspaceSettings != null)
            {

            }
        }

        /*finds the maximum amplitude and minimum frequency AMONG ALL THE GROUPS */
        public double[] FindPerformanceBoundary()
        {
            // Any real amplitude beats Double.MinValue. With no intervals the method returns
            // {Double.MinValue, Double.MaxValue}.
            double maxAmp = Double.MinValue;
            double maxAmpSlope = Double.MinValue;
            double maxAmpIntercept = Double.MinValue;
            for (int i = 0; i < AllAvgAmps.Count; i ++)
            {
                // Only the first entry of each interval's amplitude list is compared, and index i
                // also picks the matching series in the regression plot.
                double currentMaxAmp = AllAvgAmps[i].First();
                if (currentMaxAmp > maxAmp)
                {
                    maxAmp = currentMaxAmp;
                    // This depends on series i belonging to the same interval as AllAvgAmps[i].
                    var trendline = (regressionPlotControl.ScatterSeries[i] as ScatterSeries).Trendlines.First();
                    maxAmpSlope = trendline.Slope;
                    maxAmpIntercept = trendline.Intercept;
                }
            }

            double minFR = Double.MaxValue;
            for (int i = 0; i < AllAvgFRs.Count; i++)
            {
                // Empty firing-rate lists are skipped, and only each list's last entry is
                // compared; for example, last entries 12.5, 9.0 and 15.0 give minFR 9.0.
                if (AllAvgFRs[i].Count > 0 && AllAvgFRs[i].Last() < minFR)
                {
                    minFR = AllAvgFRs[i].Last();
                }
            }
            // Example: first amplitudes 0.8 and 1.3 with last firing rates 14 and 11 return {1.3,
            // 11}.
            return new double[] { maxAmp, minFR };
        }

        private void openTELLEMEXDataFile()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".tellemex";
            dlg.Filter = "TELLEMEX Files (*.tellemex)|*.tellemex";
            
            var result = dlg.ShowDialog();
            if (result == true)
            {
                var filename = dlg.FileName;
                if (MainWindowProperties.CurrentWorkspace != null)
                {
                    // Backslashes are removed from both paths before the otherwise exact,
                    // case-sensitive comparison; the result is null when no workspace file
                    // matches.
                    CurrentFileWorkspaceSettings = MainWindowProperties.CurrentWorkspace.Files.Where(x => x.FilePath.Replace("\\", "").Equals(
                        filename.Replace("\\","")
                    )).ToList().FirstOrDefault();
                    
                }
                this.processTELLEMEXData(filename);
            }
        }
        private void processTELLEMEXData(string filename)
        {
            // A threshold of zero is used when no workspace entry matched, and in that case the
            // header shows the file name instead.
            float accuracyThreshold = 0.0f;
            if (CurrentFileWorkspaceSettings != null) {
                accuracyThreshold = CurrentFileWorkspaceSettings.AccuracyThreshold;
            }
            else
            {
                // The text after the last backslash is the bare file name.
                txt_SelectedWorkspaceName.Text = filename.Split('\\').Last();
            }


            _TellemexDataModel = new TELLEMEXDataModel(filename, accuracyThreshold);
            sensorSelector = new SensorSelector(_TellemexDataModel);

            Window parentWindow = Application.Current.MainWindow;

            // Centres the dialog over the main window, using both windows' Height and Width.
            sensorSelector.Top = parentWindow.Top + (parentWindow.Height - sensorSelector.Height) / 2;
            sensorSelector.Left = parentWindow.Left + (parentWindow.Width - sensorSelector.Width) / 2;

            sensorSelector.SensorButtonClicked += new System.EventHandler(this.SensorSelector_SensorButtonClicked);
            sensorSelector.SelectionClosed += new System.EventHandler(this.SensorSelector_SelectionClosed);
            sensorSelector.WindowStyle = WindowStyle.None;
            // The sensor dialog is modal. SENSOR_TAG is set by the button handler before the
            // charts below read it. Closing it without a choice has put the landing page here.
            sensorSelector.ShowDialog();
            if (!MainWindowProperties.ContentGrid.Children.Contains(this))
                return;
            try
            {
                // Any exception while building the chart is treated as an invalid file.
                MainChart = new FiringRatesChart(_TellemexDataModel);
                MainChart.sp = this;
            }
            catch
            {
                HelpBox.InvalidFile();
                // Restores the previous file's settings and reloads that file, which shows the
                // sensor dialog again; with no earlier successful file, the page keeps its current
                // charts and lists.
                CurrentFileWorkspaceSettings = LastSuccessfulWorkspaceSettings;
                if(LastSuccessfullyOpenedFile != null)
                {
                    processTELLEMEXData(LastSuccessfullyOpenedFile);
                }
                return;
            }
            content_ListBoxArea.Visibility = Visibility.Visible;

            // State is reset only after the chart has been built, so a failed load leaves the
            // previous intervals in place.
            _ChartDictForReports = new Dictionary<string, SfChart>();
            LastSuccessfullyOpenedFile = filename;
            LastSuccessfulWorkspaceSettings = CurrentFileWorkspaceSettings;
            _CurrentFileName = Path.GetFileName(filename);
            // Resetting the counter makes the new file's first interval label A again.
            _currentIntervalLabel_int = 0;
            AllAvgAmps = new List<List<double>>(); AllAvgFRs = new List<List<double>>();
            barchartContainer.Children.Clear();
            barchartContainer2.Children.Clear();
            intervalListBox.ItemsSource = null;
            // Nulling both lazily created charts makes the next Add_Click build fresh ones in the
            // cleared containers.
            performanceIndexChart = null;
            regressionPlotControl = null;
            /*Remove Subsets*/
            FiringRatesContainer.Children.Clear();
            FiringRatesContainer.Children.Add(MainChart);
            MUAPGridContainer.Children.Clear();
            // The MUAP chart fills MUAPAmplitudeData through its out parameter, and Add_Click
            // reads it for each unit.
            MUAPGridContainer.Children.Add(new MUAPShapesChart(_TellemexDataModel, out MUAPAmplitudeData, MainWindowProperties.SENSOR_TAG));
            if (CurrentFileWorkspaceSettings != null)
            {
                txt_SelectedWorkspaceName.Text = CurrentFileWorkspaceSettings.FileName;
                // Saved intervals are replayed in order, and each is added and locked, so they get
                // labels A, B, C and so on.
                foreach (var interval in CurrentFileWorkspaceSettings.Intervals)
                {
                    AddInterval(interval.StartTime, interval.StopTime);
                }
            }
        }

        private void SensorSelector_SelectionClosed(object sender, EventArgs e)
        {
            // Taking this control out of ContentGrid is what processTELLEMEXData detects after
            // ShowDialog returns.
            MainWindowProperties.ContentGrid.Children.Clear();
            MainWindowProperties.ContentGrid.Children.Add(new LandingPage());
            sensorSelector.Close();
        }
        private void SensorSelector_SensorButtonClicked(object sender, EventArgs e)
        {
            var selectedSensor = sender as Button;
            // Tag becomes the sensor key passed to channel selection and the MUAP chart; Content
            // becomes the displayed sensor name.
            MainWindowProperties.SENSOR_TAG = selectedSensor.Tag.ToString();
            MainWindowProperties.SENSOR_NAME = selectedSensor.Content.ToString();
            txt_SelectedSensorName.Text = "Showing data for sensor: " + selectedSensor.Content.ToString();
            sensorSelector.Close();
        }
        private Dictionary<int, List<float>> MUAPAmplitudeData;

        private void AddInterval(double secondsStart, double secondsStop)
        {   
            // Splits fractional seconds into whole seconds and milliseconds: 12.3456 gives 12 and
            // Math.Round(345.6) = 346.
            int seconds = (int)Math.Floor(secondsStart);
            int milliseconds = (int)Math.Round(1000.0 * (secondsStart - seconds));
            int seconds2 = (int)Math.Floor(secondsStop);
            int milliseconds2 = (int)Math.Round(1000.0 * (secondsStop - seconds2));

            // The selection rectangle is set to this range before Add_Click and Lock_Click run, so
            // the interval is added the same way a manual click on the buttons would add it.
            MainChart._RectAnnotation.X1 = new TimeSpan(0, 0, 0, seconds, milliseconds);
            MainChart._RectAnnotation.X2 = new TimeSpan(0, 0, 0, seconds2, milliseconds2);
            this.Add_Click(null, null);
            this.Lock_Click(null, null);
        }
        private void ShowBusyIndicator(bool isBusy)
        {
            if (isBusy)
            {
                BusyIndicator.Visibility = Visibility.Visible;
                BusyIndicator.Children.Clear();
                BusyIndicator.Children.Add(_busyIndicator);
            }
            else
            {
                BusyIndicator.Children.Clear();
                BusyIndicator.Visibility = Visibility.Hidden;
            }
            _busyIndicator.IsBusy = isBusy;
        }
        private void CreateRegressionPlot(string label, IntervalRange irange, List<double> peakAmps, List<double> peakFRs)
        {
            // The plot is created and placed only for the first interval; later intervals add a
            // line, so series order follows the order of addition.
            if (regressionPlotControl == null)
            {
                regressionPlotControl = new RegressionPlotControl();
                regressionPlotControl.AddLine(label, irange, peakAmps, peakFRs);
                barchartContainer.Children.Add(regressionPlotControl);
            }
            else
            {
                regressionPlotControl.AddLine(label, irange, peakAmps, peakFRs);
            }
        }

        /// <summary>
        /// This even is called to open the popup window that queries the
        /// operator for report information. This event is currently called
        /// by button, but could be called using MenuItem as well.
        /// </summary>
        /// <param name="sender">button</param>
        /// <param name="e">click event</param>
        public void Export_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //If a file has not been opened via File_Click or there are no graphs
            if (MainChart == null)
            {
                HelpBox.NoFileLoaded();
            }
            //If no graphs exist to select from for the report
            else if (intervalListBox.Items.Count == 0)
            {
                HelpBox.NoIntervalsSelected();
            }
            //Success! Open the report information Popup Window
            else
            {
                // Export only opens the information popup; Publish_Click does the rendering and
                // PDF generation.
                popup_ReportInfo.IsOpen = true;
            }
        }
        public void CancelPublish_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            popup_ReportInfo.IsOpen = false;
        }
        /// <summary>
        /// This function should be called after the pertinent information
        /// has been entered. The information will be pulled from the popup
        /// window and used to populate certain over parameterized fields
        /// of the PDF report.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Publish_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            /*If a file has not been opened via File_Click or there are no graphs*/
            if (MainChart == null)
            {
                HelpBox.NoFileLoaded();
            }
            else if (barchartContainer.Children.Count == 0 || barchartContainer2.Children.Count == 0)
            {
                HelpBox.NoIntervalsSelected();
            }
            else
            {
                /*Otherwise all is well and good, set common values*/
                /*Update Variables for Non-Null Operator Entries*/

                var reportName = this.control_ReportInfo.strinput_ReportName;
                // A null or empty name, or "Default", falls back to "MotorUnitAssessment".
                if (reportName == null || reportName == "" || reportName == "Default")
                {
                    reportName = "MotorUnitAssessment";
                }

                // A null folder ends publishing here, and this method shows no message.
                string reportFolder = FileUtility.GenereateReportFolder(reportName);
                if (reportFolder == null)
                {
                    return;
                }
                reportFolder += "/";
                // Images go into an images subfolder, while the PDF is written directly into the
                // report folder.
                var MainImagePath = reportFolder + "/" + "images" + "/SP_MainData.png";
                var MUAP_ActivationProfileImagePath = reportFolder + "/" + "images" + "/SP_MUAP_ActivationProfile.png";
                var MUAP_PerformanceIndexImagePath = reportFolder + "/" + "images" + "/SP_MUAP_PerformanceIndices.png";
                // The HwndSource serves as the root for each chart before it is saved, with
                // FileUtility.ApplicationMessageFilter installed as its hook.
                var hwndSource = new System.Windows.Interop.HwndSource(new System.Windows.Interop.HwndSourceParameters()
                {
                    HwndSourceHook = FileUtility.ApplicationMessageFilter
                });
                
                try
                {
                    // The chart that is saved is a clone, sized 1024 by 768 with font size 48, and
                    // series animation is turned off before saving.
                    var firingChart = regressionPlotControl.plot_RegressionPlot.Clone() as SfChart;
                    firingChart.FontSize = 48;
                    firingChart.Width = 1024;
                    firingChart.Height = 768;
                    foreach(ChartSeries series in firingChart.Series)
                    {
                        series.EnableAnimation = false;
                        ((ScatterSeries)series).Trendlines.First().LegendIcon = ChartLegendIcon.SeriesType;
                    }
                    hwndSource.RootVisual = firingChart;
                    firingChart.Save(MUAP_ActivationProfileImagePath);

                    MainChart.clk_ShowMUAPData(null, null);
                    { //Frirng Rates Plot for Section 2
                        var ptsPlot = MainChart.plot_FiringRatePlot.Clone() as SfChart;
                        // Annotations are cleared and every strip line is set to LightSteelBlue,
                        // so the red selection highlight does not appear in the exported image.
                        ptsPlot.Annotations.Clear();
                        ptsPlot.FontSize = 32;
                        ptsPlot.Header = "Motor Unit Firing Times";
                        ptsPlot.Width = 1024;
                        ptsPlot.Height = 768;
                        for (int ii = 0; ii < ptsPlot.PrimaryAxis.StripLines.Count; ii++)
                        {
                            ptsPlot.PrimaryAxis.StripLines[ii].Background = Brushes.LightSteelBlue;
                        }
                        for (int ii = 0; ii < ptsPlot.Series.Count; ii++)
                        {
                            var line = ptsPlot.Series[ii] as FastLineSeries;
                            // Every series after the first hides its Y axis, so only the first
                            // series' axis is shown.
                            if (ii > 0 && line.YAxis != null)
                            {
                                line.YAxis.Visibility = Visibility.Hidden;
                            }
                        }
                        hwndSource.RootVisual = ptsPlot;
                        ptsPlot.Save(MainImagePath);
                    }
                    {/*Second page is the Performance Indices calculations*/
                        var indexChart = this.performanceIndexChart.plot_ParentChart.Clone() as SfChart;
                        indexChart.FontSize = 48;
                        indexChart.Width = 1024;
                        indexChart.Height = 768;
                        hwndSource.RootVisual = indexChart;
                        indexChart.Save(MUAP_PerformanceIndexImagePath);

                        /*Pass along graph locations here before generating the report*/
                        var imagesDic = new Dictionary<string, List<string>>() {
                            {PDFConstants.Logo, new List<string>{"logo"}},
                            {MainImagePath, new List<string>{"mainplot"}},
                            {MUAP_ActivationProfileImagePath, new List<string>{"subplot_left"}},
                            {MUAP_PerformanceIndexImagePath, new List<string>{"subplot_right"}}
                        };
                        // The popup closes before the PDF is written.
                        this.popup_ReportInfo.IsOpen = false;
                        // The PDF takes the operator, subject and muscle from the popup fields and
                        // the opened file's name; the images dictionary maps each image path to
                        // its placement name.
                        SportsPerformancePDF.GeneratePDF(reportFolder + reportName + ".pdf", "Sports Performance", control_ReportInfo.strinput_OperatorName, control_ReportInfo.strinput_SubjectName, control_ReportInfo.strinput_MuscleName, _CurrentFileName, imagesDic);
                    }
                }
                finally
                {
                    // The hook is removed and the source disposed after all three images are saved
                    // and the PDF is generated, or when one of them fails.
                    hwndSource.RemoveHook(FileUtility.ApplicationMessageFilter);
                    hwndSource.Dispose();
                }
            }
        }

        private void AddToChartDict(SfChart chart, string key)
        {
            // Adds the chart under key, or replaces it, so a repeated key keeps the latest chart.
            if (!this._ChartDictForReports.ContainsKey(key))
            {
                this._ChartDictForReports.Add(key, chart);
            }
            else
            {
                this._ChartDictForReports[key] = chart;
            }
        }

        private void RemoveFromChartDict(string key)
        {
            // Does nothing before the first file load, while the dictionary is still null, or when
            // the key is absent.
            if (_ChartDictForReports != null && _ChartDictForReports.ContainsKey(key))
            {
                this._ChartDictForReports.Remove(key);
            }
        }

    }
}
