/*
 * Maps a value on an evenly banded base scale into a separate output range per band. The
 * constructor fixes where the bands start and how wide each is, Add registers one output scale per
 * band number, and FormatValue picks the band and interpolates inside it. Every band an input can
 * reach must be added before FormatValue runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SummaryApp
{
    public class AxisFormat
    {
        public AxisFormat(int step, double baseMin, double baseMax, double baseRange)
        {
            _Step = step;
            _BaseMin = baseMin;
            _BaseMax = baseMax;
            _BaseRange = baseRange;
            _AxisOffsetDict = new Dictionary<int, AxisOffsetScale>();
        }

        public void Add(int index, AxisOffsetScale aos)
        {
            // Dictionary.Add throws ArgumentException if a scale for this band number was already
            // added.
            _AxisOffsetDict.Add(index, aos);
        }

        private Dictionary<int, AxisOffsetScale> _AxisOffsetDict;
        private int _Step;
        private double _BaseMin;
        private double _BaseMax;
        private double _BaseRange;
        public double FormatValue(double input)
        {
            // With baseMin 0 and baseRange 10, the input 39.9 gives band 3. The cast truncates
            // toward zero, so inputs just below baseMin also land in band 0. A band with no
            // registered scale throws KeyNotFoundException.
            int index = (int)((input - _BaseMin) / _BaseRange);
            // The in-band fraction is measured from the band's start. Example: 25 with baseMin 0
            // and band 2 from 100 to 200 gives 0.5 * 100 + 100 = 150.
            return ((input - _BaseMin - index * _BaseRange) / _BaseRange) * _AxisOffsetDict[index].Range + _AxisOffsetDict[index].Min;
        }
    }
    public class AxisOffsetScale
    {
        public AxisOffsetScale(int index, double min, double max)
        {
            Index = index;
            Min = min;
            Max = max;
            Range = max - min;
        }
        public int Index { get; }
        public double Min { get; }
        public double Max { get; }
        public double Range { get; }
    }
}
