/*
 * Supplies colors for the app's UI: a fixed palette of named WPF colors, built once when an
 * instance is created, and fully random opaque colors on demand. The constructor creates the
 * random source and then fills KnownColors. The palette and the random colors are independent:
 * GenerateRandomColor never reads KnownColors. Callers can read and change the palette's contents,
 * but only this class can swap in a new list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace SummaryApp.Helper_Classes
{
    public class ColorGenerator
    {
        /// <summary>
        /// Set once by the constructor through CreateListOfKnownColors; the private setter stops
        /// callers replacing the list, but the list itself stays mutable.
        /// </summary>
        public List<Color> KnownColors { get; private set; }
        /// <summary>
        /// Created once per instance so successive GenerateRandomColor calls draw from one
        /// sequence.
        /// </summary>
        private Random random;

        public ColorGenerator()
        {
            random = new Random();
            CreateListOfKnownColors();
        }

        public Color GenerateRandomColor()
        {
            // Next's upper bound is exclusive, so each channel falls in 0–255 and the byte casts
            // never truncate; FromRgb leaves alpha at 255, so results are always fully opaque.
            return Color.FromRgb((byte)random.Next(0, 256), (byte)random.Next(0, 256), (byte)random.Next(0, 256));
        }

        private void CreateListOfKnownColors()
        {
            // This local shadows the property of the same name, so the list is only visible to
            // callers after the assignment to this.KnownColors below; Aqua and Cyan, and Fuchsia
            // and Magenta, have equal color values in WPF, so those colors appear twice.
            List<Color> KnownColors = new List<Color>
            {
                Colors.Lime,
                Colors.Coral,
                Colors.Cyan,
                Colors.SkyBlue,
                Colors.MediumSpringGreen,
                Colors.LightGoldenrodYellow,
                Colors.CadetBlue,
                Colors.Salmon,
                Colors.Crimson,
                Colors.PapayaWhip,
                Colors.Gold,
                Colors.MediumPurple,
                Colors.SeaGreen,
                Colors.Turquoise,
                Colors.Chartreuse,
                Colors.MediumAquamarine,
                Colors.MediumSeaGreen,
                Colors.LawnGreen,
                Colors.NavajoWhite,
                Colors.LightSkyBlue,
                Colors.Peru,
                Colors.RoyalBlue,
                Colors.Violet,
                Colors.Chocolate,
                Colors.MediumTurquoise,
                Colors.Wheat,
                Colors.OrangeRed,
                Colors.Silver,
                Colors.PowderBlue,
                Colors.LightSeaGreen,
                Colors.LightYellow,
                Colors.Magenta,
                Colors.DarkTurquoise,
                Colors.GreenYellow,
                Colors.Aquamarine,
                Colors.Aqua,
                Colors.PaleTurquoise,
                Colors.SandyBrown,
                Colors.HotPink,
                Colors.LightBlue,
                Colors.MediumSlateBlue,
                Colors.Goldenrod,
                Colors.LightCyan,
                Colors.LightPink,
                Colors.DodgerBlue,
                Colors.PaleVioletRed,
                Colors.Cornsilk,
                Colors.PaleGoldenrod,
                Colors.Orange,
                Colors.LightCoral,
                Colors.DarkSalmon,
                Colors.SpringGreen,
                Colors.Pink,
                Colors.Fuchsia,
                Colors.LightSalmon,
                Colors.MediumOrchid,
                Colors.PeachPuff,
                Colors.YellowGreen,
                Colors.DeepPink,
                Colors.Tomato,
                Colors.LimeGreen,
                Colors.Yellow,
                Colors.DeepSkyBlue,
                Colors.Orchid,
                Colors.DarkOrange,
                Colors.CornflowerBlue,
                Colors.Blue,
                Colors.Plum,
                Colors.BurlyWood,
            };

            // The this qualifier is needed to reach the property instead of the local list built
            // above.
            this.KnownColors = KnownColors;

        }
    }
}
