using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Collections.Specialized;
using System.Drawing.Design;

using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Forms.Printing
{
	/// <summary>
	///     Provides a base implementation for a header or footer, which is
	///     printed at the top or bottom of each printed page.
	/// </summary>
	/// <remarks>
	///     The left, center and right text of a header or footer can contain 
	///     the following markers, which are replaced by their respective values 
	///     when the texts are printed.
	///     <list type="table">
	///         <listheader>
	///             <term>Marker</term>
	///             <description>Replacement</description>
	///         </listheader>
	///         <item>
	///             <term><see cref="PagePattern"/></term>
	///             <description>Page index</description>
	///         </item>
	///         <item>
	///             <term><see cref="PagesPattern"/></term>
	///             <description>Page count</description>
	///         </item>
	///         <item>
	///             <term><see cref="DatePattern"/></term>
	///             <description>Print date</description>
	///         </item>
	///         <item>
	///             <term><see cref="TimePattern"/></term>
	///             <description>Print time</description>
	///         </item>
	///         <item>
	///             <term><see cref="FileNamePattern"/></term>
	///             <description>File name</description>
	///         </item>
	///         <item>
	///             <term><see cref="DocumentPattern"/></term>
	///             <description>Document title</description>
	///         </item>
    ///         <item>
    ///             <term><see cref="AuthorPattern"/></term>
    ///             <description>Document author</description>
    ///         </item>
    ///     </list>
	/// </remarks>
	public abstract class HeaderFooter : ICloneable
	{
		///////////////////////////////////////////////////////////////////////////////
        /* Public Members */

        public static readonly string PagePattern;
        public static readonly string PagesPattern;
        public static readonly string DatePattern;
        public static readonly string TimePattern;
        public static readonly string FileNamePattern;
        public static readonly string DocumentPattern;
        public static readonly string AuthorPattern;

        ///////////////////////////////////////////////////////////////////////////////
        /* Private Members */

		static HeaderFooter()
		{
            PagePattern = IQResourceManager.StringResources.GetString("Printing.pagePattern");
            PagesPattern = IQResourceManager.StringResources.GetString("Printing.pagesPattern");
            DatePattern = IQResourceManager.StringResources.GetString("Printing.datePattern");
            TimePattern = IQResourceManager.StringResources.GetString("Printing.timePattern");
            FileNamePattern = IQResourceManager.StringResources.GetString("Printing.fileNamePattern");
            DocumentPattern = IQResourceManager.StringResources.GetString("Printing.documentPattern");
            AuthorPattern = IQResourceManager.StringResources.GetString("Printing.authorPattern");

            _Substitutions = new ListDictionary();
			
			AddPattern(PagePattern, new GetReplacingValue(GetPageIndex));
            AddPattern(PagesPattern, new GetReplacingValue(GetPages));
            AddPattern(DatePattern, new GetReplacingValue(GetDate));
            AddPattern(TimePattern, new GetReplacingValue(GetTime));
            AddPattern(FileNamePattern, new GetReplacingValue(GetFile));
            AddPattern(DocumentPattern, new GetReplacingValue(GetDocument));
            AddPattern(AuthorPattern, new GetReplacingValue(GetAuthor));
		}

        private string _leftText;
        private Font   _leftFont = Control.DefaultFont;
        private string _centerText;
		private Font   _centerFont = Control.DefaultFont;
		private string _rightText;
		private Font   _rightFont = Control.DefaultFont;
        private int    _height;
		private Color _color = Color.Black;
        private StringAlignment _alignment;
		
		/// <summary>
		/// Creates a default instance of the HeaderFooter class.
		/// </summary>
		protected HeaderFooter()
		{
			// Empty texts give a height of 0, so this constructor does not need to call
			// ComputeHeight.
			_leftText = "";
			_centerText = "";
			_rightText = "";
		}

		/// <summary>
		/// Creates an initialized instance of the HeaderFooter class.
		/// </summary>
		/// <param name="left">The left part of the footer.</param>
		/// <param name="center">The center part of the footer.</param>
		/// <param name="right">The right part of the footer.</param>
        protected HeaderFooter(string left, string center, string right)
		{
			_leftText = left;
			_centerText = center;
			_rightText = right;
            ComputeHeight();
		}

		/// <summary>
		/// Gets or sets the font of left label.
		/// </summary>
		public Font LeftFont
		{
			get {return _leftFont;}
			set
			{
				_leftFont = value;
				ComputeHeight();
			}
		}

		/// <summary>
		/// Gets or sets the font of center part.
		/// </summary>
		public Font CenterFont
		{
			get {return _centerFont;}
			set 
			{
				_centerFont = value;
				ComputeHeight();
			}
	
		}

		/// <summary>
		/// Gets or sets the font of right part.
		/// </summary>
		public Font RightFont
		{
			get {return _rightFont;}
			set 
			{
				_rightFont = value;
				ComputeHeight();
			}
		}

		/// <summary>
		/// Gets or sets the left page footer/header text.
		/// </summary>
		public string LeftText
		{
			get {return _leftText;}
			set 
			{
				_leftText = value;
                ComputeHeight();
			}
		}

		/// <summary>
		/// Gets or sets the center page footer/header text.
		/// </summary>
		public string CenterText
		{
			get {return _centerText;}
			set 
			{
				_centerText = value;
                ComputeHeight();
			}

		}

		/// <summary>
		/// Gets or sets the right page footer/header text.
		/// </summary>
		public string RightText
		{
			get {return _rightText;}
			set 
			{
				_rightText = value;
                ComputeHeight();
			}
		}

        /// <summary>
        /// Gets the height of the header or footer.
        /// </summary>
        public int Height
        {
            get { return _height; }
        }

		/// <summary>
		/// Gets or sets the text color.
		/// </summary>
		public Color Color
		{
			get {return _color;}
			set {_color = value;}
		}

        /// <summary>
        /// Gets or sets the vertical alignment of the header or footer.
        /// </summary>
        public StringAlignment LineAlignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }

        /// <summary>
        /// Prints the header or footer into the specified rectangle.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="bounds"></param>
        /// <param name="doc"></param>
        public void Print(Graphics g, RectangleF bounds, ExtendedPrintDocument doc)
		{
            // The caller's clip is put back in finally so that text drawn here cannot change the
            // clip used for the rest of the page.
            Region old = g.Clip;
            g.IntersectClip(bounds);
            Brush brush = new SolidBrush(Color);
            StringFormat format = new StringFormat();
            format.Trimming = StringTrimming.EllipsisCharacter;
            format.LineAlignment = LineAlignment;
            // All three texts are drawn into the same full-width rectangle; only the horizontal
            // alignment differs, so long texts can overlap one another.
            RectangleF area = bounds;

            try
            {
				if (_leftText != null && _leftText.Length > 0)
				{
                    format.Alignment = StringAlignment.Near;
                    string text = Substitute(_leftText, doc);
                    g.DrawString(text, _leftFont, brush, area, format);
				}
				if (_centerText != null && _centerText.Length > 0)
				{
                    format.Alignment = StringAlignment.Center;
                    string text = Substitute(_centerText, doc);
                    g.DrawString(text, _centerFont, brush, area, format);
				}
				if (_rightText != null && _rightText.Length > 0)
				{
                    format.Alignment = StringAlignment.Far;
                    string text = Substitute(_rightText, doc);
                    g.DrawString(text, _rightFont, brush, area, format);
				}
            }
            finally
            {
                format.Dispose();
                brush.Dispose();
                g.Clip = old;
            }
        }

        private delegate string GetReplacingValue(ExtendedPrintDocument document);

        private static ListDictionary _Substitutions;

		/// <summary>
		/// Adds a substitution to the pattern-value dictionary.
		/// </summary>
		/// <param name="pattern"></param>
		/// <param name="func"></param>
		private static void AddPattern(string pattern, GetReplacingValue func)
		{
			_Substitutions.Add(pattern, func);
		}

		/// <summary>
		/// Height is the tallest of the three parts, measured as font height times line count. For
		/// example, a 2-line left text in a 14-pixel font against a 1-line center text in a
		/// 20-pixel font gives 28. Every setter calls this method so Height stays current.
		/// </summary>
		private void ComputeHeight()
		{
            _height = 0;
            if (_leftText != null && _leftText.Length > 0)
            {
                _height = _leftFont.Height * GetNumberOfLines(_leftText);
            }
            if (_centerText != null && _centerText.Length > 0)
            {
                _height = Math.Max(_height, _centerFont.Height * GetNumberOfLines(_centerText));
            }
            if (_rightText != null && _rightText.Length > 0)
            {
                _height = Math.Max(_height, _rightFont.Height * GetNumberOfLines(_rightText));
            }
		}

		/// <summary>
		/// Gets the number of lines in the current string, * \n are end of line characters *.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
        private int GetNumberOfLines(string s)
		{
            int lines = 0;
            int pos = 0;
            int pos2 = 0;
            
            // Counts '\n' characters. "a\nb" gives 2 lines, and a trailing "\n" adds an empty last
            // line.
            while ( (pos < s.Length) && (pos2 = s.IndexOf('\n', pos)) != -1 )
            {
                lines++;
                pos = pos2 + 1;
            }
            return lines + 1;
		}


		/// <summary>
		/// Every registered marker is replaced on each call, so a text without markers still runs
		/// through every replacement function.
		/// </summary>
		private string Substitute(string original, ExtendedPrintDocument doc)
		{
			string text = original;
            foreach ( string key in _Substitutions.Keys )
            {
                string s = ((GetReplacingValue)_Substitutions[key])(doc);
                text = text.Replace(key, s);
            }
			return text;
		}

		private static string GetPageIndex(ExtendedPrintDocument doc) 
		{
			return (doc.PageIndex + 1).ToString();
		}
		private static string GetPages(ExtendedPrintDocument doc) 
		{
			return doc.Pages.ToString();
		}
		private static string GetDate(ExtendedPrintDocument doc)
		{
			return doc.PrintingDate.ToString("D", System.Globalization.CultureInfo.CurrentCulture);
		}
		private static string GetTime(ExtendedPrintDocument doc)
		{
			return doc.PrintingDate.ToString("T", System.Globalization.CultureInfo.CurrentCulture);
		}
		private static string GetFile(ExtendedPrintDocument doc)
		{
			return doc.File != null ? doc.File : "";
		}
        private static string GetAuthor(ExtendedPrintDocument doc)
        {
            return doc.Author != null ? doc.Author : "";
        }
        private static string GetDocument(ExtendedPrintDocument doc)
		{
			return doc.DocumentName != null ? doc.DocumentName : "";
		}

		/// <summary>
		/// Clones the current HeaderFooter instance.
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// The copy is shallow: the fonts are shared with the original, not copied.
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Converts the current instance to string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
            return (_leftText == null ? "" : _leftText) + ";" + 
                    (_centerText == null ? "" : _centerText) + ";" + 
                    (_rightText == null ? "" : _rightText);
		}

        /// <summary>
        /// Converts the current instance to string, replacing patterns by their values.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        internal string ToString(ExtendedPrintDocument document)
        {
            // Produces a one-line summary of the settings, for example for display, with no real
            // page to refer to.
            if ((LeftText == null || LeftText.Length == 0) && 
                (RightText == null || RightText.Length == 0) &&
                (CenterText == null || CenterText.Length == 0))
            {
                return IQResourceManager.StringResources.GetString("Printing.none");
            }
            
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool addSeparator = false;
            
            if (LeftText != null && LeftText.Length > 0)
            {
                // There is no page count and no page yet, so the count shows as "?" and the page
                // as 1. This is done before Substitute runs, so those two markers are not filled
                // from the document.
                string s = LeftText.Replace(PagesPattern, "?").Replace(PagePattern, "1");
                sb.Append(Substitute(s, document));
                addSeparator = true;
            }
			
            if (CenterText != null && CenterText.Length > 0)
            {
                if (addSeparator)
                {
                    sb.Append(" , ");
                }
                string s = CenterText.Replace(PagesPattern, "?").Replace(PagePattern, "1");
                sb.Append(Substitute(s, document));
                addSeparator = true;
            }

            if (RightText != null && RightText.Length > 0)
            {
                if (addSeparator)
                {
                    sb.Append(" , ");
                }
                string s = RightText.Replace(PagesPattern, "?").Replace(PagePattern, "1");
                sb.Append(Substitute(s, document));
            }
            return sb.ToString();
        }
	}
	/// <summary>
	/// Represents the header of a printable document.
	/// </summary>
	/// <remarks>
	/// The Header class provides support for printing a header of a page,
	/// such as the page count or more. Header texts can have alignment, 
	/// colors and font styles.
	/// </remarks>
	/// <example>
	/// <code>
	///		Header cs = new Header();
	///		Header vb = new Header( "left", "center", "right" );
	/// </code>
	/// </example>
	public class Header : HeaderFooter
	{
        /// <summary>
        /// Initializes a new instance of the Header class.
        /// </summary>
		public Header()
		{}

        /// <summary>
        /// Initializes a new instance of the Header class using the specified header texts.
        /// </summary>
        /// <param name="left">The text at the left of the header.</param>
        /// <param name="center">The text at the center of the header.</param>
        /// <param name="right">The text at the right of the header.</param>
        public Header(string left, string center, string right) : base(left, center, right)
		{}
	}

	/// <summary>
	/// Represents the footer of a printable document.
	/// </summary>
	/// <remarks>
	/// The Footer class provides support for printing a footer of a page,
	/// such as the page count or more. Footer texts can have alignment, 
	/// colors and font styles.
	/// </remarks>
	/// <example>
	/// <code>
	///		Footer cs = new Footer();
	///		Footer vb = new Footer( "left", "center", "right" );
	/// </code>
	/// </example>
	public class Footer : HeaderFooter
	{
        /// <summary>
        /// Initializes a new instance of the Footer class.
        /// </summary>
        public Footer()
		{
            // Footer text is aligned to the bottom of its rectangle by default, so it sits against
            // the bottom edge of the page.
            LineAlignment = StringAlignment.Far;
		}

        /// <summary>
        /// Initializes a new instance of the Footer class using the specified footer texts.
        /// </summary>
        /// <param name="left">The text at the left of the footer.</param>
        /// <param name="center">The text at the center of the footer.</param>
        /// <param name="right">The text at the right of the footer.</param>
		public Footer(string left, string center, string right) : base(left, center, right)
		{
            LineAlignment = StringAlignment.Far;
        }
	}
}
