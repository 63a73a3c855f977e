/*
 * Modes a dialog opens in, from None to ModifySpecial.
 */
namespace PrineNex.Common.Windows.Views
{
    public enum DialogMode
    {
        None, New, Modify, ReadOnly, ModifySpecial
    }
}
