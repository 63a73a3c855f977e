using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Windows.Forms;

namespace PrineNex.Common.Gantt.Windows.Forms {
	/// <summary>
	/// Displays a TimeScale and a <see cref="ReservationSheet"/> synchronized in time.
	/// </summary>
	[Description("Displays a TimeScale and a ReservationSheet synchronized in time.")]
	public class ScrollReservationSheet : ScrollGanttSheet {

		/// <summary>
		/// Create a new ScrollReservationSheet.
		/// </summary>
		public ScrollReservationSheet() {
		}

		/// <summary>
		/// Gets the <see cref="ReservationSheet"/> displaying the reservations.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), Browsable(false)]
		public new ReservationSheet GanttSheet {
			// The cast holds because CreateGanttSheet below always returns a ReservationSheet, so
			// base.GanttSheet is one whenever the base class built it from that method.
			get { return (ReservationSheet)base.GanttSheet; }
		}

		/// <summary>
		/// Create the <see cref="ReservationSheet"/>.
		/// </summary>
		/// <returns></returns>
		protected override GanttSheet CreateGanttSheet() {
			// Overriding this factory is what makes the base class hold a ReservationSheet; the
			// GanttSheet property above relies on it.
			return new ReservationSheet();
		}

		/// <summary>
		/// Gets or sets the controller creating the resource rows shown in the GanttSheet. It also
		/// informs the GanttSheet and TimeScale if something changes.
		/// </summary>
		/// <value>If no RowController is set this property returns <c>null</c>.</value>
		[Category("Data"), Description("The row controller of the reservation sheet."), DefaultValue(null)]
		public new IResourceRowController RowController {
			// The cast fails unless the controller in base.RowController is an
			// IResourceRowController, so the base should only receive one through this setter.
			get { return (IResourceRowController)base.RowController; }
			set { base.RowController = value; }
		}
	}
}
