/*
 * Holds one plotted point as a pair of double X and Y values.
 */
namespace SummaryApp
{
    public class BarPlotModel
    {
        public double XValue { get; set; }
        public double YValue { get; set; }
    }
}
