/*
 * Chart point with an untyped X, a Y value, and High and Low values, all four set by the
 * constructor.
 */
namespace VelleRel.TrignoSummary
{
    public class SummaryDeviationPoint
    {
        public SummaryDeviationPoint(object xVal, double yVal, double high, double low)
        {
            XValue = xVal;
            YValue = yVal;
            High = high;
            Low = low;
        }

        public object XValue { get; set; }
        public double YValue { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
    }
}
