using System;
using System.ComponentModel;

namespace SummaryApp
{
    /// <summary>
    /// One column of the performance index chart. Setting Performance raises PropertyChanged, since
    /// values change after they are bound.
    /// </summary>
    public class PerformanceValue : INotifyPropertyChanged
    {
        public string Repetition { get; set; }

        private double performance;
        public double Performance
        {
            get
            {
                return performance;
            }
            set
            {
                performance = value;
                NotifyPropertyChanged("Performance");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
