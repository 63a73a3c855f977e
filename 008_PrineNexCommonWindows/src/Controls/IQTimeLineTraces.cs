using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Printing;
using PrineNex.Common.Helpers;
using PrineNex.Common.Windows.Views;
using PrineNex.Common.Windows.Controls.GdiLib;
using System.Timers;
namespace PrineNex.Common.Windows.Controls
{
    /// <summary>Basic flow to use this control for rendering a timeline 
    ///          <para>1. Add a list of tracess of changes to the Traces collection.</para>
    ///          <para>2. Declare all other members for the layout, as fonts, colors, margins, borders, paddings (...)</para>
    ///          <para>3. Or do not use any additional layout for gfx, the control has already some defaults</para> 
    ///          <para>4. Add relations to the relations collection, if you already know some of the business objects of the changes</para>
    ///          <para>5. Use OnEntryActionClicked event if you want to create interaction with the user !!! </para>
    /// </summary>
    public class IQTimeLineTraces : UserControl, IIQControl
    {
        #region Delegates
        public delegate void EntryAction(RectangleActionArea trace);

        public event EntryAction OnEntryActionClicked;
        #endregion
        #region Animation

        private System.Timers.Timer animationTimer;
        #endregion

        #region Margins, paddings and borders
        /// <summary>The margin between client area and this control</summary>
        public Padding MarginMain;//The margin between one scene and the control
        /// <summary>Padding between a trace entry and the margin left or right</summary>
        public Padding MarginEntry;//between entrys
        /// <summary>Padding between the user image, the username text on one side and the action text on the other side</summary>
        public Padding MarginActionText;//padding between action and the texts left and right
        /// <summary>Padding between the delete remove button and the items left and right</summary>
        public Padding MarginCloseButton;//padding between the remove button and the other texts left and right
        /// <summary>Padding between the horizonatal line and left or right margin of a day</summary>
        public Padding MarginHorizontalLine;
        /// <summary>Padding betweent the quicktip text border and the quicktip text</summary>
        public Padding MarginQuickTipText;

        #endregion

        #region Private members
        private GraphicsWrapper gw;
        /// <summary>Rectangle of the client area inside the margins</summary>
        private RectangleF clientRect;
        /// <summary>Current left border of the control, where new stuff is drawn</summary>
        private float cX;
        /// <summary>Current top border of the control, where new stuff is drawn</summary>
        private float cY;
        /// <summary>Current width in pixels, where new stuff is drawn</summary>
        private float cWidth;
        /// <summary>Current height in pixels, where new stuff is drawn</summary>
        private float cHeight;

        SizeF infoSize;

        /// <summary>The rectangles of clickable entry criteria</summary>
        private List<RectangleActionArea> entrieButtons;

        private List<ShortenedEntry> shortenedEntries;
        private ShortenedEntry HoveredShortEntry;
        /// <summary>The clickable area that is currently under the mouse</summary>
        private RectangleActionArea HoveredAction;
        /// <summary>List of current printet timeline messages</summary>
        private List<TimelineMessage> Messages = new List<TimelineMessage>();
        /// <summary>Mouse position inside the control</summary>
        private Point mousePositionInControl;
        /// <summary>The height in pixels of a day description, to calculate the topBorder of the project footer</summary>
        private int headerDayHeight;

        private DateTime dateToday;

        private DateTime dateYesterday;

        private DateTime dateDayBeforeYesterday;

        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Public members
        /// <summary>The main list of business objecst to render</summary> 
        virtual public List<TraceJs> Traces { get { return _traces; } }
        private List<TraceJs> _traces = new List<TraceJs>();

        /// <summary>The list of business objects proof from the server</summary> 
        virtual public List<BusinessObjectRelation> Relations { get { return _relations; } }
        private List<BusinessObjectRelation> _relations = new List<BusinessObjectRelation>();

        #region Layout and fonts (public)
        /// <summary>The font for indicating the day</summary>
        public Font FontDay { get; set; }
        /// <summary>The font for the project name</summary>
        public Font FontProject { get; set; }
        /// <summary>The font for entries</summary>
        public Font FontEntry { get; set; }
        public FontStyle FontStyleButtonHover { get; set; }
        /// <summary>The color of the font by default</summary>
        public Brush BrushFont { get; set; }
        /// <summary>The color of the delete button</summary>
        public Brush BrushClose { get; set; }
        /// <summary>The color of the business object name in the entry action</summary>
        public Brush BrushBusinessObject { get; set; }
        /// <summary>The color of the changed value in the entry action</summary>
        public Brush BrushValueChanged { get; set; }
        /// <summary>The color of the user name</summary>
        public Brush BrushUsername { get; set; }
        /// <summary>Start gradient color of the quicktip window</summary>
        public Color QuicktipBackgroundStart { get; set; }
        /// <summary>End gradient color of the quicktip window</summary>
        public Color QuicktipBackgroundEnd { get; set; }
        /// <summary>Font Brush of the quicktip text</summary>
        public Brush QuicktipFontBrush { get; set; }

        /// <summary>The pen of an horizontal line under the project description</summary>
        public Pen PenLines { get; set; }
        /// <summary>The pen whose brush fills the background of a message panel</summary>
        public Pen PenMessage { get; set; }
        /// <summary>Margin in pixels between 
        ///          <para> - the bottom of the horizontal line of a project</para> 
        ///          <para> - the bottom of the entries of the project</para>
        /// </summary>
        public float MarginProjectnameEntries { get; set; }
        /// <summary>Text of the button under the timeline, for sample ( More Entries )</summary>
        public string BottomButtonText { get; set; }
        /// <summary>The string format, for sample HH:mm for achiving colon</summary>
        public string TimeFormatString { get; set; }
        /// <summary>The format of the date for sample  dd.MM.yyy</summary>
        public string DateFormatString { get; set; }
        /// <summary>This text should be the localized of Today, because checks the date against DateTime.Today</summary>
        public string TodayLocalized { get; set; }

        public string YesterdayLocalized { get; set; }

        public string DayBeforeYesterdayLocalized { get; set; }

        public string TimeLineLocalized { get; set; }

        public string PrintUserName { get; set; }

        public string PrintPageIndicatorLocalized { get; set; }

        #endregion

        #region Features (public)

        /// <summary>The text of a timeline info message, nothing is displayes if it is empty</summary>
        public string InfoMessage { get; set; }

        /// <summary>The brushing style of thge info message, nothing is displayes if it is empty</summary>
        public Brush InfoMessageBrush { get; set; }

        /// <summary>The bottom button shows tehre are more traces and allows for sample 
        /// loading additonal entries for the case that not all traces were fetched</summary>
        public bool BottomButtonHoverEnabled { get; set; }

        /// <summary>The size of the tip window popping up when the mouse hovers over an entry, the window autmatically adjusts the material inside by wordwrappping </summary>
        public SizeF QuickTipSize { get; set; }

        #endregion

        #endregion

        /// <summary>The current rectangle used by new gfx and it is reduced by margin, padding and borders</summary>
        private RectangleF cRect { get { return new RectangleF(cX, cY, cWidth, cHeight); } }

        /// <summary>Maximum rectangle of 100.000 x 100.000 pixels, used for measuring</summary>
        private RectangleF MaxRectangle = new RectangleF(0, 0, 100000, 100000);


