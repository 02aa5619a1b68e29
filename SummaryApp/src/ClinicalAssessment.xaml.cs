/*
 * A WPF user control that builds a motor unit assessment report from a TELLEMEX recording. When
 * the control loads it asks for a file, then opens a modal sensor picker. It then builds the
 * firing-rate, raw EMG and MUAP shape charts, plus two histograms for the whole collection: peak
 * MUAP amplitude and peak firing rate. Adding or selecting an interval rebuilds both histograms
 * from that interval's active motor units through UpdateBarchart, and each histogram saves a PNG
 * into a temp folder. _ChartDictForReports and OutputImageValues collect charts and image paths
 * while the user works. Publish_Click renders the header and MUAP charts into a report folder and
 * passes those images, together with the collected histogram images, to the PDF generator.
 */
namespace SummaryApp {
  using TELLEMEX;
  using Microsoft.Win32;
  using PDFReportGenerator;
  using SummaryApp.Helper_Classes;
  using SummaryApp.Utility;
  using Syncfusion.UI.Xaml.Charts;
  using Syncfusion.Windows.Controls.Notification;
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Interop;
  using System.Windows.Media;

  /// <summary>
  /// Interaction logic for ClinicalAssessment.xaml
  /// </summary>
  public partial class ClinicalAssessment : UserControl {
    private class ChartImageInfo {
      public IntervalRange Interval;
      public string Filename;
      public string Tag;
    }
    private Dictionary<Guid, SfChart> _ChartDict;
    private SfChart _CurrentChart;
    private SfChart _CurrentChart2;
    private Dictionary<int, AxisOffsetScale> _AxisOffsetDict;
    private TELLEMEXDataModel _TellemexDataModel;
    private int _Left = 100;
    private int _Right = 900;
    /// <summary>
    /// Charts to put in the report, keyed by role: "header_mufrplot", "header_rawplot", "muap" plus
    /// an index, "subplot_left" and "subplot_right" for the whole collection, and interval keys
    /// built from the time prefix in UpdateBarchart.
    /// </summary>
    private Dictionary<string, SfChart> _ChartDictForReports;
    /// <summary>
    /// Set when a histogram is rebuilt and cleared by MainWindow_ContentRenderedEvent once both
    /// histogram images have been saved.
    /// </summary>
    private bool AddMUAPAmplitudeChart = false;
    private bool AddPeakFiringRateChart = false;
    private SfChart CurrentPeakFiringRatesChart;
    private SfChart CurrentMUAPAmplitudeChart;
    /// <summary>
    /// Paths of histogram PNGs saved into the temp folder. Each name holds the chart header, so
    /// "Whole Collection" or "Interval X" can be used to filter them later.
    /// </summary>
    public List<string> OutputImageValues;
    private MUAPShapesChart MUAPChart;
    /// <summary>
    /// Filled through the out parameter of MUAPShapesChart; its Count becomes the MUAP image count
    /// passed to the PDF layout.
    /// </summary>
    private Dictionary<int, List<float>> MUAPAmplitudeData;
    /// <summary>
    /// Used to reload the previous file when a newly chosen file cannot be charted.
    /// </summary>
    private string LastSuccessfullyOpenedFile = null;
    private GroupFile LastSuccessfulWorkspaceSettings = null;
    private FiringRatesChart MainChart;
    private TimeSpan _LeftTimeSpan;
    private TimeSpan _RightTimeSpan;
    private object _CurrentMin;
    private object _CurrentMax;
    private int _currentIntervalLabel_int = 1; //Interval List box is 1-based for usability
    private int _Count;
    private List<SfChart> MuapRepresentativeChartList;
    private string _CurrentFileName;
    private SfBusyIndicator _busyIndicator;
    /// <summary>
    /// Running axis limits for the two histograms. They start at 0 and only widen across calls, and
    /// nothing in this class resets them, so later charts keep the widest range seen.
    /// </summary>
    private double _Xmin_hist1, _Xmax_hist1;
    private double _Xmin_hist2, _Xmax_hist2;
    private double _Ymin_MUAP, _Ymax_MUAP;

    /// <summary>
    /// Number of chart rows in createPartialTimeSpanChart: row 0 holds EMG series and row 1 holds
    /// firing-rate series.
    /// </summary>
    public static readonly int StackCount = 2;
    /// <summary>
    /// Substrings matched against channel names in createPartialTimeSpanChart to split EMG channels
    /// from firing-rate channels.
    /// </summary>
    public static readonly string EMG_TAG = "sensor 0 channel EMG";
    public static readonly string MUFR_TAG = "MUfiringrate";
    public static readonly string MUTS_TAG = "sensor 0 channel MUFR";
    /// <summary>
    /// Headroom factor for the firing-rate Y axis: a peak of 20 gives an axis maximum of 22.
    /// </summary>
    private static double STEP_FACTOR = 1.1;

    private ColorGenerator ColorGenerator;
    private Dictionary<int, Color> ColorDictionary;

    /// <summary>
    /// Tracks whether the user must pick a workspace interval before exporting. Export_Click blocks
    /// while the value is RequiredWaiting, and a user click on a workspace interval sets
    /// RequiredComplete.
    /// </summary>
    private enum ForcedIntervalSelection {
      NotRequired,
      RequiredWaiting,
      RequiredComplete
    }

    private ForcedIntervalSelection ForcedIntervalSelectionHandler = ForcedIntervalSelection.NotRequired;

    /// <summary>
    /// True only while processTELLEMEXData builds the first histograms, so their headers read
    /// "Whole Collection" instead of an interval label.
    /// </summary>
    private bool NewFileLoaded = false;

    private BarPlotViewModel MUAPAmplitudeDistribution_ViewModel;

    /// <summary>
    /// Contains information about the currently loaded file (FileName, Workspace, and intervals)
    /// </summary>
    private GroupFile CurrentFileWorkspaceSettings;

    private double primScreenHeight;
    private double primScreenWidth;
    private SensorSelector sensorSelector;


    /// <summary>
    /// Raising Loaded starts the file dialog straight away. The static ContentRenderedEvent
    /// subscription lets the histogram images be saved once the main window has rendered.
    /// </summary>
    public ClinicalAssessment() {
      InitializeComponent();
      InitializeVariables();

      if (MainWindowProperties.CurrentWorkspace != null) {
        txt_SelectedWorkspaceName.Text = MainWindowProperties.CurrentWorkspace.Name;
      }
      Application.Current.MainWindow.Title = "NeuroMap Reports: Motor Unit Assessment (v1.1)";
      Loaded += ClinicalAssessment_Loaded;
      MainWindow.ContentRenderedEvent += MainWindow_ContentRenderedEvent;
    }

    /// <summary>
    /// Saves both histogram images only when both charts have been rebuilt since the last save,
    /// then clears the flags so the next render does not save them again.
    /// </summary>
    private void MainWindow_ContentRenderedEvent(object sender, RoutedEventArgs e) {
      if (AddMUAPAmplitudeChart && AddPeakFiringRateChart) {
        CreateImageAndAddToList(CurrentMUAPAmplitudeChart, "subplot_left");
        CreateImageAndAddToList(CurrentPeakFiringRatesChart, "subplot_right");
        AddMUAPAmplitudeChart = false;
        AddPeakFiringRateChart = false;
      }
    }

