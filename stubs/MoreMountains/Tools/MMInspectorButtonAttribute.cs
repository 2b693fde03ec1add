// Stand-in for MoreMountains Tools' MMInspectorButton attribute: names the method an inspector button
// calls; there is no inspector, so it does nothing.
using System;

namespace MoreMountains.Tools
{
    [AttributeUsage(AttributeTargets.Field)]
    public class MMInspectorButtonAttribute : Attribute
    {
        public MMInspectorButtonAttribute(string methodName)
        {
        }
    }
}
