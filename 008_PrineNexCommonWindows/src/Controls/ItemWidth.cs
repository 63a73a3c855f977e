/*
 * Units for an item width, in pixels or in characters.
 */
namespace PrineNex.Common.Windows.Controls
{
    public enum ItemWidth
    {
        PIXEL, CHARACTER
    }
}
