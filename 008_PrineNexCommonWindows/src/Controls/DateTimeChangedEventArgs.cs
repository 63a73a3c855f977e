/*
 * Event data that carries one DateTime value, set once by the constructor and readable but not
 * settable from outside.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using PrineNex.Common.Resources;


namespace PrineNex.Common.Windows.Controls
{
    #region DateTimeChangedEventArgs
    public class DateTimeChangedEventArgs : EventArgs
    {
        public DateTimeChangedEventArgs(DateTime dateTime)
        {
            DateTime = dateTime;
        }

        public DateTime DateTime { get; private set; }
    }
    #endregion
}
