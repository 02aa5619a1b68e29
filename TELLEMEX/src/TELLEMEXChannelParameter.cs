/*
 * Describes one measurement channel as a packed, fixed-size byte record. Static tables give each
 * field's width and its offset, and each offset is the previous offset plus the previous width,
 * starting at CUSTOM_PARAMETER_START. Numeric and enum properties read and write their field
 * directly in the inherited _data buffer. The five text properties also keep the last assigned
 * string in a private field. The full constructor allocates _data and fills every field, the short
 * constructor supplies defaults and forwards to it, and TELLEMEXParameterSection writes the record
 * out and sums ChannelWidth into its samples-per-frame count.
 */
using System;
using System.Text;


namespace TELLEMEX
{
    public class TELLEMEXChannelParameter : TELLEMEXParameter
    {
        /// <summary>
        /// Each width matches the accessor below it: 4 bytes for an Int32, 8 for a double or Int64,
        /// and 1 for a bool or for an enum stored as one byte. Changing a width moves every later
        /// offset and PARAMETER_FIXED_SIZE, and so changes the layout of every record written.
        /// </summary>
        internal static int HARDWARE_CHANNEL_BYTES = 4;
        internal static int EXTERNAL_GAIN_BYTES = 8;
        internal static int EXTERNAL_GAIN_OFFSET_BYTES = 8;
        internal static int INTERNAL_GAIN_BYTES = 8;
        internal static int INTERNAL_GAIN_OFFSET_BYTES = 8;
        internal static int REQUEST_NUMBER_SAMPLE_BYTES = 8;
        internal static int DATA_INDEX_BYTES = 4;
        internal static int RANGE_MIN_BYTES = 8;
        internal static int RANGE_MAX_BYTES = 8;
        internal static int PERCHANNEL_SAMPLERATE_BYTES = 8;
        internal static int REQUEST_PERCHANNEL_SAMPLERATE_BYTES = 8;
        internal static int PERCHANNEL_FREQUENCY_DIVIDER_BYTES = 8;
        internal static int PHYSICAL_CHANNEL_NUMBER_BYTES = 4;
        internal static int SYSTEM_CHANNEL_NUMBER_BYTES = 4;
        internal static int LOG_THIS_CHANNEL_BYTES = 1;
        internal static int USE_SENSOR_VALUES_BYTES = 1;
        internal static int ASSIGNED_TIME_CHANNEL_INDEX_BYTES = 4;
        internal static int TIME_INCREMENT_BYTES = 8;
        internal static int CHANNEL_WIDTH_BYTES = 4;
        internal static int HPF_CHANNEL_TYPE_BYTES = 1;
        internal static int CHANNEL_DATA_TYPE_BYTES = 1;

        // Strings
        internal static int UNIT_BYTES = STRING_BUFFER_SIZE;
        internal static int INTERNAL_NAME_BYTES = STRING_BUFFER_SIZE;
        internal static int START_TRIGGER_BYTES = STRING_BUFFER_SIZE;
        internal static int STOP_TRIGGER_BYTES = STRING_BUFFER_SIZE;
        internal static int START_TIME_BYTES = STRING_BUFFER_SIZE;

