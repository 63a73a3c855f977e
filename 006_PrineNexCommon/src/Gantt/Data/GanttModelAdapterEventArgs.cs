/*
 * Event data that pairs a DataRow with an entity object. Both are fixed when the args are created
 * and are exposed read-only to handlers.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using PrineNex.Common.Util;

namespace PrineNex.Common.Gantt.Data
{
	public class GanttModelAdapterEventArgs : EventArgs
	{
		private object _entity;
		private DataRow _row;

		/// <summary>
		/// Either argument is stored as given, without checks.
		/// </summary>
		public GanttModelAdapterEventArgs(DataRow row, object entity)
		{
			_row = row;
			_entity = entity;
		}

		public object Entity
		{
			get
			{
				return _entity;
			}
		}

		public DataRow DataRow
		{
			get
			{
				return _row;
			}
		}
	}
}
