using System.Collections.Generic;
using System.IO;

namespace Shpf
{
    /// <summary>
    /// 目的临床报告文件
    /// 
    /// </summary>
    public class ShpfFile
    {
        private ShpfHeader _header;
        private ShpfWritter _shpfWritter;
        private ShpfReader _shpfReader;

        // 返回头部信息
        public ShpfHeader Header { get { return _header; } }

        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="stream"></param>
        public ShpfFile(Stream stream)
        {
            _shpfWritter = new ShpfWritter(stream);
        }

        /// <summary>
        /// 读文件
        /// </summary>
        public ShpfFile()
        {
        }

        /// <summary>
        /// [read] 返回总帧数
        /// </summary>
        public int TotalFrames { get { return _shpfReader.TotalFrames; } }

        /// <summary>
        /// [read] 打开并读取文件
        /// </summary>
        /// <param name="stream"></param>
        public void LoadShpfFile(Stream stream)
        {
            _shpfReader = new ShpfReader(stream);
        }

        /// <summary>
        /// [write] 写入头部
        /// </summary>
        /// <param name="header"></param>
        public void WriteHeader(ShpfHeader header)
        {
            // The header is kept here as well as written, so Header is available on a writing
            // instance.
            this._header = header;
            _shpfWritter.WriteHeader(header);
        }

        /// <summary>
        /// [read] 读取文件头
        /// </summary>
        /// <returns></returns>
        public ShpfHeader ReadHeader()
        {
            _header = _shpfReader.GetHeader();
            return _header;
        }

        /// <summary>
        /// [write] 写入全部通道参数
        /// </summary>
        /// <param name="sfcp"></param>
        public void WriteParameterList(List<ShpfChannelParameter> sfcp)
        {
            // Call after WriteHeader and before any WriteDataFrame, since the file is written
            // sequentially in that order.
            _shpfWritter.WriteParameterList(sfcp);
        }

        /// <summary>
        /// [read] 读取全部通道参数
        /// </summary>
        /// <returns></returns>
        public List<ShpfChannelParameter> ReadParameterList()
        {
            return _shpfReader.ReadParameterList();
        }

        /// <summary>
        /// [write] 写入数据
        /// </summary>
        /// <param name="data"></param>
        public void WriteDataFrame(float[] data)
        {
            _shpfWritter.WriteDataFrame(data);
        }

        /// <summary>
        /// [read] 读取数据
        /// </summary>
        /// <returns></returns>
        public float[] ReadDataFrame()
        {
            return _shpfReader.ReadDataFrame();
        }

        /// <summary>
        /// [write] 数据采样结束，重置头文件部分参数
        /// </summary>
        public void FinishWrite()
        {
            // Call once after the last frame so that header values depending on the written data
            // can be rewritten.
            _shpfWritter.UpdateHeader();
        }
    }
}