    /// <summary>
    /// Runs every time WPF raises Loaded for this control, which reopens the file dialog.
    /// </summary>
    private void ClinicalAssessment_Loaded(object sender, RoutedEventArgs e) {
      Summary_Click(null, null);
    }

    private void InitializeVariables() {
      _Count = 0;
      MuapRepresentativeChartList = new List<SfChart>();
      ColorGenerator = new ColorGenerator();
      ColorDictionary = new Dictionary<int, Color>();

      primScreenHeight = SystemParameters.FullPrimaryScreenHeight;
      primScreenWidth = SystemParameters.FullPrimaryScreenWidth;
    }

    /// <summary>
    /// Must run before ShowBusyIndicator, which reads _busyIndicator without a null check.
    /// </summary>
    private void CreateBusyIndicator() {
      _busyIndicator = new SfBusyIndicator {
        Header = "Loading...",
        AnimationType = AnimationTypes.DoubleCircle
      };
    }

    private void Summary_Click(object sender, RoutedEventArgs e) {
      openTELLEMEXDataFile();
    }

    /// <summary>
    /// Requires a loaded file, because MainChart is only assigned in processTELLEMEXData.
    /// </summary>
    private void Lock_Click(object sender, RoutedEventArgs e) {
      MainChart.Lock_Click();
    }

    /// <summary>
    /// Adds the interval marked on the firing-rate chart under the next letter label, selects it
    /// and builds its histograms. An interval with no active motor units is removed again.
    /// </summary>
    public void Add_Click(object sender, RoutedEventArgs e) {
      if (MainChart == null) {
        HelpBox.NoFileLoaded();
        return;
      }

      // Pre-increment: after a file load resets the counter to 0, the first interval is labelled
      // "A" and the 27th "AA".
      string currentLabel = GetStringFromIndex(++_currentIntervalLabel_int);

      List<TimeSpanDataChannel> segmentEMGDatas;
      IntervalRange newInterval;
      MainChart.Add_Click(currentLabel, intervalListBox, out segmentEMGDatas, out newInterval);

      intervalListBox.SelectedItem = newInterval;
      // Passing a null sender marks this as a programmatic selection, so the forced-selection
      // state is not changed. This call builds the histograms with the explicit "Interval X"
      // label.
      IntervalListBox_Selected(null, null);
      // This call uses the counter label. For a new interval that label matches the one
      // IntervalListBox_Selected used, and the return value decides whether the interval is kept.
      bool success = UpdateBarchart(_TellemexDataModel, newInterval.Begin, newInterval.End);
      if (!success) {
        //we remove this newly added item, as the labels are (purposely) generally unhandled.
        MainChart.Delete_Click(intervalListBox, out newInterval);
      }
    }
    /// <summary>
    /// Removes the selected interval's temp images, by the label embedded in their file names, and
    /// its report chart entries, by the time-based key prefix. It then lets the main chart drop the
    /// interval itself.
    /// </summary>
    private void Delete_Click(object sender, RoutedEventArgs e) {
      if (intervalListBox.Items.IndexOf(intervalListBox.SelectedItem) >= 0) {
        var item = intervalListBox.SelectedItem as IntervalRange;
        // The same "mm\-ss\.fff" prefix that UpdateBarchart builds its chart keys with.
        var historicalDataUniqueIdentifierPrefix = item.Begin.ToString("mm\\-ss\\.fff") + "_" + item.End.ToString("mm\\-ss\\.fff") + "_";
        // Matches on the chart header text that CreateImageAndAddToList put into each file name.
        // ToList takes a snapshot so entries can be removed from OutputImageValues inside the
        // loop.
        foreach (var imgPath in OutputImageValues.Where(x => x.Contains("Interval " + item.IntervalLabel)).ToList()) {

          if (File.Exists(imgPath)) {
            try {
              File.Delete(imgPath);
            } catch {
              // A locked file stays on disk, but its path is still removed from the list below so
              // it is left out of the report.
              MessageBox.Show(string.Format("Image {0} could not be deleted. It is most likely locked.", imgPath));
            }
          }
          OutputImageValues.Remove(imgPath);
        }
        RemoveFromChartDict(historicalDataUniqueIdentifierPrefix + "subplot_left");
        RemoveFromChartDict(historicalDataUniqueIdentifierPrefix + "subplot_right");
      }
      // Runs even when nothing is selected, so the main chart decides what to delete in that case.
      MainChart.Delete_Click(intervalListBox, out IntervalRange deletedInterval);
    }

    /// <summary>
    /// Rebuilds both histograms for the selected interval and recolours the strip lines. The sender
    /// is non-null for a user click and null when Add_Click calls this.
    /// </summary>
    private void IntervalListBox_Selected(object sender, MouseButtonEventArgs e) {
      if (intervalListBox.Items.IndexOf(intervalListBox.SelectedItem) >= 0) {
        var item = intervalListBox.SelectedItem as IntervalRange;

        string historicalDataUniqueIdentifierPrefix = null;
        if (item != null) {
          historicalDataUniqueIdentifierPrefix = "Interval " + item.IntervalLabel;
        }

        // Returns early when the interval has no active motor units, leaving the previous
        // histograms and colours in place.
        if (!UpdateBarchart(_TellemexDataModel, item.Begin, item.End, historicalDataUniqueIdentifierPrefix)) {
          //Do not update the colors below if we really haven't updated the ui/bar chart
          return;
        }
        // A user click on an interval that the workspace defines satisfies the forced-selection
        // rule checked in Export_Click.
        if (sender != null && CurrentFileWorkspaceSettings != null && CurrentFileWorkspaceSettings.Intervals.Where(x => x.Label == item.IntervalLabel).Count() > 0) {
          ForcedIntervalSelectionHandler = ForcedIntervalSelection.RequiredComplete;
        }

        // ListBoxTable maps each interval to its strip lines. The selected interval's strips turn
        // pale violet red and all others light steel blue.
        if (MainChart.ListBoxTable.ContainsKey(item)) {
          foreach (var pair in MainChart.ListBoxTable) {
            var brush = Brushes.LightSteelBlue;
            if (pair.Key == item) {
              brush = Brushes.PaleVioletRed;
            }
            foreach (var stripLine in pair.Value) {
              stripLine.Background = brush;
            }
          }
        }
      }
    }

    /// <summary>
    /// Closes the report-info popup and shows this control again.
    /// </summary>
    public void CancelPublish_Click(object sender, RoutedEventArgs e) {
      Visibility = Visibility.Visible;
      popup_ReportInfo.IsOpen = false;
    }

