// Stand-in for the SharePoint web services: the alerts service (_vti_bin/Alerts.asmx), reading and
// deleting the alerts the in-memory web holds. Its result types (AlertInfo, Alert, DeleteFailure,
// ErrorType) are the calling project's own proxy types, which this assembly cannot reference: so
// the answer is written as the service's XML and read into those types by their names, as the
// generated proxy's XmlSerializer reads the reply.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using SharePointServices.Server;

namespace SharePointServices.Alerts
{
    public class Alerts : SoapServiceProxy
    {
        const string AlertsNs = "http://schemas.microsoft.com/sharepoint/soap/2002/1/alerts/";
        const string XsiNs = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>The web's alerts and who asks, as an AlertInfo.</summary>
        public dynamic GetAlerts()
        {
            string xml = Call(web =>
            {
                StringBuilder text = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(text))
                {
                    writer.WriteStartElement("AlertInfo", AlertsNs);
                    writer.WriteAttributeString("xmlns", "xsi", null, XsiNs);
                    writer.WriteElementString("CurrentUser", AlertsNs, User);
                    writer.WriteElementString("AlertServerName", AlertsNs, new Uri(web.Url).Host);
                    writer.WriteElementString("AlertServerUrl", AlertsNs, web.Server.Authority);
                    writer.WriteElementString("AlertServerType", AlertsNs, "STS");
                    writer.WriteElementString("AlertsManagementUrl", AlertsNs, web.Url + "/_layouts/MySubs.aspx");
                    writer.WriteElementString("AlertWebTitle", AlertsNs, web.Title);
                    writer.WriteElementString("NewAlertUrl", AlertsNs, web.Url + "/_layouts/SubNew.aspx");
                    writer.WriteElementString("AlertWebId", AlertsNs, web.Id.ToString());
                    writer.WriteStartElement("Alerts", AlertsNs);
                    foreach (SpAlert alert in web.Alerts)
                    {
                        writer.WriteStartElement("Alert", AlertsNs);
                        writer.WriteElementString("Id", AlertsNs, alert.Id);
                        writer.WriteElementString("Title", AlertsNs, alert.Title);
                        writer.WriteElementString("Active", AlertsNs, alert.Active ? "true" : "false");
                        writer.WriteElementString("EventType", AlertsNs, alert.EventType);
                        writer.WriteElementString("AlertForTitle", AlertsNs, alert.AlertForTitle);
                        writer.WriteElementString("AlertForUrl", AlertsNs, alert.AlertForUrl);
                        writer.WriteElementString("EditAlertUrl", AlertsNs, alert.EditAlertUrl);
                        writer.WriteStartElement("DeliveryChannels", AlertsNs);
                        if (!string.IsNullOrEmpty(alert.EmailAddress))
                        {
                            writer.WriteStartElement("DeliveryChannel", AlertsNs);
                            writer.WriteAttributeString("type", XsiNs, "EmailChannel");
                            writer.WriteElementString("Frequency", AlertsNs, alert.Frequency);
                            writer.WriteElementString("Address", AlertsNs, alert.EmailAddress);
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                return text.ToString();
            });
            return Read(ProxyType("AlertInfo"), "AlertInfo", xml);
        }

        /// <summary>Deletes the alerts with these IDs; each unknown ID comes back as a DeleteFailure.</summary>
        public dynamic DeleteAlerts(string[] IDs)
        {
            string xml = Call(web =>
            {
                StringBuilder text = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(text))
                {
                    writer.WriteStartElement("ArrayOfDeleteFailure", AlertsNs);
                    foreach (string id in IDs ?? new string[0])
                    {
                        if (web.Alerts.RemoveAll(a => a.Id == id) == 0)
                        {
                            writer.WriteStartElement("DeleteFailure", AlertsNs);
                            writer.WriteElementString("ID", AlertsNs, id);
                            writer.WriteElementString("Error", AlertsNs, "ServerError");
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }
                return text.ToString();
            });
            return Read(ProxyType("DeleteFailure").MakeArrayType(), "ArrayOfDeleteFailure", xml);
        }

        static object Read(Type type, string rootName, string xml)
        {
            XmlSerializer serializer = new XmlSerializer(type, new XmlRootAttribute(rootName) { Namespace = AlertsNs });
            using (StringReader reader = new StringReader(xml))
            {
                return serializer.Deserialize(reader);
            }
        }

        /// <summary>The caller's proxy type SharePointServices.Alerts.name, from the loaded assemblies.</summary>
        static Type ProxyType(string name)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a != typeof(Alerts).Assembly && !a.IsDynamic)
                .Select(a => a.GetType("SharePointServices.Alerts." + name, false))
                .FirstOrDefault(t => t != null);
            if (type == null)
            {
                throw new InvalidOperationException("No proxy type SharePointServices.Alerts." + name + " is loaded to read the answer into.");
            }
            return type;
        }
    }
}