        /// <summary>
        /// The setup of fonts, brushes and margins is done in OnLoad, not here. Values set before
        /// the control is loaded are overwritten.
        /// </summary>
        public IQTimeLineTraces()
        {
            InitializeComponent();
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            FontDay = new Font("Arial", 13);
            FontEntry = new Font("Arial", 9);
            FontProject = new Font("Arial", 12, FontStyle.Bold);
            FontStyleButtonHover = FontStyle.Underline;

            DateFormatString = "dd.MM.yyy";
            // "HH" is the 24-hour clock, so afternoon times differ from morning times.
            TimeFormatString = "HH:mm";

            BrushFont = Brushes.Black;
            BrushBusinessObject = Brushes.BlueViolet;
            BrushValueChanged = Brushes.Brown;

            PenLines = new Pen(Color.Gray, 1);

            BrushClose = Brushes.RosyBrown;
            BrushUsername = Brushes.Turquoise;
            PenMessage = new Pen(Color.AliceBlue, 1);

            MarginMain.Left = 8;
            MarginMain.Right = 8;

            MarginEntry.Left = 14;
            MarginEntry.Right = 14;
            MarginEntry.Top = 1;

            MarginHorizontalLine.Left = 10;
            MarginHorizontalLine.Right = 10;

            MarginProjectnameEntries = 3;

            MarginActionText.Left = 8;
            MarginActionText.Right = 8;

            MarginCloseButton.Left = 5;
            MarginCloseButton.Right = 5;

            MarginQuickTipText.All = 10;

            // The placeholder name for a missing user is empty by default.
            ResourceDeletedText = "";

            QuickTipSize = new SizeF(300, 200);

            entrieButtons = new List<RectangleActionArea>();
            shortenedEntries = new List<ShortenedEntry>();
            // The dates for today, yesterday and the day before are taken once here and used for
            // all later day headers.
            dateToday = DateTime.Now.Date;
            dateYesterday = DateTime.Now.Date.AddDays(-1);
            dateDayBeforeYesterday = DateTime.Now.Date.AddDays(-2);

            clientRect = cRect;
            // LineHeight sets the size of the user and project images and the row height, 32 px by
            // default.
            LineHeight = 32;
            //Create some demo data so the control shows something in the designer
            if (this.DesignMode)
            {
                // Demo data is added only in the designer, so the control is not empty there.
                Traces.Add(NewTrace1());
                Traces.Add(NewTrace1());
                Traces.Add(NewTrace2());
                Traces.Add(NewTrace2());
                Relations.Add(NewRelation1());
                Relations.Add(NewRelation2());
            }
            animationTimer = new System.Timers.Timer();
            // The timer gets an interval but is stopped right away, and no handler is attached
            // here.
            animationTimer.Interval = 300;
            animationTimer.Stop();

            // EllipsisCharacter with NoWrap makes text that is too long end in "..." on one line.
            // MeasureTrailingSpaces keeps the width of trailing spaces, which the text segments
            // use to join words.
            defaultStringFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
            defaultStringFormat.Trimming = StringTrimming.EllipsisCharacter;
            defaultStringFormat.LineAlignment = StringAlignment.Center;
            // Sets Trimming a second time with the same value as above.
            defaultStringFormat.Trimming = StringTrimming.EllipsisCharacter;
            defaultStringFormat.FormatFlags = StringFormatFlags.NoWrap;
            defaultStringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // A new wrapper is made for each paint, because the Graphics object is valid only
            // during this event.
            gw = new GraphicsWrapper(e.Graphics, false);
            gw.SetDefaultStringFormat(defaultStringFormat);

            cX = MarginMain.Left;
            cY = MarginMain.Top;

            // The height uses only the top margin. It is the visible height, not the content
            // height.
            cWidth = this.ClientRectangle.Width - MarginMain.Right - MarginMain.Left;
            cHeight = this.ClientRectangle.Height - cY;

            // The hit lists are rebuilt on every paint, so mouse hit tests always use the
            // rectangles of the last paint. A hover state that changes the layout only takes
            // effect after the next Refresh.
            entrieButtons.Clear();
            shortenedEntries.Clear();
            Render(e);
            base.OnPaint(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.Invalidate();
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            this.Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Converts the mouse point into the coordinates used when painting. Render shifts
            // drawing by AutoScrollPosition, which is negative when scrolled, and then by the info
            // panel height, so both are undone here. For example, scrolled 120 px down
            // (AutoScrollPosition.Y = -120), mouse at Y 50 and an info panel 40 px high gives 50 +
            // 120 - 40 = 130.
            Point posScrolled = new Point(e.X - this.AutoScrollPosition.X, (e.Y - this.AutoScrollPosition.Y) - (int)infoSize.Height);

            this.mousePositionInControl = posScrolled;

            RectangleActionArea btn = GetButtonFromPoint(posScrolled);
            if (btn != null)
            {
                // The hover state and cursor change when the pointer is over a clickable area.
                // Refresh repaints at once so the hover font shows.
                this.Cursor = Cursors.Hand;
                this.HoveredAction = btn;
                this.Refresh();
            }
            else
            {
                this.Cursor = Cursors.Default;
                if (HoveredAction != null)
                {
                    HoveredAction = null;
                    this.Refresh();
                }
            }

            ShortenedEntry sEntry = GetShortenedEntry(posScrolled);
            if (sEntry != null)
            {
                // The tip only repaints when the hovered entry changes, so small moves inside one
                // entry cause no repaint.
                if (sEntry != this.HoveredShortEntry)
                {
                    this.HoveredShortEntry = sEntry;
                    this.Refresh();
                }
            }
            else
            {
                if (HoveredShortEntry != null)
                {
                    this.HoveredShortEntry = null;
                    this.Refresh();
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Must match the conversion in OnMouseMove, or a click would hit a different rectangle
            // than the one shown as hovered.
            Point posScrolled = new Point(e.X - this.AutoScrollPosition.X, (e.Y - this.AutoScrollPosition.Y) - (int)infoSize.ToSize().Height);

            RectangleActionArea trace = GetButtonFromPoint(posScrolled);
            if (trace != null)
            {
                InvokeOnEntryActionClicked(trace);
            }
            else
            {
                // A click outside every clickable area still raises the event with the Nothing
                // action, so handlers get one call for every click.
                trace = new RectangleActionArea(RectangleButtonAction.Nothing);
                InvokeOnEntryActionClicked(trace);
            }
        }

        private void InvokeOnEntryActionClicked(RectangleActionArea trace)
        {
            if (OnEntryActionClicked != null)
            {
                OnEntryActionClicked.Invoke(trace);
            }
        }

        private RectangleActionArea GetButtonFromPoint(Point pos)
        {
            foreach (RectangleActionArea eb in this.entrieButtons)
            {
                if (eb.Rectangle.Contains(pos))
                {
                    return eb;
                }
            }
            return null;
        }

        private ShortenedEntry GetShortenedEntry(Point pos)
        {
            foreach (ShortenedEntry se in this.shortenedEntries)
            {
                if (se.Rectangle.Contains(pos))
                {
                    return se;
                }
            }
            return null;
        }

        protected void Render(EventArgs e)
        {
            // The ticks taken here are used only for the timing line written at the end.
            var timespanstart = DateTime.Now.Ticks;

            Guid ProjectChange = Guid.Empty;
            LeftRightAlignment orientation = LeftRightAlignment.Left;
            // A zero date never equals a trace date, so the first trace always starts with a day
            // header.
            DateTime cTime = new DateTime(0);
            float topProjectHeaderY = 0;
            float bottomProjectHeaderY = 0;
            bool firstProject = true;

            headerDayHeight = FontDay.Height;

            gw.g.Clear(Color.White);

            PrintPageEventArgs pea = null;
            bool IsPrint = false;

            if (e as PrintPageEventArgs != null)
            {
                pea = (e as PrintPageEventArgs);
                IsPrint = true;
            }

            bool DayHeaderJustPrinted = false;
            //init the graph wwrapper
            if (e as PaintEventArgs != null)
            {
                // Screen painting shifts by the scroll offset. Printing instead shifts up by the
                // height a page shows above its footer for each page already printed, so each page
                // shows the next slice of the same layout.
                gw.g.TranslateTransform(this.AutoScrollPosition.X, this.AutoScrollPosition.Y);
            }
            else if (pea != null)
            {
                gw.g.TranslateTransform(0, -PrintPageHeight(pea) * CurrentPrintPage);
            }

            //Timeline info message
            this.infoSize = DrawInfoMessage();
            // The info panel is drawn before this shift, so everything after it starts below the
            // panel. The mouse handlers subtract the same height.
            gw.g.TranslateTransform(0, this.infoSize.Height);

            if (IsPrint)
            {
                DrawPrintHeader();
            }
            foreach (TraceJs trc in Traces)
            {
                // A day header appears whenever the date differs from the previous trace. Grouping
                // by day and project therefore only works if Traces is already sorted by time. If
                // it is not, the same day or project can appear several times.
                if (cTime.Date != trc.ActionDateTime.Date)
                {
                    this.DrawDayHeader(trc);
                    cTime = trc.ActionDateTime;
                    // The project is reset on a new day, so the first project of each day always
                    // gets its own header, even if it matches the last project of the previous
                    // day.
                    ProjectChange = Guid.Empty;
                    DayHeaderJustPrinted = true;
                }
                if (ProjectChange != trc.ProjectId)
                {
                    // The previous project's footer must be drawn before the new header. The
                    // footer uses cY, which still marks the end of the previous project's entries.
                    // Orientation flips only between project groups, so groups alternate left and
                    // right.
                    if (!firstProject)
                    {
                        this.DrawProjectFooter(topProjectHeaderY, bottomProjectHeaderY, orientation, DayHeaderJustPrinted);
                        FlipOrientation(ref orientation);
                    }
                    // The top and bottom of the header are stored for the later footer, which
                    // draws the vertical line and the circle at these heights.
                    topProjectHeaderY = cY;

                    this.DrawProjectHeader(trc, orientation);
                    bottomProjectHeaderY = cY;

                    cY += this.MarginProjectnameEntries;

                    ProjectChange = trc.ProjectId;
                }
                gw.Font = FontEntry;

                this.DrawEntry(trc, orientation);
                // FontDay is set again after each entry because the text helpers leave gw.Font set
                // to FontEntry.
                gw.Font = FontDay;

                firstProject = false;
                DayHeaderJustPrinted = false;
            }

            if (IsPrint && pea != null)
            {
                // cY is in unshifted layout coordinates, so it is compared with the total height
                // of the pages printed so far. Example: with a page height of 1000 on page index
                // 1, more pages follow only if cY exceeds 2000.
                if (cY > (CurrentPrintPage + 1) * PrintPageHeight(pea))
                {
                    pea.HasMorePages = true;
                }
            }

            // With no traces no header was ever drawn, so there is no footer to close.
            if (Traces.Count > 0)
            {
                this.DrawProjectFooter(topProjectHeaderY, bottomProjectHeaderY, orientation, false);
            }

            this.DrawMessage();

            if (Traces.Count > 0 && !IsPrint)
            {
                this.DrawBottomButton();
            }
            if (!IsPrint)
            {
                this.DrawQuickTip();
            }

            // Adds 10 px of space at the bottom of the content.
            cY += 10;
            if (!IsPrint)
            {
                // The scroll range follows the drawn content height, which includes the extra 10
                // px, so the last entry can be scrolled fully into view.
                this.AutoScrollMinSize = new Size(0, (int)cY);
            }

            if (IsPrint)
            {
                DrawPrintFooter(pea);
            }

            var a = new TimeSpan(DateTime.Now.Ticks - timespanstart);
            System.Diagnostics.Debug.WriteLine("Full call to OnPaint took " + a.TotalSeconds);
        }

        StringFormat defaultStringFormat;

        /// <summary>Will draw a footer at the bottom of the page with user, date and page information</summary>
        private void DrawPrintFooter(PrintPageEventArgs pea)
        {
            var StoreFont = gw.Font;
            gw.Font = FontEntry;
            var pageArea = PrintableArea(pea);


            Padding footerPadding = new Padding(5);
            footerPadding.Top = 10;
            footerPadding.Bottom = 20;


            int footerHeight = 3 * gw.Font.Height + footerPadding.Top + footerPadding.Bottom;

            // Places the footer at the bottom of the current page in shifted layout coordinates,
            // because Render has moved the graphics up by the height of a page above its footer
            // for each page before. Example: printable height 1100 and a font height of 9 give a
            // footer height of 3*9+10+20 = 57 and a page height of 1100 - 57 + 10 = 1053, so on
            // page index 1 the top is 2106, where the next page goes on.
            float footerTopY = PrintPageHeight(pea) * (CurrentPrintPage + 1);
            float footerLeftX = pageArea.X + footerPadding.Left;
            float footerWidth = pageArea.Width;

            RectangleF footerRect = new RectangleF(footerLeftX, footerTopY, footerWidth, footerHeight);

            String date = System.DateTime.Now.ToString(this.DateFormatString);
            String time = System.DateTime.Now.ToString(this.TimeFormatString);
            String pageIndictor = string.Format(this.PrintPageIndicatorLocalized, CurrentPrintPage + 1);


            // The white fill hides any timeline content that runs into the footer area before the
            // footer text is drawn.
            gw.g.FillRectangle(Brushes.White, Rectangle.Round(footerRect));

            footerRect.Y += footerPadding.Top;
            // The left padding is added to X again here, although footerLeftX already includes it.
            // The text block is centered anyway, because TopCenter alignment is used.
            footerRect.X += footerPadding.Left + footerPadding.Right;

            footerRect.Width -= footerPadding.Left + footerPadding.Right;
            gw.DrawText(PrintUserName, footerRect, ContentAlignment.TopCenter);

            footerRect.Y += gw.Font.Height;
            gw.DrawText(date + ", " + time, footerRect, ContentAlignment.TopCenter);

            footerRect.Y += gw.Font.Height;
            gw.DrawText(pageIndictor, footerRect, ContentAlignment.TopCenter);

            gw.Font = StoreFont;
        }


        private void DrawPrintHeader()
        {
            // Only the height of the drawn title is used, to move the layout cursor below it.
            float height = this.gw.DrawText(this.TimeLineLocalized, this.cRect, ContentAlignment.TopCenter).Height;
            cY += height + MarginMain.Top;
        }

        static private DateTime ConvertTimeStampToLocalTime(long timestamp)
        {
            return new DateTime(timestamp).ToLocalTime();
        }

        void DrawQuickTip()
        {
            if (HoveredShortEntry == null)
                return;


            // The tip never gets smaller than 200 x 100 px, even for very short text.
            SizeF minimumwindowSize = new SizeF(200, 100);

            RectangleF window = new RectangleF(this.mousePositionInControl, new SizeF(QuickTipSize.Width, QuickTipSize.Height));

            //aling window below and right to the mouseposition
            window.X += 10;
            window.Y += 20;

            gw.SaveStyle();

            gw.Font = this.FontEntry;

            // QuickTipSize is only the largest area for measuring. The window is then shrunk or
            // grown to the measured text plus the padding.
            RectangleF textSize = gw.MeasureText(HoveredShortEntry.FullText, window, ContentAlignment.TopLeft);


            // adjust window rectangle
            window.Width = textSize.Width + MarginQuickTipText.Left + MarginQuickTipText.Right;
            window.Height = textSize.Height + MarginQuickTipText.Top + MarginQuickTipText.Bottom;

            if (window.Width < minimumwindowSize.Width) { window.Width = minimumwindowSize.Width; }
            if (window.Height < minimumwindowSize.Height) { window.Height = minimumwindowSize.Height; }

            //adjust the window rectangle to lie inside the printable area
            if (ClientRectangle.Width - window.X < window.Width) { window.X = ClientRectangle.Width - window.Width; }
            // The lower limit is cY, the end of the drawn content, not the visible client height.
            // A tip near the last entry is therefore moved up above the content bottom.
            if (cY - window.Y < window.Height) { window.Y = cY - window.Height; }

            // The text area is the window minus the padding on every side. It must be computed
            // after the window has been clamped, or the text would not move with the window.
            RectangleF r_textmax = window;
            r_textmax.X += MarginQuickTipText.Left;
            r_textmax.Y += MarginQuickTipText.Top;

            r_textmax.Width -= MarginQuickTipText.Right + MarginQuickTipText.Left;
            r_textmax.Height -= MarginQuickTipText.Top + MarginQuickTipText.Bottom;

            DrawFilledRoundRectangle(window, 10);

            gw.ForegroundBrush = QuicktipFontBrush;
            DrawQuicktipContent(HoveredShortEntry.FullText, r_textmax);

            gw.RestoreStyle();
        }

        private void DrawQuicktipContent(string text, RectangleF maxrect)
        {
            // A clone is used so the changed alignment and flags do not alter the shared default
            // format. The quick tip text may wrap, because NoWrap is not set in the clone.
            StringFormat sf = gw.DefaultStringFormat.Clone() as StringFormat;

            sf.LineAlignment = StringAlignment.Near;
            sf.Alignment = StringAlignment.Near;
            sf.FormatFlags = StringFormatFlags.FitBlackBox;

            gw.DrawText(text, maxrect, sf);
        }


        /// <summary>
        /// Builds the rounded rectangle from three parts with one gradient brush: quarter pies in
        /// the corners, thick lines along the edges between them, and a filled inner rectangle.
        /// Example: a radius of 10 gives 20 px corner squares, a pen 10 px wide whose center runs 5
        /// px inside the edge, and an inner rectangle inset by 9 px, so the parts overlap without
        /// gaps.
        /// </summary>
        private void DrawFilledRoundRectangle(RectangleF rect, float radius)
        {


            float diameter = 2 * radius;

            RectangleF rectRoundTopLeft = new RectangleF(rect.X, rect.Y, diameter, diameter);
            RectangleF rectRoundTopRight = new RectangleF(rect.X + rect.Width - diameter, rect.Y, diameter, diameter);
            RectangleF rectRoundBottomRight = new RectangleF(rect.X + rect.Width - diameter, rect.Y + rect.Height - diameter, diameter, diameter);
            RectangleF rectRoundBottomLeft = new RectangleF(rect.X, rect.Y + rect.Height - diameter, diameter, diameter);

            //Draw the four corners using eflipse sectors
            int start = 0;
            int sector = 90;

            // The gradient brush spans the whole window rectangle, so all parts share one vertical
            // gradient from the start color to the end color.
            gw.ForegroundBrush = new LinearGradientBrush(rect, QuicktipBackgroundStart, QuicktipBackgroundEnd, LinearGradientMode.Vertical);

            // The GDI+ pie angles are measured clockwise from the positive X axis. 180 gives the
            // top left quarter, 270 the top right, 360 the bottom right and 90 the bottom left.
            gw.g.FillPie(gw.ForegroundBrush, rectRoundTopLeft.X, rectRoundTopLeft.Y, rectRoundTopLeft.Width, rectRoundTopLeft.Height, 180, sector);
            start += sector;

            gw.g.FillPie(gw.ForegroundBrush, rectRoundTopRight.X, rectRoundTopRight.Y, rectRoundTopRight.Width, rectRoundTopRight.Height, 270, sector);
            start += sector;
            gw.g.FillPie(gw.ForegroundBrush, rectRoundBottomRight.X, rectRoundBottomRight.Y, rectRoundBottomRight.Width, rectRoundBottomRight.Height, 360, sector);

            gw.g.FillPie(gw.ForegroundBrush, rectRoundBottomLeft.X, rectRoundBottomLeft.Y, rectRoundBottomLeft.Width, rectRoundBottomLeft.Height, 90, sector);

            // The pen takes its brush from the gradient, so the edge lines match the corners and
            // the inner fill.
            Pen p = new Pen(gw.ForegroundBrush);
            p.Width = radius;
            p.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);

            //calcualte linies


            int linieInset = (int)Math.Round((double)(radius / 2), 0);
            PointF topTL = RectangleFTopMiddle(rectRoundTopLeft), leftTL = RectangleFLeftMiddle(rectRoundTopLeft);
            PointF topTR = RectangleFTopMiddle(rectRoundTopRight), rightTR = RectangleFRightMiddle(rectRoundTopRight);
            PointF rightBR = RectangleFRightMiddle(rectRoundBottomRight), bottomBR = RectangleFBottomMiddle(rectRoundBottomRight);
            PointF bottomBL = RectangleFBottomMiddle(rectRoundBottomLeft), leftBL = RectangleFLeftMiddle(rectRoundBottomLeft);

            topTL.Y += linieInset;
            leftTL.X += linieInset;
            topTR.Y += linieInset;
            rightTR.X -= linieInset;
            bottomBR.Y -= linieInset;
            rightBR.X -= linieInset;
            bottomBL.Y -= linieInset;
            leftBL.X += linieInset;

            //DrawLine all 4 sides
            gw.g.DrawLine(p, topTL, topTR);
            gw.g.DrawLine(p, rightTR, rightBR);
            gw.g.DrawLine(p, bottomBR, bottomBL);
            gw.g.DrawLine(p, leftBL, leftTL);

            //Join up the shape
            RectangleF inner = rect;
            // The inner fill is inset by radius - 1 instead of radius, so it overlaps the edge
            // lines by one pixel and no seam remains.
            inner.X += radius - 1;
            inner.Y += radius - 1;
            inner.Width -= (radius - 1) * 2;
            inner.Height -= (radius - 1) * 2;
            //Fill the not round rectangle

            gw.FillRectangle(inner);
        }

        private static PointF RectangleFCenter(RectangleF rect)
        {
            return new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
        }
        private static PointF RectangleFTopMiddle(RectangleF rect)
        {
            return new PointF(rect.X + rect.Width / 2, rect.Y);
        }
        private static PointF RectangleFBottomMiddle(RectangleF rect)
        {
            return new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height);
        }
        private static PointF RectangleFLeftMiddle(RectangleF rect)
        {
            return new PointF(rect.X, rect.Y + rect.Height / 2);
        }
        private static PointF RectangleFRightMiddle(RectangleF rect)
        {
            return new PointF(rect.X + rect.Width, rect.Y + rect.Height / 2);
        }

        /// <summary>Draws the button at the bottom of the timeline, for sample 'Load more...' </summary>
        private void DrawBottomButton()
        {
            // Without text no button is drawn and nothing clickable is added, so a LoadMoreEntries
            // click can only happen when BottomButtonText is set.
            if (string.IsNullOrEmpty(this.BottomButtonText))
                return;
            // A fixed 20 px gap separates the last entry from the bottom button.
            int buttonToItemSpaceY = 20;
            cY += buttonToItemSpaceY;
            var btn = new RectangleActionArea();
            btn.Action = RectangleButtonAction.LoadMoreEntries;
            Padding paddingSearchbutton = new Padding(30, 10, 30, 10);
            RectangleF btnRect = DrawButtonWithBackground(this.BottomButtonText, cRect, paddingSearchbutton, ContentAlignment.TopCenter, btn, this.BottomButtonHoverEnabled);

            cY += btnRect.Height;
        }

        /// <summary>Draws an underlined text button</summary>
        /// <remarks>Draws the hovered button in bold when hover is enabled</remarks>
        /// <param name="message">The text that is shown in the button</param>
        /// <param name="rect">The maximum rectangle of the button to draw</param>
        /// <param name="alignment">Sets the alignment of the rect</param>
        private RectangleF DrawButtonWithBackground(string message, RectangleF rect, Padding TextMargin, ContentAlignment alignment, RectangleActionArea btn, bool hoverEnabled)
        {
            // The text is moved down by the top padding. The measured rectangle is then grown on
            // all sides, so the clickable area covers the padding around the text.
            rect.Y += TextMargin.Top;
            RectangleF buttonRect = gw.MeasureText(message, rect, alignment);
            buttonRect.X -= TextMargin.Left;
            buttonRect.Y -= TextMargin.Top;
            buttonRect.Width += TextMargin.Left + TextMargin.Right;
            buttonRect.Height += TextMargin.Top + TextMargin.Bottom;

            //remember the size of the button as clickable area
            btn.Rectangle = buttonRect;

            gw.SaveStyle();
            // Hover is detected when the hovered rectangle contains this button's rectangle, which
            // is also true when they are the same rectangle from the previous paint.
            if (HoveredAction != null && HoveredAction.Rectangle.Contains(btn.Rectangle) && hoverEnabled)
            {
                gw.Font = new Font(gw.Font, gw.Font.Style | FontStyle.Bold | FontStyle.Underline);
                gw.DrawText(message, rect, alignment);
            }
            else
            {
                gw.Font = new Font(gw.Font, FontStyle.Underline);
                gw.DrawText(message, rect, alignment);
            }
            gw.RestoreStyle();

            // The button is registered after drawing, so the next mouse move can find it.
            entrieButtons.Add(btn);

            return buttonRect;
        }

        /// <summary>Draws a message panel in the control</summary>
        /// <param name="message">The text that is shown by the panel</param>
        private SizeF DrawMessagePanel(string message, ContentAlignment alignment)
        {
            int margin = 10;

            // Message panels are placed relative to the visible client rectangle, not the scrolled
            // content.
            Rectangle r = this.ClientRectangle;
            r.Y += margin;
            // The first DrawText only finds where the text lands. The filled background then
            // covers it and the text is drawn again on top. Example: a text block of 100 x 15
            // becomes a panel of 140 x 55, with 20 px added on each side.
            RectangleF outerRect = gw.DrawText(message, r, alignment);

            outerRect.X -= 2 * margin;
            outerRect.Y -= 2 * margin;
            outerRect.Width += 4 * margin;
            outerRect.Height += 4 * margin;

            //Draw frame
            gw.g.FillRectangle(gw.BackgroundBrush, outerRect);
            gw.DrawText(message, r, alignment);

            return outerRect.Size;
        }


        /// <summary>Shows a message and expires it after some seconds</summary>
        public void ShowMessage(String text)
        {
            TimelineMessage tlm = new TimelineMessage();
            tlm.MessageText = text;
            // Messages shown this way stay for 30 seconds, counted from the paint that first draws
            // them.
            tlm.VisibleDuration = new TimeSpan(0, 0, 30); ;
            PushMessage(tlm);
        }

        /// <summary>Removes messages with a certainy messagetext immidiatly whether their duartion has expired on not</summary>
        public void RemoveMessages(String text)
        {
            // Matches by exact text and removes every message with that text, whether it was ever
            // shown or not.
            List<TimelineMessage> toDelete = Messages.Where(c => c.MessageText == text).ToList();
            foreach (var del in toDelete) { Messages.Remove(del); }
        }

        /// <summary>Draws the first pending message in the center of the control</summary>
        private void DrawMessage()
        {
            // Only the first message in the list is shown. The others wait until it expires or is
            // removed.
            if (Messages.Count > 0)
            {
                var t = Messages[0];
                // VisibleStart is still unset until the first paint, so the visible time starts
                // when the message is first drawn, not when it is pushed.
                if (t.VisibleStart == DateTime.MinValue)
                {
                    t.VisibleStart = DateTime.Now;
                }
                // An expired message is removed during paint and nothing is drawn in that pass, so
                // the next message appears only on a later paint.
                if (t.VisibleDuration < (DateTime.Now - t.VisibleStart))
                {
                    this.DeleteMessage(t);
                    return;
                }
                // The panel is filled with the brush of PenMessage. The background brush is
                // cleared again afterwards so later drawing does not reuse it.
                gw.BackgroundBrush = this.PenMessage.Brush;

                DrawMessagePanel(t.MessageText, ContentAlignment.MiddleCenter);
                gw.BackgroundBrush = null;
            }  
        }


        /// <summary>Draws the info message on top of the control</summary>
        private SizeF DrawInfoMessage()
        {
            // An empty size is returned when there is no info text, so Render shifts the content
            // by zero.
            SizeF outerRect = new SizeF();
            if (!string.IsNullOrEmpty(this.InfoMessage))
            {
                gw.SaveStyle();
                // The info message always uses size 9 of the current font's family, whatever the
                // other font settings are.
                gw.Font = new Font(gw.Font.Name, 9);
                gw.BackgroundBrush = this.InfoMessageBrush;

                outerRect = DrawMessagePanel(this.InfoMessage, ContentAlignment.TopCenter);
                gw.RestoreStyle();
            }
            return outerRect;
        }

        public void PushMessage(TimelineMessage message)
        {
            this.Messages.Add(message);
        }

        public void DeleteMessage(TimelineMessage message)
        {
            this.Messages.Remove(message);
        }

        /// <summary>Changes from left to right or vice versa</summary>
        void FlipOrientation(ref LeftRightAlignment cOrientation)
        {
            // Each branch returns, so one call flips the value exactly once.
            if (cOrientation == LeftRightAlignment.Left) { cOrientation = LeftRightAlignment.Right; return; }
            if (cOrientation == LeftRightAlignment.Right) { cOrientation = LeftRightAlignment.Left; return; }
        }

        /// <summary>Draws the overall bottom line and the vertical line to separate the two views, when two entries
        ///          from the same project are next to each other</summary>
        private void DrawProjectFooter(float topProjectHeaderY, float bottomProjectHeaderY, LeftRightAlignment orientation, bool shortVertical)
        {
            // The circle center is lifted 3 px onto the line, unless that would move it above
            // zero.
            int lineCircleUnionWith = 3;
            int circlesize = 6;
            int circlesize2 = 4;

            //Draw vertical line between two
            DrawVerticalGrid(topProjectHeaderY, bottomProjectHeaderY, shortVertical);

            if (bottomProjectHeaderY - lineCircleUnionWith > 0)// Otherwise the circle is not well fitting to the line
            {
                bottomProjectHeaderY -= lineCircleUnionWith;
            }

            PointF leftfooterPoint = new PointF(cX, bottomProjectHeaderY);
            // A left group draws its line over the left half, ending at the center circle. A right
            // group draws over the right half, starting at the center circle.
            PointF rightfooterPoint = new PointF(cX + cWidth / 2, bottomProjectHeaderY);
            PointF circlePoint = rightfooterPoint;

            if (orientation == LeftRightAlignment.Right)
            {
                leftfooterPoint = rightfooterPoint;
                rightfooterPoint = new PointF(cX + cWidth, bottomProjectHeaderY);

                circlePoint = leftfooterPoint;
            }

            leftfooterPoint.X += MarginHorizontalLine.Left;
            rightfooterPoint.X -= MarginHorizontalLine.Right;
            //DrawLine 
            gw.g.DrawLine(PenLines, leftfooterPoint, rightfooterPoint);

            // A ring is made by filling a 12 px circle in the line color and then an 8 px white
            // circle on top of it.
            RectangleF fillEllipse = new RectangleF(circlePoint.X - circlesize, circlePoint.Y - circlesize, 2 * circlesize, 2 * circlesize);
            RectangleF cleanEllipse = new RectangleF(circlePoint.X - circlesize2, circlePoint.Y - circlesize2, 2 * circlesize2, 2 * circlesize2);

            gw.g.FillEllipse(PenLines.Brush, fillEllipse);

            gw.g.FillEllipse(Brushes.White, cleanEllipse);
        }

        /// <summary>Drawsa vertical line, 
        ///          <para> - Left or right might depend on the orientation</para>
        ///          <para> - In case that two project group are next to each other it is reduced at the bottom end</para>
        ///          <para> - In case that two entries are next to each other th eline beginsat the height of the timestamp indication</para>
        /// </summary>
        private void DrawVerticalGrid(float topProjectHeaderY, float bottomProjectHeaderY, bool shortVertical)
        {
            // The vertical line always runs along the horizontal middle of the drawing area.
            PointF topproject = new PointF(cX + cWidth / 2, topProjectHeaderY);
            PointF bottomproject;
            if (shortVertical)
            {
                // When a day header was just drawn, the line stops one day header height above cY,
                // so it does not run through the date text.
                bottomproject = new PointF(cX + cWidth / 2, cY - headerDayHeight);
            }
            else
            {
                bottomproject = new PointF(cX + cWidth / 2, cY);
            }
            gw.g.DrawLine(PenLines, topproject, bottomproject);
        }

        /// <summary>Draws the header for a day, including Todays, Yesterdays and so on</summary>
        /// <param name="trace">The tracesto be rendered</param>
        protected void DrawDayHeader(TraceJs trace)
        {
            // Adds 8 px of space above each day header.
            cY += 8;
            gw.SaveStyle();
            gw.Font = FontDay;

            DateTime date = trace.ActionDateTime.Date;
            string dateDisplay;

            // The dates for today and the two days before are fixed in OnLoad. If the control
            // stays open past midnight, the labels still refer to the day it was loaded.
            if (date == dateToday)
            {
                dateDisplay = this.TodayLocalized;
            }
            else if (date == dateYesterday)
            {
                dateDisplay = this.YesterdayLocalized;
            }
            else if (date == dateDayBeforeYesterday)
            {
                dateDisplay = this.DayBeforeYesterdayLocalized;
            }
            else
            {
                // Any older date is formatted with DateFormatString.
                dateDisplay = date.ToString(DateFormatString);
            }

            RectangleF drawnRect = gw.DrawText(dateDisplay, cRect, ContentAlignment.TopCenter);
            // The height is cut to whole pixels, so the layout cursor moves in whole pixels after
            // each day header.
            cY += (int)drawnRect.Height;

            gw.RestoreStyle();
        }

        /// <summary>Draws the header of a project, for sample the icon of the project the name ...</summary>
        /// <param name="trace">The tracess to be rendered</param>
        /// <param name="orientation">The orientation of the trace list, likes (left / right / left / right)</param>
        protected void DrawProjectHeader(TraceJs trace, LeftRightAlignment orientation)
        {
            int pBoundsToImage = 4;

            var b = new GdiLib.SimpleBox(Rectangle.Round(this.cRect));
            // The header takes only the half of the width that belongs to the current orientation.
            // The image sits at the outer side and the text follows after it.
            b.Width /= 2;
            b.Margin.AllBorders = pBoundsToImage;
            b.ContentHeight = LineHeight;

            BusinessObjectRelation bObj = GetBoRelation(trace.ProjectId.ToString());

            // A single space stands in for a missing name or extra info, so the header text keeps
            // its " - " form.
            String bname = bObj != null && !String.IsNullOrEmpty(bObj.ObjectName) ? bObj.ObjectName : " ";
            String baddinfo = bObj != null && !String.IsNullOrEmpty(bObj.AddInfo) ? bObj.AddInfo : " ";

            gw.Font = FontProject;

            ContentAlignment textalign = ContentAlignment.MiddleLeft;
            if (orientation == LeftRightAlignment.Left)
            {
                b.X += MarginHorizontalLine.Left;
                DrawImage(bObj != null ? bObj.Image : null, b.ContentBox, LineHeight, LineHeight, ContentAlignment.TopLeft, true);
                b.X += pBoundsToImage;
                b.X += LineHeight;
            }
            else
            {
                textalign = ContentAlignment.MiddleRight;
                // In right orientation the box starts at the middle. The image and its margin are
                // taken off the right end, so the text is aligned right in front of the image.
                b.X += b.Width;

                b.Width -= MarginHorizontalLine.Right;
                DrawImage(bObj != null ? bObj.Image : null, b.ContentBox, LineHeight, LineHeight, ContentAlignment.TopRight, true);
                b.Width -= pBoundsToImage;
                b.Width -= LineHeight;
            }
            // The project title is clickable even when no relation was found. The Bo of the action
            // area is then null.
            var btn = CreateOpenActionArea(bObj);

            String txt = baddinfo + " - " + bname;
            DrawStringButtonAlignedShortEntry(txt, b.ContentBox, textalign, btn);


            gw.Font = FontDay;

            // Moves the cursor down by the full box height, which includes the margins, not just
            // the line height.
            cY += b.Height;
        }

        /// <summary>Draws an image with the given size aligned inside the rectangle</summary>
        /// <param name="image">The image to be draw</param>
        /// <param name="r">The maximum rectangle to draw in</param>
        void DrawImage(Image image, RectangleF r, float width, float height, ContentAlignment align = ContentAlignment.TopLeft)
        {
            // The float sizes are cut to int and the call goes to the int overload with keepRatio
            // left false.
            DrawImage(image, r, (int)width, (int)height, align);
        }

        void DrawImage(Image image, RectangleF r, int width, int height, ContentAlignment align = ContentAlignment.TopLeft, bool keepRatio = false)
        {
            if (image == null)
                return;

            float offsetX = r.X;
            float offsetY = r.Y;


            // Each switch adjusts only one axis, so alignments combine. For example, TopCenter in
            // a 200 px wide area with a 32 px image moves X by 100 - 16 = 84.
            switch (align)
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    offsetX += r.Width / 2 - width / 2;
                    break;
            }
            switch (align)
            {
                case ContentAlignment.TopRight:
                case ContentAlignment.BottomRight:
                    offsetX += r.Width - width;
                    break;
            }
            switch (align)
            {
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    offsetY += r.Height / 2 - height / 2;
                    break;
            }
            switch (align)
            {
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    offsetY += r.Height - height;
                    break;
            }

            // Resizing happens after the offsets were computed from the requested size. A smaller
            // result after keeping the ratio therefore stays anchored at the top left of the
            // requested box.
            if (keepRatio)
            {
                // A new bitmap is made on every call where the size differs, which is on every
                // paint.
                image = ResizeImage(image, new Size(width, height));
                width = image.Width;
                height = image.Height;
            }


            gw.g.DrawImage(image, offsetX, offsetY, width, height);
        }

