/*
 * Builds a multi-page clinical assessment PDF. The first page comes from a copied JSON template
 * with a grid of image slots, one per motor unit. Each entry of general images then becomes one
 * more page. Every page is rendered to a temporary PDF, and the pages are merged into the target
 * file, which is then opened. GeneratePDF picks the grid size from the motor unit count and writes
 * it into shared static fields that CreateThreeboxHeaderPage reads, so those fields must be set
 * before the header page is built. Images and text reach the renderer as dictionaries mapping a
 * value to the template tags it fills.
 */
using VelleRel;
using System.Collections.Generic;
using PDFReportGenerator;
using System.Diagnostics;
using System.IO;
using System;
using System.Windows;
using System.Linq;
using SummaryApp.Utility;

namespace SummaryApp
{
    public static class ClinicalAssessmentPDF
    {        
        private static string pClinicalAssessmentDocumentsLocation;
        /// <summary>
        /// Resolves the user documents folder lazily and caches it after success. A missing folder
        /// is created and seeded with the header template. If that copy throws, a message is shown
        /// and null is returned uncached, so a later access finds the folder already there and
        /// caches it without copying.
        /// </summary>
        private static string ClinicalAssessmentDocumentsLocation
        {
            get
            {
                if (pClinicalAssessmentDocumentsLocation == null)
                {
                    string userDocumentsLocation = FileUtility.USER_DOCUMENTS_FOLDER;

                    if (!Directory.Exists(userDocumentsLocation))
                    {
                        Directory.CreateDirectory(userDocumentsLocation);
                        try
                        {
                            File.Copy(FileUtility.PDF_DOCUMENTS_FOLDER + "ClinicalAssessment/ClinicalAssessmentTemplateHeader.json", userDocumentsLocation + "ClinicalAssessmentTemplateHeader.json");
                        }
                        catch (Exception e)
                        {
                            Console.Write(e.Message);                            
                            HelpBox.NoFolderCreation();
                            return null;
                        };
                    };

                    pClinicalAssessmentDocumentsLocation = userDocumentsLocation;
                };
                return pClinicalAssessmentDocumentsLocation;
            }
        }
   
        public static readonly int IntervalsPerPage = 3;
        /// <summary>
        /// Every GeneratePDF call overwrites the row and column counts, so these starting values
        /// only matter before the first call.
        /// </summary>
        public static int MUAPMatrixImagesPerColumn = 4;
        public static int MUAPMatrixImagesPerRow = 4;

        public static int MUAPMatrixImageWidth = 40;
        public static int MUAPMatrixImageHeight = 40;

        /// <summary>
        /// Layout expression prefixes to which each slot's pixel offset is appended; GeneratePDF
        /// replaces both before the header page is built.
        /// </summary>
        public static string MUAPMatrixPositionStringX = "CenterX - 4 * 40 +";        
        public static string MUAPMatrixPositionStringY = "Bottom - 4 * 40 +";
        public static void GeneratePDF(string fileName, string PageTitle,
              string OperatorName, string PatientName, string MuscleName,
              string TELLEMEXFileName, int MotorUnitCount,
              Dictionary<string, List<string>> HeaderPageImages,
              List<Dictionary<string, List<string>>> GeneralPageImages)
        {
            PDFReport report = new PDFReport();
            List<string> tempPDFFiles = new List<string>();
            int NumPages = 1 + GeneralPageImages.Count;


            // Picks a square grid big enough for the count: for example, 20 units is above 18, so
            // an 8x8 grid with 64 slots is used, and anything above 30 gets 12x12.
            if (MotorUnitCount > 30)
            {
                MUAPMatrixImagesPerRow = 12;
                MUAPMatrixImagesPerColumn = 12;
            }
            else if (MotorUnitCount > 24)
            {
                MUAPMatrixImagesPerRow = 10;
                MUAPMatrixImagesPerColumn = 10;
            }
            else if (MotorUnitCount > 18)
            {
                MUAPMatrixImagesPerRow = 8;
                MUAPMatrixImagesPerColumn = 8;
            }
            else if (MotorUnitCount > 12)
            {
                MUAPMatrixImagesPerRow = 6;
                MUAPMatrixImagesPerColumn = 6;
            }
            else
            {                
                MUAPMatrixImagesPerRow = 4;
                MUAPMatrixImagesPerColumn = 4;
            };
            // Half the grid width, used to centre the grid horizontally: 8 columns x 40 px / 2 =
            // 160, giving the prefix "CenterX - 160 + ".
            int MUAPMatrixWidth = MUAPMatrixImagesPerRow * MUAPMatrixImageWidth / 2;
            MUAPMatrixPositionStringX = "CenterX - " + MUAPMatrixWidth + " + ";

            MUAPMatrixPositionStringY = "Top + 110 + 522 + ";

            // The header is page 1, so general pages are numbered from 2 and NumPages counts both
            // kinds.
            tempPDFFiles.Add(CreateThreeboxHeaderPage(PageTitle, NumPages, OperatorName, PatientName, MuscleName, TELLEMEXFileName, MotorUnitCount, HeaderPageImages));

            // Iterate through pages                        
            for (int i = 0; i < GeneralPageImages.Count; i++)
            {                
                tempPDFFiles.Add(CreateThreeboxGeneralPage(PageTitle, i + 2, NumPages, GeneralPageImages[i]));
            };

            // combine pages
            report.CombineReports(fileName, tempPDFFiles.ToArray());

            try
            {
                // Opens the merged file with its associated application; any failure shows a
                // privileges message and ends the method.
                Process.Start(fileName);
            }
            catch
            {
                HelpBox.NoAdminPrivelages();
                return;
            };
        }

