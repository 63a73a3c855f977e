using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Print preview window for a document: every page gets a header (the document header, the
    /// project name and number) and a footer (the user, the print date and the page number).
    /// The window prints on request and is disposed when it closes.
    /// </summary>
    public class IQPrintDialog : Form
    {
        private readonly PrintPreviewControl _preview;
        private readonly ToolStrip _toolBar;
        private PrintDocument _document;
        private int _pageNumber;

        public IQPrintDialog(string title)
        {
            Text = title;
            Size = new Size(800, 600);
            StartPosition = FormStartPosition.CenterParent;
            _preview = new PrintPreviewControl { Dock = DockStyle.Fill, AutoZoom = true };
            _toolBar = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            ToolStripButton printButton = new ToolStripButton("Print") { Name = "Print" };
            printButton.Click += (s, e) => PrintDocument();
            ToolStripButton closeButton = new ToolStripButton("Close") { Name = "Close" };
            closeButton.Click += (s, e) => Close();
            _toolBar.Items.Add(printButton);
            _toolBar.Items.Add(closeButton);
            Controls.Add(_preview);
            Controls.Add(_toolBar);
        }

        public string DocumentHeader { get; private set; }

        public string ProjectName { get; private set; }

        public string ProjectNumber { get; private set; }

        public string UserName { get; private set; }

        /// <summary>
        /// Shows the document with its header and footer in the preview window.
        /// </summary>
        public void Print(PrintDocument document, string documentHeader, string projectName, string projectNumber, string userName)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            DocumentHeader = documentHeader;
            ProjectName = projectName;
            ProjectNumber = projectNumber;
            UserName = userName;

            _document = document;
            _document.BeginPrint += Document_BeginPrint;
            _document.PrintPage += Document_PrintPage;
            _preview.Document = _document;
            Show();
        }

        /// <summary>
        /// Prints the document on the printer the user picks.
        /// </summary>
        public void PrintDocument()
        {
            using (PrintDialog dialog = new PrintDialog { Document = _document, UseEXDialog = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Mono's preview control leaves its preview controller on the document, which
                    // would print into the preview again; the printer's controller prints.
                    _document.PrintController = new StandardPrintController();
                    _document.Print();
                }
            }
        }

        private void Document_BeginPrint(object sender, PrintEventArgs e)
        {
            _pageNumber = 0;
        }

        /// <summary>
        /// Draws the header above and the footer below the page's margins.
        /// </summary>
        private void Document_PrintPage(object sender, PrintPageEventArgs e)
        {
            _pageNumber++;
            Rectangle margins = e.MarginBounds;
            using (Font font = new Font(FontFamily.GenericSansSerif, 8f))
            using (StringFormat right = new StringFormat { Alignment = StringAlignment.Far })
            {
                float headerTop = Math.Max(0, margins.Top - 2 * font.GetHeight(e.Graphics));
                e.Graphics.DrawString(DocumentHeader ?? string.Empty, font, Brushes.Black, margins.Left, headerTop);
                e.Graphics.DrawString(((ProjectNumber ?? string.Empty) + " " + (ProjectName ?? string.Empty)).Trim(), font, Brushes.Black,
                                      new RectangleF(margins.Left, headerTop, margins.Width, font.GetHeight(e.Graphics)), right);

                float footerTop = margins.Bottom + font.GetHeight(e.Graphics);
                e.Graphics.DrawString((UserName ?? string.Empty) + " " + DateTime.Now.ToShortDateString(), font, Brushes.Black, margins.Left, footerTop);
                e.Graphics.DrawString(_pageNumber.ToString(), font, Brushes.Black,
                                      new RectangleF(margins.Left, footerTop, margins.Width, font.GetHeight(e.Graphics)), right);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (_document != null)
            {
                _document.BeginPrint -= Document_BeginPrint;
                _document.PrintPage -= Document_PrintPage;
            }
            Dispose();
        }
    }
}
