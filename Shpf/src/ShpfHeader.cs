/*
 * Builds the file header as one byte array: a 108-byte fixed block of ids, counts and sizes,
 * followed by eight UTF-8 strings whose byte lengths sit in bytes 100 to 107. The full constructor
 * encodes the strings, sizes the array at 108 plus their capped lengths, and writes each fixed
 * field through properties backed by BitConverter helpers. It then copies the strings in order
 * after byte 108. The short constructor chains to it with every id set to 1, total frames 0 and
 * placeholder text. ShpfFile.WriteHeader keeps the header and passes it to the writer, and
 * ToByteArray exposes the array itself.
 */
using System;
using System.Text;

namespace Shpf
{
    /// <summary>
    /// HPF文件结构的头部
    /// </summary>
    public class ShpfHeader
    {
        /// <summary>
        /// 各个项目的字节之和
        /// </summary>
        private readonly int HEADER_FIXED_SIZE = 108;

        /// <summary>
        /// 固定长度头部信息 存储byte[]
        /// </summary>
        private byte[] _data;

        /// <summary>
        /// 头部信息的长度
        /// byte[]的长度 = 固定项目的字节之和 + 变长字符串参数
        /// </summary>
        private int _headerByteSize;

        /// <summary>
        /// 可变长度参数
        /// 记录日期
        /// </summary>
        private byte[] _recordDate;
        /// <summary>
        /// 测试名称
        /// </summary>
        private byte[] _testRunName;
        /// <summary>
        /// 系统名称
        /// </summary>
        private byte[] _setRunName;
        /// <summary>
        /// 报告名称
        /// </summary>
        private byte[] _repRunName;
        /// <summary>
        /// 设备名称
        /// </summary>
        private byte[] _testConfigName;
        /// <summary>
        /// 被研究对象
        /// </summary>
        private byte[] _subjectName;
        /// <summary>
        /// 操作者
        /// </summary>
        private byte[] _operatorName;
        /// <summary>
        /// 备注
        /// </summary>
        private byte[] _comments;
        /// <summary>
        /// 各个参数的字符串的偏移值
        /// </summary>
        private byte _recordDateOffset;
        /// <summary>
        /// Like _recordDateOffset, each holds a string's UTF-8 byte count capped at 255, not a
        /// position. The same values go into bytes 100 to 107.
        /// </summary>
        private byte _testRunNameOffset;
        private byte _setRunNameOffset;
        private byte _repRunNameOffset;
        private byte _testConfigNameOffset;
        private byte _subjectNameOffset;
        private byte _operatorNameOffset;
        private byte _commentsOffset;