        /// <summary>
        /// Static initializers run in textual order, so each offset can read the one declared above
        /// it; moving a declaration above the field it adds to would make it read zero. Measured
        /// from CUSTOM_PARAMETER_START, the offsets are: hardware channel 0, external gain 4,
        /// external offset 12, internal gain 20, internal offset 28, requested samples 36, data
        /// index 44, range min 48, range max 56, sample rate 64, requested rate 72, divider 80,
        /// physical 88, system 92, log 96, sensor 97, time channel index 98, time increment 102 and
        /// width 110.
        /// </summary>
        internal static int PARAMETER_HARDWARE_CHANNEL = CUSTOM_PARAMETER_START;
        internal static int PARAMETER_EXTERNAL_GAIN = PARAMETER_HARDWARE_CHANNEL + HARDWARE_CHANNEL_BYTES;
        internal static int PARAMETER_EXTERNAL_OFFSET = PARAMETER_EXTERNAL_GAIN + EXTERNAL_GAIN_BYTES;
        internal static int PARAMETER_INTERNAL_GAIN = PARAMETER_EXTERNAL_OFFSET + EXTERNAL_GAIN_OFFSET_BYTES;
        internal static int PARAMETER_INTERNAL_OFFSET = PARAMETER_INTERNAL_GAIN + INTERNAL_GAIN_BYTES;
        internal static int PARAMETER_REQUEST_NUMBER_SAMPLE = PARAMETER_INTERNAL_OFFSET + INTERNAL_GAIN_OFFSET_BYTES;
        internal static int PARAMETER_DATA_INDEX = PARAMETER_REQUEST_NUMBER_SAMPLE + REQUEST_NUMBER_SAMPLE_BYTES;
        internal static int PARAMETER_RANGE_MIN = PARAMETER_DATA_INDEX + DATA_INDEX_BYTES;
        internal static int PARAMETER_RANGE_MAX = PARAMETER_RANGE_MIN + RANGE_MIN_BYTES;
        internal static int PARAMETER_PERCHANNEL_SAMPLERATE = PARAMETER_RANGE_MAX + RANGE_MAX_BYTES;
        internal static int PARAMETER_REQUEST_PERCHANNEL_SAMPLERATE = PARAMETER_PERCHANNEL_SAMPLERATE + PERCHANNEL_SAMPLERATE_BYTES;
        internal static int PARAMETER_PERCHANNEL_BASE_FREQUENCY_DIVIDER = PARAMETER_REQUEST_PERCHANNEL_SAMPLERATE + REQUEST_PERCHANNEL_SAMPLERATE_BYTES;
        internal static int PARAMETER_PHYSICAL_CHANNEL_NUMBER = PARAMETER_PERCHANNEL_BASE_FREQUENCY_DIVIDER + PERCHANNEL_FREQUENCY_DIVIDER_BYTES;
        internal static int PARAMETER_SYSTEM_CHANNEL_NUMBER = PARAMETER_PHYSICAL_CHANNEL_NUMBER + PHYSICAL_CHANNEL_NUMBER_BYTES;
        /// <summary>
        /// The two one-byte flags put the fields after them on odd offsets, such as the time
        /// channel index at offset 98, so the record has no alignment padding.
        /// </summary>
        internal static int PARAMETER_LOG_THIS_CHANNEL = PARAMETER_SYSTEM_CHANNEL_NUMBER + SYSTEM_CHANNEL_NUMBER_BYTES;
        internal static int PARAMETER_USE_SENSOR_VALUES = PARAMETER_LOG_THIS_CHANNEL + LOG_THIS_CHANNEL_BYTES;
        internal static int PARAMETER_ASSIGNED_TIME_CHANNEL_INDEX = PARAMETER_USE_SENSOR_VALUES + USE_SENSOR_VALUES_BYTES;
        internal static int PARAMETER_TIME_INCREMENT = PARAMETER_ASSIGNED_TIME_CHANNEL_INDEX + ASSIGNED_TIME_CHANNEL_INDEX_BYTES;
        internal static int PARAMETER_CHANNEL_WIDTH = PARAMETER_TIME_INCREMENT + TIME_INCREMENT_BYTES;

        /// <summary>
        /// The two enum bytes follow the channel width at relative offsets 114 and 115, which puts
        /// the first text field at 116.
        /// </summary>
        internal static int PARAMETER_HPF_CHANNEL_TYPE = PARAMETER_CHANNEL_WIDTH + CHANNEL_WIDTH_BYTES;
        internal static int PARAMETER_CHANNEL_DATA_TYPE = PARAMETER_HPF_CHANNEL_TYPE + HPF_CHANNEL_TYPE_BYTES;

