using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml;
using PrineNex.Common.Windows.Forms;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Writes activities (with their children and the links between them) and resources (with
	/// their children) to XML, and reads them back as new objects of a model, not yet added to
	/// it. Each object is an element whose attributes hold its writable Gantt properties as
	/// invariant strings; the identifiers read are only used to resolve links, so pasted objects
	/// get new identifiers from the model.
	/// </summary>
	public class GanttModelXmlSerializer
	{
		private const string RootElement = "ganttModel";
		private const string ActivityElement = "activity";
		private const string ResourceElement = "resource";
		private const string ConstraintElement = "constraint";
		private const string ReservationElement = "reservation";
		private const string IdAttribute = "id";

		// Written apart, in an order that rebuilds the same interval whatever the activity class.
		private static readonly string[] TimeProperties = { "ID", "StartTime", "EndTime", "Duration", "TimeInterval" };

		/// <summary>
		/// Occurs after the element of an object has been written.
		/// </summary>
		public event XmlElementSerializedEventHandler ElementSerialized;

		/// <summary>
		/// Occurs after an object has been read from its element.
		/// </summary>
		public event XmlElementSerializedEventHandler ElementDeserialized;

		/// <summary>
		/// Raises the ElementSerialized event.
		/// </summary>
		protected virtual void OnElementSerialized(XmlElementSerializedEventArgs e)
		{
			if (ElementSerialized != null)
				ElementSerialized(this, e);
		}

		/// <summary>
		/// Raises the ElementDeserialized event.
		/// </summary>
		protected virtual void OnElementDeserialized(XmlElementSerializedEventArgs e)
		{
			if (ElementDeserialized != null)
				ElementDeserialized(this, e);
		}

		#region Writing

		/// <summary>
		/// Writes activities with their children, and the links whose both ends are written.
		/// </summary>
		public virtual void SerializeActivities(TextWriter writer, IActivity[] activities)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement(RootElement);
			doc.AppendChild(root);
			HashSet<IActivity> written = new HashSet<IActivity>();
			foreach (IActivity activity in activities)
				root.AppendChild(WriteActivity(doc, activity, written));
			foreach (IActivity activity in written)
			{
				foreach (IConstraint constraint in activity.FromConstraints)
				{
					if (written.Contains(constraint.ToActivity))
						root.AppendChild(WriteConstraint(doc, constraint));
				}
			}
			doc.Save(writer);
		}

		/// <summary>
		/// Writes resources with their children.
		/// </summary>
		public virtual void SerializeResources(TextWriter writer, IResource[] resources)
		{
			WriteDocument(writer, resources, WriteResource);
		}

		/// <summary>
		/// Writes links between activities of a model.
		/// </summary>
		public virtual void SerializeConstraints(TextWriter writer, IConstraint[] constraints)
		{
			WriteDocument(writer, constraints, WriteConstraint);
		}

		/// <summary>
		/// Writes reservations between activities and resources of a model.
		/// </summary>
		public virtual void SerializeReservations(TextWriter writer, IReservation[] reservations)
		{
			WriteDocument(writer, reservations, (doc, reservation) =>
			{
				XmlElement element = doc.CreateElement(ReservationElement);
				element.SetAttribute(ActivityElement, reservation.Activity.ID);
				element.SetAttribute(ResourceElement, reservation.Resource != null ? reservation.Resource.ID : string.Empty);
				WriteProperties(element, reservation, new string[] { "Resource" });
				return element;
			}, true);
		}

		/// <summary>
		/// Writes one root element holding an element per item; with raiseSerialized, ElementSerialized
		/// follows each element once it is in the document.
		/// </summary>
		private void WriteDocument<T>(TextWriter writer, T[] items, Func<XmlDocument, T, XmlElement> write, bool raiseSerialized = false)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement(RootElement);
			doc.AppendChild(root);
			foreach (T item in items)
			{
				XmlElement element = write(doc, item);
				root.AppendChild(element);
				if (raiseSerialized)
					OnElementSerialized(new XmlElementSerializedEventArgs(item, element));
			}
			doc.Save(writer);
		}

		private XmlElement WriteActivity(XmlDocument doc, IActivity activity, HashSet<IActivity> written)
		{
			written.Add(activity);
			XmlElement element = doc.CreateElement(ActivityElement);
			element.SetAttribute(IdAttribute, activity.ID);
			element.SetAttribute("StartTime", XmlConvert.ToString(activity.StartTime, XmlDateTimeSerializationMode.RoundtripKind));
			element.SetAttribute("EndTime", XmlConvert.ToString(activity.EndTime, XmlDateTimeSerializationMode.RoundtripKind));
			element.SetAttribute("Duration", XmlConvert.ToString(activity.Duration));
			WriteProperties(element, activity, TimeProperties);
			foreach (IActivity child in activity.ChildActivities)
				element.AppendChild(WriteActivity(doc, child, written));
			OnElementSerialized(new XmlElementSerializedEventArgs(activity, element));
			return element;
		}

		private XmlElement WriteResource(XmlDocument doc, IResource resource)
		{
			XmlElement element = doc.CreateElement(ResourceElement);
			element.SetAttribute(IdAttribute, resource.ID);
			WriteProperties(element, resource, new string[] { "ID" });
			foreach (IResource child in resource.ChildResources)
				element.AppendChild(WriteResource(doc, child));
			OnElementSerialized(new XmlElementSerializedEventArgs(resource, element));
			return element;
		}

		private XmlElement WriteConstraint(XmlDocument doc, IConstraint constraint)
		{
			XmlElement element = doc.CreateElement(ConstraintElement);
			element.SetAttribute("from", constraint.FromActivity.ID);
			element.SetAttribute("to", constraint.ToActivity.ID);
			WriteProperties(element, constraint, new string[0]);
			OnElementSerialized(new XmlElementSerializedEventArgs(constraint, element));
			return element;
		}

		// Writes every writable Gantt property whose value converts to a string.
		private static void WriteProperties(XmlElement element, object item, string[] excluded)
		{
			foreach (PropertyDescriptor pd in GanttDescriptor.GetBrowsableProperties(item))
			{
				if (pd.IsReadOnly || Array.IndexOf(excluded, pd.Name) != -1)
					continue;
				object value = pd.GetValue(item);
				if (value == null)
					continue;
				InternalDescriptorContext context = new InternalDescriptorContext(item, pd);
				TypeConverter converter = pd.Converter;
				if (!converter.CanConvertTo(context, typeof(string)) || !converter.CanConvertFrom(context, typeof(string)))
					continue;
				element.SetAttribute(pd.Name, converter.ConvertToInvariantString(context, value));
			}
		}

		#endregion

		#region Reading

		/// <summary>
		/// Reads activities as new activities of the model, and the links between them.
		/// </summary>
		public virtual IActivity[] DeserializeActivities(TextReader reader, IGanttModel model, out IConstraint[] constraints)
		{
			XmlElement root = Load(reader);
			Dictionary<string, IActivity> read = new Dictionary<string, IActivity>();
			List<IActivity> activities = new List<IActivity>();
			foreach (XmlElement element in ChildElements(root, ActivityElement))
				activities.Add(ReadActivity(element, model, read));
			List<IConstraint> links = new List<IConstraint>();
			foreach (XmlElement element in ChildElements(root, ConstraintElement))
			{
				IActivity from, to;
				if (read.TryGetValue(element.GetAttribute("from"), out from) && read.TryGetValue(element.GetAttribute("to"), out to))
					links.Add(ReadConstraint(element, model, from, to));
			}
			constraints = links.ToArray();
			return activities.ToArray();
		}

		/// <summary>
		/// Reads resources as new resources of the model.
		/// </summary>
		public virtual IResource[] DeserializeResources(TextReader reader, IGanttModel model)
		{
			XmlElement root = Load(reader);
			List<IResource> resources = new List<IResource>();
			foreach (XmlElement element in ChildElements(root, ResourceElement))
				resources.Add(ReadResource(element, model));
			return resources.ToArray();
		}

		/// <summary>
		/// Reads links as new links between activities of the model, found by identifier. Links
		/// whose activities are not in the model are skipped.
		/// </summary>
		public virtual IConstraint[] DeserializeConstraints(TextReader reader, IGanttModel model)
		{
			XmlElement root = Load(reader);
			List<IConstraint> constraints = new List<IConstraint>();
			foreach (XmlElement element in ChildElements(root, ConstraintElement))
			{
				IActivity from = model.FindActivity(element.GetAttribute("from"));
				IActivity to = model.FindActivity(element.GetAttribute("to"));
				if (from != null && to != null)
					constraints.Add(ReadConstraint(element, model, from, to));
			}
			return constraints.ToArray();
		}

		/// <summary>
		/// Reads reservations as new reservations between activities and resources of the model,
		/// found by identifier. Reservations whose activity or resource is not in the model are
		/// skipped.
		/// </summary>
		public virtual IReservation[] DeserializeReservations(TextReader reader, IGanttModel model)
		{
			XmlElement root = Load(reader);
			List<IReservation> reservations = new List<IReservation>();
			foreach (XmlElement element in ChildElements(root, ReservationElement))
			{
				IActivity activity = model.FindActivity(element.GetAttribute(ActivityElement));
				IResource resource = model.FindResource(element.GetAttribute(ResourceElement));
				if (activity == null || resource == null)
					continue;
				IReservation reservation = model.NewReservation(activity, resource);
				ReadProperties(element, reservation);
				reservations.Add(reservation);
				OnElementDeserialized(new XmlElementSerializedEventArgs(reservation, element));
			}
			return reservations.ToArray();
		}

		private static XmlElement Load(TextReader reader)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(reader);
			if (doc.DocumentElement == null || doc.DocumentElement.Name != RootElement)
				throw new XmlException("The text is not a serialized Gantt model.");
			return doc.DocumentElement;
		}

		private static IEnumerable<XmlElement> ChildElements(XmlElement parent, string name)
		{
			foreach (XmlNode node in parent.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if (element != null && element.Name == name)
					yield return element;
			}
		}

		private IActivity ReadActivity(XmlElement element, IGanttModel model, Dictionary<string, IActivity> read)
		{
			IActivity activity = model.NewActivity();
			ReadProperties(element, activity);
			// The working duration first, then the dates: a scheduling activity moved to its start
			// keeps that duration, a plain one takes both dates.
			activity.Duration = XmlConvert.ToTimeSpan(element.GetAttribute("Duration"));
			activity.StartTime = XmlConvert.ToDateTime(element.GetAttribute("StartTime"), XmlDateTimeSerializationMode.RoundtripKind);
			if (!(activity is SchedulingActivity))
				activity.EndTime = XmlConvert.ToDateTime(element.GetAttribute("EndTime"), XmlDateTimeSerializationMode.RoundtripKind);
			string id = element.GetAttribute(IdAttribute);
			if (id.Length != 0)
				read[id] = activity;
			List<IActivity> children = new List<IActivity>();
			foreach (XmlElement child in ChildElements(element, ActivityElement))
				children.Add(ReadActivity(child, model, read));
			if (children.Count != 0)
				activity.ChildActivities.AddRange(children.ToArray());
			OnElementDeserialized(new XmlElementSerializedEventArgs(activity, element));
			return activity;
		}

		private IResource ReadResource(XmlElement element, IGanttModel model)
		{
			IResource resource = model.NewResource();
			ReadProperties(element, resource);
			List<IResource> children = new List<IResource>();
			foreach (XmlElement child in ChildElements(element, ResourceElement))
				children.Add(ReadResource(child, model));
			if (children.Count != 0)
				resource.ChildResources.AddRange(children.ToArray());
			OnElementDeserialized(new XmlElementSerializedEventArgs(resource, element));
			return resource;
		}

		private IConstraint ReadConstraint(XmlElement element, IGanttModel model, IActivity from, IActivity to)
		{
			ConstraintType type = (ConstraintType)Enum.Parse(typeof(ConstraintType), element.GetAttribute("Type"));
			IConstraint constraint = model.NewConstraint(from, to, type);
			ReadProperties(element, constraint);
			OnElementDeserialized(new XmlElementSerializedEventArgs(constraint, element));
			return constraint;
		}

		// Sets each writable Gantt property found as an attribute; values that do not convert are skipped.
		private static void ReadProperties(XmlElement element, object item)
		{
			foreach (PropertyDescriptor pd in GanttDescriptor.GetBrowsableProperties(item))
			{
				if (pd.IsReadOnly || Array.IndexOf(TimeProperties, pd.Name) != -1 || !element.HasAttribute(pd.Name))
					continue;
				InternalDescriptorContext context = new InternalDescriptorContext(item, pd);
				try
				{
					pd.SetValue(item, pd.Converter.ConvertFromInvariantString(context, element.GetAttribute(pd.Name)));
				}
				catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is NotSupportedException)
				{
				}
			}
		}

		#endregion
	}
}
