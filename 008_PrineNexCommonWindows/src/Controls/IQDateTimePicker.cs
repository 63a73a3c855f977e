/*
 * Extends the date picker so one control edits both date and time. The text box uses the "g" mask,
 * which is also its display format. The Vista-style drop-down edits time with the "t" mask. The
 * control starts at the current local time, and DateTimeChanged is raised after every edit-value
 * change.
 */
using System;
using System.ComponentModel;
using DevExpress.Utils;

namespace PrineNex.Common.Windows.Controls
{
	public class IQDateTimePicker : IQDatePicker
	{
		private System.ComponentModel.IContainer components;

	    public IQDateTimePicker()
		{
			InitializeComponent();

			Properties.EditMask = "g";
			Properties.VistaTimeProperties.EditMask = "t";
			Properties.Mask.UseMaskAsDisplayFormat = true;

            // The control starts at the current moment instead of an empty value.
            DateTime = DateTime.Now;

            Properties.VistaDisplayMode = DefaultBoolean.True;
            Properties.VistaEditTime = DefaultBoolean.True;
		}

        public event EventHandler DateTimeChanged;

	    protected override void OnEditValueChanged()
        {
            // The base handling runs first, so DateTimeChanged subscribers read the already
            // updated value.
            base.OnEditValueChanged();

            if (DateTimeChanged != null)
            {
                DateTimeChanged(this, EventArgs.Empty);
            }
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer components are disposed only on an explicit Dispose, not during
			// finalization.
			if (disposing)
			{
			    if (components != null)
			    {
			        components.Dispose();
			    }
			}
            base.Dispose(disposing);
        }
		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            SuspendLayout();

            AutoSize = true;
            BackColor = System.Drawing.Color.Transparent;
            Name = "IQDateTimePicker";
            Size = new System.Drawing.Size(192, 20);
		    ResumeLayout(false);
            PerformLayout();
		}
		#endregion
	}
}
