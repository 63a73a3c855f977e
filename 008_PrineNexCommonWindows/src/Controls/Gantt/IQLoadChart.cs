/*
 * Extends the load chart with a hover tooltip showing the time under the mouse, a single date
 * indicator line, and printing of the chart as a landscape page. Hovering converts the cursor's x
 * position to a time and shows a DevExpress tooltip, which leaving the control hides. Printing
 * renders the control to an image, crops off most of its scale area and scales the rest to the
 * page width. The hosting view is looked up lazily through the form and supplies the tooltip
 * image.
 */
using DevExpress.Utils;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Views;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls.Gantt
{
    public class IQLoadChart : LoadChart, IIQControl
    {
        private IQView _currentView;
        private string _printOwner;
        private IContainer components = null;
        /// <summary>
        /// One controller is reused for every hover, so HideHint on mouse leave closes the hint
        /// shown last.
        /// </summary>
        private ToolTipController toolTipController = new ToolTipController();


        public IQLoadChart()
        {
            this.InitializeComponent();
        }

        public void AddDateIndicator(Color color, DashStyle dashStyle, float width)
        {
            AddDateIndicator(color, null, dashStyle, width);
        }

        private void ShowLoadChartToolTip(DateTime currentTime)
        {
            // A new SuperToolTip with one item is built on each hover. The image is added only
            // when a view and its image manager can be found; otherwise the tip shows text alone.
            ToolTipControllerShowEventArgs toolTipItemArgs = new ToolTipControllerShowEventArgs();
            SuperToolTip toolTipItem = new SuperToolTip();
            ToolTipItem tooltip = new ToolTipItem();
            tooltip.Text = currentTime.ToString();
            tooltip.Font = new Font("Segoe UI", 8.25f, FontStyle.Bold);
            tooltip.Appearance.Options.UseImage = true;
            tooltip.Appearance.Options.UseTextOptions = true;
            tooltip.Appearance.TextOptions.VAlignment = VertAlignment.Center;
            if (CurrentView != null && CurrentView.ImageResourceManager != null)
            {
                tooltip.Image = CurrentView.ImageResourceManager.GetImage("LOADCHART_TOOLTIP_IMAGE");
            }
            toolTipItem.Items.Add(tooltip);
            toolTipItemArgs.SuperTip = toolTipItem;
            toolTipItemArgs.AutoHide = true;
            toolTipItemArgs.ToolTipType = ToolTipType.SuperTip;
            toolTipController.CloseOnClick = DefaultBoolean.True;
            toolTipController.ToolTipStyle = ToolTipStyle.Windows7;
            // MousePosition is in screen coordinates, so the hint appears at the cursor.
            toolTipController.ShowHint(toolTipItemArgs, MousePosition);
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            // The screen cursor position is converted to client coordinates before its x value is
            // mapped to a time.
            Point p = this.PointToClient(MousePosition);
            DateTime currentTime = this.GetTime(p.X);
            ShowLoadChartToolTip(currentTime);
            // Resetting re-arms the WinForms hover detection, so another hover, and a fresh
            // tooltip, can fire without the mouse first leaving the control.
            this.ResetMouseEventArgs();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            toolTipController.HideHint();
        }

        public void AddDateIndicator(Color color, Color? gradientColor, DashStyle dashStyle, float width)
        {
            IQCurrentDateIndicator di = new IQCurrentDateIndicator();
            di.Color = color;
            di.GradientColor = gradientColor;
            di.DashStyle = dashStyle;
            di.Width = width;
            // Existing indicators are cleared, so the chart shows only the one added last.
            this.DateIndicators.Clear();
            this.DateIndicators.Add(di);
        }

        public void Print(string owner, DateTime start, DateTime end)
        {
            try
            {
                // A null owner is stored as empty, while the dialog below still receives owner
                // exactly as passed.
                this._printOwner = string.IsNullOrEmpty(owner) ? string.Empty : owner;
                String title = IQResourceManager.StringResources.GetString("RESOURCE_OVERVIEW");

                PrintDocument doc = new PrintDocument();
                doc.PrintPage += new PrintPageEventHandler(this.doc_PrintPage);
                doc.DocumentName = title;
                doc.PrinterSettings.PrintToFile = false;
                doc.DefaultPageSettings.Landscape = true;

                IQPrintDialog dialog = new IQPrintDialog(title);
                dialog.Print(
                    doc,
                    title,
                    title + " " +
                    start.ToShortDateString() + " - " +
                    end.ToShortDateString(),
                    String.Empty,
                    owner);
            }
            catch (Exception ex)
            {
                // Any failure while setting up or printing is shown in a message box instead of
                // being thrown to the caller.
                MessageBox.Show(ex.Message,
                    IQResourceManager.StringResources.GetString("GARRATO_APP_TITLE"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
            }
        }

        private void doc_PrintPage(object sender, PrintPageEventArgs e)
        {
            int topMin = 50;
            // topMin is the number of scale-area pixels kept at the left of the printout;
            // topHeader shifts the image 16 px down from the top margin.
            int topHeader = 32 / 2;

            int scaleWidth = this.Width - this.ScaleBBox.Width + topMin;
            int scaleHeight = this.Height;
            int printerWidth = e.MarginBounds.Width;
            // Height keeps the aspect ratio of the cropped source. With Width 1000,
            // ScaleBBox.Width 150 and Height 300, scaleWidth is 900, and a 1000-px margin width
            // gives 300*1000/900 = 333 with integer division.
            int height = scaleHeight * printerWidth / scaleWidth;

            Rectangle printRect = new Rectangle(e.MarginBounds.Left,
                                                e.MarginBounds.Top + topHeader,
                                                printerWidth,
                                                height);

            // The source starts 50 px before the end of the scale box, skipping the first
            // ScaleBBox.Width - 50 pixels of the rendered image.
            Rectangle srcRect = new Rectangle(this.ScaleBBox.Width - topMin,
                                              0,
                                              this.Width - this.ScaleBBox.Width  + topMin,
                                              this.Height);

            // Only one page is produced, because HasMorePages is never set.
            e.Graphics.DrawImage(this.ToImage(), printRect, srcRect, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Gets the currently active IQView, where this control is placed on.
        /// </summary>
        /// <returns>instance of IQView or null if no IQView existes.</returns>
        [Bindable(false)]
        [Browsable(false)]
        public IQView CurrentView
        {
            get
            {
                // The value is cached only once found; while the form is not an IQView, it is
                // looked up again on each access. The form's CurrentView is stored, not the form
                // itself.
                if (_currentView == null)
                {
                    IQView v = this.FindForm() as IQView;
                    if (v != null)
                        _currentView = v.CurrentView as IQView;
                }
                return _currentView;
            }
        }

        public void Lock()
        {

        }

        public void Unlock()
        {

        }

        protected override void Dispose(bool disposing)
        {
            // Indicators are cleared before base disposal, and the cached view is dropped
            // afterwards so no reference to it remains.
            if (DateIndicators != null)
            {
                DateIndicators.Clear();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            _currentView = null;
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
