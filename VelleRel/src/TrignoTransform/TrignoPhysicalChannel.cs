/*
 * Describes one physical channel by its index, name and channel type; the setters are protected,
 * so only the constructor or subclasses set the values.
 */
using VelleRel.TrignoTrigger;

namespace VelleRel.TrignoTransform
{
    public class TrignoPhysicalChannel
    {
        public TransformChannelTypes ChannelType { get; protected set; }

        public int ChannelIndex { get; protected set; }

        public string ChannelName { get; protected set; }

        public TrignoPhysicalChannel(int index, string name, TransformChannelTypes type)
        {
            ChannelIndex = index;
            ChannelName = name;
            ChannelType = type;
        }
    }
}
