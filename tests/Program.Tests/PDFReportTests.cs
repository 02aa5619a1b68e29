/*
 * Tests for PDFReport and PDFTemplateUtility. WriteReport writes a small JSON template with one
 * shape, one paragraph section and one image layout, fills it through GeneratePDF and returns the
 * output name with ".pdf" appended, because GeneratePDF is given the name without an extension.
 * The tests count pages in read-only import mode, check that CombineReports merges its sources and
 * then deletes them, check that each report uses its own template's default font, trace the layout
 * keyword arithmetic, and check the lookup of colour names.
 */
using System.Collections.Generic;
using System.IO;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using PDFReportGenerator;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace Program.Tests
{
    public class PDFReportTests
    {
        /// <summary>
        /// Writes an 8 x 8 PNG of one colour and returns its path, so a caller can use the call
        /// inline as a dictionary key; the other report test classes use it too.
        /// </summary>
        internal static string WriteImage(string path)
        {
            using (Image<Rgba32> image = new Image<Rgba32>(8, 8, new Rgba32(200, 30, 30)))
            {
                image.SaveAsPng(path);
            }
            return path;
        }

        /// <summary>
        /// GeneratePDF takes the image and text dictionaries the same way: each key is an image
        /// file or a text, and its list names the template tags that key fills.
        /// </summary>
        private static string WriteReport(TempFolder temp, string name, string text)
        {
            string template = temp.File("template.json");
            // Each layout string is width, height, x, y; x and y may be page keywords or
            // arithmetic, as LayoutKeywordsUseThePageAndTheSizeBeforeThem traces.
            File.WriteAllText(template, "{\"DefaultFont\": \"Verdana,20,Regular\",\n"
                + "\"Shapes\": {\"band\": [\"Rectangle\", \"Navy\", \"PageWidth,20,0,Top\"]},\n"
                + "\"ParagraphSections\": {\"body\": [\"Default,12,Bold\", \"Black\", \"Center\", \"PageWidth,30,CenterX,Bottom-36\"]},\n"
                + "\"ImageLayout\": {\"picture\": \"100,100,CenterX,CenterY\"}}");
            string output = temp.File(name);
            new PDFReport().GeneratePDF(output, template,
                new Dictionary<string, List<string>> { { WriteImage(temp.File("picture.png")), new List<string> { "picture" } } },
                new Dictionary<string, List<string>> { { text, new List<string> { "body" } } });
            return output + ".pdf";
        }

        internal static int PageCount(string pdf)
        {
            // Import mode is enough to read PageCount, which is the only value these tests need.
            return PdfReader.Open(pdf, PdfDocumentOpenMode.Import).PageCount;
        }

        [Fact]
        public void GeneratePDFDrawsTemplateOnOnePage()
        {
            using (TempFolder temp = new TempFolder())
            {
                string pdf = WriteReport(temp, "report", "Hello");
                Assert.True(File.Exists(pdf));
                Assert.Equal(1, PageCount(pdf));
            }
        }

        [Fact]
        public void CombineReportsKeepsEveryPageAndDeletesSources()
        {
            using (TempFolder temp = new TempFolder())
            {
                string first = WriteReport(temp, "first", "One");
                string second = WriteReport(temp, "second", "Two");
                string combined = temp.File("combined.pdf");

                // The combined file comes first, then the sources in order; one page each gives
                // the two pages checked below.
                new PDFReport().CombineReports(combined, first, second);

                Assert.Equal(2, PageCount(combined));
                Assert.False(File.Exists(first));
                Assert.False(File.Exists(second));

                // A source that cannot be opened loses none of the others.
                string third = WriteReport(temp, "third", "Three");
                // The output is none.pdf, third exists and missing.pdf does not; the call must
                // throw, and third must still be on disk afterwards.
                Assert.ThrowsAny<IOException>(() => new PDFReport().CombineReports(temp.File("none.pdf"), third, temp.File("missing.pdf")));
                Assert.True(File.Exists(third));
            }
        }

        [Fact]
        public void EachReportUsesItsTemplatesDefaultFont()
        {
            using (TempFolder temp = new TempFolder())
            {
                // Whichever font an earlier report left as the default, one of the two would show it.
                string[] families = { "DejaVu Sans", "DejaVu Serif" };
                // Both passes write the same template path and the same report path, so the second
                // pass shows whether a default font set by the first one carried over.
                for (int i = 0; i < 2; i++)
                {
                    string template = temp.File("template.json");
                    File.WriteAllText(template, "{\"DefaultFont\": \"" + families[i] + ",20,Regular\", \"Shapes\": {},\n"
                        + "\"ParagraphSections\": {\"body\": [\"Default\", \"Black\", \"Center\", \"PageWidth,30,CenterX,Bottom-36\"]}}");
                    new PDFReport().GeneratePDF(temp.File("report"), template, null,
                        new Dictionary<string, List<string>> { { "Hello", new List<string> { "body" } } });

                    string pdf = File.ReadAllText(temp.File("report.pdf"));
                    Assert.Contains("/BaseFont /", pdf);
                    // PDF name objects write a space as #20, so "DejaVu Sans" appears in the file
                    // as DejaVu#20Sans.
                    Assert.Contains(families[i].Replace(" ", "#20"), pdf);
                    Assert.DoesNotContain(families[1 - i].Replace(" ", "#20"), pdf);
                }
            }
        }

        [Fact]
        public void LayoutKeywordsUseThePageAndTheSizeBeforeThem()
        {
            PdfPage page = new PdfDocument().AddPage();

            // A 256-wide slot centred on the page: X = page.Width / 2 - 256 / 2, and Y is worked
            // out the same way from the height.
            var centred = PDFTemplateUtility.GetLayoutPosition("256,256,CenterX,CenterY", page);
            Assert.Equal(256, centred.Width);
            Assert.Equal(page.Width / 2 - 128, centred.X);
            Assert.Equal(page.Height / 2 - 128, centred.Y);

            // PageWidth takes the page's own width, so centring leaves X at 0; Bottom-36 sets Y =
            // page.Height - 30 - 36, which places the slot's lower edge 36 points above the bottom
            // of the page.
            var footer = PDFTemplateUtility.GetLayoutPosition("PageWidth,30,CenterX,Bottom-36", page);
            Assert.Equal(page.Width.Point, footer.Width);
            Assert.Equal(0, footer.X);
            Assert.Equal(page.Height - 30 - 36, footer.Y);

            // The y entry is evaluated as arithmetic, so 10*12 gives 120.
            Assert.Equal(120, PDFTemplateUtility.GetLayoutPosition("100,20,Left,10*12", page).Y);
        }

        [Fact]
        public void UnknownColourNameThrows()
        {
            // A colour name that is not in the lookup throws KeyNotFoundException and does not
            // fall back to any colour.
            Assert.Throws<KeyNotFoundException>(() => PDFTemplateUtility.GetColor("NoSuchColour"));
        }
    }
}
