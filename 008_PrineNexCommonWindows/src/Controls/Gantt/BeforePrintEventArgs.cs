/*
 * Event data for the moment before printing, carrying the chart instance that will be printed.
 */
using System;

namespace PrineNex.Common.Windows.Controls.Gantt
{
	public class BeforePrintEventArgs : EventArgs
	{
		public IQGanttChart PrintChart { get; private set; } 		

		/// <param name="printChart">IQGanttChart</param>
		public BeforePrintEventArgs(IQGanttChart printChart)
		{
			this.PrintChart = printChart;
		}		
	}
}
