/*
 * Keeps one channel's settings in a single byte array laid out as a file record. The record is a
 * 132-byte fixed block of numbers, flags, two type bytes and six length bytes, followed by six
 * UTF-8 strings written back to back. The full constructor measures the strings first, allocates
 * the array at exactly 132 plus their byte counts, then writes each field through typed
 * properties. Those properties read and write their slot of the array in place through small
 * BitConverter helpers. The shorter constructor forwards to the full one with fixed defaults.
 * ToByteArray hands out the array for whole-record copies, and ParameterByteSize tells the copier
 * how many bytes to take.
 */
using System;
using System.Text;

namespace Shpf
{
    // 解析ShpfChannelParameter
    public class ShpfChannelParameter
    {
        /// <summary>
        /// 参数列表
        /// </summary>
        private byte[] _data;

        /// <summary>
        /// 每个通道参数的长度
        /// </summary>
        private int _parameterSize;

        /// <summary>
        /// 用字节存储可变字符串参数的偏移值
        /// </summary>
        private byte _nameOffset;
        /// <summary>
        /// Like _nameOffset, each of these keeps a string's UTF-8 byte count as computed in the
        /// constructor, not a position. The same counts are also written into bytes 126 to 131 of
        /// the record.
        /// </summary>
        private byte _unitOffset;
        private byte _internalNameOffset;
        private byte _startTriggerOffset;
        private byte _stopTriggerOffset;
        private byte _startTimeOffset;

        // 变长 = 固定参数长度 + 变长偏移值
        public int ParameterByteSize { get { return _parameterSize; } }

        /// <summary>
        /// 固定长度参数
        /// </summary>

        // 参数偏移值
        public int Offset
        {
            // Reads the four bytes starting at position 0, which are the same bytes covered by the
            // start, reserve and offset slots. The constructors never write bytes 0 to 9, so a
            // freshly built record returns 0 here.
            get { return GetInt32(PARAMETER_START); }
            private set { SetInt32(PARAMETER_START, value); }
        }

        // 硬件通道
        public int HardwareChannel
        {
            // A four-byte int at bytes 10 to 13. Each numeric property maps to its own fixed slot
            // in the same array, so setting one never touches another's bytes.
            get { return GetInt32(PARAMETER_HARDWARE_CHANNEL); }
            set { SetInt32(PARAMETER_HARDWARE_CHANNEL, value); }
        }

        // 外部Gain
        public double ExternalGain
        {
            // Doubles take eight bytes each: 14 to 21 here, then 22, 30 and 38 for the following
            // external offset and internal gain and offset. The short constructor stores gain 1
            // and offset 0 for both pairs.
            get { return GetDouble(PARAMETER_EXTERNAL_GAIN); }
            set { SetDouble(PARAMETER_EXTERNAL_GAIN, value); }
        }

        // 外部Offset
        public double ExternalOffset
        {
            get { return GetDouble(PARAMETER_EXTERNAL_OFFSET); }
            set { SetDouble(PARAMETER_EXTERNAL_OFFSET, value); }
        }

        // 内部Gain
        public double InternalGain
        {
            get { return GetDouble(PARAMETER_INTERNAL_GAIN); }
            set { SetDouble(PARAMETER_INTERNAL_GAIN, value); }
        }

        // 内部Offset
        public double InternalOffset
        {
            get { return GetDouble(PARAMETER_INTERNAL_OFFSET); }
            set { SetDouble(PARAMETER_INTERNAL_OFFSET, value); }
        }

        // 请求采样个数
        public long RequestedNumberOfSamples
        {
            // A long at bytes 46 to 53. The short constructor stores 1000.
            get { return GetInt64(PARAMETER_REQUEST_NUMBER_SAMPLE); }
            set { SetInt64(PARAMETER_REQUEST_NUMBER_SAMPLE, value); }
        }

        // 通道索引
        public int DataIndex
        {
            // An int at bytes 54 to 57. The short constructor fills it with the hardware channel
            // number, as it does for the physical and system channel numbers.
            get { return GetInt32(PARAMETER_DATA_INDEX); }
            set { SetInt32(PARAMETER_DATA_INDEX, value); }
        }

        // 通道最低值
        public double RangeMin
        {
            // RangeMin and RangeMax are adjacent doubles at 58 to 65 and 66 to 73, followed by the
            // two sample rates at 74 and 82.
            get { return GetDouble(PARAMETER_RANGE_MIN); }
            set { SetDouble(PARAMETER_RANGE_MIN, value); }
        }

