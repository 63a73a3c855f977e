using System;
using System.Xml.Serialization;

namespace SharePointServices.Alerts {
	/// <summary>
	/// Why an alert could not be deleted.
	/// </summary>
	[Serializable]
	[XmlType(Namespace="http://schemas.microsoft.com/sharepoint/soap/2002/1/alerts/")]
	public enum ErrorType {
		AccessDenied,
		ServerError,
		None,
	}
}
