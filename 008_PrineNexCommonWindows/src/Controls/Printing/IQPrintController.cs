/*
 * A print controller that makes every page draw onto one Graphics object given at construction.
 * Each page's event args are rebuilt around that object with the original margins, page bounds and
 * settings, and the same object is returned to the caller.
 */
using System.Drawing;
using System.Drawing.Printing;

namespace PrineNex.Common.Windows.Controls.Printing {
    public class IQPrintController : PrintController {
        private Graphics graphics;

        public IQPrintController(Graphics g) {
            graphics = g;
        }

        public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e) {
            e = new PrintPageEventArgs(graphics, e.MarginBounds,
                    e.PageBounds, e.PageSettings);
            base.OnStartPage(document, e);
            return graphics;
        }
    }
}