        // 通道最大值
        public double RangeMax
        {
            get { return GetDouble(PARAMETER_RANGE_MAX); }
            set { SetDouble(PARAMETER_RANGE_MAX, value); }
        }

        // 每秒采样率
        public double PerChannelSampleRate
        {
            get { return GetDouble(PARAMETER_PERCHANNEL_SAMPLERATE); }
            set { SetDouble(PARAMETER_PERCHANNEL_SAMPLERATE, value); }
        }

        // 请求每秒采样率
        public double RequestedPerChannelSampleRate
        {
            get { return GetDouble(PARAMETER_REQUEST_PERCHANNEL_SAMPLERATE); }
            set { SetDouble(PARAMETER_REQUEST_PERCHANNEL_SAMPLERATE, value); }
        }

        // 系统帧频
        public double PerChannelBaseFrequencyDivider
        {
            // A double at bytes 90 to 97, read and written like the other doubles.
            get { return GetDouble(PARAMETER_PERCHANNEL_BASE_FREQUENCY_DIVIDER); }
            set { SetDouble(PARAMETER_PERCHANNEL_BASE_FREQUENCY_DIVIDER, value); }
        }

        // 物理通道
        public int PhysicalChannelNumber
        {
            // An int at bytes 98 to 101, followed directly by SystemChannelNumber at 102 to 105.
            get { return GetInt32(PARAMETER_PHYSICAL_CHANNEL_NUMBER); }
            set { SetInt32(PARAMETER_PHYSICAL_CHANNEL_NUMBER, value); }
        }

        // 系统通道
        public int SystemChannelNumber
        {
            get { return GetInt32(PARAMETER_SYSTEM_CHANNEL_NUMBER); }
            set { SetInt32(PARAMETER_SYSTEM_CHANNEL_NUMBER, value); }
        }

        // 通道类型
        public Global.HpfChannelType ChannelType
        {
            // The channel type occupies the single byte at 124. The enum value is cast to byte on
            // write and back on read, so only values that fit in a byte survive the round trip.
            get { return (Global.HpfChannelType)_data[PARAMETER_HPF_CHANNEL_TYPE]; }
            // Private, so the type is fixed once a constructor has set it.
            private set { _data[PARAMETER_HPF_CHANNEL_TYPE] = (byte)value; }
        }

        // 数据类型：Int，Float
        public Global.ChannelDataType DataType
        {
            // Byte 125, handled the same way as ChannelType and likewise only set by the
            // constructor.
            get { return (Global.ChannelDataType)_data[PARAMETER_CHANNEL_DATA_TYPE]; }
            private set { _data[PARAMETER_CHANNEL_DATA_TYPE] = (byte)value; }
        }

        // 是否存储
        public bool LogThisChannel
        {
            // Each flag uses one byte: 106 here and 107 for UseSensorValues. GetBool and SetBool
            // describe the encoding; the short constructor sets both flags to true.
            get { return GetBool(PARAMETER_LOG_THIS_CHANNEL); }
            set { SetBool(PARAMETER_LOG_THIS_CHANNEL, value); }
        }
        // 读取传感器阈值
        public bool UseSensorValues
        {
            get { return GetBool(PARAMETER_USE_SENSOR_VALUES); }
            set { SetBool(PARAMETER_USE_SENSOR_VALUES, value); }
        }
        // 时间通道索引
        public int AssignedTimeChannelIndex
        {
            // An int at bytes 108 to 111. The short constructor stores -1.
            get { return GetInt32(PARAMETER_ASSIGNED_TIME_CHANNEL_INDEX); }
            set { SetInt32(PARAMETER_ASSIGNED_TIME_CHANNEL_INDEX, value); }
        }
        // 时间每帧增量
        public double TimeIncrement
        {
            // A double at bytes 112 to 119. The short constructor stores 0.
            get { return GetDouble(PARAMETER_TIME_INCREMENT); }
            set { SetDouble(PARAMETER_TIME_INCREMENT, value); }
        }
        // 每帧采样个数
        public int ChannelWidth
        {
            // An int at bytes 120 to 123, the last numeric slot. ShpfParameterSection adds this
            // value up over all channels to get the samples per frame.
            get { return GetInt32(PARAMETER_CHANNEL_WIDTH); }
            set { SetInt32(PARAMETER_CHANNEL_WIDTH, value); }
        }

