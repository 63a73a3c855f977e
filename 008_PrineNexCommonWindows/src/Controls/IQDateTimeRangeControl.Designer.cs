namespace PrineNex.Common.Windows.Controls
{
    partial class IQDateTimeRangeControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public DevExpress.XtraEditors.RangeControl rangeControl1;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            DevExpress.XtraEditors.RangeControlRange rangeControlRange1 = new DevExpress.XtraEditors.RangeControlRange();
            this.rangeControl1 = new DevExpress.XtraEditors.RangeControl();
            this.SuspendLayout();
            // 
            // rangeControl1
            // 
            this.rangeControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rangeControl1.Location = new System.Drawing.Point(0, 0);
            this.rangeControl1.Name = "rangeControl1";
            rangeControlRange1.Maximum = new System.DateTime(2013, 8, 9, 0, 0, 0, 0);
            rangeControlRange1.Minimum = new System.DateTime(2013, 8, 8, 0, 0, 0, 0);
            this.rangeControl1.SelectedRange = rangeControlRange1;
            this.rangeControl1.Size = new System.Drawing.Size(1039, 200);
            this.rangeControl1.TabIndex = 1;
            // 
            // IQDateTimeRangeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.rangeControl1);
            this.Name = "IQDateTimeRangeControl";
            this.Size = new System.Drawing.Size(1039, 200);
            this.ResumeLayout(false);
        }
    }
}
