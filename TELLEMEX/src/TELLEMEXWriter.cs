/*
 * Writes a TELLEMEX file in pieces. The header goes at the start of the target stream, the
 * parameter list is passed with the same stream to a TELLEMEXParameterSection, and each data frame
 * is buffered as raw float bytes in a temporary file. UpdateHeader then patches the frame count
 * inside the header, and JoinFiles appends the buffered frames to the end of the stream, which is
 * where the reader looks for them. JoinFiles closes and deletes the temporary file, so it must be
 * the last call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TELLEMEX.Global;
using System.Text;

namespace TELLEMEX
{
    internal class TELLEMEXWriter
    {
        private FileStream tempDataFile;
        private Stream _stream;

        private byte Zero = 0;
        private int SettingsOffset = 0x1;

        private int _frameCount = 0;

        public int FrameCount
        {
            get
            {
                return _frameCount;
            }
        }

        private bool firstDataFrame = true;


        public TELLEMEXWriter(Stream stream)
        {
            _stream = stream;

            // The relative name puts the file in the current directory; CreateNew throws if a file
            // with that name already exists, and the GUID makes such a clash unlikely.
            tempDataFile = new FileStream("tmp_datastream_"+Guid.NewGuid().ToString()+".TELLEMEX", FileMode.CreateNew);
        }

        public void WriteHeader(TELLEMEXHeader header)
        {
            // Seek to beginning of the file
            _stream.Seek(0, SeekOrigin.Begin);

            _stream.Write(header.ToByteArray(), 0, header.HeaderByteSize);
            _stream.Flush();
        }

        public void WriteParameterList(List<TELLEMEXParameter> sfcpList)
        {
            TELLEMEXParameterSection paramSection = new TELLEMEXParameterSection(sfcpList,_stream);
        }

        public void WriteDataFrame(float[] data)
        {
            byte[] frame = new byte[data.Length*sizeof(float)];
            System.Buffer.BlockCopy(data, 0, frame, 0, frame.Length);
            tempDataFile.Write(frame, 0, frame.Length);
            tempDataFile.Flush();
            // Counts calls, not samples; UpdateHeader writes this count.
            _frameCount++;
        }

        public void UpdateHeader()
        {
            // Seek to the offset in the header where frame count is written
            _stream.Seek(TELLEMEXHeader.HEADER_FRAME_COUNT, SeekOrigin.Begin);

            byte[] count = GetInt32Bytes(_frameCount);
            _stream.Write(count, 0, count.Length);
            _stream.Flush();
        }

        public void JoinFiles()
        {
            _stream.Seek(0, SeekOrigin.End);
            tempDataFile.Seek(0, SeekOrigin.Begin);

            byte[] buffer = new byte[sizeof(float)];
            // Copies four bytes per pass until Read returns 0.
            while (tempDataFile.Read(buffer, 0, sizeof(float)) != 0)
            {
                _stream.Write(buffer, 0, sizeof(float));
                _stream.Flush();
            }

            tempDataFile.Close();
            File.Delete(tempDataFile.Name);
        }

        private byte[] GetInt32Bytes(int value)
        {
            return BitConverter.GetBytes(value);
        }
    }
}
