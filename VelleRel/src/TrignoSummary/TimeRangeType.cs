/*
 * Chooses whether SummaryModel's first constructor gives points DateTime X values (Absolute) or a
 * seconds offset (Relative).
 */
namespace VelleRel.TrignoSummary
{
    public enum TimeRangeType
    {
        Absolute,Relative

    }


}
