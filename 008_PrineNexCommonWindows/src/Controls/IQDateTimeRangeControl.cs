/*
 * Wraps a DevExpress range control and translates its selection back into dates. SetRangeControl
 * installs an IQDateTimeRangeClient built from a selection and a full span, then copies the
 * client's initial selection into the control. The getters treat the selected range bounds as
 * indexes into the client's Data array. HasValidTimeRange needs a client installed by
 * SetRangeControl, while the two getters fall back to the current time when there is no selection,
 * client or data.
 */
using System;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.XtraEditors;

namespace PrineNex.Common.Windows.Controls
{
    public partial class IQDateTimeRangeControl : UserControl 
    {
        public IQDateTimeRangeControl()
        {
            InitializeComponent();           
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        

        public void SetRangeControl(DateTime minSelection, DateTime maxSelection, DateTime min, DateTime max)
        {
            // Replaces any earlier client, so each call starts from fresh data and a fresh initial
            // selection.
            rangeControl1.Client = new IQDateTimeRangeClient(minSelection, maxSelection, min, max);
            rangeControl1.SelectedRange.Minimum = ((IQDateTimeRangeClient) rangeControl1.Client).initialSelectionMin;
            rangeControl1.SelectedRange.Maximum = ((IQDateTimeRangeClient)rangeControl1.Client).initialSelectionMax;
            ResetRangeValues();
        }
        private void ResetRangeValues()
        {
            rangeControl1.SelectedRange.Minimum = ((IQDateTimeRangeClient)rangeControl1.Client).initialSelectionMin;
            rangeControl1.SelectedRange.Maximum = ((IQDateTimeRangeClient)rangeControl1.Client).initialSelectionMax;
        }

        public bool HasValidTimeRange
        {
            // True when the client's Data array holds at least one entry.
            get { return ((IQDateTimeRangeClient)rangeControl1.Client).Data.Length != 0; }
        }

        public DateTime GetSelectedStartDateTime()
        {
            if (rangeControl1.SelectedRange != null)
            {
                var client = rangeControl1.Client as IQDateTimeRangeClient;
                if (client != null && client.Data != null)
                {
                    // The range minimum is truncated to an int and used as an index, so a minimum
                    // of 3.0 returns Data[3].
                    return client.Data[(int)rangeControl1.SelectedRange.Minimum];
                }
            } 
            // Fallback when there is no selection, no suitable client or no data.
            return DateTime.Now;
        }

        public DateTime GetSelectedEndDateTime()
        {
            if (rangeControl1.SelectedRange != null)
            {
                var client = rangeControl1.Client as IQDateTimeRangeClient;
                if (client != null && client.Data != null)
                {
                    return client.Data[(int)rangeControl1.SelectedRange.Maximum];
                }
            }
            // The fallback is one day after now, so the fallback start and end are a day apart.
            return DateTime.Now.AddDays(1);
        }
    }
}
