namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the HitTestBarStyle event
	/// </summary>
	public delegate void HitTestBarStyleEventHandler(object sender, HitTestBarStyleEventArgs e);
}
