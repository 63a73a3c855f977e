/*
 * XML-serializable data types for alert information in the SharePoint alerts SOAP namespace. An
 * AlertInfo carries details about the current user and the alert server, plus an array of Alert
 * entries. Each Alert lists its DeliveryChannels through the abstract base type, and XmlInclude
 * makes EmailChannel a known subtype. DeleteFailure pairs an ID with an ErrorType.
 */
using System;
using System.Xml.Serialization;

namespace SharePointServices.Alerts {
	/// <summary>
	/// XmlInclude is how XmlSerializer learns about EmailChannel when a field is typed as this
	/// abstract base.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(EmailChannel))]
	[XmlType(Namespace="http://schemas.microsoft.com/sharepoint/soap/2002/1/alerts/")]
	public abstract class DeliveryChannel {
		protected DeliveryChannel() {}
	}
	
	[Serializable]
	[XmlType(Namespace="http://schemas.microsoft.com/sharepoint/soap/2002/1/alerts/")]
	public class EmailChannel : DeliveryChannel {
		public string Frequency;
		public string Address;
		public EmailChannel() {}
	}
	
	[Serializable]
	[XmlType(Namespace="http://schemas.microsoft.com/sharepoint/soap/2002/1/alerts/")]
	public class DeleteFailure {
		public string ID;
		public ErrorType Error;
		public DeleteFailure() {}
	}
	
	[Serializable]
	[XmlType(Namespace="http://schemas.microsoft.com/sharepoint/soap/2002/1/alerts/")]
	public class Alert {
		public string Id;
		public string Title;
		public bool Active;
		public string EventType;
		public string AlertForTitle;
		public string AlertForUrl;
		public string EditAlertUrl;
		/// <summary>
		/// Entries are declared as the base type, so the serializer must be able to resolve each
		/// concrete channel type.
		/// </summary>
		public DeliveryChannel[] DeliveryChannels;
		public Alert() {}
	}
	
	[Serializable]
	[XmlType(Namespace="http://schemas.microsoft.com/sharepoint/soap/2002/1/alerts/")]
	public class AlertInfo {
		public string CurrentUser;
		public string AlertServerName;
		public string AlertServerUrl;
		public string AlertServerType;
		public string AlertsManagementUrl;
		public string AlertWebTitle;
		public string NewAlertUrl;
		public string AlertWebId;
		/// <summary>
		/// With IsNullable=false, the serializer does not mark null array entries as nil elements.
		/// </summary>
		[XmlArrayItem(IsNullable=false)]
		public Alert[] Alerts;
		public AlertInfo() {}
	}
}