    /// <summary>
    /// Hides this control and queues report building on the dispatcher, so the work runs after this
    /// handler returns. Each exit path sets Visibility back to Visible, except a PDF generation
    /// failure.
    /// </summary>
    public void Publish_Click(object sender, RoutedEventArgs e) {
      Visibility = Visibility.Collapsed;
      Application.Current.Dispatcher.BeginInvoke(new Action(() => {
        #region image generation
        string input_name = control_ReportInfo.strinput_ReportName;
        // Empty, null or "Default" names all fall back to "MotorUnitAssessment", which names both
        // the folder request and the PDF file.
        if (input_name == null || input_name == "" || input_name == "Default") {
          input_name = "MotorUnitAssessment";
        }
        // The '/' is appended after the null check; without a folder the page is shown again.
        string report_folder_path = FileUtility.GenereateReportFolder(input_name);
        if (report_folder_path == null) {
          Visibility = Visibility.Visible;
          return;
        }
        report_folder_path += '/';

        // A hidden HWND-backed source. Each cloned chart is set as its RootVisual so the chart
        // sits in a presentation source when Save renders it. The hook routes the window's
        // messages through FileUtility.ApplicationMessageFilter.
        var hwndSource = new HwndSource(new HwndSourceParameters() {
          HwndSourceHook = FileUtility.ApplicationMessageFilter,
        });

        // Only keys containing "muap", "header_mufrplot" or "header_rawplot" produce files here.
        // Histogram keys match none of the branches, because their images already sit in the temp
        // folder through OutputImageValues.
        foreach (KeyValuePair<string, SfChart> chart_entry in _ChartDictForReports) {
          //images are saved as key.png in the user's specified folder
          string name = chart_entry.Key + ".png";
          string path = report_folder_path + "images/" + name;
          SfChart chart = chart_entry.Value;

          // Create a new SfChart only for exporting with a different size
          if (chart_entry.Key.Contains("muap")) {

            // Exports a clone so the on-screen chart keeps its size. Animation is turned off so
            // the series are drawn in full when saved.
            var newChart = (chart_entry.Value.Clone()) as SfChart;

            foreach (var newchartserie in newChart.Series) {
              newchartserie.EnableAnimation = false;
            }

            newChart.Width = 80;
            newChart.Height = 80;

            hwndSource.RootVisual = newChart;
            newChart.Save(path);
          } else if (chart_entry.Key.Contains("header_mufrplot")) {
            // Switches MainChart to the firing-rate view before cloning that plot.
            MainChart.clk_ShowMUAPData(null, null);
            SfChart newChart = (MainChart.plot_FiringRatePlot.Clone()) as SfChart;
            // Annotations are removed and every strip line is reset to the unselected colour, so
            // no interval appears highlighted in the header image.
            newChart.Annotations.Clear();
            newChart.FontSize = 32;
            newChart.Header = "Motor Unit Firing Times";
            newChart.Width = 1024;
            newChart.Height = 768;

            for (int i = 0; i < newChart.PrimaryAxis.StripLines.Count; i++) {
              newChart.PrimaryAxis.StripLines[i].Background = Brushes.LightSteelBlue;
            }

            // Every series after the first has its own Y axis collapsed, leaving only the first
            // axis visible in the image.
            for (int i = 0; i < newChart.Series.Count; i++) {
              FastLineSeries ff = newChart.Series[i] as FastLineSeries;
              if (i > 0 && ff.YAxis != null) {
                ff.YAxis.Visibility = Visibility.Collapsed;
              }
            }

            hwndSource.RootVisual = newChart;
            newChart.Save(path);
          } else if (chart_entry.Key.Contains("header_rawplot")) {
            // Same export as the firing-rate header, but it switches MainChart to the raw EMG view
            // and keeps the existing chart header.
            MainChart.clk_ShowEMGData(null, null);
            SfChart newChart = (MainChart.plot_RawDataPlot.Clone()) as SfChart;
            newChart.Annotations.Clear();
            newChart.FontSize = 32;
            newChart.Width = 1024;
            newChart.Height = 768;

            for (int i = 0; i < newChart.PrimaryAxis.StripLines.Count; i++) {
              newChart.PrimaryAxis.StripLines[i].Background = Brushes.LightSteelBlue;
            }

            for (int i = 0; i < newChart.Series.Count; i++) {
              FastLineSeries ff = newChart.Series[i] as FastLineSeries;
              if (i > 0 && ff.YAxis != null) {
                ff.YAxis.Visibility = Visibility.Collapsed;
              }
            }

            hwndSource.RootVisual = newChart;
            newChart.Save(path);
          }
          hwndSource.RemoveHook(FileUtility.ApplicationMessageFilter);
        }

        // The hidden source is disposed once after all chart images are saved.
        hwndSource.Dispose();

        //tells the PDF generator which images are the MUAP_Images, which have to be drawn in the center of the page        
        int NoOfMuap = MUAPAmplitudeData.Count;
        List<Dictionary<string, List<string>>> reportPages;
        Dictionary<string, List<string>> _HeaderPages;
        try {
          // The page list and the header map both point into the report's images folder. An
          // exception here aborts publishing and restores this control.
          reportPages = GetReportPagesForPDF(_ChartDictForReports, NoOfMuap, report_folder_path + "images/");
          _HeaderPages = GetHeaderForPDF(_ChartDictForReports, NoOfMuap, report_folder_path + "images/");
        } catch (Exception ex) {
          MessageBox.Show("error generating reportPages and HeaderPages\n" + ex.Message);
          HelpBox.FailedToCreatePDF();
          Visibility = Visibility.Visible;
          return;
        }

        popup_ReportInfo.IsOpen = false;
        Visibility = Visibility.Visible;
        #endregion
        #region pdf generation
        try {
          // The PDF file goes in the report folder and is named after the report name entered by
          // the user.
          ClinicalAssessmentPDF.GeneratePDF(report_folder_path + input_name + ".pdf", "Motor Unit Assessment",
          control_ReportInfo.strinput_OperatorName, control_ReportInfo.strinput_SubjectName, control_ReportInfo.strinput_MuscleName, _CurrentFileName, NoOfMuap, _HeaderPages, reportPages);
        } catch (Exception ex) {
          MessageBox.Show("error generating pdf\n" + ex.Message);
          HelpBox.FailedToCreatePDF();
          return;
        }

        // Copies each histogram PNG into the report's images folder, keeping the part of its path
        // after the last '/', and overwrites any existing copy.
        foreach (var filename in OutputImageValues) {
          File.Copy(filename, report_folder_path + "images" + "/" + filename.Split('/').Last(), true);
        }

        #endregion
      }));
    }

