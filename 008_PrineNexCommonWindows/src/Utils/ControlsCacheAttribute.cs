using System;

namespace PrineNex.Common.Windows.Utils
{
    /// <summary>
    /// Says how many ready-made instances of a control type the controls cache keeps.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ControlsCacheAttribute : Attribute
    {
        public ControlsCacheAttribute(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }
}
