/*
 * Event data for the end of a data marker: marker and sensor ids, start and end positions, and the
 * AverageData list. The list is stored by reference, so any later change the sender makes to it
 * shows through.
 */
using System;
using System.Collections.Generic;
using VelleRel.TrignoSummary;

namespace VelleRel.TrignoSummaryEvent
{
    public class DataMarkerStopEventArgs: EventArgs
    {
        public Double StartPoint { get; private set; }
        public Double EndPoint { get; private set; }
        public Guid ID { get; private set; }
        public List<SummaryDataPoint> AverageData { get; private set; }
        public Guid SensorID { get; private set; }
	
		public DataMarkerStopEventArgs(Guid id, Guid sensorid, Double start, Double end,List<SummaryDataPoint> list)
		{
            this.ID = id;
            this.StartPoint = start;
            this.EndPoint = end;
            this.AverageData = list;
            this.SensorID = sensorid;
		}	
    }
}
