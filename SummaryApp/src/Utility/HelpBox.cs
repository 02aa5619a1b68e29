/*
 * Shows fixed user-facing notices, each a modal MessageBox with the same caption. Each call blocks
 * its caller until the user dismisses the box, and the result of the dialog is discarded, so these
 * only inform and never ask the user for a choice.
 */
using System.Windows;

namespace SummaryApp.Utility
{
    public static class HelpBox
    {
        /// <summary>
        /// Used as the caption of every message in this class; it is not readonly, so a change here
        /// affects every box shown later.
        /// </summary>
        private static string BoxTitle = "NeuroMap Help";

        public static void NoFileLoaded()
        {
            MessageBox.Show("You must first load a file.", BoxTitle);
        }

        public static void NoIntervalsSelected()
        {
            MessageBox.Show("Please select an interval before continuing.", BoxTitle);
        }

        public static void InvalidFile()
        {
            MessageBox.Show("The file you selected is corrupt or invalid.", BoxTitle);
        }

        public static void NoWorkspace()
        {
            MessageBox.Show("You must first load a Workspace.", BoxTitle);
        }

        public static void NoSoftware()
        {
            MessageBox.Show("The software could not be located. Ensure it is installed.", BoxTitle);
        }

        public static void NoAdminPrivelages()
        {
            // Only shows the warning text; it does not check privileges itself, so callers decide
            // when it applies.
            MessageBox.Show("You have not started NeuroMap: Reports as an Administrator. You may experience issues opening files and generating PDFs.", BoxTitle);
        }

        public static void FailedToOpenPDF()
        {
            MessageBox.Show("Could not open PDF.", BoxTitle);
        }

        public static void FailedToCreatePDF()
        {
            // Shows the suggested retry steps; taking any of them is left to the user.
            MessageBox.Show("PDF generation failed. Please wait a moment and try again. If this issue persists, add an interval and delete it, then try again.", BoxTitle);
        }

        public static void NoFolderCreation()
        {
            MessageBox.Show("Could not create a folder. Please ensure Administrator privileges have been granted to this software.", BoxTitle);
        }

        public static void NoDataInInterval()
        {
            MessageBox.Show("Data could not be found in this interval. If this interval was saved it is recommended you delete it.", BoxTitle);
        }
    }
}
