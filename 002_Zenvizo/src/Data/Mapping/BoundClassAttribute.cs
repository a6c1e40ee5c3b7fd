/*
 * Marker attribute, allowed once per class, that carries no data.
 */
using System;

namespace Zenvizo.Data.Mapping
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class BoundClassAttribute : Attribute
    {
        public BoundClassAttribute()
        {
        }
    }
}
