/*
 * Parses a Shpf stream eagerly and in sequence: the constructor seeks to the start, decodes the
 * fixed header, then reads the parameter section with one record per channel, and derives summary
 * values from the channel widths. Reading stops just past the last parameter record, which is
 * where each later ReadDataFrame call picks up and consumes the next frame as raw floats.
 * Multi-byte values go through BitConverter, so they are decoded in the host's byte order. Every
 * primitive read throws EndOfStreamException on short input, so a truncated file fails inside the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Shpf.Global;
using Shpf.Exceptions;

namespace Shpf
{
    /// <summary>
    /// The constructor's three steps must keep their order, because each one reads from wherever
    /// the previous one left the stream.
    /// </summary>
    class ShpfReader
    {
        /// <summary>
        /// The stream must support Seek, since InitHeader seeks to offset 0; ReadBytes checks
        /// remaining length only when CanSeek is true.
        /// </summary>
        private Stream _stream;
        private ShpfHeader _header;

        private int _parameterCount = 0;
        private int _samplesPerFrame = 0;
        private int _totalFrames = 0;

        /// <summary>
        /// Sums the header's declared size and the parameter section's declared size, not the
        /// number of bytes actually consumed.
        /// </summary>
        private int _dataOffset = 0;

        private List<ShpfChannelParameter> _parameterList;

        /// <summary>
        /// Both values come from the widest channel in UpdateInfo.
        /// </summary>
        private int _lastAvailableTime;
        private float _baseSampleRate;

        /// <summary>
        /// Taken from the parameter section's count, not from the header's own channel-number
        /// field.
        /// </summary>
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

        /// <summary>
        /// A malformed or truncated stream makes this constructor throw ShpfException or
        /// EndOfStreamException.
        /// </summary>
        public ShpfReader(Stream stream)
        {
            _stream = stream;

            InitHeader();
            InitParameterList();
            UpdateInfo();
        }

        /// <summary>
        /// The reads below follow the on-disk field order and must not be reordered: each one
        /// advances the stream by its size (1 byte for tags and lengths, 4 for Int32, 8 for Int64
        /// and double).
        /// </summary>
        private void InitHeader()
        {
            _stream.Seek(0, SeekOrigin.Begin);

            // Read only to step past it; its value is not compared with anything.
            byte headerSectionType = ReadByte();

            byte fileType = ReadByte();
            // Only this byte is validated, and a mismatch aborts before the rest of the header is
            // read.
            if (fileType != ShpfConstants.SHPF_FILE_TYPE)
            {
                throw new ShpfException("Not Shpf Exception");
            }

            ShpfProcessorType processorType = (ShpfProcessorType)ReadByte();

            int headerSize = ReadInt32();

            int headerOffset = ReadInt32();

            ShpfDataSource dataSource = (ShpfDataSource)ReadByte();

            long chunkID = ReadInt64();
            long chunkSize = ReadInt64();

            int creatorID = ReadInt32();

            long version = ReadInt64();
            long indexChunkOffset = ReadInt64();
            long testRunID = ReadInt64();
            long setRunID = ReadInt64();
            long repRunID = ReadInt64();
            long subjectID = ReadInt64();
            long operatorID = ReadInt64();

            // Kept only inside the header object; ChannelCount comes from the parameter section
            // instead.
            int channelNum = ReadInt32();

            int samplePerFrame = ReadInt32();

            int totalFrameCount = ReadInt32();
            _totalFrames = totalFrameCount;

            // All eight length bytes come first and the strings follow in the same order, so each
            // string is at most 255 bytes of UTF-8.
            byte recordDateLength = ReadByte();
            byte testRunNameLength = ReadByte();
            byte setRunNameLength = ReadByte();
            byte repRunNameLength = ReadByte();
            byte testConfigNameLength = ReadByte();
            byte subjectNameLength = ReadByte();
            byte operatorNameLength = ReadByte();
            byte commentsLength = ReadByte();

            string recordDate = ReadString(recordDateLength);
            string testRunName = ReadString(testRunNameLength);
            string setRunName = ReadString(setRunNameLength);
            string repRunName = ReadString(repRunNameLength);
            string testConfigName = ReadString(testConfigNameLength);
            string subjectName = ReadString(subjectNameLength);
            string operatorName = ReadString(operatorNameLength);
            string comments = ReadString(commentsLength);

            _header = new ShpfHeader(processorType, dataSource, chunkID, chunkSize, creatorID,
                version, indexChunkOffset, testRunID,
                setRunID, repRunID, subjectID,
                operatorID, channelNum, samplePerFrame, totalFrameCount,
                recordDate, testRunName, setRunName, repRunName, testConfigName, subjectName,
                operatorName, comments);

            // Uses the size declared in the stream, which can differ from the bytes read above.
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

            // Rejects negative counts and caps the sample count so that _samplesPerFrame * 4 in
            // ReadDataFrame cannot overflow: int.MaxValue / 4 = 536870911, and 536870911 * 4 =
            // 2147483644.
            if (_parameterCount < 0 || _samplesPerFrame < 0 || _samplesPerFrame > int.MaxValue / 4)
            {
                throw new ShpfException("Invalid parameter section");
            }

            // Records are read back to back; a large count is bounded only by the data, since a
            // record read past the end throws EndOfStreamException.
            for (int i = 0; i < this._parameterCount; ++i)
            {
                ShpfChannelParameter newParam = GetParameter();
                _parameterList.Add(newParam);
            }

            _dataOffset += parameterSectionSize;
        }

        /// <summary>
        /// Reads one parameter record from the current stream position, using the same
        /// length-then-strings layout as the header.
        /// </summary>
        public ShpfChannelParameter GetParameter()
        {
            // Both leading tag bytes are consumed without validation.
            byte type = ReadByte();
            byte sectionType = ReadByte();

            // These values are read to advance the stream; the next record starts directly after
            // this one's strings, whatever parameterSize holds.
            int parameterOffset = ReadInt32();
            int parameterSize = ReadInt32();
            int hardwareChannel = ReadInt32();

            double externalGain = ReadDouble();
            double externalOffset = ReadDouble();
            double internalGain = ReadDouble();
            double internalOffset = ReadDouble();

            long requestedNumberOfSamples = ReadInt64();

            int dataIndex = ReadInt32();

            double rangeMin = ReadDouble();
            double rangeMax = ReadDouble();
            double perChannelSampleRate = ReadDouble();
            double requestedPerChannelSampleRate = ReadDouble();
            double perChannelBaseFrequencyDivider = ReadDouble();

            int physicalChannelNum = ReadInt32();
            int systemChannelNum = ReadInt32();

            // ReadBool turns any non-zero byte into true.
            bool logThisChannel = ReadBool();
            bool useSensorValues = ReadBool();

            int assignedTimeChannelIndex = ReadInt32();
            double timeIncrement = ReadDouble();
            int channelWidth = ReadInt32();

            HpfChannelType channelType = (HpfChannelType)ReadByte();
            ChannelDataType channelDataType = (ChannelDataType)ReadByte();

            byte nameLength = ReadByte();
            byte unitLength = ReadByte();
            byte internalNameLength = ReadByte();
            byte startTriggerLength = ReadByte();
            byte stopTriggerLength = ReadByte();
            byte startTimeLength = ReadByte();

            String name = ReadString(nameLength);
            String unit = ReadString(unitLength);
            String internalName = ReadString(internalNameLength);
            String startTrigger = ReadString(startTriggerLength);
            String stopTrigger = ReadString(stopTriggerLength);
            String startTime = ReadString(startTimeLength);

            ShpfChannelParameter param = new ShpfChannelParameter(hardwareChannel, externalGain, externalOffset, internalGain, internalOffset, requestedNumberOfSamples, dataIndex,
                rangeMin, rangeMax, perChannelSampleRate, requestedPerChannelSampleRate, perChannelBaseFrequencyDivider, physicalChannelNum, systemChannelNum, logThisChannel, useSensorValues,
                assignedTimeChannelIndex, timeIncrement, channelWidth, name, unit, internalName, channelType, channelDataType,
                startTrigger, stopTrigger, startTime);

            return param;
        }

        /// <summary>
        /// Takes the largest ChannelWidth across all channels, and with no channels both results
        /// are 0. Example: widths 100 and 250 with 40 total frames give BaseSampleRate 250 and
        /// LastAvailableTime 250 * 40 = 10000.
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

            _baseSampleRate = maxChannelWidth;
            _lastAvailableTime = maxChannelWidth * _totalFrames;
        }

        public ShpfHeader GetHeader()
        {
            return _header;
        }

        /// <summary>
        /// Returns the cached list itself, so changes made by the caller are seen by this reader.
        /// </summary>
        public List<ShpfChannelParameter> ReadParameterList()
        {
            return _parameterList;
        }

        /// <summary>
        /// Stream.ReadByte returns -1 at end of stream; this turns it into an exception so callers
        /// never get a sentinel value.
        /// </summary>
        internal byte ReadByte()
        {
            int val = _stream.ReadByte();
            if (val == -1)
            {
                throw new EndOfStreamException();
            }
            return (byte)val;
        }

        /// <summary>
        /// Outside a checked context the cast turns bytes 128 to 255 into -128 to -1.
        /// </summary>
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
            return Convert.ToBoolean(val);
        }

        /// <summary>
        /// BitConverter decodes in the host's byte order.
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
        /// Decodes exactly count bytes as UTF-8; a count of 0 gives an empty string.
        /// </summary>
        internal String ReadString(int count)
        {
            byte[] bytes = ReadBytes(count);
            return Encoding.UTF8.GetString(bytes, 0, count);
        }

        /// <summary>
        /// Checks the request up front on seekable streams, then loops because Stream.Read may
        /// return fewer bytes than asked, stopping once count bytes arrive or Read returns 0.
        /// </summary>
        internal byte[] ReadBytes(int count)
        {
            if (count < 0 || (_stream.CanSeek && count > _stream.Length - _stream.Position))
            {
                throw new EndOfStreamException();
            }

            byte[] result = new byte[count];

            // With count 0 the loop still calls Read once with zero length, gets 0, and an empty
            // array is returned.
            int numRead = 0;
            do
            {
                int n = _stream.Read(result, numRead, (count - numRead));
                if (n == 0)
                {
                    break;
                }
                numRead += n;
            } while (numRead < count);

            // Catches a short read on streams where the up-front length check was skipped.
            if (numRead != result.Length)
            {
                throw new EndOfStreamException();
            }

            return result;
        }

        /// <summary>
        /// One frame is _samplesPerFrame 4-byte floats copied bytewise in host order, so 10 samples
        /// read 40 bytes; it is not checked against TotalFrames and throws EndOfStreamException
        /// past the data.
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