        /// <summary>
        /// Returns the same image when the size already matches, otherwise a new bitmap.
        /// </summary>
        Image ResizeImage(Image image, Size size, bool preserveAspectRatio = true)
        {
            if (!image.Size.Equals(size))
            {
                int newWidth;
                int newHeight;
                if (preserveAspectRatio)
                {
                    int originalWidth = image.Width;
                    int originalHeight = image.Height;
                    float percentWidth = (float)size.Width / (float)originalWidth;
                    float percentHeight = (float)size.Height / (float)originalHeight;
                    // The smaller factor is used, so the image fits inside the target size.
                    // Example: 64 x 32 into 32 x 32 gives the factors 0.5 and 1.0, so the result
                    // is 32 x 16.
                    float percent = percentHeight < percentWidth ? percentHeight : percentWidth;
                    newWidth = (int)(originalWidth * percent);
                    newHeight = (int)(originalHeight * percent);
                }
                else
                {
                    newWidth = size.Width;
                    newHeight = size.Height;
                }
                Image newImage = new Bitmap(newWidth, newHeight);
                using (Graphics graphicsHandle = Graphics.FromImage(newImage))
                {
                    graphicsHandle.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphicsHandle.DrawImage(image, 0, 0, newWidth, newHeight);
                }
                return newImage;
            }
            else
            {
                return image;
            }
        }

