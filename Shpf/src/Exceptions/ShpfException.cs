/*
 * Exception type the reader throws when the file-type byte or the parameter section fails
 * validation.
 */
using System;

namespace Shpf.Exceptions
{
    public sealed class ShpfException : Exception
    {
        public ShpfException() { }

        public ShpfException(String message) : base(message) { }

        public ShpfException(String message, Exception innerException) : base(message, innerException) { }
    }
}