    /// <summary>
    /// Maps image file paths to the PDF placement tags for the header page. MUAP images get tags
    /// from GetMUAPImageTags in the order their keys appear in the dictionary, so the tag list
    /// needs at least as many entries as there are MUAP keys. The two header plots keep their own
    /// key as the tag. The logo is added last under "logo".
    /// </summary>
    private Dictionary<string, List<string>> GetHeaderForPDF(Dictionary<string, SfChart> chartDictForReports, int NoOfMuap, string directory) {
      Dictionary<string, List<string>> res = new Dictionary<string, List<string>>();
      List<string> muapImageTags = ClinicalAssessmentPDF.GetMUAPImageTags(NoOfMuap);
      int i = 0;
      foreach (KeyValuePair<string, SfChart> kv in chartDictForReports) {
        //MUAP images should have their own tag embedded in PDF
        if (kv.Key.Contains("muap")) {
          if (!res.ContainsKey(kv.Key + ".png")) {
            res.Add(directory + kv.Key + ".png", new List<string>() { muapImageTags[i] });
          } else {
            res[kv.Key + ".png"].Add(muapImageTags[i]);
          }
          i++;
        } else if (kv.Key.Equals("header_mufrplot")) {
          if (!res.ContainsKey(kv.Key + ".png")) {
            res.Add(directory + kv.Key + ".png", new List<string>() { "header_mufrplot" });
          } else {
            res[kv.Key + ".png"].Add("header_mufrplot");
          }
        } else if (kv.Key.Equals("header_rawplot")) {
          if (!res.ContainsKey(kv.Key + ".png")) {
            res.Add(directory + kv.Key + ".png", new List<string>() { "header_rawplot" });
          } else {
            res[kv.Key + ".png"].Add("header_rawplot");
          }
        }
            
      }
      res.Add(PDFConstants.Logo, new List<string>() { "logo" });
      return res;
    }
    /// <summary>
    /// Splits the histogram images into PDF pages, each holding the logo and up to IntervalsPerPage
    /// left and right pairs. It also prunes OutputImageValues as a side effect.
    /// </summary>
    private List<Dictionary<string, List<string>>> GetReportPagesForPDF(Dictionary<string, SfChart> chartDictForReports, int NoOfMuap, string directory) {
      List<Dictionary<string, List<string>>> res = new List<Dictionary<string, List<string>>>();

      // Keeps whole-collection images and images whose label still appears in the interval list,
      // so images of deleted intervals are dropped.
      foreach (string outputfile in OutputImageValues.Where(x => (!x.Contains("Whole Collection")) && (!ExistsInIntervalBox(x))).ToList()) {
        OutputImageValues.Remove(outputfile);
      }
      // Duplicate paths are removed here because the Dictionary.Add calls below throw on a
      // repeated key.
      OutputImageValues = OutputImageValues.Distinct().ToList();

      int images_per_page = ClinicalAssessmentPDF.IntervalsPerPage * 2;
      // Page count rounds up. For example, if images_per_page is 6 and there are 7 images,
      // Math.Ceiling(7 / 6) = 2 pages, and the second page holds image 6 alone as subplot_left0.
      for (int i = 0; i < Math.Ceiling(((float)OutputImageValues.Count / (float)images_per_page)); i++) {

        var _ReportPages = new Dictionary<string, List<string>>() { { PDFConstants.Logo, new List<string>() { "logo" } } };

        for (int index = 0; index < images_per_page; index += 2) {
          if (OutputImageValues.Count <= (i * images_per_page + index))
            break;
          int index1 = i * images_per_page + index;
          // Images are taken in pairs as left and right subplots, with slot numbers index/2 =
          // 0,1,2. The pairing relies on left and right images alternating in the list; a last
          // image without a partner is placed alone.
          _ReportPages.Add(OutputImageValues[index1], new List<string> { "subplot_left" + (index / 2) });
          if (index1 + 1 < OutputImageValues.Count)
            _ReportPages.Add(OutputImageValues[index1 + 1], new List<string> { "subplot_right" + (index / 2) });
        }
        res.Add(_ReportPages);
      }
      return res;
    }

    /// <summary>
    /// Opens the report-info popup unless no file is loaded or a workspace interval still has to be
    /// picked. In that case the workspace interval labels are listed, joined by ", ".
    /// </summary>
    public void Export_Click(object sender, RoutedEventArgs e) {
      if (MainChart == null) {
        HelpBox.NoFileLoaded();
        return;
      }
      if (ForcedIntervalSelectionHandler == ForcedIntervalSelection.RequiredWaiting) {
        string intervals = "";
        for (int i = 0; i < CurrentFileWorkspaceSettings.Intervals.Count; i++) {
          intervals += CurrentFileWorkspaceSettings.Intervals[i].Label;
          if (i != CurrentFileWorkspaceSettings.Intervals.Count - 1) {
            intervals += ", ";
          }
        }

        MessageBox.Show("Please select one of the following intervals in the Interval List before continuing: " + intervals, "Help");
        return;
      }
      popup_ReportInfo.IsOpen = true;
    }

    /// <summary>
    /// Lets the user pick a .tellemex file and looks it up in the current workspace before
    /// processing. Cancelling the dialog changes nothing.
    /// </summary>
    private void openTELLEMEXDataFile() {
      OpenFileDialog dlg = new OpenFileDialog();
      {
        dlg.DefaultExt = ".tellemex";
        dlg.Filter = "TELLEMEX Files (*.tellemex)|*.tellemex";

        Nullable<bool> result = dlg.ShowDialog();

        if (result == true) {
          string filename = dlg.FileName;

          if (MainWindowProperties.CurrentWorkspace != null) {
            // Paths are compared with all backslashes removed. When no workspace file matches, the
            // settings become null.
            CurrentFileWorkspaceSettings = MainWindowProperties.CurrentWorkspace.Files.Where(x => x.FilePath.Replace("\\", "").Equals(filename.Replace("\\", ""))).ToList().FirstOrDefault();
          }
          processTELLEMEXData(filename);
        }
      }
    }

