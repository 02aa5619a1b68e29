/*
 * Serializable trigger and filter kinds, each with a Description label. Only Overthreshold and
 * ImpactFilterOverthreshold carry the Overthreshold marker, and the members have no explicit
 * values.
 */
using VelleRel.TrignoAttribute;
using System;
using System.ComponentModel;

namespace VelleRel.TrignoTrigger
{
    [Serializable]
     public enum TrignoTriggerType
    {
        [Description("Raw")]
        Raw,

        [Overthreshold]
        [Description("Threshold")]
        Overthreshold,

        [Description("ButterworthLPF")]
        ButterworthLPF,

        [Description("Inclination")]
        InclinationFilter,

        [Description("Inclination Threshold")]
        InclinationOverthreshold,

        [Overthreshold]
        [Description("Impact Threshold")]
        ImpactFilterOverthreshold,

        [Description("Impact")]
        ImpactFilter,
    }
}
