/*
 * Serializable pairing of a source channel with a trigger channel, by index and channel type, with
 * an optional trigger type; null means a type is not set.
 */
using System;

namespace VelleRel.TrignoTrigger
{
    [Serializable]
    public class TriggerTemplate
    {
        public int SourceIndex { get; set; }
        public int TriggerIndex { get; set; }
        public TrignoTriggerType? TriggerType { get; set; }
        public TransformChannelTypes? SourceChannelType { get; set; }
        public TransformChannelTypes? TriggerChannelType { get; set; }
       
    }
}