        /// <summary>
        /// 可变长度参数
        /// </summary>
        // 通道名称偏移值
        public byte NameOffset
        {
            // Holds the byte length of the name, not a position. The strings start at byte 132 in
            // the order name, unit, internal name, start trigger, stop trigger and start time, so
            // each begins where the sum of the earlier lengths ends. Setting this rewrites only
            // this byte; the string bytes and the Name property stay as the constructor left them.
            get { return _data[PARAMETER_NAME]; }
            set { _data[PARAMETER_NAME] = value; }
        }
        // 物理单位
        public byte UnitOffset
        {
            // Byte 127 holds the unit's length. The unit begins at 132 plus the name length.
            get { return _data[PARAMETER_UNIT]; }
            set { _data[PARAMETER_UNIT] = value; }
        }
        // 设备名称
        public byte InternalNameOffset
        {
            // Byte 128 holds the internal name's length. That string begins after the name and the
            // unit.
            get { return _data[PARAMETER_INTERNAL_NAME]; }
            set { _data[PARAMETER_INTERNAL_NAME] = value; }
        }
        // 开始触发
        public byte StartTriggerOffset
        {
            // Bytes 129 and 130 hold the lengths of the two trigger strings, which follow the
            // internal name.
            get { return _data[PARAMETER_START_TRIGGER]; }
            set { _data[PARAMETER_START_TRIGGER] = value; }
        }
        // 结束触发
        public byte StopTriggerOffset
        {
            get { return _data[PARAMETER_STOP_TRIGGER]; }
            set { _data[PARAMETER_STOP_TRIGGER] = value; }
        }
        // 开始时间
        public byte StartTimeOffset
        {
            // Byte 131 holds the length of the start time, the last string in the record. It ends
            // exactly at ParameterByteSize.
            get { return _data[PARAMETER_START_TIME]; }
            set { _data[PARAMETER_START_TIME] = value; }
        }

        // 通道名称
        public string Name { get; private set; }
        // 物理单位
        public string Unit { get; private set; }
        // 设备名称
        public string InternalName { get; private set; }
        // 开始触发
        public string StartTrigger { get; private set;}
        // 结束触发
        public string StopTrigger { get; private set; }
        // 开始时间
        public string StartTime { get; private set; }

        /// <summary>
        /// 各个参数的偏移值
        /// </summary>

