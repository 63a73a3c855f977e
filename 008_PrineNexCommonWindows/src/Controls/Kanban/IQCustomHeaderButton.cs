/*
 * Extends a DevExpress custom header button with its own Click event, which is raised only when
 * OnClick is called, and with a way to get the button's rectangle on screen.
 */
using System;
using System.Drawing;
using System.Linq;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors.ButtonPanel;

namespace PrineNex.Common.Windows.Controls.Kanban {
    public class IQCustomHeaderButton : CustomHeaderButton {
        public event EventHandler Click;

        public virtual void OnClick() {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }

        public CustomHeaderButtonTypes Type { get; set; }

        public Rectangle GetScreenBounds() {
            // Finds this button's view info in its owner's button list, then converts the
            // panel-relative top-left corner to screen coordinates; width and height are copied
            // unchanged.
            var info = GetOwner().ViewInfo.Buttons.FirstOrDefault(b => b.Button == this);

            return new Rectangle(
                (info.ButtonPanelOwner as System.Windows.Forms.Control).PointToScreen(new Point(info.Bounds.X, info.Bounds.Y)),
                new Size(info.Bounds.Width, info.Bounds.Height));
        }
    }
}
