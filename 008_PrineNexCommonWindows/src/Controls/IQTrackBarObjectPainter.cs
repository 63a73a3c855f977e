/*
 * Paints track bar labels that have a matching control in the owning IQTrackBar's Labels
 * collection by moving that control over the label's position instead of drawing text. Labels with
 * no matching control, and track bars of any other type, fall back to the skin painter's normal
 * drawing.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace PrineNex.Common.Windows.Controls
{
    internal class IQTrackBarObjectPainter : SkinTrackBarObjectPainter
    {
        public IQTrackBarObjectPainter(ISkinProvider skinProvider) : base(skinProvider)
        {
        }

        public override void DrawObject(ObjectInfoArgs e)
        {
            base.DrawObject(e);
        }

        protected override void DrawLabel(TrackBarObjectInfoArgs e, TrackBarLabelInfo info)
        {
            var repItem = e.ViewInfo.Item as IQRepositoryItemTrackBar;

            var trackBar = repItem?.OwnerEdit as IQTrackBar;

            if (trackBar != null)
            {
                var button = trackBar.Labels.Find(_ => _.Tag.Equals(info.Label));
                if (button != null)
                {
                    // Centers the control on the label bounds, then keeps it inside the track bar.
                    // Example: a 60-wide control on a 20-wide label at X 270 of a 300-wide bar
                    // gives an offset of 20; 270+60+20 exceeds 300, so the offset becomes 30 and
                    // the right edge lands at 300.
                    int xpAdj = (button.Width - info.Bounds.Width) / 2;
                    int ypAdj = (button.Height - info.Bounds.Height) / 2;
                    xpAdj = info.Bounds.X - xpAdj < 0 ? 0 : xpAdj;
                    xpAdj = info.Bounds.X + button.Width + xpAdj > trackBar.Width ?
                        info.Bounds.X + button.Width - trackBar.Width : xpAdj;

                    button.Text = info.Label.Label;
                    button.Location = new Point(info.Bounds.X - xpAdj, info.Bounds.Y - ypAdj);
                    button.BringToFront();
                    // The control is added only once, so later paints move the existing control
                    // instead of adding a duplicate.
                    if (!trackBar.Controls.Contains(button))
                        trackBar.Controls.Add(button);
                }
                else
                {
                    base.DrawLabel(e, info);
                }
            }
            else
            {
                base.DrawLabel(e, info);
            }

        }
    }
}
