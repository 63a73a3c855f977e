using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Various convinience functions for the data model :
	/// <list type="">
	/// <item>compute intervals</item>
	/// <item>move/delete</item>
	/// <item>violated constraints,...</item>
	/// <item>enumeration</item>
	/// </list>
	/// </summary>
	public sealed class GanttModelUtil
	{
		#region ********** private constructor ********************************
		// private constructor
		private GanttModelUtil() {}
		#endregion

		#region ********** general interval functions ************************************
		/// <summary>
		/// Compute the time interval of an activity collection.
		/// </summary>
		/// <param name="activities">The array of activities for which to compute the interval.</param>
		/// <returns>Time interval spanning all of the passed activities as well as their child activities.</returns>
		internal static DateTimeInterval ComputeActivityCollectionInterval(IActivityCollection activities)
		{
			// An empty collection yields DateTimeInterval.Empty rather than the MaxValue/MinValue
			// pair the loop starts from.
			if (activities.Count == 0)
				return DateTimeInterval.Empty;
			// Seeds are the extreme values so the first activity always replaces both bounds.
			DateTime s = DateTime.MaxValue;
			DateTime e = DateTime.MinValue;
			foreach(IActivity act in activities)
			{
				DateTimeInterval r = act.TimeInterval;
				// Summary activities are taken by their own interval; only non-summary parents
				// widen it with their children's span.
				if (! act.IsSummary && act.ChildActivities.Count>0)
				{
					DateTimeInterval children = GanttModelUtil.ComputeActivityCollectionInterval(act.ChildActivities);
					// Union is called on the local copy r, so the activity's own TimeInterval is
					// left as it was.
					r.Union(children);
				}
				if (r.Start < s)
					s = r.Start;
				if (r.End > e)
					e = r.End;
			}
			// Example: activities spanning 2–5 and 4–9 give an interval from 2 to 9.
			return new DateTimeInterval(s,e);
		}

		/// <summary>
		/// Returns an interval spanning from the start of the first activity to the end of the last.
		/// </summary>
		/// <param name="activities">The activities to merge</param>
		/// <returns>Time interval holding information about the start and end dates of the first and last activities.</returns>
		internal static DateTimeInterval MergeActivityIntervals(IActivity[] activities)
		{
			// With an empty array the result stays DateTimeInterval.Empty.
			DateTimeInterval interval = DateTimeInterval.Empty;
			bool first = true;
			foreach(IActivity activity in activities)
			{
				// The first interval is taken as is, so Empty never takes part in a union.
				if (first)
				{
					first = false;
					interval = activity.TimeInterval;
				}
				else
				{
					interval.Union(activity.TimeInterval);
				}
			}
			return interval;
		}

		/// <summary>
		/// Compute the envelope of all the activity intervals for which at least one of the reservation
		/// references a resource.
		/// </summary>
		/// <param name="reservations">The array of reservations from which to extract the time intervals.</param>
		/// <remarks>Reservations must all belong to the same gantt model</remarks>
		/// <returns>Interval computed.</returns>
		internal static DateTimeInterval MergeReservationIntervals(System.Collections.Generic.ICollection<IReservation> reservations)
		{
			// Returns DateTimeInterval.Empty when no reservation has a resource.
			DateTimeInterval interval = DateTimeInterval.Empty;
			bool first = true;
			foreach(IReservation reservation in reservations)
			{
				// Reservations without a resource do not widen the envelope.
				if (reservation.Resource != null)
				{
					if (first)
					{
						interval = reservation.Activity.TimeInterval;
						first = false;
					}
					else
						interval.Union(reservation.Activity.TimeInterval);
				}
			}
			return interval;
		}

		/// <summary>
		/// Compute time interval spanning all the activities for which the passed ressource has reservations.
		/// </summary>
		/// <param name="resource">Ressource for which to compute the interval.</param>
		/// <returns>Time interval represented by the start time of the first reservation and end time of the last reservation.</returns>
		internal static DateTimeInterval MergeResourceIntervals(IResource resource)
		{
			// Returns DateTimeInterval.Empty when the resource has no matching reservation.
			DateTimeInterval interval = DateTimeInterval.Empty;
			bool first = true;
			foreach(IReservation reservation in resource.Reservations)
			{
				// Only reservations that point back to this resource are counted, even though they
				// come from its own list.
				if (reservation.Resource == resource)
				{
					if (first)
					{
						interval = reservation.Activity.TimeInterval;
						first = false;
					}
					else
					{
						interval.Union(reservation.Activity.TimeInterval);
					}
				}
			}
			return interval;
		}

		/// <summary>
		/// Extract the reservations that reference a given resource from a reservations list.
		/// </summary>
		/// <param name="reservations">Reservation list to parse.</param>
		/// <param name="resource">Resource to use for extraction.</param>
		/// <returns>An array of reservations referencing resource parameter.</returns>
		internal static IReservation[] GetReservations(IReservation[] reservations, IResource resource)
		{
			// Comparison is by reference; a null resource picks out reservations with no resource.
			List<IReservation> list = new List<IReservation>();
			foreach(IReservation reservation in reservations)
			{
				if (reservation.Resource == resource)
					list.Add(reservation);
			}
			return list.ToArray();
		}

		#endregion

		#region ********** constraints functions *********************************
		/// <summary>
		/// Extract constraints list on the from side.
		/// </summary>
		/// <param name="activity">The activity from which to extract constraints.</param>
		/// <param name="from">If true, gets the constraints starting from this activity. If false,
		/// gets the constraint ending on the activity</param>
		/// <returns>Array of constraints that fit the parameters</returns>
		internal static IConstraint[] GetViolatedConstraints(IActivity activity, bool from)
		{
			// From side lists constraints leaving the activity; to side lists constraints arriving
			// on it.
			ICollection activityConstraints = from ? activity.FromConstraints : activity.ToConstraints;
			List<IConstraint> list = new List<IConstraint>();
			foreach(IConstraint constraint in activityConstraints)
			{
				// A constraint is violated when the target date is earlier than the source date,
				// shifted by the lag for SchedulingConstraint; equal dates are not a violation.
				// Types not listed here are never reported.
				switch(constraint.Type)
				{
					case ConstraintType.EndToStart:
					{
						if (constraint is SchedulingConstraint)
						{
							SchedulingConstraint sc = (SchedulingConstraint) constraint;
							// Example: source ends on day 10 with a 2 day lag, so a target
							// starting on day 11 is violated and one on day 12 is not.
							if (constraint.ToActivity.StartTime < sc.AddLag(constraint.FromActivity.EndTime))
								list.Add(constraint);
						}
						else if (constraint.ToActivity.StartTime < constraint.FromActivity.EndTime)
							list.Add(constraint);
						break;
					}
					case ConstraintType.StartToStart:
					{
						if (constraint is SchedulingConstraint)
						{
							SchedulingConstraint sc = (SchedulingConstraint) constraint;
							if (constraint.ToActivity.StartTime < sc.AddLag(constraint.FromActivity.StartTime))
								list.Add(constraint);
						}
						else if (constraint.ToActivity.StartTime < constraint.FromActivity.StartTime)
							list.Add(constraint);
						break;
					}
					case ConstraintType.EndToEnd:
					{
						if (constraint is SchedulingConstraint)
						{
							SchedulingConstraint sc = (SchedulingConstraint) constraint;
							if (constraint.ToActivity.EndTime < sc.AddLag(constraint.FromActivity.EndTime))
								list.Add(constraint);
						}
						else if (constraint.ToActivity.EndTime < constraint.FromActivity.EndTime)
							list.Add(constraint);
						break;
					}
					case ConstraintType.StartToEnd:
					{
						if (constraint is SchedulingConstraint)
						{
							SchedulingConstraint sc = (SchedulingConstraint) constraint;
							if (constraint.ToActivity.EndTime < sc.AddLag(constraint.FromActivity.StartTime))
								list.Add(constraint);
						}
						else if (constraint.ToActivity.EndTime < constraint.FromActivity.StartTime)
							list.Add(constraint);
						break;
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Extract all constraints not verified from this activity constrains collections.
		/// </summary>
		/// <param name="activity">The activity from which to extract the constraints.</param>
		/// <returns>Array of constraints malformed</returns>
		public static IConstraint[] GetViolatedConstraints(IActivity activity)
		{
			// A constraint whose both ends are this activity shows up in both arrays, so it
			// appears twice in the result.
			IConstraint[] constrF = GetViolatedConstraints(activity,true);
			IConstraint[] constrT = GetViolatedConstraints(activity,false);
			IConstraint[] c = new IConstraint[ constrF.Length + constrT.Length ];
			constrF.CopyTo(c,0);
			constrT.CopyTo(c,constrF.Length);
			return c;
		}

		/// <summary>
		/// Returns an array of constraints involved in the specified activities.
		/// Note: this method is recursive.
		/// </summary>
		/// <param name="activity">The activity for which to recursively get ingoing or outgoing constraints.</param>
		/// <param name="activities">The collection of activities seen so far.</param>
		/// <param name="from">ConstraintCollection containing the constraints going out from the specified activity.</param>
		/// <param name="to">ConstraintCollection containing the constraints going in to the specified activity.</param>
		private static void AddConstraint(IActivity activity, PrineNex.Common.Internal.Collections.HashSet activities, PrineNex.Common.Internal.Collections.HashSet from, PrineNex.Common.Internal.Collections.HashSet to)
		{
			// The visited set stops an activity being walked twice when the same one is reached
			// through several paths or passed more than once.
			if (activities.Contains(activity))
				return;
			activities.Add(activity);
			foreach(IConstraint constraint in activity.FromConstraints)
				from.Add(constraint);
			foreach(IConstraint constraint in activity.ToConstraints)
				to.Add(constraint);
			// Constraints of every descendant are gathered too, so a parent speaks for its whole
			// subtree.
			foreach(IActivity childActivity in activity.ChildActivities)
				AddConstraint(childActivity, activities, from, to);
		}

		/// <summary>
		/// Gets an array of <see cref="IConstraint"/>s that involve an activity from the specified array.
		/// </summary>
		/// <param name="activities">Array of activities whose constraints to extract</param>
		/// <returns>Array of constraints</returns>
		internal static IConstraint[] GetConstraints(IActivity[] activities)
		{
			// Get a collection of all incoming and outgoing constraints for activities
			PrineNex.Common.Internal.Collections.HashSet activities_from = new PrineNex.Common.Internal.Collections.HashSet();
			PrineNex.Common.Internal.Collections.HashSet activities_to = new PrineNex.Common.Internal.Collections.HashSet();
			PrineNex.Common.Internal.Collections.HashSet activities_checked = new PrineNex.Common.Internal.Collections.HashSet();
			foreach(IActivity activity in activities)
				AddConstraint(activity, activities_checked, activities_from, activities_to);
			//Intersect the constraints.
			List<IConstraint> constraints = new List<IConstraint>();
			// Only constraints found both leaving and entering the visited set are kept, that is,
			// ones with both ends inside the given activities or their descendants.
			foreach(IConstraint constraint in activities_from)
			{
				if (activities_to.Contains(constraint))
					constraints.Add(constraint);
			}
			return constraints.ToArray();
		}
		#endregion

		#region ********** recursive hierarchy functions ***************************
		/// <summary>
		/// is parent an ancestor of node ? Is there a set of Resource.Parent from node reaching parent ?
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="node"></param>
		/// <returns></returns>
		public static bool IsAnAncestorResource(IResource parent, IResource node)
		{
			if (parent == null || node == null)
				return false;
			// The walk starts at the parent, so a node is never its own ancestor.
			node = node.Parent;
			if (parent == node)
				return true;
			while(node != null)
			{
				node = node.Parent;
				if (node == parent)
					return true;
			}
			return false;
		}

		/// <summary>
		/// is parent an ancestor of node ? Is there a set of Activity.Parent from node reaching parent ?
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="node"></param>
		/// <returns></returns>
		public static bool IsAnAncestorActivity(IActivity parent, IActivity node)
		{
			if (parent == null || node == null)
				return false;
			// The walk starts at the parent, so a node is never its own ancestor.
			node = node.Parent;
			if (parent == node)
				return true;
			while(node != null)
			{
				node = node.Parent;
				if (node == parent)
					return true;
			}
			return false;
		}
		#endregion

		#region ********** removal functions *****************************************************
		/// <summary>
		/// Removes resource object(s) from the model.
		/// </summary>
		/// <param name="resources">Resource object(s) to remove.</param>
		private static void RemoveResources(IResource[] resources)
		{
			foreach(IResource res in resources)
			{
				// Resources already out of the model are skipped, so passing one twice does no
				// harm.
				if (res.IsInModel)
				{
					// Root resources live in the model's list, others in their parent's child
					// list.
					IResourceCollection c = res.Parent == null ? res.GanttModel.Resources : res.Parent.ChildResources;
					c.Remove(res);
				}
			}
		}

		/// <summary>
		/// Removes resource object(s) from the model.
		/// </summary>
		/// <param name="resources">Resource object(s) to remove.</param>
		/// <param name="isASelection">true if we want to break the passed array into sub-arrays </param>
		/// <param name="sorted">true if the passed array is alread sorted.</param>
		internal static void RemoveResources(IResource[] resources, bool isASelection, bool sorted)
		{
			if (resources.Length == 0)
				return;
			// A single item or a plain list is removed one by one, without grouping into runs.
			if (! isASelection || resources.Length == 1)
			{
				RemoveResources(resources);
				return;
			}
			// Entries are grouped by the collection that holds them, so ranges are taken on one
			// collection at a time.
			Hashtable s = BreakSelectedResources(resources);
			foreach(DictionaryEntry entry in s)
			{
				ArrayList arr = entry.Value as ArrayList;
				IResourceCollection collection = entry.Key as IResourceCollection;
				if (! sorted)
					arr.Sort(new CollectionIndexComparer(collection as ICollection));
				int s_idx = -1;
				int e_idx = -1;
				bool start = true;
				foreach(IResource child in arr)
				{
					// An entry extends the current run only if it sits just after the run's last
					// index in the collection.
					if (! start && e_idx+1 < collection.Count && (object) collection[e_idx+1] == child)
					{//previous child/next child, continue subsequence
						e_idx ++;
					}
					else
					{
						if (! start)
						{//end of subsequence found... remove range
							// Removing the run before looking up the next entry keeps IndexOf
							// valid for the shifted collection.
							collection.RemoveRange(s_idx, e_idx-s_idx+1);
							//... then start with the next item.
							start = true;
						}
						if (start)
						{
							start = false;
							e_idx = s_idx = collection.IndexOf(child);
							if (s_idx == -1)
								throw new System.InvalidOperationException("Unable to locate a child !");
						}
					}
				}//end of loop : remove remaining subsequence
				// The last run is still open after the loop and has to be removed here.
				if (! start)
					collection.RemoveRange(s_idx, e_idx - s_idx + 1);
			}
		}

		/// <summary>
		/// If the selected resources hold another selected resource as descendants, we'll remove them.
		/// </summary>
		/// <remarks>If the user selection is (A) containing (B) containing (C) ; we want to keep only (A)</remarks>
		/// <param name="resources">Resource selection to clean</param>
		/// <returns>An hashtable of IResourceCollection / ArrayList</returns>
		private static Hashtable BreakSelectedResources(IResource[] resources)
		{
			Hashtable hashtable = new Hashtable();
			IResource previous = null;
			foreach(IResource selected in resources)
			{
				if (selected.IsInModel)
				{
                    // Only the last kept entry is tested as an ancestor, so descendants are
                    // dropped only when they follow their ancestor directly in the selection
                    // order.
                    if(previous == null || !IsAnAncestorResource(previous, selected))
                    {
                        IResource parent = selected.Parent;
                        IResourceCollection resources2 = parent == null ? selected.GanttModel.Resources : parent.ChildResources;
                        ArrayList list = hashtable[resources2] as ArrayList;
                        if (list == null)
                        {
                            list = new ArrayList();
                            hashtable[resources2] = list;
                        }
                        list.Add(selected);
                        previous = selected;
                    }
				}
			}
			return hashtable;
		}

		/// <summary>
		/// Removes this activity from the model.
		/// </summary>
		/// <param name="activities">Activity object(s) to remove.</param>
		private static void RemoveActivities(IActivity[] activities)
		{
			foreach(IActivity act in activities)
			{
				// Activities already out of the model are skipped, so passing one twice does no
				// harm.
				if (act.IsInModel)
				{
					// Root activities live in the model's list, others in their parent's child
					// list.
					IActivityCollection c = act.Parent == null ? act.GanttModel.Activities : act.Parent.ChildActivities;
					c.Remove(act);
				}
			}
		}

		/// <summary>
		/// Removes this activity from the model.
		/// </summary>
		/// <param name="activities">Activity object(s) to remove.</param>
		/// <param name="isASelection">true if we want to break the passed array into sub-arrays </param>
		/// <param name="sorted">true if the passed array is alread sorted.</param>
		internal static void RemoveActivities(IActivity[] activities, bool isASelection, bool sorted)
		{
			if (activities.Length == 0)
				return;
			// A single item or a plain list is removed one by one, without grouping into runs.
			if (! isASelection || activities.Length == 1)
			{
				RemoveActivities(activities);
				return;
			}
			// Entries are grouped by the collection that holds them, so ranges are taken on one
			// collection at a time.
			Hashtable s = BreakSelectedActivities(activities);
			foreach(DictionaryEntry entry in s)
			{
				ArrayList arr = entry.Value as ArrayList;
				IActivityCollection collection = entry.Key as IActivityCollection;
				if (! sorted)
					arr.Sort(new CollectionIndexComparer(collection as ICollection));
				int s_idx = -1;
				int e_idx = -1;
				bool start = true;
				foreach(IActivity child in arr)
				{
					// Example: entries at indices 2, 3 and 6 give RemoveRange(2, 2) and then,
					// after reindexing, a run for the entry that was at 6.
					if (! start && e_idx + 1 < collection.Count && (object) collection[e_idx+1] == child)
					{//previous child/next child, continue subsequence
						e_idx ++;
					}
					else
					{
						if (! start)
						{//end of subsequence found... remove range
							// Removing the run before looking up the next entry keeps IndexOf
							// valid for the shifted collection.
							collection.RemoveRange(s_idx, e_idx - s_idx + 1);
							//... then start with the next item.
							start = true;
						}
						if (start)
						{ 
							start = false;
							e_idx = s_idx = collection.IndexOf(child);
							if (s_idx == -1)
								throw new System.InvalidOperationException("Unable to locate a child !");
						}
					}
				}//end of loop : remove remaining subsequence
				// The last run is still open after the loop and has to be removed here.
				if (! start)
					collection.RemoveRange(s_idx, e_idx - s_idx + 1);
			}
		}

		/// <summary>
		/// If the selected activities hold another selected activity as descendants, we'll remove them.
		/// </summary>
		/// <remarks>If the user selection is (A) containing (B) containing (C) ; we want to keep only (A)</remarks>
		/// <param name="activities">Activity selection to clean</param>
		/// <returns>A table (IActivityCollection => ArrayList) containing robust reprensentation
		/// of the selection</returns>
		private static Hashtable BreakSelectedActivities(IActivity[] activities)
		{
			Hashtable hashtable = new Hashtable();
			IActivity previous = null;
			foreach(IActivity selected in activities)
			{
				if (selected.IsInModel)
				{
                    // Only the last kept entry is tested as an ancestor, so descendants are
                    // dropped only when they follow their ancestor directly in the selection
                    // order.
                    if(previous == null || !IsAnAncestorActivity(previous, selected))
                    {
                        IActivity parent = selected.Parent;
                        IActivityCollection activities2 = (parent == null) ? selected.GanttModel.Activities : parent.ChildActivities;
                        ArrayList list = hashtable[activities2] as ArrayList;
                        if (list == null)
                        {
                            list = new ArrayList();
                            hashtable[activities2] = list;
                        }
                        list.Add(selected);
                        previous = selected;
                    }
				}
			}
			return hashtable;
		}

		/// <summary>
		/// This comparer is used when one wants to sort an array in the same order as the passed collection.
		/// </summary>
		private class CollectionIndexComparer : IComparer
		{
			private ICollection _collection;
			/// <summary>
			/// Positions are captured once at construction; later changes to the collection are not
			/// seen.
			/// </summary>
			private Hashtable _indexes = new Hashtable();

			public CollectionIndexComparer(ICollection collection)
			{
				_collection = collection;
				int i = 0;
				foreach(object o in collection)
					_indexes[o] = i++;
			}
			public int Compare(object o1, object o2)
			{
				// Casting a missing key throws, so both objects have to belong to the collection.
				int i1 = (int) _indexes[o1];
				int i2 = (int) _indexes[o2];
				return i1.CompareTo(i2);
			}
		}
		#endregion

		#region ******************** sort enumeration functions and classes *************************
		/// <summary>
		/// Sort an Activity collection on a property.
		/// </summary>
		/// <remarks>Watch out ! The parameters are sorted individually but the order between
		/// all of them is not respected</remarks>
		/// <param name="activities">Collection containing the activities</param>
		/// <param name="comparer">An IComparer instance, the sorting algorithm to be used.</param>
		/// <param name="depth">Maximum sorting depth, if 0 only the outermost list is sorted.</param>
		public static void SortActivities(IActivityCollection activities, IComparer comparer, int depth)
		{
			if (activities.Count == 0)
				return;
			IGanttModel model = activities.GanttModel;
			IActivity[] arr = new IActivity[activities.Count];
			activities.CopyTo(arr,0);
			// The array copy is sorted, then each item is moved to its slot, so the collection is
			// never reordered while it is being read from.
			Array.Sort(arr, comparer);
			int i = 0;
			foreach(IActivity a in arr)//Reading array ... testing if we should move the item.
			{
				// Items already in their slot are not moved, which avoids needless move events.
				if (! object.ReferenceEquals(a, activities[i]))
					model.MoveActivity(a, a.Parent, i);
				i++;
			}
			// A negative depth sorts every level; a positive one counts down to 0.
			if (depth != 0)
			{
				foreach(IActivity a in arr)
					SortActivities(a.ChildActivities, comparer, depth < 0 ? depth : depth - 1);
			}
		}

		/// <summary>
		/// Sort an Activity collection on a property.
		/// </summary>
		/// <remarks>Watch out ! The parameters are sorted individually but the order between
		/// all of them is not respected</remarks>
		/// <param name="activities">Collection containing the activities</param>
		/// <param name="mappingName">Property name on which to sort</param>
		/// <param name="ascending">Direction of the sorting</param>
		/// <param name="depth">Maximum sorting depth, if 0 only the outermost list is sorted.</param>
		public static void SortActivities(IActivityCollection activities, string mappingName, bool ascending, int depth)
		{
			if (activities.Count == 0)
				return;
			// The property is looked up on the first item only; all items are expected to expose
			// it.
			PropertyDescriptor pd = GanttDescriptor.GetBrowsableProperties(activities[0])[mappingName];
            if (pd != null && typeof(IComparable).IsAssignableFrom(pd.PropertyType))
            {
                IComparer comparer = new PropertyDescriptorComparer(pd, ascending);
                SortActivities(activities, comparer, depth);
            }
            else
                throw new System.ArgumentException("Cannot sort on " + mappingName + " ! ", "mappingName");
		}

		/// <summary>
		/// Sort an Resource collection on a property.
		/// </summary>
		/// <remarks>Watch out ! The parameters are sorted individually but the order between
		/// all of them is not respected</remarks>
		/// <param name="resources">Collection containing the resources</param>
		/// <param name="comparer">An IComparer instance, the sorting algorithm to be used.</param>
		/// <param name="depth">Maximum sorting depth, if 0 only the outermost list is sorted.</param>
		public static void SortResources(IResourceCollection resources, IComparer comparer, int depth)
		{
			if (resources.Count == 0)
				return;
			IGanttModel model = resources.GanttModel;
			IResource[] arr = new IResource[resources.Count];
			resources.CopyTo(arr,0);
			// The array copy is sorted, then each item is moved to its slot, so the collection is
			// never reordered while it is being read from.
			Array.Sort(arr, comparer);
			int i = 0;
			foreach(IResource c in arr)//Reading array... testing if we should move the item
			{
				// Items already in their slot are not moved, which avoids needless move events.
				if (c != resources[i])
					model.MoveResource(c, c.Parent, i);
				i++;
			}
			// A negative depth sorts every level; a positive one counts down to 0.
			if (depth != 0)
			{
				foreach(IResource c in arr)
					SortResources(c.ChildResources, comparer, depth < 0 ? depth : depth - 1);
			}
		}

		/// <summary>
		/// Sort an Resource collection on a property.
		/// </summary>
		/// <remarks>Watch out ! The parameters are sorted individually but the order between
		/// all of them is not respected</remarks>
		/// <param name="resources">Collection containing the activities</param>
		/// <param name="mappingName">Property name on which to sort</param>
		/// <param name="ascending">Direction of the sorting</param>
		/// <param name="depth">Maximum sorting depth, if 0 only the outermost list is sorted.</param>
		public static void SortResources(IResourceCollection resources, string mappingName, bool ascending, int depth)
		{
			if (resources.Count == 0)
				return;
			// The property is looked up on the first item only; all items are expected to expose
			// it.
			PropertyDescriptor pd = GanttDescriptor.GetBrowsableProperties(resources[0])[mappingName];
            if (pd != null && typeof(IComparable).IsAssignableFrom(pd.PropertyType))
            {
                IComparer comparer = new PropertyDescriptorComparer(pd, ascending);
                SortResources(resources, comparer, depth);
            }
            else
                throw new System.ArgumentException("Cannot sort on " + mappingName + " ! ", "mappingName");
		}

		/// <summary>
		/// Compares two items by the value of one property, negated for descending order.
		/// </summary>
		private class PropertyDescriptorComparer : IComparer
		{
			private PropertyDescriptor _pd;
			private bool _ascending;

			public PropertyDescriptorComparer(PropertyDescriptor pd, bool ascending)
			{
				_pd = pd;
				_ascending = ascending;
			}
			#region IComparer Members
			public int Compare(object x, object y)
			{
				object o1 = _pd.GetValue(x);
				object o2 = _pd.GetValue(y);
				// A null value sorts before any other value in ascending order; values of
				// different runtime types end in InvalidCastException rather than a fixed order.
				if (o1 == null || o2 == null)
				{
					int n = (o1 == null ? 0 : 1) - (o2 == null ? 0 : 1);
					return _ascending ? n : -n;
				}
				if (o1 is IComparable && o2.GetType() == o1.GetType())
				{
					int i = ((IComparable) o1).CompareTo(o2);
					if (! _ascending)
						return -i;
					else
						return i;
				}
				throw new System.InvalidCastException("Cannot compare objects of different types !");
			}
			#endregion
		}
		#endregion
		
		#region ******************** enumerate things *******************************************
		/// <summary>
		/// Returns an array of all activities attached to a given gantt model.
		/// Note : this function is recursive.
		/// </summary>
		/// <param name="model">The gantt model whose activities are to be returned</param>
		/// <returns>Array of activities</returns>
		public static IActivity[] GetActivities(IGanttModel model)
		{
			// The walk is depth first: each activity comes right before its own descendants.
			List<IActivity> allActivities = new List<IActivity>(2048);
			GetActivities(model.Activities, allActivities);
			return allActivities.ToArray();
		}
		private static void GetActivities(IActivityCollection activities, List<IActivity> list)
		{
			if (activities.Count != 0)
			{
				foreach(IActivity activity in activities)
				{
					list.Add(activity);
					GetActivities(activity.ChildActivities, list);
				}
			}
		}

		/// <summary>
		/// Extract a flat ressources list recursively.
		/// </summary>
		/// <param name="model">Gantt model to look for</param>
		/// <returns>An array of ressources</returns>
		public static IResource[] GetResources(IGanttModel model)
		{
			// The walk is depth first: each resource comes right before its own descendants.
			List<IResource> allResources = new List<IResource>(2048);
			GetResources(model.Resources, allResources);
			return allResources.ToArray();
		}
		private static void GetResources(IResourceCollection resources, List<IResource> list)
		{
			if (resources.Count != 0)
			{
				foreach(IResource c in resources)
				{
					list.Add(c);
					GetResources(c.ChildResources, list);
				}
			}
		}

		/// <summary>
		/// Enumerate activities from a model (hierarchy)
		/// </summary>
		/// <example>
		/// <code>
		/// GanttModelUtil.ActivitiesEnumerator enu = new GanttModelUtil.ActivitiesEnumerator(model);
		/// while(enu.MoveNext())
		///		DoSomethingOnActivity((IActivity) enu.Current);
		/// enu.Dispose();
		/// </code>
		/// </example>
		public class ActivitiesEnumerator : IEnumerator<IActivity>
		{
			private IGanttModel _model;
			private bool _started;
			private bool _finished;
			/// <summary>
			/// Set by the model listener on any change other than a property change; the next
			/// MoveNext then throws.
			/// </summary>
			private bool _modifiedDuringEnumeration;
			/// <summary>
			/// Holds the index of each ancestor level so the walk can resume after a subtree ends.
			/// </summary>
			private System.Collections.Stack _indices;
			private int _index;
			//	The collection containing the Activities at the current level.
			private IActivityCollection _activities;

			public ActivitiesEnumerator(IGanttModel model)
			{
				_model = model;
			}

			/// <summary>
			/// Gets the Gantt model this instance is enumerating.
			/// </summary>
			public IGanttModel GanttModel
			{
				get { return _model; }
			}

			#region IEnumerator Members
			public void Reset()
			{
				if (_started)
				{
					_started = false;
					// Before the end the listener is still attached and has to be removed; after
					// the end it was already removed.
					if (!_finished) //Remove the listener
						_model.ActivitiesChanged -= new ActivitiesChangeEventHandler(_model_ActivitiesChanged);
					else //simply reset finish state
						_finished = false;
					_modifiedDuringEnumeration = false;
				}
			}

			public object Current
			{
				get
				{
					if (!_started)
						throw new InvalidOperationException("Enumerator not started !");
					if (_finished)
						throw new InvalidOperationException("Enumerator is over !");
					return _activities[_index];
				}
			}

			public bool MoveNext()
			{
				if (_finished)
					throw new InvalidOperationException("Enumerator is over !");
				if (_started == false)
				{
					// Starting enumeration: start at root of hierarchy
					_started = true;
					// The listener is attached only once enumeration starts, so an enumerator
					// never moved holds no subscription.
					_activities = _model.Activities;
					_indices = new System.Collections.Stack();
					_index = 0;
					//Starting listening for changes on collection
					_model.ActivitiesChanged += new ActivitiesChangeEventHandler(_model_ActivitiesChanged);
				}
				else
				{
					if (_modifiedDuringEnumeration)
						throw new System.InvalidOperationException("Collection was modified during its enumeration !");
					// Depth first: descend into children before moving to the next sibling.
					IActivityCollection child = _activities[_index].ChildActivities;
					//check if there are any children
					if (child.Count > 0)
					{
						//If so, store position within this level...
						_indices.Push(_index);
						_activities = child;
						//... set the enumerator to the first child in the collection...
						_index = 0;
					}
					else
					{
						//If not, we have finished at this level.
						while (_index + 1 >= _activities.Count && _indices.Count > 0)
						{
							//loop while there is no more elements in that collection
							if (_activities.Activity != null && _activities.Activity.Parent != null)
								_activities = _activities.Activity.Parent.ChildActivities;
							else
								_activities = _model.Activities;
							_index = (int) _indices.Pop();
						}
						_index++;	//Move to the next element in the collection
					}
				}
				// Also covers an empty model, where the first MoveNext already returns false.
				if (_index >= _activities.Count)
				{
					_finished = true;
					//We've done the enumeration, don't listen anymore
					_model.ActivitiesChanged -= new ActivitiesChangeEventHandler(_model_ActivitiesChanged);
					return false;
				}
				return true;
			}

			private void _model_ActivitiesChanged(object sender, ActivitiesChangeEventArgs e)
			{
				if (e.Action != ActivitiesAction.PropertyChange)
					_modifiedDuringEnumeration = true;
			}
			#endregion

			#region IDisposable Members
			public void Dispose()
			{
				// Unhooks only while the listener is still attached; the model reference is then
				// dropped.
				if (_started && !_finished)
					_model.ActivitiesChanged -= new ActivitiesChangeEventHandler(_model_ActivitiesChanged);
				_model = null;
			}
			#endregion

			#region IEnumerator<IActivity> Members
			IActivity IEnumerator<IActivity>.Current
			{
				get { return this.Current as IActivity; }
			}
			#endregion
		}

		/// <summary>
		///  Enumerate Resources from a model (hierarchy)
		/// </summary>
		public class ResourcesEnumerator : IEnumerator<IResource>
		{
			private IGanttModel _model;
			private bool _started;
			private bool _finished;
			private bool _modifiedDuringEnumeration;
			/// <summary>
			/// Holds the index of each ancestor level so the walk can resume after a subtree ends.
			/// </summary>
			private System.Collections.Stack _indices;
			private int _index;

			//	The collection containing the resources at the current level.
			private IResourceCollection _resources;

			public ResourcesEnumerator(IGanttModel model)
			{
				_model = model;
			}

			/// <summary>
			/// Gets the Gantt model this instance is enumerating.
			/// </summary>
			public IGanttModel GanttModel
			{
				get { return _model; }
			}

			#region IEnumerator Members
			public void Reset()
			{
				if (_started)
				{
					_started = false;
					// Before the end the listener is still attached and has to be removed; after
					// the end it was already removed.
					if (!_finished) //Remove the listener
						_model.ResourcesChanged -= new ResourcesChangeEventHandler(_model_ResourcesChanged);
					else //simply reset finish state
						_finished = false;
					_modifiedDuringEnumeration = false;
				}
			}

			public object Current
			{
				get
				{
					if (!_started)
						throw new System.InvalidOperationException("Enumerator not started !");
					if (_finished)
						throw new System.InvalidOperationException("Enumerator is over !");
					return _resources[_index];
				}
			}

			public bool MoveNext()
			{
				if (_finished)
					throw new System.InvalidOperationException("Enumerator is over !");
				if (_started == false)
				{
					// Starting enumeration: start at root of hierarchy
					_started = true;
					_resources = _model.Resources;
					_indices = new System.Collections.Stack();
					_index = 0;
					//Start listening for changes on the collection we are currently enumerating
					_model.ResourcesChanged += new ResourcesChangeEventHandler(_model_ResourcesChanged);
				}
				else
				{
					if (_modifiedDuringEnumeration)
						throw new System.InvalidOperationException("Collection was modified during its enumeration !");
					// Depth first: descend into children before moving to the next sibling.
					IResourceCollection child = _resources[_index].ChildResources;
					//check if there are any children
					if (child.Count > 0)
					{
						//If so, store position within this level...
						_indices.Push(_index);
						_resources = child;
						//... set the enumerator to the first child in the collection...
						_index = 0;
					}
					else
					{
						// If not, we have finished at this level.
						while (_index + 1 >= _resources.Count && _indices.Count > 0)
						{
							//loop while there is no more elements in that collection
							if (_resources.Resource != null && _resources.Resource.Parent != null)
								_resources = _resources.Resource.Parent.ChildResources;
							else
								_resources = _model.Resources;
							_index = (int) _indices.Pop();
						}
						_index++;	//Move to the next element in the collection
					}
				}
				// Also covers an empty model, where the first MoveNext already returns false.
				if (_index >= _resources.Count)
				{
					_finished = true;
					//we've done the enumeration, we don't listen anymore
					_model.ResourcesChanged -= new ResourcesChangeEventHandler(_model_ResourcesChanged);
					return false;
				}
				return true;
			}

			private void _model_ResourcesChanged(object sender, ResourcesChangeEventArgs e)
			{
				if (e.Action != ResourcesAction.PropertyChange)
					_modifiedDuringEnumeration = true;
			}
			#endregion

			#region IDisposable Members
			public void Dispose()
			{
				// Unhooks only while the listener is still attached; the model reference is then
				// dropped.
				if (_started && !_finished)
					_model.ResourcesChanged -= new ResourcesChangeEventHandler(_model_ResourcesChanged);
				_model = null;
			}
			#endregion

			#region IEnumerator<IResource> Members
			IResource IEnumerator<IResource>.Current
			{
				get { return this.Current as IResource; }
			}
			#endregion
		}
		#endregion
	}
}