        protected RectangleActionArea CreateDeleteActionArea(TraceJs trace)
        {
            return new RectangleActionArea()
            {
                Trace = trace,
                Action = RectangleButtonAction.DeleteTrace
            };
        }

        protected RectangleActionArea CreateOpenActionArea(BusinessObjectRelation bor)
        {
            return new RectangleActionArea()
            {
                Bo = bor,  //Id to open
                Action = RectangleButtonAction.Open
            };
        }
        /// <summary>Draws the timetamp, for sample 13:15 but also draws the user, the delete button and the action text</summary>
        /// <param name="trace">The tracess to be rendered</param>
        /// <param name="orientation">Left draws the user image on the left, right draws it on the right, each next project has a 
        ///        different mode</param>
        protected void DrawEntry(TraceJs trace, LeftRightAlignment orientation)
        {
            // MarginEntry.Top is applied twice: once to the cursor and once more to the row's top.
            cY += MarginEntry.Top;
            float iX = cX;
            float iY = cY + MarginEntry.Top;
            float iW = cWidth / 2;
            int usrW = 4;
            int usrH = this.LineHeight;
            float iH = this.LineHeight;
            // In right orientation the entry moves to the second half of the width, matching the
            // project header on that side.
            if (orientation == LeftRightAlignment.Right) { iX += iW; }//Skip first half of the space, its bacuse its not strick to half it can be a little bit moved

            iX += MarginEntry.Left;//Padding = left space used for pin, circle, connectors, rectangle ...
            iW -= this.MarginEntry.Right;
            iW -= this.MarginEntry.Left;

            Guid browserId = (trace != null) ? trace.ChangedById : Guid.Empty;

            // The check comes after the id was read with a null guard, so a null trace draws
            // nothing and does not move the cursor.
            if (trace == null) { return; }

            BusinessObjectRelation browser = GetBoRelation(browserId.ToString());

            // When the user relation is missing, a placeholder user with an empty id and
            // ResourceDeletedText as its name is used. The name and its open action are still
            // drawn.
            if (browser == null)
            {
                browser = new BusinessObjectRelation();
                browser.Type = BorTypes.user.ToString();
                browser.ObjectId = Guid.Empty;
                browser.ObjectName = this.ResourceDeletedText;
            }

            String timestamp = trace.ActionDateTime.ToString(TimeFormatString);

            RectangleF measure = new RectangleF();
            ContentAlignment tMeasureAlignmentStart = ContentAlignment.MiddleLeft;
            ContentAlignment tMeasureAlignmentEnd = ContentAlignment.MiddleRight;

            // The tooltip area for a shortened entry spans the whole half width at the height of
            // one entry font line, not only the action text.
            System.Drawing.Rectangle r1 = new Rectangle((int)iX, (int)iY, (int)iW, (int)FontEntry.Height);

            String fullText = String.Empty;
            float fullActionTextWidth = 0;

            //Draw user on the left with timestamps
            if (orientation == LeftRightAlignment.Left)
            {
                gw.ForegroundBrush = BrushUsername;
                //Draw User Image
                if (browser != null && browser.Image != null)
                {
                    // In left orientation the user image is drawn only when it exists. The space
                    // for it (LineHeight + 4) is reserved in either case.
                    DrawImage(browser.Image, new RectangleF(iX, iY, iW, iH), usrH, usrH, ContentAlignment.TopLeft);
                }

                iW -= usrH + usrW;
                iX += usrH + usrW;
                //Draw Username
                RectangleActionArea aArea = CreateOpenActionArea(bor: browser);//"Select user" when clicked

                measure = DrawStringButtonAligned(browser.ObjectName, new RectangleF(iX, iY, iW, iH), tMeasureAlignmentStart, aArea);
                gw.ForegroundBrush = BrushFont;
                iX += measure.Width;
                iW -= measure.Width;
                // The delete "X" is measured even when hidden, so the timestamp and the action
                // text keep the same position in every row.
                gw.ForegroundBrush = BrushClose;//Red x for delete button
                iW -= this.MarginCloseButton.Right;
                aArea = CreateDeleteActionArea(trace);
                // Only a visible "X" is added to the clickable list. A measured-only one takes
                // space but cannot be clicked.
                if (trace.ShowDelete)
                { measure = DrawStringButtonAligned("X", new RectangleF(iX, iY, iW, iH), tMeasureAlignmentEnd, aArea); }
                else
                { measure = MeasureStringButtonAligned("X", new RectangleF(iX, iY, iW, iH), tMeasureAlignmentEnd, aArea); }
                gw.ForegroundBrush = BrushFont;
                iW -= measure.Width;
                iW -= this.MarginCloseButton.Left;
                // The timestamp is aligned right within the remaining space, so in left
                // orientation it sits just before the delete button.
                measure = gw.DrawText(timestamp, new RectangleF(iX, iY, iW, iH), tMeasureAlignmentEnd);
                iW -= measure.Width;
                
                {
                    iX += MarginActionText.Left;

                    iW -= MarginActionText.Right;
                    iW -= MarginActionText.Left;

                    // The action text gets the space left between the user name and the timestamp.
                    measure = DrawEntryActionText(trace, new RectangleF(iX, iY, iW, iH), orientation, out fullActionTextWidth, out fullText);

                    iX += measure.Width;
                }
            }

            //Draw user on the right with timestamps
            if (orientation == LeftRightAlignment.Right)
            {
                gw.ForegroundBrush = BrushClose;

                iX += MarginCloseButton.Left;
                iW -= this.MarginCloseButton.Left;
                var actarea = CreateDeleteActionArea(trace);
                if (trace.ShowDelete)
                { measure = DrawStringButtonAligned("X", new RectangleF(iX, iY, iW, iH), tMeasureAlignmentStart, actarea); }
                else { measure = MeasureStringButtonAligned("X", new RectangleF(iX, iY, iW, iH), tMeasureAlignmentStart, actarea); }
                gw.ForegroundBrush = BrushFont;
                iX += MarginCloseButton.Right;
                iX += measure.Width;
                iW -= measure.Width;
                iW -= this.MarginCloseButton.Right;
                measure = gw.DrawText(timestamp, new RectangleF(iX, iY, iW, iH), tMeasureAlignmentStart);
                iX += measure.Width;
                iW -= measure.Width;

                // DrawImage returns at once when the image is null, so the right orientation needs
                // no null check here.
                DrawImage(browser.Image, new RectangleF(iX, iY, iW, iH), usrH, usrH, ContentAlignment.TopRight);

                // The width is reduced by the image and by twice the 4 px gap, so the name,
                // aligned right, ends before the image.
                iW -= usrH;

                iW -= usrW * 2;

                actarea = CreateOpenActionArea(browser);
                gw.ForegroundBrush = BrushUsername;
                measure = DrawStringButtonAligned(browser.ObjectName, new RectangleF(iX, iY, iW, iH), tMeasureAlignmentEnd, actarea);
                gw.ForegroundBrush = BrushFont;
                iW -= (int)measure.Width;

                {
                    iX += MarginActionText.Left;
                    iW -= MarginActionText.Right;
                    iW -= MarginActionText.Left;

                    measure = DrawEntryActionText(trace, new RectangleF(iX, iY, iW, iH), orientation, out fullActionTextWidth, out fullText);
                    iX += (int)measure.Width;
                    iW -= (int)measure.Width;
                }
            }

            //mark the area if the text is too long, done after align right or left 
            if (measure.Width < fullActionTextWidth)
            {
                ShortenedEntry sEntry = new ShortenedEntry();
                sEntry.Rectangle = r1;
                sEntry.FullText = fullText;
                this.shortenedEntries.Add(sEntry);
            }

            //Manually add a position for the next trace
            cY += iH + 2;
        }

