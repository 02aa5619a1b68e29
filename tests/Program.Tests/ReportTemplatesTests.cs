/*
 * Checks the report templates that ship in the PDFGenerators folder next to the test binaries.
 * AssertPlaces generates a page that fills every image tag and text tag a report page uses, then
 * reads the template's JSON again and lays each of those slots out on a letter page. Every slot
 * must lie within the page and no two may overlap. One test covers the shipped files as they are.
 * The other adds the motor-unit image slots to a copy of the header template, as the clinical
 * report does, and runs the same checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PDFReportGenerator;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The report templates the program ships, with every tag its report pages place.
    /// </summary>
    public class ReportTemplatesTests
    {
        /// <summary>
        /// Template files are found relative to AppContext.BaseDirectory, so they must be copied to
        /// the test output folder.
        /// </summary>
        private static string Template(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "PDFGenerators", name);
        }

        /// <summary>
        /// Generates the page with one image under every image tag and a text under every text tag,
        /// then checks that the laid-out slots stay apart and on a letter page.
        /// </summary>
        private static void AssertPlaces(TempFolder temp, string template, string[] images, string[] texts)
        {
            // One image fills every image tag. A second image with an empty tag list is passed as
            // well, so GeneratePDF also meets an entry that places nothing.
            string image = PDFReportTests.WriteImage(temp.File("image.png"));
            new PDFReport().GeneratePDF(temp.File("page"), template,
                new Dictionary<string, List<string>> { { image, images.ToList() }, { PDFReportTests.WriteImage(temp.File("placeholder.png")), new List<string>() } },
                texts.ToDictionary(t => "Text of " + t, t => new List<string> { t }));
            Assert.Equal(1, PDFReportTests.PageCount(temp.File("page.pdf")));

            // The layouts are read from the JSON itself and measured against a letter page,
            // whatever page size GeneratePDF used.
            PDFTemplate parsed = JsonConvert.DeserializeObject<PDFTemplate>(File.ReadAllText(template));
            PdfPage letter = new PdfDocument().AddPage();
            letter.Size = PageSize.Letter;
            // A paragraph section's layout is its fourth entry, after font, colour and alignment;
            // an image layout is the value itself.
            List<XRect> slots = images.Select(t => parsed.ImageLayout[t]).Concat(texts.Select(t => parsed.ParagraphSections[t][3]))
                .Select(layout => PDFTemplateUtility.GetLayoutPosition(layout, letter)).ToList();
            Assert.All(slots, r => Assert.True(r.X >= 0 && r.Y >= 0 && r.Right <= letter.Width && r.Bottom <= letter.Height, r.ToString()));
            for (int i = 0; i < slots.Count; i++)
            {
                for (int j = i + 1; j < slots.Count; j++)
                {
                    // The test uses strict inequalities, so slots that only share an edge do not
                    // count as overlapping.
                    bool overlap = Math.Min(slots[i].Right, slots[j].Right) > Math.Max(slots[i].Left, slots[j].Left)
                        && Math.Min(slots[i].Bottom, slots[j].Bottom) > Math.Max(slots[i].Top, slots[j].Top);
                    Assert.False(overlap, slots[i] + " / " + slots[j]);
                }
            }
        }

        /// <summary>
        /// These are the text tags that both header-style pages place.
        /// </summary>
        private static readonly string[] HeaderTexts = { "title", "page_number", "operator", "subject", "muscle", "filename" };

        [Fact]
        public void ShippedTemplatesPlaceEveryTag()
        {
            using (TempFolder temp = new TempFolder())
            {
                AssertPlaces(temp, Template("ClinicalAssessment/ClinicalAssessmentTemplateHeader.json"), new[] { "logo", "header_mufrplot", "header_rawplot" }, HeaderTexts);
                AssertPlaces(temp, Template("ClinicalAssessment/ClinicalAssessmentTemplate.json"),
                    new[] { "logo", "subplot_left0", "subplot_left1", "subplot_left2", "subplot_right0", "subplot_right1", "subplot_right2" }, new[] { "title", "page_number" });
                AssertPlaces(temp, Template("SportsPerformance/SportsPerformanceTemplate.json"), new[] { "logo", "mainplot", "subplot_left", "subplot_right" }, HeaderTexts);
            }
        }

        [Fact]
        public void HeaderTemplateTakesTheMotorUnitSlots()
        {
            using (TempFolder temp = new TempFolder())
            {
                string header = temp.File("header.json");
                File.Copy(Template("ClinicalAssessment/ClinicalAssessmentTemplateHeader.json"), header);
                // As the clinical report's header page adds them for four motor units: a 4 x 4 grid
                // of 40-point slots, centred under the plots.
                for (int i = 0; i < 4; i++)
                {
                    // i / 4 is 0 for all four slots, so they form one row: slot 0 gets
                    // "40,40,CenterX - 80 + 0,Top + 110 + 522 + 0" and slot 3 gets "CenterX - 80 +
                    // 120".
                    PDFTemplateEditor.AddImageLayout(header, "muap" + i, "40,40,CenterX - 80 + " + 40 * (i % 4) + ",Top + 110 + 522 + " + 40 * (i / 4));
                }

                AssertPlaces(temp, header, new[] { "logo", "header_mufrplot", "header_rawplot", "muap0", "muap1", "muap2", "muap3" }, HeaderTexts);
            }
        }
    }
}
