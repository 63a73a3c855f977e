/*
 * Four integer edges, left, top, right and bottom, each zero by default.
 */
namespace PrineNex.Common.Windows.Controls.GdiLib
{
    public struct Border
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