        /// <summary>
        /// 头部信息的各个项目的偏移值
        /// </summary>
        private readonly int HEADER_START = 0;              //起始位置 0
        private readonly int HEADER_FILE_KEY = 1;           //文件名？ 1
        private readonly int HEADER_PROCESS_TYPE = 2;       //MH != CLINICAL
        /// <summary>
        /// HeaderSize is an int spanning bytes 3 to 6, so HeaderOffset starts at 7 and ends at 10.
        /// </summary>
        private readonly int HEADER_SIZE = 3;               //文件中参数描述部分长度 记录GlobalHeader的总长度 
        private readonly int HEADER_OFFSET = 7;              //文件头部开始采样点距文件开头的偏移地址
        /// <summary>
        /// The data source is the single byte at 11. The eight-byte ChunkID then occupies 12 to 19.
        /// </summary>
        private readonly int HEADER_DATA_SOURCE = 11;        //SR = 0, DE = 1, MH = 2, ACQ = 3
        private readonly int HEADER_CHUNK_ID = 12;           //结束后 头部信息已经结束
        /// <summary>
        /// 以下部分不理解为何采用Int64
        /// </summary>
        private readonly int HEADER_CHUNK_SIZE = 20;         //C++ ChunkSizeオフセット
        /// <summary>
        /// The creator id is a four-byte int (28 to 31), so Version starts at 32 rather than 36.
        /// </summary>
        private readonly int HEADER_CREATOR_ID = 28;         //C++ CreatorIDオフセット
        private readonly int HEADER_VERSION = 32;            //C++ Versionオフセット
        private readonly int HEADER_INDEX_CHUNK_OFFSET = 40; //C++ IndexChunkOffsetオフセット
        private readonly int HEADER_TESTRUNID = 48;          //C++ TestRunIDオフセット
        private readonly int HEADER_SETRUNID = 56;           //C++ SetRunIDオフセット
        private readonly int HEADER_REPRUNID = 64;           //C++ RepRunIDオフセット
        private readonly int HEADER_SUBJECTID = 72;          //C++ SubjectIDオフセット
        private readonly int HEADER_OPERATORID = 80;         //C++ OperatorIDオフセット
        /// <summary>
        /// Three ints at 88, 92 and 96 follow the five eight-byte ids that end at byte 87.
        /// </summary>
        private readonly int HEADER_CHANNELNUM = 88;         //C++ ChannelNumオフセット
        private readonly int HEADER_SAMPLE_NUM_PERFRAME = 92; //C++ SampleNumPerFrameオフセット
        /// <summary>
        /// Declared as a const with internal access, so other code in the assembly can use this
        /// position without a header instance, while the TotalFrames property itself stays private.
        /// </summary>
        internal const int HEADER_TOTAL_FRAMES = 96;       //C++ TotalFramesオフセット
        /// <summary>
        /// Bytes 100 to 107 each hold one string length, which is why the fixed block ends at 108.
        /// </summary>
        private readonly int HEADER_RECORDDATE = 100;         //C++ RecordDateオフセット
        private readonly int HEADER_TEST_RUN = 101;           //C++ TestRunオフセット
        private readonly int HEADER_SET_RUN = 102;            //C++ SetRunオフセット
        private readonly int HEADER_REP_RUN = 103;            //C++ RepRunオフセット
        private readonly int HEADER_TEST_CONFIG = 104;        //C++ TestConfigオフセット
        private readonly int HEADER_SUBJECT = 105;            //C++ Subjectオフセット
        private readonly int HEADER_OPERATOR_NAME = 106;      //C++ OperatorNameオフセット
        private readonly int HEADER_COMMENTS = 107;           //C++ Commentsオフセット

        /*************************
         * 处理固定参数 header
         * **********************/
        /// <summary>
        /// 起始的ID 1
        /// </summary>
        private byte FirstParameterSectionID
        {
            // The constructor always sets this byte to 1.
            get { return _data[HEADER_START]; }
            set { _data[HEADER_START] = value; }
        }
        /// <summary>
        /// 文件类型，一般为1
        /// </summary>
        /// <returns></returns>    
        protected byte FileType
        {
            get { return _data[HEADER_FILE_KEY]; }
            private set { _data[HEADER_FILE_KEY] = value; }
        }

        /// <summary>
        /// 处理器类型
        /// SR = 0, DE = 1, MH = 2, ACQ = 3
        /// </summary>
        /// <returns></returns>
        private Global.ShpfProcessorType ProcessorType
        {
            // The enum is cast to a single byte, so only values that fit in a byte are kept.
            get { return (Global.ShpfProcessorType)_data[HEADER_PROCESS_TYPE]; }
            set { _data[HEADER_PROCESS_TYPE] = (byte)value; }
        }
        /// <summary>
        ///文件中参数描述部分长度 记录GlobalHeader的总长度 无以往存储r其他信息的参数，已弃用
        /// 文件中头部信息的总长度
        ///  == _headerByteSize
        /// </summary>
        /// <returns></returns>
        private int HeaderSize
        {
            // Bytes 3 to 6. The constructor stores the header's full byte length here, the same
            // value as HeaderOffset.
            get { return GetInt32(HEADER_SIZE); }
            set { SetInt32(HEADER_SIZE, value); }
        }

        /// <summary>
        /// 文件头部开始采样点距文件开头的偏移地址
        /// 头部参数部分结束之后第一位是头部参数字符串结束
        /// 头部信息结束之后就是第一个通道参数的采样
        /// </summary>
        public int HeaderOffset
        {
            get
            {
                // The constructor sets this to the header's byte length, so content placed after
                // the header starts right where the header ends. For example, 108 fixed bytes plus
                // 72 bytes of strings gives 180.
                return GetInt32(HEADER_OFFSET);
            }
            private set { SetInt32(HEADER_OFFSET, value); }
        }

