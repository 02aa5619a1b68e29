/*
 * Serializable choice between two kinds of cyclic summary, OnOffCycle and OnSetCycle.
 */
using System;

namespace VelleRel.TrignoTrigger
{
    [Serializable]
    public enum CyclicSummaryType
    {
        OnOffCycle,
        OnSetCycle
    }
}
