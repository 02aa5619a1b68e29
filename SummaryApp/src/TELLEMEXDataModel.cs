/*
 * Reads a TELLEMEX recording from disk and turns it into per-sensor motor-unit data and named
 * time-span channels for plotting. The constructor runs GetSelectedIntervalData over the whole
 * time range, which works in three stages. It first scans the parameter list to fill a
 * TELLEMEXSensorData per sensor, then computes each sensor's column offsets into a data frame,
 * then reads every frame and splits its values into channels. The channels are then trimmed and
 * downsampled. LoadData offers a second path, through a RawModel, that replaces the channel list.
 * Listeners observe changes through INotifyPropertyChanged.
 */
using PDFReportGenerator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using static SummaryApp.MainWindowProperties;

namespace SummaryApp{
    #region TELLEMEX PDF Data Model

    /// <summary>
    /// View model for one recording, where timeSpanChannels and sensordatalist are filled as a side
    /// effect of construction, because the constructor reads the file at once.
    /// </summary>
    public class TELLEMEXDataModel: INotifyPropertyChanged {

        private List<RawDataChannel> rawChannels;
        /// <summary>
        /// Assigned straight from GetSelectedIntervalData, bypassing the SensorDataList setter, so
        /// loading raises no SensorDataList change.
        /// </summary>
        private List<TELLEMEXSensorData> sensordatalist;

        /// <summary>
        /// Must be set before GetSelectedIntervalData runs, since every call reopens the file from
        /// this path.
        /// </summary>
        private String _FileLocation = null;
        private List<TimeSpanDataChannel> timeSpanChannels;
        /// <summary>
        /// Name of the subfolder created under the system temp path by createTmpFile.
        /// </summary>
        public static readonly string GALILEO_TEMP_FOLDER = "GalileoTemp";
        /// <summary>
        /// Passing TimeSpan.Zero and TimeSpan.MaxValue requests every sample. A null filter keeps
        /// all channels, and the default threshold of 0 rejects only motor units with negative
        /// accuracy.
        /// </summary>
        public TELLEMEXDataModel(string path, float accuracyThreshold = 0f, string filter = null) {
            _FileLocation = path;
            timeSpanChannels = GetSelectedIntervalData(TimeSpan.Zero, TimeSpan.MaxValue, accuracyThreshold, filter);
            
        }

        /// <summary>
        /// Backing field for SelectedIndex. LoadData sets it to 1.
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// SelectedIndex is the property for choosing and return the index of the selected channel
        /// </summary>
        public int SelectedIndex {
            get { return selectedIndex; }
            // Raises the change notification on every set, even when the value is unchanged.
            set {
                selectedIndex = value;
                OnPropertyChanged("SelectedIndex");
            }
        }

        #region Getter and setter methods

        public List<RawDataChannel> RawChannels {
            get {
                return rawChannels;
            }
            set {
                rawChannels = value;
                OnPropertyChanged("RawChannels");
            }
        }
        public List<TimeSpanDataChannel> TimeSpanChannels {
            get {
                return timeSpanChannels;
            }
            set {
                timeSpanChannels = value;
                OnPropertyChanged("TimeSpanChannels");
            }
        }

        public List<TELLEMEXSensorData> SensorDataList {
            get {
                return sensordatalist;
            }
            set {
                sensordatalist = value;
                OnPropertyChanged("SensorDataList");
            }
        }
        #endregion


