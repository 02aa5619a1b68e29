/*
 * Holds the template JSON that GeneratePDF deserializes: layout, font, color and alignment strings
 * keyed by tag.
 */
using System.Collections.Generic;

namespace PDFReportGenerator
{
    public class PDFTemplate
    {
        public Dictionary<string, string> ImageLayout;
        public string DefaultFont;
        public Dictionary<string, List<string>> ParagraphSections;
        public Dictionary<string, List<string>> Shapes;
    }
}
