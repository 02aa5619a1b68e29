// Stand-in for the outside HPF file-access SDK: opens the recording named by DSN and serves its
// header, its channels and their samples. The recording is read through ShpfFile, whose header and
// channel records follow the HPF layout.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Shpf;

namespace DF.HPFInterface
{
    public class HPFFileManager
    {
        private FileStream _stream;
        private ShpfFile _file;
        private long _dataStart;
        private List<ShpfChannelParameter> _parameters;

        public string DSN { get; set; }

        public ShpfHeader FileHeader { get; private set; }

        public List<ChannelInformation> ChannelInfo { get; private set; }

        public long FirstAvailableTime { get { return 0; } }

        /// <summary>
        /// In samples of the widest channel: frames times its width.
        /// </summary>
        public long LastAvailableTime { get; private set; }

        public HPFFileManager(DFStorageManager storageManager, Base.EMMFileType fileType)
        {
        }

        public void OpenFileForRead()
        {
            _stream = new FileStream(DSN, FileMode.Open, FileAccess.Read);
            _file = new ShpfFile();
            _file.LoadShpfFile(_stream);
            // The frames start where the header and the parameter section end.
            _dataStart = _stream.Position;
            FileHeader = _file.ReadHeader();
            _parameters = _file.ReadParameterList();
            ChannelInfo = _parameters.Select(p => new ChannelInformation(p)).ToList();
            LastAvailableTime = (long)_parameters.Select(p => p.ChannelWidth).DefaultIfEmpty(0).Max() * _file.TotalFrames;
        }

        /// <summary>
        /// Fills entry.Data with the samples T1 up to T2 of the channel that entry's data source names,
        /// in file order.
        /// </summary>
        public void ReadData(SignalCache.CacheEntry entry, out bool canUseForward)
        {
            int index = entry.Channel.LocalChannelDataSource.FileManagerIndex;
            int offset = _parameters.Take(index).Sum(p => p.ChannelWidth);
            int width = _parameters[index].ChannelWidth;

            List<float> samples = new List<float>();
            _stream.Seek(_dataStart, SeekOrigin.Begin);
            for (int f = 0; f < _file.TotalFrames; f++)
            {
                samples.AddRange(_file.ReadDataFrame().Skip(offset).Take(width));
            }

            entry.Data = samples.Skip((int)entry.T1.Value).Take((int)(entry.T2.Value - entry.T1.Value)).ToArray();
            entry.IoPending = false;
            canUseForward = false;
        }

        public void CloseFile()
        {
            _stream.Close();
        }

        public void ForceCloseFile()
        {
            _stream.Close();
        }
    }

    /// <summary>
    /// One channel's settings as read from its record. The colour is not in the file.
    /// </summary>
    public class ChannelInformation
    {
        private readonly ShpfChannelParameter _parameter;

        public ChannelInformation(ShpfChannelParameter parameter)
        {
            _parameter = parameter;
        }

        public string Name { get { return _parameter.Name; } }
        public string Unit { get { return _parameter.Unit; } }
        public double PerChannelSampleRate { get { return _parameter.PerChannelSampleRate; } }
        public double RequestedPerChannelSampleRate { get { return _parameter.RequestedPerChannelSampleRate; } }
        public double PerChannelBaseFrequencyDivider { get { return _parameter.PerChannelBaseFrequencyDivider; } }
        public double ExternalGain { get { return _parameter.ExternalGain; } }
        public double InternalGain { get { return _parameter.InternalGain; } }
        public double ExternalOffset { get { return _parameter.ExternalOffset; } }
        public double InternalOffset { get { return _parameter.InternalOffset; } }
        public int PhysicalChannelNumber { get { return _parameter.PhysicalChannelNumber; } }
        public int SystemChannelNumber { get { return _parameter.SystemChannelNumber; } }
        public string StartTrigger { get { return _parameter.StartTrigger; } }
        public string StopTrigger { get { return _parameter.StopTrigger; } }
        public long RequestedNumberOfSamples { get { return _parameter.RequestedNumberOfSamples; } }
        public Color Color { get { return default(Color); } }
    }
}