        #region Support Functions
        /// <summary>
        /// Rebuilds everything from the file on each call. Parameters must be handled in file
        /// order, because filtering by UnacceptableMUs only affects parameters that come after the
        /// MUaccuracy entry that filled it.
        /// </summary>
        public List<TimeSpanDataChannel> GetSelectedIntervalData(TimeSpan ts1, TimeSpan ts2, float accuracyThreshold = 0.0F, string filter = null) {

            // The stream is closed only at the end of the method.
            FileStream fs = new FileStream(_FileLocation, FileMode.Open, FileAccess.Read);

            TELLEMEXData Model = new TELLEMEXData();
            Model.Reader = new TELLEMEX.TELLEMEXReader(fs);
            List<TELLEMEX.TELLEMEXParameter> paramList = Model.Reader.ReadParameterList();

            // Creates entries keyed 0 to n-1 in advance, so parameters can index SensorData
            // directly. Entries that end up with no channels are removed after the parameter pass.
            int numSensors = GetNumberOfSensor(paramList);
            for (int i = 0; i < numSensors; i++) {
                Model.SensorData.Add(i, new TELLEMEXSensorData());
            }
            
            foreach (var param in paramList) {
                //check is has the sensor id
                int sensorId = 0;
                // name and strs keep the original name, even after param.Name is shortened below.
                // All keyword checks and token indexes use that original form.
                string name = param.Name;
                var strs = name.Split('_');
                if (param.Name.Contains("sensor_")) {
                    int start = "sensor_".Length;
                    // Only one character after "sensor_" is read, so this assumes the name starts
                    // with that prefix. For "sensor_12_x" the id would be 1.
                    sensorId = int.Parse(param.Name.Substring(start, 1));
                    // Strips the prefix and the one-digit id, so "sensor_3_MUnum" becomes "_MUnum"
                    // on the parameter object itself.
                    param.Name = param.Name.Substring(start+1,param.Name.Length-(start+1));
                }
                else if (param.Name.Contains(":\\") || param.Name.Contains(":/")) {
                    // A parameter whose name contains a drive-style path separator is kept as the
                    // source file path, not as sensor data.
                    Model.FilePath = param.Name;
                }

                // The branch order matters: longer keywords such as "unusedMUfiringtimes" and
                // "valMUfiringtotals" are tested before the shorter names they contain. Only the
                // first matching branch runs.
                if (name.Contains("MUnum")) {
                    Model.SensorData[sensorId].MotorUnitCount = Model.Reader.ReadIntValueParameter((TELLEMEX.TELLEMEXIntValueParameter)param, 1, 0).First();
                }
                else if (name.Contains("muapSR")) {
                    Model.SensorData[sensorId].MotorUnitActionPotentialSampleRate = Model.Reader.ReadFloatValueParameter((TELLEMEX.TELLEMEXFloatValueParameter)param, 1, 0).First();
                }
                else if (name.Contains("hannwindowlength")) {
                    // The ParameterByteSize value is passed as the count argument to the reader,
                    // and the same pattern is used for every list-valued read below.
                    Model.SensorData[sensorId].HannWindow = Model.Reader.ReadFloatValueParameter((TELLEMEX.TELLEMEXFloatValueParameter)param,  (int)param.ParameterByteSize, 0);
                }
                else if (name.Contains("decompchannels")) {
                    Model.SensorData[sensorId].DecompChannelCount = Model.Reader.ReadIntValueParameter((TELLEMEX.TELLEMEXIntValueParameter)param, (int)param.ParameterByteSize, 0);
                }
                else if (name.Contains("MUaccuracy")) {
                    // Only the first accuracy entry for a sensor is used, keyed by the sensor's
                    // own id inside its dictionary. Later duplicates are not read.
                    if (!Model.SensorData[sensorId].MotorUnitAccuracies.ContainsKey(sensorId)) {
                        List<float> acc = Model.Reader.ReadFloatValueParameter((TELLEMEX.TELLEMEXFloatValueParameter)param, (int)param.ParameterByteSize, 0);
                        List<float> newAcc = new List<float>();
                        // Example with a threshold of 0.8 and accuracies [0.9, 0.5, 0.85]: index 1
                        // goes to this sensor's UnacceptableMUs and newAcc becomes [0.9, 0.85].
                        for (int i = 0; i < acc.Count; i++) {
                            // Stored values are renumbered by the filtering: the indexes in newAcc
                            // no longer line up with motor-unit ids once any unit is rejected.
                            if(acc[i] < accuracyThreshold) {
                                Model.SensorData[sensorId].UnacceptableMUs.Add(i);
                            }
                            else {
                                newAcc.Add(acc[i]);
                            }
                        }
                        Model.SensorData[sensorId].MotorUnitAccuracies.Add(sensorId, newAcc);
                    }
                }
                else if (name.Contains("mu_") && name.Contains("ch_")) {
                    // The motor-unit id is the fourth underscore token of the original name. For a
                    // name splitting into [sensor, 1, mu, 3, ch, 2], muId is 3.
                    int muId = int.Parse(strs[3]);
                    if (!Model.SensorData[sensorId].UnacceptableMUs.Contains(muId)) {
                        // The first waveform for a unit creates its channel list, and later ones
                        // are appended in file order.
                        if (!Model.SensorData[sensorId].MotorUnitShapes.ContainsKey(muId)) {
                            List<List<float>> setofChannels = new List<List<float>>();
                            List<float> wave = Model.Reader.ReadFloatValueParameter((TELLEMEX.TELLEMEXFloatValueParameter)param, (int)param.ParameterByteSize, 0);
                            setofChannels.Add(wave);
                            Model.SensorData[sensorId].MotorUnitShapes.Add(muId, setofChannels);


                            var absAmp = wave.Select(x => Math.Abs(x)).ToList();
                            // The peak is the largest absolute sample. For [-3, 2] it is 3. Max
                            // throws on an empty waveform.
                            var PeakAmp = absAmp.Max();

                            Model.SensorData[sensorId].PeakMotorUnitAmplitudes.Add(muId, (float)PeakAmp);
                            Model.SensorData[sensorId].RepresentativeMUAPwaveform.Add(muId, wave);
                        } else {
                            // waveformDict is the same list stored in MotorUnitShapes, so Add
                            // updates the stored shapes directly.
                            var waveformDict = Model.SensorData[sensorId].MotorUnitShapes[muId];
                            var wave = Model.Reader.ReadFloatValueParameter((TELLEMEX.TELLEMEXFloatValueParameter)param, (int)param.ParameterByteSize, 0);

                            waveformDict.Add(wave);


                            var absAmp = wave.Select(x => Math.Abs(x)).ToList();
                            var PeakAmp = absAmp.Max();

                            var value = Model.SensorData[sensorId].PeakMotorUnitAmplitudes[muId];
                            // Keeps the larger peak and the waveform it came from. With a stored
                            // peak of 3 and a new wave peaking at 4, both switch to the new wave.
                            // On a tie the new wave replaces the old one, because value > PeakAmp
                            // is false.
                            Model.SensorData[sensorId].PeakMotorUnitAmplitudes[muId] = value > PeakAmp ? value : PeakAmp;
                            Model.SensorData[sensorId].RepresentativeMUAPwaveform[muId] = value > PeakAmp ? Model.SensorData[sensorId].RepresentativeMUAPwaveform[muId] : wave;

                            Model.SensorData[sensorId].MotorUnitShapes[muId] = waveformDict;
                        }
                    }


                }
                else if (name.Contains("unusedMUfiringtimes")) {
                    // The id is the last underscore token. Units marked unacceptable are skipped,
                    // and for each unit only the first list is kept.
                    int muId = int.Parse(strs.Last());
                    if (!Model.SensorData[sensorId].UnacceptableMUs.Contains(muId) &&
                        !Model.SensorData[sensorId].UnusedMUfiringtimes.ContainsKey(muId)) {
                        Model.SensorData[sensorId].UnusedMUfiringtimes.Add(muId, Model.Reader.ReadFloatValueParameter((TELLEMEX.TELLEMEXFloatValueParameter)param, (int)param.ParameterByteSize, 0));
                    }

                }
                else if (name.Contains("valMUfiringtimes")) {
                    int muId = int.Parse(strs.Last());
                    if (!Model.SensorData[sensorId].UnacceptableMUs.Contains(muId) &&
                        !Model.SensorData[sensorId].MotorUnitValidFiringTimes.ContainsKey(muId)) {
                        Model.SensorData[sensorId].MotorUnitValidFiringTimes.Add(muId, Model.Reader.ReadFloatValueParameter((TELLEMEX.TELLEMEXFloatValueParameter)param, (int)param.ParameterByteSize, 0));
                    }
                }
                else if (name.Contains("MUfiringtimes")) { 
                    // Reached only for names containing "MUfiringtimes" but neither
                    // "unusedMUfiringtimes" nor "valMUfiringtimes", because those are tested
                    // earlier.
                    int muId = int.Parse(strs.Last());
                    if (!Model.SensorData[sensorId].UnacceptableMUs.Contains(muId) &&
                        !Model.SensorData[sensorId].MotorUnitFiringTimes.ContainsKey(muId)) {
                        Model.SensorData[sensorId].MotorUnitFiringTimes.Add(muId, Model.Reader.ReadFloatValueParameter((TELLEMEX.TELLEMEXFloatValueParameter)param, (int)param.ParameterByteSize, 0));
                    }
                }
                else if (name.Contains("valMUfiringtotals")) {
                    // Like the accuracies, the totals are keyed by the sensor's own id inside its
                    // dictionary, and only the first entry is kept.
                    if (!Model.SensorData[sensorId].MotorUnitValidFiringTotals.ContainsKey(sensorId)) {
                        Model.SensorData[sensorId].MotorUnitValidFiringTotals.Add(sensorId, Model.Reader.ReadIntValueParameter((TELLEMEX.TELLEMEXIntValueParameter)param, (int)param.ParameterByteSize, 0));
                    }
                }
                else if (name.Contains("MUfiringtotals")) {
                    if (!Model.SensorData[sensorId].MotorUnitFiringTotals.ContainsKey(sensorId)) {
                        Model.SensorData[sensorId].MotorUnitFiringTotals.Add(sensorId, Model.Reader.ReadIntValueParameter((TELLEMEX.TELLEMEXIntValueParameter)param, (int)param.ParameterByteSize, 0));
                    }
                }
                else if (param is TELLEMEX.TELLEMEXChannelParameter) {
                    // A raw channel is assigned by its channel number, not by a sensor prefix. The
                    // second token is that number, and it is looked up in each sensor's
                    // decomposition channel list.
                    if (strs[0].Equals("raw")) {
                        sensorId = int.Parse(strs[1]);
                        foreach (var sensor in Model.SensorData.Values) {
                            if (sensor.DecompChannelCount != null && sensor.DecompChannelCount.Count > 0) {
                                // Sensors whose DecompChannelCount is null or empty are passed
                                // over entirely.
                                if (sensor.DecompChannelCount.IndexOf(sensorId) != -1) {
                                    sensor.sensorName = strs[2].Split(':')[0];
                                    sensor.Channels.Add(new ChannelInformation(strs[2], (param as TELLEMEX.TELLEMEXChannelParameter).ChannelWidth, (param as TELLEMEX.TELLEMEXChannelParameter).PerChannelSampleRate, true));
                                    sensor.TotalRawChannels++;
                                    sensor.TotalRawChannelsWidth += (param as TELLEMEX.TELLEMEXChannelParameter).ChannelWidth;
                                    // Stops at the first sensor that lists this channel number, so
                                    // each listed raw channel belongs to one sensor.
                                    break;
                                }
                                else {
                                    // A non-EMG raw channel is added to every sensor visited
                                    // before the matching one, or to all of them if none match. It
                                    // can therefore appear under several sensors.
                                    if (!strs[2].Contains(MainWindowProperties.EMG_TAG)) {
                                        sensor.Channels.Add(new ChannelInformation(strs[2], (param as TELLEMEX.TELLEMEXChannelParameter).ChannelWidth, (param as TELLEMEX.TELLEMEXChannelParameter).PerChannelSampleRate, true));
                                        sensor.TotalRawChannels++;
                                        sensor.TotalRawChannelsWidth += (param as TELLEMEX.TELLEMEXChannelParameter).ChannelWidth;
                                    }
                                }
                            }
                            
                        }
                        // Skips the non-raw channel handling below.
                        continue;
                    }
                    try {
                        
                        // The last token must parse as a motor-unit id. Any exception in this
                        // block, including parse failures or a missing sensor key, falls through
                        // to the catch.
                        var muId = int.Parse(strs.Last());
                        if (!Model.SensorData[sensorId].UnacceptableMUs.Contains(muId)) {
                            // Picks the first free letter suffix. If channels "X A" and "X B"
                            // already exist, this one becomes "X C".
                            string chanName = strs[2] + " " + 'A';
                            int cur = (int)'A';
                            while (Model.SensorData[sensorId].Channels.Where(x => x.Name.Equals(chanName)).Count() > 0) {
                                chanName = strs[2] + " " + (char)++cur;
                            }

                            Model.SensorData[sensorId].Channels.Add(new ChannelInformation(chanName, (param as TELLEMEX.TELLEMEXChannelParameter).ChannelWidth, (param as TELLEMEX.TELLEMEXChannelParameter).PerChannelSampleRate, false));
                            // Overwritten by each accepted channel, so it holds the value from the
                            // last channel of that sensor.
                            Model.SensorData[sensorId].internalSensorName = strs[0] + ' ' + strs[1];
                        }
                    } catch (Exception) {
                        // Fallback: the sensor id is the last space-separated word before the
                        // first ':' in the first token. If that parse fails too, the exception
                        // leaves the method.
                        sensorId = int.Parse(strs[0].Split(':')[0].Split(' ').Last());
                        Model.SensorData[sensorId].Channels.Add(new ChannelInformation(strs[0], (param as TELLEMEX.TELLEMEXChannelParameter).ChannelWidth, (param as TELLEMEX.TELLEMEXChannelParameter).PerChannelSampleRate, false));
                    }
                }
            }
            
            // Removes sensors with no channels one at a time, so any unused pre-created entry
            // (such as key 0) disappears before offsets are computed.
            while (Model.SensorData.Where(x => x.Value.Channels.Count == 0).Count() > 0) {
                Model.SensorData.Remove(Model.SensorData.Where(x => x.Value.Channels.Count == 0).First().Key);
            }
            int curMUFRoffset = 0;
            // Keys 1 through Count must all exist after the removal, otherwise the indexer throws
            // KeyNotFoundException. Offsets are computed in ascending key order because each raw
            // offset reads the previous sensor's.
            for (int key = 1; key <= Model.SensorData.Count; key++) {
                if (key == 1) {
                    Model.SensorData[key].MUFRoffset = 0;
                    // Running offsets: with motor-unit counts of 3 and 5, MUFRoffset is 0 for
                    // sensor 1 and 3 for sensor 2.
                    Model.SensorData[key].RAWoffset = GetRawOffset(Model.SensorData, key);
                    curMUFRoffset += Model.SensorData[key].MotorUnitCount;
                } else {
                    Model.SensorData[key].MUFRoffset = curMUFRoffset;
                    Model.SensorData[key].RAWoffset = GetRawOffset(Model.SensorData, key);
                    curMUFRoffset += Model.SensorData[key].MotorUnitCount;
                }
            }
            Dictionary<string, TimeSpanDataChannel> channelsDict = new Dictionary<string, TimeSpanDataChannel>();

            // Each frame is read once. Within a frame every sensor's channels consume columns in
            // channel order, with separate counters for motor-unit and raw columns.
            for (int i = 0; i < Model.Reader.TotalFrames; i++) {
                float[] dataframe = Model.Reader.ReadDataFrame();
                for (int key = 1; key <= Model.SensorData.Count; key++) {
                    int rawCount = 0;
                    int MUFRcount = 0;
                    // Width is the number of frame values the channel takes per frame. A channel
                    // of width 2 reads two consecutive columns.
                    for (int channelId = 0; channelId < Model.SensorData[key].Channels.Count; ++channelId) {

                        List<float> datas = new List<float>();
                        for (int width = 0; width < Model.SensorData[key].Channels[channelId].Width; ++width) {
                            if (!Model.SensorData[key].Channels[channelId].IsRaw) {
                                // Non-raw channels read from the motor-unit region starting at
                                // MUFRoffset. Raw channels read from the region starting at
                                // RAWoffset.
                                datas.Add(dataframe[Model.SensorData[key].MUFRoffset + MUFRcount]);
                                ++MUFRcount;
                                continue;
                            }
                            datas.Add(dataframe[Model.SensorData[key].RAWoffset + rawCount]);
                            rawCount++;

                        }
                        // Channel keys take the form "sensor 2 channel EMG A". The same key is
                        // used in ValueDictionary, in channelsDict and by the filter below.
                        var chname = "sensor " + key + " channel " + Model.SensorData[key].Channels[channelId].Name;
                        if (Model.ValueDictionary.ContainsKey(chname)) {
                            Model.ValueDictionary[chname].AddRange(datas);
                        }
                        else {
                            // The first frame creates the channel, with the sample rate taken from
                            // ChannelInformation. Later frames only append.
                            Model.ValueDictionary.Add(chname, datas);
                            var timeSpanCh = new TimeSpanDataChannel();
                            timeSpanCh.ChannelName = chname;
                            timeSpanCh.Unit = "unit";
                            timeSpanCh.SampleRate = Model.SensorData[key].Channels[channelId].SampleRate;
                            timeSpanCh.VisibleDatas = new List<TimeSpanData>();
                            timeSpanCh.RawDatas = new List<float>();
                            channelsDict.Add(timeSpanCh.ChannelName, timeSpanCh);
                        }
                        
                        // Samples are appended in frame order, so RawDatas ends up holding the
                        // channel's full series before trimming.
                        channelsDict[chname].RawDatas.AddRange(datas);
                    }
                }
            }
            foreach (var channel in channelsDict.Values) {
                // The whole series is cut to the ts1–ts2 range at the channel's sample rate,
                // measured from time zero.
                channelsDict[channel.ChannelName].RawDatas = DataUtility.IntervalList(channel.RawDatas, ts1, ts2, channel.SampleRate, TimeSpan.Zero);
            }
            foreach (var ch in channelsDict.Values) {
                // VisibleDatas is built from the trimmed series with a fixed target size of 10000
                // and ts1 as the start time.
                ch.VisibleDatas = DataUtility.DownSampleListFixedSize(ch.RawDatas, 10000, ch.SampleRate, ts1);
            }

            fs.Close();
            // Sensor data is published through the field only, with no change notification.
            sensordatalist = Model.SensorData.Values.ToList();
            // The filter is a plain substring match on the full channel key, so "sensor 1" also
            // matches "sensor 10".
            if (filter != null) {
                return channelsDict.Where(kvp => kvp.Key.Contains(filter)).
                    ToDictionary(kvp => kvp.Key, kvp => kvp.Value).Values.ToList();
            }
            return channelsDict.Values.ToList();
        }

