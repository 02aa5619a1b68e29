/*
 * Marker attribute for fields, with no data. TransformChannelTypes puts it on ACC_X, ACC_Y and
 * ACC_Z.
 */
using System;

namespace VelleRel.TrignoAttribute
{
    [AttributeUsage(AttributeTargets.Field)]
    public class AccAttribute : Attribute
    {
        public AccAttribute()
        {
        }
    }
}
