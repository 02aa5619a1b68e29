/*
 * Builds a file header as one byte array sized to fit its contents. The constructor converts the
 * eight strings to UTF-8 and sizes the array as 100 fixed bytes plus the stored string lengths. It
 * writes each numeric field at its constant offset with BitConverter, in the machine's byte order,
 * then lays the strings out from byte 100, each with its length in its own byte. ToByteArray
 * returns that array itself rather than a copy, so any change made to it shows in the header.
 */
using System;
using System.Text;
using TELLEMEX.Global;

namespace TELLEMEX
{
    /// <summary>
    /// The file header in the order TELLEMEXReader.InitHeader reads it: 100 fixed bytes, the frame
    /// count at 88 and the eight string lengths at 92 to 99, then the eight strings back to back.
    /// </summary>
    public class TELLEMEXHeader
    {
        /// <summary>
        /// Each offset is the previous one plus that field's width of 1, 4 or 8 bytes, so the
        /// fields fill bytes 1 to 99 without gaps. Byte 0 is never written and stays zero.
        /// </summary>
        private const int HEADER_FILE_TYPE = 1;
        private const int HEADER_PROCESSOR_TYPE = 2;
        private const int HEADER_DATA_OFFSET = 3;
        private const int HEADER_SIZE = 7;
        private const int HEADER_DATA_SOURCE = 11;
        private const int HEADER_TIME_STAMP = 12;
        private const int HEADER_TIME_BASE = 20;
        private const int HEADER_TIME_EXPONENT = 28;
        private const int HEADER_SERIAL_NUMBER = 32;
        private const int HEADER_SIZE_FILE = 40;
        private const int HEADER_RANGE_TIME = 48;
        private const int HEADER_DATA_TYPE_CODE = 56;
        private const int HEADER_RANGE_X_MAX = 64;
        private const int HEADER_RANGE_X_MIN = 72;
        private const int HEADER_BAR_SIZE = 80;
        private const int HEADER_MAX_FILL_DISPERSION = 84;
        /// <summary>
        /// Unlike the other offsets this one is internal, so other code in this assembly can locate
        /// the frame count.
        /// </summary>
        internal const int HEADER_FRAME_COUNT = 88;
        private const int HEADER_STRING_LENGTHS = 92;
        private const int HEADER_FIXED_SIZE = 100;

        private byte[] _data;

        public int HeaderByteSize { get { return _data.Length; } }

        public TELLEMEXHeader(TELLEMEXProcessorType processorType, TELLEMEXDataSource dataSource, long timeStamp, long timeBase,
            int timeExponent, long serialNumber, long sizeFile, long rangeTime, long dataTypeCode, long rangeXMax, long rangeXMin,
            int barSize, int maxFillDispersion, int frameCount, string testCondition, string subTestCondition, string username,
            string desc, string comment, string commentEdge, string extendData, string userCondition)
        {
            // Encoding.UTF8.GetBytes throws ArgumentNullException on a null string, so all eight
            // strings must be non-null. An empty string stores no bytes and a length of 0.
            byte[][] strings = new byte[][] {
                Encoding.UTF8.GetBytes(testCondition), Encoding.UTF8.GetBytes(subTestCondition), Encoding.UTF8.GetBytes(username),
                Encoding.UTF8.GetBytes(desc), Encoding.UTF8.GetBytes(comment), Encoding.UTF8.GetBytes(commentEdge),
                Encoding.UTF8.GetBytes(extendData), Encoding.UTF8.GetBytes(userCondition) };

            // Each length is one byte, so a string is stored with at most 255 bytes.
            int size = HEADER_FIXED_SIZE;
            foreach (byte[] s in strings)
            {
                // The cast keeps the low 8 bits, so a 300-byte string counts as 44. The loop below
                // applies the same cast, so only the string's first 44 bytes are stored and the
                // size still matches the bytes written.
                size += (byte)s.Length;
            }
            _data = new byte[size];

            _data[HEADER_FILE_TYPE] = TELLEMEXConstants.TELLEMEX_FILE_TYPE;
            _data[HEADER_PROCESSOR_TYPE] = (byte)processorType;
            // Data offset and header size are both the whole header length.
            SetInt32(HEADER_DATA_OFFSET, size);
            SetInt32(HEADER_SIZE, size);
            _data[HEADER_DATA_SOURCE] = (byte)dataSource;
            SetInt64(HEADER_TIME_STAMP, timeStamp);
            SetInt64(HEADER_TIME_BASE, timeBase);
            SetInt32(HEADER_TIME_EXPONENT, timeExponent);
            SetInt64(HEADER_SERIAL_NUMBER, serialNumber);
            SetInt64(HEADER_SIZE_FILE, sizeFile);
            SetInt64(HEADER_RANGE_TIME, rangeTime);
            SetInt64(HEADER_DATA_TYPE_CODE, dataTypeCode);
            SetInt64(HEADER_RANGE_X_MAX, rangeXMax);
            SetInt64(HEADER_RANGE_X_MIN, rangeXMin);
            SetInt32(HEADER_BAR_SIZE, barSize);
            SetInt32(HEADER_MAX_FILL_DISPERSION, maxFillDispersion);
            SetInt32(HEADER_FRAME_COUNT, frameCount);

            // Strings are laid out in constructor order. If the first two have lengths 3 and 5,
            // the first fills bytes 100 to 102 and the second fills bytes 103 to 107.
            int position = HEADER_FIXED_SIZE;
            for (int i = 0; i < strings.Length; i++)
            {
                byte length = (byte)strings[i].Length;
                _data[HEADER_STRING_LENGTHS + i] = length;
                Array.Copy(strings[i], 0, _data, position, length);
                position += length;
            }
        }

        internal byte[] ToByteArray()
        {
            return _data;
        }

        /// <summary>
        /// Writes the four bytes of value at index, overwriting what was there; index plus 4 must
        /// stay within the array.
        /// </summary>
        private void SetInt32(int index, int value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, _data, index, sizeof(int));
        }

        private void SetInt64(int index, long value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, _data, index, sizeof(long));
        }
    }
}