        /// <summary>
        /// For key 1, the offset is the sum of all sensors' motor-unit counts, because raw columns
        /// follow every motor-unit column. For a later key, it is the previous sensor's offset plus
        /// that sensor's raw width. Example: counts 3 and 5 give sensor 1 an offset of 8, and a raw
        /// width of 4 then gives sensor 2 an offset of 12.
        /// </summary>
        private int GetRawOffset(Dictionary<int, TELLEMEXSensorData> sensorData, int key){
            int res = 0;
            if (key == 1) {
                foreach (var kvp in sensorData) {
                    res += kvp.Value.MotorUnitCount;
                }
                return res;
            }
            // For i below key, res holds sensor i's RAWoffset. At i equal to key, the raw width of
            // sensor key-1 is added, which requires that sensor's offset to be computed already.
            for(int i = 1; i <= sensorData.Count; ++i) {
                if (i == key) {
                    res += sensorData[i-1].TotalRawChannelsWidth;
                    break;
                }
                res = sensorData[i].RAWoffset;
            }
            return res;
        }

        /// <summary>
        /// Counts distinct pairs of the first two underscore tokens across all parameter names, not
        /// only sensor-prefixed ones.
        /// </summary>
        private int GetNumberOfSensor(List<TELLEMEX.TELLEMEXParameter> paramList) {
            Dictionary<string, int> sensorInf = new Dictionary<string, int>();
            for (int i = 0; i < paramList.Count; ++i) {
                var sub = paramList[i].Name.Split('_');
                try {
                    // Names with no underscore throw IndexOutOfRangeException here. The catch
                    // skips them, so a path parameter adds nothing.
                    string curSensorId = sub[0] + ' ' + sub[1];
                    if (!sensorInf.ContainsKey(curSensorId)) {
                        sensorInf.Add(curSensorId, i);
                    }
                } catch (Exception) {
                }
            }
            // "sensor_1_MUnum" and "sensor_1_muapSR" both give "sensor 1", so together they count
            // once.
            return sensorInf.Count;
        }


