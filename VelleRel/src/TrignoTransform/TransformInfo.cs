/*
 * Describes a transform class by its name and Type, with name-to-Type maps of its constructor
 * values and fields, and lists of its input and output channels. ToString shows only the text
 * after the last dot, e.g. "A.B.Notch" gives "Notch".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelleRel.TrignoTransform
{
    public class TransformInfo
    {
        public string ClassName;
        public Type ClassType;
        public override string ToString()
        {
            return ClassName.Split('.').Last();
        }

        public Dictionary<string, Type> ConstructorValues = new Dictionary<string, Type>();
        public Dictionary<string, Type> Fields = new Dictionary<string, Type>();
        public List<TransformChannelInfo> InputChannels = new List<TransformChannelInfo>();
        public List<TransformChannelInfo> OutputChannels = new List<TransformChannelInfo>();
    }
}
