/*
 * Builds a template on disk entirely through PDFTemplateEditor, then checks the JSON it wrote: a
 * new shape has three entries (type, colour, layout) and a paragraph section has four (font,
 * colour, alignment, layout), and the section that CreateTemplate writes itself is named
 * "default". The edited file must then load in GeneratePDF and give one page. GetStringBetween
 * must cut the text from the "Shapes" key up to "ParagraphSections" without taking in any
 * paragraph entry.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PDFReportGenerator;
using Xunit;

namespace Program.Tests
{
    public class PDFTemplateEditorTests
    {
        [Fact]
        public void EditedTemplateIsUsedByGeneratePDF()
        {
            using (TempFolder temp = new TempFolder())
            {
                string template = temp.File("edited.json");
                // CreateTemplate writes a template that already holds a "default" paragraph
                // section, and the later edits are made into that file.
                PDFTemplateEditor.CreateTemplate(template);
                PDFTemplateEditor.AddImageLayout(template, "photo", "100,100,Left,Top");
                // Two of each: the first edit meets the section's closing line, the second one the line left by the first.
                PDFTemplateEditor.AddParagraphSection(template, "caption", "Default,10,Bold", "Black", "TopLeft", "200,20,Left,120");
                PDFTemplateEditor.AddParagraphSection(template, "note", "Verdana,9,Italic", "Navy", "BottomCenter", "200,20,CenterX,Bottom");
                PDFTemplateEditor.AddShape(template, "frame", "Ellipse", "Red", "50,50,Right,Bottom");
                PDFTemplateEditor.AddShape(template, "band", "Rectangle", "Gold", "PageWidth,10,0,Top");

                JObject json = JObject.Parse(File.ReadAllText(template));
                Assert.Equal(new[] { "Ellipse", "Red", "50,50,Right,Bottom" }, json["Shapes"]["frame"].ToObject<string[]>());
                // Replacing the entry in the template's own "band" shape must still leave the
                // three fields a shape has.
                Assert.Equal(3, json["Shapes"]["band"].Count());
                Assert.Equal(new[] { "Default,10,Bold", "Black", "TopLeft", "200,20,Left,120" }, json["ParagraphSections"]["caption"].ToObject<string[]>());
                Assert.Equal(4, json["ParagraphSections"]["note"].Count());
                Assert.Equal(4, json["ParagraphSections"]["default"].Count());

                string image = PDFReportTests.WriteImage(temp.File("photo.png"));
                // A list may name several tags: "Caption" fills both the caption section and the
                // note section, and the image fills both photo and default.
                new PDFReport().GeneratePDF(temp.File("edited"), template,
                    new Dictionary<string, List<string>> { { image, new List<string> { "photo", "default" } } },
                    new Dictionary<string, List<string>>
                    {
                        { "Caption", new List<string> { "caption", "note" } },
                        { "Footer", new List<string> { "default" } },
                    });
                Assert.Equal(1, PDFReportTests.PageCount(temp.File("edited.pdf")));

                // The result begins at the first marker and holds only the shape entries, none of
                // the paragraph sections that follow.
                string shapes = PDFTemplateEditor.GetStringBetween(template, "\"Shapes\"", "\"ParagraphSections\"");
                Assert.StartsWith("\"Shapes\"", shapes);
                Assert.Contains("\"frame\"", shapes);
                Assert.Contains("\"band\"", shapes);
                Assert.DoesNotContain("caption", shapes);
            }
        }
    }
}