        /// <summary>
        /// Writes each channel's RawDatas as raw 4-byte floats, with no text formatting, to
        /// "&lt;channel name&gt;.txt" in the temp subfolder. CreateSubdirectory returns the
        /// existing folder if it is already there.
        /// </summary>
        private void createTmpFile(List<TimeSpanDataChannel> list) {
            var tempPath = System.IO.Path.GetTempPath();
            DirectoryInfo tmpFileInt = new DirectoryInfo(tempPath);
            DirectoryInfo tmpFile = tmpFileInt.CreateSubdirectory(GALILEO_TEMP_FOLDER);
            for (int key = 0; key < list.Count; key++) {
                FileStream createFiles = new FileStream(System.IO.Path.Combine(tmpFile.FullName, list[key].ChannelName + ".txt"), FileMode.Create, FileAccess.Write);
                // The buffer holds Count times sizeof(float) bytes. For 1000 samples that is 4000
                // bytes, which BlockCopy fills from the float array.
                byte[] ch = new byte[list[key].RawDatas.Count() * sizeof(float)];
                System.Buffer.BlockCopy(list[key].RawDatas.ToArray(), 0, ch, 0, ch.Length);
                createFiles.Write(ch, 0, ch.Length);
                createFiles.Flush();
                createFiles.Close();
            }
        }
        #endregion

