/*
 * Numeric codes for a channel's sample data type, read as one byte.
 */
namespace TELLEMEX.Global
{
    public enum ChannelDataType
    {
        Int16 = 0,
        Uint16 = 1,
        Int32 = 2,
        Float = 3,
        Double = 4
    }
}