        // MUAPTags is a list of tags for what MUAP images should be placed where on a page.
        // For example, the MUAP placeholder tag will get NMUAPImagesX x NMUAPImagesY MUAP images        
        public static List<string> GetMUAPImageTags(int MotorUnitCount)
        {
            List<string> MUAPImageTags = new List<string>();            
            for (int i = 0; i < MotorUnitCount; i++)
            {
                MUAPImageTags.Add("muap" + i);                
            };
            return MUAPImageTags;
        }




        //tmplt 2: header page
        public static string CreateThreeboxHeaderPage(string PageTitle, int PageCount,
              string OperatorName, string PatientName, string MuscleName,
              string TELLEMEXFileName, int MotorUnitCount,
              Dictionary<string, List<string>> HeaderPageImages)
        {
            // Both temporary files sit in the cached documents folder and are rewritten on each
            // call.
            string outputPath = ClinicalAssessmentDocumentsLocation + "tmpTemplateHeader.pdf";
            
            string tmpJsonLocation = ClinicalAssessmentDocumentsLocation + "tmpTemplateHeader_json.json";

            // The old copy is removed first because File.Copy without overwrite fails when the
            // target exists.
            if (File.Exists(tmpJsonLocation))
            {
                File.Delete(tmpJsonLocation);                
            };
            
            File.Copy(FileUtility.PDF_DOCUMENTS_FOLDER + "ClinicalAssessment/ClinicalAssessmentTemplateHeader.json", tmpJsonLocation);            

            // adding MUAP tags in
            // note that when creating, the origin will be in the upper left corner
            for (int i = 0; i < MotorUnitCount; i++)
            {
                // Slot i sits in column i mod count and row i div count, in 40 px steps. With an
                // 8x8 grid, unit 9 lands at (40, 40), and its layout string becomes "40,40,CenterX
                // - 160 + 40,Top + 110 + 522 + 40" (width, height, x, y).
                int muapX        = MUAPMatrixImageWidth*(i % MUAPMatrixImagesPerColumn);
                int muapY        = MUAPMatrixImageHeight*(i / MUAPMatrixImagesPerRow);
                int muapWidth    = MUAPMatrixImageWidth;
                int muapHeight   = MUAPMatrixImageHeight;                
                string posString = muapWidth + "," + muapHeight + "," + MUAPMatrixPositionStringX + muapX + "," + MUAPMatrixPositionStringY + muapY;              
                // Registers a tag named muap plus the index in the copied template, matching the
                // names GetMUAPImageTags produces.
                PDFTemplateEditor.AddImageLayout(tmpJsonLocation, "muap" + i, posString);                
            };

            // Modifies the caller's dictionary in place, adding the placeholder graphic with an
            // empty tag list; Dictionary.Add throws if that key is already present.
            HeaderPageImages.Add(PDFConstants.MUAPPlaceholder, new List<string>());

            // Keys are the strings to print and values are the tags they fill; the page number
            // reads "1/N".
            Dictionary<string, List<string>> headerPageText = new Dictionary<string, List<string>>()
            {
                {PageTitle, new List<string>(){"title"}
                },
                {"1/" + PageCount, new List<string>(){"page_number"}
                }
            };

            AddReportText(OperatorName,     "operator",     ref headerPageText);
            AddReportText(PatientName,      "subject",      ref headerPageText);
            AddReportText(MuscleName,       "muscle",       ref headerPageText);
            AddReportText(TELLEMEXFileName,     "filename",     ref headerPageText);

            PDFReport report = new PDFReport();
            report.GeneratePDF(outputPath, tmpJsonLocation, HeaderPageImages, headerPageText);
            
            return outputPath;
        }

        /// <summary>
        /// Keys are the printed text, so fields with equal values share one entry. For example, an
        /// empty operator and an empty subject both add their tags under "" instead of colliding. A
        /// null value is stored as an empty string.
        /// </summary>
        private static void AddReportText(string text, string tag, ref Dictionary<string, List<string>> reportText){
            if (text == null)
                text = "";
            if (reportText.ContainsKey(text))
                reportText[text].Add(tag);
            else
                reportText.Add(text, new List<string>(){tag});
        }

        public static string CreateThreeboxGeneralPage(string PageTitle, int PageNumber, int PageCount, Dictionary<string, List<string>> GeneralPageImages)
        {
            // Each page number gets its own file name, so pages of one report do not overwrite
            // each other.
            string outputPath = FileUtility.USER_DOCUMENTS_FOLDER + "tmpTemplatePage_" + PageNumber + ".pdf";

            Dictionary<string, List<string>> reportText = new Dictionary<string, List<string>>()
            {
                {PageTitle, new List<string>(){"title"}
                },
                {PageNumber + "/" + PageCount, new List<string>(){"page_number"}
                }
            };

            PDFReport report = new PDFReport();
            // Renders from the shared general template as is, with no per-unit tags added.
            report.GeneratePDF(outputPath, FileUtility.PDF_DOCUMENTS_FOLDER + "ClinicalAssessment/ClinicalAssessmentTemplate", GeneralPageImages, reportText);
            
            return outputPath;
        }        
    }

}
