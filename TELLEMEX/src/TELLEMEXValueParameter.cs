/*
 * Builds list-valued parameters in a temporary file before a section copies them. In write mode,
 * the base constructor creates the file. Each subclass constructor then sets its type, writes a
 * header holding the type and the UTF-8 name, and appends its values, while _parameterSize and
 * CurrentPosition grow by the bytes added. UpdateParameterSize stores the final size in the
 * header, and CloseParameter closes and deletes the file. A positive parameterSize selects read
 * mode, which keeps only the size.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace TELLEMEX
{
    public class TELLEMEXValueParameter : TELLEMEXParameter
    {
        public static int START_POSITION_BYTES = 4;
        public static int START_POSITION = CUSTOM_PARAMETER_START;
        protected long CurrentPosition;
        public static int FLOAT_LIST = PARAMETER_SIZE + PARAMETER_SIZE_BYTES;

        internal bool READ_MODE = false;

        public TELLEMEXValueParameter(string name, long parameterSize = -1) : base(name)
        {
            Name = name;
            CurrentPosition = START_POSITION;

            // Any size above zero means read mode, while 0 and the default -1 mean write mode. In
            // read mode tempParameterStream stays unset, so the header, append, size and close
            // methods belong to write mode only.
            READ_MODE = parameterSize > 0;

            if (!READ_MODE)
            {
                // The relative path puts the file in the current working directory, and CreateNew
                // throws if a file of that name already exists.
                tempParameterStream = new FileStream("tmp_Paramater_Stream" + Guid.NewGuid().ToString(), FileMode.CreateNew);
            }
        }

        // Used to store temporary list calculations
        internal FileStream tempParameterStream;

        public bool WriteParameterHeader()
        {
            // The header is CUSTOM_PARAMETER_START bytes of zeros, so its size field stays zero
            // until UpdateParameterSize overwrites it. _parameterSize starts from this length.
            byte[] parameterHeadBytes = new byte[TELLEMEXParameter.CUSTOM_PARAMETER_START];

            // set Parameter Type
            parameterHeadBytes[TELLEMEXParameter.PARAMETER_TYPE] = (byte)this.ParameterType;

            // Set byte data
            byte[] name = System.Text.Encoding.UTF8.GetBytes(Name);
            // A name longer than STRING_BUFFER_SIZE bytes in UTF-8 would overrun into the
            // following header fields, so it is rejected.
            // The temporary file is closed and deleted first, since the constructor fails with it.
            if (name.Length > TELLEMEXParameter.STRING_BUFFER_SIZE)
            {
                CloseParameter();
                throw new Exception("Parameter name is too long (max: 32 bytes)");
            }
            Array.Copy(name, 0, parameterHeadBytes, TELLEMEXParameter.PARAMETER_NAME, name.Length);

            // Write parameter header to stream
            tempParameterStream.Write(parameterHeadBytes, 0, parameterHeadBytes.Length);
            this._parameterSize = parameterHeadBytes.Length;

            return true;
        }

        public bool UpdateParameterSize()
        {
            bool result = true;
            // Variables
            long tempStreamPosition = tempParameterStream.Position;

            // Overwrite Parameter Size in Temp stream
            try
            {
                // A failure in the seek or the write is reported as false, and the restore below
                // still runs.
                tempParameterStream.Seek(TELLEMEXParameter.PARAMETER_SIZE, SeekOrigin.Begin);
                byte[] bytes = BitConverter.GetBytes(_parameterSize);

                // SET PARAMETER SIZE
                tempParameterStream.Write(bytes, 0, bytes.Length);
            }
            catch
            { result = false; }

            // Reset stream position
            tempParameterStream.Seek(tempStreamPosition, SeekOrigin.Begin);
            return result;
        }

        public bool CloseParameter()
        {
            try
            {
                tempParameterStream.Close();

                // Delete temp file
                File.Delete(tempParameterStream.Name);
            }
            catch
            {
                // Any exception from closing the file or deleting it is reported as false instead
                // of propagating.
                return false;
            }
            return true;
        }
    }

    public class TELLEMEXFloatValueParameter : TELLEMEXValueParameter
    {
        public TELLEMEXFloatValueParameter(string name, List<float> values, long parameterSize=-1) : base(name, parameterSize)
        {
            // The type must be set before WriteParameterHeader, because the header copies
            // ParameterType into its type byte.
            this.ParameterType = TELLEMEXParameterType.FloatList;
            if (!READ_MODE)
            {
                WriteParameterHeader();
                AppendParameterValues(values);
            }
            else
            {
                _parameterSize = parameterSize;
            }
        }

        public bool AppendParameterValues(List<float> values)
        {
            List<Byte> tmpBytes = new List<byte>();
            for (int i = 0; i < values.Count; i++)
            {
                // Each float adds four bytes, so three values add 12 to _parameterSize and to
                // CurrentPosition. An empty list writes nothing, and a null list throws at
                // values.Count.
                tmpBytes.AddRange(BitConverter.GetBytes(values[i]));
            }

            // Update Parameter size
            _parameterSize += tmpBytes.Count;
            CurrentPosition += tmpBytes.Count;
            // Write Float values to  end of paramterTemp stream
            tempParameterStream.Write(tmpBytes.ToArray(), 0, tmpBytes.Count);

            return true;
        }

    }

    public class TELLEMEXIntValueParameter : TELLEMEXValueParameter
    {
        public TELLEMEXIntValueParameter(string name, List<int> values, long parameterSize = -1) : base(name, parameterSize)
        {
            // As with floats, the type is set before the header is written.
            this.ParameterType = TELLEMEXParameterType.IntList;
            if (!READ_MODE)
            {
                WriteParameterHeader();
                AppendParameterValues(values);
            }
            else
            {
                _parameterSize = parameterSize;
            }
        }

        public bool AppendParameterValues(List<int> values)
        {
            List<Byte> tmpBytes = new List<byte>();
            for (int i = 0; i < values.Count; i++)
            {
                // Each int adds four bytes in BitConverter's machine byte order, so two values add
                // 8 bytes.
                tmpBytes.AddRange(BitConverter.GetBytes(values[i]));
            }

            // Update Parameter size
            _parameterSize += tmpBytes.Count;
            CurrentPosition += tmpBytes.Count;
            // Write Int values to  end of paramterTemp stream
            tempParameterStream.Write(tmpBytes.ToArray(), 0, tmpBytes.Count);

            return true;
        }
    }
}
