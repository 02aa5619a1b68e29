using System;
using System.Collections.Generic;
using System.Linq;
using VelleRel.Util;

namespace SummaryApp
{
    /// <summary>
    /// Sample i of a channel lies at start + i / sampleRate.
    /// </summary>
    public static class DataUtility
    {
        /// <summary>
        /// Keeps the samples whose time lies in [from, to]; to may be TimeSpan.MaxValue.
        /// </summary>
        public static List<float> IntervalList(List<float> samples, TimeSpan from, TimeSpan to, double sampleRate, TimeSpan start)
        {
            return samples.Where((sample, i) => SampleTime(i, sampleRate, start) >= from.TotalSeconds && SampleTime(i, sampleRate, start) <= to.TotalSeconds).ToList();
        }

        /// <summary>
        /// Picks at most n samples as FileUtils.DownSampleListFixedSize does, each stamped with its
        /// time.
        /// </summary>
        public static List<TimeSpanData> DownSampleListFixedSize(List<float> samples, int n, double sampleRate, TimeSpan start)
        {
            return Enumerable.Range(0, samples.Count).ToList().DownSampleListFixedSize(n)
                .Select(i => new TimeSpanData { TimeStamp = start + TimeSpan.FromTicks((long)(i * TimeSpan.TicksPerSecond / sampleRate)), YValue = samples[i] }).ToList();
        }

        private static double SampleTime(int index, double sampleRate, TimeSpan start)
        {
            return start.TotalSeconds + index / sampleRate;
        }
    }
}
