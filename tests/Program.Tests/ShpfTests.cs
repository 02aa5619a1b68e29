using System.Collections.Generic;
using System.IO;
using Shpf;
using Shpf.Exceptions;
using Shpf.Global;
using Xunit;

namespace Program.Tests
{
    public class ShpfTests
    {
        /// <summary>
        /// Writes a recording with a width-1 channel at 1000 Hz and a width-2 channel at 2000 Hz; frame f
        /// holds f, 10f, 10f + 1.
        /// </summary>
        internal static void WriteRecording(string path, int frames)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                ShpfFile file = new ShpfFile(fs);
                file.WriteHeader(new ShpfHeader(ShpfProcessorType.Intel, ShpfDataSource.BT, 2, 3));
                file.WriteParameterList(new List<ShpfChannelParameter>
                {
                    new ShpfChannelParameter(0, -1, 1, 1000, 1000, 0.5, 1, "EMG 1", "V"),
                    new ShpfChannelParameter(1, -2, 2, 2000, 2000, 1, 2, "ACC 1", "g"),
                });
                for (int f = 0; f < frames; f++)
                {
                    file.WriteDataFrame(new float[] { f, 10 * f, 10 * f + 1 });
                }
                file.FinishWrite();
            }
        }

        [Fact]
        public void RecordingReadsBackAsWritten()
        {
            using (TempFolder temp = new TempFolder())
            {
                string path = temp.File("rec.shpf");
                WriteRecording(path, 5);

                using (FileStream fs = File.OpenRead(path))
                {
                    ShpfFile file = new ShpfFile();
                    file.LoadShpfFile(fs);
                    ShpfHeader header = file.ReadHeader();
                    Assert.Equal(2, header.ChannelNum);
                    Assert.Equal(3, header.SampleNumPerFrame);
                    Assert.Equal(5, file.TotalFrames);

                    List<ShpfChannelParameter> parameters = file.ReadParameterList();
                    Assert.Equal(new[] { "EMG 1", "ACC 1" }, parameters.ConvertAll(p => p.Name));
                    Assert.Equal(new[] { 1000d, 2000d }, parameters.ConvertAll(p => p.PerChannelSampleRate));
                    Assert.Equal(new[] { 1, 2 }, parameters.ConvertAll(p => p.ChannelWidth));
                    Assert.All(parameters, p => Assert.False(string.IsNullOrEmpty(p.StartTime)));
                    Assert.Equal("V", parameters[0].Unit);

                    for (int f = 0; f < 5; f++)
                    {
                        Assert.Equal(new float[] { f, 10 * f, 10 * f + 1 }, file.ReadDataFrame());
                    }
                    Assert.Throws<EndOfStreamException>(() => file.ReadDataFrame());
                }
            }
        }

        [Fact]
        public void AnotherFileTypeByteIsRejected()
        {
            using (TempFolder temp = new TempFolder())
            {
                string path = temp.File("rec.shpf");
                WriteRecording(path, 1);
                byte[] bytes = File.ReadAllBytes(path);
                bytes[1] = 0x50;

                Assert.Throws<ShpfException>(() => new ShpfFile().LoadShpfFile(new MemoryStream(bytes)));
            }
        }
    }
}
