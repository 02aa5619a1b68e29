/*
 * Format constants: a section size of 512 and three marker bytes; the reader checks the file-type
 * byte against TELLEMEX_FILE_TYPE.
 */
namespace TELLEMEX.Global
{
    public static class TELLEMEXConstants
    {
        internal const int FILE_SECTION_SIZE = 512;
        internal static readonly byte TELLEMEX_FILE_TYPE = 0x51;
        internal static readonly byte TELLEMEX_PARAMETER_SECTION_TYPE = 0x52;
        internal static readonly byte TELLEMEX_PARAMETER_TYPE = 0x53;
    }
}
