/*
 * Signature for constraint change handlers, such as the one the undo manager subscribes to.
 */
namespace PrineNex.Common.Gantt.Data
{
    public delegate void ConstraintsChangeEventHandler(object sender, ConstraintsChangeEventArgs e);
}
