/*
 * Reads a recording written by ShpfTests.WriteRecording through HPFReader and checks the names,
 * units, rates and gains of both channels, the text fields, the time span, the samples of each
 * channel, null for a channel index outside the range, and ObjectDisposedException once the reader
 * is closed.
 */
using System;
using HPF;
using Xunit;

namespace Program.Tests
{
    public class HPFTests
    {
        [Fact]
        public void RecordingIsReadChannelByChannel()
        {
            using (TempFolder temp = new TempFolder())
            {
                string path = temp.File("rec.hpf");
                ShpfTests.WriteRecording(path, 3);

                HPFReader reader = new HPFReader(path);
                Assert.Equal(2, reader.GetChannelCount());
                Assert.Equal(new[] { "EMG 1", "ACC 1" }, reader.GetAllChannelNames());
                Assert.Equal(new[] { "V", "g" }, reader.GetAllUnits());
                Assert.Equal(new[] { 1000d, 2000d }, reader.GetAllSampleRates());
                Assert.Equal(new[] { 1d, 1d }, reader.GetAllGains());
                Assert.Equal("testRun", reader.GetTestRunName());
                Assert.Equal("subject", reader.GetSubjectName());
                Assert.Equal("operator", reader.GetOperatorName());
                Assert.Equal("nocomment", reader.GetComments());
                Assert.Equal(0, reader.GetFirstAvailableTime());
                Assert.Equal(6, reader.GetLastAvailableTime());

                Assert.Equal(new float[] { 0, 1, 2 }, reader.GetData(0));
                // Channel 1 has width 2, so each of the three frames f adds 10f and 10f + 1 to it,
                // which gives 0, 1, 10, 11, 20, 21.
                Assert.Equal(new float[] { 0, 1, 10, 11, 20, 21 }, reader.GetData(1));
                Assert.Null(reader.GetData(2));
                Assert.Null(reader.GetData(-1));

                reader.Close();
                Assert.Throws<ObjectDisposedException>(() => reader.GetData(0));
            }
        }
    }
}