        protected RectangleF DrawEntryActionText(TraceJs trace, RectangleF rect, LeftRightAlignment orientation, out float fullActionTextWidth, out String fullText)
        {
            ContentAlignment tMeasureAlignmentStart = ContentAlignment.MiddleLeft;

            fullActionTextWidth = 0;

            fullText = String.Empty;

            // In left orientation the action text is aligned right, so it ends next to the
            // timestamp.
            if (orientation == LeftRightAlignment.Left)
            {
                tMeasureAlignmentStart = ContentAlignment.MiddleRight;
            }

            RectangleF outrect = rect;
            //Replace with possible text
            String[] segments = SplitByStringArray(trace.ActionLocalized, new string[] { "{tBo}", "{tVal}" });
            //[text], {tBo}, [text], {tVal}

            fullText = string.Empty;
            // The first pass measures the full text inside a very large rectangle to get its width
            // without any limit.
            var drawnSize = DrawEntryTextSegements(segments, MaxRectangle, trace, measureOnly: true, fullText: out fullText);
            if ((tMeasureAlignmentStart == ContentAlignment.MiddleRight) && outrect.Width > drawnSize.Width)
            {
                // Moves the start to the right so text shorter than the space ends at the right
                // edge. Example: a space 300 wide at X 100 with text 120 wide starts at 280.
                outrect.X = outrect.X + outrect.Width - drawnSize.Width;
            }

            // The width is cut to the text width, so the returned rectangle is the part actually
            // used.
            if (outrect.Width > drawnSize.Width) { outrect.Width = drawnSize.Width; }

            // The second pass draws within the limited rectangle. The fullText from this pass
            // replaces the one from the measuring pass.
            DrawEntryTextSegements(segments, outrect, trace, measureOnly: false, fullText: out fullText);

            // The full measured width is returned separately, so DrawEntry can tell whether the
            // text was cut.
            fullActionTextWidth = drawnSize.Width;

            return outrect;
        }

