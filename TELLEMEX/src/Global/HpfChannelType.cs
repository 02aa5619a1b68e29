/*
 * Codes for a channel's role, read as one byte per channel record.
 */
namespace TELLEMEX.Global
{
    public enum HpfChannelType
    {
        CalculatedTimeChannel = 0,
        randomDataChannel = 1,
        monotonicDataChannel = 2
    }
}
