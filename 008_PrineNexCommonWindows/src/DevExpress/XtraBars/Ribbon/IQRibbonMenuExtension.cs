/*
 * Extension methods that switch every item linked in a ribbon page or group off and back on; the
 * page overloads just apply the group overloads to each of the page's groups.
 */
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;

namespace DevExpress.XtraBars.Ribbon
{
    public static class IQRibbonMenuExtension
    {
        public static void Lock(this RibbonPage page)
        {
            foreach (RibbonPageGroup group in page.Groups)
            {
                group.Lock();
            }
        }

        public static void Lock(this RibbonPageGroup group)
        {
            foreach (BarItemLink barItemLink in group.ItemLinks)
            {
                // Enabled is set on the linked item itself, so the change shows wherever else that
                // item is linked, and Unlock later turns on every item, including any that were
                // already off before Lock.
                barItemLink.Item.Enabled = false;
            }
        }

        public static void Unlock(this RibbonPage page)
        {
            foreach (RibbonPageGroup group in page.Groups)
            {
                group.Unlock();
            }
        }

        public static void Unlock(this RibbonPageGroup group)
        {
            foreach (BarItemLink barItemLink in group.ItemLinks)
            {
                barItemLink.Item.Enabled = true;
            }
        }
    }
}
