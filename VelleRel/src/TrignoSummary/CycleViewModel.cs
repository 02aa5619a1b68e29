/*
 * Keeps the shared state for summarizing one sensor channel cycle by cycle. Raw samples go
 * straight into a gain-scaled observable series. Subclasses cut the samples into cycles at sign
 * changes of a reference signal and fold each cycle into a peak history, a plot queue and a
 * running average. Subclasses implement ReadData, which receives each new block of source and
 * reference samples, and ProcessData, which receives one cut-out cycle. The constructor must build
 * the series before it calls Reset, because Reset clears that series and also creates the buffer
 * that subclasses append samples to.
 */
using VelleRel.TrignoInterface;
using VelleRel.TrignoSummaryEvent;
using VelleRel.TrignoTrigger;
using VelleRel.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Single;

namespace VelleRel.TrignoSummary
{
    /// <summary>
    /// Observable list of plot points for one channel; points appended through ReadFastData keep
    /// their X and have their Y scaled by GainFactor.
    /// </summary>
    public class ObservableSummarySeries : ObservableCollection<SummaryDataPoint>
    {
        /// <summary>
        /// Read and written only through Index, and set back to zero by Reset.
        /// </summary>
        private int mIndex;
        private int mID = -1;
        private string mParentModelName;
        private float mHz;
        /// <summary>
        /// Multiplier applied to the Y of each point ReadFastData appends; changing it affects only
        /// points added afterwards.
        /// </summary>
        private float mGainFactor;
        private string mChannelTag;
        private float mTarget;
        private bool mIsTarget;
        private float mTargetRatio;
        private Guid mKey;

        public ObservableSummarySeries(Guid key, string tag, string parentModelName, float frequency, bool istarget, float target, float ratio, float gain)
        {
            mChannelTag = tag;
            mKey = key;
            mHz = frequency;
            mIndex = 0;
            mParentModelName = parentModelName;
            mIsTarget = istarget;
            mTarget = target;
            mTargetRatio = ratio;
            mGainFactor = gain;
        }

        public Guid SeriesKey
        {
            get { return mKey; }
            set { mKey = value; }
        }

        public string SeriesTag
        {
            get { return mChannelTag; }
            set { mChannelTag = value; }
        }

        public float SeriesFrequency
        {
            get { return mHz; }
        }

        public float Target
        {
            get { return mTarget; }
            set { mTarget = value; }
        }
        public bool IsTarget
        {
            get { return mIsTarget; }
            set { mIsTarget = value; }
        }

        public float TargetRatio
        {
            get { return mTargetRatio; }
            set { mTargetRatio = value; }
        }

        public string ParentModelName
        {
            get { return mParentModelName; }
            set { mParentModelName = value; }
        }

        public float GainFactor
        {
            get { return mGainFactor; }
            set { mGainFactor = value; }
        }

        public int Index
        {
            get { return mIndex; }
            set { mIndex = value; }
        }

        /// <summary>
        /// Empties the points and sets Index back to zero; key, tag, gain and target settings stay
        /// as they were.
        /// </summary>
        public void Reset()
        {
            this.Clear();
            mIndex = 0;
        }

