/*
 * Marker attribute for fields, with no data. TransformChannelTypes puts it on RMS and on the Acc
 * and Gyro members.
 */
using System;

namespace VelleRel.TrignoAttribute
{
    [AttributeUsage(AttributeTargets.Field)]
    public class AvantiAttribute : Attribute
    {
        public AvantiAttribute()
        {
        }
    }
}