        private readonly int PARAMETER_START = 0;
        /// <summary>
        /// 0
        /// int 设备偏移值
        /// </summary>
        private readonly int PARAMETER_RESERVE = 1;
        /// <summary>
        /// 2
        /// int 
        /// </summary>
        private readonly int PARAMETER_OFFSET = 2;
        /// <summary>
        /// 6
        /// int 第6个字节之后，通道参数结束，然后是data参数
        /// </summary>
        private readonly int PARAMETER_SIZE = 6;
        /// <summary>
        /// 10
        /// int 通道在硬件通道中的索引，在有保留通道的情况下，索引不是从0开始的，比如24路全部有的下的通道索引
        /// </summary>
        private readonly int PARAMETER_HARDWARE_CHANNEL = 10;
        /// <summary>
        /// 14
        /// double 外部Gain的百分比值，主要是面向传感器来说的，先通过外部Gain，再通过内部Gain
        /// </summary>
        private readonly int PARAMETER_EXTERNAL_GAIN = 14;
        /// <summary>
        /// 22
        /// doubl 外部Offset
        /// </summary>
        private readonly int PARAMETER_EXTERNAL_OFFSET = 22;
        /// <summary>
        /// 30
        /// double 内部Gain
        /// </summary>
        private readonly int PARAMETER_INTERNAL_GAIN = 30;
        /// <summary>
        /// 38
        /// double 内部Offset
        /// </summary>
        private readonly int PARAMETER_INTERNAL_OFFSET = 38;
        /// <summary>
        /// 46
        /// long 设备将要产生数据的总数量。如果设备是被设置为一直采样的话，那么该属性的值为-1
        /// </summary>
        private readonly int PARAMETER_REQUEST_NUMBER_SAMPLE = 46;
        /// <summary>
        /// 54
        /// int 通道在数据列表中的索引值（可与硬件通道值一样，但在将保留通道的情况下，是不一致的，此时应该使用该属性值为索引来读取数据）
        /// </summary>
        private readonly int PARAMETER_DATA_INDEX = 54;
        /// <summary>
        /// 58
        /// double 通道最低值（针对临床，用于表示通道在半量程时的值）
        /// </summary>
        private readonly int PARAMETER_RANGE_MIN = 58;
        /// <summary>
        /// 66
        /// double 通道最高值
        /// </summary>
        private readonly int PARAMETER_RANGE_MAX = 66;
        /// <summary>
        /// 74
        /// double 通道采样率
        /// </summary>
        private readonly int PARAMETER_PERCHANNEL_SAMPLERATE = 74;
        /// <summary>
        /// 82
        /// double 我们请求的每秒总的采样率
        /// </summary>
        private readonly int PARAMETER_REQUEST_PERCHANNEL_SAMPLERATE = 82;
        /// <summary>
        /// 90
        /// double 系统帧频
        /// </summary>
        private readonly int PARAMETER_PERCHANNEL_BASE_FREQUENCY_DIVIDER = 90;
        /// <summary>
        /// 98
        /// int 物理通道数量（每个设备的通道数量是预定的，一般是分区的）
        /// </summary>
        private readonly int PARAMETER_PHYSICAL_CHANNEL_NUMBER = 98;
        /// <summary>
        /// 102
        /// int 系统设备通道数量（包含保留通道）
        /// </summary>
        private readonly int PARAMETER_SYSTEM_CHANNEL_NUMBER = 102;
        /// <summary>
        /// 106
        /// bool 是否存储当前通道的数据
        /// </summary>
        private readonly int PARAMETER_LOG_THIS_CHANNEL = 106;
        /// <summary>
        /// 107
        /// bool 读取传感器阈值
        /// </summary>
        private readonly int PARAMETER_USE_SENSOR_VALUES = 107;
        /// <summary>
        /// 108
        /// int 时间通道的索引（意义是，如果当前是数据通道，那么当前通道该如何获取时间呢？如果方便起见，采用下乘，每个数据通道对应一个时间信道，那么时间通道索引值则为所对应的时间信道索引值）
        /// </summary>
        private readonly int PARAMETER_ASSIGNED_TIME_CHANNEL_INDEX = 108;
        /// <summary>
        /// 112
        /// double 以秒为单位，每两个读取数据值之间的时间间隔（相当于采样率的倒数）
        /// </summary>
        private readonly int PARAMETER_TIME_INCREMENT = 112;
        /// <summary>
        /// 120
        /// int 每一帧数据包含的个数（普通通道就是该值为1）
        /// </summary>
        private readonly int PARAMETER_CHANNEL_WIDTH = 120;       //结束后，通道参数结束

        /// <summary>
        /// 124
        /// byte 通道类型
        /// </summary>
        private readonly int PARAMETER_HPF_CHANNEL_TYPE = 124;
        /// <summary>
        /// 125
        /// byte 通道中采样值的数据类型 
        /// </summary>
        private readonly int PARAMETER_CHANNEL_DATA_TYPE = 125;
        /// <summary>
        /// 126
        /// string 存储该通道名称的偏移值
        /// </summary>
        private readonly int PARAMETER_NAME = 126;
        /// <summary>
        /// 127
        /// string 物理单位
        /// </summary>
        private readonly int PARAMETER_UNIT = 127;
        /// <summary>
        /// 128
        /// string 通道设备的名称
        /// </summary>
        private readonly int PARAMETER_INTERNAL_NAME = 128;
        /// <summary>
        /// 129
        /// string 触发开始采样的类型
        /// </summary>
        private readonly int PARAMETER_START_TRIGGER = 129;
        /// <summary>
        /// 130
        /// string 触发停止采样的类型
        /// </summary>
        private readonly int PARAMETER_STOP_TRIGGER = 130;
        /// <summary>
        /// 131
        /// string 开始采样的时间
        /// </summary>
        private readonly int PARAMETER_START_TIME = 131;           //结束后，可变长度参数信息结束
        /// <summary>
        /// 132
        /// ------------
        /// </summary>
        private readonly int PARAMETER_FIXED_SIZE = 132;

