/*
 * Writes SHPF recordings through ShpfFile and reads them back. Writing runs in a fixed order: the
 * header, the parameter list, the data frames, then FinishWrite. Reading uses a separate ShpfFile:
 * LoadShpfFile first, then ReadHeader, ReadParameterList and ReadDataFrame. A frame holds one
 * float per unit of channel width, taken channel by channel. WriteRecording is shared with the HPF
 * reader tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Shpf;
using Shpf.Exceptions;
using Shpf.Global;
using Xunit;

namespace Program.Tests
{
    public class ShpfTests
    {
        /// <summary>
        /// StartTime and Start give the same moment, once as text and once as a UTC DateTime.
        /// </summary>
        internal const string StartTime = "2020-01-02T03:04:05";
        internal static readonly DateTime Start = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);

        /// <summary>
        /// A channel starting at StartTime, ranging from -range to range, numbered systemChannel.
        /// </summary>
        internal static ShpfChannelParameter Channel(string name, string internalName, double rate, int width, double range, int systemChannel)
        {
            // Only the name, internal name, rate, width, range and system channel number change
            // between calls; the range is passed as the pair -range, range.
            return new ShpfChannelParameter(systemChannel, 1, 0, 1, 0, 1000, systemChannel, -range, range, rate, rate, 1,
                systemChannel, systemChannel, true, true, -1, 0, width, name, "V", internalName,
                HpfChannelType.randomDataChannel, ChannelDataType.Float, "StartTrigger", "StopTrigger", StartTime);
        }

        internal static void Write(string path, List<ShpfChannelParameter> channels, int frames, Func<int, float[]> frame)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                ShpfFile file = new ShpfFile(fs);
                // The last argument is the number of samples per frame, the sum of the channel
                // widths: 1 + 2 = 3 for WriteRecording, which RecordingReadsBackAsWritten checks.
                file.WriteHeader(new ShpfHeader(ShpfProcessorType.Intel, ShpfDataSource.BT, channels.Count, channels.Sum(c => c.ChannelWidth)));
                file.WriteParameterList(channels);
                for (int f = 0; f < frames; f++)
                {
                    file.WriteDataFrame(frame(f));
                }
                // FinishWrite runs before the using block disposes the stream, while the stream
                // can still be written.
                file.FinishWrite();
            }
        }

        /// <summary>
        /// Writes a recording with a width-1 channel at 1000 Hz and a width-2 channel at 2000 Hz;
        /// frame f holds f, 10f, 10f + 1.
        /// </summary>
        internal static void WriteRecording(string path, int frames)
        {
            // Channel 0 takes the first value of each frame and channel 1, of width 2, takes the
            // next two: frame 2 is 2, 20, 21.
            Write(path, new List<ShpfChannelParameter>
            {
                new ShpfChannelParameter(0, -1, 1, 1000, 1000, 0.5, 1, "EMG 1", "V"),
                new ShpfChannelParameter(1, -2, 2, 2000, 2000, 1, 2, "ACC 1", "g"),
            }, frames, f => new float[] { f, 10 * f, 10 * f + 1 });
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
                    // The constructor without a stream is used for reading; LoadShpfFile has to
                    // come before the Read calls.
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
                    // Reading past the last frame throws EndOfStreamException rather than
                    // returning an empty frame.
                    Assert.Throws<EndOfStreamException>(() => file.ReadDataFrame());
                }
            }
        }

        [Fact]
        public void HeaderKeepsItsFrameCount()
        {
            MemoryStream stream = new MemoryStream();
            ShpfFile file = new ShpfFile(stream);
            // No data frames are written, so the 7 read back as TotalFrames can only come from the
            // header's own frame count.
            file.WriteHeader(new ShpfHeader(ShpfProcessorType.Intel, ShpfDataSource.BT, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 7,
                StartTime, "testRun", "setRun", "repRun", "testConfig", "subject", "operator", "comment"));
            file.WriteParameterList(new List<ShpfChannelParameter> { Channel("EMG 1", "EMG 1", 1000, 1, 1, 0) });

            ShpfFile read = new ShpfFile();
            // The bytes are copied into a new stream, so the reader starts at position 0 and not
            // where the writer stopped.
            read.LoadShpfFile(new MemoryStream(stream.ToArray()));
            Assert.Equal(7, read.TotalFrames);
            Assert.Equal("EMG 1", read.ReadParameterList()[0].Name);
        }

        [Fact]
        public void AnotherFileTypeByteIsRejected()
        {
            using (TempFolder temp = new TempFolder())
            {
                string path = temp.File("rec.shpf");
                WriteRecording(path, 1);
                byte[] bytes = File.ReadAllBytes(path);
                // The test overwrites the byte at index 1, which it treats as the file-type byte,
                // and LoadShpfFile must then reject the file with ShpfException.
                bytes[1] = 0x50;

                Assert.Throws<ShpfException>(() => new ShpfFile().LoadShpfFile(new MemoryStream(bytes)));
            }
        }
    }
}
