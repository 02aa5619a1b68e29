/*
 * Holds one channel's loaded summary points together with the peak and mean over them. LoadData
 * replaces the point list, the down-sampled copy and both statistics in one step. GetBarData
 * packages the two statistics as labelled points for a bar chart.
 */
using VelleRel.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelleRel.TrignoSummary
{
    public class RawChannel
    {
        private List<SummaryDataPoint> _DataList;
        private List<SummaryDataPoint> _DownSampleList;

        private double _PeakValue;
        private double _MeanValue;

        //UTILS
        private string _Unit;

        public int ChannelIndex { get; }
        public String ChannelName { get; }
        public Double RangeMax { get; }
        public Double RangeMin { get; }
        public List<SummaryDataPoint> DataList { get { return _DataList; } }
        public List<SummaryDataPoint> DownSampleList { get { return _DownSampleList; } }
        public double PeakValue { get { return _PeakValue; } }
        public double MeanValue { get { return _MeanValue; } }
        public string Unit { get { return _Unit; } }

        public RawChannel(int index, String name, Double rangemin, Double rangemax, string unit)
        {
            _DataList = new List<SummaryDataPoint>();
            _DownSampleList = new List<SummaryDataPoint>();

            ChannelIndex = index;
            ChannelName = name;
            RangeMin = rangemin;
            RangeMax = rangemax;
            _Unit = unit;
        }

        public void LoadData(List<SummaryDataPoint> data, DateTime startdate, DateTime enddate, TimeRangeType type)
        {
            switch (type) {
                case TimeRangeType.Absolute:
                    // Keeps points whose XValue, cast to DateTime, lies within both bounds
                    // inclusive; a point whose XValue is not a DateTime makes the cast throw.
                    _DataList = data.Where(t => (DateTime)t.XValue >= startdate && (DateTime)t.XValue <= enddate).ToList();
                    // The down-sampled list is rebuilt from the filtered list, so it never
                    // contains points outside the range.
                    _DownSampleList = FileUtils.DownSampleList(_DataList,1000);
                    // A range that selects no points gives a peak and mean of 0.
                    _PeakValue = _DataList.Select(t => t.YValue).DefaultIfEmpty().Max();
                    _MeanValue = _DataList.Select(t => t.YValue).DefaultIfEmpty().Average();
                    break;
                case TimeRangeType.Relative:
                    // Stores the caller's list by reference without filtering, so later changes to
                    // that list show up in DataList.
                    _DataList = data;
                    _DownSampleList = FileUtils.DownSampleList(_DataList,1000);
                    _PeakValue = _DataList.Select(t => t.YValue).DefaultIfEmpty().Max();
                    _MeanValue = _DataList.Select(t => t.YValue).DefaultIfEmpty().Average();
                    // Any other TimeRangeType value leaves the previous lists and statistics
                    // untouched.
                    break;
            }
        }

        /// <summary>
        /// Returns a new list on each call, with the same labels and order as
        /// PeakMeanChannel.BarData.
        /// </summary>
        public List<SummaryDataPoint> GetBarData()
        {
            return new List<SummaryDataPoint> {
                new SummaryDataPoint("Peak EMG RMS",_PeakValue),
                new SummaryDataPoint("MEAN EMG RMS",_MeanValue)
            };
        }
    }
}
