/*
 * Splits the source stream into on-periods, each running from a rising to the next falling sign
 * change of the reference signal, and summarizes each period. ReadData buffers incoming source
 * samples and tracks the reference sign across calls. It raises DataMarkerStart on each rising
 * edge. On a falling edge that comes after the start, it hands the buffered samples between the
 * two edge times to ProcessData. ProcessData records the period's peak, queues a stretched copy
 * for plotting, updates the running average and raises DataMarkerStop.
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
    public class OnOffCycleViewModel : CycleViewModel
    {


        public override event EventHandler<DataMarkerStartEventArgs> DataMarkerStart;
        public override event EventHandler<DataMarkerStopEventArgs> DataMarkerStop;

        public OnOffCycleViewModel(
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
           bool istarget,
           float target)
            : base(id, sourceid, refid, sourcefreq, reffreq, modelName, min, max, capacity, normalMin, normalMax, gain, color,istarget,target)
        {

        }

        #region Override Functions

        /// <summary>
        /// The list must hold at least one point, because Max throws on an empty sequence; the
        /// peak's X is the number of cycles averaged before this one.
        /// </summary>
        public override void ProcessData(List<SummaryDataPoint> list)
        {
            double max = list.Select(t => t.YValue).Max();
            _PeakData.Add(new SummaryDataPoint(_RepeatIndex, max * _Gain));

            // Stretches the samples evenly over the normal range whatever their count, e.g. a
            // range of 0 to 100 with 50 samples gives a delta of 2 and X values 0, 2, ... 98.
            var delta = (_NormalMax - _NormalMin) / (list.Count);

            // Keeps only the ten most recent peaks.
            if (_PeakData.Count > 10)
            {
                _PeakData.RemoveAt(0);
            }

            var tempList = new List<SummaryDataPoint>();
            

            for (int i = 0; i < (list.Count); i++)
            {
                tempList.Add(new SummaryDataPoint(i * delta, list[i].YValue * _Gain));
            }

            // The first cycle after a reset becomes the average unchanged and fixes the length
            // that later cycles must match.
            if (_RepeatIndex == 0)
            {
                _AverageData.Clear();

                for (int i = 0; i < (list.Count); i++)
                {
                    _AverageData.Add(new SummaryDataPoint(i * delta, list[i].YValue * _Gain));
                }
            }
            else
            {
                // A cycle whose length differs from the stored average is left out: nothing is
                // averaged, queued or raised, although its peak is already in _PeakData.
                if (_AverageData.Count != list.Count)
                {
                    return;
                }
                for (int i = 0; i < (list.Count); i++)
                {
                    // Running mean weighted by the earlier cycles, e.g. an average of 4 over 2
                    // cycles and a new scaled value of 10 give (4*2 + 10) / 3 = 6.
                    _AverageData[i] = (new SummaryDataPoint(i * delta, ((_AverageData[i].YValue * _RepeatIndex + list[i].YValue * _Gain) / (_RepeatIndex + 1))));
                }
            }

            // Counted only after averaging, so the weight above is the number of earlier cycles.
            _RepeatIndex++;
            _PlotQueue.Enqueue(tempList);

            if (DataMarkerStop != null)
            {
                DataMarkerStop(this, new DataMarkerStopEventArgs(_ID, _SourceID, _Start, _Stop, _AverageData));
            }
        }

       
        /// <summary>
        /// Each source point reaches the live series at once; cycle boundaries come only from
        /// reflist, whose points are checked in order and whose sign state carries over to the next
        /// call.
        /// </summary>
        public override void ReadData(List<SummaryDataPoint> list, List<SummaryDataPoint> reflist)
        {
            _ObservableDataSeries.ReadFastData(list);

            _DataBuffer.AddRange(list);
            for(int i = 0; i < reflist.Count; i++)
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
                        // A change from negative to positive starts a new on-period at this
                        // reference time.
                        if (t > 0)
                        {
                            _Start = (double)reflist[i].XValue;
                            if (DataMarkerStart != null)
                                DataMarkerStart(this, new DataMarkerStartEventArgs(_ID, _SourceID, _Start));
                            
                        }
                        else
                        {
                            // A change from positive to negative ends the period, which is
                            // processed only if it started before this stop.
                            _Stop = (double)reflist[i].XValue;
                            if (_Start < _Stop)
                            {
                                // The buffer is emptied up to the stop only after a complete cycle.
                                // Otherwise it keeps growing across stops that come before the
                                // first start.
                                var segment = _DataBuffer.Where(p => (double)p.XValue >= _Start && (double)p.XValue <= _Stop).ToList();
                                ProcessData(segment);
                                // The new buffer is built from the current block alone, keeping
                                // its samples that come after the stop.
                                _DataBuffer = list.Where(p => (double)p.XValue > _Stop).ToList();
                            }
                        }
                    }
                    // Updated on each nonzero sample, so the next edge is measured against the
                    // latest sign.
                    _Sign = t;
                }
            }
        }
        #endregion  
    }
}
