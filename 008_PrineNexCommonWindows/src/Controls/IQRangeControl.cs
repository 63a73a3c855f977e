/*
 * Hosts a DevExpress RangeControl driven by an IQPlanningClient, with a vertical scroll bar that
 * is shown only when the client's calculated content is taller than its visible area. Each
 * AfterCalculation event sets the scroll bar's visibility and range. Moving the scroll bar writes
 * its value back to the client's ScrollPosition and repaints. A context menu entry copies an image
 * of the control to the clipboard.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Controls.DateTimeRangeClient;

namespace PrineNex.Common.Windows.Controls
{
    public class IQRangeControl : IQPanel
    {
        private IContainer components;

        public RangeControl rangeControl;
        public VScrollBar vScrollBar;

        public IQRangeControl()
        {
            InitializeComponent();

            // The client must be assigned here, before any PlanningClient access below, because
            // that property reads and casts rangeControl.Client.
            rangeControl.Client = new IQPlanningClient(DateTime.Now, DateTime.Now.AddDays(1), DateTime.Now.AddDays(-4), DateTime.Now.AddDays(4));

            rangeControl.LookAndFeel.SetSkinStyle("Office 2010 Black");
            
            PlanningClient.AfterCalculation += PlanningClient_AfterCalculation;
            vScrollBar.Visible = false;

            PlanningClient.MinLineHeight = 20;
            PlanningClient.MaxLineHeight = 50;

            vScrollBar.ValueChanged += vScrollBar_ValueChanged;

           this.Resize += IQRangeControl_Resize;

            IQEmbeddedResourceManager resourceManImage = IQResourceManager.ImagesResources;
            IQResourceManager resourceManString = IQResourceManager.StringResources;

            ContextMenuStrip contextMenu = new ContextMenuStrip();
            this.ContextMenuStrip = contextMenu;

            string contextItem1 = null;
            Image contextItem1Img = null;
            // The copy entry is added only when both resource managers exist; otherwise the
            // context menu is attached but empty.
            if (resourceManString != null && resourceManImage != null)
            {
                contextItem1 = resourceManString.GetString("PrineNex.Common.Windows.Controls.IQRangeControl_ContextStripItem_CopyToClipboard");
                contextItem1Img = resourceManImage.GetImage("PrineNex.GarraToAddIn.Views.ProjectForm.rmMain.rbCopy_Glyph");
                contextMenu.Items.Add(contextItem1, contextItem1Img, new EventHandler(menuItem_Click));
            }
        }


        private void menuItem_Click(object sender, EventArgs e)
        {
            // The bitmap matches the control's current size, so the scroll bar and the range
            // control are captured together in one image.
            var bmp = new Bitmap(this.Size.Width, this.Size.Height);
            this.DrawToBitmap(bmp, new Rectangle(new Point(), this.Size));
            Clipboard.SetImage(bmp);
        }

        private void IQRangeControl_Resize(object sender, EventArgs e)
        {
        }

        #region Methods

        private void vScrollBar_ValueChanged(object sender, EventArgs e)
        {
            PlanningClient.ScrollPosition = vScrollBar.Value;
            rangeControl.Refresh();
        }

        private void PlanningClient_AfterCalculation(object sender)
        {
            bool visibleBefore = vScrollBar.Visible;
            // Example: a CalculatedHeight of 300 and a VisibleRectHeight of 200 give a diff of
            // 100, so the bar is shown with a Maximum of 120.
            var diff = PlanningClient.CalculatedHeight - PlanningClient.VisibleRectHeight;
            if (diff > 0)
            {
                vScrollBar.Visible = true;

                // start in the top after recalculation
                if (!visibleBefore)
                {
                    // Setting Value to 0 raises ValueChanged when the value actually changes,
                    // which also resets ScrollPosition and repaints. The explicit reset below
                    // covers the case where Value was already 0.
                    vScrollBar.Value = 0;
                    PlanningClient.ScrollPosition = 0;
                    rangeControl.Refresh();
                }

                vScrollBar.Maximum = diff + 20;
            }
            else
            {
                // Resetting Value before hiding means a later reappearance starts at the top. The
                // repaint runs only when the bar has just been hidden.
                vScrollBar.Value = 0;
                vScrollBar.Visible = false;
                if (visibleBefore)
                    rangeControl.Refresh();
            }
        }
        /// <summary>
        /// This is a hard cast, so assigning any other client type to rangeControl.Client makes
        /// this property throw InvalidCastException.
        /// </summary>
        public IQPlanningClient PlanningClient => (IQPlanningClient) rangeControl.Client;

        #endregion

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

        /// <summary>
        /// The scroll bar is added after the range control, so WinForms docks it to the right first
        /// and the range control fills the space that remains.
        /// </summary>
        private void InitializeComponent()
        {
            this.rangeControl = new DevExpress.XtraEditors.RangeControl();
            this.vScrollBar = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();

            //
            // rangeControl
            //
            this.rangeControl.Location = new System.Drawing.Point(0, 0);
            this.rangeControl.Name = "rangeControl";
            this.rangeControl.Size = new System.Drawing.Size(420, 90);
            this.rangeControl.TabIndex = 0;
            this.rangeControl.Text = "rangeControl";
            this.rangeControl.Dock = DockStyle.Fill;

            //
            // vScrollBar
            //
            this.vScrollBar.Location = new Point(0, 0);
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new Size(17, 80);
            this.vScrollBar.Dock = DockStyle.Right;
            this.vScrollBar.TabIndex = 0;


            // 
            // IQDateTimeRangeControl
            // 
            this.Name = "IQDateTimeRangeControl";
            this.Size = new System.Drawing.Size(1039, 200);
            this.Controls.Add(this.rangeControl);
            this.Controls.Add(this.vScrollBar);
            this.ResumeLayout(false);
        }
    }
}
