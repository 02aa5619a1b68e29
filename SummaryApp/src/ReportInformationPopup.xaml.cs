/*
 * Collects the operator, subject, muscle and report names from text boxes. On save, each non-empty
 * entry gets a label prefix and empty ones stay empty. Then SaveReportEventHandler is raised, so
 * the listener reads the strinput_ properties. Both events are invoked without a null check, so
 * each needs a subscriber before its button is clicked.
 */
using System.Windows;
using System.Windows.Controls;


namespace SummaryApp
{
    public partial class ReportInformationPopup : UserControl
    {
        public event RoutedEventHandler SaveReportEventHandler;
        public event RoutedEventHandler CloseReportEventHandler;

        public string strinput_OperatorName { get; set; }
        public string strinput_SubjectName { get; set;}
        public string strinput_MuscleName { get; set; }
        public string strinput_ReportName { get; set; }
        public ReportInformationPopup()
        {
            InitializeComponent();
        }
        public void clk_SaveReport(object sender, RoutedEventArgs e)
        {
            strinput_OperatorName = tbox_OperatorName.Text == "" ? "" : "Operator: "+ tbox_OperatorName.Text;
            strinput_SubjectName = tbox_SubjectName.Text == "" ? "" : "Subject: " +  tbox_SubjectName.Text;
            strinput_MuscleName = tbox_MuscleName.Text == "" ? "" : "Muscle: " + tbox_MuscleName.Text;
            // The report name keeps no prefix, so an empty box yields an empty name.
            strinput_ReportName = tbox_ReportName.Text;
            SaveReportEventHandler(sender,e);
        }
        public void clk_CloseReport(object sender, RoutedEventArgs e)
        {
            CloseReportEventHandler(sender, e);
        }
    }
}
