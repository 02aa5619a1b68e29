/*
 * Event data for the start of a data marker: the marker id, the sensor id and the start position,
 * all set once by the constructor.
 */
using System;

namespace VelleRel.TrignoSummaryEvent
{
   public class DataMarkerStartEventArgs : EventArgs
    {
        public Double StartPoint { get; private set; }
        public Guid ID { get; private set; }
        public Guid SensorID { get; private set; }

        public DataMarkerStartEventArgs(Guid id, Guid sensorid, Double start)
        {
            this.ID = id;
            this.SensorID = sensorid;
            this.StartPoint = start;
        }

    }




}