        #region Supporting Functions


        /// <summary>
        /// Keeps firing-rate channels matching filter that have at least one raw sample above 1.8.
        /// A null filter throws, because string.Contains rejects null.
        /// </summary>
        public List<TimeSpanDataChannel> GetActiveMUFRs(List<TimeSpanDataChannel> IntervalChannelList,String filter) {
            return IntervalChannelList.FindAll(item => item.ChannelName.Contains("MUfiringrate") && item.ChannelName.Contains(filter))
                .FindAll(item => item.RawDatas.Any(value => value > 1.8f));
        }

        public void ProcessIntervalData(string channelName, TimeSpan ts1, TimeSpan ts2) {

        }

        #endregion


        private VelleRel.TrignoSummary.RawModel CreateRawModel(string filename) {
            VelleRel.TrignoSummary.RawModel RM = new VelleRel.TrignoSummary.RawModel(filename, false, 1, VelleRel.TrignoSummary.TimeRangeType.Absolute);
            return RM;
        }

        /// <summary>
        /// Replaces the channel list through the field, so TimeSpanChannels raises no change.
        /// Listeners instead get SelectedIndex and a change named "LoadDatas".
        /// </summary>
        public void LoadData(string filePath) {

            VelleRel.TrignoSummary.RawModel RM = CreateRawModel(filePath);
            timeSpanChannels = GenerateTimeSpanChannels(RM);
            SelectedIndex = 1;
            OnPropertyChanged("LoadDatas");

        }

