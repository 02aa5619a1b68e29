using System;
using System.Linq;
using System.Drawing;
using System.Runtime.ExceptionServices;

namespace HPF
{
    /// <summary>
    /// Thin wrapper over the file manager. OpenHPFFile must be called before any other member,
    /// since until then mStmBlock and mHpfManager are null.
    /// </summary>
    public class HPFAccess
    {
        private DF.DFStorageManager mStmBlock;
        private DF.HPFInterface.HPFFileManager mHpfManager;

        public HPFAccess()
        {
        }

        public void OpenHPFFile(string fileName)
        {
            this.mStmBlock = new DF.DFStorageManager();
            // The file manager is built over the storage manager made on the line before. ReadData
            // later builds its channel data source from the same pair, so both must come from this
            // one open.
            this.mHpfManager = new DF.HPFInterface.HPFFileManager(this.mStmBlock, Base.EMMFileType.HPF);
            // The file name is assigned before OpenFileForRead, which opens the file named here.
            this.mHpfManager.DSN = fileName;
            this.mHpfManager.OpenFileForRead();
        }

        #region Generic access methods
        /// <summary>
        /// Get the first valid index for data in the file
        /// </summary>
        /// <returns></returns>
        public int GetFirstAvailibleTime()
        {
            // The file times are narrowed to int here, so a time beyond int range does not come
            // through intact.
            return (int)this.mHpfManager.FirstAvailableTime;
        }
        public int GetFirstAvailableTime()
        {
            return (int)this.mHpfManager.FirstAvailableTime;
        }
        public int GetLastAvailibleTime()
        {
            return (int)this.mHpfManager.LastAvailableTime;
        }
        /// <summary>
        /// Gets the last available time at which data is accessable in the file
        /// </summary>
        /// <returns></returns>
        public int GetLastAvailableTime()
        {
            return (int)this.mHpfManager.LastAvailableTime;
        }

        /// <summary>
        /// Gets the number of channels in the file
        /// </summary>
        /// <returns></returns>
        public int GetChannelCount()
        {
            return this.mHpfManager.ChannelInfo.Count;
        }

        /// <summary>
        /// Gets the name of the channel based on the 0 indexed channel number.
        /// i.e. if you want the first channel pass in 0
        /// </summary>
        /// <param name="chanIdx"></param>
        /// <returns></returns>
        public string GetChannelName(int chanIdx)
        {
            return this.mHpfManager.ChannelInfo[chanIdx].Name;
        }

        /// <summary>
        /// Gets the units of the channel based on the 0 indexed channel number.
        /// </summary>
        /// <param name="chanIdx"></param>
        /// <returns></returns>
        public string GetChannelUnit(int chanIdx)
        {
            return this.mHpfManager.ChannelInfo[chanIdx].Unit;
        }

