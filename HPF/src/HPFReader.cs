/*
 * Opens an HPF file once and caches each channel's name, sample rate, external gain, unit and last
 * sample index, so later lookups of these skip the file. Data reads and the other metadata go
 * through the wrapped HPFAccess, which keeps the file open from construction until Close. A caller
 * constructs the reader, queries or reads by zero-based channel index, then calls Close.
 */
using System.Linq;

namespace HPF
{
    /// <summary>
    /// Class wrapper intended to ease the use of the HPFAccess object by performing the file open and
    /// read work
    /// </summary>
    public class HPFReader
    {
        /// <summary>
        /// Fixed at construction; every cached array has this length, and GetData uses it as its
        /// index bound.
        /// </summary>
        private readonly int ChannelCount;
        private readonly string[] ChannelNames;
        private readonly double[] SampleRates;
        private readonly double[] ChannelGains;
        /// <summary>
        /// Per-channel end index for GetData: the file's LastAvailableTime times the channel's base
        /// frequency divider, truncated to int. For example, 1000 times 2 gives 2000.
        /// </summary>
        private readonly int[] SampleNumber;
        private readonly string[] ChannelUnits;
        private readonly HPFAccess HPFObject;
        /// <summary>
        /// The file must be opened before GetChannelCount, because the count and all channel info
        /// come from the opened file. A failed open throws out of the constructor, so no reader is
        /// made.
        /// </summary>
        public HPFReader(string inputfile)
        {
            HPFObject = new HPFAccess();
            HPFObject.OpenHPFFile(inputfile);

            ChannelCount = HPFObject.GetChannelCount();

            ChannelNames = new string[ChannelCount];
            SampleRates = new double[ChannelCount];
            ChannelGains = new double[ChannelCount];
            SampleNumber = new int[ChannelCount];
            ChannelUnits = new string[ChannelCount];
            for (int i = 0; i < ChannelCount; i++)
            {
                ChannelNames[i] = HPFObject.GetChannelName(i);
                SampleRates[i] = HPFObject.GetPerChannelSampleRate(i);
                ChannelGains[i] = HPFObject.GetChannelExternalGain(i);
                SampleNumber[i] = HPFObject.GetChannelLastAvailableTime(i);
                ChannelUnits[i] = HPFObject.GetChannelUnit(i);
            }
        }
        /// <summary>
        /// 0 based channel index to get the channel name
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public string GetChannelName(int x)
        {
            return ChannelNames[x];
        }
        /// <summary>
        /// Gets all the channel names. Use for loop 0 to the channel count to use in indexed
        /// statements
        /// </summary>
        /// <returns></returns>
        public string[] GetAllChannelNames()
        {
            // Returns the cached array itself, not a copy, so writes into it change what
            // GetChannelName returns later. The same holds for the other GetAll methods.
            return ChannelNames;
        }
        /// <summary>
        /// Get all the sample rates. Use a for loop from 0 to the channel count
        /// in order to use indexed functions
        /// </summary>
        /// <returns></returns>
        public double[] GetAllSampleRates()
        {
            return SampleRates;
        }

        /// <summary>
        /// Get all gains. Use a for loop from 0 to the channel count in order to use indexed
        /// functions
        /// </summary>
        /// <returns></returns>
        public double[] GetAllGains()
        {
            return ChannelGains;
        }

        public string[] GetAllUnits()
        {
            return ChannelUnits;
        }
        /// <summary>
        /// 0 based channel index to get the data for a channel
        /// </summary>
        /// <param name="chIdx"></param>
        /// <returns></returns>
        public float[] GetData(int chIdx)
        {
            // An out-of-range index yields null here, while indexed getters such as GetChannelName
            // throw IndexOutOfRangeException instead.
            if(chIdx >= ChannelCount || chIdx < 0)
            {
                return null;
            }
            else
            {
                // Reads from the file's first available time to the cached per-channel end index.
                // Each call reads the file again and returns a fresh array copied from the read
                // result.
                return HPFObject.ReadData(chIdx, HPFObject.GetFirstAvailableTime(), SampleNumber[chIdx]);
            }
            
        }

