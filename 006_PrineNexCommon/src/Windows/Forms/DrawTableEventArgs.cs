using System.Windows.Forms;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the DrawCell event
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="DrawCellEventArgs"/> that contains the event data.</param>
	public delegate void DrawTableCellEventHandler(object sender, DrawTableCellEventArgs e);
}
