using System;
using System.Collections.Generic;
using System.Linq;
using VelleRel.TrignoSummary;
using VelleRel.TrignoSummaryEvent;
using Xunit;

namespace Program.Tests
{
    public class CycleViewModelTests
    {
        /// <summary>
        /// Streams a 10 Hz signal one sample a block, X in seconds: the reference is -1 for 5
        /// samples, then each cycle c is +1 for highs[c] samples and -1 for 5; the source holds c + 1
        /// while the reference is high and 0 otherwise.
        /// </summary>
        private static void Feed(CycleViewModel model, params int[] highs)
        {
            Feed(model, 1, false, highs);
        }

        /// <summary>
        /// The same signal in blocks of the given size; with zeroes the reference is 0 at the last
        /// sample before each change of sign.
        /// </summary>
        private static void Feed(CycleViewModel model, int block, bool zeroes, int[] highs)
        {
            List<SummaryDataPoint> source = new List<SummaryDataPoint>();
            List<SummaryDataPoint> reference = new List<SummaryDataPoint>();
            Action<double, double> push = (value, sign) =>
            {
                if (zeroes && reference.Count > 0 && reference.Last().YValue != sign)
                    reference.Last().YValue = 0;
                source.Add(new SummaryDataPoint(source.Count / 10.0, value));
                reference.Add(new SummaryDataPoint(reference.Count / 10.0, sign));
            };
            for (int i = 0; i < 5; i++) push(0, -1);
            for (int c = 0; c < highs.Length; c++)
            {
                for (int i = 0; i < highs[c]; i++) push(c + 1, 1);
                for (int i = 0; i < 5; i++) push(0, -1);
            }
            for (int k = 0; k < source.Count; k += block)
            {
                model.ReadData(source.Skip(k).Take(block).ToList(), reference.Skip(k).Take(block).ToList());
            }
        }

        [Fact]
        public void OnOffCyclesRunFromRiseToFall()
        {
            OnOffCycleViewModel model = new OnOffCycleViewModel(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), 10, 10, "EMG 1", 0, 5, 100, 0, 1, 2, "Red", false, 0);
            List<double> starts = new List<double>();
            List<DataMarkerStopEventArgs> stops = new List<DataMarkerStopEventArgs>();
            model.DataMarkerStart += (s, e) => starts.Add(e.StartPoint);
            model.DataMarkerStop += (s, e) => stops.Add(e);

            // Twelve cycles of 5 high samples, then one of 7, which is not averaged.
            Feed(model, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 7);

            Assert.Equal(Enumerable.Range(0, 13).Select(c => 0.5 + c), starts);
            Assert.Equal(12, stops.Count);
            Assert.Equal(11.5, stops.Last().StartPoint);
            Assert.Equal(12.0, stops.Last().EndPoint);
            // A cycle is its 5 high samples and the falling one; the average of 1 .. 12 times the gain.
            Assert.Equal(6, model._AverageData.Count);
            Assert.Equal(13, model._AverageData[0].YValue, 6);
            Assert.Equal(0, model._AverageData[5].YValue);
            // Every cycle's peak is kept, the last 10 of them.
            Assert.Equal(Enumerable.Range(4, 10).Select(v => 2.0 * v), model._PeakData.Select(p => p.YValue));
        }

        [Fact]
        public void OnSetCyclesRunFromRiseToRise()
        {
            OnSetCycleViewModel model = new OnSetCycleViewModel(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), 10, 10, "EMG 1", 10, 0, 5, 100, 0, 1, 2, "Red", false, 0);
            List<double> starts = new List<double>();
            List<DataMarkerStopEventArgs> stops = new List<DataMarkerStopEventArgs>();
            model.DataMarkerStart += (s, e) => starts.Add(e.StartPoint);
            model.DataMarkerStop += (s, e) => stops.Add(e);

            // Twelve cycles of 10 samples, one of 7, which is too short to average, and a last rise.
            Feed(model, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 2, 5);

            Assert.Equal(14, starts.Count);
            Assert.Equal(13.2, starts.Last(), 6);
            Assert.Equal(12, stops.Count);
            Assert.Equal(11.5, stops.Last().StartPoint);
            Assert.Equal(12.5, stops.Last().EndPoint);
            // A cycle holds the samples after one rise up to the next: 4 of c + 1, 5 zeros, one of c + 2.
            Assert.Equal(10, model._AverageData.Count);
            Assert.Equal(13, model._AverageData[0].YValue, 6);
            Assert.Equal(15, model._AverageData[9].YValue, 6);
            Assert.Equal(Enumerable.Range(5, 10).Select(v => 2.0 * v), model._PeakData.Select(p => p.YValue));

            // A short cycle between two full ones leaves the average to those two: (1 + 3) / 2 times the gain.
            OnSetCycleViewModel gap = new OnSetCycleViewModel(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), 10, 10, "EMG 1", 10, 0, 5, 100, 0, 1, 2, "Red", false, 0);
            Feed(gap, 5, 2, 5, 5);
            Assert.Equal(4, gap._AverageData[0].YValue, 6);
        }

        [Fact]
        public void CyclesDoNotDependOnBlocksOrZeroSamples()
        {
            Func<CycleViewModel>[] makers =
            {
                () => new OnOffCycleViewModel(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), 10, 10, "EMG 1", 0, 5, 100, 0, 1, 2, "Red", false, 0),
                () => new OnSetCycleViewModel(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), 10, 10, "EMG 1", 10, 0, 5, 100, 0, 1, 2, "Red", false, 0),
            };
            int[] highs = { 5, 5, 5, 5 };
            foreach (Func<CycleViewModel> make in makers)
            {
                CycleViewModel expected = make();
                Feed(expected, highs);
                Assert.NotEmpty(expected._AverageData);

                // The whole signal in one block, and the signal with a zero before each crossing.
                CycleViewModel whole = make();
                Feed(whole, 1000, false, highs);
                CycleViewModel zeroes = make();
                Feed(zeroes, 1, true, highs);
                foreach (CycleViewModel model in new[] { whole, zeroes })
                {
                    Assert.Equal(expected._AverageData.Select(p => p.YValue), model._AverageData.Select(p => p.YValue));
                    Assert.Equal(expected._PeakData.Select(p => p.YValue), model._PeakData.Select(p => p.YValue));
                }
            }
        }

        [Fact]
        public void PeakMeanViewModelFollowsItsChannels()
        {
            Guid key = Guid.NewGuid();
            PeakMeanViewModel model = new PeakMeanViewModel(Guid.NewGuid(), "Peak and mean", 0, 5, 1, false);
            // 10 Hz with a 0.5 s window: the latest values cover the last 5 samples.
            PeakMeanChannel channel = new PeakMeanChannel(Guid.NewGuid(), Guid.NewGuid(), "EMG 1", 10, 2, 0.5f);
            model.AddSeries(key, channel);

            model.ReadData(key, new List<double> { 1, 2, 3, 4, 5, 6, 7 });
            model.ReadData(key, new List<double> { 0, 0, 0 });
            model.ReadData(Guid.NewGuid(), new List<double> { 100 });

            Assert.Equal(7 * 2 + 0.001, model._PeakValue.Single().YValue, 9);
            Assert.Equal(2.8 * 2 + 0.001, model._MeanValue.Single().YValue, 9);
            Assert.Equal(7 * 2, channel.BarData[0].YValue, 9);
            Assert.Equal(2.6 * 2, channel.BarData[1].YValue, 9);
        }
    }
}
