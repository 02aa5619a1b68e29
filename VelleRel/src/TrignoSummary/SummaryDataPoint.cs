/*
 * Point types for charts. SummaryDataPoint pairs an untyped X with a double Y; SummaryModel fills
 * X with a DateTime, a seconds offset or a channel name. PieDataPoint raises PropertyChanged
 * whenever YValue is set.
 */
using System;
using System.ComponentModel;


namespace VelleRel.TrignoSummary
{
    public class SummaryDataPoint
    {
        public SummaryDataPoint(object xVal, double yVal)
        {
            XValue = xVal;
            YValue = yVal;
        }

        /// <summary>
        /// SummaryCyclicOnsetChannel casts this to DateTime, so points given to it must hold one.
        /// </summary>
        public object XValue{get;set;}
        public double YValue { get; set; }
    }


    public class PieDataPoint : INotifyPropertyChanged
    {
        public object XValue {get;set;}

        private double yValue;
        public double YValue
        {
            get
            {
                return yValue;
            }
            set
            {
                // Notifies on every set, even when the value has not changed.
                yValue = value;
                NotifyPropertyChanged("YValue");
            }
        }

        public PieDataPoint(object xVal, double yval)
        {
            XValue = xVal;
            YValue = yval;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