        public void Close()
        {
            // Uses the forced close, which has no catch, so its exceptions reach the caller. Later
            // reads need an open file, and nothing here reopens it.
            HPFObject.ForceCloseHPFFile();
        }

        #region Interface commands
        /// <summary>
        /// Both spellings of each time getter return the same value. Count, unit, sample rate and
        /// external gain come from the cache; every other getter here queries the open file on each
        /// call.
        /// </summary>
        public int GetFirstAvailibleTime()
        {
            return HPFObject.GetFirstAvailableTime();
        }
        public int GetFirstAvailableTime()
        {
            return HPFObject.GetFirstAvailableTime();
        }
        public int GetLastAvailibleTime()
        {
            return HPFObject.GetLastAvailableTime();
        }
        public int GetLastAvailableTime()
        {
            return HPFObject.GetLastAvailableTime();
        }
        public int GetChannelCount()
        {
            return ChannelCount;
        }
        public string GetChannelUnit(int chanIdx)
        {
            return ChannelUnits[chanIdx];
        }
        public double GetPerChannelSampleRate(int chanIdx)
        {
            return SampleRates[chanIdx];
        }
        public double GetRequestedPerChannelSampleRate(int chanIdx)
        {
            return HPFObject.GetRequestedPerChannelSampleRate(chanIdx);
        }
        public double GetChannelExternalGain(int chanIdx)
        {
            return ChannelGains[chanIdx];
        }
        public double GetChannelInternalGain(int chanIdx)
        {
            return HPFObject.GetChannelInternalGain(chanIdx);
        }
        public double GetChannelExternalOffset(int chanIdx)
        {
            return HPFObject.GetChannelExternalOffset(chanIdx);
        }
        public double GetChannelInternalOffset(int chanIdx)
        {
            return HPFObject.GetChannelInternalOffset(chanIdx);
        }
        public int GetChannelPhysicalChannel(int chanIdx)
        {
            return HPFObject.GetChannelPhysicalChannel(chanIdx);
        }
        public int GetChannelSystemChannel(int chanIdx)
        {
            return HPFObject.GetChannelSystemChannel(chanIdx);
        }
        public string GetStartTrigger(int chanIdx)
        {
            return HPFObject.GetStartTrigger(chanIdx);
        }
        public string GetStopTrigger(int chanIdx)
        {
            return HPFObject.GetStopTrigger(chanIdx);
        }
        public long GetRequestedNumberOfSamples(int chanIdx)
        {
            return HPFObject.GetRequestedNumberOfSamples(chanIdx);
        }
        public System.Drawing.Color GetChannelColor(int chanIdx)
        {
            return HPFObject.GetChannelColor(chanIdx);
        }
        public string GetRecordingDate()
        {
            return HPFObject.GetRecordingDate();
        }
        public string GetTestRunName()
        {
            return HPFObject.GetTestRunName();
        }
        public string GetSetRunName()
        {
            return HPFObject.GetSetRunName();
        }
        public string GetRepRunName()
        {
            return HPFObject.GetRepRunName();
        }
        public string GetTestConfigName()
        {
            return HPFObject.GetTestConfigName();
        }
        public string GetSubjectName()
        {
            return HPFObject.GetSubjectName();
        }
        public string GetOperatorName()
        {
            return HPFObject.GetOperatorName();
        }
        public string GetComments()
        {
            return HPFObject.GetComments();
        }
        /// <summary>
        /// Same computation as the cached SampleNumber entry, but recomputed from the file on each
        /// call.
        /// </summary>
        public int GetChannelLastAvailibleTime(int chanIdx)
        {
            return HPFObject.GetChannelLastAvailibleTime(chanIdx);
        }
        public int GetChannelLastAvailableTime(int chanIdx)
        {
            return HPFObject.GetChannelLastAvailableTime(chanIdx);
        }
        #endregion
    }
}
