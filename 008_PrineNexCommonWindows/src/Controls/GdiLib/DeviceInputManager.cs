/*
 * Declares the internal DeviceInputManager class, which has no members.
 */
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls.GdiLib
{
    class DeviceInputManager
    {
    }
}