    /// <summary>
    /// Loads the file, asks for a sensor, and rebuilds every chart and the report state for it. If
    /// the firing-rate chart cannot be built, it reverts to the last file that loaded.
    /// </summary>
    private void processTELLEMEXData(string filename) {
      // With no workspace entry the threshold is 0, and the file name, taken from the part after
      // the last backslash, is shown in place of a workspace name.
      float accuracyThreshold = 0f;
      if (CurrentFileWorkspaceSettings != null) {
        accuracyThreshold = CurrentFileWorkspaceSettings.AccuracyThreshold;
      } else {
        txt_SelectedWorkspaceName.Text = filename.Split('\\').Last();
      }

      _TellemexDataModel = new TELLEMEXDataModel(filename, accuracyThreshold, null);

      sensorSelector = new SensorSelector(_TellemexDataModel);

      Window main = Application.Current.MainWindow;
      // Centres the sensor picker over the main window.
      sensorSelector.Top = main.Top + (main.Height - sensorSelector.Height) / 2;
      sensorSelector.Left = main.Left + (main.Width - sensorSelector.Width) / 2;
      sensorSelector.SensorButtonClicked += SensorSelector_SensorButtonClicked;
      sensorSelector.SelectionClosed += SensorSelector_SelectionClosed;
      sensorSelector.WindowStyle = WindowStyle.None;
      // Modal: the sensor tag is fixed by the button handler before FiringRatesChart and
      // MUAPShapesChart read MainWindowProperties.SENSOR_TAG. Closing it without a choice has put
      // the landing page here.
      sensorSelector.ShowDialog();
      // If the picker was closed without a choice, SelectionClosed has replaced this control with
      // the landing page, so loading stops here.
      if (!MainWindowProperties.ContentGrid.Children.Contains(this))
        return;

      if (MainChart != null) {
        MainChart.clk_ShowMUAPData(null, null);
      }

      try {
        // Any exception while building FiringRatesChart counts as an invalid file.
        MainChart = new FiringRatesChart(_TellemexDataModel);
        MainChart.ca = this;
      } catch {
        HelpBox.InvalidFile();
        CurrentFileWorkspaceSettings = LastSuccessfulWorkspaceSettings;
        if (LastSuccessfullyOpenedFile != null) {
          processTELLEMEXData(LastSuccessfullyOpenedFile);
        }
        return;
      }

      // Report state is reset only after the new chart has been built, so a failed load leaves the
      // previous file's state untouched.
      OutputImageValues = new List<string>();
      content_ListBoxArea.Visibility = Visibility.Visible;
      _ChartDictForReports = new Dictionary<string, SfChart>();
      LastSuccessfullyOpenedFile = filename;
      LastSuccessfulWorkspaceSettings = CurrentFileWorkspaceSettings;
      _CurrentFileName = Path.GetFileName(filename);
      ColorDictionary.Clear();
      NewFileLoaded = true;

      intervalListBox.ItemsSource = null;

      // Reset to 0 so the next Add_Click labels its interval "A".
      _currentIntervalLabel_int = 0;

      /// We add the charts by updating our containers
      FiringRatesContainer.Children.Clear();
      FiringRatesContainer.Children.Add(MainChart);

      AddToChartDict(MainChart.plot_FiringRatePlot, "header_mufrplot");
      AddToChartDict(MainChart.plot_RawDataPlot, "header_rawplot");

      MUAPChart = new MUAPShapesChart(_TellemexDataModel, out MUAPAmplitudeData, MainWindowProperties.SENSOR_TAG);

      MUAPGridContainer.Children.Clear();
      MUAPGridContainer.Children.Add(MUAPChart);

      //before we start, clean the temp output folder...
      if (Directory.Exists(CurrentOutputImagesTempDirectory)) {
        Directory.Delete(CurrentOutputImagesTempDirectory, true);
      }

      // One report entry per MUAP shape chart, keyed "muap0", "muap1", and so on; Publish_Click
      // exports these at 80 by 80.
      for (int i = 0; i < MUAPChart.MUAPCharts.Count; i++) {
        _ChartDictForReports.Add("muap" + i, MUAPChart.MUAPCharts[i]);
      }

      List<BarPlotModel> Histogram1DataList = new List<BarPlotModel>();
      // Collects peak amplitudes of every motor unit on the chosen sensor, scaled by 1000 to match
      // the histogram's mV axis.
      for (int i = 0; i < _TellemexDataModel.SensorDataList.Count; i++) {
        if (_TellemexDataModel.SensorDataList[i].internalSensorName.Equals(MainWindowProperties.SENSOR_TAG)) {
          List<float> MUAPAmplitudeList = _TellemexDataModel.SensorDataList[i].PeakMotorUnitAmplitudes.Values.ToList();
          for (int j = 0; j < MUAPAmplitudeList.Count(); j++) {
            Histogram1DataList.Add(new BarPlotModel { XValue = MUAPAmplitudeList[j] * 1000 });
          }
        }
      }
      BarPlotViewModel MUAP_Amplitude_distribution_ViewModel = new BarPlotViewModel();
      MUAP_Amplitude_distribution_ViewModel.Datas = Histogram1DataList;

      var chart = Create_MUAP_Amplitude_distribution_HistogramPlot(MUAP_Amplitude_distribution_ViewModel);
      CurrentMUAPAmplitudeChart = chart;
      AddMUAPAmplitudeChart = true;
      AddToChartDict(chart, "subplot_left");

      List<BarPlotModel> Histogram2DataList = new List<BarPlotModel>();

      //1. get list of time spans that contain "MUFiringRate" in their names
      List<TimeSpanDataChannel> MUFR_Times = _TellemexDataModel.TimeSpanChannels.FindAll(item => (item.ChannelName.Contains("MUfiringrate") && item.ChannelName.Contains(MainWindowProperties.SENSOR_TAG)));
      Dictionary<int, float> MUFiringRates = new Dictionary<int, float>();
      foreach (TimeSpanDataChannel muft in MUFR_Times) {
        // The unit index is the first character of the last word of the channel name minus 'A'
        // (65), so "A" gives 0 and "C" gives 2. Two channels with the same letter make
        // Dictionary.Add throw.
        int letter_int = muft.ChannelName.Split().Last().ToCharArray()[0] - 65;
        float max_peak = muft.RawDatas.Max();
        MUFiringRates.Add(letter_int, max_peak);
      }
      // Every unit's rate in the order read, whichever letters the units carry.
      foreach (float rate in MUFiringRates.Values) {
        // Each unit contributes its maximum rate, rounded to a whole number, as one histogram
        // sample.
        Histogram2DataList.Add(new BarPlotModel { XValue = Math.Round(rate) });
      }

      BarPlotViewModel MUFR_viewModel = new BarPlotViewModel();
      MUFR_viewModel.Datas = Histogram2DataList;

      var chart2 = CreatePeakFiringRateHistogram(MUFR_viewModel);
      CurrentPeakFiringRatesChart = chart2;
      AddPeakFiringRateChart = true;
      AddToChartDict(chart2, "subplot_right");

      // From here on, histogram headers use interval labels.
      NewFileLoaded = false;
      if (CurrentFileWorkspaceSettings != null) {
        txt_SelectedWorkspaceName.Text = CurrentFileWorkspaceSettings.FileName;

        MessageBox.Show("Loading Workspace information is currently disabled for this report type.", "Help");
      } else {
        Task.Factory.StartNew(() => {
          // Keep UI thread responsive
          if(CurrentFileWorkspaceSettings != null)
          Application.Current.Dispatcher.BeginInvoke(new Action(() => {
            Task.Delay(200).Wait();
            txt_SelectedWorkspaceName.Text = CurrentFileWorkspaceSettings.FileName;

            MessageBox.Show("Loading Workspace information is currently disabled for this report type.", "Help");
          }));
        });
      }
    }

    /// <summary>
    /// Runs when the picker is dismissed without a choice: it swaps the whole content area to the
    /// landing page, which processTELLEMEXData detects after ShowDialog returns.
    /// </summary>
    private void SensorSelector_SelectionClosed(object sender, EventArgs e) {
      MainWindowProperties.ContentGrid.Children.Clear();
      MainWindowProperties.ContentGrid.Children.Add(new LandingPage());
      sensorSelector.Close();
    }


    /// <summary>
    /// Stores the clicked button's Tag as the global sensor tag and its Content as the display
    /// name. Charts built after the dialog read them.
    /// </summary>
    private void SensorSelector_SensorButtonClicked(object sender, EventArgs e) {
      Button b = sender as Button;
      MainWindowProperties.SENSOR_TAG = b.Tag.ToString();
      MainWindowProperties.SENSOR_NAME = b.Content.ToString();
      txt_SelectedSensorName.Text = "Showing data for sensor: " + b.Content.ToString();
      sensorSelector.Close();
    }

    /// <summary>
    /// Attached to IsVisibleChanged, so the image is saved each time the chart's visibility
    /// changes, on hiding as well as showing.
    /// </summary>
    private void PeakFiringRatesChart_Loaded(object sender, DependencyPropertyChangedEventArgs e) {
      CreateImageAndAddToList(CurrentPeakFiringRatesChart, "subplot_right");
    }

