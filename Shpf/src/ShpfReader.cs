using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Shpf.Global;
using Shpf.Exceptions;

namespace Shpf
{
    /// <summary>
    /// Parses a file front to back: the header, then the parameter section, then float frames read
    /// one at a time from the current position.
    /// </summary>
    class ShpfReader
    {
        private Stream _stream;
        private ShpfHeader _header;

        private int _parameterCount = 0;
        private int _samplesPerFrame = 0;
        private int _totalFrames = 0;

        private int _dataOffset = 0;

        private List<ShpfChannelParameter> _parameterList;

        private int _lastAvailableTime;
        private float _baseSampleRate;

        public int ChannelCount
        {
            get { return _parameterCount; }
        }

        public int SamplesPerFrame
        {
            get { return _samplesPerFrame; }
        }

        public int LastAvailableTime
        {
            get { return _lastAvailableTime; }
        }

        public float BaseSampleRate
        {
            get { return _baseSampleRate; }
        }

        public int TotalFrames
        {
            get { return _totalFrames; }
        }

        public ShpfReader(Stream stream)
        {
            _stream = stream;

            // Order matters: each step reads on from where the previous one stopped, and
            // UpdateInfo needs both the frame count and the parameter list.
            InitHeader();
            InitParameterList();
            UpdateInfo();
        }

        /// <summary>
        /// Fields are read in file order with no skipping, so the sequence below is the layout. The
        /// frame count ends up at byte 96, the offset ShpfWritter patches.
        /// </summary>
        private void InitHeader()
        {
            _stream.Seek(0, SeekOrigin.Begin);

            // The section type byte is read only to advance the stream; it is not checked.
            byte headerSectionType = ReadByte();

            byte fileType = ReadByte();
            // The second byte identifies the format; any other value is rejected before more is
            // parsed.
            if (fileType != ShpfConstants.SHPF_FILE_TYPE)
            {
                throw new ShpfException("Not Shpf Exception");
            }

            ShpfProcessorType processorType = (ShpfProcessorType)ReadByte();

            // Offset 3. The size is taken from the file rather than from the bytes consumed here.
            int headerSize = ReadInt32();

            int headerOption = ReadInt32();

            ShpfDataSource sourceOfData = (ShpfDataSource)ReadByte();

            long startHoursEpoch = ReadInt64();
            long startMillisecondsEpoch = ReadInt64();

            int machineTemperature = ReadInt32();

            long time_of_CPU_clock_at_data_start = ReadInt64();
            long time_of_CPU_clock_at_dataframe_start = ReadInt64();
            long time_of_FPGA_clock_at_data_start = ReadInt64();
            long time_of_FPGA_clock_at_dataframe_start = ReadInt64();
            long time_of_Machine_clock_at_data_start = ReadInt64();
            long time_of_Machine_clock_at_dataframe_start = ReadInt64();
            long dataframe_number_of_first_dataframe = ReadInt64();

            int version = ReadInt32();

            int extended_header_size = ReadInt32();

            // Offset 96: 3 bytes, 2 ints, 1 byte, 9 longs and 2 ints come before it (3 + 8 + 1 +
            // 72 + 12).
            int totalFrameCount = ReadInt32();
            _totalFrames = totalFrameCount;

            // Lengths are single bytes, so each string is at most 255 UTF-8 bytes, not characters.
            byte machineSettingsStringLength = ReadByte();
            byte rfSettingsStringLength = ReadByte();
            byte dataSourceInfoStringLength = ReadByte();
            byte computerUserInfoStringLength = ReadByte();
            byte operatorInfoStringLength = ReadByte();
            byte descriptionStringLength = ReadByte();
            byte setupDescriptionStringLength = ReadByte();
            byte reservedStringLength = ReadByte();

            string machineSettingsInfo = ReadString(machineSettingsStringLength);
            string rfSettingsInfo = ReadString(rfSettingsStringLength);
            string dataSourceInfo = ReadString(dataSourceInfoStringLength);
            string computerUserInfo = ReadString(computerUserInfoStringLength);
            string operatorInfo = ReadString(operatorInfoStringLength);
            string description = ReadString(descriptionStringLength);
            string setupDescription = ReadString(setupDescriptionStringLength);
            string reservedInfo = ReadString(reservedStringLength);

            _header = new ShpfHeader(processorType, sourceOfData, startHoursEpoch, startMillisecondsEpoch, machineTemperature,
                time_of_CPU_clock_at_data_start, time_of_CPU_clock_at_dataframe_start, time_of_FPGA_clock_at_data_start,
                time_of_FPGA_clock_at_dataframe_start, time_of_Machine_clock_at_data_start, time_of_Machine_clock_at_dataframe_start,
                dataframe_number_of_first_dataframe, version, extended_header_size, totalFrameCount,
                machineSettingsInfo, rfSettingsInfo, dataSourceInfo, computerUserInfo, operatorInfo, description,
                setupDescription, reservedInfo);

            _dataOffset += headerSize;
        }

