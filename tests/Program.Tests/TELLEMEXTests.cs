/*
 * Checks the TELLEMEX writer and reader by round trip. WriteRecording writes a header, one
 * two-wide channel, two value lists and then frames, calling UpdateHeader and JoinFiles last. The
 * tests read the file back and patch its bytes to cover skipped records, offset reads and rejected
 * headers. Parameter serialisation is also checked on its own, without a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TELLEMEX;
using TELLEMEX.Exceptions;
using TELLEMEX.Global;
using Xunit;

namespace Program.Tests
{
    public class TELLEMEXTests
    {
        /// <summary>
        /// Writes a channel of width 2 (frame f holds f, -f), a float list and an int list. The
        /// writer keeps its temporary files in the working directory, so it runs in the file's folder.
        /// </summary>
        internal static void WriteRecording(string path, int frames)
        {
            // The working directory is global to the process. The finally restores it even if
            // writing throws, and parallel test runs are turned off for the assembly.
            string cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Path.GetDirectoryName(path));
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Create))
                {
                    TELLEMEXWriter writer = new TELLEMEXWriter(fs);
                    writer.WriteHeader(new TELLEMEXHeader(TELLEMEXProcessorType.Intel, TELLEMEXDataSource.BT, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 0,
                        "test", "sub", "user", "desc", "comment", "edge", "extend", "condition"));
                    // The channel has hardware channel 3, range −5 to 5, a 2048 Hz rate and width
                    // 2, as RecordingReadsBackExactly checks.
                    writer.WriteParameterList(new List<TELLEMEXParameter>
                    {
                        new TELLEMEXChannelParameter(3, -5, 5, 2048, 2048, 1, 2, "sensor_1_EMG", "mV"),
                        new TELLEMEXFloatValueParameter("firing times", new List<float> { 0.5f, 1.25f, 2f }),
                        new TELLEMEXIntValueParameter("totals", new List<int> { 4, 5 }),
                    });
                    for (int f = 0; f < frames; f++)
                    {
                        // Each frame holds one float per unit of channel width: frame f holds f
                        // and −f.
                        writer.WriteDataFrame(new float[] { f, -f });
                    }
                    // UpdateHeader comes after the last frame; the reader's TotalFrames of 4 shows
                    // the count reaches the header. JoinFiles runs last.
                    writer.UpdateHeader();
                    writer.JoinFiles();
                }
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
        }

        [Fact]
        public void RecordingReadsBackExactly()
        {
            using (TempFolder temp = new TempFolder())
            {
                string path = temp.File("rec.tellemex");
                WriteRecording(path, 4);
                // Only the recording remains in the folder, so the writer's working files are gone
                // after JoinFiles.
                Assert.Equal(new[] { "rec.tellemex" }, Array.ConvertAll(Directory.GetFiles(temp.Path), Path.GetFileName));

                using (FileStream fs = File.OpenRead(path))
                {
                    TELLEMEXReader reader = new TELLEMEXReader(fs);
                    // ChannelCount is 3, one per parameter including both lists, while
                    // SamplesPerFrame is the channel's width.
                    Assert.Equal(3, reader.ChannelCount);
                    Assert.Equal(2, reader.SamplesPerFrame);
                    Assert.Equal(4, reader.TotalFrames);

                    List<TELLEMEXParameter> parameters = reader.ReadParameterList();
                    TELLEMEXChannelParameter channel = Assert.IsType<TELLEMEXChannelParameter>(parameters[0]);
                    Assert.Equal("sensor_1_EMG", channel.Name);
                    Assert.Equal(TELLEMEXParameterType.Channel, channel.ParameterType);
                    Assert.Equal(3, channel.HardwareChannel);
                    Assert.Equal(-5, channel.RangeMin);
                    Assert.Equal(5, channel.RangeMax);
                    Assert.Equal(2048, channel.PerChannelSampleRate);
                    Assert.Equal(2, channel.ChannelWidth);
                    // Unit is read back padded with NUL characters, which are trimmed before
                    // comparing.
                    Assert.Equal("mV", channel.Unit.TrimEnd('\0'));
                    Assert.Equal(ChannelDataType.Float, channel.DataType);

                    TELLEMEXFloatValueParameter floats = Assert.IsType<TELLEMEXFloatValueParameter>(parameters[1]);
                    Assert.Equal("firing times", floats.Name);
                    Assert.Equal(TELLEMEXParameterType.FloatList, floats.ParameterType);
                    // The second argument caps how many values one call returns.
                    Assert.Equal(new List<float> { 0.5f, 1.25f }, reader.ReadFloatValueParameter(floats, 2));
                    // A second call resumes after the values already read and stops at the list's end.
                    Assert.Equal(new List<float> { 2f }, reader.ReadFloatValueParameter(floats, 5));

                    TELLEMEXIntValueParameter ints = Assert.IsType<TELLEMEXIntValueParameter>(parameters[2]);
                    Assert.Equal(TELLEMEXParameterType.IntList, ints.ParameterType);
                    Assert.Equal(new List<int> { 4, 5 }, reader.ReadIntValueParameter(ints, 10));

                    for (int f = 0; f < 4; f++)
                    {
                        Assert.Equal(new float[] { f, -f }, reader.ReadDataFrame());
                    }
                    // Reading past the last frame returns a zeroed frame of the channel's width
                    // rather than throwing.
                    Assert.Equal(new float[2], reader.ReadDataFrame());
                }
            }
        }

        [Fact]
        public void UnknownRecordIsSkippedAndListsReadFromAnOffset()
        {
            using (TempFolder temp = new TempFolder())
            {
                string path = temp.File("rec.tellemex");
                WriteRecording(path, 1);
                byte[] bytes = File.ReadAllBytes(path);
                // ASCII decoding keeps one char per byte, so the name's index in the text is also
                // its byte offset.
                string text = System.Text.Encoding.ASCII.GetString(bytes);
                // Stepping back by the name's field offset reaches the record's start, and
                // stepping forward by the type offset reaches its type byte. The value 9 is one
                // the reader skips.
                bytes[text.IndexOf("sensor_1_EMG") - TELLEMEXParameter.PARAMETER_NAME + TELLEMEXParameter.PARAMETER_TYPE] = 9;

                TELLEMEXReader reader = new TELLEMEXReader(new MemoryStream(bytes));
                List<TELLEMEXParameter> parameters = reader.ReadParameterList();
                // The channel record is skipped whole, and both lists still follow it.
                Assert.Equal(new[] { "firing times", "totals" }, parameters.ConvertAll(p => p.Name));
                // The third argument is the index to start from. Asking for 5 float values from
                // index 2 leaves only 2f; asking for one int from index 1 gives 5.
                Assert.Equal(new List<float> { 2f }, reader.ReadFloatValueParameter((TELLEMEXFloatValueParameter)parameters[0], 5, 2));
                Assert.Equal(new List<int> { 5 }, reader.ReadIntValueParameter((TELLEMEXIntValueParameter)parameters[1], 1, 1));
            }
        }

        [Fact]
        public void LongChannelStringsAreCutToTheirField()
        {
            string tooLong = new string('x', 40);
            // The 40-character strings sit in the fields on either side of the internal name.
            TELLEMEXChannelParameter channel = new TELLEMEXChannelParameter(1, 1, 0, 1, 0, 10, 1, -1, 1, 100, 100, 1, 1, 1, true, true, -1, 0, 1,
                "ch", tooLong, "internal", HpfChannelType.randomDataChannel, ChannelDataType.Float, "start", "stop", tooLong);

            byte[] data = channel.ToByteArray();
            // The internal name still reads back intact at its own offset, so overlong strings are
            // cut to their fields rather than spilling into the next one.
            Assert.Equal("internal", System.Text.Encoding.UTF8.GetString(data, TELLEMEXChannelParameter.PARAMETER_INTERNAL_NAME, 32).TrimEnd('\0'));
        }

        [Fact]
        public void ParameterSectionCountsItsBytesAndEndsAtItsEnd()
        {
            MemoryStream stream = new MemoryStream();
            // The constructor writes the section straight into the given stream.
            TELLEMEXParameterSection section = new TELLEMEXParameterSection(new List<TELLEMEXParameter>
            {
                new TELLEMEXChannelParameter(0, -1, 1, 100, 100, 1, 1, "a", "V"),
                new TELLEMEXChannelParameter(1, -1, 1, 100, 100, 1, 2, "b", "V"),
            }, stream);

            // SectionSize equals the bytes written and the stream is left at its end.
            // SamplesPerFrame sums the widths 1 and 2.
            Assert.Equal(stream.Length, section.SectionSize);
            Assert.Equal(stream.Length, stream.Position);
            Assert.Equal(3, section.SamplesPerFrame);
        }

        [Fact]
        public void ForeignFileTypeAndNegativeFrameCountAreRejected()
        {
            using (TempFolder temp = new TempFolder())
            {
                string path = temp.File("rec.tellemex");
                WriteRecording(path, 1);
                byte[] bytes = File.ReadAllBytes(path);

                byte[] foreign = (byte[])bytes.Clone();
                // Changing byte 1 of the header makes the file type unrecognised.
                foreign[1] = 0x50;
                Assert.Throws<TELLEMEXException>(() => new TELLEMEXReader(new MemoryStream(foreign)));

                byte[] negative = (byte[])bytes.Clone();
                // A value of −1 at offset 88 is also refused when the file is opened.
                Array.Copy(BitConverter.GetBytes(-1), 0, negative, 88, 4);
                Assert.Throws<TELLEMEXException>(() => new TELLEMEXReader(new MemoryStream(negative)));
            }
        }
    }
}