        // Strings
        public static int PARAMETER_UNIT = PARAMETER_CHANNEL_DATA_TYPE + CHANNEL_DATA_TYPE_BYTES;
        public static int PARAMETER_INTERNAL_NAME = PARAMETER_UNIT + UNIT_BYTES;
        public static int PARAMETER_START_TRIGGER = PARAMETER_INTERNAL_NAME + INTERNAL_NAME_BYTES;
        public static int PARAMETER_STOP_TRIGGER = PARAMETER_START_TRIGGER + START_TRIGGER_BYTES;
        public static int PARAMETER_START_TIME = PARAMETER_STOP_TRIGGER + STOP_TRIGGER_BYTES;
        /// <summary>
        /// The record is CUSTOM_PARAMETER_START + 116 + 5 × STRING_BUFFER_SIZE bytes long, and the
        /// constructor sizes both _data and _parameterSize from this value.
        /// </summary>
        public static int PARAMETER_FIXED_SIZE = PARAMETER_START_TIME + START_TIME_BYTES;

        /// <summary>
        /// The text getters return these cached strings and never decode _data. A value that was
        /// cut short in _data therefore still reads back whole.
        /// </summary>
        string mUnit;
        string mInternalName;
        string mStartTrigger;
        string mStopTrigger;
        string mStartTime;

        public int HardwareChannel { get {return GetInt32(PARAMETER_HARDWARE_CHANNEL); } set { SetInt32(PARAMETER_HARDWARE_CHANNEL, value); } }
        public double ExternalGain { get {return GetDouble(PARAMETER_EXTERNAL_GAIN); } set { SetDouble(PARAMETER_EXTERNAL_GAIN, value); } }
        public double ExternalOffset { get { return GetDouble(PARAMETER_EXTERNAL_OFFSET); } set { SetDouble(PARAMETER_EXTERNAL_OFFSET, value); } }
        public double InternalGain { get { return GetDouble(PARAMETER_INTERNAL_GAIN); } set { SetDouble(PARAMETER_INTERNAL_GAIN, value); } }
        public double InternalOffset { get { return GetDouble(PARAMETER_INTERNAL_OFFSET); } set { SetDouble(PARAMETER_INTERNAL_OFFSET, value); } }
        public Int64 RequestedNumberOfSamples { get { return GetInt64(PARAMETER_REQUEST_NUMBER_SAMPLE); } set { SetInt64(PARAMETER_REQUEST_NUMBER_SAMPLE, value); } }
        public int DataIndex { get { return GetInt32(PARAMETER_DATA_INDEX); } set { SetInt32(PARAMETER_DATA_INDEX, value); } }
        public double RangeMin { get { return GetDouble(PARAMETER_RANGE_MIN); } set { SetDouble(PARAMETER_RANGE_MIN, value); } }
        public double RangeMax { get { return GetDouble(PARAMETER_RANGE_MAX); } set { SetDouble(PARAMETER_RANGE_MAX, value); } }
        public double PerChannelSampleRate { get { return GetDouble(PARAMETER_PERCHANNEL_SAMPLERATE); } set { SetDouble(PARAMETER_PERCHANNEL_SAMPLERATE, value); } }
        public double RequestedPerChannelSampleRate { get { return GetDouble(PARAMETER_REQUEST_PERCHANNEL_SAMPLERATE); } set { SetDouble(PARAMETER_REQUEST_PERCHANNEL_SAMPLERATE, value); } }
        public double PerChannelBaseFrequencyDivider { get { return GetDouble(PARAMETER_PERCHANNEL_BASE_FREQUENCY_DIVIDER); } set { SetDouble(PARAMETER_PERCHANNEL_BASE_FREQUENCY_DIVIDER, value); } }
        public int PhysicalChannelNumber { get { return GetInt32(PARAMETER_PHYSICAL_CHANNEL_NUMBER); } set { SetInt32(PARAMETER_PHYSICAL_CHANNEL_NUMBER, value); } }
        public int SystemChannelNumber { get { return GetInt32(PARAMETER_SYSTEM_CHANNEL_NUMBER); } set { SetInt32(PARAMETER_SYSTEM_CHANNEL_NUMBER, value); } }
        /// <summary>
        /// The enum is stored as its value cast to one byte and is read back by casting that byte.
        /// The setter is private, so only the constructors set the channel type and data type.
        /// </summary>
        public Global.HpfChannelType ChannelType { get {return (Global.HpfChannelType)_data[PARAMETER_HPF_CHANNEL_TYPE]; } private set { _data[PARAMETER_HPF_CHANNEL_TYPE] = (byte)value; } }
        public Global.ChannelDataType DataType { get { return (Global.ChannelDataType)_data[PARAMETER_CHANNEL_DATA_TYPE]; } private set { _data[PARAMETER_CHANNEL_DATA_TYPE] = (byte)value; } }
        public bool LogThisChannel { get { return GetBool(PARAMETER_LOG_THIS_CHANNEL); } set { SetBool(PARAMETER_LOG_THIS_CHANNEL, value); } }
        public bool UseSensorValues { get { return GetBool(PARAMETER_USE_SENSOR_VALUES); } set { SetBool(PARAMETER_USE_SENSOR_VALUES, value); } }
        public int AssignedTimeChannelIndex { get { return GetInt32(PARAMETER_ASSIGNED_TIME_CHANNEL_INDEX); } set { SetInt32(PARAMETER_ASSIGNED_TIME_CHANNEL_INDEX, value); } }
        public double TimeIncrement { get { return GetDouble(PARAMETER_TIME_INCREMENT); } set { SetDouble(PARAMETER_TIME_INCREMENT, value); } }
        public int ChannelWidth { get { return GetInt32(PARAMETER_CHANNEL_WIDTH); } set { SetInt32(PARAMETER_CHANNEL_WIDTH, value); } }