        /// <summary>
        /// 使用全部参数初始化变量
        ///  _data成为一个字节数组
        /// </summary>
        public ShpfChannelParameter(
            int hardwareChannel, 					// 通道序号             
            double externalGain,						// 传感器的灵敏度
            double externalOffset,					// 传感器的偏移值
            double internalGain,						// 适配器的增益率
            double internalOffset,					// 适配器的偏移值
            long requestedNumberOfSamples,			// 整个实验将要产生数据的总数量
            int dataIndex,							// 通道数据索引
            double rangeMin,							// 模拟量最小电压值
            double rangeMax,							// 模拟量最大电压值
            double perChannelSampleRate,				// 每个通道每秒产生的数据量
            double requestedPerChannelSampleRate,		// 每帧时钟采用的每路的总的采样率
            double perChannelBaseFrequencyDivider,
            int physicalChannelNum,					// 物理通道
            int systemChannelNum,						// 系统层通道
            bool logThisChannel,						// 是否采样
            bool useSensorValues,					// 读取传感器阈值
            int assignedTimeChannelIndex,				// 时间通道索引
            double timeIncrement,						// 采样点的时间增量
            int channelWidth,							// 一帧中每个通道采样的个数
            string name,								// 通道名称
            string unit,								// 物理单位
            string internalName,						// 设备名称
            Global.HpfChannelType channelType,			// 通道类型
            Global.ChannelDataType dataType,			// 数据类型
            string startTrigger,						// 触发方式：时间、数值、事件触发
            string stopTrigger,						// 结束方式
            string startTime							// 开始时间
            )
        {
            // 各可变长参数的字节数
            _nameOffset = (byte)Encoding.UTF8.GetByteCount(name);
            // Each cast keeps only the low eight bits of a count, so the length bytes match the
            // copied strings only while every string is at most 255 bytes long. A null string
            // makes GetByteCount throw before the array is created.
            _unitOffset = (byte)Encoding.UTF8.GetByteCount(unit);
            _internalNameOffset = (byte)Encoding.UTF8.GetByteCount(internalName);
            _startTriggerOffset = (byte)Encoding.UTF8.GetByteCount(startTrigger);
            _stopTriggerOffset = (byte)Encoding.UTF8.GetByteCount(stopTrigger);
            _startTimeOffset = (byte)Encoding.UTF8.GetByteCount(startTime);
            // The strings are also kept as given in these properties. The byte array holds only
            // their encoded bytes.
            Name = name;
            Unit = unit;
            InternalName = internalName;
            StartTrigger = startTrigger;
            StopTrigger = stopTrigger;
            StartTime = startTime;

            // 每个通道参数的总长度
            _parameterSize = _nameOffset + _unitOffset + _internalNameOffset + _startTriggerOffset + _stopTriggerOffset + _startTimeOffset + PARAMETER_FIXED_SIZE;
            // Example: name "Ch1" (3 bytes), unit "mV" (2), internal name "Dev" (3), triggers "A"
            // and "B" (1 each) and a 10-byte start time add up to 20, so the array is 152 bytes.
            // The new array is all zeros, which is what bytes 0 to 9 keep.
            _data = new byte[_parameterSize];
            // 数字型
            HardwareChannel = hardwareChannel;
            // These setters write straight into _data, so they must run after the allocation
            // above. Their order among themselves does not matter because no two slots overlap.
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
            // 类型型
            ChannelType = channelType;
            DataType = dataType;
            // 可变长
            NameOffset = _nameOffset;
            // The length bytes 126 to 131 repeat the counts computed above. A reader can use them
            // to split the string area without decoding it.
            UnitOffset = _unitOffset;
            InternalNameOffset = _internalNameOffset;
            StartTriggerOffset = _startTriggerOffset;
            StopTriggerOffset = _stopTriggerOffset;
            StartTimeOffset = _startTimeOffset;
            // 复制字符串
            int offset = PARAMETER_FIXED_SIZE;
            // Copies exactly the counted number of bytes. With the example above, the name fills
            // 132 to 134 and the unit 135 to 136.
            Array.Copy(Encoding.UTF8.GetBytes(name), 0, _data, offset, _nameOffset);
            // The offset advances by each length, so every string starts right after the previous
            // one with no separator or terminator.
            offset += _nameOffset;
            Array.Copy(Encoding.UTF8.GetBytes(unit), 0, _data, offset, _unitOffset);
            offset += _unitOffset;
            Array.Copy(Encoding.UTF8.GetBytes(internalName), 0, _data, offset, _internalNameOffset);
            offset += _internalNameOffset;
            Array.Copy(Encoding.UTF8.GetBytes(startTrigger), 0, _data, offset, _startTriggerOffset);
            offset += _startTriggerOffset;
            Array.Copy(Encoding.UTF8.GetBytes(stopTrigger), 0, _data, offset, _stopTriggerOffset);
            offset += _stopTriggerOffset;
            // The start time is copied last and ends at the array's final byte, so the offset is
            // not advanced again.
            Array.Copy(Encoding.UTF8.GetBytes(startTime), 0, _data, offset, _startTimeOffset);
        }