        /// <summary>
        /// 数据处理程序
        /// SR = 0, DE = 1, MH = 2, ACQ = 3
        /// </summary>
        /// <returns></returns>
        private Global.ShpfDataSource DataSource
        {
            get { return (Global.ShpfDataSource)_data[HEADER_DATA_SOURCE]; }
            set { _data[HEADER_DATA_SOURCE] = (byte)value; }
        }

        /// <summary>
        /// 起始ID 12
        /// </summary>
        /// <returns></returns>
        private long ChunkID
        {
            // Eight bytes at 12 to 19, written with the same helper as the other long fields.
            get { return GetInt64(HEADER_CHUNK_ID); }
            set { SetInt64(HEADER_CHUNK_ID, value); }
        }
        /// <summary>
        /// 没有包含其他的的Chunk的时候数据文件大小为
        /// </summary>
        /// <returns></returns>
        private long ChunkSize
        {
            get { return GetInt64(HEADER_CHUNK_SIZE); }
            set { SetInt64(HEADER_CHUNK_SIZE, value); }
        }
        /// <summary>
        /// 目前存储的是进程ID
        /// </summary>
        /// <returns></returns>
        private int CreatorID
        {
            get { return GetInt32(HEADER_CREATOR_ID); }
            set { SetInt32(HEADER_CREATOR_ID, value); }
        }
        /// <summary>
        /// 已经弃用 
        /// </summary>
        /// <returns></returns>
        private long Version
        {
            get { return GetInt64(HEADER_VERSION); }
            set { SetInt64(HEADER_VERSION, value); }
        }
        /// <summary>
        /// 已经弃用 
        /// </summary>
        /// <returns></returns>
        private long IndexChunkOffset
        {
            get { return GetInt64(HEADER_INDEX_CHUNK_OFFSET); }
            set { SetInt64(HEADER_INDEX_CHUNK_OFFSET, value); }
        }
        /// <summary>
        /// 从上层平台传来的参数
        /// 注意 shvc文件名时同样也是这个了
        /// </summary>
        /// <returns></returns>
        public long TestRunID
        {
            get { return GetInt64(HEADER_TESTRUNID); }
            set { SetInt64(HEADER_TESTRUNID, value); }
        }
        /// <summary>
        /// 从上层平台传来的参数
        /// </summary>
        /// <returns></returns>
        public long SetRunID
        {
            get { return GetInt64(HEADER_SETRUNID); }
            set { SetInt64(HEADER_SETRUNID, value); }
        }
        /// <summary>
        /// 从上层平台传来的参数
        /// </summary>
        /// <returns></returns>
        public long RepRunID
        {
            get { return GetInt64(HEADER_REPRUNID); }
            set { SetInt64(HEADER_REPRUNID, value); }
        }
        /// <summary>
        /// 从上层平台传来的参数
        /// </summary>
        /// <returns></returns>
        public long SubjectID
        {
            get { return GetInt64(HEADER_SUBJECTID); }
            set { SetInt64(HEADER_SUBJECTID, value); }
        }
        /// <summary>
        /// 从上层平台传来的参数
        /// </summary>
        /// <returns></returns>
        public long OperatorID
        {
            get { return GetInt64(HEADER_OPERATORID); }
            set { SetInt64(HEADER_OPERATORID, value); }
        }
        /// <summary>
        /// 包含的通道数量
        /// </summary>
        /// <returns></returns>
        public int ChannelNum
        {
            get { return GetInt32(HEADER_CHANNELNUM); }
            set { SetInt32(HEADER_CHANNELNUM, value); }
        }
        /// <summary>
        /// 每一帧采样值的个数
        /// </summary>
        /// <returns></returns>
        public int SampleNumPerFrame
        {
            get { return GetInt32(HEADER_SAMPLE_NUM_PERFRAME); }
            set { SetInt32(HEADER_SAMPLE_NUM_PERFRAME, value); }
        }
        /// <summary>
        /// 采样帧数
        /// 采样率很高是，这里要预留足够大的int来存储采样值
        /// </summary>
        private int TotalFrames
        {
            // Four bytes at 96 to 99. The full constructor sets it from totalFrames, and the short
            // one passes 0.
            get { return GetInt32(HEADER_TOTAL_FRAMES); }
            set { SetInt32(HEADER_TOTAL_FRAMES, value); }
        }