        /// <summary>
        /// Each of these reads or writes only the first byte of a text field, which is the same
        /// byte the matching string setter fills first. Whichever is set last decides that byte in
        /// _data, and the cached string does not change.
        /// </summary>
        public byte UnitOffset { get { return _data[PARAMETER_UNIT]; } set { _data[PARAMETER_UNIT] = value; } }
        public byte InternalNameOffset { get { return _data[PARAMETER_INTERNAL_NAME]; } set { _data[PARAMETER_INTERNAL_NAME] = value; } }
        public byte StartTriggerOffset { get { return _data[PARAMETER_START_TRIGGER]; } set { _data[PARAMETER_START_TRIGGER] = value; } }
        public byte StopTriggerOffset { get { return _data[PARAMETER_STOP_TRIGGER]; } set { _data[PARAMETER_STOP_TRIGGER] = value; } }
        public byte StartTimeOffset { get { return _data[PARAMETER_START_TIME]; } set { _data[PARAMETER_START_TIME] = value; } }

        /// <summary>
        /// The string setters copy the UTF-8 bytes to the field start, cut to the field size, and
        /// leave the rest of the field as it was. The setter reads value.Length, so a null throws.
        /// </summary>
        public string Unit { get { return mUnit; } set { byte[] _ns = Encoding.UTF8.GetBytes(value); Array.Copy(_ns, 0, _data, PARAMETER_UNIT, Math.Min(_ns.Length, STRING_BUFFER_SIZE)); mUnit = value; } }
        /// <summary>
        /// As with Unit, truncation counts UTF-8 bytes, not characters, so a multi-byte character
        /// that crosses the field end is cut part-way. On a freshly allocated _data, the bytes past
        /// a short string stay zero.
        /// </summary>
        public string InternalName { get { return mInternalName; } set { byte[] _ns = Encoding.UTF8.GetBytes(value); Array.Copy(_ns, 0, _data, PARAMETER_INTERNAL_NAME, Math.Min(_ns.Length, STRING_BUFFER_SIZE)); mInternalName = value; } }
        public string StartTrigger { get { return mStartTrigger; } set { byte[] _ns = Encoding.UTF8.GetBytes(value); Array.Copy(_ns, 0, _data, PARAMETER_START_TRIGGER, Math.Min(_ns.Length, STRING_BUFFER_SIZE)); mStartTrigger = value; } }
        public string StopTrigger { get { return mStopTrigger; } set { byte[] _ns = Encoding.UTF8.GetBytes(value); Array.Copy(_ns, 0, _data, PARAMETER_STOP_TRIGGER, Math.Min(_ns.Length, STRING_BUFFER_SIZE)); mStopTrigger = value; } }
        public string StartTime { get { return mStartTime; } set { byte[] _ns = Encoding.UTF8.GetBytes(value); Array.Copy(_ns, 0, _data, PARAMETER_START_TIME, Math.Min(_ns.Length, STRING_BUFFER_SIZE)); mStartTime = value; } }

