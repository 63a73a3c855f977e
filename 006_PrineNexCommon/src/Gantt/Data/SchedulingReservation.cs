/*
 * Reservation created by ProjectSchedulingModel.NewReservation; its only addition is GanttModel,
 * the base model cast to ProjectSchedulingModel.
 */
namespace PrineNex.Common.Gantt.Data
{
	public class SchedulingReservation : SimpleReservation
	{
		protected internal SchedulingReservation(ProjectSchedulingModel model, SchedulingActivity activity, SchedulingResource resource) : base(model, activity, resource)
		{

		}

		[GanttProperty(false, false)]
		public ProjectSchedulingModel GanttModel
		{
          get
          {
            return (ProjectSchedulingModel)base.GanttModel;
          }
		}
	}
}