        /// <summary>
        /// 使用SR的参数初始化
        /// </summary>
        /// <param name="hardwareChannel"></param>
        /// <param name="rangeMin"></param>
        /// <param name="rangeMax"></param>
        /// <param name="perChannelSampleRate"></param>
        /// <param name="requestedPerChannelSampleRate"></param>
        /// <param name="perChannelBaseFrequencyDivider"></param>
        /// <param name="channelWidth"></param>
        /// <param name="name"></param>
        /// <param name="unit"></param>
        public ShpfChannelParameter(
            int hardwareChannel, 					// 通道序号             
            double rangeMin,							// 模拟量最小电压值
            double rangeMax,							// 模拟量最大电压值
            double perChannelSampleRate,				// 每个通道每秒产生的数据量
            double requestedPerChannelSampleRate,     // 每帧时钟采用的每路的总的采样率
            double perChannelBaseFrequencyDivider,
            int channelWidth,							// 一帧中每个通道采样的个数
            string name,								// 通道名称
            string unit								// 物理单位
            )

        : this(hardwareChannel,								// 通道序号             
        1, 												// 传感器的灵敏度
        0,												// 传感器的偏移值
        1,												// 适配器的增益率
        0,												// 适配器的偏移值
        1000,											// 整个实验将要产生数据的总数量
        hardwareChannel,									// 通道数据索引
        rangeMin,										// 模拟量最小电压值
        rangeMax,										// 模拟量最大电压值
        perChannelSampleRate,							// 每个通道每秒产生的数据量
        requestedPerChannelSampleRate,					// 每帧时钟采用的每路的总的采样率
        perChannelBaseFrequencyDivider,
        hardwareChannel,									// 物理通道
        hardwareChannel,									// 系统层通道
        true,											// 是否采样
        true,											// 读取传感器阈值
        -1,												// 时间通道索引
        0,												// 采样点的时间增量
        channelWidth,									// 一帧中采样的个数
        name,											// 通道名称
        unit,											// 物理单位
        "Trigno BT",									// 设备名称
        Global.HpfChannelType.randomDataChannel,		// 通道类型
        Global.ChannelDataType.Float,					// 数据类型
        "StartTrigger",									// 触发方式
        "StopTrigger",									// 结束方式
        DateTime.Now.ToString()							// 开始时间
        )
        { }


        #region 关联ShpfFile类

        // 获取byte[] value
        internal byte[] ToByteArray()
        {
            // Returns the array itself rather than a copy. Property writes made afterwards show up
            // in what the caller holds, and the caller's changes show up in the properties.
            return _data;
        }

        #endregion
        #region 处理int64

        /// <summary>
        /// Writes the eight bytes BitConverter produces, in the platform's byte order, into the
        /// slot at index. The int and double setters follow the same pattern with their own sizes.
        /// </summary>
        private void SetInt64(int index, long value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, _data, index, sizeof(long));
        }

        private long GetInt64(int index)
        {
            // Reads eight bytes from index. Every fixed slot lies within the first 132 bytes,
            // which every record has.
            return BitConverter.ToInt64(_data, index);
        }
        #endregion

        #region 处理int32
        private int GetInt32(int index)
        {
            return BitConverter.ToInt32(_data, index);
        }

        private void SetInt32(int index, int value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, _data, index, sizeof(int));
        }
        #endregion

        #region 处理double
        private void SetDouble(int index, double value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, _data, index, sizeof(double));
        }

        private double GetDouble(int index)
        {
            return BitConverter.ToDouble(_data, index);
        }
        #endregion

        #region bool
        private void SetBool(int index, Boolean value)
        {
            // Convert.ToByte stores true as 1 and false as 0.
            _data[index] = Convert.ToByte(value);
        }

        private Boolean GetBool(int index)
        {
            // BitConverter.ToBoolean treats any nonzero byte as true, so only a stored 0 reads as
            // false.
            return BitConverter.ToBoolean(_data, index);
        }
        #endregion
    }
}
