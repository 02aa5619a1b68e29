/*
 * Checks cyclic summaries built from a synthetic recording. WriteRecording writes two EMG channels
 * and a ±1 reference, and Map builds a trigger map that points at that reference. Each test builds
 * a SummaryCyclicModel from name filters, a trigger map or a trigger filter, then compares cycle
 * bounds, per-point mean and spread, and model totals with hand-worked values. AssertCycles holds
 * the shared checks, so each case gives only the starts, the ends, the averaged cycle length and
 * the expected mean and SD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shpf;
using VelleRel.TrignoSummary;
using VelleRel.TrignoTrigger;
using Xunit;

namespace Program.Tests
{
    public class SummaryCyclicModelTests
    {
        /// <summary>
        /// 10 s at 100 Hz. The reference is -1 for 1.5 s, then +1 and -1 in turns of 1.5 s: it rises
        /// at 1.5, 4.5 and 7.5 s and falls at 3, 6 and 9 s. EMG 1 is 0 before the first rise and 1,
        /// 2, 3 from each rise on; EMG 2 is twice that. With zeroes the reference is 0 at the sample
        /// before each rise and fall.
        /// </summary>
        private static string WriteRecording(TempFolder temp, bool zeroes = false)
        {
            string path = temp.File("cyclic.shpf");
            ShpfTests.Write(path, new List<ShpfChannelParameter>
            {
                ShpfTests.Channel("EMG 2", "EMG RMS Raw", 100, 1, 8, 3),
                ShpfTests.Channel("EMG 1", "EMG RMS Raw", 100, 1, 5, 1),
                ShpfTests.Channel("Trigger 1", "Overthreshold Trigger", 100, 1, 1, 2),
            }, 1000, k =>
            {
                // Integer division turns the level into steps: k 150–449 gives 1, 450–749 gives 2
                // and 750–999 gives 3, so each cycle holds one constant value.
                float s = k < 150 ? 0 : 1 + (k - 150) / 300;
                // Values go in channel order: EMG 2, EMG 1, then the reference. (k / 150) % 2 is
                // odd for k 150–299, 450–599 and 750–899, which are the high stretches; (k + 1) %
                // 150 == 0 hits k = 149, 299 and so on.
                return new float[] { 2 * s, s, zeroes && (k + 1) % 150 == 0 ? 0 : (k / 150) % 2 == 1 ? 1 : -1 };
            });
            return path;
        }

        private static TriggerManager Map(CyclicSummaryType type, int source)
        {
            TriggerManager tm = new TriggerManager { SummaryType = type };
            // TriggerIndex 2 and the SourceIndex match the last number given to each channel in
            // WriteRecording, which the tests read back as RefID and SourceID.
            tm.TriggerMap.Add(new TriggerTemplate { SourceIndex = source, TriggerIndex = 2, SourceChannelType = TransformChannelTypes.RMS });
            return tm;
        }

        /// <summary>
        /// Every point of StandardDeviationList must carry the same mean and mean ± sd, which holds
        /// here because each cycle is constant. The spread is a sample SD across cycles: levels 1,
        /// 2 and 3 give mean 2 and SD 1.
        /// </summary>
        private static void AssertCycles(SummaryCyclicChannel channel, double[] starts, double[] ends, int length, double mean, double sd)
        {
            Assert.Equal(starts.Length, channel.TotalCount);
            // Times are compared as offsets in seconds from ShpfTests.Start.
            Assert.Equal(starts.Select(s => ShpfTests.Start.AddSeconds(s)), channel._CycleRangeList.Select(r => r.Start));
            Assert.Equal(ends.Select(s => ShpfTests.Start.AddSeconds(s)), channel._CycleRangeList.Select(r => r.End));
            Assert.Equal(length, channel.StandardDeviationList.Count);
            Assert.All(channel.StandardDeviationList, p =>
            {
                Assert.Equal(mean, p.YValue, 6);
                Assert.Equal(mean + sd, p.High, 6);
                Assert.Equal(mean - sd, p.Low, 6);
            });
        }

        [Fact]
        public void SourceIsPairedWithTheReferenceThatFollowsIt()
        {
            using (TempFolder temp = new TempFolder())
            {
                string path = WriteRecording(temp);
                SummaryCyclicModel model = new SummaryCyclicModel(path, false, 2f, "EMG", "Trigger");

                // EMG 2 comes first and has no reference after it.
                Assert.False(model.IsReady);
                SummaryCyclicChannel channel = Assert.Single(model.ChannelModelList);
                Assert.IsType<SummaryCyclicOnOffChannel>(channel);
                Assert.Equal("EMG 1", channel.ModelName);
                Assert.Equal(2, channel.RefID);
                // On/off cycles run from each rise to the next fall; the pair gets the gain.
                AssertCycles(channel, new[] { 1.5, 4.5, 7.5 }, new[] { 3.0, 6.0, 9.0 }, 151, 4, 2);

                // Line_Y_Max and Bar_Range_Max are EMG 1's 5 times the gain of 2. The peak of 6 is
                // level 3 × 2, and the mean of 3.3 is (300·1 + 300·2 + 250·3) / 1000 × 2.
                Assert.Equal(10, model.Line_Y_Max);
                Assert.Equal(10, model.Bar_Range_Max);
                Assert.Equal(6, model.Peak_Sum);
                Assert.Equal(6, model.Peak_Max);
                Assert.Equal(3.3, model.Mean_Sum, 3);
                Assert.Equal(3.3, model.Mean_Max, 3);
                // Line_X_Max is the recording's length in seconds: 1000 samples at 100 Hz.
                Assert.Equal(10, model.Line_X_Max);
                Assert.Equal(ShpfTests.Start.AddSeconds(10), model.EndDateTime);

                // A source in the last place has nothing to pair with.
                SummaryCyclicModel last = new SummaryCyclicModel(path, false, 1f, "Trigger", "EMG");
                Assert.False(last.IsReady);
                Assert.Empty(last.ChannelModelList);
            }
        }

        [Fact]
        public void TriggerMapBuildsOnOffAndOnSetChannels()
        {
            // Both reference variants must give identical results, so the loop shares one set of
            // expectations.
            using (TempFolder temp = new TempFolder())
            foreach (bool zeroes in new[] { false, true })
            {
                // A zero in the reference is no crossing: the cycles stay the same.
                string path = WriteRecording(temp, zeroes);

                SummaryCyclicModel onOff = new SummaryCyclicModel(path, Map(CyclicSummaryType.OnOffCycle, 1));
                SummaryCyclicChannel channel = Assert.IsType<SummaryCyclicOnOffChannel>(Assert.Single(onOff.ChannelModelList));
                Assert.Equal(1, channel.SourceID);
                // No gain is passed here and the levels come through unscaled: 1, 2 and 3 give
                // mean 2 and SD 1, and Line_Y_Max is EMG 1's 5.
                AssertCycles(channel, new[] { 1.5, 4.5, 7.5 }, new[] { 3.0, 6.0, 9.0 }, 151, 2, 1);
                Assert.Equal(5, onOff.Line_Y_Max);
                Assert.Equal(3, onOff.Peak_Max);
                Assert.Equal(1.65, onOff.Mean_Max, 5);

                // On-set cycles run from rise to rise, each cut down to 30 points.
                SummaryCyclicModel onSet = new SummaryCyclicModel(path, Map(CyclicSummaryType.OnSetCycle, 1));
                channel = Assert.IsType<SummaryCyclicOnsetChannel>(Assert.Single(onSet.ChannelModelList));
                // Each rise-to-rise cycle holds one level, 1 and then 2. The rise at 7.5 s has no
                // later rise, so only two cycles form. The sample SD of {1, 2} is √0.5.
                AssertCycles(channel, new[] { 1.5, 4.5 }, new[] { 4.5, 7.5 }, 30, 1.5, Math.Sqrt(0.5));
                // Peak and mean still cover the whole recording and not just the cycles: the peak
                // of 3 comes from after 7.5 s.
                Assert.Equal(3, onSet.Peak_Sum);
                Assert.Equal(1.65, onSet.Mean_Sum, 5);

                // Source ID 9 belongs to no channel, and the constructor throws a plain Exception.
                Assert.Throws<Exception>(() => new SummaryCyclicModel(path, Map(CyclicSummaryType.OnOffCycle, 9)));
            }
        }

        [Fact]
        public void OnOffWindowWithoutSourceSamplesIsNotACycle()
        {
            // A 10 Hz source and a 100 Hz reference that is high from 0.52 to 0.55 s, between two source samples.
            SummaryCyclicOnOffChannel channel = new SummaryCyclicOnOffChannel(Guid.NewGuid(), 0, 1, 10, 100, "EMG 1", 0, 5, 0, 1, 1, "mV");
            List<SummaryDataPoint> source = Enumerable.Range(0, 10).Select(k => new SummaryDataPoint(ShpfTests.Start.AddSeconds(k / 10.0), 1)).ToList();
            List<SummaryDataPoint> reference = Enumerable.Range(0, 100).Select(k => new SummaryDataPoint(ShpfTests.Start.AddSeconds(k / 100.0), k >= 52 && k < 55 ? 1 : -1)).ToList();

            // With no source sample inside the high window, the channel must count nothing rather
            // than a cycle of zero points.
            channel.ReadData(source, reference, ShpfTests.Start, ShpfTests.Start.AddSeconds(1));

            Assert.Equal(0, channel.TotalCount);
        }

        [Fact]
        public void TriggerFilterMakesEveryOtherChannelAnOnSetSource()
        {
            using (TempFolder temp = new TempFolder())
            {
                // The lowercase filter still picks out the trigger channel. Each remaining channel
                // becomes an on-set source against it, kept in file order.
                SummaryCyclicModel model = new SummaryCyclicModel(WriteRecording(temp), new List<string> { "trigger" });

                Assert.True(model.IsReady);
                Assert.Equal(new[] { "EMG 2", "EMG 1" }, model.ChannelModelList.Select(c => c.ModelName));
                Assert.All(model.ChannelModelList, c => Assert.Equal(2, c.RefID));
                // EMG 2 doubles EMG 1, so its two cycles hold 2 and 4: mean 3 and sample SD √2.
                AssertCycles(model.ChannelModelList[0], new[] { 1.5, 4.5 }, new[] { 4.5, 7.5 }, 30, 3, Math.Sqrt(2));

                // The totals combine both channels: Line_Y_Max is EMG 2's 8, Peak_Sum is 6 + 3,
                // Mean_Sum is 3.3 + 1.65, and the maxima are EMG 2's.
                Assert.Equal(8, model.Line_Y_Max);
                Assert.Equal(9, model.Peak_Sum);
                Assert.Equal(6, model.Peak_Max);
                Assert.Equal(4.95, model.Mean_Sum, 5);
                Assert.Equal(3.3, model.Mean_Max, 5);
            }
        }
    }
}
