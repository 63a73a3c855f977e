/*
 * Adds a horizontal alignment and a text value to the UIBox base. Draw and Update only call the
 * base versions, so neither property changes how the box renders here.
 */
using System.Windows.Forms;
using PrineNex.Common.Windows.Controls.GdiLib;

namespace PrineNex.Common.Windows.Controls.IQTimeLineTracesLib {
    class DayHeader : UIBox {
        #region Properties

        public HorizontalAlignment Align { get; set; }
        public string Text { get; set; }

        #endregion

        #region Drawing

        public override void Draw(GraphicsWrapper gw) {
            base.Draw(gw);


        }

        public override void Update(GraphicsWrapper gw) {
            base.Update(gw);
        }

        #endregion
    }
}