        /***************************
         * 可变的字符串信息
         * ************************/
        /// <summary>
        /// 记录日期
        /// </summary>
        private byte RecordDateNum
        {
            // Holds the stored length of the date string, at most 255, not its position. The eight
            // strings follow byte 108 in the order date, test run, set run, rep run, test config,
            // subject, operator and comments.
            get { return _data[HEADER_RECORDDATE]; }
            set { _data[HEADER_RECORDDATE] = value; }
        }
        /// <summary>
        /// 测试名称
        /// </summary>
        private byte TestRunNameNum
        {
            // The test run name begins at 108 plus the date length.
            get { return _data[HEADER_TEST_RUN]; }
            set { _data[HEADER_TEST_RUN] = value; }
        }
        /// <summary>
        /// 系统名称
        /// </summary>
        private byte SetRunNameNum
        {
            get { return _data[HEADER_SET_RUN]; }
            set { _data[HEADER_SET_RUN] = value; }
        }
        /// <summary>
        /// 报告名称
        /// </summary>
        private byte RepRunNameNum
        {
            get { return _data[HEADER_REP_RUN]; }
            set { _data[HEADER_REP_RUN] = value; }
        }
        /// <summary>
        /// 设备名称
        /// </summary>
        private byte TestConfigNameNum
        {
            get { return _data[HEADER_TEST_CONFIG]; }
            set { _data[HEADER_TEST_CONFIG] = value; }
        }
        /// <summary>
        /// 被研究对象
        /// </summary>
        private byte SubjectNameNum
        {
            get { return _data[HEADER_SUBJECT]; }
            set { _data[HEADER_SUBJECT] = value; }
        }
        /// <summary>
        /// 操作者
        /// </summary>
        private byte OperatorNameNum
        {
            get { return _data[HEADER_OPERATOR_NAME]; }
            set { _data[HEADER_OPERATOR_NAME] = value; }
        }
        /// <summary>
        /// 备注
        /// </summary>
        private byte CommentsNum
        {
            get { return _data[HEADER_COMMENTS]; }
            // The comments are the last string, so they end exactly at HeaderByteSize.
            set { _data[HEADER_COMMENTS] = value; }
        }

        /// <summary>
        /// 头文件的总长度
        /// </summary>
        public int HeaderByteSize
        {
            get
            {
                // Equals 108 plus the eight capped string lengths. This is also the array length
                // and the value stored in HeaderSize and HeaderOffset.
                return _headerByteSize;
            }
        }

        /// <summary>
        /// 记录日期
        /// </summary>
        public string RecordingDate { get { return Encoding.UTF8.GetString(_recordDate, 0, _recordDate.Length); } }
        /// <summary>
        /// 测试名称
        /// </summary>
        public string TestRunName { get { return Encoding.UTF8.GetString(_testRunName, 0, _testRunName.Length); } }
        /// <summary>
        /// 系统名称
        /// </summary>
        public string SetRunName { get { return Encoding.UTF8.GetString(_setRunName, 0, _setRunName.Length); } }
        /// <summary>
        /// 报告名称
        /// </summary>
        public string RepRunName { get { return Encoding.UTF8.GetString(_repRunName, 0, _repRunName.Length); } }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string TestConfigName { get { return Encoding.UTF8.GetString(_testConfigName, 0, _testConfigName.Length); } }
        /// <summary>
        /// 被研究对象
        /// </summary>
        public string SubjectName { get { return Encoding.UTF8.GetString(_subjectName, 0, _subjectName.Length); } }
        /// <summary>
        /// 操作者
        /// </summary>
        public string OperatorName { get { return Encoding.UTF8.GetString(_operatorName, 0, _operatorName.Length); } }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comments { get { return Encoding.UTF8.GetString(_comments, 0, _comments.Length); } }


        #region 处理int64
        private void SetInt64(int index, long value) {
            // Copies the eight bytes BitConverter produces, in the platform's byte order, into the
            // slot at index.
            Array.Copy(BitConverter.GetBytes(value), 0, _data, index, sizeof(long));
        }

        private long GetInt64(int index) {
            return BitConverter.ToInt64(_data, index);
        }
        #endregion

