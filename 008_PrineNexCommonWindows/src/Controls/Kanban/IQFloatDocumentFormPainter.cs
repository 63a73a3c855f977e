/*
 * Paints the caption of a floating kanban document. The skin draws the normal caption background
 * first; then, while the linked document reports itself selected, a rectangle in the selection
 * color is filled on top of it. The color is read once, when the painter is constructed, from the
 * current Outlook style.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Docking2010;
using PrineNex.Common.Windows.Outlook;

namespace PrineNex.Common.Windows.Controls.Kanban {
    public class IQFloatDocumentFormPainter : FloatDocumentFormSkinPainter {
        private System.Drawing.Color _selectionColor;
        private IQKanbanDocument _document;

        public IQFloatDocumentFormPainter(ISkinProvider provider, IQKanbanDocument document) : base(provider) {
            this._document = document;

            _selectionColor = OutlookAppConfig.CurrentStyle.GetSelectionColor();
        }

        protected override void DrawCaptionBackground(GraphicsCache cache, FloatDocumentFormInfo info) {
            base.DrawCaptionBackground(cache, info);

            if (_document.GetSelected()) {
                // The fill is inset by 3 pixels on every side: a 200x24 caption gets a 194x18 fill
                // starting at (X+3, Y+3).
                int spacer = 3;

                Rectangle bounds = new Rectangle(
                    info.bounds.X + spacer,
                    info.bounds.Y + spacer,
                    info.bounds.Width - 2 * spacer,
                    info.bounds.Height - 2 * spacer);

                cache.FillRectangle(_selectionColor, bounds);
            }
        }
    }
}
