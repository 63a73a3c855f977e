/*
 * Keeps the model's list of base calendars and refuses changes that would leave the model pointing
 * at a calendar that is gone. Every add path runs CheckBase, and every remove path runs
 * CheckRemove, which looks at the project calendar and walks the resource and activity trees for
 * references. Single-item changes go through List, so the CollectionBase hooks run the checks and
 * raise CollectionChanged. The range methods work on InnerList and skip those hooks, so they check
 * and raise the event themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Data
{
  public class CalendarCollection : CollectionBase
  {
    /// <summary>
    /// The model whose project calendar, resources and activities are scanned before any calendar
    /// leaves the collection.
    /// </summary>
    private ProjectSchedulingModel _model;

    internal CalendarCollection(ProjectSchedulingModel model)
    {
      _model = model;
    }

    private void CheckBase(WorkCalendar value)
    {
      if (!value.IsBaseCalendar)
        throw new ArgumentException("calendar must be a base calendar");
    }

    private void CheckBase(WorkCalendar[] value)
    {
      for (int i = 0; i < value.Length; i++)
        CheckBase(value[i]);
    }

    /// <summary>
    /// The new calendar must be a base calendar and the old one must be unused; if either check
    /// throws, the slot keeps its old calendar.
    /// </summary>
    public WorkCalendar this[int index]
    {
      get { return ((WorkCalendar)(List[index])); }
      set
      {
        CheckBase(value);
        CheckRemove((WorkCalendar)List[index]);
        List[index] = value;
      }
    }
    /// <summary>
    /// Searches an activity subtree depth-first for a direct reference to cal and stops at the
    /// first match.
    /// </summary>
    private bool CheckActivity(SchedulingActivity a, WorkCalendar cal)
    {
      if (a.Calendar == cal)
        return true;

      foreach (SchedulingActivity child in a.ChildActivities)
      {
        if (CheckActivity(child, cal)) return true;
      }
      return false;
    }

    private bool CheckActivity(SchedulingActivity a, WorkCalendar[] cals)
    {
      if (ContainsCal(cals, a.Calendar))
        return true;

      foreach (SchedulingActivity child in a.ChildActivities)
      {
        if (CheckActivity(child, cals)) return true;
      }
      return false;
    }

    /// <summary>
    /// A resource is matched through its calendar's BaseCalendar, so a resource calendar derived
    /// from cal blocks the removal of cal.
    /// </summary>
    private bool CheckResource(SchedulingResource a, WorkCalendar cal)
    {
      if (a.Calendar.BaseCalendar == cal)
        return true;

      foreach (SchedulingResource child in a.ChildResources)
      {
        if (CheckResource(child, cal)) return true;
      }
      return false;
    }

    private bool CheckResource(SchedulingResource a, WorkCalendar[] cals)
    {
      if (ContainsCal(cals, a.Calendar.BaseCalendar))
        return true;

      foreach (SchedulingResource child in a.ChildResources)
      {
        if (CheckResource(child, cals)) return true;
      }
      return false;
    }

    private bool ContainsCal(WorkCalendar[] cals, WorkCalendar cal)
    {
      for (int i = 0; i < cals.Length; i++)
      {
        if (cals[i] == cal) return true;
      }
      return false;
    }

    /// <summary>
    /// Checks resources before activities, while the single-calendar overload checks activities
    /// first, so the message thrown when both use a calendar depends on the overload.
    /// </summary>
    private void CheckRemove(WorkCalendar[] cals)
    {
      if (ContainsCal(cals, _model.Calendar))
        throw new ArgumentException("Cannot remove project calendar from collection");

      foreach (SchedulingResource r in _model.Resources)
      {
        if (CheckResource(r, cals))
          throw new ArgumentException("calendar is used by a resource");
      }

      foreach (SchedulingActivity a in _model.Activities)
      {
        if (CheckActivity(a, cals))
          throw new ArgumentException("calendar is used by an activity");
      }
    }

    private void CheckRemove(WorkCalendar cal)
    {
      if (cal == _model.Calendar)
        throw new ArgumentException("Cannot remove project calendar from collection");

      foreach (SchedulingActivity a in _model.Activities)
      {
        if (CheckActivity(a, cal))
          throw new ArgumentException("calendar is used by an activity");
      }

      foreach (SchedulingResource r in _model.Resources)
      {
        if (CheckResource(r, cal))
          throw new ArgumentException("calendar is used by a resource");
      }
    }

    public event EventHandler CollectionChanged;
    protected virtual void OnCollectionChanged(EventArgs e)
    {
      if (CollectionChanged != null)
        CollectionChanged(this, e);
    }

    /// <summary>
    /// Covers both Remove and RemoveAt; throwing here stops CollectionBase before the item is taken
    /// out.
    /// </summary>
    protected override void OnRemove(int index, object value)
    {
      CheckRemove((WorkCalendar)value);
    }

    /// <summary>
    /// Clear is refused if any single entry is still referenced.
    /// </summary>
    protected override void OnClear()
    {
      WorkCalendar[] cals = new WorkCalendar[Count];
      InnerList.CopyTo(cals);
      CheckRemove(cals);
    }

    protected override void OnInsertComplete(int index, object value)
    {
      OnCollectionChanged(EventArgs.Empty);
    }

    protected override void OnRemoveComplete(int index, object value)
    {
      OnCollectionChanged(EventArgs.Empty);
    }

    protected override void OnSetComplete(int index, object oldValue, object newValue)
    {
      OnCollectionChanged(EventArgs.Empty);
    }

    protected override void OnClearComplete()
    {
      OnCollectionChanged(EventArgs.Empty);
    }

    public int Add(WorkCalendar value)
    {
      CheckBase(value);
      return List.Add(value);
    }

    public void AddRange(WorkCalendar[] value)
    {
      InsertRange(Count, value);
    }

    /// <summary>
    /// Copied into an array so that InsertRange validates every calendar before any of them is
    /// inserted.
    /// </summary>
    public void AddRange(CalendarCollection value)
    {
      WorkCalendar[] cals = new WorkCalendar[value.Count];
      value.CopyTo(cals, 0);
      InsertRange(Count, cals);
    }

    /// <summary>
    /// Compares by reference, so an equal but distinct calendar object is not found.
    /// </summary>
    public bool Contains(WorkCalendar value)
    {
      for (int i = 0; i < List.Count; i++)
      {
        if (List[i] == value)
          return true;
      }
      return false;
    }

    public void CopyTo(object[] array, int index)
    {
      List.CopyTo(array, index);
    }

    public int IndexOf(WorkCalendar value)
    {
      return List.IndexOf(value);
    }

    public void Insert(int index, WorkCalendar value)
    {
      CheckBase(value);
      List.Insert(index, value);
    }

    public void Remove(WorkCalendar value)
    {
      CheckRemove(value);
      List.Remove(value);
    }

    /// <summary>
    /// Checks the whole range before removing anything; for example, index 2 and count 3 check
    /// entries 2, 3 and 4.
    /// </summary>
    public void RemoveRange(int index, int count)
    {
      WorkCalendar[] cals = new WorkCalendar[count];
      InnerList.CopyTo(index, cals, 0, count);
      CheckRemove(cals);
      InnerList.RemoveRange(index, count);
      OnCollectionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// One non-base calendar in the array rejects the whole insert, because all are checked before
    /// InnerList changes.
    /// </summary>
    public void InsertRange(int index, WorkCalendar[] value)
    {
      CheckBase(value);
      InnerList.InsertRange(index, value);
      OnCollectionChanged(EventArgs.Empty);
    }
  }
}