    private void MUAPAmplitudeChart_Loaded(object sender, DependencyPropertyChangedEventArgs e) {
      CreateImageAndAddToList(CurrentMUAPAmplitudeChart, "subplot_left");
    }

    /// <summary>
    /// Marks an interval from seconds and adds and locks it. For example, 12.3456 s becomes 12 s
    /// plus round(345.6) = 346 ms. 1.9996 s gives 1 s plus 1000 ms, which TimeSpan treats as 2 s.
    /// </summary>
    private void AddInterval(double secondsStart, double secondsStop) {
      var left_whole = (int) Math.Floor(secondsStart);
      var left_ms = (int)Math.Round(1000 * (secondsStart - left_whole));

      var right_whole = (int)Math.Floor(secondsStop);
      var right_ms = (int)Math.Round(1000 * (secondsStop - right_whole));

      MainChart._RectAnnotation.X1 = new TimeSpan(0, 0, 0, left_whole, left_ms);
      MainChart._RectAnnotation.X2 = new TimeSpan(0, 0, 0, right_whole, right_ms);

      Add_Click(null, null);
      Lock_Click(null, null);
    }

    /// <summary>
    /// Shows or hides the busy overlay. Requires CreateBusyIndicator to have run first.
    /// </summary>
    private void ShowBusyIndicator(bool isBusy) {
      if (isBusy) {
        BusyIndicator.Visibility = Visibility.Visible;
        BusyIndicator.Children.Clear();
        BusyIndicator.Children.Add(_busyIndicator);
      } else {
        BusyIndicator.Children.Clear();
        BusyIndicator.Visibility = Visibility.Collapsed;
      }
      _busyIndicator.IsBusy = isBusy;
    }

    /// <summary>
    /// Builds the peak MUAP amplitude histogram, places it in the left container and returns it. It
    /// returns null for empty data, which UpdateBarchart reads as "no active units".
    /// </summary>
    private SfChart Create_MUAP_Amplitude_distribution_HistogramPlot(BarPlotViewModel _ViewModel, string IntervalListOverride = null) {
      if (_ViewModel.Datas.Count == 0) {
        return null;
      }
      // Makes sure the firing-rate plot is the visible view in MainChart.
      if (MainChart.plot_FiringRatePlot.Visibility == Visibility.Collapsed) {
        MainChart.clk_ShowMUAPData(null, null);
      }

      double xmin_hist1 = _ViewModel.Datas.Select(item => item.XValue).Min();
      double xmax_hist1 = _ViewModel.Datas.Select(item => item.XValue).Max();
      // Widens the shared range with this data. With the fields at 0 and samples from 0.4 to 2.1,
      // the axis becomes 0 to 2.1.
      _Xmin_hist1 = (xmin_hist1 < _Xmin_hist1) ? xmin_hist1 : _Xmin_hist1;
      _Xmax_hist1 = (xmax_hist1 > _Xmax_hist1) ? xmax_hist1 : _Xmax_hist1;

      _ViewModel.X_Min = _Xmin_hist1;
      _ViewModel.X_Max = _Xmax_hist1;

      var chart = new SfChart();

      // The header label becomes part of the saved image's file name, which Delete_Click and
      // ExistsInIntervalBox search for.
      string currentLabel = "Whole Collection";
      if (!NewFileLoaded) {
        if (IntervalListOverride == null) {
          currentLabel = "Interval " + GetStringFromIndex(_currentIntervalLabel_int);
        } else {
          currentLabel = IntervalListOverride;
        }
      }

      chart.Header = "MUAP Amplitude Distribution (" + currentLabel + ")";

      chart.PrimaryAxis = new NumericalAxis() { ShowGridLines = true, RangePadding = NumericalPadding.Round, FontSize = 14, Header = "Peak MUAP Amplitude(mV)" };

      chart.SecondaryAxis = new NumericalAxis {
        ShowGridLines = true,
        RangePadding = NumericalPadding.Auto,
        Header = "Number of Motor Units",
        FontSize = 14,
      };

      var pan1 = new ChartZoomPanBehavior {
        EnableMouseWheelZooming = true,
        EnablePanning = true,
        ZoomMode = ZoomMode.XY,
        ResetOnDoubleTap = true
      };

      chart.Behaviors.Add(pan1);

      MUAPAmplitudeDistribution_ViewModel = _ViewModel;

      HistogramSeries series = new HistogramSeries();
      {
        series.Palette = ChartColorPalette.Custom;
        series.ColorModel = MainWindowProperties.LineBrushModel;
        series.EnableAnimation = true;
        series.ItemsSource = MUAPAmplitudeDistribution_ViewModel.Datas;
        series.ShowTooltip = true;
        series.XBindingPath = "XValue";
        series.YBindingPath = "YValue";
        series.ShowNormalDistributionCurve = false;
        series.IsSortData = true;
        series.SortBy = SortingAxis.X;
        // Bins are 0.1 mV wide.
        series.HistogramInterval = 0.1;
        chart.Series.Add(series);
      }
      // Replaces whatever histogram was shown before.
      barchartContainer.Children.Clear();

      var border = RoundedBorderBackground();
      barchartContainer.Children.Add(border);

      chart.Margin = new Thickness(5, 5, 5, 5);
      border.Child = chart;

      CurrentMUAPAmplitudeChart = chart;
      chart.IsVisibleChanged += MUAPAmplitudeChart_Loaded;

      AddMUAPAmplitudeChart = true;
      return chart;
    }

    /// <summary>
    /// Substring test, so a path is kept if it contains "Interval " followed by any listed label.
    /// </summary>
    private bool ExistsInIntervalBox(string name) {
      for (int j = 0; j < intervalListBox.Items.Count; j++) {
        if (name.Contains("Interval " + (intervalListBox.Items[j] as IntervalRange).IntervalLabel)) {
          return true;
        }
      }
      return false;
    }

    private string pCurrentOutputImagesTempDirectory = null;
    /// <summary>
    /// Returns the temp folder for histogram images under the user's documents folder, creating it
    /// whenever it is missing. If creation fails a message is shown and the path is still returned.
    /// </summary>
    private string CurrentOutputImagesTempDirectory {
      get {
        // Re-creates the folder whenever it has been deleted, which processTELLEMEXData does on every
        // load.
        if (pCurrentOutputImagesTempDirectory == null || !Directory.Exists(pCurrentOutputImagesTempDirectory)) {
          try {
            pCurrentOutputImagesTempDirectory = FileUtility.USER_DOCUMENTS_FOLDER + "/NeuromapReportsTemp/";
            Directory.CreateDirectory(pCurrentOutputImagesTempDirectory);
          } catch {
            HelpBox.NoFolderCreation();
          }
        }
        return pCurrentOutputImagesTempDirectory;
      }
    }

