using System.IO;
using System.Data;
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    /// <summary>
    /// A class for clipboard operations exchanging serialized <see cref="PrineNex.Common.Gantt.Data.IObject"/>
    /// instances between a gantt sheet's rows and the system clipboard.
    /// </summary>
    [UIPermission(SecurityAction.Assert, Unrestricted=true)]
    public sealed class GanttClipboard
    {
        /// <summary>
        /// Only static members exist, so the private constructor keeps the class from being
        /// instantiated.
        /// </summary>
        private GanttClipboard() {}

        // gets system clipboard string data
        private static string GetStringData()
        {
            // GetDataObject can return null, so both the object and its string payload are checked
            // before use.
            IDataObject dataObj = Clipboard.GetDataObject();
            if (dataObj == null)
				return null;

            object obj = dataObj.GetData(DataFormats.StringFormat);
            // An empty string counts as no data, so IsEmpty and every reader treat it the same way
            // as a missing clipboard.
            if (obj == null || obj.ToString().Length == 0)
				return null;

			return obj.ToString();
        }

        // reads a serialized PrineNex.Common.Gantt.Data.IObject instance from the clipboard and
        // returns a reader for it, so that the instance clipboard can be reproduced
        private static System.IO.TextReader GetXmlReader()
        {
            string data = GetStringData();
            // GetStringData already maps empty text to null; the length test only repeats that
            // rule.
            if (data == null || data.Length == 0)
                return null;
            return new System.IO.StringReader(data);
        }

        /// <summary>
        /// Sets the serializer to be used for serialization and deserialization of the objects to send between 
        /// the clipboard and gantt sheet rows.
        /// </summary>
        /// <param name="serializer"></param>
        public static void SetSerializer(GanttModelXmlSerializer serializer)
        {
            // The serializer is static and shared by every sheet, so setting it changes how all
            // later cut, copy and paste calls read and write.
            _serializer = serializer;
        }

        /// <summary>
        /// StringWriter reports UTF-16 by default; reporting UTF-8 makes the XML declaration
        /// written by the serializer say UTF-8.
        /// </summary>
        private class StringWriterUTF8 : StringWriter
        {
            // a subclass of StringWriter, in order to fix its UTF-8 encoding
            public override System.Text.Encoding Encoding
            {
                get { return System.Text.Encoding.UTF8; }
            }
        }

        /// <summary>
        /// Indicates if the clipboard holds no string data acceptable by a gantt sheet.
        /// </summary>
        /// <returns><b>true</b> if the clipboard holds no string data; otherwise, <b>false</b>.</returns>
        public static bool IsEmpty()
        {
            return GetStringData() == null;
        }

        /// <summary>
        /// Releases the serialization of a resources array and sends them to the clipboard.
        /// </summary>
        /// <param name="resources">An array of resources.</param>
        private static void PutResources(IResource[] resources)
        {
            // The writer is closed in finally so it is released even when serialization or the
            // clipboard call throws.
            StringWriter writer = new StringWriterUTF8();
            try
            {
                _serializer.SerializeResources(writer, resources);
                // SetDataObject replaces whatever the clipboard held, so one put always overwrites
                // the previous cut or copy.
                Clipboard.SetDataObject(new DataObject(DataFormats.StringFormat, writer.ToString()));
            }
            finally
            {
                writer.Close();
            }
        }

        /// <summary>
        /// Gets the array of resources from the clipboard.
        /// </summary>
        /// <param name="model">The model to associate the resources with.</param>
        /// <returns>An array of resources.</returns>
        public static IResource[] GetResources(IGanttModel model)
        {
            System.IO.TextReader reader = GetXmlReader();
            IResource[] resources = null;
            if (reader != null)
            {
                try
                {
                    resources = _serializer.DeserializeResources(reader, model);
                }
                catch (XmlException) {} // ignore deserializer exceptions
                finally
                {
                    reader.Close();
                }
            }

			if (resources != null)
				return resources;

			// Callers get an empty array, never null, when the clipboard holds no text or text
			// that fails to parse.
			return new IResource[0];
        }

		/// <summary>
		/// Cuts the resources to the clipboard.
		/// </summary>
		/// <param name="resources">An array of resources.</param>
		/// <param name="IsASelection">A flag specifying whether the resources represent a selection of nodes.</param>
		/// <param name="sorted">A flag specifying whether a currently active <see cref="PrineNex.Common.Gantt.Data.IResourceComparer"/>
		/// shall be applied in sorting the resources.</param>
		internal static void CutToClipboard(IResource[] resources, bool IsASelection, bool sorted)
		{
			// With nothing selected the clipboard is left untouched rather than overwritten with
			// an empty list.
			if (resources.Length == 0)
				return;

			// Serializing happens before removal, so the clipboard already holds the items if
			// removal fails partway.
			PutResources(resources);
			GanttModelUtil.RemoveResources(resources, IsASelection, sorted);
		}

		internal static void CutToClipboard(IResourceRowController controller, bool sorted)
		{
			CutToClipboard(controller.GetSelectedResources(), true, sorted);
		}

        /// <summary>
        /// Cuts an array of resources to the clipboard.
        /// </summary>
        /// <param name="resources">An array of resources.</param>
        public static void CutToClipboard(IResource[] resources)
        {
            CutToClipboard(resources, false, false);
        }

		/// <summary>
		/// Copies the selected resources to the clipboard.
		/// </summary>
		/// <param name="controller">The sheet's rows controller.</param>
        internal static void CopyToClipboard(IResourceRowController controller)
        {
            CopyToClipboard(controller.GetSelectedResources());
        }

        /// <summary>
        /// Copies an array of resources to the clipboard.
        /// </summary>
        /// <param name="resources">An array of resources.</param>
        public static void CopyToClipboard(IResource[] resources)
        {
            PutResources(resources);
        }

		/// <summary>
		/// Copies the array read from the clipboard into the sheet's row set.
		/// </summary>
		/// <param name="controller">The sheet's resource rows controller.</param>
		internal static void PasteResourcesFromClipboard(ResourceTable controller)
		{
            IGanttModel model = controller.GanttModel;
			// Without a model there is no collection to insert into, so the paste does nothing.
			if (model == null) return;

            IResource[] resources = GetResources(model);
			if (resources == null || resources.Length == 0)
				return;

			IResourceCollection owner;
			int idx;
			// On an empty sheet the items go at the start of the model's top-level resources.
			if (controller.RowCount == 0)
			{
				idx = 0;
				owner = model.Resources;
			}
			else
			{
				IResource r = controller.GetResourceAt(controller.CurrentRow);
				// The new items are inserted as siblings before the current row's resource, at its
				// index within its parent.
				idx = controller.GetIndexOfChild(r.Parent, r);
                if (controller.NeedsMapping)
                {
                    // When the view maps rows, each pasted node is first moved in the view from
                    // that index onward, e.g. idx 3 gives positions 3, 4, 5; the model insert then
                    // starts at 0.
                    foreach (IResource res in resources)
                        controller.TreeModelView.MoveNode(res, idx++);
                    idx = 0;
                }
				owner = r.Parent == null? model.Resources: r.Parent.ChildResources;
			}

			owner.InsertRange(idx, resources);

			// Only the first pasted resource is made current and selected; if it has no visible
			// row, the selection stays as it was.
			int ridx = controller.IndexOfRow(resources[0]);
			if (ridx != -1)
			{
				controller.CurrentRow = ridx;
				controller.SetSelectionInterval(ridx, ridx);
			}
        }

        // the current (static) serializer
        private static GanttModelXmlSerializer _serializer = new GanttModelXmlSerializer();

        /// <summary>
        /// Releases the serialization of an activities array of objects and sends them to the clipboard.
        /// </summary>
        /// <param name="activities">An array of activities.</param>
        private static void PutActivities(IActivity[] activities)
        {
            StringWriter writer = new StringWriterUTF8();
            try
            {
                // The activity serializer is expected to write the links between the activities
                // too, since GetActivities reads constraints from the same text.
                _serializer.SerializeActivities(writer, activities);
                Clipboard.SetDataObject(new DataObject(DataFormats.StringFormat, writer.ToString()));
            }
            finally
            {
                writer.Close();
            }
        }

        /// <summary>
        /// Gets the array of activities from the clipboard.
        /// </summary>
        /// <param name="model">The model to associate the activities with.</param>
		/// <param name="constraints">Constraints associated with the clipboard activities.</param>
        /// <returns>An array of activities.</returns>
        public static IActivity[] GetActivities(IGanttModel model, out IConstraint[] constraints)
        {
            System.IO.TextReader reader = GetXmlReader();
            constraints = null;
            IActivity[] activities = null;
            if (reader != null)
            {
                try
                {
                    activities = _serializer.DeserializeActivities(reader, model, out constraints);
                }
                catch (XmlException) {} // ignore deserializer exceptions
                finally
                {
                    reader.Close();
                }
            }

			// Like the returned array, constraints is never null on return, so callers can read
			// its Length directly.
			if (constraints == null)
				constraints = new IConstraint[0];

			if (activities != null)
				return activities;

			return new IActivity[0];
        }


		/// <summary>
		/// Cuts the activities to the clipboard.
		/// </summary>
		/// <param name="activities">An array of activities.</param>
		/// <param name="IsASelection">A flag specifying whether the activities represent a selection of nodes.</param>
		/// <param name="sorted">A flag specifying whether a currently active <see cref="PrineNex.Common.Gantt.Data.IActivityComparer"/>
		/// shall be applied in sorting the activities.</param>
		internal static void CutToClipboard(IActivity[] activities, bool IsASelection, bool sorted)
		{
			if (activities.Length == 0)
				return;

			PutActivities(activities);
            GanttModelUtil.RemoveActivities(activities, IsASelection, sorted);
		}

		internal static void CutToClipboard(IActivityRowController controller, bool sorted)
		{
			CutToClipboard(controller.GetSelectedActivities(), true, sorted);
		}

        /// <summary>
        /// Cuts an array of activities to the clipboard.
        /// </summary>
        /// <param name="activities">An array of activities.</param>
        public static void CutToClipboard(IActivity[] activities)
        {
            CutToClipboard(activities, false, false);
        }

		/// <summary>
		/// Copies the selected activities to the clipboard.
		/// </summary>
		/// <param name="controller">The sheet's rows controller.</param>
        internal static void CopyToClipboard(IActivityRowController controller)
        {
            CopyToClipboard(controller.GetSelectedActivities());
        }

        /// <summary>
        /// Copies an array of activities to the clipboard.
        /// </summary>
        /// <param name="activities">An array of activities.</param>
        public static void CopyToClipboard(IActivity[] activities)
        {
            PutActivities(activities);
        }

		/// <summary>
		/// Copies the array read from the clipboard into the sheet's row set.
		/// </summary>
		/// <param name="controller">The sheet's activity rows controller.</param>
		internal static void PasteActivitiesFromClipboard(ActivityTable controller)
		{
            IGanttModel model = controller.GanttModel;
			if (model == null) return;

            IConstraint[] constraints;
            IActivity[] activities = GetActivities(model, out constraints);
			// Constraints are dropped when no activities were read, because they can only refer to
			// pasted activities.
			if (activities == null || activities.Length == 0) // there can be no constraints without activities
				return;

			IActivityCollection owner;
			int idx;
			if (controller.RowCount == 0)
			{
				idx = 0;
				owner = model.Activities;
			}
			else
			{
				IActivity a =  controller.GetActivityAt(controller.CurrentRow);
				idx = controller.GetIndexOfChild(a.Parent, a);
                if (controller.NeedsMapping)
                {
                    foreach (IActivity act in activities)
                        controller.TreeModelView.MoveNode(act, idx++);
                    idx = 0;
                }
				owner = a.Parent == null? model.Activities: a.Parent.ChildActivities;
			}

			// Activities are inserted before the constraints are added, so the constraints join a
			// model that already contains the tasks they link.
			owner.InsertRange(idx, activities);

			int aidx = controller.IndexOfRow(activities[0]);
			if (aidx != -1)
			{
				controller.CurrentRow = aidx;
				controller.SetSelectionInterval(aidx, aidx);
			}

			// Constraints are added to the model as a whole, not to the owning collection,
			// whatever the paste position.
			if (constraints.Length != 0)
				model.Constraints.AddRange(constraints);
        }


        /// <summary>
        /// Gets the array of constraints from the clipboard.
        /// </summary>
        /// <param name="model">The model to associate the constraint with.</param>
        /// <returns>An array of constraints.</returns>
        public static IConstraint[] GetConstraints(IGanttModel model)
        {
            System.IO.TextReader reader = GetXmlReader();
            IConstraint[] constraints = null;
            if (reader != null)
            {
                try
                {
                    constraints = _serializer.DeserializeConstraints(reader, model);
                }
                catch (XmlException) { } // ignore deserializer exceptions
                finally
                {
                    reader.Close();
                }
            }

            if (constraints != null)
                return constraints;

            return new IConstraint[0];
        }

        /// <summary>
        /// Gets the array of reservations from the clipboard.
        /// </summary>
        /// <param name="model">The model to associate the reservations with.</param>
        /// <returns>An array of reservations.</returns>
        public static IReservation[] GetReservations(IGanttModel model)
        {
            System.IO.TextReader reader = GetXmlReader();
            IReservation[] reservations = null;
            if (reader != null)
            {
                try
                {
                    reservations = _serializer.DeserializeReservations(reader, model);
                }
                catch (XmlException) { } // ignore deserializer exceptions
                finally
                {
                    reader.Close();
                }
            }

            if (reservations != null)
                return reservations;

            return new IReservation[0];
        }
    }
}