        private void InitParameterList()
        {
            _parameterList = new List<ShpfChannelParameter>();

            byte dataSectionType = ReadByte();
            byte unitSectionType = ReadByte();
            int parameterSectionSize = ReadInt32();
            _parameterCount = ReadInt32();
            _samplesPerFrame = ReadInt32();

            // Capping at int.MaxValue / 4 keeps _samplesPerFrame * 4 in ReadDataFrame from
            // overflowing. A count of zero leaves the list empty.
            if (_parameterCount < 0 || _samplesPerFrame < 0 || _samplesPerFrame > int.MaxValue / 4)
            {
                throw new ShpfException("Invalid parameter section");
            }

            for (int i = 0; i < this._parameterCount; ++i)
            {
                ShpfChannelParameter newParam = GetParameter();
                _parameterList.Add(newParam);
            }

            _dataOffset += parameterSectionSize;
        }

        /// <summary>
        /// Reads one block from the current position. Its stored size is not used to reposition the
        /// stream, so every field must be read, in order.
        /// </summary>
        public ShpfChannelParameter GetParameter()
        {
            byte type = ReadByte();
            byte sectionType = ReadByte();

            int sizeOfParameter = ReadInt32();
            int containerBlockSpan = ReadInt32();
            int channelWidth = ReadInt32();

            double maxValueALog = ReadDouble();
            double minValueALog = ReadDouble();
            double maxValueb = ReadDouble();
            double minValueb = ReadDouble();

            long numberOFSamples = ReadInt64();

            int frameIndex = ReadInt32();

            double findAlog = ReadDouble();
            double findBlog = ReadDouble();
            double scale = ReadDouble();
            double offset = ReadDouble();
            double auxValue = ReadDouble();

            int availableTime = ReadInt32();
            int offsetTime = ReadInt32();

            // Any nonzero byte reads as true.
            bool dataIsPresent = ReadBool();
            bool dataStartEndTiming = ReadBool();

            int maximumTimeBetweenSamples = ReadInt32();
            double seedValue = ReadDouble();
            int gainCode = ReadInt32();

            // Casting a byte to an enum does not validate it, so unknown codes pass through as
            // numbers.
            HpfChannelType channelType = (HpfChannelType)ReadByte();
            ChannelDataType channelDataType = (ChannelDataType)ReadByte();

            byte nameLength = ReadByte();
            byte unitsLength = ReadByte();
            byte displayFormatLength = ReadByte();
            byte reserveStringLength3 = ReadByte();
            byte reserveStringLength4 = ReadByte();
            byte reserveStringLength5 = ReadByte();

            String name = ReadString(nameLength);
            String units = ReadString(unitsLength);
            String displayFormat = ReadString(displayFormatLength);
            String reserve3 = ReadString(reserveStringLength3);
            String reserve4 = ReadString(reserveStringLength4);
            String reserve5 = ReadString(reserveStringLength5);

            ShpfChannelParameter param = new ShpfChannelParameter(channelWidth, maxValueALog, minValueALog, maxValueb, minValueb, numberOFSamples, frameIndex,
                findAlog, findBlog, scale, offset, auxValue, availableTime, offsetTime, dataIsPresent, dataStartEndTiming,
                maximumTimeBetweenSamples, seedValue, gainCode, name, units, displayFormat, channelType, channelDataType,
                reserve3, reserve4, reserve5);

            return param;
        }

