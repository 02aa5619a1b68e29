/*
 * Exception the reader throws for format errors, such as a wrong file-type byte or negative counts
 * and sizes.
 */
using System;

namespace TELLEMEX.Exceptions
{
    public sealed class TELLEMEXException : Exception
    {
        public TELLEMEXException()
        {
        }

        public TELLEMEXException(string message)
            : base(message)
        {
        }

        public TELLEMEXException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