        private SizeF DrawEntryTextSegements(String[] textParts, RectangleF drawrect, TraceJs tracejs, bool measureOnly, out String fullText)
        {
            int iconToTextMargin = 2;
            int iconXY = 16;
            // tBo is looked up as a relation id. If it is not a known guid, the "{tBo}" marker is
            // handled by the plain text branch and the marker text itself is shown.
            BusinessObjectRelation bo = GetBoRelation(tracejs.ReplValues.tBo);

            String boname = bo != null ? bo.ObjectName : String.Empty;
            String tval = tracejs.ReplValues.tVal;

            RectangleF measure = new RectangleF();

            fullText = String.Empty;

            RectangleF tmpRect = drawrect;

            // One delegate serves both passes, so measuring and drawing go through the same steps
            // and give the same widths.
            Func<String, RectangleF, ContentAlignment, RectangleF> DrawOrMeasure = gw.DrawText;
            if (measureOnly)
            {
                DrawOrMeasure = gw.MeasureText;
            }

            ContentAlignment tMeasureAlignmentStart = ContentAlignment.MiddleLeft;
            foreach (String segment in textParts)
            {
                if (!String.IsNullOrEmpty(segment))
                {
                    measure = new RectangleF();
                    if (bo != null && segment == "{tBo}")
                    {
                        gw.ForegroundBrush = BrushBusinessObject;
                        var area = CreateOpenActionArea(bo);
                        RectangleF tempBoWrect = drawrect;
                        // With an icon, the name moves right by the icon plus a 2 px gap on each
                        // side. The measured width is grown by the same amount in the line below.
                        if (bo.Image != null) 
                        { 
                            tempBoWrect.X += iconToTextMargin;

                            if (!measureOnly)
                            {
                                DrawImage(bo.Image, tempBoWrect, iconXY, iconXY, ContentAlignment.MiddleLeft);
                            }
                            tempBoWrect.X += iconXY;
                            tempBoWrect.X += iconToTextMargin;
                        }
  
                        // The object name is always drawn as a button. In the measuring pass
                        // nothing is added to the clickable list.
                        measure = DrawStringButtonAligned(boname, tempBoWrect, tMeasureAlignmentStart, area, measureOnly, false);
                        if (bo.Image != null) { measure.Width += iconXY + iconToTextMargin * 2; }
                        gw.ForegroundBrush = BrushFont;
                        fullText += boname;
                    }
                    else if (segment == "{tVal}")
                    {
                        gw.ForegroundBrush = BrushValueChanged;
                        // The separating space is handled so words do not stick together and no
                        // double spaces appear.
                        var newText = AdjustNewTextSegement(fullText, tval);
                        measure = DrawOrMeasure(newText, drawrect, tMeasureAlignmentStart);
                        gw.ForegroundBrush = BrushFont;
                        fullText += newText;
                    }
                    else
                    {
                        var newText = AdjustNewTextSegement(fullText, segment);
                        measure = DrawOrMeasure(newText, drawrect, tMeasureAlignmentStart);
                        fullText += newText;
                    }


                    drawrect.X += measure.Width;
                    drawrect.Width -= measure.Width;
                    // Stops as soon as the space is used up. Later segments are neither drawn nor
                    // added to fullText.
                    if (drawrect.Width <= 0) break;
                }
            }
            // The width is the distance moved along the line. The height comes only from the last
            // segment that was handled.
            return new SizeF(drawrect.X - tmpRect.X, measure.Height);
        }

