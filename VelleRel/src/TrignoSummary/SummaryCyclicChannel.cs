/*
 * Holds the state shared by the cyclic summary channels: one source signal paired with one
 * reference signal, the source samples read for a time window, and the cycles cut out of them. A
 * derived ReadData fills _DataList and _DownSampleList, finds cycle windows on the reference and
 * passes each to ProcessData. ProcessData appends a resampled cycle to _PlotQueue and folds it
 * into _AverageData. DeviationData turns the queued cycles into a mean and spread per position,
 * and Reset clears the cycle state so a new read starts with no cycles.
 */
using VelleRel.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.Statistics;


namespace VelleRel.TrignoSummary
{
    public abstract class SummaryCyclicChannel
    {
        /// <summary>
        /// One list per accepted cycle, each indexed by position within the cycle, so DeviationData
        /// can read column i across all of them.
        /// </summary>
        public List<List<SummaryDataPoint>> _PlotQueue;
        protected Guid _ID;
        protected int _SourceID;
        protected int _RefID;        
        protected float _Min ,_Max ;
        protected string _Name ;
        protected float _Gain;
        protected double _SourceFrequency;
        protected double _RefFrequency;
        protected string _AxisLabel;
        protected List<SummaryDataPoint> _DataList;
        protected List<SummaryDataPoint> _DownSampleList;

        protected List<SummaryDataPoint> _DataBuffer = new List<SummaryDataPoint>();

        /// <summary>
        /// Start at MaxValue and stop at MinValue, so a start-before-stop test fails until
        /// reference edges have set both.
        /// </summary>
        protected DateTime _Start = DateTime.MaxValue;
        protected DateTime _Stop = DateTime.MinValue;
        /// <summary>
        /// Last nonzero sign seen on the reference signal; 0 means none has been seen yet.
        /// </summary>
        protected int _Sign = 0;
        public List<OnCycleRange> _CycleRangeList;

        public int SourceIndex;
        public int RefIndex;
        protected int _RepeatIndex;
        public List<SummaryDeviationPoint> StandardDeviationList;
        protected List<SummaryDataPoint> _AverageData;
        protected float _NormalMin;
        protected float _NormalMax;

        public abstract void ReadData(List<SummaryDataPoint> sourcelist, List<SummaryDataPoint> reflist, DateTime startdate, DateTime enddate);

        protected abstract void ProcessData(List<SummaryDataPoint> list);

        public string AxisLabel
        {
            get { return _AxisLabel; }
        }
        public double SourceFrequency { get { return _SourceFrequency; } }

        public double RefFrequency { get { return _RefFrequency; } }
        public string ModelName { get { return _Name; } }
        public Guid ID { get { return _ID; } }
        public int RefID { get { return _RefID; } }
        public int SourceID { get { return _SourceID; } }

        /// <summary>
        /// Scaled by gain, so a range max of 5 with gain 1000 reports Max 5000; NormalMin and
        /// NormalMax are not scaled.
        /// </summary>
        public float Min { get { return _Min * _Gain; } }
        public float Max { get { return _Max * _Gain; } }
        public float NormalMin { get { return _NormalMin; } }
        public float NormalMax { get { return _NormalMax; } }
        public float Gain { get { return _Gain; } }
        public int TotalCount { get { return _PlotQueue.Count; } }

        public List<SummaryDataPoint> SourceData { get { return _DataList; } }
        public List<SummaryDataPoint> DownSampleData { get { return _DownSampleList; } }
        public SummaryCyclicChannel(Guid id, int sourceid, int refid, double sourcefreq, double reffreq, string modelName, float min, float max, float normalMin, float normalMax, float gain, string axislabel)
        {
            _ID = id;
            _RefID = refid;
            _SourceID = sourceid;
            _Name = modelName;
            _Min = min;
            _Max = max;
            _Gain = gain;
            _SourceFrequency = sourcefreq;
            _RefFrequency = reffreq;
            _AverageData = new List<SummaryDataPoint>();
            _NormalMin = normalMin;
            _NormalMax = normalMax;
            _AxisLabel = axislabel;

            _PlotQueue = new List<List<SummaryDataPoint>>();
            _DataList = new List<SummaryDataPoint>();
            _DownSampleList = new List<SummaryDataPoint>();

            _CycleRangeList = new List<OnCycleRange>();

            _RepeatIndex = 0;

            SourceIndex = 0;
            RefIndex = 0;
        }

        /// <summary>
        /// For each position i of the averaged cycle, takes the i-th point of every queued cycle
        /// and stores the mean, mean plus one standard deviation and mean minus one standard
        /// deviation, at the x of the first cycle's point. Every queued cycle must hold at least
        /// _AverageData.Count points. With no average data the list ends up empty.
        /// </summary>
        protected virtual void DeviationData()
        {
            StandardDeviationList = new List<SummaryDeviationPoint>();
            for (var i = 0; i < _AverageData.Count; i++)
            {
                var newlist = _PlotQueue.Select(t => t[i]).ToList();
                var p = MathNet.Numerics.Statistics.Statistics.MeanStandardDeviation(newlist.Select(t => t.YValue).ToList());

                StandardDeviationList.Add(new SummaryDeviationPoint(newlist[0].XValue, p.Item1, p.Item1 + p.Item2, p.Item1 - p.Item2));
    
            }
        }
        public override string ToString()
        {
            return _Name;
        }
        /// <summary>
        /// _DataList, _DownSampleList and StandardDeviationList are left as they are; only the
        /// cycle-building state starts over.
        /// </summary>
        public virtual void Reset()
        {
            _AverageData = new List<SummaryDataPoint>();
            _PlotQueue = new List<List<SummaryDataPoint>>();
            _RepeatIndex = 0;
            _CycleRangeList = new List<OnCycleRange>();
            _DataBuffer = new List<SummaryDataPoint>();

            _Start = DateTime.MaxValue;
            _Stop = DateTime.MinValue;
            _Sign = 0;
        }
    }
}
