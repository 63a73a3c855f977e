namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Defines the event delegate raised when an XML element has been serialized.
	/// </summary>
	/// <param name="sender">The sender</param>
	/// <param name="e">Information about the event</param>
	public delegate void XmlElementSerializedEventHandler(object sender, XmlElementSerializedEventArgs e);

	/// <summary>
	/// Provides data for the <see cref="GanttModelXmlSerializer.ElementSerialized"/> and
	/// <see cref="GanttModelXmlSerializer.ElementDeserialized"/> events: the Gantt object and the
	/// XML element written for it or read from it. Handlers can add or read their own attributes.
	/// </summary>
	public class XmlElementSerializedEventArgs : System.EventArgs
	{
		private readonly object _item;
		private readonly System.Xml.XmlElement _element;

		/// <summary>
		/// Initializes a new instance of the XmlElementSerializedEventArgs class.
		/// </summary>
		/// <param name="item">The activity, resource, constraint or reservation.</param>
		/// <param name="element">The XML element of the item.</param>
		public XmlElementSerializedEventArgs(object item, System.Xml.XmlElement element)
		{
			_item = item;
			_element = element;
		}

		/// <summary>
		/// Gets the activity, resource, constraint or reservation.
		/// </summary>
		public object Item
		{
			get { return _item; }
		}

		/// <summary>
		/// Gets the XML element of the item.
		/// </summary>
		public System.Xml.XmlElement Element
		{
			get { return _element; }
		}
	}
}
