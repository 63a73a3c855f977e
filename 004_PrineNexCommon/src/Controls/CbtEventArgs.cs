/*
 * Holds a window handle, title, class name and dialog flag as event data.
 */
using System;

namespace PrineNex.Common.Controls
{
    public class CbtEventArgs : EventArgs
    {
        public IntPtr Handle;
        public string Title;
        public string ClassName;
        public bool IsDialogWindow;
    }
}
