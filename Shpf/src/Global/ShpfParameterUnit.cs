/*
 * Enums for a channel's sample type and kind; the reader casts one raw byte from each parameter
 * record into each of them.
 */
using System;

namespace Shpf.Global
{
    public enum ChannelDataType
    {
        Int16 = 0x00,

        Uint16 = 0x01,

        Int32 = 0x02,

        Float = 0x03,

        Double = 0x04
    }

    public enum HpfChannelType
    {
        CalculatedTimeChannel = 0x00,

        randomDataChannel = 0x01,

        monotonicDataChannel = 0x02
    }
}
