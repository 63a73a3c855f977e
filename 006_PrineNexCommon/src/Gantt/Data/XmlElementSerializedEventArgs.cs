namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Defines the event delegate raised when an XML element has been serialized.
	/// </summary>
	/// <param name="sender">The sender</param>
	/// <param name="e">Information about the event</param>
	public delegate void XmlElementSerializedEventHandler(object sender, XmlElementSerializedEventArgs e);
}
