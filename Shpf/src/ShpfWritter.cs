/*
 * Writes a Shpf stream in the order the reader consumes it: WriteHeader seeks to the start and
 * writes the serialized header, WriteParameterList appends the parameter section, and
 * WriteDataFrame appends frames and counts them. UpdateHeader then patches that count back into
 * the header's total-frames field. The stream must support seeking, and each write is flushed at
 * once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Shpf.Global;
using Shpf.Exceptions;

namespace Shpf
{
    class ShpfWritter
    {
        private Stream _stream;

        private byte Zero = 0;


        //For write dataframes
        private int _frameCount = 0;

        public int FrameCount
        {
            get { return _frameCount; }
        }

        public ShpfWritter(Stream stream)
        {
            _stream = stream;
        }

        public void WriteHeader(ShpfHeader header)
        {
            _stream.Seek(0, SeekOrigin.Begin);
            _stream.Write(header.ToByteArray(), 0, header.HeaderByteSize);
            _stream.Flush();
        }

        public void WriteParameterList(List<ShpfChannelParameter> sfcpList)
        {
            ShpfParameterSection parameterSection = new ShpfParameterSection(sfcpList);
            _stream.Write(parameterSection.ToByteArray(), 0, parameterSection.SectionSize);
            _stream.Flush();
        }

        /// <summary>
        /// Each frame is written as raw host-order floats with no length prefix, and the array
        /// length is not checked, so frame size is whatever the caller passes.
        /// </summary>
        public void WriteDataFrame(float[] data)
        {
            byte[] dataBytes = new byte[data.Length * 4];
            Buffer.BlockCopy(data, 0, dataBytes, 0, dataBytes.Length);

            _stream.Write(dataBytes, 0, dataBytes.Length);
            _stream.Flush();

            _frameCount++;
        }

        /// <summary>
        /// Overwrites the total-frames field with the number of WriteDataFrame calls and leaves the
        /// stream just after that field, so it belongs after the last frame; a later write would
        /// overwrite the header.
        /// </summary>
        public void UpdateHeader()
        {
            _stream.Seek(ShpfHeader.HEADER_TOTAL_FRAMES, SeekOrigin.Begin);

            byte[] bytes = GetInt32Bytes(_frameCount);
            _stream.Write(bytes, 0, bytes.Length);
            _stream.Flush();
        }

        private byte[] GetInt32Bytes(int value)
        {
            return BitConverter.GetBytes(value);
        }
    }
}
