// Stand-in for MoreMountains Tools' MMInspectorButton attribute: names the method an inspector button
// calls; there is no inspector, so it only keeps the name.
using System;

namespace MoreMountains.Tools
{
    [AttributeUsage(AttributeTargets.Field)]
    public class MMInspectorButtonAttribute : Attribute
    {
        public readonly string MethodName;

        public MMInspectorButtonAttribute(string methodName)
        {
            MethodName = methodName;
        }
    }
}
