/*
 * Gathers PeakMeanChannel instances under Guid keys and mirrors their running peak and mean pie
 * points into _PeakValue and _MeanValue. AddSeries inserts a channel and rebuilds both collections
 * from scratch. ReadData forwards a block to one channel and then copies the new values onto the
 * existing collection entries, so the items themselves stay the same objects. Reset swaps in new
 * collection instances, so anything still holding the old ones keeps them. Min and Max are stored
 * unscaled and multiplied by the gain when read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelleRel.TrignoSummary
{
    public class PeakMeanViewModel
    {
        public Dictionary<Guid, PeakMeanChannel> _ChannelDict;
        public ObservableCollection<PieDataPoint> _PeakValue;
        public ObservableCollection<PieDataPoint> _MeanValue;


        private Guid _ID;
        private Guid _SensorID;
        private Guid _RefID;
        private float _Min;
        private float _Max;
        private string _Name;
        private float _Gain;
        private bool _IsMVC;

        public string ModelName { get { return _Name;} }
        public Guid ID { get { return _ID; } }
        /// <summary>
        /// Scaled on every read; e.g. _Min 0.2 with _Gain 1000 returns 200.
        /// </summary>
        public float Min { get { return _Min*_Gain; } }
        public float Max { get { return _Max*_Gain; } }

        /// <summary>
        /// Stores the raw value; the Min getter applies the gain.
        /// </summary>
        public void SetMin(float min)
        {
            _Min = min;
        }

        public void SetMax(float max)
        {
            _Max = max;
        }

        public float Gain { get { return _Gain; }  }

        public string _Bar_Title
        {
            get
            {
                // The unit label switches to percent of MVC when the model was built with ismvc
                // set.
                if (!_IsMVC) return ("EMG RMS(mV)");
                else return ("EMG RMS(%MVC)");
            }
        }

        public string _Line_Title
        {
            get
            {
                if (!_IsMVC) return ("EMG RMS(mV)");
                else return ("EMG RMS(%MVC)");
            }
        }

        public readonly string _Peak_EMG_Ratio_Pie_Title= "Peak EMG Ratio";
        public readonly string _Mean_EMG_Ratio_Pie_Title="Mean EMG Ratio";

        public PeakMeanViewModel(Guid id,string modelName, float min, float max, float gain, bool ismvc)
        {
            _ID = id;
            _Name = modelName;
            _Min = min;
            _Max = max;
            _Gain = gain;
            _IsMVC = ismvc;
            _ChannelDict = new Dictionary<Guid, PeakMeanChannel>();
            _PeakValue = new ObservableCollection<PieDataPoint>();
            _MeanValue = new ObservableCollection<PieDataPoint>();
        }

        public void AddSeries(Guid key, PeakMeanChannel pmc)
        {
            // Dictionary.Add throws on a duplicate key, and then Refresh is not reached.
            _ChannelDict.Add(key,pmc);
            Refresh();
        }

        public void Reset()
        {
            _ChannelDict = new Dictionary<Guid, PeakMeanChannel>();
            _PeakValue = new ObservableCollection<PieDataPoint>();
            _MeanValue = new ObservableCollection<PieDataPoint>();
        }

        public void ReadData(Guid key, List<double> data)
        {
            // Blocks for keys never added are ignored without error.
            if (_ChannelDict.ContainsKey(key))
            {
                _ChannelDict[key].ReadData(data);
                Update();
            }
        }

        /// <summary>
        /// Add all the channels to the list - primarily used for initializing and channel add operation 
        /// </summary>
        private void Refresh()
        {
            _PeakValue.Clear();
            _MeanValue.Clear();
            // Adds the channels' current point objects themselves, so entries match channel names
            // for Update.
            foreach (var i in _ChannelDict.Values) { _PeakValue.Add(i.PeakValuePoint); _MeanValue.Add(i.MeanValuePoint); }
        }

        /// <summary>
        /// Modify the individual value that changed in the list and update UI. Faster than Refresh
        /// </summary>
        private void Update()
        {
            // Visits every channel, not only the one that received data, and copies each YValue
            // onto the entry whose XValue equals the channel name. FirstOrDefault gives null when
            // no entry has that name, so the collections must already have been filled by Refresh.
            // When two channels share a name, both write to the first matching entry.
            foreach (var i in _ChannelDict.Values)
            {
                (from t in _PeakValue where t.XValue.Equals(i.PeakValuePoint.XValue) select t).FirstOrDefault().YValue = i.PeakValuePoint.YValue;
                (from t in _MeanValue where t.XValue.Equals(i.MeanValuePoint.XValue) select t).FirstOrDefault().YValue = i.MeanValuePoint.YValue;
            } 
        }
    }
}
