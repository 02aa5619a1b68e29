/*
 * Loads a Shpf recording and splits the interleaved samples of each frame into one point list per
 * channel. Channels whose name contains the group text get SummaryChannel models, which are loaded
 * with those lists. Axis bounds and peak and mean totals are then derived across the models. Each
 * constructor does all of this at once: it opens the file, builds a slot-to-channel map, reads
 * every frame, loads the matching channels and closes the stream. The second constructor also
 * clamps a time window given by the caller to the recording. IsReady is true only when at least
 * one channel matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Shpf;
using System.IO;

/// <summary>
/// 数据流摘要模型
/// </summary>
namespace VelleRel.TrignoSummary
{
    public class SummaryModel
    {

        public readonly string _Peak_EMG_Ratio_Pie_Title = "Peak EMG Ratio";
        public readonly string _Mean_EMG_Ratio_Pie_Title = "Mean EMG Ratio";

        private string _FileName;

        /// <summary>
        /// Gives the same text as SecondaryAxisTitle, chosen by the isMVC flag passed to the
        /// constructor.
        /// </summary>
        public string _Bar_Title
        {
            get
            {
                if (!_IsMVC)
                {
                    return "EMG RMS(mV)";
                }

                return "EMG RMS(%MVC)";

            }

        }
        /// <summary>
        /// Chart bounds set by the constructors and by UpdateModel. X is in seconds from the
        /// recording start; the Y and bar bounds come from the channels' RangeMax, with 0 as the
        /// minimum.
        /// </summary>
        private float _Line_Y_Max;
        private float _Line_Y_Min;
        private float _Line_X_Max;
        private float _Line_X_Min;
        private float _BarRangeMax;
        private float _BarRangeMin;

        public string SecondaryAxisTitle { get { return _secondaryAxixTitle; } }
        /// <summary>
        /// Totals and maxima of PeakValue and MeanValue over the matched channels, filled in by
        /// UpdateModel.
        /// </summary>
        private float _Peak_Sum;
        private float _Peak_Max;
        private float _Mean_Sum;
        private float _Mean_Max;

        private bool _IsMVC;

        private string _secondaryAxixTitle;




        #region Property

        public DateTime StartDateTime { get { return _StartDateTime; } }
        public DateTime EndDateTime { get { return _EndDateTime; } }

        public string SessionName { get { return _FileName; } }

        public float Line_Y_Max { get { return _Line_Y_Max; } }
        public float Line_Y_Min { get { return _Line_Y_Min; } }
        public float Line_X_Max { get { return _Line_X_Max; } }
        public float Line_X_Min { get { return _Line_X_Min; } }
        public float Bar_Range_Max { get { return _BarRangeMax; } }
        public float Bar_Range_Min { get { return _BarRangeMin; } }

        public float Peak_Sum { get { return _Peak_Sum; } }
        public float Peak_Max { get { return _Peak_Max; } }
        public float Mean_Sum { get { return _Mean_Sum; } }
        public float Mean_Max { get { return _Mean_Max; } }


        /// <summary>
        /// False when no channel name matched the group text; the range and total fields then keep
        /// their default of 0.
        /// </summary>
        private bool mIsReady;

        public bool IsReady
        {
            get
            {
                return mIsReady;
            }
        }

        public List<SummaryChannel> ChannelModelList { get { return _ChannelModelList; } }
        #endregion


        /// <summary>
        /// Holds only the channels matched by grouptype. Each keeps its index in the file's
        /// parameter list, and the load loops find models by that ChannelIndex.
        /// </summary>
        private List<SummaryChannel> _ChannelModelList = new List<SummaryChannel>();

        private DateTime _StartDateTime;
        private DateTime _EndDateTime;
        private TimeRangeType _TimeRangeType;


        public TimeRangeType TimeType{get{return _TimeRangeType;}}



        /// <summary>
        /// 根据文件和灵敏度参数初始化数据流摘要
        /// </summary>
        public SummaryModel(string filename, bool isMVC, float gain, string grouptype,TimeRangeType type)
        {
            // The session name is the text after the last '/', or the whole path if there is none;
            // a path separated only by backslashes is kept whole.
            _FileName = filename.Substring(filename.LastIndexOf("/") + 1);

            _IsMVC = isMVC;

            _secondaryAxixTitle = _IsMVC ? "EMG RMS(%MVC)" : "EMG RMS(mV)";

            _TimeRangeType = type;



            _ChannelModelList = new List<SummaryChannel>();


            // The stream stays open while frames are read and is closed at the end of the
            // constructor, or before the throw below.
            var fs = new FileStream(filename, FileMode.Open, FileAccess.Read);

            ShpfFile shpfFile = new ShpfFile();
            shpfFile.LoadShpfFile(fs);

            ShpfHeader header = shpfFile.ReadHeader();

            List<ShpfChannelParameter> parameterList = shpfFile.ReadParameterList();


            //读取dig数据创建channel模型列表
            if (header.ChannelNum != parameterList.Count)
            {
                // perChannelSampleCounter is sized from the header, while channel indices come
                // from the parameter list, so the two counts must agree.
                fs.Close();
                throw new Shpf.Exceptions.ShpfException("Shpf file invalid");
            }

            // The start time comes from the first channel's parameters. If it fails to parse,
            // TryParse leaves DateTime.MinValue and no error is raised.
            DateTime.TryParse(parameterList[0].StartTime, out _StartDateTime);

            // SpecifyKind relabels the parsed time as UTC without shifting the clock value.
            _StartDateTime = DateTime.SpecifyKind(_StartDateTime, DateTimeKind.Utc);

            // Maps each sample slot of a frame to its channel; every channel takes ChannelWidth
            // consecutive slots, in parameter-list order. Example: widths 1, 3 and 1 give [0, 1,
            // 1, 1, 2]. The widths must add up to no more than SampleNumPerFrame.
            int[] channelIndex = new int[header.SampleNumPerFrame];

            // Counts samples per channel across all frames. Sample n of a channel is placed n /
            // PerChannelSampleRate seconds after the start.
            var perChannelSampleCounter = new int[header.ChannelNum];
            int sampleIndex = 0;

            List<List<SummaryDataPoint>> tempSummaryDataList = new List<List<SummaryDataPoint>>();


            for (int i = 0; i < parameterList.Count; i++)
            {
                // Case-insensitive substring match on the channel name. Unmatched channels still
                // get a list below, so list indices stay equal to parameter indices.
                if (parameterList[i].Name.IndexOf(grouptype, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // The channel range is scaled by the same gain as the samples.
                    SummaryChannel tempModel = new SummaryChannel(
                     i,
                     parameterList[i].Name,
                     parameterList[i].RangeMin * gain,
                     parameterList[i].RangeMax * gain);

                    _ChannelModelList.Add(tempModel);
                }


                List<SummaryDataPoint> list = new List<SummaryDataPoint>();
                tempSummaryDataList.Add(list);


                for (int j = 0; j < parameterList[i].ChannelWidth; j++)
                {
                    channelIndex[sampleIndex] = i;
                    sampleIndex++;
                }
            }





            // Absolute mode stamps each point with a DateTime; the Relative branch below stores
            // the seconds offset as a bare number instead.
            if (type == TimeRangeType.Absolute)
            {

                for (int i = 0; i < shpfFile.TotalFrames; i++)
                {
                    float[] data = shpfFile.ReadDataFrame();

                    for (int j = 0; j < data.Length; j++)
                    {
                        // A channel of width 3 gets three points per frame, each with the next
                        // counter value.
                        tempSummaryDataList[channelIndex[j]].Add(new SummaryDataPoint(_StartDateTime.AddSeconds(perChannelSampleCounter[channelIndex[j]] / parameterList[channelIndex[j]].PerChannelSampleRate), data[j] * gain));

                        perChannelSampleCounter[channelIndex[j]]++;
                    }
                }
                // The end time uses the sample count of channel 0 and the rate of the channel in
                // slot 0, with a float cast so the division keeps fractions. Example: 10000
                // samples at 2000 per second give start plus 5 seconds.
                _EndDateTime = _StartDateTime.AddSeconds(perChannelSampleCounter[0] / (float)parameterList[channelIndex[0]].PerChannelSampleRate);

                _EndDateTime = DateTime.SpecifyKind(_EndDateTime, DateTimeKind.Utc);
  

                for (int i = 0; i < tempSummaryDataList.Count; i++)
                {
                    // Lists of unmatched channels find no model and are dropped.
                    var model = _ChannelModelList.Where(t => t.ChannelIndex == i).FirstOrDefault();

                    if (model != null)
                    {
                        model.LoadData(tempSummaryDataList[i], _StartDateTime, _EndDateTime,type);
                    }
                }






            }
            else
            {
                for (int i = 0; i < shpfFile.TotalFrames; i++)
                {
                    float[] data = shpfFile.ReadDataFrame();

                    for (int j = 0; j < data.Length; j++)
                    {

                        tempSummaryDataList[channelIndex[j]].Add(new SummaryDataPoint(perChannelSampleCounter[channelIndex[j]] / parameterList[channelIndex[j]].PerChannelSampleRate, data[j] * gain));

                        perChannelSampleCounter[channelIndex[j]]++;
                    }
                }
                _EndDateTime = _StartDateTime.AddSeconds(perChannelSampleCounter[0] / (float)parameterList[channelIndex[0]].PerChannelSampleRate);

                _EndDateTime = DateTime.SpecifyKind(_EndDateTime, DateTimeKind.Utc);

                for (int i = 0; i < tempSummaryDataList.Count; i++)
                {
                    var model = _ChannelModelList.Where(t => t.ChannelIndex == i).FirstOrDefault();
                    if (model != null)
                    {
                        model.LoadData(tempSummaryDataList[i], _StartDateTime, _EndDateTime, type);
                    }
                }



            }

            // The X axis spans 0 to the recording length in seconds, whatever the time mode.
            _Line_X_Max = perChannelSampleCounter[0] / (float)parameterList[channelIndex[0]].PerChannelSampleRate;
            _Line_X_Min = 0;

            // Runs after loading, because it reads each model's RangeMax, PeakValue and MeanValue.
            UpdateModel();

            fs.Close();
        }
         
        public SummaryModel(string filename, bool isMVC, DateTime startdate, DateTime enddate, float gain, string grouptype,TimeRangeType type)
        {
            _FileName = filename.Substring(filename.LastIndexOf("/") + 1);

            _IsMVC = isMVC;

            _secondaryAxixTitle = _IsMVC ? "EMG RMS(%MVC)" : "EMG RMS(mV)";

            _ChannelModelList = new List<SummaryChannel>();

            _TimeRangeType = type;

            //init data structure
            var fs = new FileStream(filename, FileMode.Open, FileAccess.Read);

            ShpfFile shpfFile = new ShpfFile();
            shpfFile.LoadShpfFile(fs);

            ShpfHeader header = shpfFile.ReadHeader();

            List<ShpfChannelParameter> parameterList = shpfFile.ReadParameterList();


            //读取dig数据创建channel模型列表
            if (header.ChannelNum != parameterList.Count)
            {
                fs.Close();
                throw new Shpf.Exceptions.ShpfException("Shpf file invalid");
            }

            DateTime.TryParse(parameterList[0].StartTime, out _StartDateTime);

            _StartDateTime = DateTime.SpecifyKind(_StartDateTime, DateTimeKind.Utc);

            int[] channelIndex = new int[header.SampleNumPerFrame];

            var perChannelSampleCounter = new int[header.ChannelNum];
            int sampleIndex = 0;

            List<List<SummaryDataPoint>> tempSummaryDataList = new List<List<SummaryDataPoint>>();


            for (int i = 0; i < parameterList.Count; i++)
            {
                if (parameterList[i].Name.IndexOf(grouptype, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    SummaryChannel tempModel = new SummaryChannel(
                     i,
                     parameterList[i].Name,
                     parameterList[i].RangeMin * gain,
                     parameterList[i].RangeMax * gain);

                    _ChannelModelList.Add(tempModel);
                }


                List<SummaryDataPoint> list = new List<SummaryDataPoint>();
                tempSummaryDataList.Add(list);


                for (int j = 0; j < parameterList[i].ChannelWidth; j++)
                {
                    channelIndex[sampleIndex] = i;
                    sampleIndex++;
                }


            }



            // Unlike the first constructor, this one always gives points DateTime X values; type
            // is only passed on to LoadData.
            for (int i = 0; i < shpfFile.TotalFrames; i++)
            {
                float[] data = shpfFile.ReadDataFrame();

                for (int j = 0; j < data.Length; j++)
                {
                    tempSummaryDataList[channelIndex[j]].Add(new SummaryDataPoint(_StartDateTime.AddSeconds(perChannelSampleCounter[channelIndex[j]] / parameterList[channelIndex[j]].PerChannelSampleRate), data[j] * gain));

                    perChannelSampleCounter[channelIndex[j]]++;

                }
            }
            // AddSeconds keeps the UTC kind already set on _StartDateTime.
            _EndDateTime = _StartDateTime.AddSeconds(perChannelSampleCounter[0] / (float)parameterList[channelIndex[0]].PerChannelSampleRate);




            // Clamps the requested window to the recording. DateTime.Compare looks only at ticks,
            // not at Kind. A window with its start after its end is passed on unchanged.
            if (DateTime.Compare(startdate, _StartDateTime) < 0)//less
                startdate = _StartDateTime;

            if (DateTime.Compare(enddate, _EndDateTime) > 0)//more
                enddate = _EndDateTime;


       




            for (int i = 0; i < tempSummaryDataList.Count; i++)
            {
                var model = _ChannelModelList.Where(t => t.ChannelIndex == i).FirstOrDefault();
                if (model != null)
                {
                    model.LoadData(tempSummaryDataList[i], startdate, enddate, type);
                }
            }

            // Still the full recording length, not the clamped window.
            _Line_X_Max = perChannelSampleCounter[0] / (float)parameterList[channelIndex[0]].PerChannelSampleRate;
            _Line_X_Min = 0;

            UpdateModel();



            fs.Close();
        }


        /// <summary>
        /// Derives axis bounds and totals from the matched channels. When none matched, it leaves
        /// them unchanged and sets IsReady to false.
        /// </summary>
        private void UpdateModel()
        {
            if (_ChannelModelList != null && _ChannelModelList.Count != 0)
            {
                mIsReady = true;

                // The line and bar Y axes share the largest RangeMax and use 0 as their floor,
                // whatever RangeMin is.
                _Line_Y_Max = (float)_ChannelModelList.Select(t => t.RangeMax).Max();
                _Line_Y_Min = 0;
                _BarRangeMax = (float)_ChannelModelList.Select(t => t.RangeMax).Max();
                _BarRangeMin = 0;
                // Example: peaks of 2, 3 and 5 give Peak_Sum 10 and Peak_Max 5.
                _Peak_Sum = (float)_ChannelModelList.Select(t => t.PeakValue).Sum();
                _Peak_Max = (float)_ChannelModelList.Select(t => t.PeakValue).Max();
                _Mean_Sum = (float)_ChannelModelList.Select(t => t.MeanValue).Sum();
                _Mean_Max = (float)_ChannelModelList.Select(t => t.MeanValue).Max();
            }
            else
            {
                mIsReady = false;
            }
        }



        /// <summary>
        /// Returns each matched channel's raw PeakValue, keyed by ChannelName and not divided by
        /// Peak_Sum. The list is empty when no channel matched.
        /// </summary>
        public List<SummaryDataPoint> GetPeakEMGRatio()
        {
            List<SummaryDataPoint> list = new List<SummaryDataPoint>();

            foreach (var model in this._ChannelModelList)
            {
                list.Add(new SummaryDataPoint(model.ChannelName, model.PeakValue));
            }

            return list;
        }

        /// <summary>
        /// Same as GetPeakEMGRatio, but uses MeanValue.
        /// </summary>
        public List<SummaryDataPoint> GetMeanEMGRatio()
        {
            List<SummaryDataPoint> list = new List<SummaryDataPoint>();

            foreach (var model in this._ChannelModelList)
            {
                list.Add(new SummaryDataPoint(model.ChannelName, model.MeanValue));
            }

            return list;
        }



    }
}
