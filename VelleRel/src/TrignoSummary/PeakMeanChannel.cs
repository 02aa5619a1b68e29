/*
 * Tracks one channel's signal level as blocks of samples arrive, keeping two kinds of statistic.
 * One is a running peak and mean over every sample since construction or Reset; the other is a
 * peak and mean over a sliding window of the last Frequency*WindowSec samples. ReadData is the
 * only method that advances either; it rebuilds the two pie points from the running values and
 * writes the windowed values into the existing BarData entries. Reset clears counters and the
 * window but leaves BarData as it was.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace VelleRel.TrignoSummary
{
    public class PeakMeanChannel
    {
        /// <summary>
        /// Two entries in a fixed order: index 0 is the windowed peak and index 1 the windowed
        /// mean, both written in place by ReadData.
        /// </summary>
        public ObservableCollection<PieDataPoint> BarData;

        //Parameters
        private double _Mean;
        private double _Peak;
        private double _LatestMean;
        private double _LatestPeak;
        /// <summary>
        /// Sliding window of raw samples, trimmed to _QueueSize after each block.
        /// </summary>
        private Queue<double> _DataQueue;

        private float _WindowSec;
        private float _Offset;
        private int _QueueSize;

        //Fields
        public Guid ChannelID { get; }
        public Guid ParentID { get; }
        public string ChannelName { get; }
        public int Index { get; private set; }
        public float GainFactor { get; }
        public double Frequency { get; }
        public double MeanValue { get { return _Mean; } }
        public double PeakValue { get { return _Peak; } }
        public String ChannelColor { get; set; }

        public PieDataPoint MeanValuePoint { get; protected set; }
        public PieDataPoint PeakValuePoint { get; protected set; }
        public double LatestMean { get { return _LatestMean; } }
        public double LatestPeak { get { return _LatestPeak; } }
        public float WindowSec { get { return _WindowSec; } }

        public PeakMeanChannel(Guid id, Guid parentid, string name, double frequency, float gain, float windowsec)
        {
            Index = 0;

            ChannelID = id;
            ParentID = parentid;
            ChannelName = name;
            Frequency = frequency;
            GainFactor = gain;
            _WindowSec = windowsec;
            _DataQueue = new Queue<double>();
            // Window length in samples, truncated by the int cast; e.g. 2000 Hz with 0.5 s gives
            // 1000 samples.
            _QueueSize = (int)(Frequency * _WindowSec);

            _Mean = 0;
            _Peak = 0;
            _LatestMean = 0;
            _LatestPeak = 0;
            _Offset = 0;

            PeakValuePoint = new PieDataPoint(ChannelName, 1);
            MeanValuePoint = new PieDataPoint(ChannelName, 1);

            BarData = new ObservableCollection<PieDataPoint> {
                new PieDataPoint("Peak EMG RMS",0),
                new PieDataPoint("MEAN EMG RMS",0)
            };
        }

        public void Reset()
        {
            Index = 0;
            _DataQueue = new Queue<double>();
            _LatestMean = 0;
            _LatestPeak = 0;
            _Mean = 0;
            _Peak = 0;
            _Offset = 0;
            _QueueSize = (int)(Frequency * _WindowSec);
            PeakValuePoint = new PieDataPoint(ChannelName, 0);
            MeanValuePoint = new PieDataPoint(ChannelName, 0);
        }

        /// <summary>
        /// Read a new block of samples and update the peak and mean values
        /// </summary>
        /// <param name="data">
        /// The new samples
        /// </param>
        public void ReadData(List<Double> data)
        {
            //local variable
            var totalSum = 0.0;

            for (var j = 0; j < data.Count; j++)
            {
                // _Peak starts at 0, so a channel whose samples are all negative keeps a running
                // peak of 0.
                _Peak = _Peak > data[j] ? _Peak : data[j];
                totalSum += data[j];
                _DataQueue.Enqueue(data[j]);
            }

            //remove data outside the moving window
            while (_DataQueue.Count > _QueueSize)
            {
                _DataQueue.Dequeue();
            }

            // Requires the window to hold at least one sample, since Average and Max throw on an
            // empty sequence.
            _LatestMean = _DataQueue.Average();
            _LatestPeak = _DataQueue.Max();

            // Weighted running mean over all samples so far; e.g. Index 100, _Mean 2 and a
            // 50-sample block summing to 150 gives (200+150)/150 ≈ 2.333.
            _Mean = (_Mean * Index + totalSum) / (Index + data.Count);
            Index += data.Count;

            // New point objects replace the old ones each call, so holders such as
            // PeakMeanViewModel.Update must read these properties again to see the new values.
            PeakValuePoint = new PieDataPoint(ChannelName, _Peak * GainFactor + 0.001);
            MeanValuePoint = new PieDataPoint(ChannelName, _Mean * GainFactor + 0.001);
            BarData[0].YValue = (_LatestPeak * GainFactor);
            BarData[1].YValue = (_LatestMean * GainFactor);
        }
    }
}