        /// <summary>
        /// Timestamps are cast from XValue, so a point whose XValue is not a DateTime throws
        /// InvalidCastException.
        /// </summary>
        private List<RawDataChannel> GenerateChannels(VelleRel.TrignoSummary.RawModel rm) {
            List<RawDataChannel> channels = new List<RawDataChannel>();
            
            foreach (var c in rm.ChannelModelList) {
                var channel = new RawDataChannel();
                channel.ChannelName = c.ChannelName;
                channel.Unit = c.Unit;
                var chDatasSource = c.DownSampleList.Select(item => new RawData { TimeStamp = (DateTime)item.XValue, YValue = item.YValue }).ToList();


                channel.Datas = chDatasSource;
                // Datas and OrgDatas refer to the same list instance, so changing the contents
                // through one shows through the other.
                channel.OrgDatas = chDatasSource;
                channels.Add(channel);
            }
            return channels;
        }

        /// <summary>
        /// Generate Timespan Datas and sets it to return to the model.
        /// </summary>
        private List<TimeSpanDataChannel> GenerateTimeSpanChannels(VelleRel.TrignoSummary.RawModel rm) {
            List<TimeSpanDataChannel> channels = new List<TimeSpanDataChannel>();

            foreach (var c in rm.ChannelModelList) {
                var channel = new TimeSpanDataChannel();
                channel.ChannelName = c.ChannelName;
                channel.Unit = c.Unit;
                // The first downsampled point is the time origin. An empty DownSampleList throws
                // here.
                var offsetStart = (DateTime)c.DownSampleList[0].XValue;
                // Example: with the first point at 10:00:00 and a later point at 10:00:02.5, the
                // TimeSpan is 2.5 seconds. SampleRate and RawDatas are not set on these channels.
                var chDatasSource = c.DownSampleList.Select(item => new TimeSpanData { TimeStamp = (DateTime)item.XValue - offsetStart, YValue = item.YValue}).ToList();
                

                channel.VisibleDatas = chDatasSource;
                
                channels.Add(channel);
            }
            return channels;
        }


