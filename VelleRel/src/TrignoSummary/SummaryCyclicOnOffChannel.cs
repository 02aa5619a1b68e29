/*
 * Cuts the source signal into cycles bounded by the reference signal's sign changes: a rise
 * through zero opens a cycle and the next fall closes it. Each closed cycle is rescaled on x to
 * the span from NormalMin to NormalMax, queued for plotting, and folded into a running average.
 * After the scan the per-position spread is rebuilt.
 */
using VelleRel.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelleRel.TrignoSummary
{
   public class SummaryCyclicOnOffChannel : SummaryCyclicChannel
    {
        public SummaryCyclicOnOffChannel(Guid id, int sourceid, int refid, double sourcefreq, double reffreq, string modelName, float min, float max, float normalMin, float normalMax, float gain, string axislabel) : base(id, sourceid, refid, sourcefreq, reffreq, modelName, min, max, normalMin, normalMax, gain, axislabel)
        {
            Reset();
        }

        protected override void ProcessData(List<SummaryDataPoint> list)
        {
            // The range is recorded even for cycles that are dropped below.
            _CycleRangeList.Add(new OnCycleRange(_Start, _Stop));
            // A window with no source samples has nothing to average.
            if (list.Count == 0)
                return;
            var max = list.Select(t => t.YValue).Max();
            // For example, 200 samples with NormalMin 0 and NormalMax 1 give a step of 0.005, so x
            // runs from 0 to 0.995.
            float step = (_NormalMax - _NormalMin) / list.Count;
            var newlist = new List<SummaryDataPoint>();
            for(int i=0;i< list.Count;i++)
            {
                newlist.Add(new SummaryDataPoint(i*step, list[i].YValue));
            }
            // The first kept cycle needs at least 100 samples and fixes the length that every
            // later cycle must match.
            if (_RepeatIndex == 0)
            {
                if ( list.Count < 100)
                    return;
                _AverageData.Clear();
                for (int i = 0; i < list.Count; i++)
                {
                    _AverageData.Add(new SummaryDataPoint(i * step, list[i].YValue));
                }
            }
            else
            {
                if (_AverageData.Count != list.Count)
                    return;
                for (int i = 0; i < list.Count; i++)
                {
                    // Running mean: at _RepeatIndex 2 each point becomes (old * 2 + new) / 3.
                    _AverageData[i] = new SummaryDataPoint(i * step, (_AverageData[i].YValue * _RepeatIndex + list[i].YValue) / (_RepeatIndex + 1));
                }
            }

            _PlotQueue.Add(newlist);
            _RepeatIndex++;
        }

        public override void ReadData(List<SummaryDataPoint> sourcelist, List<SummaryDataPoint> reflist, DateTime startdate, DateTime enddate)
        {
            // Points outside the window are dropped, and the rest have YValue multiplied by the
            // gain.
            _DataList = sourcelist.Where(t => (DateTime)t.XValue >= startdate && (DateTime)t.XValue <= enddate).Select(point => { point.YValue *= _Gain; return point; }).ToList();
            _DownSampleList = FileUtils.DownSampleList(_DataList, 1000);

            // The buffer keeps growing across calls until Reset, so a window can reach back into
            // earlier reads.
            _DataBuffer.AddRange(_DataList);

            for (int i = 0; i < reflist.Count; i++)
            {
                if (_Sign == 0)
                {
                    // The first sample only seeds the sign; if it is zero, the next sample seeds
                    // it instead.
                    _Sign = Math.Sign(reflist[i].YValue);
                    continue;
                }
                int sign = Math.Sign(reflist[i].YValue);
                // A sample of exactly zero is no crossing; the sign before it stays.
                if (sign == 0)
                    continue;

                if (_Sign != sign)
                {
                    if (sign > 0)
                    {
                        _Start = (DateTime)reflist[i].XValue;
                    }
                    else
                    {
                        _Stop = (DateTime)reflist[i].XValue;
                        // A fall before any rise leaves _Start at MaxValue, so nothing is
                        // processed.
                        if (_Start < _Stop)
                        {
                            var list = _DataBuffer.Where(t => (DateTime)t.XValue >= _Start && (DateTime)t.XValue <= _Stop).ToList();
                            ProcessData(list);
                        }
                    }

                }
                _Sign = sign;
            }
            DeviationData();
        }
    }


}
