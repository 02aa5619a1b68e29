/*
 * Loads a multi-channel recording from a Shpf file into one RawChannel per parameter, and derives
 * axis limits and peak and mean totals for line, bar and pie charts. Each loading constructor
 * reads the header and the parameter list, and maps every sample slot of a frame to its channel.
 * It then scales each sample by a per-channel gain and stamps it with its offset from the start
 * time, either as a DateTime or as plain seconds. Each channel's points go to RawChannel.LoadData,
 * and then UpdateModel fills the chart fields read through the getters. A separate private routine
 * parses a TELLEMEX file into per-sensor motor-unit data and per-channel sample lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Shpf;
using TELLEMEX;
using System.IO;
using Shpf.Exceptions;

namespace VelleRel.TrignoSummary
{
    public class RawModel
    {
        /// <summary>
        /// Holds the same text as SecondaryAxisTitle but is computed from _IsMVC on every read.
        /// After the parameterless constructor it reads "EMG RMS(mV)", while SecondaryAxisTitle is
        /// still null.
        /// </summary>
        public string _Bar_Title
        {
            get
            {
                return (_IsMVC) ? "EMG RMS(%MVC)" : "EMG RMS(mV)";
            }
        }

        private string _FileName;
        public string SecondaryAxisTitle
        {
            get { return _secondaryAxixTitle; }
        }

        public readonly string _Peak_EMG_Ratio_Pie_Title = "Peak EMG Ratio";
        public readonly string _Mean_EMG_Ratio_Pie_Title = "Mean EMG Ratio";

        /// <summary>
        /// Holds one RawChannel per Shpf parameter, in parameter order, so each ChannelIndex equals
        /// the channel's position. The LoadData loops in the constructors look channels up by that
        /// index.
        /// </summary>
        private List<RawChannel> _ChannelModelList = new List<RawChannel>();

        //line
        private float _Line_Y_Max;
        private float _Line_Y_Min;

        /// <summary>
        /// _Line_X_Max is the recording length in seconds, taken from channel 0's sample count.
        /// _Line_X_Min is set to 0 by both loading constructors.
        /// </summary>
        private float _Line_X_Max;
        private float _Line_X_Min;

        //bar
        private float _BarRangeMax;
        /// <summary>
        /// UpdateModel sets both the bar limits and the line Y limits from the largest channel
        /// RangeMax, with 0 as the lower limit.
        /// </summary>
        private float _BarRangeMin;

        //summary
        private float _Peak_Sum;
        /// <summary>
        /// _Peak_Sum, _Peak_Max, _Mean_Sum and _Mean_Max are the sum and the maximum over all
        /// channels of PeakValue and MeanValue. They stay 0 when UpdateModel finds no channel.
        /// </summary>
        private float _Peak_Max;
        private float _Mean_Sum;
        private float _Mean_Max;

        /// <summary>
        /// Marked as UTC. It is DateTime.MinValue when the first parameter's StartTime does not
        /// parse.
        /// </summary>
        private DateTime _StartDateTime; // set in constructor
        public DateTime StartDateTime
        {
            get { return _StartDateTime; }
        }
        /// <summary>
        /// Set to the start time plus channel 0's sample count divided by that channel's sample
        /// rate.
        /// </summary>
        private DateTime _EndDateTime;
        public DateTime EndDateTime
        {
            get { return _EndDateTime; }
        }

        public string SessionName { get { return _FileName; } }

        //line get
        public float Line_Y_Max { get { return _Line_Y_Max; } }
        public float Line_Y_Min { get { return _Line_Y_Min; } }

        public float Line_X_Max { get { return _Line_X_Max; } }
        public float Line_X_Min { get { return _Line_X_Min; } }

        //bar get
        public float Bar_Range_Max { get { return _BarRangeMax; } }
        public float Bar_Range_Min { get { return _BarRangeMin; } }

        //summary get
        public float Peak_Sum { get { return _Peak_Sum; } }
        public float Peak_Max { get { return _Peak_Max; } }
        public float Mean_Sum { get { return _Mean_Sum; } }
        public float Mean_Max { get { return _Mean_Max; } }

        private bool _IsMVC;

        string _secondaryAxixTitle;

        /// <summary>
        /// True only after UpdateModel has found at least one channel.
        /// </summary>
        private bool mIsReady;
        public bool IsReady { get { return mIsReady; } }

        /// <summary>
        /// Returns the live list, not a copy. UpdateModel runs only in the constructors, so changes
        /// made through this list are not reflected in the summary fields.
        /// </summary>
        public List<RawChannel> ChannelModelList
        {
            get
            {
                return _ChannelModelList;
            }
        }

        /// <summary>
        /// In the first loading constructor this chooses DateTime or seconds-from-start X values.
        /// Every RawChannel.LoadData call also receives it.
        /// </summary>
        private TimeRangeType _TimeRangeType;
        public TimeRangeType TimeType { get { return _TimeRangeType; } }
        /// <summary>
        /// Leaves the channel list empty and IsReady false. SecondaryAxisTitle stays null because
        /// only the loading constructors set it.
        /// </summary>
        public RawModel()
        {
        }

        /// <summary>
        /// Parses a TELLEMEX file into per-sensor data. Matching below uses paramName, which keeps the
        /// full name even after param.Name is trimmed.
        /// </summary>
        private void ReadTELLEMEX(string path)
        {
            System.IO.FileStream shpfReader = new System.IO.FileStream(path, FileMode.Open, FileAccess.Read);
            TELLEMEXReader dataReader = new TELLEMEXReader(shpfReader);
            // Keeps this text unless a parameter name contains "HPFpath"; it then becomes that
            // whole name.
            String HPFpath = "no path found";
            // Holds one entry per sensor, in the order the sensors first appear.
            List<TELLEMEXSensorData> dataList = new List<TELLEMEXSensorData>();
            foreach (TELLEMEXParameter param in dataReader.ReadParameterList())
            {
                // Parameters without the "sensor_" prefix keep sensor number 0.
                int sensornum = 0;
                // The split uses the untrimmed name, so segment indexes count from "sensor". For
                // "sensor_2_EMG_1", parameters[2] is "EMG" and the last segment is "1".
                string paramName = param.Name;
                String[] parameters = paramName.Split('_');
                if (param.Name.Contains("sensor_"))
                {
                    int startindex = "sensor_".Length;
                    string sensordigit = new string((param.Name.Split('_')[1].Where(p => Char.IsDigit(p))).ToArray());
                    // Only the single character right after "sensor_" is read as the sensor
                    // number, so "sensor_2_EMG_1" gives 2. A non-digit there throws
                    // FormatException.
                    sensornum = Int32.Parse(param.Name.Substring(startindex, 1));
                    param.Name = param.Name.Substring(startindex + 1); // start after "sensor_X_"
                }
                else if (param.Name.Contains("HPFpath"))
                {
                    HPFpath = param.Name;
                }
                // dataList grows by at most one entry per parameter, and only when sensornum + 1
                // exceeds its count.
                if (dataList.Count < (sensornum + 1))
                {
                    dataList.Add(new TELLEMEXSensorData());
                }
                // Every parameter, sensor-prefixed or not, is stored on the last entry. Names are
                // matched with Contains and only the first matching branch runs. The firing
                // branches exclude their "val" forms explicitly, because "valfiringtimes_mu_" also
                // contains "firingtimes_mu_".
                TELLEMEXSensorData newData = dataList.Last();
                // set up data parameters
                if (paramName.Contains("MUnum"))
                {
                    // Scalar parameters read one value and keep the first element. Array
                    // parameters pass ParameterByteSize as the count argument to the reader.
                    newData.MotorUnitCount = dataReader.ReadIntValueParameter((TELLEMEXIntValueParameter)param, 1).First();
                }
                else if (paramName.Contains("muapSR"))
                {
                    newData.MotorUnitActionPotentialSampleRate = dataReader.ReadFloatValueParameter((TELLEMEXFloatValueParameter)param, 1).First();
                }
                else if (paramName.Contains("hannwindowlength"))
                {
                    newData.HannWindow = dataReader.ReadFloatValueParameter((TELLEMEXFloatValueParameter)param, (int)param.ParameterByteSize);
                }
                else if (paramName.Contains("decompchannels"))
                {
                    newData.DecompChannelCount = dataReader.ReadIntValueParameter((TELLEMEXIntValueParameter)param, (int)param.ParameterByteSize);
                }
                else if (paramName.Contains("accuracy_mu_"))
                {
                    // The motor-unit number is the last '_' segment. A repeated number keeps the
                    // first value read; the same rule holds for the firing-time and firing-total
                    // maps.
                    int filenum = Int32.Parse(parameters.Last());
                    if (!newData.MotorUnitAccuracies.ContainsKey(filenum))
                    {
                        newData.MotorUnitAccuracies.Add(filenum, dataReader.ReadFloatValueParameter((TELLEMEXFloatValueParameter)param, 1).First());
                    }
                }
                else if (paramName.Contains("mu_") && paramName.Contains("ch_"))
                {
                    // Shapes take their number from the fourth segment, parameters[3]. Unlike the
                    // other maps, each repeated name appends one more list, so a key gathers all
                    // matching parameters in read order.
                    var filenum = Int32.Parse(parameters[3]);
                    if (!newData.MotorUnitShapes.ContainsKey(filenum))
                    {
                        List<List<float>> list = new List<List<float>>();
                        list.Add(dataReader.ReadFloatValueParameter((TELLEMEXFloatValueParameter)param, (int)param.ParameterByteSize));
                        newData.MotorUnitShapes.Add(filenum, list);
                    }
                    else
                    {
                        List<List<float>> templist = newData.MotorUnitShapes[filenum];
                        templist.Add(dataReader.ReadFloatValueParameter((TELLEMEXFloatValueParameter)param, (int)param.ParameterByteSize));
                        newData.MotorUnitShapes[filenum] = templist;
                    }
                }
                else if (paramName.Contains("firingtimes_mu_") && !paramName.Contains("valfiringtimes_mu_"))
                {
                    int filenum = Int32.Parse(parameters.Last());
                    if (!newData.MotorUnitFiringTimes.ContainsKey(filenum))
                    {
                        newData.MotorUnitFiringTimes.Add(filenum, dataReader.ReadFloatValueParameter((TELLEMEXFloatValueParameter)param, (int)param.ParameterByteSize));
                    }
                }
                else if (paramName.Contains("valfiringtimes_mu_"))
                {
                    int filenum = Int32.Parse(parameters.Last());
                    if (!newData.MotorUnitValidFiringTimes.ContainsKey(filenum))
                    {
                        newData.MotorUnitValidFiringTimes.Add(filenum, dataReader.ReadFloatValueParameter((TELLEMEXFloatValueParameter)param, (int)param.ParameterByteSize));
                    }
                }
                else if (paramName.Contains("firingtotals_mu_") && !paramName.Contains("valfiringtotals_mu_"))
                {
                    int filenum = Int32.Parse(parameters.Last());
                    if (!newData.MotorUnitFiringTotals.ContainsKey(filenum))
                    {
                        newData.MotorUnitFiringTotals.Add(filenum, dataReader.ReadIntValueParameter((TELLEMEXIntValueParameter)param, (int)param.ParameterByteSize));
                    }
                }
                else if (paramName.Contains("valfiringtotals_mu_"))
                {
                    int filenum = Int32.Parse(parameters.Last());
                    if (!newData.MotorUnitValidFiringTotals.ContainsKey(filenum))
                    {
                        newData.MotorUnitValidFiringTotals.Add(filenum, dataReader.ReadIntValueParameter((TELLEMEXIntValueParameter)param, (int)param.ParameterByteSize));
                    }
                }
                // handle channel parameter adding
                else if (param is TELLEMEXChannelParameter)
                {
                    int chNum = Int32.Parse(parameters.Last());
                    // Names are built from parameters[2] plus a letter starting at 'A' (code 65).
                    // Each clash moves on to the next letter, so three "EMG" channels become "EMG
                    // A", "EMG B" and "EMG C".
                    int asciiAT65 = 65; // for changing int to string
                    string chanName = parameters[2] + " " + ((char)asciiAT65).ToString();
                    while (newData.Channels.Where(x => x.Name.Equals(chanName)).Count() > 0)
                    {
                        // increment name of channel
                        asciiAT65 = asciiAT65 + 1;
                        chanName = parameters[2] + " " + ((char)asciiAT65).ToString();
                    }
                    // Width is the number of floats this channel occupies in each data frame. The
                    // frame loop below depends on it to find each channel's values.
                    newData.Channels.Add(new ChannelInformation(chanName,
                                                            ((TELLEMEXChannelParameter)param).ChannelWidth,
                                                            ((TELLEMEXChannelParameter)param).PerChannelSampleRate));
                }
            }
            // Keys have the form "sensor N channel NAME", where N is the sensor's position in
            // dataList. Each frame's values are appended, so a key ends up with all of its samples
            // in frame order.
            Dictionary<String, List<float>> data = new Dictionary<string, List<float>>();
            // start reading data
            for (int frame = 0; frame < dataReader.TotalFrames; frame++)
            {
                // A frame holds every sensor's channels in order, with Width values each. With
                // widths 1 and 2, the first channel reads slot 0 and the second reads slots 1 and
                // 2.
                float[] frameRead = dataReader.ReadDataFrame();
                int index = 0; // offset in locating data for each channel
                for (int sensor = 0; sensor < dataList.Count; sensor++)
                {
                    for (int channel = 0; channel < dataList[sensor].Channels.Count; channel++)
                    {
                        List<float> channelReading = new List<float>();
                        for (int w = 0; w < dataList[sensor].Channels[channel].Width; w++)
                        {
                            channelReading.Add(frameRead[index]);
                            index++;
                        }
                        if (!data.ContainsKey("sensor " + sensor + " channel " + dataList[sensor].Channels[channel].Name))
                        {
                            data.Add("sensor " + sensor + " channel " + dataList[sensor].Channels[channel].Name, channelReading);
                        }
                        else
                        {
                            List<float> tempdata = data["sensor " + sensor + " channel " + dataList[sensor].Channels[channel].Name];
                            tempdata.AddRange(channelReading);
                            data["sensor " + sensor + " channel " + dataList[sensor].Channels[channel].Name] = tempdata;
                        }
                    }
                }
            }
            // close the reader
            shpfReader.Close();

            System.Console.WriteLine(HPFpath);
        }

        /// <summary>
        /// Stores the name, the floats per frame (Width) and the per-channel sample rate of one
        /// TELLEMEX channel.
        /// </summary>
        public class ChannelInformation
        {
            public string Name;
            public int Width;
            public double SampleRate;
            public ChannelInformation(string Name, int Width, double SampleRate)
            {
                this.Name = Name;
                this.Width = Width;
                this.SampleRate = SampleRate;
            }
        }
        /// <summary>
        /// Collects everything read for one sensor, with dictionaries keyed by motor-unit numbers
        /// parsed from parameter names. HannWindow and DecompChannelCount stay null until their
        /// parameters appear.
        /// </summary>
        public class TELLEMEXSensorData
        {
            public int MotorUnitCount;
            public float MotorUnitActionPotentialSampleRate;
            public List<float> HannWindow;
            public List<int> DecompChannelCount;
            public Dictionary<int, float> MotorUnitAccuracies = new Dictionary<int, float>();
            public Dictionary<int, List<List<float>>> MotorUnitShapes = new Dictionary<int, List<List<float>>>();
            public Dictionary<int, List<float>> MotorUnitFiringTimes = new Dictionary<int, List<float>>();
            public Dictionary<int, List<float>> MotorUnitValidFiringTimes = new Dictionary<int, List<float>>();
            public Dictionary<int, List<int>> MotorUnitFiringTotals = new Dictionary<int, List<int>>();
            public Dictionary<int, List<int>> MotorUnitValidFiringTotals = new Dictionary<int, List<int>>();
            public List<ChannelInformation> Channels = new List<ChannelInformation>();
        }

        /// <summary>
        /// Loads every sample of the file, and gives each channel the full file span as its
        /// LoadData window.
        /// </summary>
        public RawModel(string filename, bool isMVC, float gain, TimeRangeType type)
        {
            // Keeps only the text after the last '/', so "data/run1.shpf" gives "run1.shpf". A
            // path with no '/' stays whole, because LastIndexOf returns -1 and Substring(0)
            // returns the whole string.
            _FileName = filename.Substring(filename.LastIndexOf("/") + 1);
            _IsMVC = isMVC;
            _secondaryAxixTitle = (_IsMVC) ? "EMG RMS(%MVC)" : "EMG RMS(mV)";
            _TimeRangeType = type;
            _ChannelModelList = new List<RawChannel>();
            using (System.IO.FileStream shpfReader = new System.IO.FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                //表头

                ShpfFile shpfFile = new ShpfFile();
                shpfFile.LoadShpfFile(shpfReader);
                ShpfHeader header = shpfFile.ReadHeader();
                //param 包含表头
                List<ShpfChannelParameter> paramList = shpfFile.ReadParameterList();

                // A header whose ChannelNum differs from the parameter count is rejected before
                // any data is read. An empty list with ChannelNum 0 passes this check, and then
                // paramList[0] throws ArgumentOutOfRangeException.
                if (header.ChannelNum != paramList.Count)
                {
                    throw new ShpfException("Shpf file invalid");
                }
                ///开始时间
                DateTime.TryParse(paramList[0].StartTime, out _StartDateTime);
                // The first parameter's StartTime serves as the start time for all channels.
                // SpecifyKind only labels the value as UTC and does not shift the clock time.
                _StartDateTime = DateTime.SpecifyKind(_StartDateTime, DateTimeKind.Utc);
                // indexTranslation maps each sample slot of a frame to its channel, with channel i
                // filling ChannelWidth consecutive slots. Widths 1, 3 and 2 give [0,1,1,1,2,2].
                // Widths that sum past SampleNumPerFrame throw IndexOutOfRangeException.
                int[] indexTranslation = new int[header.SampleNumPerFrame];
                // Counts the samples seen per channel, so a channel of width 3 advances by 3 each
                // frame. A count divided by the channel's rate gives that sample's time offset.
                int[] perChannelSampleCounter = new int[header.ChannelNum];
                int tempIndex = 0;

                List<List<SummaryDataPoint>> _modelList = new List<List<SummaryDataPoint>>();
                List<float> _gainList = new List<float>();
                for (int i = 0; i < paramList.Count; i++)
                {
                    // Combines the caller's gain with the label gain. With a caller gain of 1, an
                    // "EMG" channel is scaled by 1000, so a raw 0.002 becomes 2. The range limits
                    // use the same factor so they match the scaled samples.
                    float gainValue = gain * GetChannelGain(paramList[i].InternalName);
                    _gainList.Add(gainValue);

                    RawChannel chnnel = new RawChannel(i, paramList[i].Name,
                        (float)paramList[i].RangeMin * gainValue,
                        (float)(paramList[i].RangeMax * gainValue), GetAxieUnit(paramList[i].InternalName));
                    _ChannelModelList.Add(chnnel);
                    List<SummaryDataPoint> temlist = new List<SummaryDataPoint>();
                    _modelList.Add(temlist);
                    for (int tempCounter = 0; tempCounter < paramList[i].ChannelWidth; tempCounter++)
                    {
                        indexTranslation[tempIndex] = i;
                        tempIndex++;
                    }
                }
                // In Absolute mode, X is the start time plus the sample's offset. At a rate of
                // 2000, the sample whose counter reads 4000 is stamped 2 s after the start.
                if (type == TimeRangeType.Absolute)
                {
                    float[] tempdata_read;
                    for (int i = 0; i < shpfFile.TotalFrames; i++)
                    {
                        tempdata_read = shpfFile.ReadDataFrame();
                        for (int j = 0; j < tempdata_read.Length; j++)
                        {
                            _modelList[indexTranslation[j]].Add(new SummaryDataPoint(
                                _StartDateTime.AddSeconds(perChannelSampleCounter[indexTranslation[j]] / paramList[indexTranslation[j]].PerChannelSampleRate),
                                (float)(tempdata_read[j] * _gainList[indexTranslation[j]])));
                            perChannelSampleCounter[indexTranslation[j]]++;
                        }
                    }
                    // The end time uses channel 0 only: 10000 samples at 2000 per second give
                    // start + 5 s. Casting the rate to float makes the quotient fractional.
                    _EndDateTime = _StartDateTime.AddSeconds((float)(perChannelSampleCounter[0] / (float)paramList[indexTranslation[0]].PerChannelSampleRate));
                    _EndDateTime = DateTime.SpecifyKind(_EndDateTime, DateTimeKind.Utc);

                    // Each channel receives its own point list, with the whole file span as its
                    // window.
                    for (int counter = 0; counter < _modelList.Count; counter++)
                    {
                        var rawChannel = _ChannelModelList.Where(t => t.ChannelIndex == counter).FirstOrDefault();
                        if (rawChannel != null)
                            rawChannel.LoadData(_modelList[counter], _StartDateTime, _EndDateTime, type);

                    }
                }
                else
                {
                    // Any type other than Absolute stores X as seconds since the start instead of
                    // a DateTime. The end time below is still a DateTime for LoadData.
                    for (int frameCounter = 0; frameCounter < shpfFile.TotalFrames; frameCounter++)
                    {
                        float[] tempdata_read = shpfFile.ReadDataFrame();
                        for (int i = 0; i < tempdata_read.Length; i++)
                        {
                            _modelList[indexTranslation[i]].Add(new SummaryDataPoint(
                                perChannelSampleCounter[indexTranslation[i]] / paramList[indexTranslation[i]].PerChannelSampleRate,
                                (float)(tempdata_read[i] * _gainList[indexTranslation[i]])));
                            perChannelSampleCounter[indexTranslation[i]]++;
                        }
                    }
                    //计算最大结束时间
                    _EndDateTime = _StartDateTime.AddSeconds((float)(perChannelSampleCounter[0] / (float)paramList[indexTranslation[0]].PerChannelSampleRate));
                    _EndDateTime = DateTime.SpecifyKind(_EndDateTime, DateTimeKind.Utc);

                    for (int counter = 0; counter < _modelList.Count; counter++)
                    {
                        var rawChannel = _ChannelModelList.Where(t => t.ChannelIndex == counter).FirstOrDefault();
                        if (rawChannel != null)
                            rawChannel.LoadData(_modelList[counter], _StartDateTime, _EndDateTime, type);
                    }
                }

                //line x max,
                _Line_X_Max = (float)(perChannelSampleCounter[0] / (float)paramList[indexTranslation[0]].PerChannelSampleRate);
                _Line_X_Min = 0;
                // Runs after the LoadData calls, and reads each channel's RangeMax, PeakValue and
                // MeanValue.
                UpdateModel();

                shpfReader.Close();
            }



        }
        /// <summary>
        /// Loads like the other constructor, but X values are always DateTime whatever type is.
        /// Each channel's window is the requested start and end, clipped to the file's span.
        /// </summary>
        public RawModel(string filename, bool isMVC, DateTime startdate, DateTime enddate, float gain, TimeRangeType type)
        {
            _FileName = filename.Substring(filename.LastIndexOf("/") + 1);
            _IsMVC = isMVC;
            _secondaryAxixTitle = (_IsMVC) ? "EMG RMS(%MVC)" : "EMG RMS(mV)";
            _ChannelModelList = new List<RawChannel>();
            _TimeRangeType = type;

            using (System.IO.FileStream shpfReader = new System.IO.FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                //表头

                ShpfFile shpfFile = new ShpfFile();
                shpfFile.LoadShpfFile(shpfReader);
                ShpfHeader header = shpfFile.ReadHeader();

                List<ShpfChannelParameter> paramList = shpfFile.ReadParameterList();
                if (header.ChannelNum != paramList.Count)
                {
                    throw new ShpfException("Shpf file invalid");
                }
                //开始时间
                DateTime.TryParse(paramList[0].StartTime, out _StartDateTime);
                _StartDateTime = DateTime.SpecifyKind(_StartDateTime, DateTimeKind.Utc);
                int[] indexTranslation = new int[header.SampleNumPerFrame];
                int[] perChannelSampleCounter = new int[header.ChannelNum];
                int tempIndex = 0;

                List<List<SummaryDataPoint>> _modelList = new List<List<SummaryDataPoint>>();
                List<float> _gainList = new List<float>();
                for (int i = 0; i < paramList.Count; i++)
                {
                    float gainValue = gain * GetChannelGain(paramList[i].InternalName);
                    _gainList.Add(gainValue);
                    RawChannel chnnel = new RawChannel(i, paramList[i].Name,
                        (float)paramList[i].RangeMin * gainValue, (float)(paramList[i].RangeMax * gainValue)
                        , GetAxieUnit(paramList[i].InternalName));
                    _ChannelModelList.Add(chnnel);
                    List<SummaryDataPoint> tempModelList = new List<SummaryDataPoint>();
                    _modelList.Add(tempModelList);
                    for (int tempCounter = 0; tempCounter < paramList[i].ChannelWidth; tempCounter++)
                    {
                        indexTranslation[tempIndex] = i;
                        tempIndex++;
                    }
                }
                for (int frameCounter = 0; frameCounter < shpfFile.TotalFrames; frameCounter++)
                {
                    float[] tempdata_read = shpfFile.ReadDataFrame();
                    for (int i = 0; i < tempdata_read.Length; i++)
                    {
                        _modelList[indexTranslation[i]].Add(new SummaryDataPoint(
                            _StartDateTime.AddSeconds(perChannelSampleCounter[indexTranslation[i]] / paramList[indexTranslation[i]].PerChannelSampleRate),
                            (float)(tempdata_read[i] * _gainList[indexTranslation[i]])));
                        perChannelSampleCounter[indexTranslation[i]]++;
                    }
                }
                //计算最大结束时间
                _EndDateTime = _StartDateTime.AddSeconds((float)(perChannelSampleCounter[0] / (float)paramList[indexTranslation[0]].PerChannelSampleRate));

                //计算加载的开始时间和结束日期
                int result = DateTime.Compare(startdate, _StartDateTime);

                // DateTime.Compare looks only at ticks and ignores Kind. A start before the file
                // is raised to the file start, and an end after it is lowered to the file end. A
                // file spanning 10:00:00 to 10:00:05 with a request of 09:59:00 to 10:00:03 gives
                // 10:00:00 to 10:00:03.
                int result2 = DateTime.Compare(enddate, _EndDateTime);
                DateTime outputstart = (result < 0) ? _StartDateTime : startdate;
                DateTime outputend = (result2 > 0) ? _EndDateTime : enddate;
                {
                    for (int counter = 0; counter < _modelList.Count; counter++)
                    {
                        var rawChannel = _ChannelModelList.Where(t => t.ChannelIndex == counter).FirstOrDefault();
                        if (rawChannel != null)
                            rawChannel.LoadData(_modelList[counter], outputstart, outputend, type);
                    }
                }
                //line x max,
                _Line_X_Max = (float)(perChannelSampleCounter[0] / (float)paramList[indexTranslation[0]].PerChannelSampleRate);
                _Line_X_Min = 0;
                UpdateModel();
                shpfReader.Close();
            }
        }

        /// <summary>
        /// 初始化模型
        /// </summary>
        private void UpdateModel()
        {
            // IsReady and the chart fields are set only when at least one channel exists. An empty
            // list clears IsReady but leaves the earlier field values.
            if (_ChannelModelList != null && _ChannelModelList.Count != 0)
            {
                mIsReady = true;
                //line
                _Line_Y_Max = (float)_ChannelModelList.Select(t => t.RangeMax).Max();
                _Line_Y_Min = 0;

                //bar
                _BarRangeMax = (float)_ChannelModelList.Select(t => t.RangeMax).Max();
                _BarRangeMin = 0;

                //summary
                _Peak_Sum = (float)(_ChannelModelList.Select(t => t.PeakValue).Sum());
                _Peak_Max = (float)(_ChannelModelList.Select(t => t.PeakValue).Max());

                _Mean_Sum = (float)(_ChannelModelList.Select(t => t.MeanValue).Sum());
                _Mean_Max = (float)(_ChannelModelList.Select(t => t.MeanValue).Max());
                return;
            }
            mIsReady = false;
        }


        /// <summary>
        /// Returns one point per channel in list order, labelled with the channel name and holding
        /// its PeakValue. The list is empty when no channel was loaded.
        /// </summary>
        public List<SummaryDataPoint> GetPeakEMGRatio()
        {
            List<SummaryDataPoint> data = new List<SummaryDataPoint>();
            foreach (RawChannel chnel in _ChannelModelList)
            {
                data.Add(new SummaryDataPoint(chnel.ChannelName, chnel.PeakValue));
            }
            return data;
        }

        /// <summary>
        /// Works like GetPeakEMGRatio but uses each channel's MeanValue.
        /// </summary>
        public List<SummaryDataPoint> GetMeanEMGRatio()
        {

            List<SummaryDataPoint> data = new List<SummaryDataPoint>();
            foreach (RawChannel chnel in _ChannelModelList)
            {
                data.Add(new SummaryDataPoint(chnel.ChannelName, chnel.MeanValue));
            }
            return data;
        }

        /// <summary>
        /// 根据label获取坐标空间X轴坐标Label
        /// </summary>
        /// <param name="label"></param>
        /// <returns></returns>
        public string GetAxieUnit(string label)
        {
            // The tests run in order, case-insensitively, and the first hit wins. "EMG RMS"
            // matches the RMS test, "ACC X" gives "G", and a label without any of the four words
            // gives "N/A". A null label throws NullReferenceException.
            if (label.IndexOf("RMS", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return "mV";
            }
            if (label.IndexOf("EMG", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return "mV";
            }
            if (label.IndexOf("Acc", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return "G";
            }
            if (label.IndexOf("Gyro", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return "Dps";
            }
            return "N/A";

        }

        /// <summary>
        /// 根据label 匹配返回系数
        /// </summary>
        /// <param name="label"></param>
        /// <returns></returns>
        public float GetChannelGain(string label)
        {
            // Only labels containing "RMS" or "EMG", in any case, get 1000; every other label gets
            // 1, including the Acc and Gyro matches. The constructors pass InternalName here,
            // while the channel title uses Name.
            if (label.IndexOf("RMS", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return 1000;
            }
            if (label.IndexOf("EMG", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return 1000;
            }
            if (label.IndexOf("Acc", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return 1;
            }
            if (label.IndexOf("Gyro", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return 1;
            }
            return 1;

        }
    }



}
