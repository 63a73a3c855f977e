namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The reservation class of a <see cref="SimpleGanttModel"/>.
	/// </summary>
	public class SimpleReservation : BaseReservation
	{
		/// <summary>
		/// Creates a reservation of the given model; add it to the model to make it part of it.
		/// </summary>
		protected internal SimpleReservation(SimpleGanttModel model, IActivity activity, IResource resource)
			: base(model, activity, resource)
		{
		}
	}
}
