/*
 * Internal callback signature that receives a TimeGrid and returns no value.
 */
namespace PrineNex.Common.Gantt.Windows.Forms
{
	internal delegate void TimeGridChangeHandler(TimeGrid grid);
}
