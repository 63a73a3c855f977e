/*
 * Replaces the list box's auto-sizing. When layout is suspended, it estimates the height by
 * wrapping label widths into rows; otherwise it takes the height of ContentPanel. It skips the
 * work during drag and drop and caps the result at MaximumSize.Height.
 */
using System.Windows.Forms;
using PrineNex.Common.Controls;
namespace PrineNex.Common.Windows.Controls
{
    public class IQRelatedProjectinkedListBox : IQLinkedListBox
    {
        protected override void CalculateAutoSize()
        {
            //in case of drag&drop operations we break up here because of performance reasons
            if (_doingDragDropOperation)
                return;

            if (AutoSize)
            {
                int newHeight = ContentPanel.Height;

                if (this.GetLayoutSuspended())
                {
                    newHeight = Labels.Count > 0 ? Labels[0].Height : ControlHelper.DefaultLinkLabelHeight;
                    int width = 0;

                    // With Width 100 and three labels each 40 wide and 20 high, width runs 40, 80,
                    // then 120. At 120 a row is added (height 40) and width restarts at 40, giving
                    // two rows.
                    foreach (Control ctrl in Labels)
                    {
                        width += ctrl.Width;
                        if (width >= Width)
                        {
                            newHeight += ctrl.Height;
                            width = ctrl.Width;
                        }
                    }
                }
                SuspendLayout();

                // A MaximumSize.Height of 0 means there is no cap.
                if (MaximumSize.Height == 0 || newHeight <= MaximumSize.Height)
                    Height = newHeight;
                else
                    Height = MaximumSize.Height;

                ResumeLayout();
            }
        }

    }
}