        /// <summary>
        /// Appends one new point per input point, e.g. (2.0, 0.5) with a gain of 1000 becomes (2.0,
        /// 500); the input list is not changed, and each Add raises its own collection-change
        /// notification.
        /// </summary>
        public void ReadFastData(List<SummaryDataPoint> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                this.Add(new SummaryDataPoint(list[i].XValue, list[i].YValue * GainFactor));
            }
        }
    }

    public abstract class CycleViewModel : ICycleViewDataMarker 
    {
        public int SourceIndex;
        public int RefIndex;
        /// <summary>
        /// Each entry is one processed cycle with X spread over the normal range and Y gain-scaled;
        /// Reset replaces the queue rather than draining it.
        /// </summary>
        public Queue<List<SummaryDataPoint>> _PlotQueue;
        /// <summary>
        /// Gain-scaled peak of each recent cycle; subclasses keep at most ten entries by dropping
        /// the oldest.
        /// </summary>
        public ObservableCollection<SummaryDataPoint> _PeakData;
        /// <summary>
        /// Point-by-point running mean of cycles of equal length, gain-scaled.
        /// </summary>
        public List<SummaryDataPoint> _AverageData;

        protected ObservableSummarySeries _ObservableDataSeries;

        /// <summary>
        /// Number of cycles already folded into _AverageData, used as the weight of the old mean.
        /// </summary>
        protected int _RepeatIndex;
        /// <summary>
        /// _NormalMin and _NormalMax only set the width of the X axis that each cycle is stretched
        /// over; the X values themselves start at zero.
        /// </summary>
        protected float _NormalMin;
        protected float _NormalMax;
        protected int _MaxCapacity;
        protected Guid _ID;
        protected Guid _SourceID;
        protected Guid _RefID;
        /// <summary>
        /// _Min and _Max are stored unscaled; Min and Max multiply them by the gain on each read.
        /// </summary>
        protected float _Min;
        protected float _Max;
        protected string _Name;
        protected float _Gain;
        protected double _SourceFrequency;
        protected double _RefFrequency;
        protected bool _IsTarget;
        protected float _Target;
        
        /// <summary>
        /// Source samples collected since the last cycle boundary; created by Reset, so it exists
        /// once the constructor has run.
        /// </summary>
        protected List<SummaryDataPoint> _DataBuffer;

        /// <summary>
        /// _Start and _Stop hold the times of the last rising and falling reference edges.
        /// </summary>
        protected double _Start;
        protected double _Stop;
        /// <summary>
        /// Sign of the last nonzero reference sample, or zero before one is seen; subclasses
        /// compare each new sign with it to find edges.
        /// </summary>
        protected int _Sign;

        public abstract event EventHandler<DataMarkerStopEventArgs> DataMarkerStop;
        public abstract event EventHandler<DataMarkerStartEventArgs> DataMarkerStart;
        public abstract void ReadData(List<SummaryDataPoint> list, List<SummaryDataPoint> reflist);
        public abstract void ProcessData(List<SummaryDataPoint> list);

        public bool IsTarget
        {
            get { return _IsTarget; }
        }

        public float Target
        {
            get { return _Target; }
        }

        public ObservableSummarySeries ObservableDataSeries
        {
            get { return _ObservableDataSeries; }
            set { _ObservableDataSeries = value; }
        }

        public double SourceFrequency
        {
            get { return _SourceFrequency; }
        }

        public double RefFrequency
        {
            get { return _RefFrequency; }
        }

        public string ModelName
        {
            get { return _Name; }
        }

        public Guid ID
        {
            get { return _ID; }
        }

        public Guid RefID
        {
            get { return _RefID; }
        }

        public Guid SourceID
        {
            get { return _SourceID; }
        }

        /// <summary>
        /// Scaled on read, e.g. a _Min of -2 with a gain of 1000 gives -2000.
        /// </summary>
        public float Min
        {
            get { return _Min * _Gain; }
        }

        public float Max
        {
            get { return _Max * _Gain; }
        }

        public float NormalMin
        {
            get { return _NormalMin; }
        }

        public float NormalMax
        {
            get { return _NormalMax; }
        }

        public float Gain
        {
            get { return _Gain; }
        }

        public int Capacity
        {
            get { return _MaxCapacity; }
        }

        public string ModelColor
        {
            get;
            protected set;
        }

        public string SecondAxisName
        {
            get;
            set;
        }

        public CycleViewModel(
            Guid id,
            Guid sourceid,
            Guid refid,
            double sourcefreq,
            double reffreq,
            string modelName,
            float min,
            float max,
            int capacity,
            float normalMin,
            float normalMax,
            float gain,
            string color,
            bool isTaget,
            float target)
        {
            _ID = id;
            _RefID = refid;
            _SourceID = sourceid;
            _Name = modelName;
            _Min = min;
            _Max = max;
            ModelColor = color;
            _Gain = gain;
            _SourceFrequency = sourcefreq;
            _RefFrequency = reffreq;
            _AverageData = new List<SummaryDataPoint>();
            _NormalMin = normalMin;
            _NormalMax = normalMax;
            _MaxCapacity = capacity;
            _PlotQueue = new Queue<List<SummaryDataPoint>>();
            _PeakData = new ObservableCollection<SummaryDataPoint>();
            _RepeatIndex = 0;

            SourceIndex = 0;
            RefIndex = 0;
            // The series uses the model's id as its key and the model name as its tag, and starts
            // with the model's gain.
            _ObservableDataSeries = new ObservableSummarySeries(id, modelName, "parent name", (float)sourcefreq, false, 0, 1, gain);

            _IsTarget = isTaget;
            _Target = target;

            // Must run last: it clears the series created above and creates _DataBuffer, which
            // ReadData appends to without a null check.
            Reset();
        }

        public override string ToString()
        {
            return _Name;
        }

        /// <summary>
        /// Drops the averaged, queued and buffered cycle data and the edge state so that the next
        /// cycle starts fresh; _PeakData is not cleared.
        /// </summary>
        public virtual void Reset()
        {
            _ObservableDataSeries.Reset();
            _AverageData = new List<SummaryDataPoint>();
            _PlotQueue = new Queue<List<SummaryDataPoint>>();
            _RepeatIndex = 0;
            _DataBuffer = new List<SummaryDataPoint>();
            _Start = 0;
            _Stop = 0;
            _Sign = 0;
        }
       
    }
}