        /// <summary>
        /// _data must be allocated before any property runs, because every setter writes into it.
        /// Any null among unit, internalName, startTrigger, stopTrigger and startTime throws in its
        /// setter before the numeric fields are filled.
        /// </summary>
        public TELLEMEXChannelParameter(int hardwareChannel, double externalGain, double externalOffset, double internalGain, double internalOffset,
            Int64 requestedNumberOfSamples, int dataIndex, double rangeMin, double rangeMax, double perChannelSampleRate, double requestedPerChannelSampleRate,
            double perChannelBaseFrequencyDivider, int physicalChannelNum, int systemChannelNum, bool logThisChannel, bool useSensorValues, int assignedTimeChannelIndex,
            double timeIncrement, int channelWidth, string name, string unit, string internalName, Global.HpfChannelType channelType, Global.ChannelDataType dataType, string startTrigger, string stopTrigger, string startTime) : base(name)
        {
            // TELLEMEXParameterSection switches on this type to write ParameterByteSize bytes from
            // ToByteArray and to add ChannelWidth to its samples per frame.
            this.ParameterType = TELLEMEXParameterType.Channel;
            this._parameterSize = PARAMETER_FIXED_SIZE;
            _data = new byte[PARAMETER_FIXED_SIZE];

            Unit = unit;
            InternalName = internalName;
            StartTrigger = startTrigger;
            StopTrigger = stopTrigger;
            StartTime = startTime;
            Name = name;

            HardwareChannel = hardwareChannel;
            ExternalGain = externalGain;
            ExternalOffset = externalOffset;
            InternalGain = internalGain;
            InternalOffset = internalOffset;
            RequestedNumberOfSamples = requestedNumberOfSamples;
            DataIndex = dataIndex;
            RangeMin = rangeMin;
            RangeMax = rangeMax;
            PerChannelSampleRate = perChannelSampleRate;
            RequestedPerChannelSampleRate = requestedPerChannelSampleRate;
            PerChannelBaseFrequencyDivider = perChannelBaseFrequencyDivider;
            PhysicalChannelNumber = physicalChannelNum;
            SystemChannelNumber = systemChannelNum;
            LogThisChannel = logThisChannel;
            UseSensorValues = useSensorValues;
            AssignedTimeChannelIndex = assignedTimeChannelIndex;
            TimeIncrement = timeIncrement;
            ChannelWidth = channelWidth;
            ChannelType = channelType;
            DataType = dataType;
        }

        /// <summary>
        /// Defaults: both gains 1 and both offsets 0, 1000 requested samples, and the data index,
        /// physical channel number and system channel number all equal to hardwareChannel. Logging
        /// and sensor values are on, the time channel index is -1 and the time increment is 0. It
        /// also sets a fixed internal name and trigger names, randomDataChannel with Float data,
        /// and DateTime.Now.ToString(), which uses the local clock and the current culture's
        /// format.
        /// </summary>
        public TELLEMEXChannelParameter(int hardwareChannel, 
            double rangeMin, double rangeMax, double perChannelSampleRate, double requestedPerChannelSampleRate,
            double perChannelBaseFrequencyDivider, int channelWidth, string name, string unit) : 
            this(hardwareChannel, 1, 0, 1, 0, 1000L, hardwareChannel,
            rangeMin, rangeMax, perChannelSampleRate, requestedPerChannelSampleRate,
            perChannelBaseFrequencyDivider, hardwareChannel, hardwareChannel,
            true, true, -1,  0, 
            channelWidth, name, unit, "Trigno BT", Global.HpfChannelType.randomDataChannel, Global.ChannelDataType.Float, "StartTrigger", "StopTrigger", DateTime.Now.ToString())
        {

        }
    }
}
