using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using PdfSharpCore.Drawing;

namespace PDFReportGenerator
{
    public class PDFReport
    {
        /// <summary>
        /// Replaced on every GeneratePDF call.
        /// </summary>
        private PDFTemplate Template;

        /// <summary>
        /// TemplateName is read as a ".json" file relative to the working directory.
        /// </summary>
        public void GeneratePDF(string OutputFilename, string TemplateName = "DefaultReportTemplate", 
            Dictionary<string, List<string>> ImageList = null, Dictionary<string, List<string>> SectionsText = null)
        {
            //Initializing the utility class. Should never be called more than once
            if (!PDFTemplateUtility.Initialized)
            {
                PDFTemplateUtility.Initialize();
            }
            //Ensuring we return the same report if the same name is passed in with and without a file-type specifier
            if (TemplateName.EndsWith(".json"))
            {
                // Strips the five characters of ".json" so that "Report" and "Report.json" load
                // the same file.
                TemplateName = TemplateName.Remove(TemplateName.Length - 5);
            }
            //Loading the template from a local file
            var jsonString = "";
            using (StreamReader reader = new StreamReader(new FileStream(TemplateName + ".json", FileMode.Open, FileAccess.Read), Encoding.UTF8))
            {
                jsonString = reader.ReadToEnd();
            }
            // A template missing Shapes makes the loop below throw, because Shapes is used without
            // a null check.
            Template = JsonConvert.DeserializeObject<PDFTemplate>(jsonString);

            //Prepping document, page, and graphics
            PdfDocument pdfDocument = new PdfDocument();
            // Every generated document gets this fixed title.
            pdfDocument.Info.Title = "Test pdf";
            PdfPage pdfPage = pdfDocument.AddPage();
            XGraphics graph = XGraphics.FromPdfPage(pdfPage);

            //Initialize the default font which is used by the text alignment function
            PDFTemplateUtility.DefaultFont = PDFTemplateUtility.GetFont(Template.DefaultFont);
            //Drawing shapes onto the graph. Should always be called before anything else is drawn
            foreach (List<string> props in Template.Shapes.Values)
            {
                // Each shape list is [type, color name, layout], and all three entries must be
                // present.
                PDFTemplateUtility.DrawShape(props[0], PDFTemplateUtility.GetColor(props[1]), PDFTemplateUtility.GetLayoutPosition(props[2], pdfPage), graph);
            }

            //Drawing images onto the graph. Should always be drawn before text
            if (ImageList != null)
            {
                foreach (KeyValuePair<string, List<string>> image in ImageList)
                {
                    // The dictionary key is the image file path; the list holds template
                    // ImageLayout tags, and an unknown tag throws KeyNotFoundException.
                    XImage imgStore = XImage.FromFile(image.Key);
                    foreach (string location in image.Value)
                    {
                        graph.DrawImage(imgStore, PDFTemplateUtility.GetLayoutPosition(Template.ImageLayout[location], pdfPage));
                    }
                    imgStore.Dispose();
                }
            }

            //Drawing text onto the graph. Should always be drawn last
            if (SectionsText != null)
            {
                foreach (KeyValuePair<string, List<string>> section in SectionsText)
                {
                    foreach (string paragraphLocation in section.Value)
                    {
                        // A ParagraphSections entry is [font, color, alignment, layout]; the
                        // section key is the text itself, so the same text cannot be placed under
                        // two keys.
                        XFont font = PDFTemplateUtility.GetFont(Template.ParagraphSections[paragraphLocation][0]);
                        XBrush color = PDFTemplateUtility.GetColor(Template.ParagraphSections[paragraphLocation][1]);
                        XStringFormat format = PDFTemplateUtility.GetStringFormat(Template.ParagraphSections[paragraphLocation][2]);
                        XRect rect = PDFTemplateUtility.GetLayoutPosition(Template.ParagraphSections[paragraphLocation][3], pdfPage);
                        graph.DrawString(section.Key, font, color, rect, format);
                    }
                }
            }
            
            //Ensuring outputted file ends with .pdf
            if (!OutputFilename.EndsWith(".pdf"))
            {
                // Only a missing ".pdf" suffix is added, so "Report" is saved as "Report.pdf".
                OutputFilename += ".pdf";
            }

            //Saving the output
            pdfDocument.Save(OutputFilename);
        }
        /// <summary>
        /// This method combines the pdfs of multiple reports. Should be the last set of methods called, and it deletes the source pdfs once the aggregate is saved.
        /// Only the aggregate pdf will be retained
        /// </summary>
        /// <param name="outputDocumentName"></param>
        /// <param name="reports"></param>
        public void CombineReports(string outputDocumentName, params string[] reports)
        {
            PdfDocument outputDocument = new PdfDocument();
            foreach (string nextReport in reports)
            {
                // Import mode is required before pages can be added to another document.
                PdfDocument nextDocument = PdfReader.Open(nextReport, PdfDocumentOpenMode.Import);
                int count = nextDocument.PageCount;
                for (int idx = 0; idx < count; idx++)
                {
                    PdfPage page = nextDocument.Pages[idx];
                    outputDocument.AddPage(page);
                }
            }
            outputDocument.Save(outputDocumentName);
            // The sources are deleted only once the combined file is saved.
            foreach (string nextReport in reports)
            {
                File.Delete(nextReport);
            }
        }
    }
}
