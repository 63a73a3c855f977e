/*
 * Disposes an object and sets the caller's reference to null through ref. A Control is disposed
 * only if it is not already disposed, any other IDisposable is disposed directly, and anything
 * else is just nulled.
 */
using System;
using System.Windows.Forms;

namespace PrineNex.Common.Utils
{
    public static class Memory
    {
        public static void ClearObject<T>(ref T obj)
            where T : class
        {
            if (obj is Control)
            {
                Control ctrl = (obj as Control);
                if (ctrl.IsDisposed == false)
                {
                    ctrl.Dispose();
                }
            }
            else if (obj is IDisposable)
            {
                (obj as IDisposable).Dispose();
            }
            obj = null;
        }
    }
}
