/*
 * A print document with two layout flags, centering on the page and fitting to the page size; both
 * are switched on at construction.
 */
using System.Drawing.Printing;

namespace PrineNex.Common.Windows.Controls.Printing {
    class IQMindMapPrintDocument : PrintDocument {
        public bool CenterInPage { get; set; }
        public bool FitToPagesize { get; set; }

        public IQMindMapPrintDocument() {
            CenterInPage = true;
            FitToPagesize = true;
        }
    }
}