        /// <summary>
        /// Gets the sample rate of the channel based on the 0 indexed channel number.
        /// </summary>
        /// <param name="chanIdx"></param>
        /// <returns></returns>
        public double GetPerChannelSampleRate(int chanIdx)
        {
            return this.mHpfManager.ChannelInfo[chanIdx].PerChannelSampleRate;
        }
        public double GetRequestedPerChannelSampleRate(int chanIdx)
        {
            return this.mHpfManager.ChannelInfo[chanIdx].RequestedPerChannelSampleRate;
        }
        /// <summary>
        /// Gets the external gain of the channel based on the 0 indexed channel. This returns the value in the header.
        /// because the scaling is already taken into account with the .ReadData method the getdata should be returning
        /// values in physical units already.
        /// </summary>
        /// <param name="chanIdx"></param>
        /// <returns></returns>
        public double GetChannelExternalGain(int chanIdx)
        {
            return this.mHpfManager.ChannelInfo[chanIdx].ExternalGain;
        }
        public double GetChannelInternalGain(int chanIdx)
        {
            return this.mHpfManager.ChannelInfo[chanIdx].InternalGain;
        }
        public double GetChannelExternalOffset(int chanIdx)
        {
            return this.mHpfManager.ChannelInfo[chanIdx].ExternalOffset;
        }
        public double GetChannelInternalOffset(int chanIdx)
        {
            return this.mHpfManager.ChannelInfo[chanIdx].InternalOffset;
        }
        public int GetChannelPhysicalChannel(int chanIdx)
        {
            return this.mHpfManager.ChannelInfo[chanIdx].PhysicalChannelNumber;
        }
        public int GetChannelSystemChannel(int chanIdx)
        {
            return this.mHpfManager.ChannelInfo[chanIdx].SystemChannelNumber;
        }
        public string GetStartTrigger(int chanIdx)
        {
            return this.mHpfManager.ChannelInfo[chanIdx].StartTrigger;
        }
        public string GetStopTrigger(int chanIdx)
        {
            return this.mHpfManager.ChannelInfo[chanIdx].StopTrigger;
        }
        public long GetRequestedNumberOfSamples(int chanIdx)
        {
            return this.mHpfManager.ChannelInfo[chanIdx].RequestedNumberOfSamples;
        }
        public System.Drawing.Color GetChannelColor(int chanIdx)
        {
            return this.mHpfManager.ChannelInfo[chanIdx].Color;
        }
        /// <summary>
        /// Gets the data from the .hpf file based on the channel index and range of data.
        /// The data times are indexed in decimation time, so time corresponds with sample number
        /// </summary>
        /// <param name="chan"></param>
        /// <param name="time1"></param>
        /// <param name="time2"></param>
        /// <returns></returns>
        public float[] ReadData(int chan, int time1, int time2)
        {
            // Builds a single cache request for the range time1 to time2 on one channel. time2 is
            // the end time, not a sample count.
            DF.SignalCache.CacheEntry cd = new DF.SignalCache.CacheEntry();
            cd.T1 = new Utilities.SampleTime(time1);
            cd.T2 = new Utilities.SampleTime(time2);
            cd.Channel = new DF.StorageManagerChannel();
            // The channel has no source channel; its data come only from the local data source set
            // a few lines below, which points at file channel chan.
            cd.Channel.SourceChannel = null;
            DF.StorageManagerCDS cds = new DF.StorageManagerCDS(this.mStmBlock, this.mHpfManager);
            cds.FileManagerIndex = chan;
            cd.Channel.LocalChannelDataSource = cds;
            // Marks the entry as waiting for I/O before the file manager fills it, and starts it
            // with an empty loaded span.
            cd.IoPending = true;
            cd.DataLoaded = new DF.SignalCache.TimeSpanLoaded();

            bool canUseForward;
            // The file manager fills cd.Data. The canUseForward result is not used.
            this.mHpfManager.ReadData(cd, out canUseForward);
            float[] dataout = new float[cd.Data.Length];
            // The samples are copied into a new array, so the caller never holds the cache entry's
            // own buffer.
            System.Array.Copy(cd.Data, dataout, cd.Data.Length);
            return dataout;
        }


        public void CloseHPFFile()
        {
            //do not throw, because we can not recover if the file was not close
            try
            {
                // Any exception from the close is caught and dropped, so this method never throws;
                // ForceCloseHPFFile has no such guard.
                this.mHpfManager.CloseFile();
            }
            catch
            {
                //must not throw
            }
        }

        public void ForceCloseHPFFile()
        {
            this.mHpfManager.ForceCloseFile();
        }
        #endregion

        #region Specific Test Metadata
        public string GetRecordingDate()
        {
            return this.mHpfManager.FileHeader.RecordingDate;
        }
        public string GetTestRunName()
        {
            return this.mHpfManager.FileHeader.TestRunName;
        }
        public string GetSetRunName()
        {
            return this.mHpfManager.FileHeader.SetRunName;
        }
        public string GetRepRunName()
        {
            return this.mHpfManager.FileHeader.RepRunName;
        }
        public string GetTestConfigName()
        {
            return this.mHpfManager.FileHeader.TestConfigName;
        }
        public string GetSubjectName()
        {
            return this.mHpfManager.FileHeader.SubjectName;
        }
        public string GetOperatorName()
        {
            return this.mHpfManager.FileHeader.OperatorName;
        }
        public string GetComments()
        {
            return this.mHpfManager.FileHeader.Comments;
        } 
        #endregion

        #region Channel Metadata
        public int GetChannelLastAvailibleTime(int chanIdx)
        {
            // The file's last available time is scaled by the channel's base frequency divider and
            // then cut to int. For example, a last time of 1000 with a divider of 0.5 gives 500.
            return (int)(this.mHpfManager.LastAvailableTime * this.mHpfManager.ChannelInfo[chanIdx].PerChannelBaseFrequencyDivider);
        }
        public int GetChannelLastAvailableTime(int chanIdx)
        {
            return (int)(this.mHpfManager.LastAvailableTime * this.mHpfManager.ChannelInfo[chanIdx].PerChannelBaseFrequencyDivider);
        }

        #endregion
    }
}
