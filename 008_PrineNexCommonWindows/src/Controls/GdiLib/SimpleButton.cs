/*
 * Declares SimpleButton as a SimpleBox subtype that adds no members.
 */
using System.Drawing.Drawing2D;
namespace PrineNex.Common.Windows.Controls.GdiLib
{
    internal class SimpleButton : SimpleBox
    {
        public SimpleButton()
        {
        }

    }
}
