using System;
using System.Collections.Generic;
using System.IO;

namespace PDFReportGenerator
{
    public static class PDFTemplateEditor
    {
        public static string SelectedTemplate;
        /// <summary>
        /// These lines are edited one at a time by the Add methods, so each section must stay on
        /// its own line in exactly this form.
        /// </summary>
        public static string[] DefaultTemplateText = new string[] {"{\"DefaultFont\": \"Verdana,20,Regular\",",
            "\"Shapes\": {\"default\": [ \"Line\", \"LightGray\", \"PageWidth,1,0,CenterY\" ]},",
            "\"ParagraphSections\": {\"default\": [ \"Default,8,Regular\", \"SteelBlue\", \"Center\", \"PageWidth,30,CenterX,Bottom-36\" ]},",
            "\"ImageLayout\": {\"default\":\"256,256,CenterX,CenterY\"}}"};
        
        /// <summary>
        /// Creates a new template file based on the default template
        /// </summary>
        /// <param name="templateName"></param>
        public static void CreateTemplate(string templateName)
        {
            // templateName is used as given, with no ".json" added, whereas GeneratePDF always
            // appends ".json".
            File.WriteAllLines(templateName, DefaultTemplateText);
        }
        /// <summary>
        /// This method adds an image location to the template
        /// </summary>
        /// <param name="templateName"></param>
        /// <param name="tag"></param>
        /// <param name="layout"></param>
        public static void AddImageLayout(string templateName, string tag, string layout)
        {
            string[] templateLines = File.ReadAllLines(templateName);
            string[] outputLines = new string[templateLines.Length];
            Array.Copy(templateLines, outputLines, templateLines.Length);
            for (int i = 0; i < templateLines.Length; i++)
            {
                // Only spaces are trimmed, so a line indented with tabs is not recognised.
                var next = templateLines[i].Trim(' ');
                string lineEnd;
                if (next.StartsWith("\"ImageLayout\""))
                {
                    // "}}" marks ImageLayout as the last section, closing both the section and the
                    // file.
                    if (next.EndsWith("}}"))
                    {
                        // For example, "...CenterY\"}}" becomes "...CenterY\"," and the new entry
                        // then restores "\"}}".
                        next = next.Remove(next.Length - 2);
                        next += ",";
                        lineEnd = "\"}}";
                    }
                    else
                    {
                        lineEnd = "\",";
                    }
                    // Inserting "\n" puts the new entry on its own line, and the next edit matches
                    // that line by its ending.
                    next += "\n\"" + tag + "\":\"" + layout + lineEnd;
                    outputLines[i] = next;
                }
            }
            File.WriteAllLines(templateName, outputLines);
        }
        /// <summary>
        /// This method adds a text section to the template
        /// </summary>
        /// <param name="templateName"></param>
        /// <param name="tag"></param>
        /// <param name="properties"></param>
        /// <param name="color"></param>
        /// <param name="alignment"></param>
        /// <param name="layout"></param>
        public static void AddParagraphSection(string templateName, string tag, string properties, string color, string alignment, string layout)
        {
            // The entry is [font, color, alignment, layout], the order GeneratePDF reads.
            AddListEntry(templateName, "\"ParagraphSections\"", tag, properties, color, alignment, layout);
        }
        /// <summary>
        /// This method adds a shape to the template
        /// </summary>
        /// <param name="templateName"></param>
        /// <param name="tag"></param>
        /// <param name="type"></param>
        /// <param name="color"></param>
        /// <param name="layout"></param>
        public static void AddShape(string templateName, string tag, string type, string color, string layout)
        {
            // The entry is [type, color, layout], the order GeneratePDF reads.
            AddListEntry(templateName, "\"Shapes\"", tag, type, color, layout);
        }
        /// <summary>
        /// Inserts "tag": [fields] on the line of a section whose entries are lists
        /// </summary>
        private static void AddListEntry(string templateName, string section, string tag, params string[] fields)
        {
            string[] templateLines = File.ReadAllLines(templateName);
            string[] outputLines = new string[templateLines.Length];
            Array.Copy(templateLines, outputLines, templateLines.Length);
            for (int i = 0; i < templateLines.Length; i++)
            {
                var next = templateLines[i].Trim(' ');
                string lineEnd;
                if (next.StartsWith(section))
                {
                    // "]}," marks the end of the section's line in the default layout.
                    if (next.EndsWith("]},"))
                    {
                        next = next.Remove(next.Length - 2);
                        next += ",";
                        lineEnd = "\"]},";
                    }
                    else
                    {
                        lineEnd = "\"],";
                    }
                    next += "\n\"" + tag + "\":[\"" + string.Join("\", \"", fields) + lineEnd;
                    outputLines[i] = next;
                }
            }
            File.WriteAllLines(templateName, outputLines);
        }

        /// <summary>
        /// Joins lines from the first line that starts with startSection up to, but not including,
        /// the next line that starts with endSection. It returns an empty string when nothing
        /// matches.
        /// </summary>
        public static string GetStringBetween(string templateName, string startSection, string endSection)
        {
            var templateLines = File.ReadAllLines(templateName);
            var toReturn = "";
            for (int i = 0; i < templateLines.Length; i++)
            {
                if (templateLines[i].StartsWith(startSection))
                {
                    // The search starts at i, so a start line that also matches endSection returns
                    // an empty string.
                    for (int j = i; j < templateLines.Length; j++)
                    {
                        if (templateLines[j].StartsWith(endSection))
                        {
                            return toReturn;
                        }
                        else
                        {
                            toReturn += templateLines[j];
                        }
                    }
                    return toReturn;
                }
            }
            return toReturn;
        }
    }
}
