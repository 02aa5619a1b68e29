/*
 * Fills a PDF template with text and images through PDFReport, then opens the result with the
 * system's default handler for that file. The text is passed as a map from each string to the tags
 * where it appears, so equal strings share one entry that lists several tags.
 */
using System.Diagnostics;
using System.Collections.Generic;
using PDFReportGenerator;

namespace SummaryApp
{
    public static class SportsPerformancePDF
    {
        public static void GeneratePDF(string OutputFileName, string PageTitle, string OperatorName, string SubjectName, string MuscleName,string FileName, Dictionary<string, List<string>> Images)
        {
            // Reading this property may first create the folder and run the copy script.
            string copyLocation = FileUtility.PDF_DOCUMENTS_FOLDER;
            var textContentMap = new Dictionary<string, List<string>>
            {
                {PageTitle, new List<string>{ "title" } },
                {"1/1", new List<string>{ "page_number" } }
            };
            AddReportText(OperatorName, "operator", ref textContentMap);
            AddReportText(SubjectName, "subject", ref textContentMap);
            AddReportText(MuscleName, "muscle", ref textContentMap);
            AddReportText(FileName, "filename", ref textContentMap);
            PDFReport generator = new PDFReport();
            generator.GeneratePDF(OutputFileName, copyLocation + "SportsPerformance/SportsPerformanceTemplate.json", Images, textContentMap);
            Process.Start(OutputFileName);
        }

        private static void AddReportText(string text, string tag, ref Dictionary<string, List<string>> reportText)
        {
            if (text == null) text = "";
            // If both operator and subject are empty, key "" maps to ["operator", "subject"]. A
            // text equal to the title or "1/1" joins that entry instead of replacing it.
            if (reportText.ContainsKey(text))
            {
                reportText[text].Add(tag);
            }
            else
            {
                reportText.Add(text, new List<string> { tag });
            }
        }
    }
}
