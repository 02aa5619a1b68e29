/*
 * Holds the format's fixed type-tag bytes and the byte-backed enums that header bytes are cast
 * into; a byte with no listed member becomes an unnamed enum value.
 */
namespace Shpf.Global
{
    public static class ShpfConstants
    {
        internal const int FILE_SECTION_SIZE = 512;

        /// <summary>
        /// The reader compares the second header byte with this value to reject streams that are
        /// not Shpf files.
        /// </summary>
        internal static readonly byte SHPF_FILE_TYPE = 0x51;
        internal static readonly byte SHPF_PARAMETER_SECTION_TYPE  = 0x52;
        internal static readonly byte SHPF_PARAMETER_TYPE  = 0x53;


    }

    public enum ShpfDataSource : byte
    {
        RF = 0x01,
        BT = 0x02,
        Default = 0x03
    }

    public enum ShpfProcessorType : byte
    {
        Intel = 0x54,

        DEC = 0x55,

        MIPS = 0x56,

        Android = 0x57
    }
}
