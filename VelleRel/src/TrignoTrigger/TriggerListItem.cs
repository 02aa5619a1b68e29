/*
 * One trigger entry: the input sensor and channel type, the source channel index and the trigger
 * settings that apply to it.
 */
using System;

namespace VelleRel.TrignoTrigger
{
    public class TriggerListItem
    {
        public TransformChannelTypes ? InputChannelType { get; set; }
        public Guid InputSensorID { get; set; } = Guid.Empty;
        public int SourceChannelIndex { get; set; }
        public TrignoTriggerInfo TrignoTriggerInfo { get; set; }
    }
}
