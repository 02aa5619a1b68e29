/*
 * Trigger settings for one sensor channel: the channel and trigger types, the index, the
 * threshold, and a minimum window that defaults to 0.5.
 */
using System;

namespace VelleRel.TrignoTrigger
{
    public class TrignoTriggerInfo
    {
        public Guid TriggerSensorID { get; set; } = Guid.Empty;
        public TransformChannelTypes? TriggerChannelType { get; set; }
        public TrignoTriggerType? TriggerType { get; set; }
        public int TriggerIndex { get; set; }
        public float Threshold { get; set; }
        public float MinWindowInSec { get; set; } = 0.5f;



    }
}