        /// <summary>
        /// Raises nothing when no handler is attached.
        /// </summary>
        public void OnPropertyChanged(string property) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Working state for one parse: the reader positioned on the open file, the per-sensor data,
    /// and every channel's accumulated samples.
    /// </summary>
    public class TELLEMEXData {
        /// <summary>
        /// FilePath is the param which stores and returns the text file location
        /// </summary>
        public string FilePath;
        /// <summary>
        /// FrameCount stores the number of frames for each channel in the text file
        /// </summary>
        public int FrameCount;
        /// <summary>
        /// Reader stores the TELLEMEXReader object to read datas from txt file
        /// </summary>
        public TELLEMEX.TELLEMEXReader Reader;

        /// <summary>
        /// Keyed by sensor number. Entries start at 0, and the ones without channels are removed
        /// during parsing.
        /// </summary>
        public Dictionary<int, TELLEMEXSensorData> SensorData = new Dictionary<int, TELLEMEXSensorData>();
        /// <summary>
        /// Keyed by the same "sensor k channel name" strings as the returned channels, with every
        /// frame's values appended.
        /// </summary>
        public Dictionary<string, List<float>> ValueDictionary = new Dictionary<string, List<float>>();
    }

    /// <summary>
    /// Data for one sensor, filled parameter by parameter. MUFRoffset and RAWoffset are set only
    /// after all parameters are read.
    /// </summary>
    public class TELLEMEXSensorData {
        public string sensorName;
        public string internalSensorName;
        /// <summary>
        /// Start column of this sensor's motor-unit values within each frame. RAWoffset is the
        /// start of its raw values.
        /// </summary>
        public int MUFRoffset;
        public int RAWoffset;

