/*
 * Checks SummaryModel and RawModel on a small recording. WriteRecording writes two EMG channels
 * and a two-wide ACC channel. Each test opens that file through a name filter, a time window, a
 * gain and a time-range type, then compares per-channel data, peaks, means and model totals with
 * values worked out from the sample formula. The raw test writes its own four-channel file to
 * cover units and scaling for each channel kind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Shpf;
using Shpf.Exceptions;
using VelleRel.TrignoSummary;
using Xunit;

namespace Program.Tests
{
    public class SummaryModelTests
    {
        /// <summary>
        /// 2 s at 10 Hz: EMG 1 holds k, EMG 2 holds 2k at sample k; ACC 1 (20 Hz, width 2) holds 100.
        /// </summary>
        private static string WriteRecording(TempFolder temp)
        {
            string path = temp.File("summary.shpf");
            // Each frame supplies four values: one for each 10 Hz EMG channel and two for the ACC
            // channel, whose 20 Hz rate puts two samples in every frame. Twenty frames make 2 s.
            ShpfTests.Write(path, new List<ShpfChannelParameter>
            {
                ShpfTests.Channel("EMG 1", "EMG RMS", 10, 1, 5, 1),
                ShpfTests.Channel("EMG 2", "EMG RMS", 10, 1, 8, 2),
                ShpfTests.Channel("ACC 1", "Acc-X", 20, 2, 16, 3),
            }, 20, k => new float[] { k, 2 * k, 100, 100 });
            return path;
        }

        [Fact]
        public void RelativeModelKeepsTheGroupWithGainedPeaksAndMeans()
        {
            using (TempFolder temp = new TempFolder())
            {
                // "emg" picks both EMG channels regardless of case and leaves ACC out. The gain of
                // 2 multiplies both values and ranges.
                SummaryModel model = new SummaryModel(WriteRecording(temp), false, 2f, "emg", TimeRangeType.Relative);

                Assert.True(model.IsReady);
                Assert.Equal(new[] { "EMG 1", "EMG 2" }, model.ChannelModelList.Select(c => c.ChannelName));
                // In relative mode X is seconds from the start, so sample 5 at 10 Hz sits at 0.5.
                Assert.Equal(0.5, model.ChannelModelList[0].DataList[5].XValue);
                // EMG 1 peaks at 19 × 2 = 38 and averages 9.5 × 2 = 19; EMG 2 doubles both.
                Assert.Equal(new[] { 38d, 76d }, model.ChannelModelList.Select(c => c.PeakValue));
                Assert.Equal(new[] { 19d, 38d }, model.ChannelModelList.Select(c => c.MeanValue));
                // Line_Y_Max is EMG 2's 8 times the gain.
                Assert.Equal(16, model.Line_Y_Max);
                Assert.Equal(16, model.Bar_Range_Max);
                // Sums and maxima run across channels: 38 + 76 = 114 and 19 + 38 = 57.
                Assert.Equal(114, model.Peak_Sum);
                Assert.Equal(76, model.Peak_Max);
                Assert.Equal(57, model.Mean_Sum);
                Assert.Equal(38, model.Mean_Max);
                Assert.Equal(ShpfTests.Start, model.StartDateTime);
                Assert.Equal(ShpfTests.Start.AddSeconds(2), model.EndDateTime);
                Assert.Equal(2, model.Line_X_Max);
                // GetPeakEMGRatio gives one point per channel, with the channel name as X and its
                // peak as Y.
                Assert.Equal(new object[] { "EMG 1", "EMG 2" }, model.GetPeakEMGRatio().Select(p => p.XValue));
                Assert.Equal(new[] { 38d, 76d }, model.GetPeakEMGRatio().Select(p => p.YValue));
            }
        }

        [Fact]
        public void AbsoluteModelStampsSamplesWithTheirChannelsRate()
        {
            using (TempFolder temp = new TempFolder())
            {
                SummaryModel model = new SummaryModel(WriteRecording(temp), false, 1f, "ACC", TimeRangeType.Absolute);

                SummaryChannel channel = Assert.Single(model.ChannelModelList);
                // 20 frames × 2 samples make 40 points.
                Assert.Equal(40, channel.DataList.Count);
                // X is an absolute time. Sample 3 lands 3/20 s after the start, stepped by the
                // channel's own 20 Hz rate rather than the 10 Hz frame rate.
                Assert.Equal(ShpfTests.Start.AddSeconds(3 / 20.0), channel.DataList[3].XValue);
            }
        }

        [Fact]
        public void WindowIsClampedToTheRecording()
        {
            using (TempFolder temp = new TempFolder())
            {
                string path = WriteRecording(temp);
                // The requested start lies an hour before the recording and is cut back to its
                // first sample.
                SummaryModel model = new SummaryModel(path, false, ShpfTests.Start.AddHours(-1), ShpfTests.Start.AddSeconds(1),
                    1f, "EMG 1", TimeRangeType.Absolute);

                SummaryChannel channel = Assert.Single(model.ChannelModelList);
                // Samples 0 through 10 fall within 0–1 s with both ends kept, giving 11 points, a
                // peak of 10 and a mean of 5.
                Assert.Equal(11, channel.DataList.Count);
                Assert.Equal(10, channel.PeakValue);
                Assert.Equal(5, channel.MeanValue);

                // A window between two samples holds none: peak and mean are 0.
                model = new SummaryModel(path, false, ShpfTests.Start.AddSeconds(0.52), ShpfTests.Start.AddSeconds(0.58), 1f, "EMG 1", TimeRangeType.Absolute);
                channel = Assert.Single(model.ChannelModelList);
                Assert.Empty(channel.DataList);
                Assert.Equal(0, channel.PeakValue);
                Assert.Equal(0, channel.MeanValue);
            }
        }

        [Fact]
        public void ChannelCountOtherThanTheParameterListIsRejected()
        {
            using (TempFolder temp = new TempFolder())
            {
                string path = WriteRecording(temp);
                byte[] bytes = File.ReadAllBytes(path);
                // The header's channel count sits at offset 88.
                Array.Copy(BitConverter.GetBytes(4), 0, bytes, 88, 4);
                // The file now claims four channels while its parameter list holds three.
                File.WriteAllBytes(path, bytes);

                Assert.Throws<ShpfException>(() => new SummaryModel(path, false, 1f, "EMG", TimeRangeType.Relative));
            }
        }

        [Fact]
        public void RawModelScalesAndLabelsEachChannelByItsInternalName()
        {
            using (TempFolder temp = new TempFolder())
            {
                string path = temp.File("raw.shpf");
                ShpfTests.Write(path, new List<ShpfChannelParameter>
                {
                    ShpfTests.Channel("EMG 1", "EMG RMS", 10, 1, 5, 1),
                    ShpfTests.Channel("ACC 1", "Acc-X", 10, 1, 16, 2),
                    ShpfTests.Channel("GYRO 1", "Gyro-Y", 10, 1, 4, 3),
                    ShpfTests.Channel("AUX 1", "Analog", 10, 1, 1, 4),
                }, 20, k => new float[] { k, k, k, k });

                // Gain 2, the whole recording, relative time.
                RawModel model = new RawModel(path, false, 2f, TimeRangeType.Relative);

                // Units follow the channel type: EMG RMS gives mV, Acc gives G, Gyro gives Dps,
                // and anything else gives N/A.
                Assert.Equal(new[] { "mV", "G", "Dps", "N/A" }, model.ChannelModelList.Select(c => c.Unit));
                // Each range is twice the channel's range argument, and the EMG range is
                // multiplied by a further 1000: 5 × 2 × 1000 = 10000.
                Assert.Equal(new[] { 10000d, 32d, 8d, 2d }, model.ChannelModelList.Select(c => c.RangeMax));
                // The same factor applies to EMG data: peak 19 × 2 × 1000 = 38000 and mean 9.5 × 2
                // × 1000 = 19000. The other channels give 38 and 19.
                Assert.Equal(new[] { 38000d, 38d, 38d, 38d }, model.ChannelModelList.Select(c => c.PeakValue));
                Assert.Equal(new[] { 19000d, 19d, 19d, 19d }, model.ChannelModelList.Select(c => c.MeanValue));
                Assert.Equal(10000, model.Line_Y_Max);
                // Peak_Sum is 38000 + 3 × 38.
                Assert.Equal(38114, model.Peak_Sum);
                Assert.Equal(19000, model.Mean_Max);

                // GetBarData returns two points, peak then mean, labelled for an EMG RMS channel.
                List<SummaryDataPoint> bar = model.ChannelModelList[0].GetBarData();
                Assert.Equal(new object[] { "Peak EMG RMS", "MEAN EMG RMS" }, bar.Select(p => p.XValue));
                Assert.Equal(new[] { 38000d, 19000d }, bar.Select(p => p.YValue));

                // A window between two samples holds none: peaks and means are 0.
                model = new RawModel(path, false, ShpfTests.Start.AddSeconds(0.52), ShpfTests.Start.AddSeconds(0.58), 2f, TimeRangeType.Absolute);
                Assert.All(model.ChannelModelList, c => Assert.Equal(0, c.PeakValue));
                Assert.All(model.ChannelModelList, c => Assert.Equal(0, c.MeanValue));
            }
        }
    }
}
