/*
 * Holds one plotted point as float X and Y values.
 */
namespace SummaryApp
{
    public class GenericPlotModel
    {
        public GenericPlotModel() { }
        public float XValue { get; set; }
        public float YValue { get; set; }
    }
}
