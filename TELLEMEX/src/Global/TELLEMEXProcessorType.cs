/*
 * Byte codes for the processor type field read from the header.
 */
namespace TELLEMEX.Global
{
    public enum TELLEMEXProcessorType : byte
    {
        Intel = 0x54,
        DEC = 0x55,
        MIPS = 0x56,
        Android = 0x57
    }
}
