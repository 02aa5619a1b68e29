/*
 * Packs a list of channel records into one byte block: a 14-byte prefix followed by each channel's
 * bytes in list order. The prefix holds two zero id bytes, the total block length, the channel
 * count and the sum of the channels' ChannelWidth values. Everything is computed once in the
 * constructor, so later changes to the list or its records do not reach the block.
 */
using System;
using System.Collections.Generic;

namespace Shpf
{
    /// <summary>
    /// An empty list gives a 14-byte block with the count and samples per frame both 0.
    /// </summary>
    class ShpfParameterSection
    {
        // ShpfChannelParameter对象列表
        private List<ShpfChannelParameter> _list;
        /// <summary>
        /// 参数部分[ID][参数长度][ChannelList]
        /// 14 + ChannelList
        /// </summary>
        private byte[] _data;
         /// <summary>
        /// 通道的数量
        /// </summary>
        private int _count;
        /// <summary>
        /// 参数部分[ID][参数长度][ChannelList]
        /// 14 + ChannelList
        /// </summary>
        private int _byteSize;
        /// <summary>
        /// ChennelList 通道数
        /// </summary>
        public int ChannelCount { get { return _count; } private set { _count = value; } }

        private int _samplesPerFrame = 0;

        /********************
         * 构造函数
         * ******************/
        public ShpfParameterSection(List<ShpfChannelParameter> list)
        {
            this._list = list;
            InitSection();
        }

        // 参数部分的字节长度
        public int SectionSize
        {
            get
            {
                return _byteSize;
            }
        }

        // 每个帧采样值的数量
        public int SamplesPerFrame
        {
            get
            {
                return _samplesPerFrame;
            }
        }

        /********************
         * 初始化ShpfChannelParameter集合，计算总长度并填充ID等参数
         * ******************/
        private void InitSection()
        {
            _byteSize = 0;
            _count = _list.Count; // 集合列表长度，通道数
            // 长度部分
            foreach (ShpfChannelParameter SCC in _list)
            {
                _byteSize += SCC.ParameterByteSize; // 通道参数长度
            }
            // Example: two channels of 152 and 160 bytes give 312 + 14 = 326.
            _byteSize += 14; // 加上[ID][参数长度][ChannelCount]
            _data = new byte[_byteSize];
            // 参数部分
            // ID
            _data[0] = 0;
            _data[1] = 0;
            // 长度
            SetInt32(2, _byteSize);
            // ChannelCount
            SetInt32(6, _count);
            // ChennelList
            int channelparameters_start = 14;
            _samplesPerFrame = 0;
            foreach (ShpfChannelParameter SCC in _list)
            {
                // Each record's bytes are copied from its live array, starting at 14.
                Array.Copy(SCC.ToByteArray(), 0, _data, channelparameters_start, SCC.ParameterByteSize);
                channelparameters_start += SCC.ParameterByteSize;
                // Channels of width 1 and 4 give 5 samples per frame, written at byte 10 once the
                // loop ends.
                _samplesPerFrame += SCC.ChannelWidth;
            }
            SetInt32(10, _samplesPerFrame);
        }

        public byte[] ToByteArray()
        {
            return _data;
        }

        private void SetInt32(int index, int value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, _data, index, sizeof(int));
        }
    }
}
