/*
 * Marker attribute for fields, with no data. In TransformChannelTypes only the RMS member carries
 * it.
 */
using System;

namespace VelleRel.TrignoAttribute
{
    [AttributeUsage(AttributeTargets.Field)]
    public class RmsAttribute : Attribute
    {
        public RmsAttribute()
        {
        }
    }
}