        /// <summary>
        /// Adds or removes one space at the join. Examples: ("a", "b") gives " b", ("a ", " b")
        /// gives "b", ("a", " b") gives " b", and ("", x) gives x unchanged.
        /// </summary>
        String AdjustNewTextSegement(string leftText, string nextTextSegment)
        {
            if (leftText == "")
                return nextTextSegment;
            if (leftText.EndsWith(" "))
                return nextTextSegment.TrimStart();

            if (nextTextSegment.StartsWith(" "))
                return nextTextSegment;

            return " " + nextTextSegment;
        }

        /// <summary>
        /// Each split is applied in turn to segments[i], whose pieces are inserted back at position
        /// i. Segments equal to a marker are skipped, so markers are not split again.
        /// </summary>
        private static String[] SplitByStringArray(string text, String[] splits)
        {
            List<String> segments = new List<string>();
            segments.Add(text);
            for (int i = 0; i < segments.Count; i++)
            {
                foreach (String split in splits)
                {
                    String currentSegment = segments[i];
                    // Without this check a marker would be split into an empty string, the marker
                    // and another empty string again and again.
                    if (currentSegment == split) continue;

                    segments.Remove(currentSegment);

                    String[] splitted = SplitByString(currentSegment, split, true);

                    segments.InsertRange(i, splitted);
                }
            }
            return segments.ToArray();
        }

        /// <summary>
        /// Empty pieces are kept, before the first match, between two markers and after the last
        /// one. For example, "{tBo}" gives "", "{tBo}", "". Callers skip the empty ones.
        /// </summary>
        private static String[] SplitByString(string text, string splitString, bool withSplitString)
        {
            List<String> strings = new List<string>();
            int lastindex = 0;
            int currentIndex = 0;
            String newString = null;
            //Catch up all until the end
            while (currentIndex > -1)
            {
                // The search continues after the previous match, so matches never overlap.
                currentIndex = text.IndexOf(splitString, lastindex);
                if (currentIndex > -1)
                {
                    newString = text.Substring(lastindex, currentIndex - lastindex);
                    lastindex = currentIndex + splitString.Length;

                    strings.Add(newString);
                    if (withSplitString)
                    {
                        strings.Add(splitString);
                    }
                }
            }
            //Rest of text after split and maybe empty
            newString = text.Substring(lastindex, (text.Length - lastindex));
            strings.Add(newString);

            return strings.ToArray();
        }


        RectangleF MeasureStringButtonAligned(String text, RectangleF rect, ContentAlignment align, RectangleActionArea rectBtn)
        {
            return DrawStringButtonAligned(text, rect, align, rectBtn, true, false);
        }

        RectangleF DrawStringButtonAligned(String text, RectangleF rect, ContentAlignment align, RectangleActionArea rectBtn)
        {
            return DrawStringButtonAligned(text, rect, align, rectBtn, false, false);
        }

        RectangleF DrawStringButtonAlignedShortEntry(String text, RectangleF rect, ContentAlignment align, RectangleActionArea rectBtn)
        {
            return DrawStringButtonAligned(text, rect, align, rectBtn, false, true);
        }