    /// <summary>
    /// Saves the chart as a PNG in the temp folder from the UI thread and records its path. The
    /// background task only queues that work, looping until BeginInvoke itself does not throw.
    /// </summary>
    private void CreateImageAndAddToList(SfChart chart, string baseName) {
      Task.Factory.StartNew(() => {
        // Keep UI thread responsive
        bool success = false;

        while (!success) {

          try {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
              try {
                // Header plus base name, for example "Peak Firing Distribution (Interval
                // B)subplot_right.png". Any existing file of that name is replaced.
                var imgName = CurrentOutputImagesTempDirectory + chart.Header + baseName + ".png";
                if (File.Exists(imgName)) {
                  File.Delete(imgName);
                }
                chart.Save(imgName);
                // Errors while saving are swallowed, so a failed save just leaves the path out of
                // OutputImageValues.
                OutputImageValues.Add(imgName);
              } catch {

              }
            }));
            success = true;
          } catch {

          }
        }

        Task.Delay(50).Wait();
      });
    }

    /// <summary>
    /// Builds the peak firing-rate histogram in the right container. Its range and label rules are
    /// the same as in the amplitude histogram, and it returns null for empty data.
    /// </summary>
    private SfChart CreatePeakFiringRateHistogram(BarPlotViewModel _ViewModel, string IntervalListOverride = null) {
      if (_ViewModel.Datas.Count == 0) {
        return null;
      }

      double xmin_hist2 = _ViewModel.Datas.Select(item => item.XValue).Min();
      double xmax_hist2 = _ViewModel.Datas.Select(item => item.XValue).Max();
      _Xmin_hist2 = (xmin_hist2 < _Xmin_hist2) ? xmin_hist2 : _Xmin_hist2;
      _Xmax_hist2 = (xmax_hist2 > _Xmax_hist2) ? xmax_hist2 : _Xmax_hist2;

      _ViewModel.X_Min = _Xmin_hist2;
      _ViewModel.X_Max = _Xmax_hist2;

      var chart = new SfChart();

      string currentLabel = "Whole Collection";
      if (!NewFileLoaded) {
        if (IntervalListOverride == null) {
          currentLabel = "Interval " + GetStringFromIndex(_currentIntervalLabel_int);
        } else {
          currentLabel = IntervalListOverride;
        }
      }

      chart.Header = "Peak Firing Distribution (" + currentLabel + ")";

      chart.PrimaryAxis = new NumericalAxis() {
        ShowGridLines = true, RangePadding = NumericalPadding.Round, FontSize = 14, Header = "Peak Firing Rate (pps)", Visibility = Visibility.Visible
      };


      chart.SecondaryAxis = new NumericalAxis {
        ShowGridLines = true,
        RangePadding = NumericalPadding.Auto,
        Header = "Number of Motor Units",
        FontSize = 14,
        Visibility = Visibility.Visible,
      };

      var pan1 = new ChartZoomPanBehavior {
        EnableMouseWheelZooming = true,
        EnablePanning = true,
        ZoomMode = ZoomMode.XY,
        ResetOnDoubleTap = true
      };

      chart.Behaviors.Add(pan1);

      HistogramSeries series = new HistogramSeries();
      {
        series.Palette = ChartColorPalette.Custom;
        series.ColorModel = MainWindowProperties.LineBrushModel;
        series.EnableAnimation = true;
        series.ItemsSource = _ViewModel.Datas;
        series.ShowTooltip = true;
        series.XBindingPath = "XValue";
        series.YBindingPath = "YValue";
        series.ShowNormalDistributionCurve = false;
        series.IsSortData = true;
        series.SortBy = SortingAxis.X;
        // Bins are 5 pps wide.
        series.HistogramInterval = 5;
        chart.Series.Add(series);
      }
      barchartContainer2.Children.Clear();

      var border = RoundedBorderBackground();
      barchartContainer2.Children.Add(border);

      chart.Margin = new Thickness(5, 5, 5, 5);
      border.Child = chart;

      chart.IsVisibleChanged += PeakFiringRatesChart_Loaded;
      CurrentPeakFiringRatesChart = chart;
      AddPeakFiringRateChart = true;
      return chart;
    }

    /// <summary>
    /// Turns a 1-based index into a spreadsheet-style column label. 1 gives "A" and 26 gives "Z".
    /// 27 gives remainder 0 ('A'), then 1 gives 'A', so "AA". 28 gives 'B', then 'A', so "AB". 0 or
    /// less gives an empty string.
    /// </summary>
    private string GetStringFromIndex(int currentIntervalLabel_int) {
      int number = currentIntervalLabel_int;
      string asChar = string.Empty;
      while (number > 0) {
        int remainder = (number - 1) % 26;
        asChar = Convert.ToChar(((int)'A') + remainder).ToString() + asChar;
        number = (number - remainder) / 26;
      }
      return asChar;
    }

    /// <summary>
    /// Rebuilds both histograms from the motor units active in [begin, end] on the chosen sensor
    /// and files them under a time-based key. Returns false, leaving the report dictionary
    /// unchanged, when no unit is active.
    /// </summary>
    private bool UpdateBarchart(TELLEMEXDataModel tellemexDataModel, TimeSpan begin, TimeSpan end, string IntervalListOverride = null) {
      List<TimeSpanDataChannel> emgData = tellemexDataModel.GetSelectedIntervalData(begin, end, 0.0f, MainWindowProperties.SENSOR_TAG);
      List<TimeSpanDataChannel> mufrData = tellemexDataModel.GetActiveMUFRs(emgData, MainWindowProperties.SENSOR_TAG);
      // First throws if no sensor carries the chosen tag. Amplitudes are then indexed by unit
      // letter, so their order must follow the letters.
      List<float> MUAPAmplitudeList = tellemexDataModel.SensorDataList.First(sensor => sensor.internalSensorName.Equals(MainWindowProperties.SENSOR_TAG)).PeakMotorUnitAmplitudes.Values.ToList();

      List<BarPlotModel> Histogram1DataList = new List<BarPlotModel>();
      foreach (var mufr in mufrData) {
        // Uses the same letter-to-index mapping as processTELLEMEXData to look up this unit's peak
        // amplitude, taken from the selected sensor.
        int letter_int = mufr.ChannelName.Split().Last().ToCharArray()[0] - 65;
        BarPlotModel bpm = new BarPlotModel {
          XValue = MUAPAmplitudeList[letter_int] * 1000
        };
        Histogram1DataList.Add(bpm);
      }
      BarPlotViewModel MUAP_Amplitude_distribution_ViewModel = new BarPlotViewModel();
      MUAP_Amplitude_distribution_ViewModel.Datas = Histogram1DataList;

      var chart = Create_MUAP_Amplitude_distribution_HistogramPlot(MUAP_Amplitude_distribution_ViewModel, IntervalListOverride);

      // Both histograms have one sample per active unit, so when this one is non-null the
      // firing-rate one is too.
      if (chart == null) {
        return false;
      }

      // Minutes, seconds and milliseconds only. 1 min 5.25 s to 1 min 10 s gives
      // "01-05.250_01-10.000_", the same prefix Delete_Click rebuilds to remove the entries.
      var historicalDataUniqueIdentifierPrefix = begin.ToString("mm\\-ss\\.fff") + "_" + end.ToString("mm\\-ss\\.fff") + "_";
      AddToChartDict(chart, historicalDataUniqueIdentifierPrefix + "subplot_left");

      List<BarPlotModel> Histogram2DataList = new List<BarPlotModel>();

      Dictionary<int, float> MUFiringRates = new Dictionary<int, float>();
      foreach (TimeSpanDataChannel muft in mufrData) {
        // Same letter-to-index mapping as above; a repeated letter makes Add throw.
        int letter_int = muft.ChannelName.Split().Last().ToCharArray()[0] - 65;
        float max_peak = muft.RawDatas.Max();
        MUFiringRates.Add(letter_int, max_peak);

        BarPlotModel bpm = new BarPlotModel {
          XValue = Math.Round(max_peak)
        };

        Histogram2DataList.Add(bpm);
      }

      BarPlotViewModel MUFR_viewModel = new BarPlotViewModel();
      MUFR_viewModel.Datas = Histogram2DataList;

      var chart2 = CreatePeakFiringRateHistogram(MUFR_viewModel, IntervalListOverride);

      AddToChartDict(chart2, historicalDataUniqueIdentifierPrefix + "subplot_right");
      return true;
    }

    /// <summary>
    /// Builds the two-row EMG and firing-rate chart for a range with an "Interval" title and
    /// discards the returned chart.
    /// </summary>
    private void UpdatePartialTimeSpanChart(TELLEMEXDataModel tellemexDataModel, TimeSpan begin, TimeSpan end, string currentLabel) {
      createPartialTimeSpanChart(tellemexDataModel, begin, end, "Interval " + currentLabel);
    }


    /// <summary>
    /// Builds a time-axis chart for [ts1, ts2] over all sensors, with EMG series in row 0 and
    /// firing-rate series in row 1.
    /// </summary>
    public SfChart createPartialTimeSpanChart(TELLEMEXDataModel model, TimeSpan ts1, TimeSpan ts2, string _title) {
      var selectedIntervalDatas = model.GetSelectedIntervalData(ts1, ts2, 0.0f, null);
      var emgChannels = selectedIntervalDatas.Where(t => t.ChannelName.Contains(EMG_TAG)).ToList();
      var mufrChannels = selectedIntervalDatas.Where(t => t.ChannelName.Contains(MUFR_TAG)).ToList();

      var chart = new SfChart();
      {
        chart.Header = _title;
        chart.PrimaryAxis = new TimeSpanAxis { ShowGridLines = true, LabelFormat = @"g", Visibility = Visibility.Visible };

        chart.PrimaryAxis.LabelCreated += DateTimeAxis_LabelCreated1;
        chart.PrimaryAxis.ActualRangeChanged += PrimaryAxis_ActualRangeChanged;

        for (int i = 0; i < StackCount; i++) {
          chart.RowDefinitions.Add(new ChartRowDefinition {
          });
        }

        ChartZoomPanBehavior zoomPanBehavior = new ChartZoomPanBehavior {
          EnableMouseWheelZooming = true,
          EnablePanning = true,
          ZoomMode = ZoomMode.XY,
          ResetOnDoubleTap = true
        };
        chart.Behaviors.Add(zoomPanBehavior);

        // Highest visible firing rate across channels. A channel with no points counts as 0, but
        // Max throws when no channel matches MUFR_TAG.
        double maxYvalue = mufrChannels.Max(t => t.VisibleDatas.Select(y => y.YValue).DefaultIfEmpty().Max());
        double step = maxYvalue * STEP_FACTOR;

        // Both rows get a Y axis from 0 to the same limit, the peak rate times STEP_FACTOR.
        for (int i = 0; i < StackCount; i++) {
          double limit = step;
          var count = model.TimeSpanChannels.Count;

          NumericalAxis YAxis = new NumericalAxis {
            LabelFormat = "n",
            Minimum = 0,
            Maximum = limit,
            Visibility = Visibility.Visible
          };

          Syncfusion.UI.Xaml.Charts.ChartBase.SetRow(YAxis, i);

          // The hidden secondary axis spans as many rows as the model has time-span channels. It
          // is reassigned on each pass, so the last assignment stays.
          chart.SecondaryAxis = new NumericalAxis { ShowGridLines = false, Visibility = Visibility.Collapsed};
          chart.SecondaryAxis.SetValue(Syncfusion.UI.Xaml.Charts.ChartBase.RowSpanProperty, count);

          if (i == 0) {
            foreach (var emgChannel in emgChannels) {
              FastLineSeries series = new FastLineSeries {
                ItemsSource = emgChannel.VisibleDatas,
                EnableAnimation = true,
                XBindingPath = "TimeStamp",
                YBindingPath = "YValue",
                LegendIcon = ChartLegendIcon.SeriesType,
                YAxis = YAxis
              };
              chart.Series.Add(series);
            }
          } else if (i == 1) {
            foreach (var mufrChannel in mufrChannels) {
              FastLineSeries series = new FastLineSeries {
                ItemsSource = mufrChannel.VisibleDatas,
                EnableAnimation = true,
                XBindingPath = "TimeStamp",
                YBindingPath = "YValue",
                LegendIcon = ChartLegendIcon.SeriesType,
                YAxis = YAxis
              };
              chart.Series.Add(series);
            }
          }
        }

        var border = RoundedBorderBackground();

        chart.Margin = new Thickness(5, 5, 5, 5);
        border.Child = chart;
      }
      return chart;
    }

    /// <summary>
    /// Light grey background with 3-pixel rounded corners, used as the frame around each histogram.
    /// </summary>
    private Border RoundedBorderBackground() {
      var bc = new BrushConverter();

      var border = new Border() {
        Background = (Brush)bc.ConvertFromString("#eae6e5"),
        CornerRadius = new CornerRadius(3, 3, 3, 3)
      };
      return border;
    }

    /// <summary>
    /// Inserts or replaces, so rebuilding an interval's histograms overwrites its earlier entries.
    /// </summary>
    private void AddToChartDict(SfChart chart, string key) {
      if (!_ChartDictForReports.ContainsKey(key)) {
        _ChartDictForReports.Add(key, chart);
      } else {
        _ChartDictForReports[key] = chart;
      }
    }

    /// <summary>
    /// Does nothing before a file has loaded, when the dictionary is still null, or when the key is
    /// absent.
    /// </summary>
    private void RemoveFromChartDict(string key) {
      if (_ChartDictForReports != null && _ChartDictForReports.ContainsKey(key)) {
        _ChartDictForReports.Remove(key);
      }
    }

    /// <summary>
    /// Records the new time of the dragged vertical line.
    /// </summary>
    private void VerticalLine_TimeSpan_DragCompleted(object sender, AnnotationDragCompletedEventArgs e) {
      _LeftTimeSpan = (TimeSpan)e.NewValue.X1;
    }

    private void VerticalLine2_TimeSpan_DragCompleted(object sender, AnnotationDragCompletedEventArgs e) {
      _RightTimeSpan = (TimeSpan)e.NewValue.X1;
    }
    private void DateTimeAxis_LabelCreated1(object sender, LabelCreatedEventArgs e) {
    }

    private void PrimaryAxis_ActualRangeChanged(object sender, ActualRangeChangedEventArgs e) {
    }
  }
}
