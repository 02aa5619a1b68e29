using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PdfSharpCore.Pdf;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf.IO;

namespace PDFReportGenerator
{
    /// <summary>
    /// Holds shared lookup tables, so Initialize must run before any lookup.
    /// </summary>
    public static class PDFTemplateUtility
    {
        //Static dictionaries for efficent translation of strings into custom types
        public static Dictionary<string, XFontStyle> FontStyles = new Dictionary<string, XFontStyle>();
        public static Dictionary<string, XStringFormat> StringFormats = new Dictionary<string, XStringFormat>();
        public static Dictionary<string, XBrush> Colors = new Dictionary<string, XBrush>();
        /// <summary>
        /// Set by the first GetFont call with an explicit font and by each report to its template's
        /// DefaultFont, and later used as the source for "Default".
        /// </summary>
        public static XFont DefaultFont;

        /// <summary>
        /// Initialize uses Add, so calling it a second time throws on duplicate keys.
        /// </summary>
        internal static bool Initialized = false;

        //LayoutIndex is for indexing individual values within a custom layout string. It can be used for cases where the positioning or sizing of an element which needs to be calculted
        //with values that are only known at runtime. An example of this is fitting variable amounts of text to a single page and dynamically sizing that text.
        public enum LayoutIndex
        {
            w,
            h,
            x,
            y
        }
        //Initialize function. Should only be called once per instance of the application
        public static void Initialize()
        {
            //Initalizing font styles
            FontStyles.Add("Regular", XFontStyle.Regular);
            FontStyles.Add("Bold", XFontStyle.Bold);
            FontStyles.Add("BoldItalic", XFontStyle.BoldItalic);
            FontStyles.Add("Italic", XFontStyle.Italic);
            FontStyles.Add("Underline", XFontStyle.Underline);
            FontStyles.Add("Strikeout", XFontStyle.Strikeout);

            //Initializing string formats
            StringFormats.Add("TopLeft", XStringFormats.TopLeft);
            StringFormats.Add("Center", XStringFormats.Center);
            StringFormats.Add("Default", XStringFormats.Default);
            StringFormats.Add("BottomCenter", XStringFormats.BottomCenter);
            StringFormats.Add("TopCenter", XStringFormats.TopCenter);

            //Initializing colors
            Colors.Add("White", XBrushes.White);
            Colors.Add("WhiteSmoke", XBrushes.WhiteSmoke);
            Colors.Add("DimGray", XBrushes.DimGray);
            Colors.Add("DarkGray", XBrushes.DarkGray);
            Colors.Add("LightGray", XBrushes.LightGray);
            Colors.Add("Gray", XBrushes.Gray);
            Colors.Add("Black", XBrushes.Black);
            Colors.Add("Azure", XBrushes.Azure);
            Colors.Add("AliceBlue", XBrushes.AliceBlue);
            Colors.Add("AntiqueWhite", XBrushes.AntiqueWhite);
            Colors.Add("Red", XBrushes.Red);
            Colors.Add("DarkRed", XBrushes.DarkRed);
            Colors.Add("DarkGreen", XBrushes.DarkGreen);
            Colors.Add("DarkOliveGreen", XBrushes.DarkOliveGreen);
            Colors.Add("Navy", XBrushes.Navy);
            Colors.Add("Olive", XBrushes.Olive);
            Colors.Add("Maroon", XBrushes.Maroon);
            Colors.Add("Lime", XBrushes.Lime);
            Colors.Add("LimeGreen", XBrushes.LimeGreen);
            Colors.Add("LightGreen", XBrushes.LightGreen);
            Colors.Add("LightYellow", XBrushes.LightYellow);
            Colors.Add("Yellow", XBrushes.Yellow);
            Colors.Add("Gold", XBrushes.Gold);
            Colors.Add("SteelBlue", XBrushes.SteelBlue);
            Colors.Add("Teal", XBrushes.Teal);
            Colors.Add("BlanchedAlmond", XBrushes.BlanchedAlmond);

            Initialized = true;
        }
        //Retrieves a custom layout based on the content of the provided string
        public static XRect GetLayoutPosition(string layoutString, PdfPage pdfPage)
        {
            //Split string into a list of its parts
            var sizeArray = layoutString.Split(',');
            //Prepare array to store the translated float values
            double[] translatedValues = new double[sizeArray.Length];
            // Fields are read in order, so the x and y keywords can use the width and height
            // already parsed.
            XRect outRect = new XRect(0, 0, 0, 0);
            for (int i = 0; i < sizeArray.Length; i++)
            {
                //Convert any raw numbers
                try
                {
                    // A plain number is stored directly; any text falls through to expression
                    // evaluation in the catch.
                    translatedValues[i] = double.Parse(sizeArray[i]);
                    switch ((LayoutIndex)i)
                    {
                        case LayoutIndex.w:
                            outRect.Width = translatedValues[i];
                            break;
                        case LayoutIndex.h:
                            outRect.Height = translatedValues[i];
                            break;
                        case LayoutIndex.x:
                            outRect.X = translatedValues[i];
                            break;
                        case LayoutIndex.y:
                            outRect.Y = translatedValues[i];
                            break;
                        // Fields after the fourth are ignored.
                        default:
                            break;
                    }
                }
                //Process key values
                catch
                {
                    switch ((LayoutIndex)i)
                    {
                        case LayoutIndex.w:
                            // A keyword in the width or height field sees zero for fields not yet
                            // parsed, so "Right" in the width field evaluates to the full page
                            // width.
                            outRect.Width = GetKeyedValue(sizeArray[i], pdfPage, outRect);
                            break;
                        case LayoutIndex.h:
                            outRect.Height = GetKeyedValue(sizeArray[i], pdfPage, outRect);
                            break;
                        case LayoutIndex.x:
                            outRect.X = GetKeyedValue(sizeArray[i], pdfPage, outRect);
                            break;
                        case LayoutIndex.y:
                            outRect.Y = GetKeyedValue(sizeArray[i], pdfPage, outRect);
                            break;
                    }
                }
            }
            return outRect;
        }
        //Retrieves a font based on the content of the provided string
        public static XFont GetFont(string fontString)
        {
            // The expected format is "Name,size,Style", for example "Verdana,20,Regular".
            var fontParts = fontString.Split(',');
            if (fontString.Equals("Default"))
            {
                return DefaultFont;
            }
            else
            {
                if(fontParts[0].Equals("Default"))
                {
                    // Requires DefaultFont to be set already; otherwise this dereference fails.
                    fontParts[0] = DefaultFont.Name;
                }
                // The size must be an integer, since "10.5" throws here.
                var toReturn = new XFont(fontParts[0], int.Parse(fontParts[1]), FontStyles[fontParts[2]]);
                if(DefaultFont == null)
                {
                    DefaultFont = toReturn;
                }
                return toReturn;
            }
        }
        //Retrieves a color based on the content of the string. Note those can be registered to the Colors dictionary on runtime if needed
        public static XBrush GetColor(string color)
        {
            // An unknown name throws KeyNotFoundException rather than falling back to a default.
            return Colors[color];
        }
        //Retrievs a string-formatting rule based on the content of the string
        public static XStringFormat GetStringFormat(string format)
        {
            return StringFormats[format];
        }
        //Method for drawing a graphic based on it's type. Draws nothing if the type is unknown
        public static void DrawShape(string shape, XBrush color, XRect layout, XGraphics graphics)
        {
            switch (shape)
            {
                case "Rectangle":
                    graphics.DrawRectangle(color, layout);
                    break;
                case "Ellipse":
                    graphics.DrawEllipse(color, layout);
                    break;
                case "Line":
                    // A line is drawn as a filled rectangle, so its thickness comes from the
                    // layout height.
                    graphics.DrawRectangle(color, layout);
                    break;
                default:
                    break;
            }
        }
        //Method used for figuring out custom layouts. One can call more key-values into this dictionary to expand on these options if needed
        public static double GetKeyedValue(string key, PdfPage page, XRect existingValues)
        {
            Dictionary<string, double> parameters = new Dictionary<string, double>();
            parameters.Add("Left", 0);
            parameters.Add("Right", page.Width - existingValues.Width);
            // For example, on a 612-wide page with width 256: 306 - 128 = 178.
            parameters.Add("CenterX", (page.Width / 2) - (existingValues.Width / 2));
            parameters.Add("Top", 0);
            // For example, with text 30 high on a page 792 high, "Bottom-36" gives 792 - 30 - 36 =
            // 726.
            parameters.Add("Bottom", page.Height - existingValues.Height);
            parameters.Add("CenterY", (page.Height / 2) - (existingValues.Height / 2));
            parameters.Add("PageWidth", page.Width);
            parameters.Add("PageHeight", page.Height);

            return NCalcUtility.EvaluateExpression(key, parameters);
        }
    }
}
