/*
 * Plain record of one transform channel: its index, sample rate, label and output flag.
 */
using System;

namespace VelleRel.TrignoTransform
{
    public class TransformChannelInfo
    {
        public int Index;
        public double SampleRate;
        public string Label;
        public bool Output;
    }
}
