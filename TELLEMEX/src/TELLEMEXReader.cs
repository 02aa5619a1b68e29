/*
 * Parses a TELLEMEX stream during construction. It reads the fixed header fields and eight
 * length-prefixed strings into a TELLEMEXHeader, then the parameter section that follows, and then
 * derives the base sample rate and last available time from the widest channel. Every Read helper
 * consumes bytes from the one shared stream position, so the steps depend on each other's order.
 * Float and int list parameters are registered with their stream position so their values can be
 * read later in pieces, each parameter keeping its own resume index. Frame data is located from
 * the end of the stream: the first ReadDataFrame call seeks back over the whole frame block, and
 * later calls read consecutive frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TELLEMEX.Exceptions;
using TELLEMEX.Global;

namespace TELLEMEX
{
    public class TELLEMEXReader
    {
        // Data Members
        private Stream _stream;
        /// <summary>
        /// Built once by InitHeader and handed out unchanged by GetHeader.
        /// </summary>
        private TELLEMEXHeader _header;
        /// <summary>
        /// Holds only the non-null results of GetParameter, in file order, so it can be shorter
        /// than the declared parameter count.
        /// </summary>
        private List<TELLEMEXParameter> _parameterList;
        /// <summary>
        /// Widest channel width times the total frame count; set by UpdateInfo.
        /// </summary>
        private int _lastAvailableTime;
        /// <summary>
        /// Set to the largest ChannelWidth found, not computed from any of the per-channel rate
        /// fields.
        /// </summary>
        private float _baseSampleRate;

        // Properties
        public int ChannelCount
        {
            // Returns the count declared in the parameter section, which also covers list
            // parameters and skipped unknown records, so it can be larger than the number of
            // channel parameters.
            get { return _parameterCount; }
        }

        public int SamplesPerFrame
        {
            // Number of float values in each frame; ReadDataFrame uses it both to size each read
            // and to locate the frame block.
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
            // Frame count from the header; it is checked to be non-negative before it is stored.
            get { return _totalFrames; }
        }

        // Value Parameters
        private Dictionary<TELLEMEXValueParameter, ValueParameterInfo> ValueParameters = new Dictionary<TELLEMEXValueParameter, ValueParameterInfo>();

        // Fields
        private int _parameterCount = 0;
        private int _samplesPerFrame = 0;
        private int _totalFrames = 0;
        /// <summary>
        /// Running sum of the header's data offset and the parameter section's list offset.
        /// </summary>
        private int _dataOffset = 0;
        /// <summary>
        /// Stays true until the first ReadDataFrame call fixes ByteLength and StartOffset; after
        /// that they never change.
        /// </summary>
        private bool firstFrameRead = true;

        // File Data Fields
        private Int32 ByteLength = 0;
        /// <summary>
        /// Absolute stream position where the frame block begins, set by the first ReadDataFrame
        /// call.
        /// </summary>
        private Int64 StartOffset = 0;

        // Constructor
        public TELLEMEXReader(Stream stream)
        {
            _stream = stream;
            // These three calls must run in this order: each one continues from where the previous
            // left the stream, and UpdateInfo needs both _totalFrames and the finished parameter
            // list.
            InitHeader();
            InitParameterList();
            UpdateInfo();
        }

        /// <summary>
        /// Reads the header from byte 0 and leaves the stream just past the last header string,
        /// which is where InitParameterList begins.
        /// </summary>
        private void InitHeader()
        {
            // Seek to beginning of the file
            _stream.Seek(0, SeekOrigin.Begin);

            // This byte is read only to move past it; it is neither checked nor passed to the
            // header.
            byte calibrationFlag = ReadByte();
            byte dataFileType = ReadByte();

            // Only the file-type byte is validated. The processor and source bytes below are cast
            // to their enums without a range check, so unknown codes pass through as unnamed enum
            // values.
            if (dataFileType != TELLEMEXConstants.TELLEMEX_FILE_TYPE)
            {
                throw new TELLEMEXException("Not TELLEMEX Exception");
            }

            TELLEMEXProcessorType processorType = (TELLEMEXProcessorType)ReadByte();
            Int32 dataOffset = ReadInt32();
            Int32 headerSizeFile = ReadInt32();
            TELLEMEXDataSource dataSource = (TELLEMEXDataSource)ReadByte();
            Int64 timeStamp = ReadInt64();
            Int64 timeBase = ReadInt64();
            Int32 timeExponent = ReadInt32();
            Int64 serialNumber = ReadInt64();
            Int64 sizeFile = ReadInt64();
            Int64 rangeTime = ReadInt64();
            Int64 dataTypeCode = ReadInt64();
            Int64 rangeXMax = ReadInt64();
            Int64 rangeXMin = ReadInt64();
            Int32 barSize = ReadInt32();
            Int32 maxFillDispersion = ReadInt32();
            // frameCount starts 88 bytes into the stream: 1+1+1+4+4+1 = 12 bytes, then two Int64s
            // (28), one Int32 (32), six Int64s (80) and two Int32s (88).
            Int32 frameCount = ReadInt32(); // Save the number of frames
            // Rejecting a negative count keeps TotalFrames, LastAvailableTime and the frame block
            // size in ReadDataFrame non-negative.
            if (frameCount < 0)
            {
                throw new TELLEMEXException("Invalid frame count");
            }
            _totalFrames = frameCount;

            // All eight one-byte lengths come before any string bytes, so each string is at most
            // 255 bytes, and the strings are read in the same order as their lengths. A length of
            // 0 gives an empty string.
            byte testConditionStringLength = ReadByte();
            byte subTestConditionStringLength = ReadByte();
            byte usernameStringLength = ReadByte();
            byte descStringLength = ReadByte();
            byte commentStringLength = ReadByte();
            byte commentEdgeStringLength = ReadByte();
            byte extendDataStringLength = ReadByte();
            byte userConditionStringLength = ReadByte();
            string testCondition = ReadString(testConditionStringLength);
            string subTestCondition = ReadString(subTestConditionStringLength);
            string username = ReadString(usernameStringLength);
            string desc = ReadString(descStringLength);
            string comment = ReadString(commentStringLength);
            string commentEdge = ReadString(commentEdgeStringLength);
            string extendData = ReadString(extendDataStringLength);
            string userCondition = ReadString(userConditionStringLength);

            _header = new TELLEMEXHeader(processorType,
                                    dataSource,
                                    timeStamp,
                                    timeBase,
                                    timeExponent,
                                    serialNumber,
                                    sizeFile,
                                    rangeTime,
                                    dataTypeCode,
                                    rangeXMax,
                                    rangeXMin,
                                    barSize,
                                    maxFillDispersion,
                                    frameCount,
                                    testCondition,
                                    subTestCondition,
                                    username,
                                    desc,
                                    comment,
                                    commentEdge,
                                    extendData,
                                    userCondition);

            _dataOffset += dataOffset;
        }

        /// <summary>
        /// Reads the parameter section directly after the header strings: two bytes, the list
        /// offset, the parameter count and the samples per frame, then that many parameter records
        /// back to back.
        /// </summary>
        private void InitParameterList()
        {
            _parameterList = new List<TELLEMEXParameter>();

            // These two bytes are skipped without any check.
            ReadByte();
            ReadByte();

            Int32 parameterListOffset = ReadInt32();
            _parameterCount = ReadInt32();
            _samplesPerFrame = ReadInt32();

            // Zero is accepted for both values: a zero count gives an empty list, and zero samples
            // per frame gives empty frames.
            if (_parameterCount < 0 || _samplesPerFrame < 0)
            {
                throw new TELLEMEXException("Invalid parameter section");
            }

            // Each GetParameter call leaves the stream at the start of the next record, so the
            // records can only be read in sequence.
            for (int i = 0; i < _parameterCount; i++)
            {
                TELLEMEXParameter param = GetParameter();
                // Null comes back only for an unknown kind; such a record is skipped here but
                // still counts in _parameterCount.
                if (param != null)
                    _parameterList.Add(param);
            }

            _dataOffset += parameterListOffset;
        }

        /// <summary>
        /// Reads one parameter record at the current position. Channels are parsed field by field;
        /// list parameters are registered and skipped using their next value. Any other kind is
        /// skipped the same way and returns null.
        /// </summary>
        public TELLEMEXParameter GetParameter()
        {
            // Used only by the unknown-kind branch, which treats next as an offset from this
            // record's start.
            long startPos = _stream.Position;

            byte dataFile = ReadByte();
            TELLEMEXParameterType kind = (TELLEMEXParameterType)ReadByte();
            Int32 recordSize = ReadInt32();
            Int64 next = ReadInt64(); // Next Location
            // Every record starts with the same prefix: two bytes, a size, next, and a fixed-size
            // name buffer. Replace removes every NUL padding byte, while the Trim calls below
            // remove only whitespace and leave NULs in place.
            string name = ReadString(TELLEMEXParameter.STRING_BUFFER_SIZE).Replace("\0", string.Empty);


            switch (kind)
            {
                case TELLEMEXParameterType.Channel:
                    {
                        // The channel branch uses neither next nor recordSize, so it ends in the
                        // right place only if these reads, with their widths (8 bytes per double
                        // and Int64, 4 per Int32, 1 per bool and enum), match the record exactly.
                        Int32 hardwareChannel = ReadInt32();
                        double externalGain = ReadDouble();
                        double externalOffset = ReadDouble();
                        double internalGain = ReadDouble();
                        double internalOffset = ReadDouble();
                        Int64 requestedNumberOfSamples = ReadInt64();
                        Int32 dataIndex = ReadInt32();
                        double rangeMin = ReadDouble();
                        double rangeMax = ReadDouble();
                        double perChannelSampleRate = ReadDouble();
                        double requestedPerChannelSampleRate = ReadDouble();
                        double perChannelBaseFrequencyDivider = ReadDouble();
                        Int32 physicalChannelNumber = ReadInt32();
                        Int32 systemChannelNumber = ReadInt32();
                        bool logThisChannel = ReadBool();
                        bool useSensorValues = ReadBool();
                        Int32 assignedTimeChannelIndex = ReadInt32();
                        double timeIncrement = ReadDouble();
                        Int32 channelWidth = ReadInt32();
                        HpfChannelType channelType = (HpfChannelType)ReadByte();
                        ChannelDataType dataType = (ChannelDataType)ReadByte();
                        string unit = ReadString(TELLEMEXParameter.STRING_BUFFER_SIZE).Trim();
                        string internalName = ReadString(TELLEMEXParameter.STRING_BUFFER_SIZE).Trim();
                        string startTrigger = ReadString(TELLEMEXParameter.STRING_BUFFER_SIZE).Trim();
                        string stopTrigger = ReadString(TELLEMEXParameter.STRING_BUFFER_SIZE).Trim();
                        string startTime = ReadString(TELLEMEXParameter.STRING_BUFFER_SIZE).Trim();

                        // Returns with the stream positioned just past the startTime string.
                        return new TELLEMEXChannelParameter(hardwareChannel, externalGain, externalOffset, internalGain, internalOffset,
                                                        requestedNumberOfSamples, dataIndex, rangeMin, rangeMax, perChannelSampleRate,
                                                        requestedPerChannelSampleRate, perChannelBaseFrequencyDivider, physicalChannelNumber,
                                                        systemChannelNumber, logThisChannel, useSensorValues, assignedTimeChannelIndex,
                                                        timeIncrement, channelWidth, name,
                                                        unit, internalName, channelType, dataType, startTrigger, stopTrigger, startTime);
                    }
                case TELLEMEXParameterType.FloatList:
                    // The current position, just after the name, is registered both as the resume
                    // index and as the start bound for later value reads. The skip that follows is
                    // relative to the current position, unlike the unknown-kind skip, which is
                    // absolute from startPos.
                    TELLEMEXFloatValueParameter floatValueParam = new TELLEMEXFloatValueParameter(name, new List<float>(), next);
                    ValueParameters.Add(floatValueParam, new ValueParameterInfo(_stream.Position, _stream.Position));
                    _stream.Seek(next - TELLEMEXValueParameter.START_POSITION, SeekOrigin.Current); // jump to next Parameter
                    return floatValueParam;
                case TELLEMEXParameterType.IntList:
                    // Same registration and skip as the float list, for Int32 values.
                    TELLEMEXIntValueParameter intValueParam = new TELLEMEXIntValueParameter(name, new List<Int32>(), next);
                    ValueParameters.Add(intValueParam, new ValueParameterInfo(_stream.Position, _stream.Position));
                    _stream.Seek(next - TELLEMEXValueParameter.START_POSITION, SeekOrigin.Current); // jump to next Parameter
                    return intValueParam;

            }

            // An unknown kind is skipped to startPos + next, and null is returned.
            _stream.Seek(startPos + next, SeekOrigin.Begin); // jump to next Parameter
            return null;
        }

        // Read Value Parameters
        public List<float> ReadFloatValueParameter(TELLEMEXFloatValueParameter parameter, int valuesToRead, int offset = 0)
        {
            // Reads up to valuesToRead four-byte floats for a list parameter registered by this
            // reader; the dictionary lookup throws KeyNotFoundException for any other parameter.
            List<float> values = new List<float>();
            // Counts are converted to bytes with int arithmetic: 5 values give 20 bytes, and an
            // offset of 2 gives 8.
            int toRead = valuesToRead * 4;
            int valueOffset = offset * 4;

            ValueParameterInfo parameterStartPosition = ValueParameters[parameter];

            // The offset counts values from the resume point, for the bytes and the bounds check.
            _stream.Seek(parameterStartPosition.FileIndex + valueOffset, SeekOrigin.Begin);

            // The loop range is fixed here, before the loop moves FileIndex forward, so the
            // updates inside the loop do not change how far this call reads.
            long beginningAddress = parameterStartPosition.FileIndex + valueOffset;

            for (long i = beginningAddress; i < beginningAddress + toRead; i += 4)
            {
                // A value that would cross the end bound stops the read. For example, with
                // StartOffset 100, a size minus START_POSITION of 12, a resume point of 100,
                // offset 0 and 5 values requested, the reads happen at 100, 104 and 108, and then
                // 112+4 > 112 stops the loop, so 3 values come back.
                if (i + 4 > parameterStartPosition.StartOffset + (parameter._parameterSize - TELLEMEXValueParameter.START_POSITION))
                    break;

                byte[] part = new byte[4];
                _stream.Read(part, 0, 4);

                // FileIndex is written through the dictionary entry, which is the same object as
                // parameterStartPosition, so the next call resumes after the last value read and
                // applies its offset again from that point.
                ValueParameters[parameter].FileIndex = i + 4;
                // BitConverter decodes in the machine's byte order.
                values.Add(BitConverter.ToSingle(part, 0));
            }
            return values;
        }

        /// <summary>
        /// Same resume index, offset and end bound as ReadFloatValueParameter, decoding Int32
        /// values; both methods update the same kind of resume state.
        /// </summary>
        public List<int> ReadIntValueParameter(TELLEMEXIntValueParameter parameter, int valuesToRead, int offset = 0)
        {
            List<Int32> values = new List<Int32>();
            int toRead = valuesToRead * 4;
            int valueOffset = offset * 4;

            ValueParameterInfo parameterStartPosition = ValueParameters[parameter];

            _stream.Seek(parameterStartPosition.FileIndex + valueOffset, SeekOrigin.Begin);

            long beginningAddress = parameterStartPosition.FileIndex + valueOffset;

            for (long i = beginningAddress; i < beginningAddress + toRead; i += 4)
            {
                if (i + 4 > parameterStartPosition.StartOffset + (parameter._parameterSize - TELLEMEXValueParameter.START_POSITION))
                    break;

                byte[] part = new byte[4];
                _stream.Read(part, 0, 4);

                ValueParameters[parameter].FileIndex = i + 4;
                values.Add(BitConverter.ToInt32(part, 0));
            }
            return values;
        }

        // Private Methods
        private void UpdateInfo()
        {
            // Starting at 0 means that with no channels, or only negative widths, both derived
            // values stay 0.
            int maxChannelWidth = 0;
            for (int i = 0; i < _parameterList.Count; i++)
            {
                if (_parameterList[i] is TELLEMEXChannelParameter && // If this is a channel
                    ((TELLEMEXChannelParameter)_parameterList[i]).ChannelWidth >= maxChannelWidth) // And its width is the biggest one we have found so far (needed to calculate sample rate)
                {
                    maxChannelWidth = ((TELLEMEXChannelParameter)_parameterList[i]).ChannelWidth;
                }
            }

            // Example: channel widths 2, 8 and 4 with 100 frames give a BaseSampleRate of 8 and a
            // LastAvailableTime of 800.
            _baseSampleRate = maxChannelWidth;
            _lastAvailableTime = maxChannelWidth * _totalFrames;
        }

        public TELLEMEXHeader GetHeader()
        {
            return _header;
        }

        /// <summary>
        /// Returns the internal list itself, so any change the caller makes shows up in the reader.
        /// </summary>
        public List<TELLEMEXParameter> ReadParameterList()
        {
            return _parameterList;
        }


        #region Readers

        /// <summary>
        /// Throws EndOfStreamException at the end of the stream instead of returning -1; every
        /// multi-field parse depends on this to stop on truncated input.
        /// </summary>
        internal byte ReadByte()
        {
            int b = _stream.ReadByte();
            if (b == -1)
                throw new EndOfStreamException();

            return (byte)b;
        }

        internal sbyte ReadSByte()
        {
            int b = _stream.ReadByte();
            if (b == -1)
                throw new EndOfStreamException();

            return (sbyte)b;
        }

        /// <summary>
        /// Any nonzero byte reads as true.
        /// </summary>
        internal bool ReadBool()
        {
            byte b = ReadByte();
            return Convert.ToBoolean(b);
        }

        /// <summary>
        /// Doubles, like the Int32 and Int64 below, are decoded in the machine's byte order from
        /// exactly 8 bytes.
        /// </summary>
        internal double ReadDouble()
        {
            byte[] buffer = ReadBytes(8);
            return BitConverter.ToDouble(buffer, 0);
        }

        internal Int32 ReadInt32()
        {
            byte[] buffer = ReadBytes(4);
            return BitConverter.ToInt32(buffer, 0);
        }

        internal Int64 ReadInt64()
        {
            byte[] buffer = ReadBytes(8);
            return BitConverter.ToInt64(buffer, 0);
        }

        /// <summary>
        /// count is a number of bytes, not characters. NUL padding is kept, and invalid UTF-8 bytes
        /// decode to replacement characters.
        /// </summary>
        internal string ReadString(int count)
        {
            var buffer = ReadBytes(count);
            return Encoding.UTF8.GetString(buffer, 0, count);
        }

        /// <summary>
        /// Loops because Stream.Read may return fewer bytes than requested; it stops when a read
        /// returns 0. Callers get exactly count bytes or an EndOfStreamException, and a count of 0
        /// returns an empty array.
        /// </summary>
        internal byte[] ReadBytes(int count)
        {
            var readBuffer = new byte[count];
            var totalBytesRead = 0;
            do
            {
                var bytesRead = _stream.Read(readBuffer, totalBytesRead, count - totalBytesRead);
                if (bytesRead == 0)
                {
                    break;
                }
                totalBytesRead += bytesRead;
            } while (totalBytesRead < count);

            if (totalBytesRead != readBuffer.Length)
                throw new EndOfStreamException();

            return readBuffer;
        }

        #endregion

        /// <summary>
        /// Read whole frame from the file
        /// </summary>
        /// <returns></returns>
        public float[] ReadDataFrame()
        {
            // Runs once. The size is computed in long so the product cannot overflow int: 100
            // frames × 3 samples × 4 bytes = 1200, so the block is the last 1200 bytes of the
            // stream.
            if (firstFrameRead)
            {
                long byteLength = (long)TotalFrames * SamplesPerFrame * sizeof(float);
                if (byteLength > Int32.MaxValue || byteLength > _stream.Length)
                {
                    throw new TELLEMEXException("Frame data exceeds file size");
                }
                ByteLength = (Int32)byteLength;
                // The frame block is taken as the final ByteLength bytes of the stream.
                _stream.Seek(-ByteLength, SeekOrigin.End);
                StartOffset = _stream.Position;
                firstFrameRead = false;
            }

            // Past the end of the block, a zero-filled frame of the usual length is returned
            // instead of an exception. Other reads on the shared stream move the position and
            // change which bytes the next call reads.
            if (_stream.Position >= StartOffset + ByteLength)
            {
                return new float[SamplesPerFrame];
            }

            var readBuffer = ReadBytes(SamplesPerFrame * sizeof(float));

            float[] floatBuffer = new float[SamplesPerFrame];
            // BlockCopy copies the raw bytes into the floats, so values are taken in the machine's
            // byte order.
            System.Buffer.BlockCopy(readBuffer, 0, floatBuffer, 0, readBuffer.Length);
            return floatBuffer;
        }
    }
}
