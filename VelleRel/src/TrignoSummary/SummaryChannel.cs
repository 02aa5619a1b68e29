/*
 * Holds one channel's samples, a down-sampled copy, and the peak and mean of the samples. LoadData
 * fills them and GetBarData offers them as two bar points.
 */
using VelleRel.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelleRel.TrignoSummary
{
    public class SummaryChannel
    {
        public int ChannelIndex { get; }

        public string ChannelName { get; }

        public double RangeMax { get; }
        public double RangeMin { get; }

        private List<SummaryDataPoint> _DataList;
        public List<SummaryDataPoint> DataList { get { return _DataList; } }

        private List<SummaryDataPoint> _DownSampleList;
        public List<SummaryDataPoint> DownSampleList { get { return _DownSampleList; } }

        private double _PeakValue;
        public double PeakValue { get { return _PeakValue; } }

        private double _MeanValue;
        public double MeanValue { get { return _MeanValue; } }

        /// <summary>
        /// Both lists start empty, so DataList and DownSampleList are never null, and peak and mean
        /// read 0 until LoadData runs.
        /// </summary>
        public SummaryChannel(int index, string name, double rangemin, double rangemax)
        {
            _DataList = new List<SummaryDataPoint>();
            _DownSampleList = new List<SummaryDataPoint>();

            ChannelIndex = index;
            ChannelName = name;
            RangeMin = rangemin;
            RangeMax = rangemax;
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        public void LoadData(List<SummaryDataPoint> data, DateTime startdate, DateTime enddate, TimeRangeType type)
        {
            // Keeps samples inside the window, with both ends included. XValue must hold a
            // DateTime, or the cast throws. An empty result gives a peak and mean of 0. Any other
            // type value leaves earlier data unchanged.
            if (type == TimeRangeType.Absolute)
            {
                // The filtered copy, not the input list, becomes DataList. DownSampleList is then
                // rebuilt from it by passing 1000 to FileUtils.DownSampleList.
                _DataList = data.Where(t => (DateTime)(t.XValue) >= startdate && (DateTime)(t.XValue) <= enddate).ToList();
                _DownSampleList = FileUtils.DownSampleList(_DataList, 1000);
                _PeakValue = _DataList.Select(t => t.YValue).DefaultIfEmpty().Max();
                _MeanValue = _DataList.Select(t => t.YValue).DefaultIfEmpty().Average();
            }
            else if (type == TimeRangeType.Relative)
            {
                // Keeps the caller's list itself, not a copy, so later changes to it show up in
                // DataList. No window filtering happens, and startdate and enddate are ignored.
                _DataList = data;
                _DownSampleList = FileUtils.DownSampleList(_DataList, 1000);
                _PeakValue = _DataList.Select(t => t.YValue).DefaultIfEmpty().Max();
                _MeanValue = _DataList.Select(t => t.YValue).DefaultIfEmpty().Average();
            }
        }

        /// <summary>
        /// get bardata
        /// </summary>
        /// <returns></returns>
        public List<SummaryDataPoint> GetBarData()
        {
            // The labels are fixed text. The values are whatever the last LoadData set, or 0
            // before any call.
            return new List<SummaryDataPoint>()
            {
                 new SummaryDataPoint( "Peak EMG RMS",_PeakValue),
                 new SummaryDataPoint( "MEAN EMG RMS",_MeanValue)
            };
        }
    }
}
