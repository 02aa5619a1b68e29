/*
 * Marker attribute for fields, with no data. TransformChannelTypes puts it on EMG and on the Mag
 * and Quat members.
 */
using System;

namespace VelleRel.TrignoAttribute
{
    [AttributeUsage(AttributeTargets.Field)]
    public class DummyAttribute : Attribute
    {
        public DummyAttribute()
        {
        }
    }
}
