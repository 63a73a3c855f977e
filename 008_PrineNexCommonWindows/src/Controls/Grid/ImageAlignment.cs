/*
 * Places a grid image on the left or right side.
 */
namespace PrineNex.Common.Windows.Controls.Grid
{
    public enum ImageAlignment
    {
        Left, Right
    }
}
