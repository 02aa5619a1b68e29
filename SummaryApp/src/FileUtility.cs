/*
 * Finds the report folder under the user's Documents folder and a PDF generator folder beneath it,
 * creating each on first use. Each path is cached in a static field, so the disk is checked only
 * once per process. GenereateReportFolder builds on the report folder to create a new numbered
 * report folder with an images subfolder. ApplicationMessageFilter returns zero and leaves handled
 * untouched.
 */
using System;
using System.Diagnostics;
using System.IO;
using SummaryApp.Utility;


namespace SummaryApp
{
    public static class FileUtility
    {
        static string pDocumentsFolder;
        public static string USER_DOCUMENTS_FOLDER
        {
            get
            {
                if (pDocumentsFolder == null)
                {
                    string myDocumentsPath = Environment.ExpandEnvironmentVariables("%userprofile%");
                    // Both folder paths end in a slash, so callers append file and folder names
                    // directly.
                    string dataFolder = Path.Combine(myDocumentsPath, "Documents/") + "NeuromapReports/";

                    if (!Directory.Exists(dataFolder))
                    {
                        Directory.CreateDirectory(dataFolder);
                    }

                    pDocumentsFolder = dataFolder;
                }

                return pDocumentsFolder;
            }
        }
        static string pPDFDocumentsFolder;
        public static string PDF_DOCUMENTS_FOLDER
        {
            get
            {
                if (pPDFDocumentsFolder == null)
                {
                    string dataFolder = USER_DOCUMENTS_FOLDER + "PDFGenerators/";

                    if (!Directory.Exists(dataFolder))
                    {
                        Directory.CreateDirectory(dataFolder);
                        // The batch script runs only when the PDF folder is first created, and the
                        // getter blocks until it exits. Its relative name resolves against the
                        // current working directory.
                        using (var proc = Process.Start("copy-files.bat"))
                        {
                           proc.WaitForExit();
                        }

                    }

                    pPDFDocumentsFolder = dataFolder;
                }

                return pPDFDocumentsFolder;
            }
        }

        public static IntPtr ApplicationMessageFilter(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }

        public static string GenereateReportFolder(string baseReportName)
        {
            int reportNumber = 1;
            string reportPathBase = FileUtility.USER_DOCUMENTS_FOLDER + baseReportName;

            // Probes upward from 1 for a free name. If the _1 and _2 folders for today exist, _3
            // is created.
            while (Directory.Exists(ReportFolderName(reportPathBase, reportNumber)))
            {
                reportNumber += 1;

            }

            
            string reportPath = ReportFolderName(reportPathBase, reportNumber);
            try
            {
                Directory.CreateDirectory(reportPath);
                Directory.CreateDirectory(reportPath + "/images");
            }
            catch
            {
                // Any creation failure shows a message and returns null, so callers must check for
                // null.
                HelpBox.NoFolderCreation();
                return(null);
            }

            return reportPath;
        }

        static string ReportFolderName(string baseReportName, int reportNumber)
        {
            // The date part is the year, then the two-digit day, then the month with no leading
            // zero. The counter starts again at 1 whenever that string changes.
            return baseReportName + "_" + DateTime.Now.ToString("yyyy.dd.M") + "_" + reportNumber;
        }
    }
}
