/*
 * Table layout panel with double buffering turned on to reduce repaint flicker.
 */
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls
{
  public class IQTableLayoutPanel : TableLayoutPanel
  {
    public IQTableLayoutPanel()
    {
      DoubleBuffered = true;
    }
  }
}
