/*
 * Contract for objects that raise one event when a data marker starts and another when it stops.
 */
using System;
using VelleRel.TrignoSummaryEvent;

namespace VelleRel.TrignoInterface
{
    interface ICycleViewDataMarker
    {
        event EventHandler<DataMarkerStopEventArgs> DataMarkerStop;
        event EventHandler<DataMarkerStartEventArgs> DataMarkerStart;
    }
}