        #region 处理int32
        private int GetInt32(int index) {
            return BitConverter.ToInt32(_data, index);
        }

        private void SetInt32(int index, int value) {
            // Works like SetInt64 with four bytes. Every multi-byte header field goes through
            // these two pairs of helpers.
            Array.Copy(BitConverter.GetBytes(value), 0, _data, index, sizeof(int));
        }
        #endregion

        /*********************
         * 构造函数
         * 一个头部的初始化，作为一个参数采集器的头文件调用程序的时候使用
         * 对于头文件信息不是特别多的情况下，可以直接采用这种方式初始化一个头文件
         *******************/
        /// <summary>
        /// 使用默认参数初始化头部
        /// </summary>
        /// <param name="type"></param>
        /// <param name="source"></param>
        /// <param name="channelNum"></param>
        /// <param name="samplePerFrame"></param>
        public ShpfHeader(Global.ShpfProcessorType type, Global.ShpfDataSource source, int channelNum, int samplePerFrame)
            : this(type, source, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, channelNum, samplePerFrame, 0,
            DateTime.Now.ToString(), "testRun", "setRun", "repRun", "testConfig", "subject", "operator", "nocomment")
        {
        }

        /// <summary>
        /// 有全部参数值，一般是读取采集数据之后，构造的头文件
        /// </summary>
        /// <param name="type"></param>
        /// <param name="source"></param>
        /// <param name="chunkID"></param>
        /// <param name="chunkSize"></param>
        /// <param name="creatorID"></param>
        /// <param name="version"></param>
        /// <param name="indexchunkoffset"></param>
        /// <param name="testrunID"></param>
        /// <param name="setrunID"></param>
        /// <param name="reprunID"></param>
        /// <param name="subjectID"></param>
        /// <param name="operatorID"></param>
        /// <param name="channelNum"></param>
        /// <param name="samplePerFrame"></param>
        /// <param name="totalFrames"></param>
        /// <param name="recordDate"></param>
        /// <param name="testRunName"></param>
        /// <param name="setRunName"></param>
        /// <param name="repRunName"></param>
        /// <param name="testConfigName"></param>
        /// <param name="subjectName"></param>
        /// <param name="operatorName"></param>
        /// <param name="comment"></param>
        public ShpfHeader(
            Global.ShpfProcessorType type,
            Global.ShpfDataSource source,
            long chunkID,
            long chunkSize,
            int creatorID,
            long version,
            long indexchunkoffset,
            long testrunID,
            long setrunID,
            long reprunID,
            long subjectID,
            long operatorID,
            int channelNum,
            int samplePerFrame,
            int totalFrames,
            string recordDate, string testRunName, string setRunName, string repRunName, string testConfigName,
            string subjectName, string operatorName, string comment
        )
        {
            // 转换为字节
            _recordDate = Encoding.UTF8.GetBytes(recordDate);
            // Each length is one byte, so at most the first 255 bytes of a string are stored.
            _recordDateOffset = (byte)Math.Min(Encoding.UTF8.GetByteCount(recordDate), byte.MaxValue);
            // Each string's full encoding is kept in its field, and the string properties decode
            // that field. Only the capped length is used when copying into the array below, so a
            // string over 255 bytes reads back whole but is stored cut.
            _testRunName = Encoding.UTF8.GetBytes(testRunName);
            _testRunNameOffset = (byte)Math.Min(Encoding.UTF8.GetByteCount(testRunName), byte.MaxValue);
            _setRunName = Encoding.UTF8.GetBytes(setRunName);
            _setRunNameOffset = (byte)Math.Min(Encoding.UTF8.GetByteCount(setRunName), byte.MaxValue);
            _repRunName = Encoding.UTF8.GetBytes(repRunName);
            _repRunNameOffset = (byte)Math.Min(Encoding.UTF8.GetByteCount(repRunName), byte.MaxValue);
            _testConfigName = Encoding.UTF8.GetBytes(testConfigName);
            _testConfigNameOffset = (byte)Math.Min(Encoding.UTF8.GetByteCount(testConfigName), byte.MaxValue);
            _subjectName = Encoding.UTF8.GetBytes(subjectName);
            _subjectNameOffset = (byte)Math.Min(Encoding.UTF8.GetByteCount(subjectName), byte.MaxValue);
            _operatorName = Encoding.UTF8.GetBytes(operatorName);
            _operatorNameOffset = (byte)Math.Min(Encoding.UTF8.GetByteCount(operatorName), byte.MaxValue);
            _comments = Encoding.UTF8.GetBytes(comment);
            _commentsOffset = (byte)Math.Min(Encoding.UTF8.GetByteCount(comment), byte.MaxValue);
            // 字符串总长度
            _headerByteSize = _recordDateOffset + _testRunNameOffset + _setRunNameOffset + _repRunNameOffset + _testConfigNameOffset + _subjectNameOffset +
                _operatorNameOffset + _commentsOffset + HEADER_FIXED_SIZE;
            // Example with the short constructor's text: testRun 7, setRun 6, repRun 6, testConfig
            // 10, subject 7, operator 8 and nocomment 9 bytes make 53. With a 19-byte date the
            // total is 72, so the array is 180 bytes.
            _data = new byte[_headerByteSize];
            // 初始化所有参数
            FirstParameterSectionID = 1;
            FileType = Global.ShpfConstants.SHPF_FILE_TYPE;
            ProcessorType = type;
            DataSource = source;
            // These assignments need _data to exist first. They can run in any order because no
            // two slots overlap.
            ChunkID = chunkID;
            ChunkSize = chunkSize;
            CreatorID = creatorID;
            Version = version;
            IndexChunkOffset = indexchunkoffset;
            TestRunID = testrunID;
            SetRunID = setrunID;
            RepRunID = reprunID;
            SubjectID = subjectID;
            OperatorID = operatorID;
            ChannelNum = channelNum;
            SampleNumPerFrame = samplePerFrame;
            TotalFrames = totalFrames;
            // HeaderSize and HeaderOffset both receive the full byte length, 180 in the example
            // above.
            HeaderSize = _headerByteSize;
            HeaderOffset = _headerByteSize;
            // 字符串初始化
            RecordDateNum = _recordDateOffset;
            // The length bytes must be written before the copies below, because each copy reads
            // its count back from these properties.
            TestRunNameNum = _testRunNameOffset;
            SetRunNameNum = _setRunNameOffset;
            RepRunNameNum = _repRunNameOffset;
            TestConfigNameNum = _testConfigNameOffset;
            SubjectNameNum = _subjectNameOffset;
            OperatorNameNum = _operatorNameOffset;
            CommentsNum = _commentsOffset;

            // 拷贝字符串
            int headerinfo_start = HEADER_FIXED_SIZE;
            // Copies only the capped count. In the example, the 19-byte date fills bytes 108 to
            // 126.
            Array.Copy(_recordDate, 0, _data, headerinfo_start, RecordDateNum);
            // The cursor advances by each length, so the strings sit back to back with no
            // separators.
            headerinfo_start += RecordDateNum;
            Array.Copy(_testRunName, 0, _data, headerinfo_start, TestRunNameNum);
            headerinfo_start += TestRunNameNum;
            Array.Copy(_setRunName, 0, _data, headerinfo_start, SetRunNameNum);
            headerinfo_start += SetRunNameNum;
            Array.Copy(_repRunName, 0, _data, headerinfo_start, RepRunNameNum);
            headerinfo_start += RepRunNameNum;
            Array.Copy(_testConfigName, 0, _data, headerinfo_start, TestConfigNameNum);
            headerinfo_start += TestConfigNameNum;
            Array.Copy(_subjectName, 0, _data, headerinfo_start, SubjectNameNum);
            headerinfo_start += SubjectNameNum;
            Array.Copy(_operatorName, 0, _data, headerinfo_start, OperatorNameNum);
            headerinfo_start += OperatorNameNum;
            Array.Copy(_comments, 0, _data, headerinfo_start, CommentsNum);
            // After the last advance the cursor equals the array length, 180 in the example.
            headerinfo_start += CommentsNum;
        }

        /*********************
         * 关联ShpfFile
         * *******************/
        /// <summary>
        /// 获取byte[] value
        /// </summary>
        /// <returns></returns>
        internal byte[] ToByteArray()
        {
            // Returns the array itself rather than a copy, so property writes made after this call
            // are visible to whoever holds it.
            return _data;
        }
    }
}