        /// <summary>
        /// Both values come from the widest channel. With no channels both are 0. Example: width
        /// 100 and 50 frames give a rate of 100 and a last time of 5000.
        /// </summary>
        private void UpdateInfo()
        {
            int maxChannelWidth = 0;
            for (int i = 0; i < _parameterList.Count; ++i)
            {
                if (_parameterList[i].ChannelWidth >= maxChannelWidth)
                {
                    maxChannelWidth = _parameterList[i].ChannelWidth;
                }
            }

            _baseSampleRate = (float)maxChannelWidth;
            _lastAvailableTime = maxChannelWidth * _totalFrames;
        }

        public ShpfHeader GetHeader()
        {
            return _header;
        }

        public List<ShpfChannelParameter> ReadParameterList()
        {
            return _parameterList;
        }

        internal byte ReadByte()
        {
            int val = _stream.ReadByte();
            if (val == -1)
            {
                throw new EndOfStreamException();
            }
            return (byte)val;
        }

        internal sbyte ReadSByte()
        {
            int val = _stream.ReadByte();
            if (val == -1)
            {
                throw new EndOfStreamException();
            }
            return (sbyte)val;
        }

        internal bool ReadBool()
        {
            byte val = ReadByte();
            // Nonzero means true.
            return Convert.ToBoolean(val);
        }

        /// <summary>
        /// BitConverter uses the host byte order, the same order ShpfWritter writes in.
        /// </summary>
        internal double ReadDouble()
        {
            byte[] bytes = ReadBytes(8);
            return BitConverter.ToDouble(bytes, 0);
        }

        internal int ReadInt32()
        {
            byte[] bytes = ReadBytes(4);
            return BitConverter.ToInt32(bytes, 0);
        }

        internal long ReadInt64()
        {
            byte[] bytes = ReadBytes(8);
            return BitConverter.ToInt64(bytes, 0);
        }

        /// <summary>
        /// A count of 0 reads nothing and returns an empty string.
        /// </summary>
        internal String ReadString(int count)
        {
            byte[] bytes = ReadBytes(count);
            return Encoding.UTF8.GetString(bytes, 0, count);
        }

        internal byte[] ReadBytes(int count)
        {
            // On seekable streams, a corrupt length fails here before a large buffer is allocated.
            if (count < 0 || (_stream.CanSeek && count > _stream.Length - _stream.Position))
            {
                throw new EndOfStreamException();
            }

            byte[] result = new byte[count];

            int numRead = 0;
            // Stream.Read may return fewer bytes than asked, so keep reading until it returns 0
            // (end of stream).
            do
            {
                int n = _stream.Read(result, numRead, (count - numRead));
                if (n == 0)
                {
                    break;
                }
                numRead += n;
            } while (numRead < count);

            if (numRead != result.Length)
            {
                throw new EndOfStreamException();
            }

            return result;
        }

        /// <summary>
        /// Each sample is 4 bytes, so 8 samples read 32. Reading past the last frame throws
        /// EndOfStreamException.
        /// </summary>
        public float[] ReadDataFrame()
        {
            byte[] frameData = ReadBytes(_samplesPerFrame * 4);
            float[] floats = new float[_samplesPerFrame];
            Buffer.BlockCopy(frameData, 0, floats, 0, frameData.Length);
            return floats;
        }
    }
}
