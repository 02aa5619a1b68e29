// Stand-in for the outside HPF file-access SDK: a read request, filled by HPFFileManager.ReadData.
namespace DF.SignalCache
{
    public class CacheEntry
    {
        /// <summary>
        /// The first sample read and the sample the read stops before, in the channel's own samples.
        /// </summary>
        public Utilities.SampleTime T1 { get; set; }
        public Utilities.SampleTime T2 { get; set; }
        public StorageManagerChannel Channel { get; set; }
        public bool IoPending { get; set; }
        public TimeSpanLoaded DataLoaded { get; set; }
        public float[] Data { get; set; }
    }

    public class TimeSpanLoaded
    {
    }
}
