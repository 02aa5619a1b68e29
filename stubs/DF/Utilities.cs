// Stand-in for the outside HPF file-access SDK: a time counted in samples.
namespace Utilities
{
    public class SampleTime
    {
        internal long Value { get; private set; }

        public SampleTime(long value)
        {
            Value = value;
        }
    }
}
