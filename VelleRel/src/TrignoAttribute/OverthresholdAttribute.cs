/*
 * Marker attribute for fields, with no data. TrignoTriggerType puts it on Overthreshold and
 * ImpactFilterOverthreshold.
 */
using System;

namespace VelleRel.TrignoAttribute
{
    [AttributeUsage(AttributeTargets.Field)]
    public class OverthresholdAttribute : Attribute
    {
        public OverthresholdAttribute()
        {
        }
    }
}