        RectangleF DrawStringButtonAligned(String text, RectangleF rect, ContentAlignment align, RectangleActionArea rectBtn, bool onlyMeasure, bool shortEntry)
        {
            // The clickable rectangle is measured before any hover font change, so a bold hover
            // font does not move the area it is tested against.
            rectBtn.Rectangle = gw.MeasureText(text, rect, align);

            //if hovering under the button , change font to bold / underline
            if (HoveredAction != null)
            {
                // Hovering applies FontStyleButtonHover on top of the current style.
                if (HoveredAction.Rectangle.Contains(rectBtn.Rectangle))
                {
                    gw.Font = new Font(gw.Font, this.FontStyleButtonHover | gw.Font.Style);
                }
            }

            RectangleF retval = new RectangleF();
            if (onlyMeasure)
            {
                retval = gw.MeasureText(text, rect, align);
            }
            else if (shortEntry)
            {
                retval = DrawStringAlignedShortEntry(text, rect, align);
            }
            else 
            { 
                retval = gw.DrawText(text, rect, align); 
            }

            // The font is reset to FontEntry after every call. Callers that use another font must
            // set it again, as Render does with FontDay.
            gw.Font = FontEntry;

            if (!onlyMeasure)
            {
                this.entrieButtons.Add(rectBtn);
            }

            return retval;
        }

        /// <summary>
        /// The rectangle is registered as shortened without comparing widths, so the project header
        /// always shows its full text as a tooltip.
        /// </summary>
        RectangleF DrawStringAlignedShortEntry(String text, RectangleF rect, ContentAlignment align)
        {
            RectangleF measure = gw.DrawText(text, rect, align);

            ShortenedEntry sEntry = new ShortenedEntry();
            sEntry.Rectangle = measure;
            sEntry.FullText = text;

            this.shortenedEntries.Add(sEntry);

            return measure;
        }

        /// <summary>
        /// One clickable area found in the last paint. Which fields are set depends on Action: Bo
        /// for Open, Trace for DeleteTrace.
        /// </summary>
        public class RectangleActionArea
        {
            /// <summary>This is the clickable area of the entry, it need not be the same area of the drawn box </summary>
            public RectangleF Rectangle;
            /// <summary>The business object to open when clicked</summary>
            public BusinessObjectRelation Bo;
            /// <summary>The trace of this information is the tracess e.g. in case that this rectangle deletes the trace</summary>
            public TraceJs Trace;
            /// <summary>The rectangles action when clicked</summary>
            public RectangleButtonAction Action;
            /// <summary>Constructor</summary>
            public RectangleActionArea()
            {
            }
            /// <summary>Constructor</summary>
            public RectangleActionArea(RectangleButtonAction action)
            {
                Action = action;
            }
        }
        /// <summary>Each type of action has a different self explaining rectangle action attacked, accepting mouse clicks</summary>
        public enum RectangleButtonAction
        {
            Open = 0,
            DeleteTrace = 1,
            Nothing = 2,
            LoadMoreEntries = 3
        }

        /// <summary>
        /// Holds the area and the full text of an entry whose text may be cut. Hovering the area
        /// shows the full text as a quick tip.
        /// </summary>
        public class ShortenedEntry
        {
            public RectangleF Rectangle;

            public string FullText;
        }

        /// <summary>
        /// A message shown in the middle panel. VisibleStart stays DateTime.MinValue until the
        /// message is first drawn.
        /// </summary>
        public class TimelineMessage
        {
            public string MessageText;

            public DateTime VisibleStart;

            public bool FadeInOut;

            public TimeSpan VisibleDuration;
        }

        #region Basic methods, constructing an example

        private BusinessObjectRelation NewRelation1()
        {
            // Demo relations for the designer. The ids match the ProjectId and ChangedById of the
            // demo traces, so the lookups find them.
            return new BusinessObjectRelation() { ObjectId = new System.Guid("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa"), Type = BorTypes.project.ToString(), ObjectName = "MyProject1", AddInfo = "2003-4"};
        }
        private BusinessObjectRelation NewRelation2()
        {
            return new BusinessObjectRelation() { ObjectId = new System.Guid("baaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa"), Type = BorTypes.project.ToString(), ObjectName = "MyProject2", AddInfo = "2003-5" };
        }
        private TraceJs NewTrace1()
        {
            var trc = new TraceJs();
            trc.ActionLocalized = "Mein Test {tBo} und {tVal} ...";
            trc.ActionDateTime = DateTime.Now;
            trc.ChangedById = new System.Guid("baaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
            trc.ProjectId = new System.Guid("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
            trc.ReplValues = new ReplaceValues();
            trc.ReplValues.tVal = "3";
            trc.ReplValues.tBo = trc.ChangedById.ToString();
            return trc;
        }
        private TraceJs NewTrace2()
        {
            var trc = new TraceJs();
            trc.ActionLocalized = "Dokument {tBo} -> {tVal} mmm";
            trc.ActionDateTime = DateTime.Now;
            trc.ChangedById = new System.Guid("baaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
            trc.ProjectId = new System.Guid("baaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
            trc.ReplValues = new ReplaceValues();
            trc.ReplValues.tVal = "3";
            trc.ReplValues.tBo = trc.ChangedById.ToString();
            return trc;
        }
        #endregion

        #region Convenience methods
        /// <summary>Gets the business oject relation by the primary key, first primary key should be a guid</summary>
        /// <param name="primaryKey">The primary key to be found in a prefilled Relations collection</param>
        public BusinessObjectRelation GetBoRelation(String primaryKey)
        {
            Guid g = Guid.Empty;
            // Keys that are not a guid give null instead of an error. Otherwise the first relation
            // with a matching ObjectId is returned.
            if (!Guid.TryParse(primaryKey, out g)) { return null; }
            return Relations.FirstOrDefault(c => c.ObjectId == g);
        }
        #endregion

        #region PrintImplementation

        public void Print(IWin32Window owner)
        {
            PrintDocument doc = new PrintDocument();
            PrintDialog printDialog = new PrintDialog();
            printDialog.Document = doc;

            // The page counter starts at zero before printing. Each printed page raises it, which
            // drives the per-page shift in Render.
            this.CurrentPrintPage = 0;

            // The handler is added to a new document on each Print call, so it is never attached
            // twice.
            doc.PrintPage += this.doc_PrintPage;
            if (DialogResult.OK == printDialog.ShowDialog())
            {
                doc.Print();
            }
        }

        void doc_PrintPage(object sender, PrintPageEventArgs e)
        {
            gw = new GraphicsWrapper(e.Graphics, false);
            RectangleF area = PrintableArea(e);
            cX = MarginMain.Left;
            cY = MarginMain.Top;
            // The print width uses the left margin on both sides. The right margin of MarginMain
            // is ignored when printing.
            cWidth = area.Width - 2 * MarginMain.Left;
            cHeight = area.Height - 2 * MarginMain.Top;

            Font tmpFontDay = FontDay;
            Font tmpFontProject = FontProject;
            Font tmpFontEntry = FontEntry;
            //Set font for printing
            FontDay = new Font(tmpFontDay.FontFamily, 8);
            FontProject = new Font(tmpFontProject.FontFamily, 8);
            FontEntry = new Font(tmpFontEntry.FontFamily, 6);

            Render(e);

            //Restore original font
            FontDay = tmpFontDay;
            FontEntry = tmpFontEntry;
            FontProject = tmpFontProject;

            // The counter is raised after Render, so the footer and the HasMorePages check use the
            // index of the page being printed.
            this.CurrentPrintPage++;
        }
        public int CurrentPrintPage { get; set; }

        // Mono leaves PageSettings.PrintableArea empty, which laid the page out at zero width; the
        // page's bounds stand in for it then.
        static RectangleF PrintableArea(PrintPageEventArgs e)
        {
            RectangleF area = e.PageSettings.PrintableArea;
            return area.IsEmpty ? e.PageBounds : area;
        }

        // The height of the layout one printed page shows: its printable height above the footer
        // that DrawPrintFooter draws (three lines of the entry font, padded 10 above and 20 below,
        // reaching 10 past the page).
        float PrintPageHeight(PrintPageEventArgs e)
        {
            return PrintableArea(e).Height - (3 * FontEntry.Height + 10 + 20) + 10;
        }
        #endregion

        /// <summary>
        /// Always returns null.
        /// </summary>
        public IQView CurrentView
        {
            get { return null; }
        }

        /// <summary>
        /// Lock and Unlock do nothing.
        /// </summary>
        public void Lock() { }
        public void Unlock() { }

        public int LineHeight { get; set; }

        /// <summary>Inofmration, that it is a deleted resource , in case that the business object betwenn could not be found</summary>
        public string ResourceDeletedText { get; set; }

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
            this.SuspendLayout();
            // 
            // TimeLineControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.DoubleBuffered = true;
            this.Name = "TimeLineControl";
            this.Size = new System.Drawing.Size(536, 334);
            this.ResumeLayout(false);
        }
    }
}
