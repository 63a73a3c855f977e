/*
 * Extends a scheduling Gantt chart control with extra behaviour. It configures owner drawing,
 * scaled sizes and three default bar styles in the constructor. It starts drag operations that
 * carry the keys of the top-level data items behind the selected rows, and accepts drops only for
 * types registered in AllowDropTypes. It saves and restores expanded and selected rows through
 * path keys built by GetResourceKey, and it prints the visible time range. Brushes, bar styles and
 * the current view are created lazily and cached in fields. CurrentView only resolves once the
 * control sits on an IQView form, which is why the splitter position is read in OnCreateControl
 * and not in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Windows.Forms;
using PrineNex.Common.Windows.Controls.Utils;
using PrineNex.Common.Windows.Utils;
using PrineNex.Common.Windows.Forms.Printing;
using PrineNex.Common.Gantt.Windows.Forms.Printing;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Views;
using PrineNex.Common.Windows.Controls.Grid;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Configuration;
using PrineNex.Common.Windows.Outlook;
using IResource = PrineNex.Common.Gantt.Data.IResource;

namespace PrineNex.Common.Windows.Controls.Gantt
{
    /// <summary>
    /// Gantt control that adds drag and drop, layout persistence, printing and style defaults on
    /// top of ScheduleChart, and implements IIQControl.
    /// </summary>
    public class IQScheduleChart : ScheduleChart, IIQControl
    {
        /// <summary>
        /// Name of the configuration element of a resource linked to a item that
        /// doesn't belong to the current projcect.
        /// </summary>
        public const string NOT_IN_PROJECT_TAG = "notInProject";

        #region Datenfelder

        /// <summary>
        /// Cached result of the CurrentView lookup; it stays null until a hosting IQView is found,
        /// and Dispose clears it.
        /// </summary>
        private IQView _currentView;

        private System.Drawing.SolidBrush _brushGray;

        private System.Drawing.SolidBrush _brushWhite;

        // Brush for selected rows
        private System.Drawing.SolidBrush _brushSelected;

        /// <summary>
        /// Background brush for cells of not-in-project rows that are not selected.
        /// </summary>
        private System.Drawing.SolidBrush _brushTransparent;

        /// <summary>
        /// Built once by StandardBarStyle and reused by every call to LoadStandardBarStyles.
        /// </summary>
        private List<IQActivityBarStyle> _standardBarStyle;

        /// <summary>
        /// Types that DragEnter accepts; a dragged DragDropList whose ObjectType is not in this
        /// list gets no drop effect.
        /// </summary>
        private List<Type> _allowedDropTypes;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.PrintDialog printDialog;

        #endregion

        #region Conctructors
        /// <summary>
        /// This Constructor is for representing the chart in the controll-
        /// designer.
        /// </summary>
        public IQScheduleChart()
        {
            // Runs first, so the designer defaults (VisibleDuration and the print dialog) are in
            // place before the settings below change the control.
            this.InitializeComponent();

            DragEnter += new DragEventHandler(IQScheduleChart_DragEnter);

            GanttTableOwnerDraw = true;

            // This handler is attached for every configuration and decides the brushes for rows
            // tagged NOT_IN_PROJECT_TAG.
            DrawGanttTableCell += new DrawTableCellEventHandler(IQSchedulaChart_DrawGanttTableCell_1);

            Font = new System.Drawing.Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)0));

            // Sizes are scaled for the screen: with a factor of 1.5 the bar height is round(20 *
            // 1.5) = 30 and the row height is round(24 * 1.5) = 36.
            float scaleFactor = ControlScaling.ScaleFactorHeight;

            // The header height divides by the factor instead, e.g. a time scale height of 60 with
            // factor 1.5 gives 40.
            this.GanttTable.PreferredHeaderHeight = (int)Math.Round(this.TimeScale.PreferredHeight / scaleFactor);
            this.GanttSheet.ActivityBarHeight = (int)Math.Round(20 * scaleFactor);
            this.PreferredRowHeight = (int)Math.Round(24 * scaleFactor);

            this.GanttTable.VerticalTextAlignment = StringAlignment.Center;

            this.UseCompatibleTextRendering = false;

            // Every OutlookAppConfig version except the three listed gets flat styling, extra
            // owner drawing and drag start support.
            if ((OutlookAppConfig.CurrentOutlookVersion != OutlookVersion.Outlook2000)
                  && (OutlookAppConfig.CurrentOutlookVersion != OutlookVersion.Outlook2002)
                  && (OutlookAppConfig.CurrentOutlookVersion != OutlookVersion.Outlook2003))
            {
                this.GridLineStyle = GridLineStyle.None;
                this.SelectionBackColor = OutlookAppConfig.CurrentStyle.GetSelectionColor();
                this.SelectionForeColor = Color.Black;

                // Added after the first cell handler, so both run for each cell in subscription
                // order and this one draws the bottom grid line last.
                DrawGanttTableCell += new DrawTableCellEventHandler(IQSchedulaChart_DrawGanttTableCell);

                TimeScaleOwnerDraw = true;
                DrawTimeScaleRow += new DrawTimeScaleRowEventHandler(IQSchedulaChart_DrawTimeScaleRow);

                // Drag start is only wired here, so for the three excluded versions AllowDrag has
                // no effect.
                GanttTable.MouseMove += new MouseEventHandler(GanttTable_MouseMove);
                GiveFeedback += new GiveFeedbackEventHandler(IQScheduleChart_GiveFeedback);
            }

            // Replaces any bar styles set by the base control with the three defaults.
            this.LoadStandardBarStyles();
        }

        #endregion

        #region overrides

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // Runs after the base has created the control, when FindForm can reach the hosting
            // form that CurrentView needs.
            LoadSplitterPosition();
        }
          
        /// <summary>
        /// Reads the splitter position from the defaults registry key. The value name is the view
        /// type's namespace, the view name and this control's name, followed by
        /// "_SplitterPosition". When no value is stored, the current SplitterPosition is the
        /// fallback, so the position stays unchanged. Without a current view nothing is read.
        /// </summary>
        private void LoadSplitterPosition()
        {
            if (CurrentView == null)
                return;
            Microsoft.Win32.RegistryKey regDefaults = ControlConfiguration.GetRKDefaults();
            string sName = CurrentView.GetType().Namespace + "." + CurrentView.Name + "." + this.Name + "_SplitterPosition";
            object oValue = regDefaults.GetValue(sName, this.SplitterPosition);
            this.SplitterPosition = Convert.ToInt32(oValue);
        }

        #region Loading
        /// <summary>
        /// Loads the Gantt-Chart´s standard barstyles.
        /// </summary>
        public void LoadStandardBarStyles()
        {
            // Clears first so repeated calls never add the default styles twice.
            this.ActivityBarStyles.Clear();
            this.ActivityBarStyles.AddRange(StandardBarStyle.ToArray());
        }
        #endregion

        #endregion

        #region Events

        void IQScheduleChart_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Default cursors are turned off only for a Copy effect, which keeps the custom cursor
            // chosen in DragEnter visible during a copy.
            e.UseDefaultCursors = e.Effect != DragDropEffects.Copy;
        }

        /// <summary>
        /// Starts a drag when the mouse moves over the table with the left button held, dragging is
        /// allowed, and at least one row is selected. Each selected resource is walked up to its
        /// topmost IIQResource ancestor, and that ancestor's data item key is added. For example, a
        /// selected child row of a resource whose primary key is 7 contributes 7. The
        /// StartDragItems subscribers can change the effect before DoDragDrop runs.
        /// </summary>
        void GanttTable_MouseMove(object sender, MouseEventArgs e)
        {
            if (!this.AllowDrag)
            {
                return;
            }
            if (Control.MouseButtons != MouseButtons.Left)
                return;
            if (RowCount == 0)
            {
                return;
            }
            IResource[] selectedResources = this.GetSelectedResources();
            if (selectedResources == null || selectedResources.Length == 0)
            {
                return;
            }
            DragDropList dragSource = new DragDropList();
            foreach (IResource dataresource in selectedResources)
            {
                // Every selected resource must implement IIQResource; any other type makes this
                // cast throw.
                IIQResource resource = (IIQResource)dataresource;
                while (resource.Parent is IIQResource)
                {
                    resource = resource.Parent as IIQResource;
                }
                if (resource.DataItem != null)
                {
                    dragSource.Add(resource.DataItem.PrimaryKeyValue);
                    // ObjectType is overwritten on each add, so it ends up as the type of the last
                    // top-level resource that had a data item.
                    dragSource.ObjectType = resource.GetType();
                }
            }

            // DoDragDrop is still called with None when no data item key was collected.
            DragDropEffects effects = dragSource.Count > 0 ?
                  DragDropEffects.Copy : DragDropEffects.None;

            if (StartDragItems != null)
            {
                IQDataGridViewDragEventArgs dragEventArgs =
                      new IQDataGridViewDragEventArgs(dragSource, effects);
                StartDragItems(dragSource, dragEventArgs);

                // The effect that a subscriber left in the event arguments replaces the computed
                // one.
                effects = dragEventArgs.Effect;
            }

            DoDragDrop(dragSource, effects);
        }
        #endregion

        #region Eigenschaften

        /// <summary>
        /// Created empty on first access; callers add the types that may be dropped here.
        /// </summary>
        public List<Type> AllowDropTypes
        {
            get
            {
                if (_allowedDropTypes == null)
                {
                    _allowedDropTypes = new List<Type>();
                }
                return _allowedDropTypes;
            }
        }

        /// <summary>
        /// Out-of-range values are ignored: with RowCount 10, setting -1 or 10 leaves the current
        /// first visible row unchanged.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new int FirstVisibleRow
        {
            set
            {
                if (value >= 0 && value < RowCount)
                    base.FirstVisibleRow = value;
            }
            get
            {
                return base.FirstVisibleRow;
            }
        }

        /// <summary>
        /// Built once on first access. Normal applies to every "Normal" bar. Overdue adds the
        /// condition ReservationUnit &gt; 1.0 and OverdueMax adds ReservationUnit &gt; 2.0. A unit
        /// of 1.5 therefore matches Normal and Overdue, and a unit of 2.5 matches all three
        /// conditions.
        /// </summary>
        public List<IQActivityBarStyle> StandardBarStyle
        {
            get
            {
                if (_standardBarStyle == null)
                {
                    IQActivityBarStyle normalStyle = new IQActivityBarStyle(ActivityBarStyleType.Reservation);
                    normalStyle.Bar.BorderColor = Color.FromArgb(162, 178, 196);
                    normalStyle.Bar.Color = Color.FromArgb(82, 173, 234);
                    normalStyle.Bar.SecondColor = Color.FromArgb(77, 168, 229);
                    normalStyle.Bar.FillStyle = ActivityBarFillStyle.OutlookStyle;
                    normalStyle.InsideText.Value = "Name";
                    normalStyle.Name = "Normal";
                    normalStyle.StyleFor = "Normal";

                    IQActivityBarStyle overdueStyle = new IQActivityBarStyle(ActivityBarStyleType.Reservation);
                    overdueStyle.Bar.BorderColor = Color.FromArgb(222, 152, 146);
                    overdueStyle.Bar.Color = Color.FromArgb(250, 175, 177);
                    overdueStyle.Bar.SecondColor = Color.FromArgb(245, 171, 172);
                    overdueStyle.Bar.FillStyle = ActivityBarFillStyle.OutlookStyle;
                    overdueStyle.InsideText.SelectionTextColor = Color.White;
                    overdueStyle.InsideText.TextColor = Color.White;
                    overdueStyle.InsideText.Value = "Name";
                    overdueStyle.Name = "Overdue";
                    overdueStyle.StyleFor = "Normal && ( ReservationUnit >  1.0)";

                    IQActivityBarStyle overdueMaxStyle = new IQActivityBarStyle(ActivityBarStyleType.Reservation);
                    overdueMaxStyle.Bar.BorderColor = Color.FromArgb(192, 0, 0);
                    overdueMaxStyle.Bar.Color = Color.FromArgb(196, 102, 102);
                    overdueMaxStyle.Bar.Color = Color.FromArgb(191, 97, 97);
                    overdueMaxStyle.Bar.FillStyle = ActivityBarFillStyle.OutlookStyle;
                    overdueMaxStyle.Bar.SecondColor = Color.FromArgb(150, 0, 0);
                    overdueMaxStyle.InsideText.SelectionTextColor = Color.White;
                    overdueMaxStyle.InsideText.TextColor = Color.White;
                    overdueMaxStyle.InsideText.Value = "Name";
                    overdueMaxStyle.Name = "OverdueMax";
                    overdueMaxStyle.StyleFor = "Normal && ( ReservationUnit >  2.0)";

                    _standardBarStyle = new List<IQActivityBarStyle>();
                    _standardBarStyle.Add(normalStyle);
                    _standardBarStyle.Add(overdueStyle);
                    _standardBarStyle.Add(overdueMaxStyle);
                }

                return _standardBarStyle;
            }
        }

        /// <summary>
        /// Allow drag'n Drop from the controll
        /// </summary>
        [Description("ControlAllowDropDescr"), DefaultValue(false)]
        public bool AllowDrag { get; set; }


        /// <summary>
        /// The brushes in this region are created on first access and then kept for the control's
        /// lifetime.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SolidBrush BrushGray
        {
            get
            {
                if (_brushGray == null)
                {
                    _brushGray = new SolidBrush(SystemColors.GrayText);
                }
                return _brushGray;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SolidBrush BrushWhite
        {
            get
            {
                if (_brushWhite == null)
                {
                    _brushWhite = new SolidBrush(Color.White);
                }
                return _brushWhite;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SolidBrush BrushTransparent
        {
            get
            {
                if (_brushTransparent == null)
                {
                    _brushTransparent = new SolidBrush(Color.Transparent);
                }
                return _brushTransparent;
            }
        }

        /// <summary>
        /// Takes SelectionBackColor at its first access, so later changes to SelectionBackColor do
        /// not reach this cached brush.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SolidBrush BrushSelected
        {
            get
            {
                if (_brushSelected == null)
                {
                    _brushSelected = new SolidBrush(base.SelectionBackColor);
                }
                return _brushSelected;
            }
        }


        #endregion

        #region Delegates & Events
        /// <summary>
        /// Signature of StartDragItems; the sender is the DragDropList being dragged, and
        /// args.Effect can be changed to alter the drag effect.
        /// </summary>
        public delegate void StartDragItemsHandler(object sender, IQDataGridViewDragEventArgs args);
        public event StartDragItemsHandler StartDragItems;
        #endregion

        #region override
        /// <summary>
        /// The effect starts as None and becomes Copy only when the data holds a non-empty
        /// DragDropList whose ObjectType is in AllowDropTypes. In that case a 32x32 cursor for that
        /// type is also shown.
        /// </summary>
        void IQScheduleChart_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            if (e.Data.GetDataPresent(typeof(DragDropList)))
            {
                DragDropList dragDropList = e.Data.GetData(typeof(DragDropList)) as DragDropList;
                if (dragDropList != null && AllowDropTypes.Contains(dragDropList.ObjectType))
                {
                    if (dragDropList.Count > 0)
                    {
                        e.Effect = DragDropEffects.Copy;
                        Cursor.Current = CursorUtils.CreateCursor(dragDropList.ObjectType, null, new Size(32, 32));
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Adds a DateIndicator with a single color (I.E. to for normal vertical lines).
        /// </summary>
        public void AddDateIndicator(Color color, DashStyle dashStyle, float width)
        {
            // Passes a null gradient color, which gives an indicator with a single color.
            this.AddDateIndicator(color, null, dashStyle, width);
        }

        /// <summary>
        /// Replaces the date indicators with one indicator of the given color, gradient color, dash style and width.
        /// </summary>
        public void AddDateIndicator(Color color, Color? gradientColor, DashStyle dashStyle, float width)
        {
            // Clearing before adding means that after this call exactly one date indicator exists.
            IQCurrentDateIndicator dateIndicator = new IQCurrentDateIndicator();
            dateIndicator.Color = color;
            dateIndicator.GradientColor = gradientColor;
            dateIndicator.DashStyle = dashStyle;
            dateIndicator.Width = width;
            this.DateIndicators.Clear();
            this.DateIndicators.Add(dateIndicator);
        }


        /// <summary>
        /// Does nothing when no bar style has the given name. Otherwise the bar's first color is a
        /// lighter version of the color, and the second color and the border use the color
        /// unchanged.
        /// </summary>
        public void ApplyActivityBarColor(string activityBarName, Color color)
        {
            ActivityBarStyle barStyle = this.ActivityBarStyles[activityBarName];
            if (barStyle != null)
            {
                Color colorFirst = CalculateBrightCustomColor(color);

                barStyle.Bar.Color = colorFirst;
                barStyle.Bar.SecondColor = color;
                barStyle.Bar.BorderColor = color;
            }
        }

        /// <summary>
        /// Calculates a custom color which is a little lighter than the color submitted.
        /// </summary>
        private Color CalculateBrightCustomColor(Color _color)
        {
            // Because of BrightnessOffset, which is calculated in the
            // Bar class, it makes no sense to enlight 3 basic colors.
            // Therefore those colors are treated special.
            int R = _color.R;
            // Saturated primary and secondary colors get fixed pale replacements: any red value of
            // 230 or more with zero green and blue, such as (240,0,0), returns (255,135,135).
            int G = _color.G;
            int B = _color.B;
            if (R >= 230 && G == 0 && B == 0)
            {
                return Color.FromArgb(255, 135, 135);
            }
            else if (R == 0 && G >= 230 && B == 0)
            {
                return Color.FromArgb(135, 255, 135);
            }
            else if (R == 0 && G == 0 && B >= 230)
            {
                return Color.FromArgb(135, 135, 255);
            }
            else if (R >= 230 && B >= 230 && G == 0) // Magenta
            {
                return Color.FromArgb(255, 190, 255);
            }
            else if (G >= 230 && B >= 230 && R == 0) //Cyan
            {
                return Color.FromArgb(190, 255, 255);
            }
            else if (R >= 230 && G >= 230 && B == 0) // Yello
            {
                return Color.FromArgb(255, 255, 190);
            }

            // Zero channels are raised to 100 before the increase, so they come out visibly above
            // black.
            if (R == 0)
            {
                R = 100;
            }
            if (G == 0)
            {
                G = 100;
            }
            if (B == 0)
            {
                B = 100;
            }

            // Each channel grows by 2 percent of itself, rounded: (200,50,0) becomes (204,51,102)
            // after the zero blue is first raised to 100.
            double usedOffset = 2;

            R = R + (int)Math.Round(R / 100d * usedOffset);
            G = G + (int)Math.Round(G / 100d * usedOffset);
            B = B + (int)Math.Round(B / 100d * usedOffset);

            // Values above 255 are clamped, e.g. 255 + 5 = 260 becomes 255.
            if (R > 255)
            {
                R = 255;
            }
            else if (R == 0)
            {
                R = 35;
            }

            if (G > 255)
            {
                G = 255;
            }
            else if (G == 0)
            {
                G = 35;
            }

            if (B > 255)
            {
                B = 255;
            }
            else if (B == 0)
            {
                B = 35;
            }

            return Color.FromArgb(R, G, B);
        }

        /// <summary>
        /// Collapses all rows of the chart.
        /// </summary>
        public void CollapseAll()
        {
            // RowCount is read on each pass, so a change in row count while collapsing is seen by
            // the loop.
            for (int i = 0; i < this.RowCount; i++)
            {
                CollapseRow(i);
            }
        }

        #region GanttSheet Draw events

        public virtual void IQSchedulaChart_DrawGanttTableCell(object sender, DrawTableCellEventArgs e)
        {
            // Draws a one-pixel line in the grid line color along the bottom edge of the cell, at
            // Y + Height - 1, across the full cell width.
            Color outlineColor = OutlookAppConfig.CurrentStyle.GetGridLineColor();

            e.Graphics.DrawLine(new Pen(outlineColor), new Point(e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 1), new Point(e.Bounds.X + e.Bounds.Width, e.Bounds.Y + e.Bounds.Height - 1));
        }


        /// <summary>
        /// Handles the custom drawing of the table cells.
        /// </summary>
        /// <param name="sender">The ScheduleChart which raises the event.</param>
        /// <param name="e">Holds the graphics object and the tree table cell infos.</param>
        private void IQSchedulaChart_DrawGanttTableCell_1(object sender, DrawTableCellEventArgs e)
        {
            // Any exception while drawing a cell is swallowed, so painting continues with the
            // other cells.
            try
            {
                // Rows that are not resources are drawn with the default cell drawing.
                IResource resource = e.TreeTable.GetValueAt(e.Row) as IResource;
                if (resource == null)
                {
                    e.DrawCell();
                    return;
                }

                bool isSelected = this.IsSelected(e.Row);

                // Only child rows tagged NOT_IN_PROJECT_TAG get special brushes: white text on the
                // selection brush when selected, gray text on a transparent background otherwise.
                // Top-level rows with the tag have no parent and are drawn normally.
                if (resource.Parent != null && resource.Info == NOT_IN_PROJECT_TAG)
                {
                    if (isSelected)
                    {
                        e.DrawCell(e.Bounds, BrushSelected, BrushWhite, e.Font);
                    }
                    else
                    {
                        e.DrawCell(e.Bounds, BrushTransparent, BrushGray, e.Font);
                    }
                }
                else
                {
                    e.DrawCell();
                }
            }
            catch { }
        }

        private void IQSchedulaChart_DrawTimeScaleRow(object sender, DrawTimeScaleRowEventArgs e)
        {
            try
            {
                Color topColor = OutlookAppConfig.CurrentStyle.GetHeaderGradientTopColor();
                Color bottomColor = OutlookAppConfig.CurrentStyle.GetHeaderGradientBottomColor();
                Color borderColor = OutlookAppConfig.CurrentStyle.GetFlatBorderColor();

                // Fills the row with a vertical gradient from the header top color to the bottom
                // color; if anything fails, the catch falls back to default row drawing.
                Brush backBrush = new System.Drawing.Drawing2D.LinearGradientBrush(e.Bounds, topColor, bottomColor, System.Drawing.Drawing2D.LinearGradientMode.Vertical);

                e.DrawRow(backBrush, new SolidBrush(e.Row.TextColor), e.Row.TextFont, new Pen(borderColor));
            }
            catch
            {
                e.DrawRow();
            }
        }

        #endregion

        /// <summary>
        /// Prints the gantt chart
        /// </summary>
        public void Print(string owner, DateTime start, DateTime end)
        {
            // The printed range is the chart's visible time range; start and end only appear in
            // the subtitle text. Errors are shown in a message box and are not thrown to the
            // caller.
            try
            {
                GanttPrintDocument printDocument = new GanttPrintDocument(this);
                string title = IQResourceManager.StringResources.GetString("RESOURCE_OVERVIEW");
                printDocument.PrintAllTimeRange = false;
                printDocument.FirstDate = FirstVisibleTime;
                printDocument.LastDate = LastVisibleTime;
                printDocument.PagesPerBand = 1;
                // Prints four table columns on landscape pages, one page per band, without
                // printing to a file.
                printDocument.TableColumnCount = 4;
                printDocument.DocumentName = title;
                printDocument.DefaultPageSettings.Landscape = true;
                printDocument.PrinterSettings.PrintToFile = false;
                IQPrintDialog dialog = new IQPrintDialog(title);
                dialog.Print(printDocument, title, title + " " + start.ToShortDateString()
                              + " - " + end.ToShortDateString(), "", owner);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, IQResourceManager.StringResources.GetString("GARRATO_APP_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #region Layout Save/Load

        /// <summary>
        /// Loads the layout to understand which rows are expanded and which are not.
        /// </summary>
        /// <returns>layout</returns>
        public IQGanttChartLayout GetLayout()
        {
            // Records only rows that are expanded or selected, each with the value true. A key
            // that is missing therefore means collapsed or unselected, and a repeated key is
            // stored once.
            IQGanttChartLayout layout = new IQGanttChartLayout();
            layout.FirstVisibleRow = FirstVisibleRow;
            layout.ExpandedRows = new Dictionary<string, bool>();

            for (int row = 0; row < this.RowCount; row++)
            {
                IIQResource resource = this.GetResourceAt(row) as IIQResource;
                if (resource != null)
                {
                    bool expanded = IsExpanded(resource);
                    if (expanded)
                    {
                        string key = this.GetResourceKey(resource);

                        if (!layout.ExpandedRows.ContainsKey(key))
                        {
                            layout.ExpandedRows.Add(key, expanded);
                        }
                    }
                }
            }

            layout.SelectedRows = new Dictionary<string, bool>();

            for (int row = 0; row < this.RowCount; row++)
            {
                IIQResource resource = this.GetResourceAt(row) as IIQResource;
                if (resource != null)
                {
                    bool selected = IsSelected(row);
                    if (selected)
                    {
                        string key = this.GetResourceKey(resource);

                        if (!layout.SelectedRows.ContainsKey(key))
                        {
                            layout.SelectedRows.Add(key, selected);
                        }
                    }
                }
            }

            return layout;
        }

        /// <summary>
        /// Builds a path key from the root down, separated by "|". Each level uses its data item's
        /// primary key, or ID when it has no data item. For example, a child with ID "A" under a
        /// parent whose key is 7 gives "7|A", and the top-level parent alone gives "7".
        /// </summary>
        private string GetResourceKey(IIQResource resource)
        {
            string key = string.Empty;
            string pipe = string.Empty;
            if (resource.Parent is IIQResource)
            {
                key = GetResourceKey(resource.Parent as IIQResource);
                pipe = "|";
            }

            string id = resource.DataItem != null ? resource.DataItem.PrimaryKeyValue.ToString() : resource.ID;

            return key + pipe + id;
        }


        /// <summary>
        /// Loads the layout from the persistent storage.
        /// </summary>
        public void LoadLayout(IQGanttChartLayout layout)
        {
            // Clears the selection first, so only rows whose keys are in the layout end up
            // selected.
            this.ClearSelection();

            if (this.RowCount > layout.FirstVisibleRow)
            {
                this.FirstVisibleRow = layout.FirstVisibleRow;
            }

            // The loop bound is read on each pass, so a change to RowCount from expanding or
            // collapsing is seen by later iterations.
            for (int row = 0; row < this.RowCount; row++)
            {
                IIQResource resource = this.GetResourceAt(row) as IIQResource;
                if (resource != null)
                {
                    string key = this.GetResourceKey(resource);
                    bool expanded = false;
                    
                    // Only the presence of the key matters: a found key expands the row whatever
                    // its stored value, and every other row is collapsed.
                    if (layout.ExpandedRows.TryGetValue(key, out expanded))
                    {
                        this.ExpandRow(row);
                    }
                    else
                    {
                        this.CollapseRow(row);
                    }

                    bool selected = false;
                    if (layout.SelectedRows.TryGetValue(key, out selected))
                    {
                        // Rows whose keys are not in SelectedRows stay unselected after the
                        // ClearSelection above.
                        this.SetSelected(row, selected);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Asks the hosting form for its CurrentView when that form is an IQView. While no view is
        /// found the lookup is retried on every read; once found, the result is cached.
        /// </summary>
        [Browsable(false)]
        [Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                if (_currentView == null)
                {
                    IQView view = this.FindForm() as IQView;
                    if (view != null)
                    {
                        _currentView = view.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        #region IIQControl Member

        /// <summary>
        /// Sperrt die Steuerelemente.
        /// </summary>
        public void Lock()
        {
        }

        /// <summary>
        /// Hebt die Sperrung der Steuerelemte auf.
        /// </summary>
        public void Unlock()
        {
        }

        #endregion

        #region IDisposable Member
        /// <summary>
        /// Clears the date indicators and disposes the designer components and the base control. It
        /// then drops the cached view and disposes and detaches both context menus.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.DateIndicators.Clear();

            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);

            this._currentView = null;

            if (this.ContextMenu != null)
            {
                this.ContextMenu.Dispose();
            }
            this.ContextMenu = null;
            if (this.ContextMenuStrip != null && !ContextMenuStrip.IsDisposed)
            {
                this.ContextMenuStrip.Dispose();
            }
            this.ContextMenuStrip = null;
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Designer setup. The visible duration "5.15:00:00" parses as 5 days and 15 hours.
        /// </summary>
        private void InitializeComponent()
        {
            this.printDialog = new System.Windows.Forms.PrintDialog();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // printDialog
            // 
            this.printDialog.PrintToFile = true;
            this.printDialog.ShowHelp = true;
            this.printDialog.UseEXDialog = true;
            // 
            // IQScheduleChart
            // 
            this.VisibleDuration = System.TimeSpan.Parse("5.15:00:00");
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
