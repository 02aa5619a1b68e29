/*
 * Cuts a gain-scaled source signal into cycles, each bounded by rising zero crossings of a
 * reference signal. Each cycle is resampled to a fixed number of points, and the class keeps every
 * resampled cycle as well as a running average across them. ReadData may be called many times. The
 * source buffer, the last crossing sign and the open cycle start all carry over between calls
 * until Reset, so one cycle can span two batches.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using VelleRel.Util;


namespace VelleRel.TrignoSummary
{
    public class SummaryCyclicOnsetChannel : SummaryCyclicChannel
    {

        /// <summary>
        /// Number of points each cycle is resampled to. A cycle whose resample comes back with a
        /// different count is skipped.
        /// </summary>
        private int _NormWindowSize = 0;

        private int _Offset = 0;

        /// <summary>
        /// The Reset call at the end creates the lists and cycle markers that ReadData depends on.
        /// </summary>
        public SummaryCyclicOnsetChannel(Guid id, int sourceid, int refid, double sourcefreq, double reffreq, string modelName, float min, float max
            ,float normalMin, float normalMax, float gain, int normSize , string axislabel)
            : base(id, sourceid, refid, sourcefreq, reffreq, modelName, min, max, normalMin, normalMax, gain, axislabel)
        {
            _NormWindowSize = normSize;
            Reset();
        }



        public override void ReadData(List<SummaryDataPoint> sourcelist, List<SummaryDataPoint> reflist, DateTime startdate, DateTime enddate)
        {
            // Keeps source points inside [startdate, enddate], with both ends included, and scales
            // them in place. SummaryDataPoint is a class, so the same points in sourcelist are
            // changed too. XValue must hold a DateTime, or the cast throws.
            _DataList = sourcelist.Where(t => (DateTime)t.XValue >= startdate && (DateTime)t.XValue <= enddate).Select(
                point =>
                {
                    point.YValue *= _Gain;
                    return point;
                }).ToList();

            _DownSampleList = FileUtils.DownSampleList(_DataList, 1000);


            // The buffer keeps growing across calls until Reset, so a cycle that began in an
            // earlier batch can still be cut from it.
            _DataBuffer.AddRange(_DataList);

            for (int i = 0; i < reflist.Count; i++)
            {
                // A zero sample before any other gives sign 0, and the next sample seeds the sign.
                if (_Sign == 0)
                {
                    _Sign = Math.Sign(reflist[i].YValue);
                    continue;
                }
                else
                {
                    int curveSign = Math.Sign(reflist[i].YValue);
                    // A sample of exactly zero is no crossing; the sign before it stays.
                    if (curveSign == 0)
                        continue;
                    // Only a rise from negative to positive ends a cycle. Example: reference
                    // values -1, 2, -3, 4 at t0..t3 seed the sign at t0, open the first cycle at
                    // t1 and cut t1..t3 at t3.
                    if (_Sign != curveSign && curveSign > 0)
                    {
                        _Stop = (DateTime)reflist[i].XValue;
                        // _Start is DateTime.MaxValue after Reset, so the first rising crossing
                        // only opens a cycle and processes nothing.
                        if (_Start > _Stop)
                        {
                            _Offset = 0;
                            _Start = (DateTime)reflist[i].XValue;

                        }
                        else
                        {
                            // Both bounds are inclusive, so the sample at a crossing belongs to
                            // the cycles on both sides of it.
                            var list = _DataBuffer.Where(t => (DateTime)t.XValue >= _Start && (DateTime)t.XValue <= _Stop).ToList();
                            var filterlist = FileUtils.DownSampleListFixedSize(list, _NormWindowSize);

                            // A cycle that does not resample to exactly _NormWindowSize points is
                            // dropped, but the next cycle still starts at this crossing.
                            if (filterlist.Count() == _NormWindowSize)
                            {
                                ProcessData(filterlist);
                            }

                            _Start = _Stop;
                        }

                    }

                    _Offset++;
                    _Sign = curveSign;
                }
            }
            // Runs once per batch, after every crossing in the batch has been handled.
            DeviationData();
        }

        /// <summary>
        /// ReadData calls this with exactly _NormWindowSize points per cycle.
        /// </summary>
        protected override void ProcessData(List<SummaryDataPoint> list)
        {
            _CycleRangeList.Add(new OnCycleRange(_Start, _Stop));


            float maxVoltage = (float)list.Select(t => t.YValue).Max();

            // X is spread by index over the normal span without adding _NormalMin. Example: a span
            // of 0 to 100 over 50 points gives step 2 and X values 0 to 98.
            float step = (_NormalMax - _NormalMin) / list.Count;


            List<SummaryDataPoint> normalList = new List<SummaryDataPoint>();
            for (int i = 0; i < list.Count; i++)
            {
                normalList.Add(new SummaryDataPoint(i * step, list[i].YValue));
            }


            // The first cycle after Reset replaces the average outright.
            if (_RepeatIndex == 1)
            {
                _AverageData.Clear();
                for (int i = 0; i < list.Count; i++)
                {
                    _AverageData.Add(new SummaryDataPoint(i * step, list[i].YValue));
                }
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // Relies on every cycle having the first cycle's length. _RepeatIndex - 1 cycles
                    // are averaged so far. Example: _RepeatIndex 3, average 10 and new value 4 give
                    // (20 + 4) / 3 = 8.
                    _AverageData[i] = new SummaryDataPoint(i * step, (_AverageData[i].YValue * (_RepeatIndex - 1) + list[i].YValue) / _RepeatIndex);
                }
            }


            // Every accepted cycle is queued here, and only Reset empties the queue.
            _PlotQueue.Add(normalList);


            _RepeatIndex++;



        }

        public override void Reset()
        {
            _AverageData = new List<SummaryDataPoint>();
            _PlotQueue = new List<List<SummaryDataPoint>>();
            _RepeatIndex = 1;
            _CycleRangeList = new List<OnCycleRange>();
            _DataBuffer = new List<SummaryDataPoint>();
            _Start = DateTime.MaxValue;
            _Stop = DateTime.MinValue;
            _Sign = 0;

        }
    }




}
