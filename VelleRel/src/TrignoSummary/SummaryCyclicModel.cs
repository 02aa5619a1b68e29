/*
 * Loads a recording with the Shpf reader and splits each frame's interleaved samples into
 * timestamped per-channel lists. It then hands each chosen source and reference pair to a cyclic
 * channel's ReadData. The three constructors differ in how they pick pairs: by group-name
 * substrings on adjacent channels, by a trigger map, or by a trigger-name filter. Each then calls
 * UpdateModel to set the chart ranges and the peak and mean totals from the channels' data, and
 * closes the stream. IsReady tells whether the constructor got through the pairing it needed.
 */
using VelleRel.TrignoTrigger;
using VelleRel.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VelleRel.TrignoSummary
{
    public class SummaryCyclicModel
    {
        #region data
        private string _FileName;

        private float _Line_Y_Max;
        private float _Line_Y_Min;

        private float _Line_X_Max;
        private float _Line_X_Min;

        private float _BarRangeMax;
        private float _BarRangeMin;

        private float _Peak_Sum;
        private float _Peak_Max;

        private float _Mean_Sum;
        private float _Mean_Max;

        public readonly string _Peak_EMG_Ratio_Pie_Title = "Peak EMG Ratio";
        public readonly string _Mean_EMG_Ratio_Pie_Title = "Mean EMG Ratio";

        // Reading Data.
        private List<SummaryCyclicChannel> _ChannelModelList = new List<SummaryCyclicChannel>();

        private DateTime _StartDateTime;
        private DateTime _EndDateTime;

        /// <summary>
        /// Picks the bar title between millivolts and percent of MVC.
        /// </summary>
        private bool _IsMVC;

        /// <summary>
        /// Defaults to false, so a constructor that returns early leaves the model not ready.
        /// </summary>
        private bool mIsReady;

        #endregion

        #region properties

        public string _Bar_Title
        {
            get { if (!this._IsMVC) { return "EMG RMS(mV)"; } else { return "EMG RMS(%MVC)"; } }
        }
        public DateTime StartDateTime { get { return _StartDateTime; } }
        public DateTime EndDateTime { get { return _EndDateTime; } }
        public string SessionName { get { return _FileName; } }

        public float Line_Y_Max { get { return _Line_Y_Max; } }
        public float Line_Y_Min { get { return _Line_Y_Min; }}
 
        public float Line_X_Max { get { return _Line_X_Max; } }
        public float Line_X_Min { get { return _Line_X_Min; } }
        
        public float Bar_Range_Max { get { return _BarRangeMax; } }
        public float Bar_Range_Min { get { return _BarRangeMin; } }
        
        public float Peak_Sum { get { return _Peak_Sum; } }
        public float Peak_Max { get { return _Peak_Max; } }
        
        public float Mean_Sum { get { return _Mean_Sum; } }
        public float Mean_Max { get { return _Mean_Max; } }

        public bool IsReady { get { return mIsReady; } }

        public List<SummaryCyclicChannel> ChannelModelList { get { return _ChannelModelList; } }

        #endregion

        public SummaryCyclicModel(string filename, bool isMVC, float gain, string sourcegroup, string refgroup)
        {
            // Keeps the text after the last "/"; with no "/" LastIndexOf gives -1 and the whole
            // path is kept.
            _FileName = filename.Substring(filename.LastIndexOf("/") + 1);
            _IsMVC = isMVC;
            _ChannelModelList = new List<SummaryCyclicChannel>();

            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);

            var shpfFile = new Shpf.ShpfFile();
            shpfFile.LoadShpfFile(fs);
            var shpfInfo = shpfFile.ReadHeader();
            var channelList = shpfFile.ReadParameterList();

            // A header whose channel count differs from the parameter list is rejected before any
            // data is read.
            if (shpfInfo.ChannelNum != channelList.Count)
            {
                fs.Close();
                throw new Shpf.Exceptions.ShpfException("Shpf file invalid");
            }

            // If the start time does not parse, TryParse leaves DateTime.MinValue and all
            // timestamps count from there.
            DateTime.TryParse(channelList[0].StartTime, out _StartDateTime);
            _StartDateTime = DateTime.SpecifyKind(_StartDateTime, DateTimeKind.Utc);

            // Maps each sample slot of a frame to its channel; channel widths of 1, 2 and 1 give
            // [0, 1, 1, 2].
            var frameSampleToChannel = new int[shpfInfo.SampleNumPerFrame];
            var channelSampleCountLast = new int[shpfInfo.ChannelNum];
            var channelFrameStart = 0;


            var channelSamples = new List<List<SummaryDataPoint>>();
            // Ready unless a source channel below finds no reference to pair with.
            mIsReady = true;
            for (var i = 0; i < channelList.Count; i++)
            {
                // Matching is a case-insensitive substring test on the display name.
                if (channelList[i].Name.IndexOf(sourcegroup, StringComparison.OrdinalIgnoreCase)>=0)
                {
                    // Pairs a source channel with the channel that follows it. A source channel in
                    // the last position has none and is left unpaired.
                    if (i + 1 < channelList.Count && channelList[i + 1].Name.IndexOf(refgroup, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // This constructor derives the label from InternalName, while the other
                        // two use Name.
                        var label = GetAxieLabel(channelList[i].InternalName);
                        // The normal range is fixed at 0 to 1, which sets the x span of each
                        // resampled cycle.
                        SummaryCyclicOnOffChannel c = new SummaryCyclicOnOffChannel(Guid.NewGuid(), i, i + 1, channelList[i].PerChannelSampleRate, channelList[i + 1].PerChannelSampleRate,
                            channelList[i].Name, (float)channelList[i].RangeMin, (float)channelList[i].RangeMax, 0, 1, gain, label);
                        _ChannelModelList.Add(c);
                    }
                    else
                    {
                        mIsReady = false;
                    }
            
                }
                // Every channel gets a sample list, paired or not, so a list index equals the
                // channel index stored as SourceID and RefID.
                channelSamples.Add(new List<SummaryDataPoint>());
                for (var j = 0; j < channelList[i].ChannelWidth; j++)
                {
                    frameSampleToChannel[channelFrameStart] = i;
                    channelFrameStart++;
                }
            }

            // Each sample's timestamp is the start time plus that channel's running sample count
            // divided by the channel's own rate, so channels at different rates keep separate
            // clocks.
            for (var i = 0; i < shpfFile.TotalFrames; i++)
            {
                var frame = shpfFile.ReadDataFrame();
                for (var j = 0; j < frame.Length; j++)
                {
                    channelSamples[frameSampleToChannel[j]].Add(new SummaryDataPoint(_StartDateTime.AddSeconds(channelSampleCountLast[frameSampleToChannel[j]] / channelList[frameSampleToChannel[j]].PerChannelSampleRate), frame[j]));
                    channelSampleCountLast[frameSampleToChannel[j]]++;
                }
            }

            // The end time and the x-axis span use channel 0's count and the rate of the channel
            // in the first frame slot. For example, 10000 samples at 2000 Hz give an end 5 s after
            // the start; channels at other rates may run shorter or longer than this.
            _EndDateTime = _StartDateTime.AddSeconds(channelSampleCountLast[0] / (float)channelList[frameSampleToChannel[0]].PerChannelSampleRate);
            _EndDateTime = DateTime.SpecifyKind(_EndDateTime, DateTimeKind.Utc);

            // All sample lists are complete before any channel reads, because ReadData scans the
            // whole source and reference.
            for (int i = 0; i < _ChannelModelList.Count; i++)
            {
                var source = channelSamples[_ChannelModelList[i].SourceID];
                var reference = channelSamples[_ChannelModelList[i].RefID];
                _ChannelModelList[i].ReadData(source, reference, _StartDateTime, _EndDateTime);
            }

            _Line_X_Max = channelSampleCountLast[0] / (float)channelList[frameSampleToChannel[0]].PerChannelSampleRate;
            _Line_X_Min = 0;

            // UpdateModel must come after ReadData, since it reads each channel's SourceData.
            UpdateModel();
            fs.Close();
        }

        public SummaryCyclicModel(String filename, TriggerManager tm)
        {
            _FileName = (filename.Substring(filename.LastIndexOf("/") + 1));
            _IsMVC = false;
            _ChannelModelList = new List<SummaryCyclicChannel>();

            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);

            var shpfFile = new Shpf.ShpfFile();
            shpfFile.LoadShpfFile(fs);
            var shpfInfo = shpfFile.ReadHeader();
            var channelList = shpfFile.ReadParameterList();

            if (shpfInfo.ChannelNum != channelList.Count)
            {
                fs.Close();
                throw new Shpf.Exceptions.ShpfException("Shpf file invalid");
            }

            DateTime.TryParse(channelList[0].StartTime, out _StartDateTime);
            _StartDateTime = DateTime.SpecifyKind(_StartDateTime, DateTimeKind.Utc);

            var frameSampleToChannel = new int[shpfInfo.SampleNumPerFrame];
            var channelSampleCountLast = new int[shpfInfo.ChannelNum];
            var frameCountIndex = 0;




            var channelSamples = new List<List<SummaryDataPoint>>();

            foreach (var item in tm.TriggerMap)
            {
                // The source must be the single channel with the map's system channel number whose
                // internal name contains the channel type's description and "Raw". The trigger
                // must be the single channel with the trigger index and "Trigger" in its name. Any
                // other count throws.
                var channelmap = channelList.Where(k => k.SystemChannelNumber == item.SourceIndex && k.InternalName.IndexOf(item.SourceChannelType.GetDescription(), StringComparison.OrdinalIgnoreCase) >= 0 && k.InternalName.IndexOf("Raw", StringComparison.OrdinalIgnoreCase) >= 0);
                var triggerchannelmap = channelList.Where(k => k.SystemChannelNumber == item.TriggerIndex && k.Name.IndexOf("Trigger", StringComparison.OrdinalIgnoreCase) >= 0);
                if (channelmap == null || channelmap.Count() != 1 || triggerchannelmap == null || triggerchannelmap.Count() != 1)
                {
                    throw new Exception("Not supported data file");
                }

                var i = channelList.IndexOf(channelmap.First());
                var j = channelList.IndexOf(triggerchannelmap.First());

                var label = GetAxieLabel(channelList[i].Name);
                // Channels with "rms" in the name get gain 1000, so a value of 0.002 becomes 2;
                // all others keep gain 1.
                var gain = channelList[i].Name.IndexOf("rms", StringComparison.OrdinalIgnoreCase) >= 0 ? 1000 : 1;

                if (tm.SummaryType == CyclicSummaryType.OnOffCycle)
                {
                    SummaryCyclicOnOffChannel c = new SummaryCyclicOnOffChannel(Guid.NewGuid(), i, j, channelList[i].PerChannelSampleRate, channelList[j].PerChannelSampleRate,
                        channelList[i].Name, (float)channelList[i].RangeMin, (float)channelList[i].RangeMax, 0, 1, gain, label);
                    _ChannelModelList.Add(c);
                }
                else if (tm.SummaryType == CyclicSummaryType.OnSetCycle)
                {
                    SummaryCyclicOnsetChannel c = new SummaryCyclicOnsetChannel(Guid.NewGuid(), i, j, channelList[i].PerChannelSampleRate, channelList[j].PerChannelSampleRate,
                        channelList[i].Name, (float)channelList[i].RangeMin, (float)channelList[i].RangeMax, 0, 1, gain, 30, label);
                    _ChannelModelList.Add(c);
                }
                else
                {
                    // An unsupported summary type stops loading before any samples are read;
                    // channels added for earlier map entries stay in the list with no data.
                    mIsReady = false;
                    fs.Close();
                    return;
                }
            }

            for (var i = 0; i < channelList.Count; i++)
            {
                channelSamples.Add(new List<SummaryDataPoint>());
                for (var j = 0; j < channelList[i].ChannelWidth; j++)
                {
                    frameSampleToChannel[frameCountIndex] = i;
                    frameCountIndex++;
                }
            }

            for (var i = 0; i < shpfFile.TotalFrames; i++)
            {
                var frame = shpfFile.ReadDataFrame();
                for (var j = 0; j < frame.Length; j++)
                {
                    channelSamples[frameSampleToChannel[j]].Add(new SummaryDataPoint(_StartDateTime.AddSeconds(channelSampleCountLast[frameSampleToChannel[j]] / channelList[frameSampleToChannel[j]].PerChannelSampleRate), frame[j]));
                    channelSampleCountLast[frameSampleToChannel[j]]++;
                }
            }

            _EndDateTime = _StartDateTime.AddSeconds(channelSampleCountLast[0] / (float)channelList[frameSampleToChannel[0]].PerChannelSampleRate);
            _EndDateTime = DateTime.SpecifyKind(_EndDateTime, DateTimeKind.Utc);

            for (int i = 0; i < _ChannelModelList.Count; i++)
            {
                var source = channelSamples[_ChannelModelList[i].SourceID];
                var reference = channelSamples[_ChannelModelList[i].RefID];
                _ChannelModelList[i].ReadData(source, reference, _StartDateTime, _EndDateTime);
            }

            _Line_X_Max = channelSampleCountLast[0] / (float)channelList[frameSampleToChannel[0]].PerChannelSampleRate;
            _Line_X_Min = 0;

            UpdateModel();
            fs.Close();
            // Set only here, after reading and UpdateModel, so a throw above leaves the model not
            // ready.
            mIsReady = true;
        }

        public SummaryCyclicModel(String filename, List<string> triggerFilter)
        {
            _FileName = (filename.Substring(filename.LastIndexOf("/") + 1));
            _IsMVC = false;
            _ChannelModelList = new List<SummaryCyclicChannel>();

            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);

            var shpfFile = new Shpf.ShpfFile();
            shpfFile.LoadShpfFile(fs);
            var shpfInfo = shpfFile.ReadHeader();
            var channelList = shpfFile.ReadParameterList();

            if (shpfInfo.ChannelNum != channelList.Count)
            {
                fs.Close();
                throw new Shpf.Exceptions.ShpfException("Shpf file invalid");
            }

            DateTime.TryParse(channelList[0].StartTime, out _StartDateTime);
            _StartDateTime = DateTime.SpecifyKind(_StartDateTime, DateTimeKind.Utc);

            var frameSampleToChannel = new int[shpfInfo.SampleNumPerFrame];
            var channelSampleCountLast = new int[shpfInfo.ChannelNum];
            var frameCountIndex = 0;




            var channelSamples = new List<List<SummaryDataPoint>>();
            // Every channel whose internal name lacks "threshold" becomes a source, including the
            // reference channel itself when its name lacks it.
            var sourcelist = channelList.Where(k => k.InternalName.IndexOf("threshold", StringComparison.OrdinalIgnoreCase) < 0).ToList();
            var reflist = channelList.Where(k => k.InternalName.SubStringExistInList(triggerFilter)).ToList();

            // Anything other than exactly one reference match leaves the model empty and not
            // ready.
            if (reflist.Count != 1)
            {
                fs.Close();
                return;
            }
            var reference = reflist.First();

            for (var m = 0; m < sourcelist.Count; m++)
            {
                var i = channelList.IndexOf(sourcelist[m]);
                // All sources are paired with the one reference channel.
                var j = channelList.IndexOf(reference);

                var label = GetAxieLabel(channelList[i].Name);
                var gain = channelList[i].Name.IndexOf("rms", StringComparison.OrdinalIgnoreCase) >= 0 ? 1000 : 1;

                SummaryCyclicOnsetChannel c = new SummaryCyclicOnsetChannel(Guid.NewGuid(), i, j, channelList[i].PerChannelSampleRate, channelList[j].PerChannelSampleRate,
                    channelList[i].Name, (float)channelList[i].RangeMin, (float)channelList[i].RangeMax, 0, 1, gain, 30, label);
                _ChannelModelList.Add(c);
            }

            for (var i = 0; i < channelList.Count; i++)
            {
                channelSamples.Add(new List<SummaryDataPoint>());
                for (var j = 0; j < channelList[i].ChannelWidth; j++)
                {
                    frameSampleToChannel[frameCountIndex] = i;
                    frameCountIndex++;
                }
            }

            for (var i = 0; i < shpfFile.TotalFrames; i++)
            {
                var frame = shpfFile.ReadDataFrame();
                for (var j = 0; j < frame.Length; j++)
                {
                    channelSamples[frameSampleToChannel[j]].Add(new SummaryDataPoint(_StartDateTime.AddSeconds(channelSampleCountLast[frameSampleToChannel[j]] / channelList[frameSampleToChannel[j]].PerChannelSampleRate), frame[j]));
                    channelSampleCountLast[frameSampleToChannel[j]]++;
                }
            }

            _EndDateTime = _StartDateTime.AddSeconds(channelSampleCountLast[0] / (float)channelList[frameSampleToChannel[0]].PerChannelSampleRate);
            _EndDateTime = DateTime.SpecifyKind(_EndDateTime, DateTimeKind.Utc);

            for (int i = 0; i < _ChannelModelList.Count; i++)
            {
                var source = channelSamples[_ChannelModelList[i].SourceID];
                var re = channelSamples[_ChannelModelList[i].RefID];
                _ChannelModelList[i].ReadData(source, re, _StartDateTime, _EndDateTime);
            }

            _Line_X_Max = channelSampleCountLast[0] / (float)channelList[frameSampleToChannel[0]].PerChannelSampleRate;
            _Line_X_Min = 0;

            UpdateModel();
            fs.Close();
            mIsReady = true;
        }

        /// <summary>
        /// Checks run in order and the first match wins, so a name containing both "RMS" and "Acc"
        /// gets "mV"; a name with no match gets "N/A".
        /// </summary>
        public string GetAxieLabel(string label)
        {
            if (label.IndexOf("RMS", StringComparison.OrdinalIgnoreCase) >= 0)
            { return "mV"; }
            else if (label.IndexOf("Acc", StringComparison.OrdinalIgnoreCase) >= 0)
            { return "G"; }
            else if (label.IndexOf("Gyro", StringComparison.OrdinalIgnoreCase) >= 0)
            { return "Dps"; }
            else
            { return "N/A"; }
        }
        /// <summary>
        /// As in SummaryModel: the ranges run from 0 to the largest channel Max, and the totals
        /// take each channel's peak and mean over its SourceData. With no channel the values keep
        /// their old ones.
        /// </summary>
        private void UpdateModel()
        {
            if (_ChannelModelList != null && _ChannelModelList.Count != 0)
            {
                // Max already includes each channel's gain.
                _Line_Y_Max = _ChannelModelList.Select(t => t.Max).Max();
                _Line_Y_Min = 0;
                _BarRangeMax = _ChannelModelList.Select(t => t.Max).Max();
                _BarRangeMin = 0;
                _Peak_Sum = (float)_ChannelModelList.Select(t => t.SourceData.Max(p => p.YValue)).Sum();
                _Peak_Max = (float)_ChannelModelList.Select(t => t.SourceData.Max(p => p.YValue)).Max();
                _Mean_Sum = (float)_ChannelModelList.Select(t => t.SourceData.Average(p => p.YValue)).Sum();
                _Mean_Max = (float)_ChannelModelList.Select(t => t.SourceData.Average(p => p.YValue)).Max();
            }
        }
    }
}
