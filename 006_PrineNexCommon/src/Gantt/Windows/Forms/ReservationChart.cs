using PrineNex.Common.Gantt.Data;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace PrineNex.Common.Gantt.Windows.Forms {
	/// <summary>
	/// Displays a Gantt chart of reservations.
	/// </summary>
	[Description("Displays a Gantt chart of reservations.")]
	public class ReservationChart : HierarchyChart, IReservationRowController {

		/// <summary>
		/// Create a new ReservationChart.
		/// </summary>
		public ReservationChart() {
		}

		#region controls

		/// <summary>
		/// Gets the <see cref="ReservationTable"/> displaying the reservations and their hierarchy.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), Browsable(false)]
		public new ReservationTable GanttTable {
			// Safe to cast only while CreateGanttTable returns a ReservationTable; changing that
			// factory breaks this getter.
			get { return (ReservationTable)base.GanttTable; }
		}

		/// <summary>
		/// Create the <see cref="ReservationTable"/>.
		/// </summary>
		/// <returns></returns>
		protected override GanttTable CreateGanttTable() {
			// The table is built with null; what that argument means is left to ReservationTable.
			return new ReservationTable(null);
		}

		/// <summary>
		/// Gets the <see cref="ReservationSheet"/> displaying the reservations.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), Browsable(false)]
		public new ReservationSheet GanttSheet {
			// The sheet comes from the ScrollReservationSheet made in CreateScrollGanttSheet,
			// whose own factory returns a ReservationSheet; both overrides must stay in step for
			// this cast.
			get { return (ReservationSheet)base.GanttSheet; }
		}

		/// <summary>
		/// Create the <see cref="ScrollReservationSheet"/>.
		/// </summary>
		/// <returns></returns>
		protected override ScrollGanttSheet CreateScrollGanttSheet() {
			// Returning the reservation variant here makes the embedded sheet a ReservationSheet,
			// so the GanttSheet getter above works.
			return new ScrollReservationSheet();
		}

		#endregion

		#region reservation rows

		/// <summary>
		/// Get the reservation at the given row
		/// </summary>
		/// <param name="rowIndex">0-based index into the visible rows.</param>
		/// <returns>The reservation at the given row.</returns>
		public IReservation GetReservationAt(int rowIndex) {
			// The index counts visible rows only, so rows hidden or collapsed in the table are
			// skipped when counting.
			return GanttTable.GetReservationAt(rowIndex);
		}

		/// <summary>
		/// Gets the currently selected reservations or an empty list.
		/// </summary>
		/// <returns>The currently selected reservations or an empty list.</returns>
		public IReservation[] GetSelectedReservations() {
			return GanttTable.GetSelectedReservations();
		}

		/// <summary>
		/// Gets the current reservation (the one with the focus) or <c>null</c>.
		/// </summary>
		/// <returns>The reservation under the current node or <c>null</c></returns>
		public IReservation GetCurrentReservation() {
			return GanttTable.GetCurrentReservation();
		}

		/// <summary>
		/// Gets the height of a reservation row.
		/// </summary>
		/// <param name="reservation">The reservation for which to get the height.</param>
		/// <returns>The reservation node's height in points.</returns>
		public int GetRowHeight(IReservation reservation) {
			// Heights are read from and written to the table, which keeps table and sheet rows
			// aligned.
			return GanttTable.GetRowHeight(reservation);
		}

		/// <summary>
		/// Sets the height of a reservation row.
		/// </summary>
		/// <param name="reservation">The reservation for which to set the height.</param>
		/// <param name="height">The reservation node's height in points.</param>
		public void SetRowHeight(IReservation reservation, int height) {
			GanttTable.SetRowHeight(reservation, height);
		}

		/// <summary>
		/// Checks whether a certain reservation is visible.
		/// </summary>
		/// <param name="reservation">The reservation to check</param>
		/// <returns>Returns true if the reservation is visible.</returns>
		public bool IsRowVisible(IReservation reservation) {
			return GanttTable.IsRowVisible(reservation);
		}

		/// <summary>
		/// Move a reservation up. If this reservation can't be moved up further,
		/// the call is ignored.
		/// </summary>
		/// <param name="reservation">The reservation to move up</param>
		public void MoveReservationUp(IReservation reservation) {
			// Moving a row that is already at the top is ignored rather than reported as an error.
			GanttTable.MoveUp(reservation);
		}

		/// <summary>
		/// Move a reservation down. If this reservation can't be moved down further,
		/// the call is ignored.
		/// </summary>
		/// <param name="reservation">The reservation to move down</param>
		public void MoveReservationDown(IReservation reservation) {
			// Moving a row that is already at the bottom is likewise ignored.
			GanttTable.MoveDown(reservation);
		}
		#endregion

	}
}
