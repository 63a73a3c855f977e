/*
 * Prints pages by computing, once per job, a printing area from the printer's physical margins and
 * the page margins. Each page is clipped to that area; PrintPageContent is raised for the part
 * left between Header and Footer, and an optional frame is drawn around it. OnBeginPrint resets
 * the page index, the preview flag and the printing date, and forces the area to be measured again
 * on the next page. Header and Footer read PageIndex, Pages, PrintingDate, Author and File back
 * from this document when they fill in their markers.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;


using PrineNex.Common.Internal;

namespace PrineNex.Common.Windows.Forms.Printing
{
	[ToolboxItem(false), DesignTimeVisible(false)]
	public class ExtendedPrintDocument : PrintDocument
	{
		/* Public Events */
		[Description("Occurs when the output to print for the content of the current page is needed.")]
		public event PrintPageContentEventHandler PrintPageContent;
        

		/* Private Attributes */
        

		private RectangleF _printingArea;
		private bool      _isPrintingAreaInitialized;
		private Header    _header;
		private Footer    _footer;
        private bool      _mustPrintFrame;
        private RectangleF _frameArea;
        private int        _pageIndex;
        private bool       _preview;
		private string _author;
		private string _file;
		private bool _isOverThenDownOrder = true;
		/// <summary>
		/// Until SetPages is called, an AllPages job prints two pages, because HasMorePages
		/// compares the advanced index with this count.
		/// </summary>
		private int _pages = 2; // real value will be recomputed
		private DateTime _printingDate = DateTime.Now;
		///////////////////////////////////////////////////////////////////////////////
        /* Public Methods*/

        /// <summary>
        /// Creates an instance of the extended print document.
        /// </summary>
		public ExtendedPrintDocument()
		{}
        /// <summary>
        /// Creates an instance of the extended print document.
        /// </summary>
        /// <param name="settings"></param>
		public ExtendedPrintDocument(PageSettings settings)
		{
			DefaultPageSettings = settings;
		}
        /// <summary>
        /// Event raiser for PrintPage
        /// </summary>
        /// <param name="ppea"></param>
        [SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
        protected override void OnPrintPage(PrintPageEventArgs ppea)
        {
	        // The area is measured only on the first page of a job, and OnBeginPrint clears the
	        // flag again.
	        if (!_isPrintingAreaInitialized)
	        {
		        InitializeMargins(ppea);
		        if  (PrinterSettings.PrintRange == PrintRange.SomePages)
		        {
			        // The index is zero-based, so printing pages 3 to 5 starts at index 2, and the
			        // footer's page marker shows 3.
			        _pageIndex = PrinterSettings.FromPage - 1;
		        }
		        _isPrintingAreaInitialized = true;
	        }
	        // A zero-width or zero-height area ends the job at once, with no content, header or
	        // footer drawn.
	        if (_printingArea.Width != 0 && _printingArea.Height != 0)
	        {
		        base.OnPrintPage(ppea);

				Graphics g = ppea.Graphics;
				// The outer state restores the clip to the printing area. The inner state keeps
				// the tighter content clip away from the header and footer.
				GraphicsState gsm = g.Save();

				g.IntersectClip(_printingArea);

				RectangleF rf = ClientPrintingArea;
				// The frame is reset to the content area on every page, so a FrameSize set by a
				// PrintPageContent handler lasts for that page only.
				_frameArea = ClientPrintingArea;

				GraphicsState gs = g.Save();
				if (rf.Width != 0 && rf.Height != 0)
				{
					g.IntersectClip(rf);
					OnPrintPageContent(ppea);
				}

				g.Restore(gs);

                PrintHeader(g);
                PrintFooter(g);
                
                g.Restore(gsm);
                
                // The frame is drawn after the outer state is restored, so it is not clipped to
                // the printing area.
                if (MustPrintFrame)
                {
                    Pen p = Pens.Black;
                    g.DrawRectangle(p, _frameArea.X, _frameArea.Y, 
                                       _frameArea.Width, _frameArea.Height);
                }
                
                // The index is advanced before the test. With Pages = 3, printing index 2 makes it
                // 3 and stops the job. With ToPage = 5, printing index 4 makes it 5 and stops the
                // job.
                _pageIndex++;
                switch (base.PrinterSettings.PrintRange)
                {
                    case PrintRange.AllPages:
                        ppea.HasMorePages = _pageIndex < Pages;
                        break;
                    case PrintRange.SomePages:
                        ppea.HasMorePages = _pageIndex < base.PrinterSettings.ToPage;
                        break;
                    case PrintRange.Selection:
                        throw new NotSupportedException("PrintRange.Selection not supported");
                }
	        }
	        else
	        {
		        ppea.HasMorePages = false;
	        }
	        if (!ppea.HasMorePages)
	        {
		        // When the last page is done, the index goes back to zero for the next job.
		        _pageIndex = 0;
	        }
        }
        /// <summary>
        /// Raises the BeginPrint event. It is called before the first page of the document prints.
        /// </summary>
        /// <param name="ev"></param>
        protected override void OnBeginPrint(PrintEventArgs ev)
        {
	        base.OnBeginPrint(ev);
            // Preview output is not shifted by the physical offsets in GetActualPrintingArea.
            _preview = ev.PrintAction == PrintAction.PrintToPreview;
	        _pageIndex = 0;
	        _isPrintingAreaInitialized = false;
			// The date is taken once per job, so every page shows the same date and time.
			_printingDate = DateTime.Now;
        }
		protected virtual void OnPrintPageContent(PrintPageEventArgs e)
		{
			// Handlers get the page Graphics already clipped to ClientPrintingArea.
			if (PrintPageContent != null)
				PrintPageContent(this, e);
		}
		///////////////////////////////////////////////////////////////////////////////
        /* Public Properties */

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RectangleF PrintingArea
        {
            get { return _printingArea; }
        }
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RectangleF ClientPrintingArea
		{
			get
			{
				RectangleF rf = _printingArea;
				float rfHeight = 0;
				if (Header != null)
				{
					// The header height is capped at the area height, and adding the footer is
					// capped again, so the result height is never negative. For example, an area
					// 1000 high with a header of 50 and a footer of 40 gives Y moved down by 50
					// and a height of 910. With a header and footer of 600 each, the height is 0
					// and no content is printed.
					rfHeight = Math.Min(_printingArea.Height, Header.Height);
					rf.Y += rfHeight;
				}
				if (Footer != null)
				{
					rfHeight = Math.Min(_printingArea.Height, rfHeight + Footer.Height);
				}
				rf.Height = Math.Max(0, rf.Height - rfHeight);
				return rf;
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RectangleF FrameSize
		{
			get { return _frameArea; }
			set { _frameArea = value; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Pages
		{
			get { return _pages; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PageIndex
		{
			// The index is zero-based; the page marker shows PageIndex + 1.
			get { return _pageIndex; }
		}
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime PrintingDate
        {
            get { return _printingDate; }
        }
		[Browsable(true), Category("Appearance")]
		[Description("The author of the document.")]
		public string Author
		{
			get { return _author; }
			set { _author = value; }
		}
		[Browsable(true), Category("Appearance")]
		[Description("The name of the file associated with the document.")]
		public string File
		{
			get { return _file; }
			set { _file = value; }
		}
		/// <summary>
		/// The header of the document.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Header Header
		{
			get { return _header; }
			set { _header = value; }
		}

		/// <summary>
		/// The footer of the document.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Footer Footer
		{
			get { return _footer; }
			set { _footer = value; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
		public bool MustPrintFrame
		{
			get { return _mustPrintFrame; }
			set { _mustPrintFrame = value; }
		}
		[Browsable(true)]
		[Category("Appearance")]
		[Description("Indicates whether the pages are numbered horizontally then vertically.")]
		public bool IsOverThenDownOrder
		{
			get {return _isOverThenDownOrder;}
			set {_isOverThenDownOrder = value;}
		}
        /* Protected methods */
        protected void SetPages(int pages)
        {
	        // Subclasses set the page count here; for AllPages it is what stops the page loop.
	        _pages = pages;
        }
		/// <summary>
		/// Prints the text of the header.
		/// </summary>
		/// <param name="g"></param>
		protected virtual void PrintHeader(Graphics g)
		{
			if (Header == null) 
				return;

			RectangleF rf = _printingArea;
			// The header takes the top of the printing area at its own height, and the footer
			// takes the bottom. Each one clips itself to that rectangle.
			rf.Height = Header.Height;

			Header.Print(g, rf, this);
		}

		/// <summary>
		/// Prints the text of the footer.
		/// </summary>
		/// <param name="g"></param>
		protected virtual void PrintFooter(Graphics g)
		{
			if (Footer == null) 
				return;

			int  height = Footer.Height;
			RectangleF rf = _printingArea;
			rf.Y = rf.Bottom - height;
			rf.Height = height;

			Footer.Print(g, rf, this);
		}


		///////////////////////////////////////////////////////////////////////////////
		/* Private Methods */

        private void InitializeMargins(PrintPageEventArgs ppea)
        {
	        _printingArea = GetActualPrintingArea(ppea);
        }

        /// <summary>
        /// Computes the area to print into
        /// </summary>
        /// <param name="ppea"></param>
        /// <returns></returns>
        private RectangleF GetActualPrintingArea(PrintPageEventArgs ppea)
        {
	        float left = 0;
	        float top = 0;
	        float right = 0;
	        float bottom = 0;
            // The HDC is released right after the margins are read, before anything is drawn with
            // this Graphics.
            IntPtr hdc = ppea.Graphics.GetHdc();
	        GetPhysicalMargins(hdc, ref left, ref top, ref right, ref bottom);
	        ppea.Graphics.ReleaseHdc(hdc);
			// actual viewing area of display
	        float x = left > ppea.MarginBounds.X ? left : ppea.MarginBounds.X;
	        float y = top > ppea.MarginBounds.Y ? top : ppea.MarginBounds.Y;
	        float width = (right < x + ppea.MarginBounds.Width ? right : ppea.MarginBounds.Right) - x;
	        float height = (bottom < y + ppea.MarginBounds.Height ? bottom : ppea.MarginBounds.Bottom) - y;
	        RectangleF printingArea = new RectangleF(x, y, width, height);
			printingArea.Intersect(ppea.PageBounds);
	        if (!_preview)
	        {
		        // When not in preview, the area is moved by the physical offsets. This puts it in
		        // coordinates measured from the printable corner, not from the page corner.
		        printingArea.Offset(-left, -top);
	        }
	        return printingArea;
        }

		/// <summary>
		/// Gets physical margins of the printer
		/// </summary>
		/// <param name="hDC"></param>
		/// <param name="left"></param>
		/// <param name="top"></param>
		/// <param name="right"></param>
		/// <param name="bottom"></param>
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
        private void GetPhysicalMargins(IntPtr hDC, ref float left,
			ref float top, ref float right, ref float bottom)
		{
			// gets the physical offsets of the printable area in device pixels
			float offsetX = Convert.ToSingle(UnsafeNativeMethods.GetDeviceCaps(hDC, (int) DeviceCaps.PHYSICALOFFSETX));
			// The offsets and resolutions are in device pixels. HORZSIZE and VERTSIZE are in
			// millimetres, and dividing by 25.4 turns them into inches.
			float offsetY = Convert.ToSingle(UnsafeNativeMethods.GetDeviceCaps(hDC, (int) DeviceCaps.PHYSICALOFFSETY));
			// gets number of physical pixels of device area
			float horzRes = Convert.ToSingle(UnsafeNativeMethods.GetDeviceCaps(hDC, (int) DeviceCaps.HORZRES));
			float vertRes = Convert.ToSingle(UnsafeNativeMethods.GetDeviceCaps(hDC, (int) DeviceCaps.VERTRES));
			// gets the size of the device area in inches
			float sizeW = Convert.ToSingle(UnsafeNativeMethods.GetDeviceCaps(hDC, (int) DeviceCaps.HORZSIZE)) / 25.4F;
			float sizeH = Convert.ToSingle(UnsafeNativeMethods.GetDeviceCaps(hDC, (int) DeviceCaps.VERTSIZE)) / 25.4F;

			// sets conversion factors
			float xPixPerIn = horzRes/sizeW;
			float yPixPerIn = vertRes/sizeH;

			// sets output fields
			left = offsetX / xPixPerIn * 100F;
			// The results are in hundredths of an inch, the unit of MarginBounds. For example, an
			// offset of 50 pixels at 600 pixels per inch gives 50 / 600 × 100 ≈ 8.33. Right and
			// bottom add the printable width and height to that offset.
			top = offsetY / yPixPerIn * 100F;
			right = left + (sizeW * 100F);
			bottom = top + (sizeH * 100F);
        }
    }
}
