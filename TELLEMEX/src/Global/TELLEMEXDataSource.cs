/*
 * Byte codes for the data source field read from the header.
 */
namespace TELLEMEX.Global
{
    public enum TELLEMEXDataSource:byte
    {
        RF = 0x01,
        BT = 0x02,
        Default = 0x03
    }
}
