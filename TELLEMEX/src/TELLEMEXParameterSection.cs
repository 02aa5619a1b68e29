/*
 * Writes a parameter section to a stream as soon as it is constructed. The section starts with a
 * 14-byte header: two zero bytes, a 4-byte size, a 4-byte parameter count and a 4-byte
 * samples-per-frame placeholder. The parameters follow in list order. Channel records are written
 * from ToByteArray and their widths are summed, while float and int lists are copied from their
 * temporary files, which are then deleted. The placeholder is patched at the end, so the stream
 * must be seekable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace TELLEMEX
{
    internal class TELLEMEXParameterSection
    {
        Stream _stream;
        List<TELLEMEXParameter> _list;
        byte[] _data;
        int _count;
        long _byteSize;

        /// <summary>
        /// This counts every parameter in the list, whatever its type, not only channels.
        /// </summary>
        public int ChannelCount { get { return _count; } private set { _count = value; } }

        int _samplesPerFrame = 0;
        public TELLEMEXParameterSection(List<TELLEMEXParameter> list, Stream stream)
        {
            _list = list;
            _stream = stream;
            InitSection();
        }

        public long SectionSize { get { return _byteSize; } }
        public int SamplesPerFrame {  get { return _samplesPerFrame; } }

        private void InitSection()
        {
            // Clear byte counter
            _byteSize = 0;

            // Set number of parameters
            _count = _list.Count;

            // Sum up parameter size
            foreach (TELLEMEXParameter param in _list)
            {
                // This first total plus 14 is what the size field stores. The loop below
                // recomputes _byteSize from the bytes it actually writes, and the size field is
                // not rewritten.
                _byteSize += param.ParameterByteSize;
            }

            // Save own byte size in byte counter
            _byteSize += 14;
            // Initialize byte array
            _data = new byte[_byteSize];

            // Set data
            var dataSize = BitConverter.GetBytes(_byteSize);
            var dataCount = BitConverter.GetBytes(_count);
            var dataSamplesPerFrame = BitConverter.GetBytes(_samplesPerFrame);

            // Write data
            int pos = (int)_stream.Position;
            _stream.Write(new byte[2], 0, 2);
            pos += 2;
            // BitConverter returns eight bytes for the long size, and only the first four are
            // written. pos ends at the start position plus 10, which is where the
            // samples-per-frame placeholder lies.
            _stream.Write(dataSize, 0, 4);
            pos += 4;
            _stream.Write(dataCount, 0, 4);
            pos += 4;
            _stream.Write(dataSamplesPerFrame, 0, 4);

            // recalculate samples per packet, and the byte size from what the loop writes
            _samplesPerFrame = 0;
            _byteSize = 14;

            for (int i = 0; i < _list.Count; i++)
            {
                TELLEMEXParameter param = _list[i];

                switch (param.ParameterType)
                {
                    case TELLEMEXParameterType.Channel:
                        _stream.Write(param.ToByteArray(), 0, (int)(param.ParameterByteSize));
                        // For example, channels with ChannelWidth 1 and 4 give a samples-per-frame
                        // value of 5. A parameter of any other type writes nothing and adds
                        // nothing.
                        this._samplesPerFrame += ((TELLEMEXChannelParameter)param).ChannelWidth;
                        _byteSize += param.ParameterByteSize;
                        break;

                    case TELLEMEXParameterType.FloatList:
                        TELLEMEXFloatValueParameter flParam = (TELLEMEXFloatValueParameter)param;
                        // The final size is stored in the temporary file's header first, so the
                        // byte-by-byte copy below, which runs from the start until Read returns 0,
                        // carries it.
                        flParam.UpdateParameterSize();

                        flParam.tempParameterStream.Seek(0, SeekOrigin.Begin);
                        byte[] fltBytes = new byte[1];
                        while (flParam.tempParameterStream.Read(fltBytes, 0, 1) != 0)
                        {
                            _stream.Write(fltBytes, 0, 1);
                            _byteSize += 1;
                        }

                        // This deletes the temporary file, so it must follow the copy. A list
                        // parameter cannot be written into a second section.
                        flParam.CloseParameter();

                        break;
                    case TELLEMEXParameterType.IntList:
                        TELLEMEXIntValueParameter intParam = (TELLEMEXIntValueParameter)param;
                        intParam.UpdateParameterSize();

                        intParam.tempParameterStream.Seek(0, SeekOrigin.Begin);
                        byte[] intBytes = new byte[1];
                        while (intParam.tempParameterStream.Read(intBytes, 0, 1) != 0)
                        {
                            _stream.Write(intBytes, 0, 1);
                            _byteSize += 1;
                        }

                        intParam.CloseParameter();

                        break;
                }


            }

            // Write samples per Packet, then return to the section's end
            long end = _stream.Position;
            // Seeks back to pos to write the real total over the placeholder, then returns to end
            // so that the next write continues after this section.
            _stream.Seek(pos, SeekOrigin.Begin);
            dataSamplesPerFrame = BitConverter.GetBytes(_samplesPerFrame);
            _stream.Write(dataSamplesPerFrame, 0, 4);
            _stream.Seek(end, SeekOrigin.Begin);

            _stream.Flush();
        }

        public byte[] ToByteArray()
        {
            return _data;
        }

        private void SetInt32(int index, int value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, _data, index, 4);
        }
    }

    // Used to store track dynamic parameter index and offset between Session start and end
    internal class ValueParameterInfo
    {
        public long StartOffset;
        public long FileIndex;

        public ValueParameterInfo(long StartOffset, long Index)
        {
            this.StartOffset = StartOffset;
            this.FileIndex = Index;
        }
    }
}
