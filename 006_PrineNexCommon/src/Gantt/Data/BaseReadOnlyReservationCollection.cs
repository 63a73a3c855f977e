using System;
using System.Globalization;
using System.Text;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The reservations of one activity (or of one resource). Read-only for users: the model
	/// keeps it up to date as reservations are added to or removed from the model.
	/// </summary>
	public class BaseReadOnlyReservationCollection : BaseReadOnlyItemCollection<IReservation>, IFormattable
	{
		private readonly bool _ofActivity;

		/// <summary>
		/// Creates the reservations of an activity (<paramref name="ofActivity"/> true) or of a
		/// resource.
		/// </summary>
		public BaseReadOnlyReservationCollection(bool ofActivity)
		{
			_ofActivity = ofActivity;
		}

		internal void OnReservationAdded(IReservation reservation)
		{
			AddItem(reservation);
		}

		internal void OnReservationRemoved(IReservation reservation)
		{
			RemoveItem(reservation);
		}

		/// <summary>
		/// Returns the names of the reserved resources (for an activity) or of the reserving
		/// activities (for a resource), separated by commas, each followed by its units in
		/// percent when they are not 100%.
		/// </summary>
		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			foreach (IReservation reservation in this)
			{
				object other = _ofActivity ? (object)reservation.Resource : reservation.Activity;
				if (other == null)
					continue;
				if (text.Length != 0)
					text.Append(", ");
				text.Append(other);
				if (reservation.Units != 1f)
					text.Append(" [").Append((reservation.Units * 100f).ToString("0.##", CultureInfo.CurrentCulture)).Append("%]");
			}
			return text.ToString();
		}

		// A table column formats an IFormattable value instead of using the collection converter
		// of an ICollection property ("(Collection)"), so its cell shows the bar label's text.
		string IFormattable.ToString(string format, IFormatProvider formatProvider)
		{
			return ToString();
		}
	}
}
