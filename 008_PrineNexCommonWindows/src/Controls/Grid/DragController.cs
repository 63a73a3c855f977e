namespace PrineNex.Common.Windows.Controls.Grid
{
    /// <summary>
    /// Holds the object of the drag operation under way, so a grid does not start a second drag
    /// while one is running; null when nothing is dragged.
    /// </summary>
    public static class DragController
    {
        public static object DragObject { get; set; }
    }
}
