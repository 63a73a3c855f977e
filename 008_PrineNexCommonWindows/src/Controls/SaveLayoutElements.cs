/*
 * Layout parts to save; All and Default are both zero.
 */
namespace PrineNex.Common.Windows.Controls
{
    using System;

    [Flags]
    public enum SaveLayoutElements
    {
        All = 0, Default = All, SplitterPosition = 0x1, Orientation = 0x2, PanelVisibility = 0x3
    }
}
