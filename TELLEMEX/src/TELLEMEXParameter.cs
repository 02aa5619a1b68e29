using System;
using System.Text;

namespace TELLEMEX
{
    /// <summary>
    /// The common start of every parameter record: a data-file byte, the kind, an Int32 record
    /// size, the Int64 parameter size and a fixed-size name. The kind-specific fields follow from
    /// CUSTOM_PARAMETER_START.
    /// </summary>
    public class TELLEMEXParameter
    {
        internal const int PARAMETER_TYPE = 1;
        internal const int PARAMETER_SIZE = 6;
        internal const int PARAMETER_SIZE_BYTES = 8;
        internal const int PARAMETER_NAME = 14;
        internal const int STRING_BUFFER_SIZE = 32;
        internal const int CUSTOM_PARAMETER_START = PARAMETER_NAME + STRING_BUFFER_SIZE;

        /// <summary>
        /// The record bytes; value parameters keep their bytes in a temporary file and leave it null.
        /// </summary>
        protected byte[] _data;
        internal long _parameterSize;

        string mName;

        public TELLEMEXParameterType ParameterType { get; protected set; }

        /// <summary>
        /// With a record buffer, the name is also written into the name field, padded with NULs.
        /// </summary>
        public string Name
        {
            get { return mName; }
            set
            {
                if (_data != null)
                {
                    byte[] _ns = Encoding.UTF8.GetBytes(value);
                    Array.Clear(_data, PARAMETER_NAME, STRING_BUFFER_SIZE);
                    Array.Copy(_ns, 0, _data, PARAMETER_NAME, Math.Min(_ns.Length, STRING_BUFFER_SIZE));
                }
                mName = value;
            }
        }

        public long ParameterByteSize { get { return _parameterSize; } }

        public TELLEMEXParameter(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Returns the live record buffer with the kind and the size in place.
        /// </summary>
        internal byte[] ToByteArray()
        {
            _data[PARAMETER_TYPE] = (byte)ParameterType;
            SetInt64(PARAMETER_SIZE, _parameterSize);
            return _data;
        }

        #region Int32
        protected int GetInt32(int index)
        {
            return BitConverter.ToInt32(_data, index);
        }

        protected void SetInt32(int index, int value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, _data, index, sizeof(int));
        }
        #endregion

        #region Int64
        protected long GetInt64(int index)
        {
            return BitConverter.ToInt64(_data, index);
        }

        protected void SetInt64(int index, long value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, _data, index, sizeof(long));
        }
        #endregion

        #region Double
        protected double GetDouble(int index)
        {
            return BitConverter.ToDouble(_data, index);
        }

        protected void SetDouble(int index, double value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, _data, index, sizeof(double));
        }
        #endregion

        #region Bool
        protected bool GetBool(int index)
        {
            return BitConverter.ToBoolean(_data, index);
        }

        protected void SetBool(int index, bool value)
        {
            _data[index] = Convert.ToByte(value);
        }
        #endregion
    }
}
