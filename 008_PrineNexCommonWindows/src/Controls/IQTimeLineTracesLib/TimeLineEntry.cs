/*
 * Adds a horizontal alignment and a TraceJs data object to a UIRow; only this class can set the
 * data object. Update and Draw just pass through to the row's base behavior.
 */
using System.Windows.Forms;
using PrineNex.Common.Windows.Controls.GdiLib;

namespace PrineNex.Common.Windows.Controls.IQTimeLineTracesLib {
    class TimeLineEntry : UIRow {
        public HorizontalAlignment Alignment { get; set; }
        public TraceJs DataObject { get; private set; }

        public override void Update(GraphicsWrapper gw) {
            base.Update(gw);
            
        }

        public override void Draw(GraphicsWrapper gw) {
            base.Draw(gw);
            
        }

        private void DrawEntry(GraphicsWrapper gw) {
            
        }
    }
}