        public int TotalRawChannels;
        /// <summary>
        /// Sum of the Width values of raw channels added through the raw branch. GetRawOffset uses
        /// it to place the next sensor's raw columns.
        /// </summary>
        public int TotalRawChannelsWidth;

        public int MotorUnitCount;
        public float MotorUnitActionPotentialSampleRate;
        public List<float> HannWindow;
        public List<int> DecompChannelCount;
        /// <summary>
        /// Holds one list, under the sensor's own id, containing only the accuracies that passed
        /// the threshold.
        /// </summary>
        public Dictionary<int, List<float>> MotorUnitAccuracies = new Dictionary<int, List<float>>();
        public Dictionary<int, List<List<float>>> MotorUnitShapes = new Dictionary<int, List<List<float>>>();
        public Dictionary<int, float> PeakMotorUnitAmplitudes = new Dictionary<int, float>();
        public Dictionary<int, List<float>> MotorUnitFiringTimes = new Dictionary<int, List<float>>();
        public Dictionary<int, List<float>> MotorUnitValidFiringTimes = new Dictionary<int, List<float>>();
        public Dictionary<int, List<int>> MotorUnitFiringTotals = new Dictionary<int, List<int>>();
        public Dictionary<int, List<int>> MotorUnitValidFiringTotals = new Dictionary<int, List<int>>();
        public Dictionary<int, List<float>> UnusedMUfiringtimes = new Dictionary<int, List<float>>();
        public List<ChannelInformation> Channels = new List<ChannelInformation>();
        public Dictionary<int, List<float>> RepresentativeMUAPwaveform = new Dictionary<int, List<float>>();
        /// <summary>
        /// Positions in the accuracy list that fell below the threshold. Shapes, firing times and
        /// non-raw channels with these ids are skipped.
        /// </summary>
        public List<int> UnacceptableMUs = new List<int>();
    }

    /// <summary>
    /// Describes one channel's slice of a frame: IsRaw picks the raw or motor-unit column region,
    /// and Width sets how many consecutive values it takes.
    /// </summary>
    public class ChannelInformation {
        public string Name;
        public int Width;
        public double SampleRate;
        public bool IsRaw;

        public ChannelInformation(string name, int width, double sampleRate, bool isRaw){
            Name = name;
            Width = width;
            SampleRate = sampleRate;
            IsRaw = isRaw;
        }
    }
    #endregion

    /// <summary>
    /// Datas is created empty, so it is not null after construction.
    /// </summary>
    public class GenericViewModel {
        public List<GenericPlotModel> Datas { get; set; }

        public GenericViewModel() {
            Datas = new List<GenericPlotModel>();
        }
    }

}
