/*
 * Holds one chart point: an untyped X, a Y value, and its High and Low bounds.
 */
namespace SummaryApp
{
    public class StandardDeviationData
    {
        public object XValue { get; set; }
        public double YValue { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
    }
}
