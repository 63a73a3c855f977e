/*
 * Internal selection kind: a period, a day of week, or none.
 */
using System;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	internal enum SelectionType
	{
		Period,
		DayOfWeek,
		None
	}
}
