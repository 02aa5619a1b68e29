/*
 * Splits the source stream into cycles that each run from one rising sign change of the reference
 * signal to the next, resamples each cycle to a fixed window size and averages the cycles point by
 * point. ReadData buffers source samples. On each rising edge after the first, it cuts out the
 * buffered samples between the previous edge and the current one, thins them with
 * DownSampleListFixedSize and passes them to ProcessData. ProcessData records the peak and rejects
 * cycles that do not fill the window; it queues and averages the rest and raises DataMarkerStop
 * with the two edge times. The first rising edge, and any edge earlier than the previous one, only
 * starts tracking.
 */
using VelleRel.TrignoSummaryEvent;
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra;
using VelleRel.Util;
using MathNet.Numerics.LinearAlgebra.Single;

namespace VelleRel.TrignoSummary
{
    public class OnSetCycleViewModel : CycleViewModel
    {
        static object locker = new object();
        /// <summary>
        /// Number of points each averaged cycle must have; longer cycles are thinned to it and
        /// shorter ones are rejected.
        /// </summary>
        int _NormWindowSize;
        int _Offset;
        /// <summary>
        /// Time of the latest rising edge, which ends the cycle being cut.
        /// </summary>
        double _CurrentTimeStamp;
        /// <summary>
        /// Start of the open cycle. MaxValue makes the first rising edge take the restart branch,
        /// so no cycle is cut before a start is known. Reset does not restore this value.
        /// </summary>
        double _LastTimeStamp = Double.MaxValue;

        public override event EventHandler<DataMarkerStartEventArgs> DataMarkerStart;
        public override event EventHandler<DataMarkerStopEventArgs> DataMarkerStop;

        public OnSetCycleViewModel(
           Guid id,
           Guid sourceid,
           Guid refid,
           double sourcefreq,
           double reffreq,
           string modelName,
           int normsize,
           float min,
           float max,
           int capacity,
           float normalMin,
           float normalMax,
           float gain,
           string color,
           bool istarget,
           float target)
            : base(id, sourceid, refid,sourcefreq, reffreq, modelName, min, max, capacity, normalMin, normalMax, gain, color,istarget,target)
        {
            _NormWindowSize = normsize;
        }

        #region Override Functions

        /// <summary>
        /// Requires a non-empty list, because Max throws on an empty sequence.
        /// </summary>
        public override void ProcessData(List<SummaryDataPoint> list)
        {
            double max = list.Select(t => t.YValue).Max();
            // Incremented before the peak is stored, so peaks carry X values from 1 upward; a
            // rejected cycle undoes the increment below, and its peak keeps that X.
            _RepeatIndex++;
            _PeakData.Add(new SummaryDataPoint(_RepeatIndex, max * _Gain));

            // X spacing that stretches the cycle over the normal range, e.g. a range of 0 to 1
            // with a window of 100 gives 0.01.
            var delta = (_NormalMax - _NormalMin) / (list.Count);

            if (_PeakData.Count > 10)
            {
                _PeakData.RemoveAt(0);
            }

            var tempList = new List<SummaryDataPoint>();

            for (int i = 0; i < list.Count; i++)
           {
               tempList.Add(new SummaryDataPoint(i * delta, list[i].YValue * _Gain));
           }

            // A cycle shorter than the window cannot be resampled up to full size, so it is
            // dropped after its peak has already been recorded, and not counted in the average.
            if (list.Count != _NormWindowSize)
            {
                _RepeatIndex--;
                return;
            }

            // An empty average means no cycle has been kept since the last reset; the counter is
            // zeroed so that the next kept cycle is weighted against exactly one earlier cycle.
            if (_AverageData.Count == 0)
            {
                _RepeatIndex = 0;
                _AverageData.Clear();

                for (int i = 0; i < (list.Count); i++)
                {
                    _AverageData.Add(new SummaryDataPoint(i * delta, list[i].YValue * _Gain));
                }
            }
            else
            {
                // No length check is needed here, because each cycle that reaches this point has
                // exactly _NormWindowSize points, the same as the stored average.
                for (int i = 0; i < (list.Count); i++)
                {
                    // Running mean in which _RepeatIndex counts the earlier cycles, e.g. the
                    // second kept cycle gives (old*1 + new) / 2.
                    _AverageData[i] = (new SummaryDataPoint( (i * delta), ((_AverageData[i].YValue * _RepeatIndex + (list[i].YValue * _Gain)) / (_RepeatIndex + 1))));
                }
            }

            _PlotQueue.Enqueue(tempList);

            if (DataMarkerStop != null)
            {
                // Raised before ReadData moves _LastTimeStamp, so the two times are this cycle's
                // start edge and end edge.
                DataMarkerStop(this, new DataMarkerStopEventArgs(_ID, _SourceID, _LastTimeStamp, _CurrentTimeStamp, _AverageData));
            } 
            

        }


        /// <summary>
        /// Each source point reaches the live series at once; only rising reference edges cut
        /// cycles, and falling edges just update the sign.
        /// </summary>
        public override void ReadData(List<SummaryDataPoint> list, List<SummaryDataPoint> reflist)
        {
            _ObservableDataSeries.ReadFastData(list);
            
            _DataBuffer.AddRange(list);
            for (int i = 0; i < reflist.Count; i++)
            {
                
                if (_Sign == 0)
                {
                    // The first reference sample only seeds the sign; if that sample is zero, the
                    // next one seeds it instead.
                    _Sign = Math.Sign(reflist[i].YValue);
                }
                else
                {
                    int t = Math.Sign(reflist[i].YValue);
                    // A sample of exactly zero is no crossing; the sign before it stays.
                    if (t == 0)
                        continue;
                    if (_Sign != t)
                    {
                        // Only changes from negative to positive close a cycle; DataMarkerStart is
                        // raised for each of them, including the first.
                        if (t > 0)
                        {
                            _CurrentTimeStamp = (double)reflist[i].XValue;

                            if (DataMarkerStart != null)
                                DataMarkerStart(this, new DataMarkerStartEventArgs(_ID, _SourceID, _CurrentTimeStamp));

                            // A timestamp that moves backwards, for example after a restart,
                            // restarts cycle tracking and discards the buffered data before the
                            // edge.
                            if (_LastTimeStamp > _CurrentTimeStamp)
                            {
                                _LastTimeStamp = _CurrentTimeStamp;
                                _Offset = 0;
                                // Keeps the current block's samples from the edge on as the start
                                // of the new cycle.
                                _DataBuffer = list.Where(p => (double)p.XValue >= _CurrentTimeStamp).ToList();
                            }
                            else
                            {
                                // Cuts the samples between the two edges, inclusive at both ends,
                                // and thins a longer list to exactly _NormWindowSize points; a
                                // shorter list comes back unchanged and is rejected in
                                // ProcessData.
                                var segment = _DataBuffer.Where(p => (double)p.XValue >= _LastTimeStamp && (double)p.XValue <= _CurrentTimeStamp).ToList().DownSampleListFixedSize(_NormWindowSize);

                                ProcessData(segment);
                                // The samples from the edge on start the next cycle.
                                _DataBuffer = list.Where(p => (double)p.XValue >= _CurrentTimeStamp).ToList();
                                // Must follow ProcessData so that its DataMarkerStop reports the
                                // previous edge as the start time.
                                _LastTimeStamp = _CurrentTimeStamp;
                            }
                        }
                        
                    }
                    _Offset++;
                    _Sign = t;
                }
            }
        }
        #endregion

        
    }
}
