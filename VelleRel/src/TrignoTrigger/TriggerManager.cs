/*
 * Serializable set of trigger templates with an optional summary type; the constructor starts
 * TriggerMap as an empty list.
 */
using System;
using System.Collections.Generic;

namespace VelleRel.TrignoTrigger
{
    [Serializable]
    public class TriggerManager
    {
        public List<TriggerTemplate> TriggerMap;
        public CyclicSummaryType? SummaryType { get; set; }
        public TriggerManager()
        {
            TriggerMap = new List<TriggerTemplate>();
        }

    }
}
